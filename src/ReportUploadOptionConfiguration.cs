namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Enabled is the master switch over the two report kinds.
    /// </summary>
    public class ReportUploadOptionConfiguration
    {
        /// <summary>
        /// Enabled uploading reports in general
        /// This is a master switch
        /// </summary>
        public bool Enabled { get; set; }

        public bool SystemSoftwareReports { get; set; }

        public bool AssetReports { get; set; }
    }
}
