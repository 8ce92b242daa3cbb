using System.Collections.Generic;

namespace NationalInstruments.Skyline.TestMonitorClient.Api
{
    /// <summary>
    /// Interface that exposes file upload capabilities
    /// </summary>
    public interface IFileUploader
    {
        /// <summary>
        /// Uploads a file
        /// </summary>
        /// <param name="path">filepath of the file to upload</param>
        /// <param name="minionId">minion id to upload on behalf on. If unset, uploading on own behalf.</param>
        /// <returns>the file id of the uploaded file</returns>
        string UploadFile(string path, string minionId);

        /// <summary>
        /// Uploads a queue of files
        /// </summary>
        /// <param name="paths">file paths of the files to upload</param>
        /// <param name="minionId">minion id to upload on behalf on. If unset, uploading on own behalf.</param>
        /// <returns>a mapping of file path to file id of the uploaded files, note that duplicate paths get overwritten</returns>
        Dictionary<string, string> UploadFiles(IEnumerable<string> paths, string minionId);
    }
}
