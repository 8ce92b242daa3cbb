namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    using System;

    internal partial class TestMonitorApiWithFallback
    {
        private void FallbackOnThrow<TException>(Action<ITestMonitor> action) where TException : Exception
        {
            FallbackOnThrow<TException, object>(tm =>
            {
                action(tm);
                return null;
            });
        }

        /// <summary>
        /// Offline, the call goes to the secondary; otherwise to the primary, and a TException
        /// marks the connection offline and repeats the call on the secondary.
        /// </summary>
        private TResult FallbackOnThrow<TException, TResult>(Func<ITestMonitor, TResult> call) where TException : Exception
        {
            if (_connectionState.IsOffline)
            {
                return call(_secondary);
            }

            try
            {
                return call(_primary);
            }
            catch (TException)
            {
                _connectionState.IsOffline = true;
                return call(_secondary);
            }
        }
    }
}
