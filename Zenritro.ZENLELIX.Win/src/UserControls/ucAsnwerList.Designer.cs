namespace Zenritro.ZENLELIX.Win.UserControls {
    partial class ucAsnwerList {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.pnlArea = new System.Windows.Forms.Panel();
            this.lblAnswer = new System.Windows.Forms.Label();
            this.pnlTextBox = new System.Windows.Forms.Panel();
            this.flpRadioButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.flpCheckBoxes = new System.Windows.Forms.FlowLayoutPanel();
            this.wbQuestionText = new System.Windows.Forms.WebBrowser();
            this.pWbQuestionAndAnswers = new System.Windows.Forms.Panel();
            this.pnlArea.SuspendLayout();
            this.pWbQuestionAndAnswers.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlArea
            // 
            this.pnlArea.AutoSize = true;
            this.pnlArea.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlArea.Controls.Add(this.lblAnswer);
            this.pnlArea.Controls.Add(this.pnlTextBox);
            this.pnlArea.Location = new System.Drawing.Point(4, 4);
            this.pnlArea.Margin = new System.Windows.Forms.Padding(4);
            this.pnlArea.Name = "pnlArea";
            this.pnlArea.Size = new System.Drawing.Size(844, 161);
            this.pnlArea.TabIndex = 1;
            // 
            // lblAnswer
            // 
            this.lblAnswer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblAnswer.AutoSize = true;
            this.lblAnswer.Location = new System.Drawing.Point(26, 32);
            this.lblAnswer.Name = "lblAnswer";
            this.lblAnswer.Size = new System.Drawing.Size(213, 18);
            this.lblAnswer.TabIndex = 1;
            this.lblAnswer.Text = "Answer:";
            // 
            // pnlTextBox
            // 
            this.pnlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlTextBox.Location = new System.Drawing.Point(26, 67);
            this.pnlTextBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 40);
            this.pnlTextBox.Name = "pnlTextBox";
            this.pnlTextBox.Size = new System.Drawing.Size(793, 54);
            this.pnlTextBox.TabIndex = 2;
            // 
            // flpRadioButtons
            // 
            this.flpRadioButtons.AutoSize = true;
            this.flpRadioButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpRadioButtons.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpRadioButtons.Location = new System.Drawing.Point(0, 0);
            this.flpRadioButtons.Name = "flpRadioButtons";
            this.flpRadioButtons.Size = new System.Drawing.Size(0, 0);
            this.flpRadioButtons.TabIndex = 0;
            this.flpRadioButtons.WrapContents = false;
            // 
            // flpCheckBoxes
            // 
            this.flpCheckBoxes.AutoSize = true;
            this.flpCheckBoxes.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpCheckBoxes.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpCheckBoxes.Location = new System.Drawing.Point(0, 0);
            this.flpCheckBoxes.Name = "flpCheckBoxes";
            this.flpCheckBoxes.Size = new System.Drawing.Size(0, 0);
            this.flpCheckBoxes.TabIndex = 1;
            this.flpCheckBoxes.WrapContents = false;
            // 
            // wbQuestionText
            // 
            this.wbQuestionText.Location = new System.Drawing.Point(0, 3);
            this.wbQuestionText.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbQuestionText.Name = "wbQuestionText";
            this.wbQuestionText.ScrollBarsEnabled = false;
            this.wbQuestionText.Size = new System.Drawing.Size(856, 20);
            this.wbQuestionText.TabIndex = 2;
            // 
            // pWbQuestionAndAnswers
            // 
            this.pWbQuestionAndAnswers.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pWbQuestionAndAnswers.Controls.Add(this.pnlArea);
            this.pWbQuestionAndAnswers.Controls.Add(this.flpCheckBoxes);
            this.pWbQuestionAndAnswers.Controls.Add(this.flpRadioButtons);
            this.pWbQuestionAndAnswers.Location = new System.Drawing.Point(3, 0);
            this.pWbQuestionAndAnswers.Name = "pWbQuestionAndAnswers";
            this.pWbQuestionAndAnswers.Size = new System.Drawing.Size(853, 290);
            this.pWbQuestionAndAnswers.TabIndex = 2;
            // 
            // ucAsnwerList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.wbQuestionText);
            this.Controls.Add(this.pWbQuestionAndAnswers);
            this.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ucAsnwerList";
            this.Size = new System.Drawing.Size(859, 293);
            this.pnlArea.ResumeLayout(false);
            this.pnlArea.PerformLayout();
            this.pWbQuestionAndAnswers.ResumeLayout(false);
            this.pWbQuestionAndAnswers.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlArea;
        private System.Windows.Forms.Label lblAnswer;
        private System.Windows.Forms.FlowLayoutPanel flpRadioButtons;
        private System.Windows.Forms.FlowLayoutPanel flpCheckBoxes;
        private System.Windows.Forms.Panel pnlTextBox;
        protected System.Windows.Forms.WebBrowser wbQuestionText;
        private System.Windows.Forms.Panel pWbQuestionAndAnswers;
    }
}
