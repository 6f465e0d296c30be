/*
 * A borderless form drives one whole test session from its Load handler. It shows a welcome
 * dialog, then an info dialog and a test dialog for each test in the current set. After that it
 * shows a report for each grid-type test. If the welcome, info or test dialog is not closed with
 * OK, the form closes and the session ends. The set is then saved to XML and uploaded to a web
 * service while a centred label shows status, and the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.Model;
using Zenritro.ZENLELIX.Business.Service;
using System.Diagnostics;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win
{
    public class AppForm : Form
    {
        private IContainer components;
        private LabelControl lblMessage;


        public AppForm()
        {
            InitializeComponent();
            WindowState = FormWindowState.Maximized;
            // Clears the designer's placeholder text so the label stays blank until SetMessage
            // writes to it.
            lblMessage.Text = string.Empty;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            using (FormWelcome fval = new FormWelcome())
            {
                DialogResult res = fval.ShowDialog();
                if (res != System.Windows.Forms.DialogResult.OK)
                {
                    Close();
                    return;
                }
            }

            // The set is read once here and reused later for the upload keys. The save call below
            // reads it from AppContext again.
            TestSet set = AppContext.Current.CurrentTestSet;
            IList<Test> tests = new List<Test>();
            Stopwatch oStopWatch = new Stopwatch();
            oStopWatch.Reset();
            foreach (Test test in set.Tests)
            {
                using (FormTestInfo fval = new FormTestInfo(test))
                {
                    if (fval.ShowDialog() != DialogResult.OK)
                    {
                        Close();
                        return;
                    }
                }

                using (FormTest fval = new FormTest(test))
                {
                    if (fval.ShowDialog() != DialogResult.OK)
                    {

                        Close();
                        return;
                    }

                    // Grid tests are only collected here and reported after every test is done. A
                    // grid test still counts only if its test dialog returned OK; otherwise the
                    // form has already closed.
                    if (test.TestTemplate.Type == TestType.Grid)
                    {
                        tests.Add(test);
                    }
                }
            }
           

            // Report dialog results are ignored, so closing a report never ends the session.
            if (tests.Count > 0)
            {
                foreach (Test test in tests)
                {
                    using (FormReport fval = new FormReport(test))
                    {
                        fval.ShowDialog();
                    }
                }
            }

            Exception saveException;
            // Save reports failure through the out parameter rather than by throwing. With an
            // exception and empty XML, only a warning is shown. With an exception but non-empty
            // XML, the partial XML is still uploaded.
            string xml = AppContext.Current.CurrentTestSet.Save(out saveException);
                if (saveException != null)
                {
                    if (string.IsNullOrEmpty(xml))
                    {
                        AppMessageBox.Show(this,
                                       string.Format(
                                           Resources.MSG_CommunicationError_Save,                                           
                                           Environment.NewLine), Resources.MSG_CommunicatinErrorTitle, MessageBoxButtons.OK,
                                       MessageBoxIcon.Warning);
                }
                    else
                    {
                        TestCompleted(set, xml);
                    }
                }
                else
                {
                    TestCompleted(set, xml);
                }

                // Reached on every save outcome, so the form closes after the upload attempt or
                // the warning.
                Close();
              }

       

        /// <summary>
        /// Confirms completion, then uploads the XML under the set's test and student keys. The
        /// service reference is built from both URLs of the main test. Any exception during the
        /// upload is logged and shown as a warning instead of propagating.
        /// </summary>
        private void TestCompleted(TestSet testSet, string xml)
        {
            AppMessageBox.Show(this, Resources.MSG_TestingDone_Send, Resources.MSG_TestingDone_Send_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);

            try
            {
                SetMessage(Resources.MSG_TestingDone_Sending);
                Cursor = Cursors.WaitCursor;

                Test mainTest = AppContext.Current.GetMainTest();
                ITestService service = AppContext.CreateWebServiceReference(new string[] { mainTest.ServiceUrl1, mainTest.ServiceUrl2});
                service.UploadTestSet(testSet.TestKey, testSet.StudentKey, xml);

                AppMessageBox.Show(this,
                                   string.Format(
                                       Resources.MSG_TestingDone_Sent,
                                       Environment.NewLine), Resources.MSG_TestingDone_Send_Title, MessageBoxButtons.OK,
                                   MessageBoxIcon.Information);
            }
            catch (Exception e)
            {
                LogManager.Error("Error attempting to send data to application service.", e);

                AppMessageBox.Show(this,
                                   string.Format(
                                       Resources.MSG_CommunicationError_Send,
                                       Environment.NewLine), Resources.MSG_CommunicatinErrorTitle, MessageBoxButtons.OK,
                                   MessageBoxIcon.Warning);
            }
            finally
            {
                // Runs on both success and failure, so the status text and cursor never stay in
                // their busy state.
                SetMessage(string.Empty);
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Update forces an immediate repaint, so the text appears before the upload blocks the UI
        /// thread.
        /// </summary>
        private void SetMessage(string message)
        {
            lblMessage.Text = message;
            Update();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the Load handler that runs the session; the form starts with a wait cursor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AppForm));
            this.lblMessage = new LabelControl();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);            
            this.lblMessage.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.lblMessage.Appearance.TextOptions.HAlignment = HorzAlignment.Center;            
            this.lblMessage.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lblMessage.Location = new System.Drawing.Point(12, 159);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(402, 19);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Test";
            // 
            // AppForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(426, 383);

            this.Controls.Add(this.lblMessage);
            this.Cursor = Cursors.WaitCursor;
            this.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(4);
            this.Name = "AppForm";
            this.Text = "ZENLELIX";
            this.Load += Form1_Load;
            this.ResumeLayout(false);
        }
    }
}
