/*
 * Chooses and builds the ITestMonitor the client uses, based on the store-and-forward settings in
 * GlobalPluginOptions.Instance. When it picks the local store, it records offline mode on the
 * supplied connection state. Every monitor it returns is wrapped in
 * WeaklyOrderedTestMonitorDecorator. The HTTP and store instances come from two protected virtual
 * methods, so a subclass can substitute its own without touching the selection logic.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    using SystemLink.Clients.Core;

    internal class TestMonitorFactory
    {
        protected virtual ITestMonitor CreateHttpApi()
        {
            return new TestMonitorHttpApi();
        }

        protected virtual ITestMonitor CreateStore()
        {
            return new TestMonitorStore();
        }

        private ITestMonitor CreateFallback(IConnectionState connectionState)
        {
            // CreateHttpApi runs before CreateStore, so if building the HTTP client throws, no
            // store instance is created.
            return new TestMonitorApiWithFallback(CreateHttpApi(), CreateStore(), connectionState);
        }

        /// <summary>
        /// Instantiate test monitor depending on connection state and global plugin options.
        /// </summary>
        /// <param name="connectionState">The object that manages the connection state of test monitor.</param>
        /// <returns>A test monitor instance.</returns>
        public ITestMonitor Create(IConnectionState connectionState)
        {
            ITestMonitor testMonitor;
            GlobalPluginOptions options = GlobalPluginOptions.Instance;
            // There are three outcomes. With store-and-forward off, the client gets HTTP only.
            // With it on and the always option set, it gets the store alone and the state is
            // marked offline. With it on and the always option unset, it gets HTTP with store
            // fallback, or the store alone if building that throws ApiException.
            if (options.StoreAndForwardEnabled)
            {
                if (options.StoreAndForwardAlways)
                {
                    connectionState.StoreAndForwardAlways = true;
                    connectionState.IsOffline = true;
                    testMonitor = CreateLocalStoreTestMonitor();
                }
                else
                {
                    try
                    {
                        testMonitor = CreateHttpTestMonitorWithFallback(connectionState);
                    }
                    catch (ApiException)
                    {
                        connectionState.IsOffline = true;
                        testMonitor = CreateLocalStoreTestMonitor();
                    }
                }
            }
            else
            {
                testMonitor = CreateHttpTestMonitor();
            }
            return testMonitor;
        }

        private ITestMonitor CreateHttpTestMonitorWithFallback(IConnectionState connectionState)
        {
            return new WeaklyOrderedTestMonitorDecorator(CreateFallback(connectionState));
        }

        private ITestMonitor CreateHttpTestMonitor()
        {
            return new WeaklyOrderedTestMonitorDecorator(CreateHttpApi());
        }

        private ITestMonitor CreateLocalStoreTestMonitor()
        {
            return new WeaklyOrderedTestMonitorDecorator(CreateStore());
        }
    }
}
