/*
 * Settings tab for the Get Email Templates step. It holds one expression box bound to the step's
 * OutParameterExpr property. Initialize fixes the box's evaluation types and property binding
 * once, and RefreshContents re-points the box at the step being edited and reloads its value.
 */
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
	using NationalInstruments.TestStand.Interop.API;

	public partial class GetEmailTemplatesStepTypeSettingsPanel : StepTypeSettingsPanel
	{
		/// <summary>
		/// Mask handed to Engine.NewEvaluationTypes to limit what the output expression may
		/// evaluate to.
		/// </summary>
		private const int OutParameterEvaluationTypes = 1024;

		public GetEmailTemplatesStepTypeSettingsPanel()
		{
			InitializeComponent();
		}

		#region Settings Functions

		protected override void Initialize()
		{
			base.Initialize();

			// Setup the valid input types in the configuration dialog.
			this.parameterExpressionTextBox.SetValidEvaluationTypes(this.Engine.NewEvaluationTypes(OutParameterEvaluationTypes));

			// Tell the expression textbox to update the OutParameterExpr property as the user types.
			this.parameterExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("OutParameterExpr");
		}

		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			// The as cast yields null if the edit context is not a PropertyObject. Context must be
			// set before RefreshControlValue so the box reads the currently selected step.
			PropertyObject propertyObject = this.SelectedSteps.EditManager.EditContext as PropertyObject;
			parameterExpressionTextBox.Context = propertyObject;
			parameterExpressionTextBox.RefreshControlValue();
		}

		#endregion
	}
}
