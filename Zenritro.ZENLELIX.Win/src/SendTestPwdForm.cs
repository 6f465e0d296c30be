/*
 * Dialog that shows a test key and collects a student key: the caller sets TestKey, shows the
 * form, and reads StudentKey once the OK or Cancel button closes it through its DialogResult.
 */
using System;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win
{
    public class SendTestPwdForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox studentKeyTextBox;
        private System.Windows.Forms.Label studentKeyLabel;
        private System.Windows.Forms.Label testKeyLabel;
        private System.Windows.Forms.TextBox testKeyTextBox;

        /// <summary>
        /// Frees the component container only on explicit disposal, not from the finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(SendTestPwdForm));

            descriptionLabel = new System.Windows.Forms.Label();
            buttonPanel = new System.Windows.Forms.Panel();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            studentKeyTextBox = new System.Windows.Forms.TextBox();
            studentKeyLabel = new System.Windows.Forms.Label();
            testKeyLabel = new System.Windows.Forms.Label();
            testKeyTextBox = new System.Windows.Forms.TextBox();
            buttonPanel.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(descriptionLabel, aob.a("", 59719));
            descriptionLabel.Name = aob.a("", 59719);

            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Controls.Add(okButton);
            resources.ApplyResources(buttonPanel, aob.a("", 63658));
            buttonPanel.Name = aob.a("", 63658);

            resources.ApplyResources(cancelButton, aob.a("", 61077));
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = aob.a("", 61077);

            resources.ApplyResources(okButton, aob.a("", 58523));
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = aob.a("", 58523);

            resources.ApplyResources(studentKeyTextBox, aob.a("", 58857));
            studentKeyTextBox.Name = aob.a("", 58857);

            resources.ApplyResources(studentKeyLabel, aob.a("", 59655));
            studentKeyLabel.Name = aob.a("", 59655);

            resources.ApplyResources(testKeyLabel, aob.a("", 57931));
            testKeyLabel.Name = aob.a("", 57931);

            resources.ApplyResources(testKeyTextBox, aob.a("", 60259));
            testKeyTextBox.Name = aob.a("", 60259);

            resources.ApplyResources(this, aob.a("", 59694));
            this.AutoScaleMode = AutoScaleMode.Font;

            this.Controls.Add(testKeyLabel);
            this.Controls.Add(testKeyTextBox);
            this.Controls.Add(buttonPanel);
            this.Controls.Add(descriptionLabel);
            this.Controls.Add(studentKeyTextBox);
            this.Controls.Add(studentKeyLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = aob.a("", 58596);
            this.ShowInTaskbar = false;

            buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SendTestPwdForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting a different key clears the typed student key and focuses its box; setting the
        /// same key keeps what was typed.
        /// </summary>
        public string TestKey
        {
            set
            {
                if (!Equals(testKeyTextBox.Text, value))
                {
                    studentKeyTextBox.Text = String.Empty;
                    testKeyTextBox.Text = value;
                    studentKeyTextBox.Focus();
                }
            }
        }

        public string StudentKey
        {
            // Returned the same way whether OK or Cancel closed the dialog.
            get { return studentKeyTextBox.Text; }
        }
    }
}
