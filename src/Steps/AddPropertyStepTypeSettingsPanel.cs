/*
 * Settings panel for a TestStand step with two expression boxes that edit the step's KeyExpr and
 * ValueExpr properties, plus the tab info class that creates the panel. Initialize gives both
 * boxes the same accepted evaluation types and binds each box to its property. RefreshContents
 * sets both boxes to the current edit context before either box reloads its value.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using NationalInstruments.TestStand.SeqEdit.Support;
    using NationalInstruments.TestStand.Interop.API;

    public partial class AddPropertyStepTypeSettingsPanel : NationalInstruments.TestStand.SeqEdit.Support.StepTypeSettingsPanel
    {
        /// <summary>
        /// Passed to Engine.NewEvaluationTypes for both the key box and the value box, so they
        /// accept the same expression result types.
        /// </summary>
        private const int StringEvaluationTypeMask = 4;

        public AddPropertyStepTypeSettingsPanel()
        {
            InitializeComponent();
        }

        #region Public Override Methods
        protected override void Initialize()
        {
            base.Initialize();

            keyExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes(StringEvaluationTypeMask));
            keyExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("KeyExpr");
            valueExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes(StringEvaluationTypeMask));
            valueExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("ValueExpr");

        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            // A failed as cast leaves editContext null, and both boxes then receive that null
            // context.
            PropertyObject editContext = SelectedSteps.EditManager.EditContext as PropertyObject;
            keyExpressionTextBox.Context = editContext;
            valueExpressionTextBox.Context = editContext;
            // Both contexts are assigned before either refresh, so each box reads its value from
            // the same step.
            keyExpressionTextBox.RefreshControlValue();
            valueExpressionTextBox.RefreshControlValue();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The designer-created components container is disposed before the base panel.
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }

    public class AddPropertyStepTypeSettingsPanelInfo : StepTypeEditPanelTabInfo
    {
        #region Public Override Properties

        public override StepSettingsPanel CreatePanel()
        {
            return new AddPropertyStepTypeSettingsPanel();
        }

        public override string IconName
        {
            get
            {
                return @"NI_TestMonitorClient\TestMonitorClient.ico";
            }
        }

        public override string TextExpr
        {
            // TextExpr is evaluated as an expression, so the label needs the escaped quotes to be
            // a string literal.
            get { return "\"Add Property\""; }
        }
        #endregion
    }
}
