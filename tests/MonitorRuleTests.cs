/*
 * Checks the monitor decorators and the factory against the recording monitors, with no server
 * involved. The ordering tests read the recorder's Calls to see what the decorator passed on and
 * in what order. The fallback test makes the primary monitor fail with a network error. The
 * factory test flips the global plug-in options singleton and resets it in finally, since every
 * later test shares it.
 */
using System.Collections.Generic;
using System.Net.Http;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using NationalInstruments.SystemLink.Clients.Core;
using Xunit;

namespace NationalInstruments.Skyline.TestMonitorClient.Tests
{
    /// <summary>
    /// The weak ordering of steps, the fallback to the store and the factory's modes.
    /// </summary>
    public class MonitorRuleTests
    {
        /// <summary>
        /// Builds a one-step creation request; a null parent marks a top-level step.
        /// </summary>
        private static List<StepCreateRequest> Create(string stepId, string parentId) =>
            new List<StepCreateRequest> { new StepCreateRequest { StepId = stepId, ParentId = parentId } };

        [Fact]
        public void HoldsAChildAndItsUpdatesUntilItsParentIsCreated()
        {
            var inner = new RecordingTestMonitor();
            var decorator = new WeaklyOrderedTestMonitorDecorator(inner);

            // Step 3 waits on parent 4, which does not exist yet, so the decorator passes on an
            // empty creation ("create steps "). The update batch is split: 3's update is held
            // ("update steps ") and 1's passes ("update steps 1"). Creating 4 then sends "create
            // steps 4,3" and releases "update steps 3".
            decorator.CreateTestSteps(Create("3", "4"));
            decorator.UpdateTestSteps(new List<StepUpdateRequest> { new StepUpdateRequest { StepId = "3" }, new StepUpdateRequest { StepId = "1" } });
            decorator.CreateTestSteps(Create("4", null));

            Assert.Equal(new[] { "create steps ", "update steps ", "update steps 1", "create steps 4,3", "update steps 3" }, inner.Calls);
        }

        [Fact]
        public void ANewResultDropsStepsWaitingOnThePreviousResult()
        {
            var inner = new RecordingTestMonitor();
            var decorator = new WeaklyOrderedTestMonitorDecorator(inner);
            decorator.CreateTestSteps(Create("3", "4"));

            decorator.CreateTestResult(new ResultCreateRequest());
            decorator.CreateTestSteps(Create("4", null));

            // The call before the last must create only step 4. Child 3 was held under the
            // previous result, so the new result must have dropped it.
            Assert.Equal("create steps 4", inner.Calls[inner.Calls.Count - 2]);
        }

        [Fact]
        public void FallsBackToTheStoreOnceAndStaysOffline()
        {
            // An ApiException wrapping an HttpRequestException is the failure that should send the
            // fallback to the store.
            var primary = new RecordingTestMonitor { Failure = new ApiException("down", new HttpRequestException()) };
            var secondary = new RecordingTestMonitor();
            var state = new ConnectionState();
            var fallback = new TestMonitorApiWithFallback(primary, secondary, state);

            fallback.CreateTestSteps(Create("1", null));
            fallback.FinalizeResult("result");

            Assert.True(state.IsOffline);
            // The primary sees only the failed call. The secondary receives that same call and
            // then the finalize, so after the first failure the primary is never tried again.
            Assert.Equal(new[] { "create steps 1" }, primary.Calls);
            Assert.Equal(new[] { "create steps 1", "finalize result" }, secondary.Calls);
        }

        [Fact]
        public void FactoryPicksTheStoreTheFallbackOrTheServer()
        {
            var options = GlobalPluginOptions.Instance;
            try
            {
                options.StoreAndForwardAlways = true;
                var factory = new RecordingFactory();
                var state = new ConnectionState();
                // Create always returns the ordering decorator, and Inner exposes the monitor the
                // factory chose. With StoreAndForwardAlways that is the store, and the state is
                // marked both offline and always.
                Assert.Same(factory.Store, ((WeaklyOrderedTestMonitorDecorator)factory.Create(state)).Inner);
                Assert.True(state.IsOffline && state.StoreAndForwardAlways);

                options.StoreAndForwardAlways = false;
                options.StoreAndForwardWhenDisconnectedFromServer = true;
                // In the disconnected mode an unconfigured server sends the factory straight to
                // the store, offline from the start.
                factory = new RecordingFactory { NotConfigured = true };
                state = new ConnectionState();
                Assert.Same(factory.Store, ((WeaklyOrderedTestMonitorDecorator)factory.Create(state)).Inner);
                Assert.True(state.IsOffline);

                factory = new RecordingFactory();
                state = new ConnectionState();
                // With the server configured, the disconnected mode wraps server and store in the
                // fallback and starts online.
                Assert.IsType<TestMonitorApiWithFallback>(((WeaklyOrderedTestMonitorDecorator)factory.Create(state)).Inner);
                Assert.False(state.IsOffline);

                options.StoreAndForwardWhenDisconnectedFromServer = false;
                factory = new RecordingFactory();
                // With both options off, the HTTP monitor is used alone.
                Assert.Same(factory.Http, ((WeaklyOrderedTestMonitorDecorator)factory.Create(new ConnectionState())).Inner);
            }
            finally
            {
                options.StoreAndForwardAlways = false;
                options.StoreAndForwardWhenDisconnectedFromServer = false;
            }
        }
    }
}
