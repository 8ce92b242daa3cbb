/*
 * Code-behind for a WPF options window that opens centered on screen, binds to a new
 * OptionsDialogViewModel and closes when OK is clicked.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace NationalInstruments.Skyline.TestMonitorClient
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window
    {
        public OptionsDialog()
        {
            this.InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            DataContext = new OptionsDialogViewModel();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            // OK only closes the window and sets no DialogResult here.
            this.Close();
        }
    }
}
