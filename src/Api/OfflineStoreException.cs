using System;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// A native offline store call failed; HResult carries the store's result code.
    /// </summary>
    internal class OfflineStoreException : Exception
    {
        public OfflineStoreException(int code, string message) : base(message + " (store code " + code + ")")
        {
            HResult = code;
        }
    }
}
