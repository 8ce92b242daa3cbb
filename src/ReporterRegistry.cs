/*
 * Keeps one process-wide map from socket number to the reporter currently registered for it. A
 * concurrent dictionary backs the map, so lookups and updates from several threads need no extra
 * locking. Registration and unregistration both raise OnRegistrationChanged with the socket
 * number.
 */
using System.Collections.Concurrent;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Contains a registry of all Reporters instantiated on a given machine.
    /// </summary>
    public class ReporterRegistry
    {
        static volatile ReporterRegistry _instance;
        static readonly object _lock = new object();
        private ConcurrentDictionary<int, Reporter> _registry;

        private ReporterRegistry()
        {
            _registry = new ConcurrentDictionary<int, Reporter>();
        }

        public static ReporterRegistry Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new ReporterRegistry();
                        }
                    }
                }
                return _instance;
            }
        }

        public Reporter GetSocketReporter(int socket)
        {
            // A missing socket leaves value at its default, so callers get null rather than an
            // exception.
            _registry.TryGetValue(socket, out Reporter value);
            return value;
        }

        internal void RegisterReporter(Reporter reporter)
        {
            if (reporter != null)
            {
                // Registering a second reporter on the same socket replaces the first without
                // telling it.
                _registry[reporter.Socket] = reporter;
                OnRegistrationChanged?.Invoke(reporter.Socket);
            }
        }

        internal void UnregisterReporter(Reporter reporter)
        {
            // A reporter that a newer one replaced on its socket leaves the newer one registered.
            if (_registry.TryGetValue(reporter.Socket, out Reporter registered) && registered == reporter)
            {
                // Raised before removal, so a handler that looks up the socket still finds the
                // departing reporter.
                OnRegistrationChanged?.Invoke(reporter.Socket);
                _registry.TryRemove(reporter.Socket, out Reporter value);
            }
        }

        internal event OnRegistrationChangedHandler OnRegistrationChanged;
    }
}
