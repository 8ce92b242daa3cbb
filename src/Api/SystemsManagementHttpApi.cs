using System;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// The SystemLink systems management service. The constructor throws ApiException when the
    /// server isn't configured.
    /// </summary>
    internal class SystemsManagementHttpApi : IDisposable
    {
        private readonly SystemLinkHttpClient _client = new SystemLinkHttpClient();

        /// <summary>
        /// Has the server write the system's software report into its file store.
        /// </summary>
        /// <returns>The file id of the report.</returns>
        public async Task<string> PutSystemsSoftwareReportAsync(string systemId)
        {
            var answer = await _client.PostAsync("nisysmgmt/v1/generate-software-report", new { systemId }).ConfigureAwait(false);
            return (string)answer["fileId"];
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
