using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Process-wide option store shared by the dialog view model and the uploaders.
    /// </summary>
    public class GlobalPluginOptions
    {
        static volatile GlobalPluginOptions _instance;
        static readonly object _lock = new object();

        GlobalPluginOptions()
        {
            ReportUploadOptions = new ReportUploadOptionConfiguration();
        }

        public static GlobalPluginOptions Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new GlobalPluginOptions();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Feature switch 'ReportData'
        /// </summary>
        public bool DataReportingFeatureEnabled { get; set; }

        /// <summary>
        /// Feature switch 'SetSystemStatusTags'
        /// </summary>
        public bool SystemStatusTagsFeatureEnabled { get; set; }

        /// <summary>
        /// Feature switch 'EnableAssetUtilizationTracking'
        /// </summary>
        public bool AssetUtilizationTrackingEnabled { get; set; }

        public ReportUploadOptionConfiguration ReportUploadOptions { get; set; }

        /// <summary>
        /// True when either store and forward switch is on
        /// </summary>
        public bool StoreAndForwardEnabled
        {
            // Either switch alone turns store and forward on.
            get { return StoreAndForwardAlways || StoreAndForwardWhenDisconnectedFromServer; }
        }

        /// <summary>
        /// Feature switch 'StoreAndForwardAlways'
        /// </summary>
        public bool StoreAndForwardAlways { get; set; }

        /// <summary>
        /// Feature switch 'StoreAndForwardEnabled'
        /// </summary>
        public bool StoreAndForwardWhenDisconnectedFromServer { get; set; }

        /// <summary>
        /// The persisted key "StoreAndForwardEnabled" feeds
        /// StoreAndForwardWhenDisconnectedFromServer, not the derived StoreAndForwardEnabled
        /// property, and each key must match the name used in PersistOptionsIntoTestStand.
        /// </summary>
        public void LoadPersistedOptionsFromTestStand(PropertyObject persistedOptions)
        {
            DataReportingFeatureEnabled = persistedOptions.GetValBoolean("ReportData", PropertyOptions.PropOption_NoOptions);
            SystemStatusTagsFeatureEnabled = persistedOptions.GetValBoolean("SetSystemStatusTags", PropertyOptions.PropOption_NoOptions);
            // A new object replaces the old one, so holders of the previous ReportUploadOptions
            // keep stale values.
            ReportUploadOptions = new ReportUploadOptionConfiguration()
            {
                Enabled = persistedOptions.GetValBoolean("UploadReportFile", PropertyOptions.PropOption_NoOptions),
                SystemSoftwareReports = persistedOptions.GetValBoolean("UploadSystemSoftwareReports", PropertyOptions.PropOption_NoOptions),
                AssetReports = persistedOptions.GetValBoolean("UploadAssetReports", PropertyOptions.PropOption_NoOptions)
            };
            StoreAndForwardAlways = persistedOptions.GetValBoolean("StoreAndForwardAlways", PropertyOptions.PropOption_NoOptions);
            StoreAndForwardWhenDisconnectedFromServer = persistedOptions.GetValBoolean("StoreAndForwardEnabled", PropertyOptions.PropOption_NoOptions);
            AssetUtilizationTrackingEnabled = persistedOptions.GetValBoolean("EnableAssetUtilizationTracking", PropertyOptions.PropOption_NoOptions);
        }

        /// <summary>
        /// Writes every option back under the same keys LoadPersistedOptionsFromTestStand reads.
        /// </summary>
        internal void PersistOptionsIntoTestStand(SequenceContext sequenceContext)
        {
            var persistedOptions = sequenceContext.AsPropertyObject();
            PersistSingleBooleanOption("ReportData", Instance.DataReportingFeatureEnabled, persistedOptions);
            PersistSingleBooleanOption("SetSystemStatusTags", Instance.SystemStatusTagsFeatureEnabled, persistedOptions);
            PersistSingleBooleanOption("UploadReportFile", Instance.ReportUploadOptions.Enabled, persistedOptions);
            PersistSingleBooleanOption("UploadSystemSoftwareReports", Instance.ReportUploadOptions.SystemSoftwareReports, persistedOptions);
            PersistSingleBooleanOption("UploadAssetReports", Instance.ReportUploadOptions.AssetReports, persistedOptions);
            PersistSingleBooleanOption("StoreAndForwardAlways", Instance.StoreAndForwardAlways, persistedOptions);
            PersistSingleBooleanOption("StoreAndForwardEnabled", Instance.StoreAndForwardWhenDisconnectedFromServer, persistedOptions);
            PersistSingleBooleanOption("EnableAssetUtilizationTracking", Instance.AssetUtilizationTrackingEnabled, persistedOptions);
        }

        private void PersistSingleBooleanOption(string persistedOptionKey, bool valueToPersist, PropertyObject sequenceContext)
        {
            // For example, "ReportData" is written to
            // Parameters.ModelPlugin.PluginSpecific.Options.ReportData.
            var pluginOptionsProperty = "Parameters.ModelPlugin.PluginSpecific.Options." + persistedOptionKey;

            sequenceContext.SetValBoolean(pluginOptionsProperty, PropertyOptions.PropOption_NoOptions, valueToPersist);
        }
    }
}
