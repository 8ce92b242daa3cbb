using NationalInstruments.SystemLink.Clients.Core;

namespace NationalInstruments.Skyline.TestMonitorClient.Errors
{
    /// <summary>
    /// The errors the plug-in hands back to TestStand.
    /// </summary>
    internal static class TestMonitorClientErrorCodes
    {
        private const int UnmanagedSystemErrorCode = -8001;
        private const int NotConnectedErrorCode = -8002;

        /// <summary>
        /// The system has no minion id, so it is not managed by a SystemLink server.
        /// </summary>
        public static TestStandErrorTriple UnmanagedSystem => new TestStandErrorTriple(
            UnmanagedSystemErrorCode,
            "This system is not managed by a SystemLink server: its minion ID could not be read.");

        /// <summary>
        /// The server could not be reached.
        /// </summary>
        /// <param name="message">The server that was tried.</param>
        /// <param name="exception">The failure of the connection.</param>
        public static TestStandErrorTriple NotConnectedError(string message, ApiException exception)
        {
            return new TestStandErrorTriple(
                NotConnectedErrorCode,
                "Not connected to the SystemLink server " + message + ": " + (exception.InnerException ?? exception).Message);
        }
    }
}
