using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.SystemLink.Clients.Core;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// Provides an interface for all the operations that TestMonitor must perform.
    /// </summary>
    /// Because these methods are not async, the ModelPlugin will fail hard if we get errors or are rejected by the server,
    /// most likely a transient failure of some sort - because these happen in the middle of a sequence executing, there shouldn't be many of them.
    internal interface ITestMonitor : IDisposable
    {
        /// <summary>
        /// Create a new test result
        /// </summary>
        /// <param name="request">Request containing the data for the test result to create</param>
        /// <returns>Response describing the created test result</returns>
        ResultResponse CreateTestResult(ResultCreateRequest request);
        
        /// <summary>
        /// Update the specified test result
        /// </summary>
        /// <param name="request">Request containing the update data for the test result</param>
        void UpdateTestResult(ResultUpdateRequest request);

        /// <summary>
        /// Update the specified test result
        /// </summary>
        /// <param name="requests">List of requests containing the update data for the test result</param>
        void UpdateTestResults(List<ResultUpdateRequest> requests);
        
        /// <summary>
        /// Create new test steps
        /// </summary>
        /// <param name="requests">List of requests containing the data for the test steps to create</param>
        void CreateTestSteps(List<StepCreateRequest> requests);
        
        /// <summary>
        /// Update the specified test step
        /// </summary>
        /// <param name="requests">Requests containing the update data for the test steps</param>
        void UpdateTestSteps(List<StepUpdateRequest> requests);

        /// <summary>
        /// Finalize the specified test result
        /// </summary>
        /// <param name="resultId">Id of the test result to finalize</param>
        void FinalizeResult(string resultId);

        /// <summary>
        /// Stuff an error message away to be logged later, once we're back on the UI thread.
        /// </summary>
        /// <param name="errorMessage">The message we want to log later.</param>
        /// The errors generated from server aren't going to be terribly interested in what the thread wants, so we have to defer logging
        /// until we're back on the UI thread later.
        void LogError(string errorMessage);

        /// <summary>
        /// Format an exception message with the appropriate body (if present)
        /// </summary>
        /// <param name="ex">The API exception that occurred.</param>  
        /// <returns>Formatted API exception message.</returns>
        string FormatExceptionMessage(ApiException ex);
    }
}
