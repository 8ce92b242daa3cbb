/*
 * Wraps two ITestMonitor instances, a primary and a secondary, behind a single ITestMonitor. Each
 * interface call is packaged as a lambda that takes an ITestMonitor and is handed to the
 * FallbackOnThrow helper, with ApiException as the exception type, so the helper decides which
 * wrapped instance runs it. The same lambda can be replayed on either instance without rebuilding
 * the request. Disposing the wrapper disposes both wrapped instances.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    using SystemLink.Clients.Core;
    using SkylineMessageLibrary.TestMonitorMessages;
    using System;
    using System.Collections.Generic;

    internal partial class TestMonitorApiWithFallback : ITestMonitor
    {
        private readonly ITestMonitor _primary;
        private readonly ITestMonitor _secondary;
        private readonly IConnectionState _connectionState;

        private bool _disposed;

        /// <summary>
        /// All three dependencies are required. A null argument throws ArgumentNullException before
        /// the remaining fields are set, so a constructed instance never holds a null monitor or a
        /// null connection state.
        /// </summary>
        public TestMonitorApiWithFallback(ITestMonitor primary, ITestMonitor secondary, IConnectionState connectionState)
        {
            _primary = primary ?? throw new ArgumentNullException(nameof(primary));
            _secondary = secondary ?? throw new ArgumentNullException(nameof(secondary));
            _connectionState = connectionState ?? throw new ArgumentNullException(nameof(connectionState));
        }

        public ResultResponse CreateTestResult(ResultCreateRequest request)
        {
            // The form with two type arguments is used where the call returns a value, so the
            // result from whichever instance runs the lambda is passed back to the caller.
            return FallbackOnThrow<ApiException, ResultResponse>(tm => tm.CreateTestResult(request));
        }

        public void UpdateTestResult(ResultUpdateRequest request)
        {
            FallbackOnThrow<ApiException>(tm => tm.UpdateTestResult(request));
        }

        public void UpdateTestResults(List<ResultUpdateRequest> requests)
        {
            FallbackOnThrow<ApiException>(tm => tm.UpdateTestResults(requests));
        }

        public void CreateTestSteps(List<StepCreateRequest> requests)
        {
            FallbackOnThrow<ApiException>(tm => tm.CreateTestSteps(requests));
        }

        public void UpdateTestSteps(List<StepUpdateRequest> requests)
        {
            FallbackOnThrow<ApiException>(tm => tm.UpdateTestSteps(requests));
        }

        public void FinalizeResult(string resultId)
        {
            FallbackOnThrow<ApiException>(tm => tm.FinalizeResult(resultId));
        }

        public void LogError(string errorMessage)
        {
            FallbackOnThrow<ApiException>(tm => tm.LogError(errorMessage));
        }

        public string FormatExceptionMessage(ApiException ex)
        {
            return FallbackOnThrow<ApiException, string>(tm => tm.FormatExceptionMessage(ex));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag turns repeated Dispose calls into no-ops, so each wrapped monitor
            // is disposed at most once through this wrapper.
            if (disposing && !_disposed)
            {
                _primary?.Dispose();
                _secondary?.Dispose();
                _disposed = true;
            }
        }
    }
}
