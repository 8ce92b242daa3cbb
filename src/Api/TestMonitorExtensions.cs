/*
 * Turns an ApiException whose inner exception is an HttpRequestException into a TestStand
 * not-connected error, and rethrows every other ApiException.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    using System.Net.Http;
    using SystemLink.Clients.Core;
    using Errors;

    internal static class TestMonitorExtensions
    {
        private const string DefaultExceptionMessage = "<not configured>";

        public static TestStandErrorTriple ConvertToErrorTripleOrThrow(this ITestMonitor testMonitor, ApiException exception)
        {
            if (exception.InnerException is HttpRequestException)
            {
                // A null monitor, or one whose FormatExceptionMessage returns null as the offline
                // store's does, falls back to "<not configured>".
                return TestMonitorClientErrorCodes.NotConnectedError(testMonitor?.FormatExceptionMessage(exception) ?? DefaultExceptionMessage, exception);
            }
            else
            {
                throw exception;
            }
        }
    }
}
