namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    partial class AddKeywordStepTypeSettingsPanel
    {
        System.ComponentModel.IContainer components;
        NationalInstruments.TestStand.SeqEdit.Support.TSLabel keywordTextBoxLabel;
        NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox keywordExpressionTextBox;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddKeywordStepTypeSettingsPanel));
            this.keywordTextBoxLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.keywordExpressionTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.keywordExpressionTextBox)).BeginInit();
            this.SuspendLayout();
            //
            // keywordTextBoxLabel
            //
            this.keywordTextBoxLabel.Location = new System.Drawing.Point(10, 10);
            this.keywordTextBoxLabel.Name = "keywordTextBoxLabel";
            this.keywordTextBoxLabel.Size = new System.Drawing.Size(190, 13);
            this.keywordTextBoxLabel.TabIndex = 9;
            this.keywordTextBoxLabel.Text = "Keyword";
            //
            // keywordExpressionTextBox
            //
            this.keywordExpressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.keywordExpressionTextBox.CommandDescription = "EXPRTEXTBOX_COMMAND";
            this.keywordExpressionTextBox.DisplayString = "";
            this.keywordExpressionTextBox.Location = new System.Drawing.Point(13, 26);
            this.keywordExpressionTextBox.Name = "keywordExpressionTextBox";
            this.keywordExpressionTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("keywordExpressionTextBox.OcxState")));
            this.keywordExpressionTextBox.Size = new System.Drawing.Size(250, 19);
            this.keywordExpressionTextBox.TabIndex = 12;
            //
            // AddKeywordStepTypeSettingsPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.keywordExpressionTextBox);
            this.Controls.Add(this.keywordTextBoxLabel);
            this.Name = "AddKeywordStepTypeSettingsPanel";
            ((System.ComponentModel.ISupportInitialize)(this.keywordExpressionTextBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
