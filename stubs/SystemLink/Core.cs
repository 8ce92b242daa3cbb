// Stand-in for the SystemLink client library NationalInstruments.SystemLink.Clients.Core: the
// server configuration read from http_master.json, and JSON over HTTP with its errors as ApiException.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace NationalInstruments.SystemLink.Clients.Core
{
    public class ApiError
    {
        public string Name { get; set; }

        public string Message { get; set; }
    }

    public class ApiException : Exception
    {
        public ApiException(string message, Exception innerException = null, ApiError error = null)
            : base(message, innerException)
        {
            Error = error ?? new ApiError { Name = innerException?.GetType().Name ?? "ApiError", Message = message };
        }

        public ApiError Error { get; }
    }

    public class HttpConfiguration
    {
        public HttpConfiguration(Uri serverUri)
        {
            ServerUri = serverUri;
        }

        public Uri ServerUri { get; }
    }

    public class HttpConfigurationManager
    {
        /// <summary>
        /// Reads HttpConfigurations/http_master.json under the Skyline application data folder.
        /// </summary>
        public HttpConfiguration GetConfiguration()
        {
            var path = Path.Combine(SkylinePathConstants.ApplicationDataDirectory, "HttpConfigurations", "http_master.json");
            if (!File.Exists(path))
            {
                throw new ApiException("SystemLink is not configured: " + path + " does not exist.", error: new ApiError { Name = "Skyline.NotConfigured" });
            }

            var uri = (string)JObject.Parse(File.ReadAllText(path))["Uri"];
            return new HttpConfiguration(new Uri(uri));
        }
    }

    /// <summary>
    /// Sends camelCase JSON to the configured server and reads its JSON answer.
    /// </summary>
    internal static class JsonHttp
    {
        private static readonly HttpClient Client = new HttpClient();

        public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter() },
        });

        public static JToken Post(HttpConfiguration configuration, string route, object body)
        {
            var json = JToken.FromObject(body, Serializer).ToString(Formatting.None);
            var request = new HttpRequestMessage(HttpMethod.Post, new Uri(configuration.ServerUri, route))
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json"),
            };

            HttpResponseMessage response;
            try
            {
                response = Client.SendAsync(request).GetAwaiter().GetResult();
            }
            catch (HttpRequestException e)
            {
                throw new ApiException("Could not reach " + configuration.ServerUri + ": " + e.Message, e);
            }

            var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            var answer = string.IsNullOrEmpty(text) ? new JObject() : JToken.Parse(text);
            if (!response.IsSuccessStatusCode)
            {
                var error = answer["error"]?.ToObject<ApiError>() ?? new ApiError { Name = response.StatusCode.ToString() };
                throw new ApiException(error.Message ?? response.ReasonPhrase, error: error);
            }

            return answer;
        }
    }
}
