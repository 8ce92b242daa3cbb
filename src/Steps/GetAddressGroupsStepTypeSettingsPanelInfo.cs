using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// This class holds information about the "Get Address Groups" step settings panel.
    /// </summary>
    public class GetAddressGroupsStepTypeSettingsPanelInfo : StepTypeEditPanelTabInfo
    {
        /// <summary>
        /// This function creates the user interface for the panel.  Overridden from StepTypeEditPanelTabInfo.
        /// </summary>
        /// <returns>Returns the constructed panel.</returns>
        public override StepSettingsPanel CreatePanel()
        {
            // A new panel is created on each call; the caller owns it and its disposal.
            return new GetAddressGroupsStepTypeSettingsPanel();
        }

        /// <summary>
        /// This function returns the icon shown in the step settings tab.  Overridden from StepTypeEditPanelTabInfo.
        /// </summary>
        public override string IconName => "NI_TestMonitorClient\\TestMonitorClient.ico";

        /// <summary>
        /// This function returns the text shown in the step settings tab.  Overridden from StepTypeEditPanelTabInfo.
        /// </summary>
        public override string TextExpr => "\"Get Address Groups\"";
    }
}
