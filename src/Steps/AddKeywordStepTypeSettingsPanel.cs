/*
 * Settings panel for a TestStand step with one expression box that edits the step's KeywordExpr
 * property, plus the tab info class that creates the panel. Initialize limits which expression
 * result types the box accepts and binds it to KeywordExpr. RefreshContents then points the box at
 * the current edit context and reloads its value, so Initialize must run before RefreshContents.
 */
namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;

    using NationalInstruments.TestStand.SeqEdit.Support;
    using NationalInstruments.TestStand.Interop.API;

    public partial class AddKeywordStepTypeSettingsPanel : NationalInstruments.TestStand.SeqEdit.Support.StepTypeSettingsPanel
    {
        /// <summary>
        /// Passed to Engine.NewEvaluationTypes to set which expression result types the keyword box
        /// accepts.
        /// </summary>
        private const int StringEvaluationTypeMask = 4;

        public AddKeywordStepTypeSettingsPanel()
        {
            InitializeComponent();
        }

        #region Public Override Methods
        protected override void Initialize()
        {
            base.Initialize();

            keywordExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes(StringEvaluationTypeMask));
            keywordExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("KeywordExpr");

        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            // If the edit context is not a PropertyObject, the as cast yields null and the box
            // gets a null context.
            PropertyObject editContext = SelectedSteps.EditManager.EditContext as PropertyObject;
            keywordExpressionTextBox.Context = editContext;
            keywordExpressionTextBox.RefreshControlValue();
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

    public class AddKeywordStepTypeSettingsPanelInfo : StepTypeEditPanelTabInfo
    {
        #region Public Override Properties

        public override StepSettingsPanel CreatePanel()
        {
            return new AddKeywordStepTypeSettingsPanel();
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
            // TextExpr is evaluated as an expression, so the tab label is wrapped in escaped
            // quotes to make it a string literal.
            get { return "\"Add Keyword\""; }
        }
        #endregion
    }
}
