/*
 * Provides one process-wide file uploader, built on first use, that sends files through the
 * inherited upload methods and can attach files to the reporter registered for a socket. Whether a
 * LocalFileUploader fallback is wired in is decided once, from GlobalPluginOptions, when the
 * instance is first created. Changing the store-and-forward switches afterwards does not rebuild
 * it.
 */
using NationalInstruments.Skyline.TestMonitorClient.Api;
using System.Linq;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    public class CustomFileUploadSingleton : HttpFileUploader
    {
        /// <summary>
        /// Marked volatile so that a thread which sees a non-null reference in the unlocked check
        /// also sees a fully constructed instance.
        /// </summary>
        static volatile CustomFileUploadSingleton _instance;
        static readonly object _lock = new object();

        private CustomFileUploadSingleton() { }
        private CustomFileUploadSingleton(IFileUploader fallback) : base(fallback) { }

        public static CustomFileUploadSingleton Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            if (GlobalPluginOptions.Instance.StoreAndForwardEnabled)
                            {
                                _instance = new CustomFileUploadSingleton(new LocalFileUploader());
                            }
                            else
                            {
                                _instance = new CustomFileUploadSingleton();
                            }
                        }
                    }
                }
                return _instance;
            }
        }

        public void UploadAndAttach(int socketIndex, string path, string fileId)
        {
            // A socket with no registered reporter yields null, and the method then returns
            // without uploading or attaching anything.
            var reporter = ReporterRegistry.Instance.GetSocketReporter(socketIndex);

            if (reporter == null)
                return;

            var returnFileId = string.IsNullOrEmpty(path)
                ? null // upload and attach are separate actions
                : UploadFile(path, reporter.MinionId);

            reporter.AttachFile(returnFileId); // UploadAndAttach
            reporter.AttachFile(fileId); // AttachUploadedFile
        }

        public string Upload(string path)
        {
            // A null minion id is passed, so no reporter is looked up or involved.
            return this.UploadFile(path, null);
        }

        public string[] Upload(string[] paths)
        {
            return this.UploadFiles(paths.ToList(), null).Values.ToArray();
        }
    }
}
