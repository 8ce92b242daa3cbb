/*
 * Holds the plugin's feature switches in one lazily created, process-wide instance. The options
 * dialog view model writes these switches, and the uploaders read them.
 * LoadPersistedOptionsFromTestStand copies values in from a TestStand property object, and
 * PersistOptionsIntoTestStand writes them back. A load therefore has to come before the dialog
 * edits them and a persist after. Store-and-forward is exposed both as two stored switches and as
 * a derived flag that is true when either is on.
 */
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    public class GlobalPluginOptions
    {
        static volatile GlobalPluginOptions _instance;
        static readonly object _lock = new object();

        /// <summary>
        /// Starts ReportUploadOptions as a non-null configuration with every switch false, so
        /// readers such as the view model never see null before the first load.
        /// </summary>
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

        /// <summary>
        /// Each load replaces this as a whole object, so a reference taken before a load no longer
        /// reflects the current values.
        /// </summary>
        public ReportUploadOptionConfiguration ReportUploadOptions { get; set; }

        /// <summary>
        /// True when either store and forward switch is on
        /// </summary>
        public bool StoreAndForwardEnabled
        {
            // Derived, not stored: with Always false and WhenDisconnected true it reads true. It
            // has no setter, so callers change the two underlying switches instead.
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
        /// Reads each switch from the given property object at its constant path, overwriting all
        /// current values. ReportUploadOptions gets a new object instead of having its fields set.
        /// </summary>
        public void LoadPersistedOptionsFromTestStand(PropertyObject persistedOptions)
        {
            DataReportingFeatureEnabled = persistedOptions.GetValBoolean(TestMonitorClientConstants.ReportDataOptionPath, PropertyOptions.PropOption_NoOptions);
            SystemStatusTagsFeatureEnabled = persistedOptions.GetValBoolean(TestMonitorClientConstants.SystemStatusTagOptionPath, PropertyOptions.PropOption_NoOptions);
            ReportUploadOptions = new ReportUploadOptionConfiguration()
            {
                Enabled = persistedOptions.GetValBoolean(TestMonitorClientConstants.UploadReportFileOptionPath, PropertyOptions.PropOption_NoOptions),
                SystemSoftwareReports = persistedOptions.GetValBoolean(TestMonitorClientConstants.UploadSystemSoftwareReportsOptionPath, PropertyOptions.PropOption_NoOptions),
                AssetReports = persistedOptions.GetValBoolean(TestMonitorClientConstants.UploadAssetReportsOptionPath, PropertyOptions.PropOption_NoOptions)
            };
            StoreAndForwardAlways = persistedOptions.GetValBoolean(TestMonitorClientConstants.StoreAndForwardAlwaysPath, PropertyOptions.PropOption_NoOptions);
            StoreAndForwardWhenDisconnectedFromServer = persistedOptions.GetValBoolean(TestMonitorClientConstants.StoreAndForwardWhenDisconnectedFromServerPath, PropertyOptions.PropOption_NoOptions);
            AssetUtilizationTrackingEnabled = persistedOptions.GetValBoolean(TestMonitorClientConstants.EnableAssetUtilizationTrackingOptionsPath, PropertyOptions.PropOption_NoOptions);
        }

        /// <summary>
        /// Writes the current values into the sequence context viewed as a property object, under
        /// the plugin-specific options path. The load reads the same keys without that prefix from
        /// the object it is handed, so the two only round-trip if that object is the one found at
        /// the prefix.
        /// </summary>
        internal void PersistOptionsIntoTestStand(SequenceContext sequenceContext)
        {
            var persistedOptions = sequenceContext.AsPropertyObject();
            PersistSingleBooleanOption(TestMonitorClientConstants.ReportDataOptionPath, Instance.DataReportingFeatureEnabled, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.SystemStatusTagOptionPath, Instance.SystemStatusTagsFeatureEnabled, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.UploadReportFileOptionPath, Instance.ReportUploadOptions.Enabled, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.UploadSystemSoftwareReportsOptionPath, Instance.ReportUploadOptions.SystemSoftwareReports, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.UploadAssetReportsOptionPath, Instance.ReportUploadOptions.AssetReports, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.StoreAndForwardAlwaysPath, Instance.StoreAndForwardAlways, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.StoreAndForwardWhenDisconnectedFromServerPath, Instance.StoreAndForwardWhenDisconnectedFromServer, persistedOptions);
            PersistSingleBooleanOption(TestMonitorClientConstants.EnableAssetUtilizationTrackingOptionsPath, Instance.AssetUtilizationTrackingEnabled, persistedOptions);
        }

        private void PersistSingleBooleanOption(string persistedOptionKey, bool valueToPersist, PropertyObject sequenceContext)
        {
            // Example: a key "X" becomes the plugin-specific path followed directly by "X" with no
            // separator inserted, so any needed separator has to be part of the constants.
            var pluginOptionsProperty = TestMonitorClientConstants.PluginSpecificOptionsPath + persistedOptionKey;

            sequenceContext.SetValBoolean(pluginOptionsProperty, PropertyOptions.PropOption_NoOptions, valueToPersist);
        }
    }
}
