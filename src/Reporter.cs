/*
 * Turns a TestStand execution into a TestMonitor result and its steps, then uploads report files
 * and attaches system reports to every result this reporter has created. The adapter calls it in
 * order: CreateMessageService builds the client and GetTestStandStatusLocalizationSettings fills
 * the status name map. Then, for each run, InitializeForResult resets run state, ParseResultData
 * fills the pending result from the UUT, and BeginExecution or ResumeExecution sets the result id.
 * ProcessResultData turns each batch of step deltas into create and update requests, and
 * FinalizeExecution writes the final status. TrackReportPath links report files to result ids as
 * runs end, and ProcessResultsFile uploads them and, when the TestStand version allows, finalizes
 * the results. Step ids, the root step and the incomplete-step map are per run, while created
 * result ids and known reports accumulate across runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using NationalInstruments.SystemLink.Clients.Core;
using NationalInstruments.Skyline.SkylineMessageLibrary.TestMonitorMessages;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.TestMonitorClient.Errors;
using NationalInstruments.Skyline.TestMonitorClient.Steps;
using NationalInstruments.Skyline.TestMonitorClient.Extensions;
using NationalInstruments.Skyline.TestMonitorClient.Api;
using static NationalInstruments.Skyline.TestMonitorClient.Api.TestMonitorExtensions;
using static NationalInstruments.Skyline.TestMonitorClient.Extensions.PropertyObjectExtensions;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// A NI TestMonitor compatible test result data reporter for TestStand.
    /// </summary>
    public sealed class Reporter : IConnectionState, IDisposable
    {
        /// <summary>
        /// Specifies the default message to be given when SystemLink clients are not properly configured.
        /// </summary>
        internal static string DefaultNotConfiguredErrorMessage = "<not configured>";

        /// <summary>
        /// Maximum number of threads allowed for uploading test results.
        /// </summary>
        public const int UploadThreadCount = 4;

        /// <summary>
        /// Used to store the base and service pack version of TestStand.
        /// Value is major or minor version / Indicates the TestStand base version when used for the version built for TestStand2019.
        /// </summary>
        public const ulong TestStand2019MajorVersion = 19UL;

        /// <summary>
        /// Indicates the TestStand service pack version, when used with the version built for pre-service pack TestStand2019.
        /// </summary>
        public const ulong TestStandPreServicePackMinorVersion = 0UL;

        /// <summary>
        /// The pending result: ParseResultData fills it, GetStepFromPropertyObject adds file ids to
        /// it, and FinalizeExecution copies its fields into the final update.
        /// </summary>
        private ResultCreateRequest _result;
        /// <summary>
        /// Null until BeginExecution creates a result with data reporting on, or until
        /// ResumeExecution supplies one; every step request carries it as its ResultId.
        /// </summary>
        private string _resultId;
        /// <summary>
        /// A new GUID for each InitializeForResult; it only prefixes step ids once a run is
        /// resumed.
        /// </summary>
        private string _executionId;
        /// <summary>
        /// The first step in the run that has the provisional marker; that step is sent with no
        /// parent.
        /// </summary>
        private string _rootStepId;
        /// <summary>
        /// When true, FullyQualifiedId returns the prefixed form.
        /// </summary>
        private bool _resumed;
        /// <summary>
        /// Steps already created whose last status was not terminal, keyed by fully qualified step
        /// id, so later deltas for them become updates instead of duplicate creations.
        /// </summary>
        private Dictionary<string, StepCreateRequest> _incompleteSteps;
        /// <summary>
        /// Every result id created or resumed by this reporter, across runs, because
        /// InitializeForResult does not clear it. System and asset reports are attached to all of
        /// these ids, and each gets FinalizeResult.
        /// </summary>
        private readonly List<string> _overallCreatedResultIds;
        /// <summary>
        /// Machine name captured once at construction and passed to each socket status manager.
        /// </summary>
        private readonly string _systemName;
        /// <summary>
        /// Maps a report file path to the result ids whose runs wrote it, so several runs can share
        /// one path; nothing in this class removes entries.
        /// </summary>
        private readonly Dictionary<string, List<string>> _knownReports;
        /// <summary>
        /// Read from the salt minion_id file; null when it can't be read.
        /// </summary>
        private string _minionId;
        /// <summary>
        /// Set by CreateBatchId or SetCurrentBatchId, and stored on a result only under the batch
        /// process model.
        /// </summary>
        private string _currentBatchId;
        /// <summary>
        /// Created per run in BeginExecution or ResumeExecution; disposed and cleared in
        /// InitializeForResult.
        /// </summary>
        private SocketStatusManager _socketStatusManager;
        /// <summary>
        /// Started in BeginExecution or ResumeExecution for socket 0 only, and stopped in
        /// TrackReportPath.
        /// </summary>
        private readonly AssetUtilizationTracker _assetUtilizationTracker;

        /// <summary>
        /// Null until CreateMessageService succeeds; methods that call it without the
        /// null-conditional operator need that to have happened first.
        /// </summary>
        internal ITestMonitor TestMonitor { get; private set; }

        /// <summary>
        /// Test socket index read from the UUT, set to 0 when negative; only socket 0 starts
        /// utilization tracking, and delayed emails are sent for this socket.
        /// </summary>
        internal int Socket { get; private set; }

        /// <summary>
        /// Gets TestStand's major version
        /// An example of the version format goes as follows:
        /// Version 19.0 Build 622 (SVN:Unknown @ HEAD) x86 Debug (08 Apr 2020 16:29)
        /// The version shows the format: MajorVersion.MinorVersion
        /// Setting 19 will set this property to be TestStand 2019 version.
        /// </summary>
        public ulong MajorVersion { get; set; }

        /// <summary>
        /// Gets TestStand's minor version
        /// An example of the version format goes as follows:
        /// Version 19.0 Build 622 (SVN:Unknown @ HEAD) x86 Debug (08 Apr 2020 16:29)
        /// The version shows the format: MajorVersion.MinorVersion
        /// Setting 0 will set this property to be pre-service pack.
        /// Setting 1 and above would indicate the service pack number, for example using 1 would be service pack 1.
        /// </summary>
        public ulong MinorVersion { get; set; }

        /// <summary>
        /// Gets or sets whether the Reporter is offline.
        /// </summary>
        public bool IsOffline { get; set; }

        public bool StoreAndForwardAlways { get; set; }

        /// <summary>
        /// Gets whether or not it is possible to upload report files and attachments delayed (after in adapter)
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Re", Justification = "The spellchecker is wrong")]
        public bool ReEnableFileUpload
        {
            get
            {
                // On pre-service pack TestStand 2019 delayed upload is enabled only while offline;
                // any other version returns true.
                return MajorVersion.Equals(TestStand2019MajorVersion) && MinorVersion.Equals(TestStandPreServicePackMinorVersion) ? IsOffline : true;
            }
        }

        /// <summary>
        /// The value the constructor read from the minion ID file, or null if that file couldn't be
        /// read.
        /// </summary>
        public string MinionId
        {
            get
            {
                return _minionId;
            }
        }

        /// <summary>
        /// Maps each status name constant to TestStand's localized text. It starts empty, so
        /// ParseResultData, TerminateIncompleteSteps and MatchesKnownStatus throw
        /// KeyNotFoundException until GetTestStandStatusLocalizationSettings has run.
        /// </summary>
        private Dictionary<string, string> _localizedStatusStringBindings = new Dictionary<string, string>();

        /// <summary>
        /// Converts the engine start time to UTC once; every step's StartedAt is this instant plus
        /// the step's start offset. The minion ID is read before TestMonitor exists, so a read
        /// failure here is not logged. With no minion ID and store-and-forward off, the
        /// UnmanagedSystem error triple is returned, but the object is still fully built.
        /// </summary>
        public Reporter(NationalInstruments.TestStand.Interop.API.PropertyObject engineInitializationTime, NationalInstruments.TestStand.Interop.API.PropertyObject engineInitializationStartDate, out bool errorOccurred, out int errorCode, out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = null;

            // Runs first, ahead of any client creation in CreateMessageService.
            SecurityProtocols.Configure();

            _engineInitializationTimestamp = GetDateTimeFromTestStandFormat(engineInitializationTime, engineInitializationStartDate).ToUniversalTime();
            _systemName = Environment.MachineName;
            _knownReports = new Dictionary<string, List<string>>();
            _minionId = GetMinionId();
            _overallCreatedResultIds = new List<string>();
            _assetUtilizationTracker = new AssetUtilizationTracker(_minionId);

            if (_minionId == null && !GlobalPluginOptions.Instance.StoreAndForwardEnabled)
            {
                (errorOccurred, errorCode, errorMessage) = TestMonitorClientErrorCodes.UnmanagedSystem;
            }
        }
        /// <summary>
        /// Stores a new GUID as the batch id for ParseResultData and returns the same string;
        /// SetCurrentBatchId stores an existing id instead.
        /// </summary>
        public string CreateBatchId()
        {
            _currentBatchId = Guid.NewGuid().ToString();
            return _currentBatchId;
        }

        public void SetCurrentBatchId(string id)
        {
            _currentBatchId = id;
        }

        /// <summary>
        /// Resets per-run state. It must run before ParseResultData and ProcessResultData, which
        /// dereference _result and _incompleteSteps. Disposing the previous socket status manager
        /// here ends the prior run's status tracking. _overallCreatedResultIds and _knownReports
        /// are kept.
        /// </summary>
        public void InitializeForResult()
        {
            _result = new ResultCreateRequest()
            {
                SystemId = this._minionId,
                HostName = System.Environment.MachineName,
                Keywords = new List<string>(),
                FileIds = new List<string>(),
            };

            _incompleteSteps = new Dictionary<string, StepCreateRequest>();
            _socketStatusManager?.Dispose();
            _socketStatusManager = null;
            _executionId = Guid.NewGuid().ToString();
            _resultId = null;
            _rootStepId = null;
            _resumed = false;
        }

        /// <summary>
        /// Replaces the whole map; each key is a status name constant and each value is TestStand's
        /// localized text for it. Call it before any status parsing.
        /// </summary>
        public void GetTestStandStatusLocalizationSettings(string done, string skipped, string passed, string failed, string error, string running, string looping, string terminated, string waiting)
        {
            _localizedStatusStringBindings = new Dictionary<string, string>
            {
                {TestMonitorClientConstants.DoneStatusName, done },
                {TestMonitorClientConstants.SkippedStatusName, skipped},
                {TestMonitorClientConstants.PassedStatusName, passed },
                {TestMonitorClientConstants.FailedStatusName, failed },
                {TestMonitorClientConstants.ErrorStatusName, error },
                {TestMonitorClientConstants.RunningStatusName, running },
                {TestMonitorClientConstants.LoopingStatusName, looping },
                {TestMonitorClientConstants.TerminatedStatusName, terminated },
                {TestMonitorClientConstants.WaitingStatusName, waiting }
            };
        }

        /// <summary>
        /// Fills the pending result from the UUT and run details, so InitializeForResult must run
        /// first. The status starts as RUNNING with its localized name, and StartedAt is stored
        /// both as a field and as a round-trip "o" formatted string property.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        public void ParseResultData(NationalInstruments.TestStand.Interop.API.PropertyObject startTime, NationalInstruments.TestStand.Interop.API.PropertyObject startDate, NationalInstruments.TestStand.Interop.API.PropertyObject uut, string programFile, string loginName, string processModelName, int socketCount)
        {
            _result.ProgramName = Path.GetFileName(programFile);
            _result.Status = new Status() { StatusType = StatusType.RUNNING, StatusName = _localizedStatusStringBindings[TestMonitorClientConstants.RunningStatusName] };
            _result.StartedAt = GetDateTimeFromTestStandFormat(startTime, startDate).ToUniversalTime();
            _result.Properties = new Dictionary<string, string>
            {
                {TestMonitorClientConstants.ResultPropertySourceKey, TestMonitorClientConstants.ResultPropertySourceValue },
                {TestMonitorClientConstants.ResultPropertyTestStandStartTime, _result.StartedAt.ToString("o") }
            };
            // An empty login is sent as no operator rather than as an empty string.
            _result.Operator = string.IsNullOrEmpty(loginName) ? null : loginName;

            _result.SerialNumber = uut.GetValString(TestMonitorClientConstants.UutSerialNumber, 0);
            var testSocketPartNumber = uut.GetValString(TestMonitorClientConstants.UutPartNumber, 0);
            // The part number is set only when it is non-empty, while the serial number is always
            // assigned, even if empty.
            if (!string.IsNullOrEmpty(testSocketPartNumber))
            {
                _result.PartNumber = testSocketPartNumber;
            }

            var batchSerialNumber = uut.GetValString(TestMonitorClientConstants.UutBatchSerialNumber, 0);
            if (!string.IsNullOrEmpty(batchSerialNumber))
            {
                _result.Properties.Add(TestMonitorClientConstants.ResultPropertyBatchSerialNumberKey, batchSerialNumber);
            }

            // A negative index such as -1 adds no socket property and sets Socket to 0, so that
            // run counts as socket 0 for utilization tracking and emails.
            Socket = (int)uut.GetValNumber(TestMonitorClientConstants.UutTestSocketIndex, 0);
            if (Socket >= 0)
            {
                _result.Properties.Add(TestMonitorClientConstants.ResultPropertyTestSocketIndexKey, Socket.ToString());
            }
            else
            {
                Socket = 0;
            }

            if (!string.IsNullOrEmpty(processModelName))
            {
                _result.Properties.Add(TestMonitorClientConstants.ResultPropertyProcessModelNameKey, processModelName);
                // Only the batch process model tags the result with the batch id, which is null if
                // neither CreateBatchId nor SetCurrentBatchId has run.
                if (processModelName == TestMonitorClientConstants.BatchProcessModelName)
                {
                    _result.Properties.Add(TestMonitorClientConstants.ResultPropertyBatchIdKey, _currentBatchId);
                }
            }

            _result.Properties.Add(TestMonitorClientConstants.ResultPropertySocketCount, socketCount.ToString());

            // Each additional data entry whose value converts to a string becomes a property; any
            // other entry is dropped. Dictionary.Add throws ArgumentException if a name equals a
            // key already present.
            var numAdditionalDataProps = uut.GetNumSubProperties(TestMonitorClientConstants.UutAdditionalData);
            for (int i = 0; i < numAdditionalDataProps; i++)
            {
                // A string name/value pair is the lowest common denominator that can be
                // be retrieved as its own PropertyObject.
                string name = uut.GetNthSubPropertyName(TestMonitorClientConstants.UutAdditionalData, i, 0);
                if (uut.GetNthSubProperty(TestMonitorClientConstants.UutAdditionalData, i, 0).TryGetValueAsString(out string value))
                {
                    _result.Properties.Add(name, value);
                }
            }
        }

        /// <summary>
        /// With data reporting on, creates the result on the server and records its id; with it
        /// off, _resultId stays null and only local tracking starts.
        /// </summary>
        public void BeginExecution(string programFile, string loginName, out bool errorOccurred, out int errorCode, out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = null;
            try
            {
                if (GlobalPluginOptions.Instance.DataReportingFeatureEnabled)
                {
                    var resultResponse = TestMonitor.CreateTestResult(_result);
                    _resultId = resultResponse.Id;
                    _overallCreatedResultIds.Add(resultResponse.Id);
                }

                // _resultId stays null if data reporting is disabled, because InitializeForResult
                // clears it.
                _socketStatusManager = new SocketStatusManager(_resultId, _result, _systemName, StatusType.RUNNING, IsOffline);
                // These steps come after CreateTestResult returns, so a failed create skips both
                // the status manager and the registry registration.
                ReporterRegistry.Instance.RegisterReporter(this);
            }
            catch (ApiException e)
            {
                // With store-and-forward on, an ApiException is swallowed and the method goes on
                // to utilization tracking; otherwise it becomes the out triple and the method
                // returns early.
                if (!GlobalPluginOptions.Instance.StoreAndForwardEnabled)
                {
                    (errorOccurred, errorCode, errorMessage) = TestMonitor.ConvertToErrorTripleOrThrow(e);
                    return;
                }
            }

            // Only socket 0 starts utilization tracking, so a multi-socket run tracks the system
            // once.
            if (GlobalPluginOptions.Instance.AssetUtilizationTrackingEnabled && Socket == 0)
            {
                _assetUtilizationTracker.BeginTrackingSystemUtilization(loginName, Path.GetFileName(programFile));
            }
        }

        /// <summary>
        /// Reattaches to an existing result instead of creating one. Setting _resumed before any
        /// steps arrive makes every later step id and module parameter key carry the _executionId
        /// prefix, so id 42 becomes the GUID followed by "_42" and can't collide with ids the
        /// earlier run sent. The result id joins the overall list before any server call, so it is
        /// kept even if the keyword update fails.
        /// </summary>
        public void ResumeExecution(
            string resultId,
            string programFile,
            string loginName,
            out bool errorOccurred,
            out int errorCode,
            out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = null;

            _resultId = resultId;
            _overallCreatedResultIds.Add(resultId);

            _resumed = true;

            try
            {
                // Here the status manager and the registration come before the server call, so
                // both exist even if the keyword update throws.
                _socketStatusManager = new SocketStatusManager(_resultId, _result, _systemName, StatusType.RUNNING, IsOffline);
                ReporterRegistry.Instance.RegisterReporter(this);

                if (GlobalPluginOptions.Instance.DataReportingFeatureEnabled)
                {
                    // Sends only the "resumed" keyword for the result; no other field is changed
                    // here.
                    TestMonitor.UpdateTestResult(new ResultUpdateRequest()
                    {
                        Id = _resultId,
                        Keywords = new List<string>() { "resumed" },
                    });
                }
            }
            catch (ApiException e)
            {
                if (!GlobalPluginOptions.Instance.StoreAndForwardEnabled)
                {
                    (errorOccurred, errorCode, errorMessage) = TestMonitor.ConvertToErrorTripleOrThrow(e);
                    return;
                }
            }

            if (GlobalPluginOptions.Instance.AssetUtilizationTrackingEnabled && Socket == 0)
            {
                _assetUtilizationTracker.BeginTrackingSystemUtilization(loginName, Path.GetFileName(programFile));
            }
        }

        /// <summary>
        /// Turns one batch of step deltas into create and update requests. The arrays are read in
        /// parallel by index, so element i of deltaResults, parentIds and stepDataElements must
        /// describe the same step, while moduleParameters is parsed again for each step. Exceptions
        /// from the server calls are not caught here.
        /// </summary>
        public void ProcessResultData(
            NationalInstruments.TestStand.Interop.API.PropertyObject deltaResults,
            NationalInstruments.TestStand.Interop.API.PropertyObject parentIds,
            NationalInstruments.TestStand.Interop.API.PropertyObject moduleParameters,
            NationalInstruments.TestStand.Interop.API.PropertyObject stepDataElements,
            out bool errorOccurred,
            out int errorCode,
            out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = null;

            var numResults = deltaResults.GetNumElements();
            var updates = new List<StepUpdateRequest>();
            var creations = new List<StepCreateRequest>();
            for (int i = 0; i < numResults; i++)
            {
                var result = deltaResults.GetPropertyObjectByOffset(i, 0);
                var data = stepDataElements.GetPropertyObjectByOffset(i, 0);
                var parentId = (int)parentIds.GetValNumberByOffset(i, 0);
                // Entries that carry the thread-complete marker produce no request.
                if (result.Exists(TestMonitorClientConstants.StepThreadComplete, 0))
                {
                    // We don't care about filtering removed steps because the deltas only ever contain new, updated, or incomplete steps.
                    continue;
                }
                // Converting a step also merges its attachment file ids into _result.FileIds.
                StepCreateRequest createRequest = GetStepFromPropertyObject(result, parentId, moduleParameters, data);
                // Trace for one step id: a first delta with RUNNING is created and stored; a later
                // delta with PASSED is sent as an update and removed; a step first seen as PASSED
                // is created and never stored.
                if (_incompleteSteps.ContainsKey(createRequest.StepId))
                {
                    updates.Add(ConvertToUpdate(createRequest));
                    if (IsTerminal(createRequest.Status.StatusType))
                    {
                        _incompleteSteps.Remove(createRequest.StepId);
                    }
                    else
                    {
                        _incompleteSteps[createRequest.StepId] = createRequest;
                    }
                }
                else
                {
                    creations.Add(createRequest);
                    if (!IsTerminal(createRequest.Status.StatusType))
                    {
                        _incompleteSteps.Add(createRequest.StepId, createRequest);
                    }
                }
            }

            // Creations are sent before updates, so if a step appears twice in one batch, its
            // update refers to a step already sent. With data reporting off, the requests are
            // built and then discarded.
            if (GlobalPluginOptions.Instance.DataReportingFeatureEnabled)
            {
                TestMonitor.CreateTestSteps(creations);
                TestMonitor.UpdateTestSteps(updates);
            }
        }

        /// <summary>
        /// Writes the final status and total time from the finalized root step into the result and
        /// sends all the result's fields in one update. A TERMINATED result first marks any
        /// still-open steps as terminated. Delayed emails go out for any terminal status, whether
        /// or not data reporting is on, and the socket status manager, if present, takes the new
        /// status.
        /// </summary>
        public void FinalizeExecution(NationalInstruments.TestStand.Interop.API.PropertyObject finalizedRoot)
        {
            var status = GetStatus(finalizedRoot);
            double totalTime = GetTotalTime(finalizedRoot);

            _result.Status = status;
            _result.TotalTimeInSeconds = totalTime;

            if (GlobalPluginOptions.Instance.DataReportingFeatureEnabled)
            {
                if (_result.Status.StatusType == StatusType.TERMINATED)
                {
                    TerminateIncompleteSteps();
                }

                // We separate out finalization from creation since otherwise we would have to wait for the data model to
                // fully initialize before we could create an entry for it.
                TestMonitor.UpdateTestResult(new ResultUpdateRequest()
                {
                    Id = _resultId,
                    FileIds = _result.FileIds,
                    Keywords = _result.Keywords,
                    ProgramName = _result.ProgramName,
                    Properties = _result.Properties,
                    StartedAt = _result.StartedAt,
                    TotalTimeInSeconds = _result.TotalTimeInSeconds,
                    Status = _result.Status,
                    SystemId = _result.SystemId,
                });
            }

            if (IsTerminal(_result.Status.StatusType))
            {
                EmailNotificationControlEndpoint.Instance.SendDelayedEmails(Socket, _result.Status.StatusType);
            }

            if (_socketStatusManager != null)
            {
                _socketStatusManager.CurrentStatus = status.StatusType;
            }
        }

        /// <summary>
        /// Sends one update for each step still in _incompleteSteps with status TERMINATED. It also
        /// rewrites the status entry in any data parameter that has one, so the step data matches
        /// the step status. The map is not emptied afterwards.
        /// </summary>
        private void TerminateIncompleteSteps()
        {
            if (_incompleteSteps.Count == 0)
            {
                return;
            }
            var terminatedStatusString = _localizedStatusStringBindings[TestMonitorClientConstants.TerminatedStatusName];
            var incompleteStepUpdates = _incompleteSteps.Values.Select(incompleteStepRequest =>
            {
                var updateRequest = ConvertToUpdate(incompleteStepRequest);
                updateRequest.Status = new Status
                {
                    StatusType = StatusType.TERMINATED,
                    StatusName = terminatedStatusString
                };
                var statusParameterPairs = updateRequest.Data.Parameters.Where((dataParameter) => dataParameter.ContainsKey(TestMonitorClientConstants.DataParameterStatusKey));
                foreach (var statusParameterPair in statusParameterPairs)
                {
                    statusParameterPair[TestMonitorClientConstants.DataParameterStatusKey] = terminatedStatusString;
                }
                return updateRequest;
            }).ToList();

            TestMonitor.UpdateTestSteps(incompleteStepUpdates);
        }

        /// <summary>
        /// Uploads tracked report files and attaches system software and calibratable asset reports
        /// to every result created by this reporter. The two reports are captured on pool threads
        /// while the report file uploads run, and they are waited for at the end. Only an
        /// ApiException from them is logged; other exceptions propagate. Nothing happens when
        /// report upload is disabled.
        /// </summary>
        public void ProcessResultsFile()
        {
            if (!GlobalPluginOptions.Instance.ReportUploadOptions.Enabled)
            {
                return;
            }

            Task systemReportResponse = null;
            Task assetReportResponse = null;

            var captureUtil = new ReportCaptureUtility(this);

            if (GlobalPluginOptions.Instance.ReportUploadOptions.SystemSoftwareReports)
            {
                systemReportResponse = Task.Run(() => captureUtil.CaptureAndAttachSystemSoftwareReportAsync(_minionId, _overallCreatedResultIds));
            }

            if (GlobalPluginOptions.Instance.ReportUploadOptions.AssetReports)
            {
                assetReportResponse = Task.Run(() => captureUtil.CaptureAndAttachCalibratableAssetsReportAsync(_minionId, _overallCreatedResultIds));
            }

            // Because report file uploads failed for pre-patch TestStand 2019 and attachments are not supported while offline:
            //     Disable report file uploads if pre-patch TestStand 2019 while online
            //     Enable report file uploads (delayed) if pre-patch TestStand 2019 while offline
            //     Enable report file uploads if post-patch TestStand 2019

            if (MajorVersion < TestStand2019MajorVersion || (ReEnableFileUpload))
            {
                // Version gate: a version below 19 uploads; 19.0 online skips, because
                // ReEnableFileUpload is then false; 19.0 offline and 19.1 upload. When the upload
                // is skipped, FinalizeResult is not called either. The GroupBy key selector
                // captures index and increments it once per report entry.
                var index = 0;
                // Split the reports up into sections, divided by the number of threads to use.
                var reportSections = _knownReports
                    .GroupBy(reportKvp => index++ % UploadThreadCount,
                            reportKvp => reportKvp)
                    .Select(reportGroup => reportGroup.ToDictionary(kvp => kvp.Key, kvp => kvp.Value))
                    .ToList();

                // Trace: six reports r0 to r5 get keys 0,1,2,3,0,1, giving the sections {r0,r4},
                // {r1,r5}, {r2} and {r3}. There are at most UploadThreadCount sections, and none
                // when no reports are known.
                var uploadTasks = new List<Task>();

                foreach (var reports in reportSections)
                {
                    ReportFileUploader reporter;
                    // With store-and-forward on, uploads go through LocalFileUploader; otherwise
                    // the uploader's default constructor is used.
                    if (GlobalPluginOptions.Instance.StoreAndForwardEnabled)
                    {
                        reporter = new ReportFileUploader(this, new LocalFileUploader());
                    }
                    else
                    {
                        reporter = new ReportFileUploader(this);
                    }

                    reporter.Track(reports);
                    uploadTasks.Add(Task.Run(() => reporter.Report()));
                }

                // Blocks until every section finishes; an empty task list completes at once.
                // Results are finalized only after all uploads are done, once for each id created
                // across runs.
                Task.WhenAll(uploadTasks).GetAwaiter().GetResult();

                foreach (var resultId in _overallCreatedResultIds)
                {
                    TestMonitor.FinalizeResult(resultId);
                }
            }

            // Either report kind is awaited; a task whose option is off is null.
            if (GlobalPluginOptions.Instance.ReportUploadOptions.SystemSoftwareReports || GlobalPluginOptions.Instance.ReportUploadOptions.AssetReports)
            {
                try
                {
                    // GetResult throws the task's own exception, not an AggregateException.
                    systemReportResponse?.GetAwaiter().GetResult();
                }
                catch (ApiException apiException)
                {
                    TestMonitor?.LogError("Attempted to attach a System Software report, but failed with error " + apiException.Error.Name + ": " + apiException.Message);
                }

                try
                {
                    assetReportResponse?.GetAwaiter().GetResult();
                }
                catch (ApiException apiException)
                {
                    TestMonitor?.LogError("Attempted to attach an Asset report, but failed with error " + apiException.Error.Name + ": " + apiException.Message);
                }
            }
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Only clears the error triple; setup happens in the constructor and in
        /// CreateMessageService.
        /// </summary>
        public void Initialize(out bool errorOccurred, out int errorCode, out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = null;
        }

        /// <summary>
        /// Builds the TestMonitor client with this reporter as its connection state. It must run
        /// before any method that calls TestMonitor directly.
        /// </summary>
        public void CreateMessageService(out bool errorOccurred, out int errorCode, out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = null;
            try
            {
                TestMonitor = new TestMonitorFactory().Create(this);
            }
            catch (ApiException e)
            {
                (errorOccurred, errorCode, errorMessage) = TestMonitor.ConvertToErrorTripleOrThrow(e);
            }
        }

        /// <summary>
        /// Called as a run ends. It stops utilization tracking, then reads the default report
        /// plugin's file path for socketIndex and links it to the thread's latest run id. A
        /// COMException while walking the plugins or runtime variables drops this report without an
        /// error.
        /// </summary>
        public void TrackReportPath(NationalInstruments.TestStand.Interop.API.PropertyObject plugins, NationalInstruments.TestStand.Interop.API.PropertyObject runtimeVariables, int socketIndex)
        {
            // The run is over, so its utilization ends whether or not a report is found.
            _assetUtilizationTracker.StopTrackingSystemUtilization();

            if (!GlobalPluginOptions.Instance.ReportUploadOptions.Enabled)
            {
                return;
            }

            // Null means no plugin uses the default report sequence file, so there is no report to
            // track.
            var defaultReporterReference = Reporter.GetDefaultReporterReference(plugins);

            if (defaultReporterReference == null)
            {
                return;
            }

            try
            {
                var reportPath = defaultReporterReference
                    .GetPropertyObject(TestMonitorClientConstants.PerSocketPluginList, 0)
                    .GetPropertyObjectByOffset(socketIndex, 0)
                    .GetValString(TestMonitorClientConstants.DefaultReportFilePath, 0);

                var resultId = runtimeVariables.GetValString(TestMonitorClientConstants.CurrentThreadLatestRunId, 0);

                // Empty paths are skipped; a path seen again gains another result id instead of a
                // second entry.
                if (!string.IsNullOrEmpty(reportPath))
                {
                    AddNewReport(reportPath, resultId);
                }
            }
            // If Report.Path is not found, we cannot process report uploads.
            catch (COMException)
            {
                return;
            }
        }

        /// <summary>
        /// Returns null before BeginExecution with data reporting on, or before ResumeExecution.
        /// </summary>
        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Want to avoid breaking TS adapter")]
        public string GetCurrentResultId()
        {
            return _resultId;
        }

        [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Want to avoid breaking TS adapter")]
        public ResultCreateRequest GetCurrentResultData()
        {
            return _result;
        }

        /// <summary>
        /// Attaches one file id to the current result and ignores server errors. An empty id, or no
        /// result id (for example when data reporting is off), makes it a no-op.
        /// </summary>
        public void AttachFile(string fileId)
        {
            if (string.IsNullOrEmpty(fileId) || string.IsNullOrEmpty(_resultId))
            {
                return;
            }

            var updateRequest = new ResultUpdateRequest()
            {
                Id = _resultId,
                FileIds = new List<string>() { fileId },
            };

            try
            {
                TestMonitor.UpdateTestResult(updateRequest);
            }
            catch (ApiException) { }
        }

        /// <summary>
        /// Sends a single keyword for the current result; an ApiException from the update reaches
        /// the caller.
        /// </summary>
        public void AddKeyword(string keyword)
        {
            if (!GlobalPluginOptions.Instance.DataReportingFeatureEnabled || string.IsNullOrEmpty(keyword))
            {
                return;
            }

            var updateRequest = new ResultUpdateRequest()
            {
                Id = _resultId,
                Keywords = new List<string>() { keyword },
            };

            TestMonitor.UpdateTestResult(updateRequest);
        }

        /// <summary>
        /// Both key and value must be non-empty; one property is sent, and an ApiException reaches
        /// the caller.
        /// </summary>
        public void AddProperty(string key, string value)
        {
            if (!GlobalPluginOptions.Instance.DataReportingFeatureEnabled || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }

            var updateRequest = new ResultUpdateRequest()
            {
                Id = _resultId,
                Properties = new Dictionary<string, string>()
                {
                    { key, value },
                }
            };

            TestMonitor.UpdateTestResult(updateRequest);
        }

        private void AddNewReport(string filepath, string resultId)
        {
            // If the filepath already exists in _knownReports, we add the resultId to the existing list.
            if (_knownReports.TryGetValue(filepath, out List<string> outResultIdList))
            {
                _knownReports[filepath].Add(resultId);
            }
            // If the filepath does not already exist, we create a new entry in _knownReports at the filepath value with the resultId.
            else
            {
                _knownReports[filepath] = new List<string>() { resultId };
            }
        }

        /// <summary>
        /// Builds a DateTime from TestStand's separate date and time containers, truncating each
        /// number to int. The result has unspecified kind, so the callers' ToUniversalTime treats
        /// it as local time. Out-of-range parts such as month 0 throw ArgumentOutOfRangeException.
        /// </summary>
        private static DateTime GetDateTimeFromTestStandFormat(NationalInstruments.TestStand.Interop.API.PropertyObject time, NationalInstruments.TestStand.Interop.API.PropertyObject date)
        {
            int year = (int)date.GetValNumber(TestMonitorClientConstants.DateYearName, 0);
            int month = (int)date.GetValNumber(TestMonitorClientConstants.DateMonthName, 0);
            int day = (int)date.GetValNumber(TestMonitorClientConstants.DateMonthDayName, 0);
            int hours = (int)time.GetValNumber(TestMonitorClientConstants.TimeHoursName, 0);
            int minutes = (int)time.GetValNumber(TestMonitorClientConstants.TimeMinutesName, 0);
            int seconds = (int)time.GetValNumber(TestMonitorClientConstants.TimeSecondsName, 0);
            int milliseconds = (int)time.GetValNumber(TestMonitorClientConstants.TimeMillisecondsName, 0);

            return new DateTime(year, month, day, hours, minutes, seconds, milliseconds);
        }

        /// <summary>
        /// Returns the first plugin whose sequence file name equals the default report program
        /// name, or null if none does; entries that can't be read as property objects are skipped.
        /// </summary>
        private static NationalInstruments.TestStand.Interop.API.PropertyObject GetDefaultReporterReference(NationalInstruments.TestStand.Interop.API.PropertyObject pluginList)
        {
            int numElements = pluginList.GetNumElements();
            for (int i = 0; i < numElements; i++)
            {
                try
                {
                    var plugin = pluginList.GetPropertyObjectByOffset(i, 0);
                    var sequenceFileName = plugin.GetValString(TestMonitorClientConstants.PluginSequenceFileName, 0);
                    if (sequenceFileName == TestMonitorClientConstants.DefaultReportProgramName)
                    {
                        return plugin;
                    }
                }
                catch (COMException)
                {
                    // Some plugins are fully loaded, meaning they end up being a string in the plugin list rather than a PropertyObject.
                    // Numbers in plugin lists are apparently converted to strings as well.
                    // This COMException would then occur if we did not convert to a PropertyObject.
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a create request for one step. Inputs and outputs come from module parameters
        /// keyed by the same fully qualified id, so a step without a matching entry gets empty
        /// lists. As side effects, it may set _rootStepId and adds the step's attachment ids to
        /// _result.FileIds.
        /// </summary>
        private StepCreateRequest GetStepFromPropertyObject(NationalInstruments.TestStand.Interop.API.PropertyObject result, int parentId, NationalInstruments.TestStand.Interop.API.PropertyObject moduleParameters, NationalInstruments.TestStand.Interop.API.PropertyObject data)
        {
            var status = GetStatus(result);

            // Each parameter's value is converted to a plain object with GetValueAsObject before
            // it goes into the request.
            var parsedModuleInputs = ParseModuleInputs(moduleParameters).ToDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value.Select(inner => new NamedValue()
                {
                    Name = inner.Key,
                    Value = inner.Value.GetValueAsObject()
                }).ToList());

            var parsedModuleOutputs = ParseModuleOutputs(moduleParameters).ToDictionary(
                kvp => kvp.Key,
                kvp => kvp.Value.Select(inner => new NamedValue()
                {
                    Name = inner.Key,
                    Value = inner.Value.GetValueAsObject()
                }).ToList());

            var stepId = GetStepId(result);

            // Once a run is resumed, stepId and the module parameter keys both carry the GUID
            // prefix.
            if (!parsedModuleInputs.TryGetValue(stepId, out List<NamedValue> inputs))
            {
                inputs = new List<NamedValue>();
            }

            if (!parsedModuleOutputs.TryGetValue(stepId, out List<NamedValue> outputs))
            {
                outputs = new List<NamedValue>();
            }

            // This should only be executed once, and only in the root step.
            if (result.Exists(TestMonitorClientConstants.StepIsProvisional, 0) && _rootStepId == null)
            {
                _rootStepId = stepId;
            }

            // The root step is sent with a null parent; every other step gets the fully qualified
            // form of parentId. StartedAt adds the step's start offset in seconds to the engine
            // start, so 12.5 after 10:00:00 UTC gives 10:00:12.5 UTC.
            var createRequest = new StepCreateRequest()
            {
                StepId = stepId,
                Name = result.GetFormattedValue(TestMonitorClientConstants.StepName, 0, string.Empty, true, ""),

                ParentId = IsExecutionRoot(stepId) ? null : FullyQualifiedId(parentId),
                ResultId = _resultId,

                StartedAt = _engineInitializationTimestamp.AddSeconds(result.GetValNumber(TestMonitorClientConstants.StepStartTime, 0)),
                Status = status,
                StepType = result.GetFormattedValue(TestMonitorClientConstants.StepType, 0, string.Empty, true, ""),
                TotalTimeInSeconds = GetTotalTime(result),

                Inputs = inputs,
                Outputs = outputs,
                DataModel = TestMonitorClientConstants.TestMonitorDataModelName,
                Data = StepDataBuilder.Build(data)
            };
            // GetFileIds adds to _result.FileIds and returns it, so ids accumulate across all
            // steps of the run.
            _result.FileIds = GetFileIds(result);

            return createRequest;
        }

        /// <summary>
        /// Total time in seconds, used both for steps and for the finalized root in
        /// FinalizeExecution.
        /// </summary>
        private static double GetTotalTime(NationalInstruments.TestStand.Interop.API.PropertyObject step)
        {
            return step.GetValNumber(TestMonitorClientConstants.StepTotalTime, 0);
        }

        /// <summary>
        /// Turns the step's formatted status into a status type and a display name. For a
        /// recognized type, the name is the localized binding only when statusText is a binding key
        /// whose localized text differs from it; otherwise the name is null. Unrecognized text is
        /// kept as the name, with type UNKNOWN. Trace: if the Passed key maps to a different
        /// localized word, text equal to the key yields that word, while text already equal to the
        /// localized word finds no key, unless it equals one, and yields null.
        /// </summary>
        private Status GetStatus(NationalInstruments.TestStand.Interop.API.PropertyObject step)
        {
            string statusText = step.GetFormattedValue(TestMonitorClientConstants.StepStatus, 0, string.Empty, true, "");

            var statusType = ParseStatus(statusText);

            if (statusType != StatusType.UNKNOWN)
            {
                if (_localizedStatusStringBindings.TryGetValue(statusText, out string localizedStatusName) &&
                    !statusText.Equals(localizedStatusName, StringComparison.Ordinal))
                {
                    statusText = localizedStatusName;
                }
                else
                {
                    statusText = null;
                }
            }
            return new Status { StatusName = statusText, StatusType = statusType };
        }

        /// <summary>
        /// Every status except RUNNING, LOOPING, WAITING and UNKNOWN counts as terminal; terminal
        /// steps leave _incompleteSteps, and a terminal result triggers delayed emails.
        /// </summary>
        private static bool IsTerminal(StatusType statusType)
        {
            return (statusType != StatusType.RUNNING) && (statusType != StatusType.LOOPING) &&
                (statusType != StatusType.WAITING) && (statusType != StatusType.UNKNOWN);
        }

        /// <summary>
        /// Until a provisional step has been seen, _rootStepId is null and no step id matches.
        /// </summary>
        private bool IsExecutionRoot(string stepId)
        {
            return _rootStepId == stepId;
        }

        /// <summary>
        /// Groups input parameters by fully qualified step id. A parameter counts as an input when
        /// its name ends in ModuleInputIdentifier; the identifier and the one character before it
        /// are removed, so with a 2-character identifier a 9-character name keeps its first 6
        /// characters. A later element with the same id replaces the earlier one.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        private Dictionary<string, Dictionary<string, NationalInstruments.TestStand.Interop.API.PropertyObject>> ParseModuleInputs(NationalInstruments.TestStand.Interop.API.PropertyObject moduleParameters)
        {
            var moduleInputs = new Dictionary<string, Dictionary<string, NationalInstruments.TestStand.Interop.API.PropertyObject>>();
            var numElements = moduleParameters.GetNumElements();

            for (int i = 0; i < numElements; i++)
            {
                var subStep = moduleParameters.GetPropertyObjectByOffset(i, 0);

                // The key has to match the text that FullyQualifiedId produces for a step, or the
                // step gets empty inputs and outputs.
                var key = FullyQualifiedId((int)subStep.GetValNumber(TestMonitorClientConstants.ModulePropertiesIdPath, 0));
                moduleInputs[key] = new Dictionary<string, NationalInstruments.TestStand.Interop.API.PropertyObject>();

                var parameters = subStep.GetPropertyObject(TestMonitorClientConstants.ModulePropertiesParametersPath, 0);
                var numParameters = parameters.GetNumElements();

                for (int j = 0; j < numParameters; j++)
                {
                    var param = parameters.GetPropertyObjectByOffset(j, 0);
                    var paramName = param.Name;
                    if (paramName.EndsWith(TestMonitorClientConstants.ModuleInputIdentifier, StringComparison.Ordinal))
                    {
                        var strippedKey = paramName.Substring(0, paramName.Length - (TestMonitorClientConstants.ModuleInputIdentifier.Length + 1));
                        moduleInputs[key][strippedKey] = param;
                    }
                }

            }
            return moduleInputs;
        }

        /// <summary>
        /// Works the same way as ParseModuleInputs, but for names ending in ModuleOutputIdentifier,
        /// with the same removal of the identifier plus one character.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        private Dictionary<string, Dictionary<string, NationalInstruments.TestStand.Interop.API.PropertyObject>> ParseModuleOutputs(NationalInstruments.TestStand.Interop.API.PropertyObject moduleParameters)
        {
            var moduleOutputs = new Dictionary<string, Dictionary<string, NationalInstruments.TestStand.Interop.API.PropertyObject>>();
            var numElements = moduleParameters.GetNumElements();

            for (int i = 0; i < numElements; i++)
            {
                var subStep = moduleParameters.GetPropertyObjectByOffset(i, 0);

                var key = FullyQualifiedId((int)subStep.GetValNumber(TestMonitorClientConstants.ModulePropertiesIdPath, 0));
                moduleOutputs[key] = new Dictionary<string, NationalInstruments.TestStand.Interop.API.PropertyObject>();

                var parameters = subStep.GetPropertyObject(TestMonitorClientConstants.ModulePropertiesParametersPath, 0);
                var numParameters = parameters.GetNumElements();

                for (int j = 0; j < numParameters; j++)
                {
                    var param = parameters.GetPropertyObjectByOffset(j, 0);
                    var paramName = param.Name;
                    if (paramName.EndsWith(TestMonitorClientConstants.ModuleOutputIdentifier, StringComparison.Ordinal))
                    {
                        var strippedKey = paramName.Substring(0, paramName.Length - (TestMonitorClientConstants.ModuleOutputIdentifier.Length + 1));
                        moduleOutputs[key][strippedKey] = param;
                    }
                }

            }
            return moduleOutputs;
        }

        /// <summary>
        /// The step id is the step's internal id number, truncated to int, in fully qualified form.
        /// </summary>
        private string GetStepId(NationalInstruments.TestStand.Interop.API.PropertyObject step)
        {
            return FullyQualifiedId((int)step.GetValNumber(TestMonitorClientConstants.StepInternalId, 0));
        }

        /// <summary>
        /// Without a resume, id 42 becomes "42"; after ResumeExecution it becomes _executionId
        /// followed by "_42". Module parameter keys, step ids and parent ids all pass through here,
        /// so they always match within a run.
        /// </summary>
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Suppressed to enable code analysis ruleset. Evaluate and potentially fix.")]
        private string FullyQualifiedId(int id)
        {
            if (!_resumed)
            {
                return id.ToString();
            }

            return _executionId + '_' + id.ToString();
        }

        /// <summary>
        /// Returns the cached id if set; otherwise reads and trims the salt minion_id file under
        /// the parent of the application data directory. Any IOException or
        /// UnauthorizedAccessException yields null, which is logged only if TestMonitor already
        /// exists, and it does not exist during construction.
        /// </summary>
        private string GetMinionId()
        {
            if (!string.IsNullOrEmpty(_minionId))
            {
                return _minionId;
            }

            var saltMinionIdFilePath = Path.Combine(
                Path.GetDirectoryName(NationalInstruments.Skyline.MessageBus.SkylinePathConstants.ApplicationDataDirectory),
                @"salt\conf\minion_id");
            try
            {
                _minionId = File.ReadAllText(saltMinionIdFilePath).Trim();
                return _minionId;
            }
            catch (Exception e) when (e is FileNotFoundException ||
                e is DirectoryNotFoundException ||
                e is IOException ||
                e is UnauthorizedAccessException)
            {
                TestMonitor?.LogError("Could not access a minion ID for the current system.");
                return null;
            }
        }

        /// <summary>
        /// Collect file IDs from AdditionalResults in TestStand Result Propert
        /// </summary>
        /// <param name="result">TestStand Result PropertyObject</param>
        private List<string> GetFileIds(NationalInstruments.TestStand.Interop.API.PropertyObject result)
        {
            // If reading the additional results array throws COMException, the list is returned
            // unchanged; each id is added only once.
            try
            {
                var additionalResults = result.GetPropertyObject(TestMonitorClientConstants.StepAdditionalResultsArray, 0);
                var numResults = additionalResults.GetNumElements();
                for (int i = 0; i < numResults; i++)
                {
                    var node = additionalResults.GetPropertyObjectByOffset(i, 0);
                    if (node.Name == TestMonitorClientConstants.FileAttachmentAdditionalResultName)
                    {
                        try
                        { // TestStand serializes a single file ID as the node value.
                            var fileId = PropertyObjectToString(node);
                            if (!_result.FileIds.Contains(fileId))
                            {
                                _result.FileIds.Add(fileId);
                            }
                        }
                        catch (COMException)
                        { // If multiple IDs are present, TestStand serializes the ID list as separate keys.
                            var numIds = node.GetNumElements();
                            for (int j = 0; j < numIds; j++)
                            {
                                var idNode = node.GetPropertyObjectByOffset(j, 0);
                                var fileId = PropertyObjectToString(idNode);
                                if (!string.IsNullOrEmpty(fileId) && !_result.FileIds.Contains(fileId))
                                {
                                    _result.FileIds.Add(fileId);
                                }
                            }
                        }
                    }
                }
                return _result.FileIds;
            }
            catch (COMException)
            {
                return _result.FileIds;
            }
        }

        /// <summary>
        /// An empty lookup string reads the object's own value.
        /// </summary>
        private string PropertyObjectToString(NationalInstruments.TestStand.Interop.API.PropertyObject propertyObject)
        {
            return propertyObject.GetValString(string.Empty, 0);
        }

        /// <summary>
        /// An exact, case-sensitive enum name is matched first. Then each known status constant and
        /// its localized text are compared ordinally in a fixed order, and anything else is
        /// UNKNOWN.
        /// </summary>
        private StatusType ParseStatus(string status)
        {
            // For matching against the statuses utilized/returned in the UI
            if (Enum.TryParse(status, out StatusType statusType))
            {
                return statusType;
            }

            // For matching localized status
            if (MatchesKnownStatus(status, TestMonitorClientConstants.DoneStatusName))
            {
                return StatusType.DONE;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.SkippedStatusName))
            {
                return StatusType.SKIPPED;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.PassedStatusName))
            {
                return StatusType.PASSED;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.FailedStatusName))
            {
                return StatusType.FAILED;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.ErrorStatusName))
            {
                return StatusType.ERROR;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.RunningStatusName))
            {
                return StatusType.RUNNING;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.LoopingStatusName))
            {
                return StatusType.LOOPING;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.TerminatedStatusName))
            {
                return StatusType.TERMINATED;
            }
            if (MatchesKnownStatus(status, TestMonitorClientConstants.WaitingStatusName))
            {
                return StatusType.WAITING;
            }

            return StatusType.UNKNOWN;
        }

        /// <summary>
        /// Ordinal match against the key itself or its localized text; the indexer throws
        /// KeyNotFoundException if localization settings were never set.
        /// </summary>
        private bool MatchesKnownStatus(string status, string knownKey)
        {
            return status.Equals(knownKey, StringComparison.Ordinal) ||
                status.Equals(_localizedStatusStringBindings[knownKey], StringComparison.Ordinal);
        }

        /// <summary>
        /// Copies every field except ParentId, so a step's parent comes only from its creation
        /// request.
        /// </summary>
        private static StepUpdateRequest ConvertToUpdate(StepCreateRequest createRequest)
        {
            return new StepUpdateRequest()
            {
                StepId = createRequest.StepId,
                Name = createRequest.Name,

                ResultId = createRequest.ResultId,

                StepType = createRequest.StepType,
                StartedAt = createRequest.StartedAt,
                TotalTimeInSeconds = createRequest.TotalTimeInSeconds,
                Status = createRequest.Status,

                Inputs = createRequest.Inputs,
                Outputs = createRequest.Outputs,

                DataModel = createRequest.DataModel,
                Data = createRequest.Data,
            };
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_testMonitor", Justification = "Code analysis bug, the field is being disposed")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "_socketStatusManager", Justification = "Code analysis bug, the field is being disposed")]
        void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated Dispose calls no-ops; the reporter also removes
            // itself from the registry here.
            if (disposing && !_disposed)
            {
                _assetUtilizationTracker?.Dispose();
                TestMonitor?.Dispose();
                _socketStatusManager?.Dispose();
                ReporterRegistry.Instance.UnregisterReporter(this);
                _disposed = true;
            }
        }

        /// <summary>
        /// Engine start time in UTC, fixed at construction; step start offsets are added to it.
        /// </summary>
        private readonly DateTime _engineInitializationTimestamp;
        private bool _disposed;
    }
}
