using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Manages file uploading and offers extended features like report association.
    /// </summary>
    internal class ReportFileUploader : HttpFileUploader
    {
        private readonly ITestMonitor _testMonitor;
        private readonly string _minionId;
        /// <summary>
        /// Maps a file path to every result id it must be linked to.
        /// </summary>
        private readonly Dictionary<string, List<string>> _reports = new Dictionary<string, List<string>>();

        public ReportFileUploader(Reporter reporter)
        {
            _testMonitor = reporter.TestMonitor;
            _minionId = reporter.MinionId;
        }

        public ReportFileUploader(Reporter reporter, IFileUploader fallback) : base(fallback)
        {
            _testMonitor = reporter.TestMonitor;
            _minionId = reporter.MinionId;
            this.UseFallback = reporter.IsOffline;
        }

        /// <summary>
        /// Track tracks a binding between a file and a result, but doesn't produce side effects, like uploading.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="resultIds"></param>
        public void Track(string path, IEnumerable<string> resultIds)
        {
            // A repeated path appends result ids, so duplicates can be kept.
            if (_reports.ContainsKey(path))
            {
                _reports[path].AddRange(resultIds);
            }
            else
            {
                _reports[path] = resultIds.ToList();
            }
        }

        /// <summary>
        /// Track tracks multiple bindings between files and results, but doesn't produce side effects, like uploading.
        /// </summary>
        /// <param name="reports"></param>
        public void Track(Dictionary<string, List<string>> reports)
        {
            foreach (var report in reports)
            {
                this.Track(report.Key, report.Value);
            }
        }

        /// <summary>
        /// Report uploads tracked files and associates them to the respectful results.
        /// </summary>
        public void Report()
        {
            if (_reports != null)
            {
                foreach (var report in _reports)
                {
                    // Each tracked file is uploaded once, however many results it serves.
                    string fileId = Upload(report.Key);

                    // Linking needs data reporting enabled and a returned id; otherwise the file
                    // is only uploaded.
                    if (GlobalPluginOptions.Instance.DataReportingFeatureEnabled && !string.IsNullOrEmpty(fileId))
                    {
                        foreach (var resultId in report.Value)
                        {
                            this.AddFileIdToResult(resultId, fileId);
                        }
                    }
                }
            }
        }

        private string Upload(string path)
        {
            try
            {
                return UploadFile(path, _minionId);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                return null;
            }
        }

        public void AddFileIdToResult(string resultId, string fileId)
        {
            // Create a list to facilitate extension later
            ResultUpdateRequest request = new ResultUpdateRequest()
            {
                Id = resultId,
                FileIds = new List<string>() { fileId }
            };

            // One update call per result.
            _testMonitor.UpdateTestResult(request);
        }
    }
}
