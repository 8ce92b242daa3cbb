/*
 * Asks the systems management and asset performance management services for a software report and
 * a calibratable-assets report for a system. It then links the returned file id to each given test
 * result through the reporter's test monitor. The constructor decides once whether the utility is
 * offline. When it is, the capture-and-attach methods return a completed task and make no request.
 * Dispose releases both HTTP clients.
 */
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using NationalInstruments.SystemLink.Clients.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    internal class ReportCaptureUtility : IDisposable
    {
        private Reporter _reporter;
        private SystemsManagementHttpApi _systemsManagement;
        private AssetPerformanceManagementHttpApi _apm;
        private bool _offline;
        private bool _disposed = false;

        public ReportCaptureUtility(Reporter reporter)
        {
            _reporter = reporter;

            // An offline reporter skips creating the clients unless StoreAndForwardAlways is set;
            // with that switch on, the clients are still created.
            if (reporter.IsOffline && !reporter.StoreAndForwardAlways)
            {
                _offline = true;
                return;
            }

            try
            {
                _systemsManagement = new SystemsManagementHttpApi();
                _apm = new AssetPerformanceManagementHttpApi();
            }
            catch(ApiException)
            {
                _offline = true;
            }
        }

        public async Task<string> CaptureSystemSoftwareReportAsync(string systemId)
        {
            // Returns null when there is no client, which AttachReportAfterGenerationAsync treats
            // as nothing to attach.
            if (_systemsManagement != null)
            {
                return await _systemsManagement.PutSystemsSoftwareReportAsync(systemId).ConfigureAwait(false);
            }

            return null;
        }

        public Task CaptureAndAttachSystemSoftwareReportAsync(string systemId, List<string> resultIds)
        {
            if (!_offline)
            {
                return AttachReportAfterGenerationAsync(CaptureSystemSoftwareReportAsync(systemId), resultIds);
            }

            return Task.CompletedTask;
        }

        public async Task<string> CaptureCalibratableAssetsReportAsync(string systemId)
        {
            if (_apm != null)
            {
                return await _apm.QueryAssetsForFileIngestionAsync(systemId).ConfigureAwait(false);
            }

            return null;
        }

        public Task CaptureAndAttachCalibratableAssetsReportAsync(string systemId, List<string> resultIds)
        {
            if (!_offline)
            {
                return AttachReportAfterGenerationAsync(CaptureCalibratableAssetsReportAsync(systemId), resultIds);
            }

            return Task.CompletedTask;
        }

        private async Task AttachReportAfterGenerationAsync(Task<string> generationTask, List<string> resultIds)
        {
            // Any exception, whether from generation or from the update call, is swallowed here,
            // so the returned task always completes successfully.
            try
            {
                List<ResultUpdateRequest> updates = new List<ResultUpdateRequest>();

                // The single generation task is awaited once per result id. After the first await
                // it is already complete and yields the same id, so the request runs only once.
                // With no result ids the task is never awaited.
                foreach (string resultId in resultIds)
                {
                    string fileId = await generationTask.ConfigureAwait(false);

                    if (!string.IsNullOrEmpty(fileId))
                    {
                        updates.Add(new ResultUpdateRequest() { Id = resultId, FileIds = new List<string>() { fileId } });
                    }
                }

                // A null or empty file id leaves the list empty, and then no update call is sent.
                if (updates.Any())
                {
                    _reporter.TestMonitor.UpdateTestResults(updates);
                }
            }
            catch (ApiException)
            { }
            catch (HttpRequestException)
            { }
            catch (Exception)
            { }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_systemsManagement", Justification = "CA bug, it is being disposed")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_apm", Justification = "CA bug, it is being disposed")]
        protected virtual void Dispose(bool disposing)
        {
            // Releases the clients only on explicit disposal, and the flag makes repeated calls
            // no-ops.
            if (disposing)
            {
                if (!_disposed)
                {
                    _systemsManagement?.Dispose();
                    _apm?.Dispose();
                    _disposed = true;
                }
            }
        }
    }
}
