/*
 * Checks how the options view model maps its single store-and-forward switch onto the two modes,
 * and that the Upload File panel's radio buttons switch which input the step uses.
 */
using System.IO;
using System.Linq;
using NationalInstruments.Skyline.TestMonitorClient.Example;
using NationalInstruments.Skyline.TestMonitorClient.Steps;
using NationalInstruments.TestStand.SeqEdit.Support;
using Xunit;

namespace NationalInstruments.Skyline.TestMonitorClient.Tests
{
    /// <summary>
    /// The options view model's store-and-forward switch and the Upload File panel's radio buttons.
    /// </summary>
    public class OptionsAndPanelTests
    {
        [Fact]
        public void StoreAndForwardSwitchSelectsTheDisconnectedModeOnly()
        {
            // Starting with Always on lets the test see the switch clear it.
            var viewModel = new OptionsDialogViewModel { StoreAndForwardAlways = true };
            try
            {
                // Enabling the switch must pick the disconnected mode and turn Always off.
                viewModel.StoreAndForwardEnabled = true;
                Assert.True(viewModel.StoreAndForwardWhenDisconnectedFromServer);
                Assert.False(viewModel.StoreAndForwardAlways);

                viewModel.StoreAndForwardEnabled = false;
                // Turning the switch off must reach the shared GlobalPluginOptions singleton.
                Assert.False(GlobalPluginOptions.Instance.StoreAndForwardEnabled);
            }
            finally
            {
                // Resets the shared singleton so its state cannot carry into other tests.
                viewModel.StoreAndForwardEnabled = false;
            }
        }

        [Fact]
        public void UploadFileRadioButtonsSwitchTheActiveInput()
        {
            var host = new TestStandHost(new StringWriter(), Host.Directory);
            var step = host.ToPropertyObject(Program.StepProperties("UploadFile", out _));
            using (var panel = new UploadFileStepTypeSettingsPanel())
            {
                panel.ShowStep(host.Engine, step);
                var radioButtons = panel.Controls.OfType<TSRadioButton>().ToDictionary(r => r.Name);
                var boxes = panel.Controls.OfType<TSExprTextBox>().ToDictionary(b => b.Name);
                Assert.True(radioButtons["uploadByPathRadioButton"].Checked);
                Assert.True(boxes["filePathExpressionTextBox"].Enabled);

                // Checking the ID button must set UploadById on the step and uncheck the path
                // button. It must also swap which expression box is enabled, and the ID box must
                // not accept an empty value.
                radioButtons["attachByIdRadioButton"].Checked = true;

                Assert.True(step.GetValBoolean("UploadById", 0));
                Assert.False(radioButtons["uploadByPathRadioButton"].Checked);
                Assert.False(boxes["filePathExpressionTextBox"].Enabled);
                Assert.True(boxes["fileIdExpressionTextBox"].Enabled);
                Assert.False(boxes["fileIdExpressionTextBox"].AllowEmpty);
            }
        }
    }
}
