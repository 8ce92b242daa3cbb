/*
 * Opens one asset utilization record on the server when tracking begins, and closes it on a stop
 * or on Dispose. Each request uses a fresh SystemLinkHttpClient that is disposed after its one
 * POST. The open record's id is stored only after the start request succeeds, so after a failed
 * start, stop and Dispose send nothing. Configuration and HTTP failures are absorbed by Send and
 * show up only as a false result.
 */
using System;
using System.Net.Http;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using NationalInstruments.SystemLink.Clients.Core;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Records the utilization of this system by a test program. Nothing is sent before tracking
    /// begins, and a server that can't be reached leaves the run untouched.
    /// </summary>
    internal class AssetUtilizationTracker : IDisposable
    {
        private readonly string _systemId;
        /// <summary>
        /// Null while no record is open. A second Begin without a Stop overwrites it, so only the
        /// latest record is ended.
        /// </summary>
        private string _utilizationId;

        public AssetUtilizationTracker(string systemId)
        {
            _systemId = systemId;
        }

        public void BeginTrackingSystemUtilization(string userName, string programName)
        {
            var utilizationId = Guid.NewGuid().ToString();
            if (Send("niapm/v1/assets/start-utilization", new
            {
                utilizationIdentifier = utilizationId,
                minionId = _systemId,
                userName,
                taskName = programName,
                utilizationCategory = "Test",
                utilizationTimestamp = DateTime.UtcNow,
            }))
            {
                _utilizationId = utilizationId;
            }
        }

        /// <summary>
        /// Ends the utilization begun last, if one is open.
        /// </summary>
        public void StopTrackingSystemUtilization()
        {
            if (_utilizationId == null)
            {
                return;
            }

            Send("niapm/v1/assets/end-utilization", new { utilizationIdentifiers = new[] { _utilizationId }, utilizationTimestamp = DateTime.UtcNow });
            // Cleared even when the end request failed, so a later Stop or Dispose does not send
            // it again.
            _utilizationId = null;
        }

        public void Dispose()
        {
            StopTrackingSystemUtilization();
        }

        private static bool Send(string route, object body)
        {
            try
            {
                using (var client = new SystemLinkHttpClient())
                {
                    // GetResult rethrows the task's own exception rather than an
                    // AggregateException, so the filter below sees HttpRequestException directly.
                    // The answer body is ignored; only success counts.
                    client.PostAsync(route, body).GetAwaiter().GetResult();
                    return true;
                }
            }
            catch (Exception e) when (e is ApiException || e is HttpRequestException)
            {
                return false;
            }
        }
    }
}
