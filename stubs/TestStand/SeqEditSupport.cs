// Stand-in for TestStand's sequence editor support controls (WinForms): the step settings panels
// and the editing controls that show a property of the step their Context names and write what
// the user enters back to it.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public class StepSettingsPanel : UserControl
    {
        public enum RefreshReasons
        {
            Initial,
            StepChanged,
        }
    }

    public class EditManager
    {
        public object EditContext { get; internal set; }
    }

    public class SelectedSteps
    {
        public EditManager EditManager { get; } = new EditManager();
    }

    public class StepTypeSettingsPanel : StepSettingsPanel
    {
        public Engine Engine { get; private set; }

        public SelectedSteps SelectedSteps { get; } = new SelectedSteps();

        /// <summary>
        /// What the sequence editor does when it shows the panel: it hands over its engine and the
        /// edited step, then initializes and refreshes the panel.
        /// </summary>
        public void ShowStep(Engine engine, PropertyObject step)
        {
            Engine = engine;
            SelectedSteps.EditManager.EditContext = step;
            Initialize();
            RefreshContents(RefreshReasons.Initial);
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void RefreshContents(RefreshReasons refreshReason)
        {
        }
    }

    public abstract class StepTypeEditPanelTabInfo
    {
        public abstract StepSettingsPanel CreatePanel();

        public abstract string IconName { get; }

        public abstract string TextExpr { get; }
    }

    public static class PropertyObjectCollectionBase
    {
        public static string GetPropertySpecifier(string propertyName)
        {
            return propertyName;
        }
    }

    public class TSLabel : Label
    {
    }

    public class TSCheckBox : CheckBox
    {
        private bool _refreshing;

        public string CommandDescription { get; set; }

        public string PropertySpecifier { get; set; }

        public PropertyObject Context { get; set; }

        public void RefreshControlValue()
        {
            _refreshing = true;
            Checked = Context.GetValBoolean(PropertySpecifier, 0);
            _refreshing = false;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (!_refreshing && PropertySpecifier != null)
            {
                Context.SetValBoolean(PropertySpecifier, 0, Checked);
            }

            base.OnCheckedChanged(e);
        }
    }

    /// <summary>
    /// Checked when the boolean property is true, or false when NegateValue is set; checking it
    /// writes that value.
    /// </summary>
    public class TSRadioButton : RadioButton
    {
        private bool _refreshing;

        public string PropertySpecifier { get; set; }

        public bool NegateValue { get; set; }

        public PropertyObject Context { get; set; }

        public void RefreshControlValue()
        {
            _refreshing = true;
            Checked = Context.GetValBoolean(PropertySpecifier, 0) != NegateValue;
            _refreshing = false;
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (!_refreshing && Checked && PropertySpecifier != null)
            {
                Context.SetValBoolean(PropertySpecifier, 0, !NegateValue);
            }

            base.OnCheckedChanged(e);
        }
    }

    /// <summary>
    /// Edits a string step property that holds an expression.
    /// </summary>
    public class TSExprTextBox : TextBox, ISupportInitialize
    {
        private bool _refreshing;
        private EvaluationTypes _validEvaluationTypes;

        public string CommandDescription { get; set; }

        public string DisplayString { get; set; }

        public AxHost.State OcxState { get; set; }

        public bool AllowEmpty { get; set; }

        public string PropertySpecifier { get; set; }

        public PropertyObject Context { get; set; }

        public void SetValidEvaluationTypes(EvaluationTypes evaluationTypes)
        {
            _validEvaluationTypes = evaluationTypes;
        }

        public void RefreshControlValue()
        {
            _refreshing = true;
            Text = Context.GetValString(PropertySpecifier, 0);
            _refreshing = false;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!_refreshing && PropertySpecifier != null)
            {
                Context.SetValString(PropertySpecifier, 0, Text);
            }

            base.OnTextChanged(e);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
