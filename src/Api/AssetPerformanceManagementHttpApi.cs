using System;
using System.Threading.Tasks;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// The SystemLink asset performance management service. The constructor throws ApiException
    /// when the server isn't configured.
    /// </summary>
    internal class AssetPerformanceManagementHttpApi : IDisposable
    {
        private readonly SystemLinkHttpClient _client = new SystemLinkHttpClient();

        /// <summary>
        /// Has the server write the system's assets as CSV into its file store.
        /// </summary>
        /// <returns>The file id of the report.</returns>
        public async Task<string> QueryAssetsForFileIngestionAsync(string systemId)
        {
            var answer = await _client.PostAsync("niapm/v1/query-assets", new { systemId, responseFormat = "CSV", destination = "FILE_SERVICE" }).ConfigureAwait(false);
            return (string)answer["fileId"];
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
