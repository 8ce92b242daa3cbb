using System.ComponentModel;
using NationalInstruments.SystemLink.Clients.TestMonitor;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// This class implements the settings panel for the "Get Address Groups" step type.
    /// </summary>
    public partial class GetAddressGroupsStepTypeSettingsPanel: StepTypeSettingsPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Builds the label and expression box used by Initialize and RefreshContents.
        /// </summary>
        public GetAddressGroupsStepTypeSettingsPanel()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            // Called first so the base panel is ready before the expression box is configured.
            base.Initialize();

            // Specify the expected type of the expression that is being edited.
            parameterExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes(1024));

            // Assign a property specifier to controls that edit simple step properties so that the control can automatically refresh.
            parameterExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("OutParameterExpr");
        }

        /// <summary>
        /// Rebinds the box to the current edit context on each refresh so it tracks the selected
        /// step.
        /// </summary>
        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            // If the edit context is not a PropertyObject the cast gives null, and the box gets a
            // null context.
            PropertyObject pEditContext = SelectedSteps.EditManager.EditContext as PropertyObject;

            parameterExpressionTextBox.Context = pEditContext;

            // Refresh the controls so that they show the correct values from the model
            parameterExpressionTextBox.RefreshControlValue();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released on explicit disposal; the base class handles
            // the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
