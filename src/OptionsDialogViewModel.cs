/*
 * Binds the options dialog to GlobalPluginOptions. Each property reads and writes the shared
 * singleton directly instead of keeping its own copy, so an edit takes effect as soon as the
 * binding sets it and is seen by every other reader. Setters raise PropertyChanged only when the
 * value actually changes, except the combined store-and-forward switch, which always raises. That
 * switch is also the only one that writes other properties, mapping the two store-and-forward
 * options onto a single on/off choice.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    internal class OptionsDialogViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool DataReportingEnabled
        {
            get
            {
                return GlobalPluginOptions.Instance.DataReportingFeatureEnabled;
            }
            set
            {                
                if (GlobalPluginOptions.Instance.DataReportingFeatureEnabled != value)
                {
                    GlobalPluginOptions.Instance.DataReportingFeatureEnabled = value;
                    InvokePropertyChanged("DataReportingEnabled");
                }
            }
        }

        public bool SystemStatusTagsEnabled
        {
            get
            {
                return GlobalPluginOptions.Instance.SystemStatusTagsFeatureEnabled;
            }
            set
            {
                if (GlobalPluginOptions.Instance.SystemStatusTagsFeatureEnabled != value)
                {
                    GlobalPluginOptions.Instance.SystemStatusTagsFeatureEnabled = value;
                    InvokePropertyChanged("SystemStatusTagsEnabled");
                }
            }
        }

        public ReportUploadOptionConfiguration ReportUploadOptionState
        {
            get
            {
                return GlobalPluginOptions.Instance.ReportUploadOptions;
            }
            set
            {
                // Compares references, not contents. Setting a different object with equal
                // switches still replaces it and notifies, while changing the current object's
                // fields raises nothing.
                if (GlobalPluginOptions.Instance.ReportUploadOptions != value)
                {
                    GlobalPluginOptions.Instance.ReportUploadOptions = value;
                    InvokePropertyChanged("ReportUploadOptionState");
                }
            }
        }

        public bool StoreAndForwardEnabled
        {
            get 
            {
                // Reads the derived flag, so it is true when either underlying switch is on,
                // including when Always is set while WhenDisconnected is off.
                return GlobalPluginOptions.Instance.StoreAndForwardEnabled;
            }
            set
            {
                // Turning this on selects the disconnected-only mode and clears Always; turning it
                // off clears both. Each change goes through its own setter, so controls bound to
                // those two properties are notified too.
                if (value == true)
                {
                    StoreAndForwardWhenDisconnectedFromServer = true;
                    StoreAndForwardAlways = false;
                }
                else
                {
                    StoreAndForwardWhenDisconnectedFromServer = false;
                    StoreAndForwardAlways = false;
                }

                // Raised even when nothing changed, so a control bound here refreshes after the
                // setters above.
                InvokePropertyChanged("StoreAndForwardEnabled");
            }
        }

        public bool StoreAndForwardAlways
        {
            get
            {
                return GlobalPluginOptions.Instance.StoreAndForwardAlways;
            }
            set
            {
                if (GlobalPluginOptions.Instance.StoreAndForwardAlways != value)
                {
                    GlobalPluginOptions.Instance.StoreAndForwardAlways = value;
                    InvokePropertyChanged("StoreAndForwardAlways");
                }
            }
        }

        public bool StoreAndForwardWhenDisconnectedFromServer
        {
            get
            {
                return GlobalPluginOptions.Instance.StoreAndForwardWhenDisconnectedFromServer;
            }
            set
            {
                if (GlobalPluginOptions.Instance.StoreAndForwardWhenDisconnectedFromServer != value)
                {
                    GlobalPluginOptions.Instance.StoreAndForwardWhenDisconnectedFromServer = value;
                    InvokePropertyChanged("StoreAndForwardWhenDisconnectedFromServer");
                }
            }
        }

        public bool AssetUtilizationTrackingEnabled
        {
            get
            {
                return GlobalPluginOptions.Instance.AssetUtilizationTrackingEnabled;
            }
            set
            {
                if (GlobalPluginOptions.Instance.AssetUtilizationTrackingEnabled != value)
                {
                    GlobalPluginOptions.Instance.AssetUtilizationTrackingEnabled = value;
                    InvokePropertyChanged("AssetUtilizationTrackingEnabled");
                }
            }
        }

        /// <summary>
        /// CallerMemberName fills the name only when it is omitted, and every caller here passes it
        /// explicitly. The null-conditional invoke makes a raise with no subscribers a no-op.
        /// </summary>
        private void InvokePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, args);
        }
    }
}
