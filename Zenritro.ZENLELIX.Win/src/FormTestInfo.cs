/*
 * Shows a test's details before the test starts, and its only button returns DialogResult.OK. The
 * constructor reads the name, type, duration and gadget names from the Test into the controls that
 * InitializeComponent builds. Type and duration are formatted through the text provider, and the
 * gadget list through FormatGadgets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code.TextProvider;
using Zenritro.ZENLELIX.Win.Properties;
using Zenritro.ZENLELIX.Win.UserControls;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// The information of a test before it starts: its name, type, time limit and gadgets. OK starts the test.
    /// </summary>
    public class FormTestInfo : BaseForm
    {
        private ucTitleGradientNew ucTitle;
        private Label lblTestType;
        private Label lblDuration;
        private Label lblGadgets;
        private Button btnOK;

        public FormTestInfo(Test test, bool hasDesktopGadget)
        {
            ITextProvider textProvider = TextProviderFactory.Factory().GetTextProvider();

            // With a desktop gadget, maximizing is limited to the working area of the form's
            // screen; reading Handle here creates the window handle before InitializeComponent
            // runs.
            if (hasDesktopGadget)
            {
                MaximizedBounds = Screen.FromHandle(this.Handle).WorkingArea;
                ShowInTaskbar = true;
            }

            InitializeComponent();

            ucTitle.Title = test.NameText;
            ucTitle.Description = Resources.MSG_FormTestInfo;
            lblTestType.Text = textProvider.GetTestTypeName2Case(test.TestType);
            // A zero or negative duration counts as no time limit.
            lblDuration.Text = test.Duration > TimeSpan.Zero ? textProvider.FormatTestDuration(test.Duration) : Resources.MSG_TestHasNoLimit;
            lblGadgets.Text = FormatGadgets(test.Gadgets);
            btnOK.Text = Resources.MSG_OK;
        }

        /// <summary>
        /// "The test contains the tool a" or "the tools a, b and c"; nothing without gadgets.
        /// </summary>
        private static string FormatGadgets(IList<Gadget> gadgets)
        {
            if (gadgets == null || gadgets.Count == 0)
            {
                return string.Empty;
            }
            if (gadgets.Count == 1)
            {
                return string.Format(Resources.MSG_TestContains1, gadgets[0].NameText);
            }
            // For gadgets a, b and c the loop builds a, then the comma text and b, then the AND
            // text before the last name, giving "a, b and c".
            string names = gadgets[0].NameText;
            for (int i = 1; i < gadgets.Count; i++)
            {
                names += (i == gadgets.Count - 1 ? Resources.MSG_TestContains_AND : Resources.MSG_TestContains_Comma) + gadgets[i].NameText;
            }
            return string.Format(Resources.MSG_TestContains2, names);
        }

        private void InitializeComponent()
        {
            this.ucTitle = new ucTitleGradientNew();
            this.lblTestType = new Label();
            this.lblDuration = new Label();
            this.lblGadgets = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // ucTitle
            // 
            this.ucTitle.Dock = DockStyle.Top;
            this.ucTitle.Name = "ucTitle";
            this.ucTitle.Size = new Size(640, 160);
            // 
            // lblTestType
            // 
            this.lblTestType.AutoSize = true;
            this.lblTestType.Font = new Font("Tahoma", 14.25F, FontStyle.Bold);
            this.lblTestType.Location = new Point(25, 175);
            this.lblTestType.Name = "lblTestType";
            // 
            // lblDuration
            // 
            this.lblDuration.AutoSize = true;
            this.lblDuration.Font = new Font("Tahoma", 12F);
            this.lblDuration.Location = new Point(25, 210);
            this.lblDuration.Name = "lblDuration";
            // 
            // lblGadgets
            // 
            this.lblGadgets.AutoSize = true;
            this.lblGadgets.Font = new Font("Tahoma", 12F);
            this.lblGadgets.Location = new Point(25, 240);
            this.lblGadgets.MaximumSize = new Size(590, 0);
            this.lblGadgets.Name = "lblGadgets";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Font = new Font("Tahoma", 12F);
            this.btnOK.Location = new Point(495, 305);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(120, 36);
            // 
            // FormTestInfo
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(640, 360);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblGadgets);
            this.Controls.Add(this.lblDuration);
            this.Controls.Add(this.lblTestType);
            this.Controls.Add(this.ucTitle);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormTestInfo";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ZENLELIX";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
