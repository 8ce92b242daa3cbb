using NationalInstruments.SystemLink.Clients.TestMonitor;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace NationalInstruments.Skyline.TestMonitorClient.Steps
{
    partial class EmailStepTypeSettingsPanel
    {
        #region Component Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailStepTypeSettingsPanel));
            this.recipientTextBoxLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.recipientExpressionTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.sendImmediatelyCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.sendOnPassedCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.sendOnTerminatedCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.sendOnFailedCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.sendOnErroredCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.templateIdExpressionTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.templateIdTextBoxLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.addressGroupIdTextBoxLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.addressGroupIdExpressionTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.notificationStrategyIdTextBoxLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.notificationStrategyIdExpressionTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            ((System.ComponentModel.ISupportInitialize)(this.recipientExpressionTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.templateIdExpressionTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.addressGroupIdExpressionTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.notificationStrategyIdExpressionTextBox)).BeginInit();
            this.SuspendLayout();
            //
            // recipientTextBoxLabel
            //
            this.recipientTextBoxLabel.Location = new System.Drawing.Point(12, 15);
            this.recipientTextBoxLabel.Name = "recipientTextBoxLabel";
            this.recipientTextBoxLabel.Size = new System.Drawing.Size(52, 13);
            this.recipientTextBoxLabel.TabIndex = 6;
            this.recipientTextBoxLabel.Text = "Recipient";
            //
            // recipientExpressionTextBox
            //
            this.recipientExpressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.recipientExpressionTextBox.CommandDescription = "EXPRTEXTBOX_COMMAND";
            this.recipientExpressionTextBox.DisplayString = "";
            this.recipientExpressionTextBox.Location = new System.Drawing.Point(15, 31);
            this.recipientExpressionTextBox.Name = "recipientExpressionTextBox";
            this.recipientExpressionTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("recipientExpressionTextBox.OcxState")));
            this.recipientExpressionTextBox.Size = new System.Drawing.Size(250, 19);
            this.recipientExpressionTextBox.TabIndex = 9;
            //
            // sendImmediatelyCheckBox
            //
            this.sendImmediatelyCheckBox.CommandDescription = "CHECK_COMMAND";
            this.sendImmediatelyCheckBox.Location = new System.Drawing.Point(15, 70);
            this.sendImmediatelyCheckBox.Name = "sendImmediatelyCheckBox";
            this.sendImmediatelyCheckBox.Size = new System.Drawing.Size(109, 17);
            this.sendImmediatelyCheckBox.TabIndex = 10;
            this.sendImmediatelyCheckBox.Text = "Send Immediately";
            this.sendImmediatelyCheckBox.UseVisualStyleBackColor = true;
            //
            // sendOnPassedCheckBox
            //
            this.sendOnPassedCheckBox.CommandDescription = "CHECK_COMMAND";
            this.sendOnPassedCheckBox.Location = new System.Drawing.Point(15, 93);
            this.sendOnPassedCheckBox.Name = "sendOnPassedCheckBox";
            this.sendOnPassedCheckBox.Size = new System.Drawing.Size(104, 17);
            this.sendOnPassedCheckBox.TabIndex = 11;
            this.sendOnPassedCheckBox.Text = "Send on Passed";
            this.sendOnPassedCheckBox.UseVisualStyleBackColor = true;
            //
            // sendOnTerminatedCheckBox
            //
            this.sendOnTerminatedCheckBox.CommandDescription = "CHECK_COMMAND";
            this.sendOnTerminatedCheckBox.Location = new System.Drawing.Point(15, 116);
            this.sendOnTerminatedCheckBox.Name = "sendOnTerminatedCheckBox";
            this.sendOnTerminatedCheckBox.Size = new System.Drawing.Size(122, 17);
            this.sendOnTerminatedCheckBox.TabIndex = 12;
            this.sendOnTerminatedCheckBox.Text = "Send on Terminated";
            this.sendOnTerminatedCheckBox.UseVisualStyleBackColor = true;
            //
            // sendOnFailedCheckBox
            //
            this.sendOnFailedCheckBox.CommandDescription = "CHECK_COMMAND";
            this.sendOnFailedCheckBox.Location = new System.Drawing.Point(172, 70);
            this.sendOnFailedCheckBox.Name = "sendOnFailedCheckBox";
            this.sendOnFailedCheckBox.Size = new System.Drawing.Size(97, 17);
            this.sendOnFailedCheckBox.TabIndex = 13;
            this.sendOnFailedCheckBox.Text = "Send on Failed";
            this.sendOnFailedCheckBox.UseVisualStyleBackColor = true;
            //
            // sendOnErroredCheckBox
            //
            this.sendOnErroredCheckBox.CommandDescription = "CHECK_COMMAND";
            this.sendOnErroredCheckBox.Location = new System.Drawing.Point(172, 93);
            this.sendOnErroredCheckBox.Name = "sendOnErroredCheckBox";
            this.sendOnErroredCheckBox.Size = new System.Drawing.Size(103, 17);
            this.sendOnErroredCheckBox.TabIndex = 14;
            this.sendOnErroredCheckBox.Text = "Send on Errored";
            this.sendOnErroredCheckBox.UseVisualStyleBackColor = true;
            //
            // templateIdExpressionTextBox
            //
            this.templateIdExpressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.templateIdExpressionTextBox.CommandDescription = "EXPRTEXTBOX_COMMAND";
            this.templateIdExpressionTextBox.DisplayString = "";
            this.templateIdExpressionTextBox.Location = new System.Drawing.Point(15, 162);
            this.templateIdExpressionTextBox.Name = "templateIdExpressionTextBox";
            this.templateIdExpressionTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("templateIdExpressionTextBox.OcxState")));
            this.templateIdExpressionTextBox.Size = new System.Drawing.Size(250, 19);
            this.templateIdExpressionTextBox.TabIndex = 15;
            //
            // templateIdTextBoxLabel
            //
            this.templateIdTextBoxLabel.Location = new System.Drawing.Point(12, 146);
            this.templateIdTextBoxLabel.Name = "templateIdTextBoxLabel";
            this.templateIdTextBoxLabel.Size = new System.Drawing.Size(111, 13);
            this.templateIdTextBoxLabel.TabIndex = 16;
            this.templateIdTextBoxLabel.Text = "Template ID (optional)";
            //
            // addressGroupIdTextBoxLabel
            //
            this.addressGroupIdTextBoxLabel.Location = new System.Drawing.Point(12, 184);
            this.addressGroupIdTextBoxLabel.Name = "addressGroupIdTextBoxLabel";
            this.addressGroupIdTextBoxLabel.Size = new System.Drawing.Size(137, 13);
            this.addressGroupIdTextBoxLabel.TabIndex = 17;
            this.addressGroupIdTextBoxLabel.Text = "Address Group ID (optional)";
            //
            // addressGroupIdExpressionTextBox
            //
            this.addressGroupIdExpressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.addressGroupIdExpressionTextBox.CommandDescription = "EXPRTEXTBOX_COMMAND";
            this.addressGroupIdExpressionTextBox.DisplayString = "";
            this.addressGroupIdExpressionTextBox.Location = new System.Drawing.Point(15, 200);
            this.addressGroupIdExpressionTextBox.Name = "addressGroupIdExpressionTextBox";
            this.addressGroupIdExpressionTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("addressGroupIdExpressionTextBox.OcxState")));
            this.addressGroupIdExpressionTextBox.Size = new System.Drawing.Size(250, 19);
            this.addressGroupIdExpressionTextBox.TabIndex = 18;
            //
            // notificationStrategyIdTextBoxLabel
            //
            this.notificationStrategyIdTextBoxLabel.Location = new System.Drawing.Point(12, 222);
            this.notificationStrategyIdTextBoxLabel.Name = "notificationStrategyIdTextBoxLabel";
            this.notificationStrategyIdTextBoxLabel.Size = new System.Drawing.Size(137, 13);
            this.notificationStrategyIdTextBoxLabel.TabIndex = 19;
            this.notificationStrategyIdTextBoxLabel.Text = "Notification Strategy ID (optional)";
            //
            // notificationStrategyIdExpressionTextBox
            //
            this.notificationStrategyIdExpressionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.notificationStrategyIdExpressionTextBox.CommandDescription = "EXPRTEXTBOX_COMMAND";
            this.notificationStrategyIdExpressionTextBox.DisplayString = "";
            this.notificationStrategyIdExpressionTextBox.Location = new System.Drawing.Point(15, 238);
            this.notificationStrategyIdExpressionTextBox.Name = "notificationStrategyIdExpressionTextBox";
            this.notificationStrategyIdExpressionTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("notificationStrategyIdExpressionTextBox.OcxState")));
            this.notificationStrategyIdExpressionTextBox.Size = new System.Drawing.Size(250, 19);
            this.notificationStrategyIdExpressionTextBox.TabIndex = 20;
            //
            // EmailStepTypeSettingsPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.addressGroupIdExpressionTextBox);
            this.Controls.Add(this.addressGroupIdTextBoxLabel);
            this.Controls.Add(this.templateIdTextBoxLabel);
            this.Controls.Add(this.templateIdExpressionTextBox);
            this.Controls.Add(this.sendOnErroredCheckBox);
            this.Controls.Add(this.sendOnFailedCheckBox);
            this.Controls.Add(this.sendOnTerminatedCheckBox);
            this.Controls.Add(this.sendOnPassedCheckBox);
            this.Controls.Add(this.sendImmediatelyCheckBox);
            this.Controls.Add(this.recipientExpressionTextBox);
            this.Controls.Add(this.recipientTextBoxLabel);
            this.Controls.Add(this.notificationStrategyIdTextBoxLabel);
            this.Controls.Add(this.notificationStrategyIdExpressionTextBox);
            this.Name = "EmailStepTypeSettingsPanel";
            ((System.ComponentModel.ISupportInitialize)(this.recipientExpressionTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.templateIdExpressionTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.addressGroupIdExpressionTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.notificationStrategyIdExpressionTextBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private TSLabel recipientTextBoxLabel;
        private TSExprTextBox recipientExpressionTextBox;
        private TSCheckBox sendImmediatelyCheckBox;
        private TSCheckBox sendOnPassedCheckBox;
        private TSCheckBox sendOnTerminatedCheckBox;
        private TSCheckBox sendOnFailedCheckBox;
        private TSCheckBox sendOnErroredCheckBox;
        private TSExprTextBox templateIdExpressionTextBox;
        private TSLabel templateIdTextBoxLabel;
        private TSLabel addressGroupIdTextBoxLabel;
        private TSExprTextBox addressGroupIdExpressionTextBox;
        private TSLabel notificationStrategyIdTextBoxLabel;
        private TSExprTextBox notificationStrategyIdExpressionTextBox;
    }
}
