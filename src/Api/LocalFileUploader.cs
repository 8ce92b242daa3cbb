/*
 * Stores a file in the native offline store. It reads the whole file, writes its metadata to get a
 * file id, then writes the content in chunks. Native result codes other than zero become
 * OfflineStoreException. The handle and shared properties are disposed on every path out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// Keeps files in the native offline file store, to be posted once the server can be reached.
    /// </summary>
    internal class LocalFileUploader : IFileUploader
    {
        /// <summary>
        /// The chunk size is 1 MiB.
        /// </summary>
        private const int ChunkSize = 1024 * 1024;

        public string UploadFile(string path, string minionId)
        {
            // The file is read before the store is opened, so a missing file throws without
            // touching the native store.
            var content = File.ReadAllBytes(path);
            var properties = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(minionId))
            {
                properties[TestMonitorClientConstants.FileIngestionMinionIdPropertyKey] = minionId;
            }

            using (var handle = NativeMethods.CreateFileStoreInstance())
            using (var sharedProperties = new NativeMethods.SharedProperties(properties))
            {
                // The native side writes the new file id into this buffer, which starts with a
                // capacity of 64.
                var fileId = new StringBuilder(64);
                var resultCode = NativeMethods.WriteMetadata(handle, Path.GetFileName(path), sharedProperties, fileId);
                if (resultCode != 0)
                {
                    throw new OfflineStoreException(resultCode, "Failed to store file metadata.");
                }

                // The last chunk finalizes the file; an empty file is one empty, final chunk.
                var offset = 0;
                do
                {
                    // A 2.5 MiB file is written as chunks of 1, 1 and 0.5 MiB, and only the last
                    // one is flagged final.
                    var chunk = new byte[Math.Min(ChunkSize, content.Length - offset)];
                    Array.Copy(content, offset, chunk, 0, chunk.Length);
                    offset += chunk.Length;
                    resultCode = NativeMethods.WriteFileChunk(handle, fileId.ToString(), (uint)chunk.Length, chunk, offset == content.Length);
                    if (resultCode != 0)
                    {
                        throw new OfflineStoreException(resultCode, "Failed to store file content.");
                    }
                }
                while (offset < content.Length);

                return fileId.ToString();
            }
        }

        public Dictionary<string, string> UploadFiles(IEnumerable<string> paths, string minionId)
        {
            var fileIds = new Dictionary<string, string>();
            foreach (var path in paths)
            {
                // A duplicate path is stored again, and its later id overwrites the earlier one.
                fileIds[path] = UploadFile(path, minionId);
            }

            return fileIds;
        }
    }
}
