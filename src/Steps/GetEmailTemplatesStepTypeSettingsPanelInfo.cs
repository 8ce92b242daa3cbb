using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// Tab information for the "Get Templates" step; the panel type it creates is defined elsewhere
    /// in the class library.
    /// </summary>
    public class GetEmailTemplatesStepTypeSettingsPanelInfo
         : StepTypeEditPanelTabInfo
    {
        /// <summary>
        /// This function creates the user interface for the panel.  Overridden from StepTypeEditPanelTabInfo.
        /// </summary>
        /// <returns>Returns the constructed panel.</returns>
        public override StepSettingsPanel CreatePanel()
        {
            // A new panel is created on each call; the caller owns it and its disposal.
            return new GetEmailTemplatesStepTypeSettingsPanel();
        }

        /// <summary>
        /// This function returns the icon shown in the step settings tab.  Overridden from StepTypeEditPanelTabInfo.
        /// </summary>
        public override string IconName => "NI_TestMonitorClient\\TestMonitorClient.ico";

        /// <summary>
        /// This function returns the text shown in the step settings tab.  Overridden from StepTypeEditPanelTabInfo.
        /// </summary>
        public override string TextExpr => "\"Get Templates\"";
    }
}
