/*
 * Describes the Upload File edit tab, which creates a fresh UploadFileStepTypeSettingsPanel on
 * every CreatePanel call. The quoted TextExpr is evaluated as a TestStand string expression.
 */
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
	public class UploadFileStepTypeSettingsPanelInfo : StepTypeEditPanelTabInfo
	{
		public override StepSettingsPanel CreatePanel()
		{
			return new UploadFileStepTypeSettingsPanel();
		}

		public override string IconName
		{
			get
			{
				return (@"NI_TestMonitorClient\TestMonitorClient.ico");
			}
		}

		public override string TextExpr
		{
			get
			{
				return ("\"Upload File\"");
			}
		}
	}
}
