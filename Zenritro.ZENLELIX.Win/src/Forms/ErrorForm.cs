/*
 * Shows an error dialog with a resource message and a details box holding the exception text, a
 * newline and the stack trace. The control box is off, so its buttons are the only way to dismiss
 * it: Close ends this form and Exit ends the whole application.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.Forms
{
    public class ErrorForm : Form
    {
        private IContainer components;
        private Label labelText;
        private Button buttonClose;
        private Button buttonExit;
        private Button buttonDetails;
        private Panel panelDetails;
        private TextBox textBoxDetails;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorForm));
            labelText = new System.Windows.Forms.Label();
            buttonClose = new System.Windows.Forms.Button();
            buttonExit = new System.Windows.Forms.Button();
            buttonDetails = new System.Windows.Forms.Button();
            panelDetails = new System.Windows.Forms.Panel();
            textBoxDetails = new System.Windows.Forms.TextBox();
            panelDetails.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelText
            // 
            resources.ApplyResources(labelText, "labelText");
            labelText.Name = "labelText";
            // 
            // buttonClose
            // 
            resources.ApplyResources(buttonClose, "buttonClose");
            buttonClose.Name = "buttonClose";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += new System.EventHandler(OnClickButtonClose);
            // 
            // buttonExit
            // 
            resources.ApplyResources(buttonExit, "buttonExit");
            buttonExit.Name = "buttonExit";
            buttonExit.UseVisualStyleBackColor = true;
            buttonExit.Click += new System.EventHandler(OnClickButtonExit);
            // 
            // buttonDetails
            // 
            resources.ApplyResources(buttonDetails, "buttonDetails");
            buttonDetails.Name = "buttonDetails";
            buttonDetails.UseVisualStyleBackColor = true;
            // 
            // panelDetails
            // 
            resources.ApplyResources(panelDetails, "panelDetails");
            panelDetails.Controls.Add(textBoxDetails);
            panelDetails.Name = "panelDetails";
            // 
            // textBoxDetails
            // 
            resources.ApplyResources(textBoxDetails, "textBoxDetails");
            textBoxDetails.Name = "textBoxDetails";
            // 
            // ErrorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(panelDetails);
            this.Controls.Add(buttonDetails);
            this.Controls.Add(buttonExit);
            this.Controls.Add(buttonClose);
            this.Controls.Add(labelText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ErrorForm";
            this.ShowIcon = false;
            panelDetails.ResumeLayout(false);
            panelDetails.PerformLayout();
            this.ResumeLayout(false);
        }

        public ErrorForm(string exceptionText, string exceptionStackTrace)
        {
            InitializeComponent();

            labelText.Text = Properties.Resources.ErrorFormText;
            textBoxDetails.Text = exceptionText + Environment.NewLine + exceptionStackTrace;

            // Must follow InitializeComponent, which creates buttonDetails.
            buttonDetails.Click += OnClickButtonDetails;
        }

        private void OnClickButtonDetails(object sender, EventArgs e)
        {
            // This only reveals the box; nothing here hides it again.
            textBoxDetails.Visible = true;
        }

        private void OnClickButtonExit(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void OnClickButtonClose(object sender, EventArgs e)
        {
            Close();
        }
    }
}
