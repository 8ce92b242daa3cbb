/*
 * Settings tab for the Upload File step, letting the user either upload a file by path or attach
 * an existing file by ID. Two expression boxes are bound to FilePathExpr and FileIdExpr. Both
 * radio buttons are bound to the same boolean, UploadById, with the path button inverted so
 * exactly one of them appears checked. When a button becomes checked, its handler enables the
 * matching box and makes it required, and it disables the other box and lets it stay empty.
 */
using NationalInstruments.TestStand.SeqEdit.Support;
using System;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
	using NationalInstruments.TestStand.Interop.API;

	public partial class UploadFileStepTypeSettingsPanel : StepTypeSettingsPanel
	{
		public UploadFileStepTypeSettingsPanel()
		{
			InitializeComponent();
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Setup the valid input types in the configuration dialog.
			this.filePathExpressionTextBox.SetValidEvaluationTypes(this.Engine.NewEvaluationTypes((int) EvalTypeMasks.StringType | (int) EvalTypeMasks.PathType));
			// Both boxes start out allowing empty values. Which one is required is decided only
			// when a radio button becomes checked.
			filePathExpressionTextBox.AllowEmpty = true;

			// Tell the expression textbox to update the FilePathExpr property as the user types.
			this.filePathExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("FilePathExpr");

			this.fileIdExpressionTextBox.SetValidEvaluationTypes(this.Engine.NewEvaluationTypes((int) EvalTypeMasks.StringType | (int) EvalTypeMasks.PathType));
			fileIdExpressionTextBox.AllowEmpty = true;

			// Tell the expression textbox to update the FileIdExpr property as the user types.
			this.fileIdExpressionTextBox.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("FileIdExpr");

			this.uploadByPathRadioButton.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("UploadById");
            // With negation, UploadById = false shows the path button as checked and the ID button
            // as unchecked. That check raises CheckedChanged, which runs EnableUploadByPath.
            this.uploadByPathRadioButton.NegateValue = true;

			this.attachByIdRadioButton.PropertySpecifier = PropertyObjectCollectionBase.GetPropertySpecifier("UploadById");
		}

		protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
		{
			// All four controls share one context and are set before any refresh, so the radio
			// buttons and boxes all reflect the same step.
			PropertyObject propertyObject = this.SelectedSteps.EditManager.EditContext as PropertyObject;

			filePathExpressionTextBox.Context = propertyObject;
			fileIdExpressionTextBox.Context = propertyObject;
			uploadByPathRadioButton.Context = propertyObject;
			attachByIdRadioButton.Context = propertyObject;

			filePathExpressionTextBox.RefreshControlValue();
			fileIdExpressionTextBox.RefreshControlValue();
			uploadByPathRadioButton.RefreshControlValue();
			attachByIdRadioButton.RefreshControlValue();
		}

		private void OnAttachByIdRadioButtonFontChanged(object sender, EventArgs e)
		{
			// Forces the ID button's font back to regular. Setting Font raises this event again,
			// but the new font is regular, so the condition stops the recursion.
			if (attachByIdRadioButton.Font.Style != System.Drawing.FontStyle.Regular)
			{
				attachByIdRadioButton.Font = new System.Drawing.Font(attachByIdRadioButton.Font, System.Drawing.FontStyle.Regular);
			}
		}

		private void OnUploadByPathRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			// Each handler acts only when its own button turns on. The unchecking of the other
			// button is ignored, so the two handlers never undo each other.
			if (uploadByPathRadioButton.Checked)
			{
				EnableUploadByPath();
			}
		}

		private void OnAttachByIdRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			if (attachByIdRadioButton.Checked)
			{
				EnableAttachById();
			}
		}

		private void EnableUploadByPath()
		{
			// Whichever box is enabled is the one that must not be left empty, and the disabled
			// box may stay blank.
			this.filePathExpressionTextBox.Enabled = true;
			this.filePathExpressionTextBoxLabel.Enabled = true;
			this.filePathExpressionTextBox.AllowEmpty = false;

			this.fileIdExpressionTextBox.Enabled = false;
			this.fileIdExpressionTextBoxLabel.Enabled = false;
			this.fileIdExpressionTextBox.AllowEmpty = true;
		}

		private void EnableAttachById()
		{
			this.filePathExpressionTextBox.Enabled = false;
			this.filePathExpressionTextBoxLabel.Enabled = false;
			this.filePathExpressionTextBox.AllowEmpty = true;

			this.fileIdExpressionTextBox.Enabled = true;
			this.fileIdExpressionTextBoxLabel.Enabled = true;
			this.fileIdExpressionTextBox.AllowEmpty = false;
		}
	}
}
