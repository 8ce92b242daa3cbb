using System;
using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.SystemLink.Clients.Core;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// Decorator for the test monitor to force the client to send messages in a weakly ordered way.
    /// If the client sends create requests in an unordered fashion, weakly order them and send them in batch.
    /// </summary>
    internal class WeaklyOrderedTestMonitorDecorator : ITestMonitor, IDisposable
    {
        public ITestMonitor Inner { get; } 
        private readonly HashSet<string> _createdSteps = new HashSet<string>();
        private readonly Dictionary<string, List<StepCreateRequest>> _deferredCreationPool = new Dictionary<string, List<StepCreateRequest>>();
        private readonly HashSet<string> _deferredSteps = new HashSet<string>();
        private readonly Dictionary<string, List<StepUpdateRequest>> _deferredUpdatePool = new Dictionary<string, List<StepUpdateRequest>>();

        public WeaklyOrderedTestMonitorDecorator(ITestMonitor testMonitor)
        {
            if (testMonitor == null)
                throw new ArgumentNullException(nameof(testMonitor));
            Inner = testMonitor;
        }

        #region ITestMonitor methods

        public ResultResponse CreateTestResult(ResultCreateRequest request)
        {
            // A new result starts a fresh step tree; entries still waiting on a parent of the
            // previous result are dropped with it.
            _createdSteps.Clear();
            _deferredSteps.Clear();
            _deferredCreationPool.Clear();
            _deferredUpdatePool.Clear();
            return Inner.CreateTestResult(request);
        }

        public void UpdateTestResult(ResultUpdateRequest request)
        {
            Inner.UpdateTestResult(request);
        }

        public void FinalizeResult(string resultId)
        {
            Inner.FinalizeResult(resultId);
        }

        public void UpdateTestResults(List<ResultUpdateRequest> requests)
        {
            Inner.UpdateTestResults(requests);
        }

        //
        // This method, in contrast with UpdateTestSteps(), sends step creation requests in a weakly ordered way.
        // It is meant to be used when step creation requests are sent in an unordered way.
        // The driver splits a set of these requests into different HTTP POSTs for performance reasons, so
        // it's important to make sure the requests are sent in the right order, so the Test Monitor server doesn't
        // reject any of them.
        //
        public void CreateTestSteps(List<StepCreateRequest> requests)
        {
            var createRequests = new List<StepCreateRequest>();
            var updateRequests = new List<StepUpdateRequest>();
            // Every request takes exactly one path: it is sent now (with any children it unblocks)
            // or pooled under its parent id; nothing is dropped or sent twice within a call.
            foreach (StepCreateRequest request in requests)
            {
                // This code path supports step creations being send out of order.
                if ((string.IsNullOrEmpty(request.ParentId)) || _createdSteps.Contains(request.ParentId))
                {
                    // This step doesn't depend on any deferred step, we can send our creation with no further consideration
                    createRequests.Add(request);
                    // Recorded before resolving so that later requests in the same batch naming
                    // this step as parent go straight through instead of being deferred.
                    _createdSteps.Add(request.StepId);

                    // Also, given we created the passed step and created the update that depends on it.
                    // Depending on the order of the request, other step depending on this one may be deferred.
                    // We must send its's creation and previously deferred updates now
                    List<StepCreateRequest> resolvedCreations;
                    List<StepUpdateRequest> resolvedUpdates;
                    // Released children are appended right after their parent, so a parent always
                    // precedes its descendants in the list sent below.
                    ResolveOperations(request, out resolvedCreations, out resolvedUpdates);
                    createRequests.AddRange(resolvedCreations);
                    updateRequests.AddRange(resolvedUpdates);
                }
                else
                {
                    // We encountered a step that depends on a step that hasn't been created yet.
                    // We are unable to send it, by defering the request, we store it untill it's responsible for
                    // creation arrives with other requests.
                    DeferCreation(request);
                }
            }

            // Send all creation and update requests on steps that currently exist
            Inner.CreateTestSteps(createRequests);
            // Creations go out before updates, so every released update targets a step already
            // sent to the server.
            Inner.UpdateTestSteps(updateRequests);
        }

        public void UpdateTestSteps(List<StepUpdateRequest> requests)
        {
            // Note, here, we weakly order step updates by deferring any updates on steps whose creation we have deferred in CreateTestSteps(List<StepCreateRequest> requests),
            // However updates will continue to be weakly ordered by retaining their relative order.
            var updateRequests = new List<StepUpdateRequest>();
            foreach (StepUpdateRequest request in requests)
            {
                // Only steps whose creation is still held are intercepted; updates to unknown or
                // already created steps pass through in their original relative order.
                if (_deferredSteps.Contains(request.StepId))
                {
                    // Delay sending this update, until its responsible step has finished constructing.
                    DeferUpdate(request);
                }
                else
                {
                    updateRequests.Add(request);
                }
            }
            Inner.UpdateTestSteps(updateRequests);
        }

        public void LogError(string errorMessage)
        {
            Inner.LogError(errorMessage);
        }

        #endregion

        private void DeferCreation(StepCreateRequest request)
        {
            if (!_deferredCreationPool.ContainsKey(request.ParentId))
            {
                // Several children can wait on one missing parent; they are released in arrival
                // order.
                _deferredCreationPool[request.ParentId] = new List<StepCreateRequest>();
            }
            _deferredCreationPool[request.ParentId].Add(request);
            // Marks the step so UpdateTestSteps holds its updates instead of sending them ahead of
            // its creation.
            _deferredSteps.Add(request.StepId);
        }

        private void DeferUpdate(StepUpdateRequest request)
        {
            // since we're collecting all updates to each step untill it's creation arrives, we index on the step's id.
            if (!_deferredUpdatePool.ContainsKey(request.StepId))
            {
                // Keyed by the step itself, not its parent, so the updates are released exactly
                // when that step's creation is released.
                _deferredUpdatePool[request.StepId] = new List<StepUpdateRequest>();
            }
            _deferredUpdatePool[request.StepId].Add(request);
        }

        private void ResolveOperations(StepCreateRequest resolvingRequest, out List<StepCreateRequest> resolvedCreations, out List<StepUpdateRequest> resolvedUpdates)
        {
            resolvedCreations = new List<StepCreateRequest>();
            resolvedUpdates = new List<StepUpdateRequest>();

            // if there are no steps waiting for this creation request, stop reoslving
            List<StepCreateRequest> deferredCreations;
            // The common case: nothing waits on this step, so both out lists stay empty.
            if (!_deferredCreationPool.TryGetValue(resolvingRequest.StepId, out deferredCreations))
                return;

            foreach (StepCreateRequest deferredCreation in deferredCreations)
            {
                // track that we've created this step
                resolvedCreations.Add(deferredCreation);
                _createdSteps.Add(deferredCreation.StepId);
                // Once released, later updates to this step are no longer held in UpdateTestSteps.
                _deferredSteps.Remove(deferredCreation.StepId);
                // if we have deferred updated on this step, while waiting the creation request, send theese too.
                List<StepUpdateRequest> deferredUpdates;
                if (_deferredUpdatePool.TryGetValue(deferredCreation.StepId, out deferredUpdates))
                {
                    // Updates keep their original order and are placed after all creations by
                    // CreateTestSteps' send order.
                    resolvedUpdates.AddRange(deferredUpdates);
                    _deferredUpdatePool.Remove(deferredCreation.StepId);
                }                

                // since this step could have possibly been resolving a request that caused a child to be deferred, resolve these too and recurse
                List<StepCreateRequest> resolvedChildCreations;
                List<StepUpdateRequest> resolvedChildUpdates;
                // Depth-first: a chain A <- B <- C deferred in reverse arrival is released as B,
                // then C, after A, so each creation follows its parent.
                ResolveOperations(deferredCreation, out resolvedChildCreations, out resolvedChildUpdates);
                resolvedCreations.AddRange(resolvedChildCreations);
                resolvedUpdates.AddRange(resolvedChildUpdates);
            }
            // Removed only after iteration, since removing inside the loop would modify the
            // dictionary being enumerated.
            _deferredCreationPool.Remove(resolvingRequest.StepId);
        }


        // pass these method calls straight through
        #region ITestMonitor Pass through methods

        /// <inheritdoc />
        public string FormatExceptionMessage(ApiException ex)
        {
            return Inner.FormatExceptionMessage(ex);
        }

        internal ITestMonitor GetTestMonitor() => Inner;

        #endregion ITestMonitor Pass through methods

        #region IDisposable Support
        private bool _disposed = false;

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) below.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                // The inner monitor is owned by this decorator and is disposed with it; the flag
                // makes repeated Dispose calls do nothing.
                Inner?.Dispose();
                _disposed = true;
            }
        }
        #endregion
    }
}
