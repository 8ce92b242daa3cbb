using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using NationalInstruments.SystemLink.Clients.Core;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// Uploads files to the SystemLink file service; with a fallback, files go there instead when
    /// UseFallback is set or an upload fails.
    /// </summary>
    public class HttpFileUploader : IFileUploader
    {
        private const string UploadRoute = "nifile/v1/service-groups/Default/upload-files";

        private readonly IFileUploader _fallback;

        public HttpFileUploader()
        {
        }

        public HttpFileUploader(IFileUploader fallback)
        {
            _fallback = fallback;
        }

        /// <summary>
        /// Gets or sets whether files go straight to the fallback.
        /// </summary>
        public bool UseFallback { get; set; }

        /// <summary>
        /// A missing file throws FileNotFoundException or DirectoryNotFoundException, whichever
        /// uploader is used.
        /// </summary>
        public string UploadFile(string path, string minionId)
        {
            var content = File.ReadAllBytes(path);
            if (_fallback != null && UseFallback)
            {
                return _fallback.UploadFile(path, minionId);
            }

            try
            {
                return Upload(Path.GetFileName(path), content, minionId);
            }
            catch (Exception e) when (_fallback != null && (e is HttpRequestException || e is ApiException))
            {
                return _fallback.UploadFile(path, minionId);
            }
        }

        public Dictionary<string, string> UploadFiles(IEnumerable<string> paths, string minionId)
        {
            var fileIds = new Dictionary<string, string>();
            foreach (var path in paths)
            {
                fileIds[path] = UploadFile(path, minionId);
            }

            return fileIds;
        }

        private static string Upload(string fileName, byte[] content, string minionId)
        {
            using (var client = new SystemLinkHttpClient())
            using (var form = new MultipartFormDataContent())
            {
                form.Add(new ByteArrayContent(content), "file", fileName);
                if (!string.IsNullOrEmpty(minionId))
                {
                    form.Add(new StringContent(JsonConvert.SerializeObject(new { minionId })), "metadata");
                }

                // The answer names the new file by its URI, which ends with the file id.
                var uri = (string)client.PostAsync(UploadRoute, form).GetAwaiter().GetResult()["uri"];
                return uri.Substring(uri.LastIndexOf('/') + 1);
            }
        }
    }
}
