using System.ComponentModel;
using NationalInstruments.SystemLink.Clients.TestMonitor;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    /// <summary>
    /// Step type settings for "Send Email" step type
    /// </summary>
    public partial class EmailStepTypeSettingsPanel: StepTypeSettingsPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Builds the child controls; Initialize and RefreshContents assume these fields already
        /// exist.
        /// </summary>
        public EmailStepTypeSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once to configure the controls; base.Initialize is called first so the base panel
        /// is ready before the controls are bound.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Specify the expected type of the expression that is being edited.
            recipientExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes((int) EvalTypeMasks.StringType));
            // Unlike the recipient box, the ID boxes also accept paths and allow an
            // empty expression, matching their labels as optional fields.
            templateIdExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes((int) EvalTypeMasks.StringType | (int) EvalTypeMasks.PathType));
            templateIdExpressionTextBox.AllowEmpty = true;
            addressGroupIdExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes((int) EvalTypeMasks.StringType | (int) EvalTypeMasks.PathType));
            addressGroupIdExpressionTextBox.AllowEmpty = true;
            notificationStrategyIdExpressionTextBox.SetValidEvaluationTypes(Engine.NewEvaluationTypes((int) EvalTypeMasks.StringType | (int) EvalTypeMasks.PathType));
            notificationStrategyIdExpressionTextBox.AllowEmpty = true;

            // Assign a property specifier to controls that edit simple step properties so that the control can automatically refresh.
            recipientExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("RecipientExpr");
            // These names must match the step type's property names, or the controls bind to
            // nothing and do not refresh.
            templateIdExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("TemplateId");
            addressGroupIdExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("AddressGroupId");
            notificationStrategyIdExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("NotificationStrategyId");
            sendImmediatelyCheckBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("SendImmediately");
            sendOnPassedCheckBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("SendOnPassed");
            sendOnTerminatedCheckBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("SendOnTerminated");
            sendOnFailedCheckBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("SendOnFailed");
            sendOnErroredCheckBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("SendOnErrored");
        }

        protected override void RefreshContents(RefreshReasons refreshReason)
        {
            // The edit context may not be a PropertyObject, in which case the cast yields null and
            // the controls get a null context.
            PropertyObject pEditContext = SelectedSteps.EditManager.EditContext as PropertyObject;

            // Every bound control, the check boxes too, reads and writes the step its context names.
            recipientExpressionTextBox.Context = pEditContext;
            templateIdExpressionTextBox.Context = pEditContext;
            addressGroupIdExpressionTextBox.Context = pEditContext;
            notificationStrategyIdExpressionTextBox.Context = pEditContext;
            sendImmediatelyCheckBox.Context = pEditContext;
            sendOnPassedCheckBox.Context = pEditContext;
            sendOnTerminatedCheckBox.Context = pEditContext;
            sendOnFailedCheckBox.Context = pEditContext;
            sendOnErroredCheckBox.Context = pEditContext;

            // Refresh the controls so that they show the correct values from the model
            recipientExpressionTextBox.RefreshControlValue();
            // Every bound control is refreshed so a newly selected step never shows values left
            // over from the previous one.
            templateIdExpressionTextBox.RefreshControlValue();
            addressGroupIdExpressionTextBox.RefreshControlValue();
            notificationStrategyIdExpressionTextBox.RefreshControlValue();
            sendImmediatelyCheckBox.RefreshControlValue();
            sendOnPassedCheckBox.RefreshControlValue();
            sendOnTerminatedCheckBox.RefreshControlValue();
            sendOnFailedCheckBox.RefreshControlValue();
            sendOnErroredCheckBox.RefreshControlValue();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
