using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Names used throughout the client source
    /// </summary>
    /// Some properties are used in serialization and others are used in property paths.
    /// Modifying these strings would require a schema version bump
    public static class TestMonitorClientConstants
    {
        /// <summary>
        /// 30 seconds (very high to accomodate large requests)
        /// </summary>
        public const int GlobalDefaultTimeoutMilliseconds = 30 * 1000;

        /// <summary>
        /// Public key for the signed assembly.
        /// </summary>
        public const string PublicKeyToken = "0024000004800000940000000602000000240000525341310004000001000100d376dc89fa1d11f69caca90ef21db628a58e428782a8e409baf24a4f5b251876b809740b6f5066f234981495c390b36e7eae5c83107c1ed8d2c31ebb38a4c70fac19960f641860dc16d995bafbf7d900d786a18caa95de622822a2c84d69352afd33b68daa7bd11fa97123c46e60a9dc82c1083f2e7a8f5b3d0a4dd0ebdb539c";

        /// <summary>
        /// Snippet to place anywhere on a client that is designed to deal with the generic host
        /// Note that this doesn't follow the requirements on <see cref="System.Reflection.AssemblyVersionAttribute"/> indicating that it's a rolling identifier.
        /// Because generic host uses this constant to identify stub and API assemblies, it needs to be a constant.
        /// </summary>
        public const string PublicKeyIdentifier = ", PublicKey=" + PublicKeyToken;

        /// <summary>
        /// Metadata Poperty Prefix for a step
        /// </summary>
        public const string StepMetadataPrefix = "TS";

        /// <summary>
        /// Name of the specific steps that run other TS files
        /// </summary>
        public const string StepProgramName = StepMetadataPrefix + ".SequenceCall";

        /// <summary>
        /// Name of the specific steps that a run only after a sequence has completed
        /// </summary>
        public const string StepPostAction = StepMetadataPrefix + ".PostAction";

        /// <summary>
        /// Name of the specific steps that a run only after a thread has completed
        /// </summary>
        public const string StepThreadComplete = StepMetadataPrefix + ".ThreadComplete";

        /// <summary>
        /// Metadata key for whether a step is or was provisional
        /// </summary>
        public const string StepIsProvisional = StepMetadataPrefix + ".Provisional";

        /// <summary>
        /// Metadata key for unique TestStand identifier of a step
        /// </summary>
        public const string StepInternalId = StepMetadataPrefix + ".Id";

        /// <summary>
        /// Status of a step
        /// </summary>
        public const string StepStatus = "Status";

        /// <summary>
        /// Name of a step
        /// </summary>
        public const string StepName = StepMetadataPrefix + ".StepName";

        /// <summary>
        /// Start time of a step, format StepTimeFormat
        /// </summary>
        public const string StepStartTime = StepMetadataPrefix + ".StartTime";

        /// <summary>
        /// Time taken to evaluate a step
        /// </summary>
        public const string StepTotalTime = StepMetadataPrefix + ".TotalTime";

        /// <summary>
        /// Time taken for the module to execute
        /// </summary>
        public const string StepModuleTime = StepMetadataPrefix + ".ModuleTime";

        /// <summary>
        /// Whether a step was from the main, setup, or cleanup groups
        /// </summary>
        public const string StepGroup = StepMetadataPrefix + ".StepGroup";

        /// <summary>
        /// String to use as step ID to publish
        /// </summary>
        public const string StepId = StepMetadataPrefix + ".StepId";

        /// <summary>
        /// JSON array of types of step
        /// </summary>
        public const string StepType = StepMetadataPrefix + ".StepType";

        /// <summary>
        /// Report text of a step
        /// </summary>
        public const string StepReportText = "ReportText";

        /// <summary>
        /// Measured values of a step
        /// </summary>
        public const string StepMeasurementArray = "Measurement";

        /// <summary>
        /// Measured value of a Numeric or Boolean step
        /// </summary>
        public const string StepNumericMeasurementValue = "Numeric";

        /// <summary>
        /// Measured value of a String step
        /// </summary>
        public const string StepStringMeasurementValue = "String";

        /// <summary>
        /// Additional results of a step
        /// </summary>
        public const string StepAdditionalResultsArray = "AdditionalResults";

        /// <summary>
        /// Property path to the data of a measurement
        /// </summary>
        public const string MeasurementDataValue = "Data";

        /// <summary>
        /// Property path to the units of a measurement
        /// </summary>
        public const string MeasurementUnits = "Units";

        /// <summary>
        /// Property path to the comparison type of a measurement's limits
        /// </summary>
        public const string MeasurementComparisonType = "Comp";

        /// <summary>
        /// Prefix for measurement limits
        /// </summary>
        public const string MeasurementLimitsPrefix = "Limits";

        /// <summary>
        /// Property path to the lower limit of a measurement
        /// </summary>
        public const string MeasurementLowLimit = "Limits.Low";

        /// <summary>
        /// Property path to the upper limit of a measurement
        /// </summary>
        public const string MeasurementHighLimit = "Limits.High";

        /// <summary>
        /// Property path to the string limit of a measurement
        /// </summary>
        public const string MeasurementStringLimit = "Limits.String";

        /// <summary>
        /// Property path to the nominal limit of a measurement
        /// </summary>
        public const string MeasurementNominalLimit = "Limits.Nominal";

        /// <summary>
        /// Suffix for the step time TestStand Variables
        /// </summary>
        public const string TimeTextName = "Text";

        /// <summary>
        /// TestStand Variable representing Hours of Time Info
        /// </summary>
        public const string TimeHoursName = "Hours";

        /// <summary>
        /// TestStand Variable representing Minutes of Time Info
        /// </summary>
        public const string TimeMinutesName = "Minutes";

        /// <summary>
        /// TestStand Variable representing Seconds of Time Info
        /// </summary>
        public const string TimeSecondsName = "Seconds";

        /// <summary>
        /// TestStand Variable representing Milliseconds of Time Info
        /// </summary>
        public const string TimeMillisecondsName = "Milliseconds";

        /// <summary>
        /// Suffix for the step date TestStand Variables
        /// </summary>
        public const string DateTextName = "Text";

        /// <summary>
        /// Suffix for the step date TestStand Variables
        /// </summary>
        public const string DateShortTextName = "ShortText";

        /// <summary>
        /// TestStand Variable representing Year of Date Info
        /// </summary>
        public const string DateYearName = "Year";

        /// <summary>
        /// TestStand Variable representing Month of Date Info
        /// </summary>
        public const string DateMonthName = "Month";

        /// <summary>
        /// TestStand Variable representing MonthDay of Date Info
        /// </summary>
        public const string DateMonthDayName = "MonthDay";

        /// <summary>
        /// TestStand Variable representing WeekDay of Date Info
        /// </summary>
        public const string DateWeekdayName = "WeekDay";

        /// <summary>
        /// Name of UUT.AdditionalData TestStand Variable
        /// </summary>
        public const string UutAdditionalData = "AdditionalData";

        /// <summary>
        /// Name of UUT.SerialNumber TestStand Variable
        /// </summary>
        public const string UutSerialNumber = "SerialNumber";

        /// <summary>
        /// Name of UUT.UUTLoopIndex TestStand Variable
        /// </summary>
        public const string UutLoopIndex = "UUTLoopIndex";

        /// <summary>
        /// Name of UUT.BatchSerialNumber TestStand Variable
        /// </summary>
        public const string UutBatchSerialNumber = "BatchSerialNumber";

        /// <summary>
        /// Name of UUT.TestSocketIndex TestStand Variable
        /// </summary>
        public const string UutTestSocketIndex = "TestSocketIndex";

        /// <summary>
        /// Name of UUT.PartNumber TestStand Variable
        /// </summary>
        public const string UutPartNumber = "PartNumber";

        /// <summary>
        /// Name of the TestStand variable containing the sequence file name for single-threaded models
        /// </summary>
        public const string PluginSequenceFileName = "Base.SequenceFileName";

        /// <summary>
        /// Name of the TestStand variable containing the list of sequence file names for multi-threaded models
        /// </summary>
        public const string PerSocketPluginList = "PluginSpecific.RuntimeVariables.PerSocket";

        /// <summary>
        /// Name of the TestStand variable containing the results report file path
        /// </summary>
        public const string DefaultReportFilePath = "Path";

        /// <summary>
        /// Default file name of the NI_ReportGenerator.seq file
        /// </summary>
        public const string DefaultReportProgramName = "NI_ReportGenerator.seq";

        /// <summary>
        /// Name of the TestStand Thread Property Containing the Current ResultId
        /// </summary>
        public const string CurrentThreadLatestRunId = "CurrentRunId";

        /// <summary>
        /// Name of the TestStand RunState Property Containing the Results Report object
        /// </summary>
        public const string ReportDataOptionPath = "ReportData";

        /// <summary>
        /// Name of the variable containing whether or not to upload the report file
        /// </summary>
        public const string UploadReportFileOptionPath = "UploadReportFile";

        /// <summary>
        /// Name of the variable containing whether or not to set the system status tag
        /// </summary>
        public const string SystemStatusTagOptionPath = "SetSystemStatusTags";

        /// <summary>
        /// Name of the variable containing whether or not to upload TestStand software module information
        /// </summary>
        public const string UploadSystemSoftwareReportsOptionPath = "UploadSystemSoftwareReports";

        /// <summary>
        /// Name of the variable containing whether or not to upload system and unit asset information
        /// </summary>
        public const string UploadAssetReportsOptionPath = "UploadAssetReports";

        /// <summary>
        /// Name of the variable containing the option name to only store and forward results
        /// </summary>
        public const string StoreAndForwardAlwaysPath = "StoreAndForwardAlways";

        /// <summary>
        /// Name of the variable containing the option name to upload using store and forward when server disconnected
        /// </summary>
        public const string StoreAndForwardWhenDisconnectedFromServerPath = "StoreAndForwardEnabled";

        /// <summary>
        /// Name of the variable containing the option name to upload asset utilization results
        /// </summary>
        public const string EnableAssetUtilizationTrackingOptionsPath = "EnableAssetUtilizationTracking";

        /// <summary>
        /// Name of the variable containing user-defined plugin-specific options
        /// </summary>
        public const string PluginSpecificOptionsPath = "Parameters.ModelPlugin.PluginSpecific.Options.";

        /// <summary>
        /// Id key for template query property type.
        /// </summary>
        public const string TemplateIdPath = "Id";

        /// <summary>
        /// Name key for template query property type.
        /// </summary>
        public const string TemplateNamePath = "Name";

        /// <summary>
        /// Description key for template query property type.
        /// </summary>
        public const string TemplateDescriptionPath = "Description";

        /// <summary>
        /// Id key for address group query property type.
        /// </summary>
        public const string AddressGroupIdPath = "Id";

        /// <summary>
        /// Name key for address group query property type.
        /// </summary>
        public const string AddressGroupNamePath = "Name";

        /// <summary>
        /// To addresses key for address group query property type.
        /// </summary>
        public const string AddressGroupToAddressesPath = "ToAddresses";

        /// <summary>
        /// CC Addresses key for address group query property type.
        /// </summary>
        public const string AddressGroupCcAddressesPath = "CcAddresses";

        /// <summary>
        /// BCC Addresses key for address group query property type.
        /// </summary>
        public const string AddressGroupBccAddressesPath = "BccAddresses";

        /// <summary>
        /// Id key for notification strategy query property type.
        /// </summary>
        public const string NotificationStrategyIdPath = "Id";

        /// <summary>
        /// Name key for notification strategy query property type.
        /// </summary>
        public const string NotificationStrategyNamePath = "Name";

        /// <summary>
        /// Description key for notification strategy query property type.
        /// </summary>
        public const string NotificationStrategyDescriptionPath = "Description";

        /// <summary>
        /// Id key for module properties query property type.
        /// </summary>
        public const string ModulePropertiesIdPath = "Id";

        /// <summary>
        /// Schema prefix for query module properties paths.
        /// </summary>
        public const string ModulePropertiesParametersPath = "Parameters";

        /// <summary>
        /// Name of the data ingestion text property path
        /// </summary>
        public const string StepDataText = "Text";

        /// <summary>
        /// Name of the data ingestion json parameter key
        /// </summary>
        public const string StepDataParameters = "Parameters";

        /// <summary>
        /// Property key prefix that identifies property as part of the standard vocabulary.
        /// </summary>
        public const string ResultPropertyPrefix = "nitm";

        /// <summary>
        /// Result property key for test monitor plugin version.
        /// </summary>
        public const string ResultPropertySourceKey = ResultPropertyPrefix + "Source";

        /// <summary>
        /// Result property value for TestStand
        /// </summary>
        public const string ResultPropertySourceValue = "niteststand";

        /// <summary>
        /// Result property key for the operator.
        /// </summary>
        public const string ResultPropertyOperatorKey = ResultPropertyPrefix + "Operator";

        /// <summary>
        /// Result property key for the current serial number.
        /// </summary>
        public const string ResultPropertySerialNumberKey = ResultPropertyPrefix + "SerialNumber";

        /// <summary>
        /// Result property key for the current batch serial number.
        /// </summary>
        public const string ResultPropertyBatchSerialNumberKey = ResultPropertyPrefix + "BatchSerialNumber";

        /// <summary>
        /// Result property key for the system name.
        /// </summary>
        public const string ResultPropertySystemNameKey = ResultPropertyPrefix + "SystemName";

        /// <summary>
        /// Result property key for the test socket index of the final socket.
        /// </summary>
        public const string ResultPropertyTestSocketIndexKey = ResultPropertyPrefix + "TestSocketIndex";

        /// <summary>
        /// Result property key for the current process model name.
        /// </summary>
        public const string ResultPropertyProcessModelNameKey = ResultPropertyPrefix + "ProcessModel";

        /// <summary>
        /// Result property key for a unique Id associated with a a process model invocation - typically the last serial number in a batch
        /// </summary>
        public const string ResultPropertyBatchIdKey = ResultPropertyPrefix + "BatchId";

        /// <summary>
        /// Result property key for number of sockets in a batch.
        /// </summary>
        public const string ResultPropertySocketCount = ResultPropertyPrefix + "TestSocketCount";

        /// <summary>
        /// Result property key for TestStand start time
        /// </summary>
        public const string ResultPropertyTestStandStartTime = ResultPropertyPrefix + "TestStandStartTime";

        /// <summary>
        /// Result property key for the part number.
        /// </summary>
        public const string ResultPropertyPartNumberKey = ResultPropertyPrefix + "PartNumber";

        /// <summary>
        /// Property Key for the uploaded file name
        /// </summary>
        public const string FileIngestionFileNameKey = "Name";

        /// <summary>
        /// The uploaded metadata key for the minionId that the file has been sent for.
        /// </summary>
        public const string FileIngestionMinionIdPropertyKey = "minionId";

        /// <summary>
        /// Used between an entity id and the Property name in the tested socket tag path
        /// </summary>
        public const string StatusTagPathSeparator = ".";

        /// <summary>
        /// Represents the identifier for Test Monitor as a client in tag paths.
        /// </summary>
        public const string StatusTagPathTestMonitorIdentifier = "TestMonitor";

        /// <summary>
        /// Represents the identifier for Status as a client in tag paths.
        /// </summary>
        public const string StatusTagPathStatusIdentifier = "Status";

        /// <summary>
        /// Property key on the tested socket tag representing the program name of the result
        /// </summary>
        public const string StatusTagPropertyProgramNameKey = ResultPropertyPrefix + "ProgramName";

        /// <summary>
        /// Property key on the tested socket tag representing the result id of the last result
        /// </summary>
        public const string StatusTagPropertyResultIdKey = ResultPropertyPrefix + "ResultId";

        /// <summary>
        /// Property key on the tested socket tag representing the name of the host system for the test socket
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "Hostname", Justification = "Hostname as one word is already prolific")]
        public const string StatusTagPropertyHostnameKey = ResultPropertyPrefix + "Hostname";

        /// <summary>
        /// Keyword identifier on status tag to allow filtering
        /// </summary>
        public const string StatusTagKeywordIdentifier = ResultPropertyPrefix + "SocketStatus";

        /// <summary>
        /// Status tag attribute display name
        /// </summary>
        public const string StatusTagDisplayNameKey = "displayName";

        /// <summary>
        /// Status tag attribute to locate test data in Test Monitor
        /// </summary>
        public const string StatusTagHyperlinkKey = "hyperlink";

        /// <summary>
        /// Name of the single socket in a system
        /// </summary>
        public const string SingleThreadedPathSocketIndex = "0";

        /// <summary>
        /// Number of sockets in a single threaded system
        /// </summary>
        public const string SingleThreadedSocketCount = "1";

        /// <summary>
        /// Disabled socket status
        /// </summary>
        public const string DisabledSocketStatus = "Disabled";

        /// <summary>
        /// Key to define data parameter name
        /// </summary>
        public const string DataParameterNameKey = "name";

        /// <summary>
        /// Key to define data parameter status
        /// </summary>
        public const string DataParameterStatusKey = "status";

        /// <summary>
        /// Key to define data parameter measurement
        /// </summary>
        public const string DataParameterMeasurementKey = "measurement";

        /// <summary>
        /// Key to define data parameter units
        /// </summary>
        public const string DataParameterUnitsKey = "units";

        /// <summary>
        /// Key to define data parameter nominal value
        /// </summary>
        public const string DataParameterNominalValueKey = "nominalValue";

        /// <summary>
        /// Key to define data parameter low limit
        /// </summary>
        public const string DataParameterLowLimitKey = "lowLimit";

        /// <summary>
        /// Key to define data parameter high limit
        /// </summary>
        public const string DataParameterHighLimitKey = "highLimit";

        /// <summary>
        /// Key to define data parameter comparison type
        /// </summary>
        public const string DataParameterComparisonTypeKey = "comparisonType";

        /// <summary>
        /// Name of the data reporting client service we're interacting with.
        /// </summary>
        public const string DataReportingClientServiceName = "TestStandPluginDataReportingClient";

        /// <summary>
        /// Name of the status tag client service we're interacting with.
        /// </summary>
        public const string StatusTagClientServiceName = "TestStandPluginStatusTagClient";

        /// <summary>
        /// Name of the file upload client service we're interacting with.
        /// </summary>
        public const string FileUploadClientServiceName = "TestStandPluginFileClient";

        /// <summary>
        /// Name of the SMTP client service we're interacting with.
        /// </summary>
        public const string SmtpClientServiceName = "TestStandPluginSmtpClient";

        /// <summary>
        /// Indicates that a step was done.
        /// </summary>
        public const string DoneStatusName = "Done";

        /// <summary>
        /// Indicates that a step was skipped.
        /// </summary>
        public const string SkippedStatusName = "Skipped";

        /// <summary>
        /// Indicates that a step passed.
        /// </summary>
        public const string PassedStatusName = "Passed";

        /// <summary>
        /// Indicates that a step failed.
        /// </summary>
        public const string FailedStatusName = "Failed";

        /// <summary>
        /// Indicates that there was an error.
        /// </summary>
        public const string ErrorStatusName = "Error";
        /// <summary>
        /// Indicates that the process is still running.
        /// </summary>
        public const string RunningStatusName = "Running";

        /// <summary>
        /// Indicates a runtime change in outcome (a loop started)
        /// </summary>
        public const string LoopingStatusName = "Looping";

        /// <summary>
        /// Indicates that the user has terminated execution.
        /// </summary>
        public const string TerminatedStatusName = "Terminated";

        /// <summary>
        /// Indicates that the engine is waiting to execute this step.
        /// </summary>
        public const string WaitingStatusName = "Waiting";

        /// <summary>
        /// Indicates that the status string is not one this applet knows about.
        /// </summary>
        public const string CustomStatusName = "Custom";

        /// <summary>
        /// Name of the sequential process model
        /// </summary>
        public const string SequentialProcessModelName = "Sequential";

        /// <summary>
        /// Name of the batch process model
        /// </summary>
        public const string BatchProcessModelName = "Batch";

        /// <summary>
        /// Name of the parallel process model
        /// </summary>
        public const string ParallelProcessModelName = "Parallel";

        /// <summary>
        /// Character Sequence to identify a module input parameter
        /// </summary>
        public const string ModuleInputIdentifier = "[In]";

        /// <summary>
        /// Character Sequence to identify a module output parameter
        /// </summary>
        public const string ModuleOutputIdentifier = "[Out]";

        /// <summary>
        /// The additional result name when a file is attached.
        /// </summary>
        public const string FileAttachmentAdditionalResultName = "NI.SYSTEMLINK.TESTMONITOR.FILE";

        /// <summary>
        /// The additional result name when an email should be sent.
        /// </summary>
        public const string EmailNotificationAdditionalResultName = "NI.SYSTEMLINK.TESTMONITOR.EMAIL";

        /// <summary>
        /// The data model name for TestStand installations
        /// </summary>
        public const string TestMonitorDataModelName = "TestStand";

        /// <summary>
        /// Query key for minion ID
        /// </summary>
        public const string ApmMinionIdQueryKey = "Location.MinionId";
    }
}
