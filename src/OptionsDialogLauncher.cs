using NationalInstruments.TestStand.Interop.API;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    public sealed class OptionsDialogLauncher
    {
        static volatile OptionsDialogLauncher _instance;
        static readonly object _lock = new object();

        OptionsDialogLauncher() { }

        public static OptionsDialogLauncher Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new OptionsDialogLauncher();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// COM failures are returned through the out parameters instead of being thrown; other
        /// exceptions propagate.
        /// </summary>
        public void LaunchOptionsDialog(SequenceContext sequenceContext, PropertyObject persistedOptions, out bool errorOccurred,
            out Int32 errorCode, out string errorMessage)
        {
            errorOccurred = false;
            errorCode = 0;
            errorMessage = string.Empty;
            Engine engine = sequenceContext.Engine;
            try
            {
                // Load the options from our persisted options object and populate the dialog's view model
                GlobalPluginOptions.Instance.LoadPersistedOptionsFromTestStand(persistedOptions);

                // Perform the show dialog in an STA thread to avoid InvalidCastExceptions because we are
                // passing types which are passed over RCWs.

                // This notification will give the engine the opportunity to do updates which it would normally suspend until this
                // dialog returned.
                Int32 cookie = engine.NotifyStartOfModalDialogEx(sequenceContext, out bool notificationSuppressed);

                // When the engine suppresses the notification, no dialog is shown, but the loaded
                // options are still persisted.
                if (!notificationSuppressed)
                    this.ShowDialog();

                // The end notification must pair with the start cookie even when no dialog was
                // shown.
                engine.NotifyEndOfModalDialog(cookie);
                GlobalPluginOptions.Instance.PersistOptionsIntoTestStand(sequenceContext);
            }
            catch (COMException ex)
            {
                errorOccurred = true;
                errorMessage = ex.Message;
                errorCode = ex.ErrorCode;
            }
        }

        /// <summary>
        /// Runs a WPF dialog on its own STA thread with its own dispatcher loop and blocks the
        /// caller until it closes.
        /// </summary>
        private void ShowDialog()
        {
            var thread = new Thread(() =>
            {
                var dialog = new OptionsDialog();
                dialog.Show();
                // Shutting down the dispatcher on close ends Dispatcher.Run, which lets the thread
                // exit and Join return.
                dialog.Closed += (s, e) => dialog.Dispatcher.InvokeShutdown();
                Dispatcher.Run();
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true; // Allow the program to close even if the dialog thread is still open
            thread.Start();
            thread.Join(); // Wait for the dialog thread to complete
        }
    }
}
