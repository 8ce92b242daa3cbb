/*
 * Wraps one HttpClient whose base address and timeout are fixed at construction, from the
 * configured server and a global default. GET and POST both hand the response to ReadAsync, which
 * throws on a non-success status and otherwise parses the body as JSON. Object bodies are
 * serialized with Json.NET's default settings before posting.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using NationalInstruments.SystemLink.Clients.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// JSON over HTTP to the server that HttpConfigurationManager names. A missing configuration
    /// throws ApiException; a failed request throws HttpRequestException.
    /// </summary>
    internal sealed class SystemLinkHttpClient : IDisposable
    {
        private readonly HttpClient _client;

        public SystemLinkHttpClient()
        {
            ServerUri = new HttpConfigurationManager().GetConfiguration().ServerUri;
            _client = new HttpClient
            {
                BaseAddress = ServerUri,
                Timeout = TimeSpan.FromMilliseconds(TestMonitorClientConstants.GlobalDefaultTimeoutMilliseconds),
            };
        }

        public Uri ServerUri { get; }

        public async Task<JToken> GetAsync(string route)
        {
            return await ReadAsync(await _client.GetAsync(route).ConfigureAwait(false)).ConfigureAwait(false);
        }

        public Task<JToken> PostAsync(string route, object body)
        {
            return PostAsync(route, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public async Task<JToken> PostAsync(string route, HttpContent content)
        {
            return await ReadAsync(await _client.PostAsync(route, content).ConfigureAwait(false)).ConfigureAwait(false);
        }

        private static async Task<JToken> ReadAsync(HttpResponseMessage response)
        {
            // Runs before the body is read, so the JSON of an error answer is never returned to
            // the caller; only the status reaches the exception.
            response.EnsureSuccessStatusCode();
            var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // An empty body becomes an empty JObject, so callers can index the answer without a
            // null check: a 200 with no content gives {}, and answer["x"] is null.
            return string.IsNullOrEmpty(text) ? new JObject() : JToken.Parse(text);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
