/*
 * Replaces the test monitor, the connection state and the factory's two monitors, so that monitor
 * rules can be checked without a server. RecordingTestMonitor adds one text entry per call to
 * Calls and then throws Failure if it is set, so a call that fails still shows in Calls.
 * RecordingFactory hands out its own Http and Store recorders, so a test can check by reference
 * which monitor the factory wrapped. NotConfigured makes the HTTP monitor's creation throw
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using NationalInstruments.SystemLink.Clients.Core;

namespace NationalInstruments.Skyline.TestMonitorClient.Tests
{
    /// <summary>
    /// A test monitor that records the calls it gets, and fails each of them while Failure is set.
    /// </summary>
    internal class RecordingTestMonitor : ITestMonitor
    {
        /// <summary>
        /// Each entry is the call's verb plus its step ids. Creating steps "4" and "3" records
        /// "create steps 4,3", and an empty request list records "create steps " with a trailing
        /// space.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public Exception Failure { get; set; }

        public ResultResponse CreateTestResult(ResultCreateRequest request)
        {
            Record("create result");
            // The fixed id "result" is what tests later expect in "finalize result".
            return new ResultResponse { Id = "result" };
        }

        public void UpdateTestResult(ResultUpdateRequest request) => Record("update result " + request.Id);

        public void UpdateTestResults(List<ResultUpdateRequest> requests) => Record("update results");

        public void CreateTestSteps(List<StepCreateRequest> requests) => Record("create steps " + string.Join(",", requests.Select(r => r.StepId)));

        public void UpdateTestSteps(List<StepUpdateRequest> requests) => Record("update steps " + string.Join(",", requests.Select(r => r.StepId)));

        public void FinalizeResult(string resultId) => Record("finalize " + resultId);

        public void LogError(string errorMessage) => Record("log " + errorMessage);

        /// <summary>
        /// Returns a fixed text, records nothing and never throws.
        /// </summary>
        public string FormatExceptionMessage(ApiException ex) => "recorded";

        public void Dispose()
        {
        }

        private void Record(string call)
        {
            Calls.Add(call);
            // The call was added above before this check, so failed calls stay visible to the
            // test.
            if (Failure != null)
            {
                throw Failure;
            }
        }
    }

    internal class ConnectionState : IConnectionState
    {
        public bool IsOffline { get; set; }

        public bool StoreAndForwardAlways { get; set; }
    }

    /// <summary>
    /// The factory with recording monitors in place of the HTTP client and the native store.
    /// </summary>
    internal class RecordingFactory : TestMonitorFactory
    {
        public RecordingTestMonitor Http { get; } = new RecordingTestMonitor();

        public RecordingTestMonitor Store { get; } = new RecordingTestMonitor();

        public bool NotConfigured { get; set; }

        /// <summary>
        /// With NotConfigured set, creation throws an ApiException rather than returning Http, the
        /// way an unconfigured server shows itself.
        /// </summary>
        protected override ITestMonitor CreateHttpApi() => NotConfigured ? throw new ApiException("not configured") : Http;

        protected override ITestMonitor CreateStore() => Store;
    }
}
