/*
 * Records test results and steps in a native offline store, reached through a handle that
 * NativeMethods creates in the constructor. Each operation wraps its request in a disposable
 * NativeMethods shared object inside a using block and passes it, with the handle, to the matching
 * native function. A nonzero return code becomes an OfflineStoreException. The list methods call
 * the single-item methods in order. The email and trace-log methods always throw
 * InvalidOperationException, and disposal releases the handle.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using SystemLink.Clients.Core;
    using SkylineMessageLibrary.TestMonitorMessages;

    /// <summary>
    /// Provides an interface to the offline store (to save and repost data when the connection to the server is broken).
    /// </summary>
    public class TestMonitorStore : ITestMonitor
    {
        private readonly SafeTestMonitorStoreHandle _handle;
        private bool _disposed;

        public TestMonitorStore()
        {
            _handle = NativeMethods.CreateTestMonitorStoreInstance();
        }

        /// <summary>
        /// Stores the creation of the specified test result.
        /// </summary>
        public ResultResponse CreateTestResult(ResultCreateRequest request)
        {
            // The using block disposes the shared wrapper after the native call, on the success
            // path and the failure path alike.
            using (var sharedTestResult = new NativeMethods.SharedTestResult(request))
            {
                // Starts with room for 64 characters; the native call writes the new result's ID
                // into it.
                var returnedResultId = new StringBuilder(64);
                var resultCode = NativeMethods.CreateResult(_handle, sharedTestResult, returnedResultId);
                if (resultCode != 0)
                {
                    throw new OfflineStoreException(resultCode, "Failed to store test result creation.");
                }

                // Only Id is filled in; status, timestamps and the other fields stay at their
                // defaults.
                return new ResultResponse { Id = returnedResultId.ToString() };
            }
        }

        /// <summary>
        /// Stores an update of a test result.
        /// </summary>
        public void UpdateTestResult(ResultUpdateRequest request)
        {
            using (var sharedResultUpdateRequest = new NativeMethods.SharedResultUpdateRequest(request))
            {
                var resultCode = NativeMethods.UpdateResult(_handle, sharedResultUpdateRequest);
                if (resultCode != 0)
                {
                    throw new OfflineStoreException(resultCode, "Failed to store test result update.");
                }
            }
        }

        /// <summary>
        /// Stores updates of a number of results.
        /// </summary>
        public void UpdateTestResults(List<ResultUpdateRequest> requests)
        {
            // Requests are stored one by one. The first failure throws and stops the loop, leaving
            // the earlier requests already stored.
            foreach (var request in requests)
            {
                UpdateTestResult(request);
            }
        }

        /// <summary>
        /// Stores the creation of a single test step.
        /// </summary>
        public void CreateTestStep(StepCreateRequest request)
        {
            using (var sharedTestStep = new NativeMethods.SharedTestStep(request))
            {
                var resultCode = NativeMethods.CreateStep(_handle, sharedTestStep);
                if (resultCode != 0)
                {
                    throw new OfflineStoreException(resultCode, "Failed to store test step creation.");
                }
            }
        }

        public void CreateTestSteps(List<StepCreateRequest> requests)
        {
            foreach (var request in requests)
            {
                CreateTestStep(request);
            }
        }

        /// <summary>
        /// Updates a single test step.
        /// </summary>
        public void UpdateTestStep(StepUpdateRequest request)
        {
            using (var sharedStepUpdateRequest = new NativeMethods.SharedStepUpdateRequest(request))
            {
                var resultCode = NativeMethods.UpdateStep(_handle, sharedStepUpdateRequest);
                if (resultCode != 0)
                {
                    throw new OfflineStoreException(resultCode, "Failed to store test step update.");
                }
            }
        }

        /// <summary>
        /// As with CreateTestSteps, a failing update leaves the earlier steps in the list stored
        /// and the later ones unattempted.
        /// </summary>
        public void UpdateTestSteps(List<StepUpdateRequest> requests)
        {
            foreach (var request in requests)
            {
                UpdateTestStep(request);
            }
        }

        /// <summary>
        /// Tells the store that the result is "ready-to-post."
        /// </summary>
        public void FinalizeResult(string resultId)
        {
            // resultId goes straight to the native call, so there is no wrapper object to dispose.
            int resultCode = NativeMethods.FinalizeResult(_handle, resultId);
            if (resultCode != 0)
            {
                throw new OfflineStoreException(resultCode, "Failed to store result finalization.");
            }
        }

        public void SendCompletionEmail(string resultId, List<string> toAddresses, string templateName, string templateId, string addressGroupId)
        {
            // Throws unconditionally; none of the parameters are read.
            throw new InvalidOperationException("Cannot send completion emails in offline mode.");
        }

        public void LogError(string errorMessage)
        {
            throw new InvalidOperationException("Cannot write to tracelogs in offline mode.");
        }

        public string FormatExceptionMessage(ApiException ex)
        {
            // Returning null makes ConvertToErrorTripleOrThrow use its "<not configured>" text.
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the store handle.
        /// </summary>
        /// <param name="disposing">Whether we should release our unmanaged resources or not.</param>
        protected virtual void Dispose(bool disposing)
        {
            // _disposed turns a second Dispose into a no-op, so the handle is released at most
            // once through this object.
            if (disposing && !_disposed)
            {
                _handle?.Dispose();
                _disposed = true;
            }
        }
    }
}
