using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.Skyline.TestMonitorClient.Api;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// A class with methods relating to extra metadata which can be attached to test results.
    /// </summary>
    public class ResultMetadataConfigurationEndpoint : AdapterVisibleEndpoint<ResultMetadataConfigurationEndpoint>
    {
        /// <summary>
        /// Single shared instance, created on first access through InstanceInitializer.
        /// </summary>
        public static ResultMetadataConfigurationEndpoint Instance
        {
            get
            {
                return InstanceInitializer.Value;
            }
        }

        /// <summary>
        /// Adds a keyword to be reported on the result of the execution corresponding to the specified socket index.
        /// 
        /// This keyword will be ignored if the result of the execution is never reported.
        /// </summary>
        /// <param name="socketIndex">The index of the socket for the Test Monitor Client Reporter.</param>
        /// <param name="keyword">The keyword to add to the result corresponding to the socket index.</param>
        public void AddKeyword(int socketIndex, string keyword)
        {
            // An index with no registered reporter yields null, and the keyword is then dropped
            // without an error.
            var reporterForExecution = ReporterRegistry.Instance.GetSocketReporter(socketIndex);
            if (reporterForExecution != null)
            {
                reporterForExecution.AddKeyword(keyword);
            }
        }

        /// <summary>
        /// Adds a property to be reported on the result of the execution corresponding to the specified socket index.
        /// 
        /// This property will be ignored if the result of the execution is never reported.
        /// </summary>
        /// <param name="socketIndex">The index of the socket for the Test Monitor Client Reporter.</param>
        /// <param name="key">The name of the property to add to the result corresponding to the socket index.</param>
        /// <param name="value">The value of the property referenced by the key.</param>
        public void AddProperty(int socketIndex, string key, string value)
        {
            // An index with no registered reporter yields null, and the property is then dropped
            // without an error.
            var reporterForExecution = ReporterRegistry.Instance.GetSocketReporter(socketIndex);
            if (reporterForExecution != null)
            {
                reporterForExecution.AddProperty(key, value);
            }
        }
    }
}
