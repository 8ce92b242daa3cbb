/*
 * Generic base class that gives each derived type T one shared instance, created lazily on first
 * use.
 */
using System;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    public abstract class AdapterVisibleEndpoint<T>
        where T : AdapterVisibleEndpoint<T>, new()
    {
        /// <summary>
        /// ExecutionAndPublication lets only one thread run new T(), so concurrent first reads get
        /// the same instance.
        /// </summary>
        private static readonly Lazy<T> lazyInstance =
            new Lazy<T>(() => new T(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        protected static Lazy<T> InstanceInitializer => lazyInstance;
    }
}
