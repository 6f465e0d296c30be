/*
 * Runs the student login screen: the student enters a test key and a student key, ticks the
 * agreement box, and a test set is opened into AppContext.Current before the form closes with OK.
 * Each edit of the test key looks the key up in the local repository, asks the user to pick a
 * campaign when several match, and fills the header labels. The login button checks that both keys
 * have six characters, then loads the set from the repository or first fetches and downloads a
 * batch through the web service and retries. LoadTestSetFromRepository is the shared end point for
 * login, trial and post-download loads. The testSetId field carries the lookup result between
 * these steps, so a lookup must run before RefreshInfo or a load; the constructor also starts a
 * background result upload shown in the status strip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Utility;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.TestLoader;
using Zenritro.ZENLELIX.Win.Code.TextProvider;
using Zenritro.ZENLELIX.Win.Forms;
using Zenritro.ZENLELIX.Win.Properties;
using Zenritro.ZENLELIX.Win.Service;
using Zenritro.ZENLELIX.Win.UserControls;
using Timer = System.Windows.Forms.Timer;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Welcome form, submits user's credentials
    /// </summary>
    public class FormWelcome : BaseForm
    {
        /// <summary>
        /// Interval of the timer started when the result upload completes; the status text stays
        /// visible this long before InfoMessageDelayTimerTick clears it.
        /// </summary>
        const int c_InfoMessageDelay = 2000; // in ms

        #region Private fields

        private System.ComponentModel.IContainer components;
        private Label lblLoginInfo;
        private CheckRadioBox chkAgreeToPassTheTest;
        private Label label2;
        private Label lblNameInfo;
        private Label lblVersion;
        private TextBox tbTestKey;
        private TextBox tbStudentKey;
        private Panel panel1;
        private Label lblClassInfo;
        private Label lblGradeInfo;
        private Label lblSchoolInfo;
        private Label lblClassLogin;
        private Label lblSchoolLogin;
        private Label lblNameLogin;
        private Label lblStudentLogin;
        private Button button1;
        private Button btnCancel;
        private Label label1;
        private ucTitleGradientNew ucTitleGradient1;
        private Label lblTest;
        private Label lblTestInfo;
        private TableLayoutPanel tableLayoutPanel;
        private Button btnTutorial;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private BackgroundWorker bwUploader;
        private Button btnTrial;
        /// <summary>
        /// When true, LoadTestSetFromRepository skips the campaign date range check entirely; set
        /// once from the constructor argument.
        /// </summary>
        private bool ignoreTW;
        /// <summary>
        /// Result of the last GetTestSetIdentifiersFromKey call; null means no test set matched the
        /// key. RefreshInfo, LoadTestSetFromRepository and the login and trial handlers all read
        /// it, so it must be refreshed by a lookup before any of them runs.
        /// </summary>
        private TestSetIdentifier testSetId = null;
        /// <summary>
        /// Only used by the cancel button to shut the application down.
        /// </summary>
        private readonly ICommandContext Context;
        /// <summary>
        /// Every repository lookup, header read and test set load on this form goes through this
        /// one manager instance.
        /// </summary>
        private readonly ITestSetManager _testSetManager = Zenritro.ZENLELIX.Business.Service.TestSetManager.TestSetManagerFactory.Factory().CreateTestSetManager();
        private readonly ITextProvider _textProvider = TextProviderFactory.Factory().GetTextProvider();
        /// <summary>
        /// A new timer is created on each upload completion; its Tick handler stops it, so it fires
        /// once.
        /// </summary>
        private Timer _infoMessageDelayTimer;
        /// <summary>
        /// Modal dialog shown while batch info is fetched; BatchInfoFetcherWorkerComplete closes
        /// it, which ends the ShowDialog call in GetTestSetDetailsFromNetworkPath.
        /// </summary>
        private BatchCheckDialog _waitingDialog;
        private BatchInfoFetcher _batchInfoFetcher;
        /// <summary>
        /// Created per download in BatchInfoFetcherWorkerComplete; its completion handler reloads
        /// the repository lookup.
        /// </summary>
        private BatchDownloader _batchDownloader;
        /// <summary>
        /// Modal progress window for the batch download; updated by BatchDownloaderProgressChanged
        /// and closed by BatchDownloaderWorkerComplete.
        /// </summary>
        private ProgressForm _progressForm;
        #endregion

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormWelcome));
            bwUploader = new BackgroundWorker();
            button1 = new Button();
            btnCancel = new Button();
            btnTrial = new Button();
            statusStrip = new StatusStrip();
            statusLabel = new ToolStripStatusLabel();
            btnTutorial = new Button();
            lblLoginInfo = new Label();
            lblVersion = new Label();
            lblTest = new Label();
            tbTestKey = new TextBox();
            tbStudentKey = new TextBox();
            panel1 = new Panel();
            tableLayoutPanel = new TableLayoutPanel();
            lblClassInfo = new Label();
            lblTestInfo = new Label();
            lblSchoolInfo = new Label();
            lblGradeInfo = new Label();
            lblSchoolLogin = new Label();
            lblNameLogin = new Label();
            lblClassLogin = new Label();
            lblNameInfo = new Label();
            lblStudentLogin = new Label();
            label2 = new Label();
            label1 = new Label();
            ucTitleGradient1 = new ucTitleGradientNew();
            chkAgreeToPassTheTest = new CheckRadioBox();
            statusStrip.SuspendLayout();
            panel1.SuspendLayout();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // button1
            // 
            button1.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            button1.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(button1, "button1");
            button1.Name = "button1";
            button1.UseVisualStyleBackColor = false;
            button1.Click += button1_Click;
            // 
            // btnCancel
            // 
            btnCancel.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = false;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnTrial
            // 
            btnTrial.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            resources.ApplyResources(btnTrial, "btnTrial");
            btnTrial.Name = "btnTrial";
            btnTrial.UseVisualStyleBackColor = false;
            btnTrial.Click += btnTrial_Click;
            // 
            // statusStrip
            // 
            statusStrip.Items.AddRange(new ToolStripItem[] { statusLabel });
            resources.ApplyResources(statusStrip, "statusStrip");
            statusStrip.Name = "statusStrip";
            // 
            // statusLabel
            // 
            statusLabel.Name = "statusLabel";
            resources.ApplyResources(statusLabel, "statusLabel");
            // 
            // btnTutorial
            // 
            btnTutorial.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            resources.ApplyResources(btnTutorial, "btnTutorial");
            btnTutorial.Name = "btnTutorial";
            btnTutorial.UseVisualStyleBackColor = false;
            btnTutorial.Click += btnTutorial_Click;
            // 
            // lblLoginInfo
            // 
            resources.ApplyResources(lblLoginInfo, "lblLoginInfo");
            lblLoginInfo.Name = "lblLoginInfo";
            // 
            // lblVersion
            // 
            resources.ApplyResources(lblVersion, "lblVersion");
            lblVersion.ForeColor = System.Drawing.Color.DarkGray;
            lblVersion.Name = "lblVersion";
            // 
            // lblTest
            // 
            resources.ApplyResources(lblTest, "lblTest");
            lblTest.Name = "lblTest";
            // 
            // tbTestKey
            // 
            resources.ApplyResources(tbTestKey, "tbTestKey");
            tbTestKey.Name = "tbTestKey";
            tbTestKey.TextChanged += tbTestKey_TextChanged;
            // 
            // tbStudentKey
            // 
            resources.ApplyResources(tbStudentKey, "tbStudentKey");
            tbStudentKey.Name = "tbStudentKey";
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(tableLayoutPanel);
            panel1.Name = "panel1";
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
            tableLayoutPanel.Controls.Add(lblClassInfo, 0, 1);
            tableLayoutPanel.Controls.Add(lblTestInfo, 1, 4);
            tableLayoutPanel.Controls.Add(lblSchoolInfo, 0, 2);
            tableLayoutPanel.Controls.Add(lblGradeInfo, 0, 4);
            tableLayoutPanel.Controls.Add(lblSchoolLogin, 1, 2);
            tableLayoutPanel.Controls.Add(lblNameLogin, 1, 3);
            tableLayoutPanel.Controls.Add(lblClassLogin, 1, 1);
            tableLayoutPanel.Controls.Add(lblNameInfo, 0, 3);
            tableLayoutPanel.Controls.Add(lblStudentLogin, 1, 0);
            tableLayoutPanel.Controls.Add(label2, 0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // lblClassInfo
            // 
            resources.ApplyResources(lblClassInfo, "lblClassInfo");
            lblClassInfo.Name = "lblClassInfo";
            // 
            // lblTestInfo
            // 
            resources.ApplyResources(lblTestInfo, "lblTestInfo");
            lblTestInfo.Name = "lblTestInfo";
            // 
            // lblSchoolInfo
            // 
            resources.ApplyResources(lblSchoolInfo, "lblSchoolInfo");
            lblSchoolInfo.Name = "lblSchoolInfo";
            // 
            // lblGradeInfo
            // 
            resources.ApplyResources(lblGradeInfo, "lblGradeInfo");
            lblGradeInfo.Name = "lblGradeInfo";
            // 
            // lblSchoolLogin
            // 
            resources.ApplyResources(lblSchoolLogin, "lblSchoolLogin");
            lblSchoolLogin.Name = "lblSchoolLogin";
            // 
            // lblNameLogin
            // 
            resources.ApplyResources(lblNameLogin, "lblNameLogin");
            lblNameLogin.Name = "lblNameLogin";
            // 
            // lblClassLogin
            // 
            lblClassLogin.AutoEllipsis = true;
            resources.ApplyResources(lblClassLogin, "lblClassLogin");
            lblClassLogin.Name = "lblClassLogin";
            // 
            // lblNameInfo
            // 
            resources.ApplyResources(lblNameInfo, "lblNameInfo");
            lblNameInfo.Name = "lblNameInfo";
            // 
            // lblStudentLogin
            // 
            lblStudentLogin.AutoEllipsis = true;
            resources.ApplyResources(lblStudentLogin, "lblStudentLogin");
            lblStudentLogin.Name = "lblStudentLogin";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // ucTitleGradient1
            // 
            ucTitleGradient1.Description = "";
            resources.ApplyResources(ucTitleGradient1, "ucTitleGradient1");
            ucTitleGradient1.Name = "ucTitleGradient1";
            ucTitleGradient1.Title = "#";
            // 
            // chkAgreeToPassTheTest
            // 
            resources.ApplyResources(chkAgreeToPassTheTest, "chkAgreeToPassTheTest");
            chkAgreeToPassTheTest.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            chkAgreeToPassTheTest.BackColorText = System.Drawing.Color.FromArgb(235, 236, 239);
            chkAgreeToPassTheTest.Checked = false;
            chkAgreeToPassTheTest.Name = "chkAgreeToPassTheTest";
            chkAgreeToPassTheTest.Resource = null;
            chkAgreeToPassTheTest.Type = CheckRadioBoxType.CheckBox;
            chkAgreeToPassTheTest.UseDefaultWebBrowserBackgroundColor = true;
            chkAgreeToPassTheTest.CheckedChanged += chkAgreeToPassTheTest_CheckedChanged;
            // 
            // FormWelcome
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            Controls.Add(btnTrial);
            Controls.Add(statusStrip);
            Controls.Add(btnTutorial);
            Controls.Add(ucTitleGradient1);
            Controls.Add(button1);
            Controls.Add(btnCancel);
            Controls.Add(chkAgreeToPassTheTest);
            Controls.Add(lblLoginInfo);
            Controls.Add(lblVersion);
            Controls.Add(lblTest);
            Controls.Add(tbTestKey);
            Controls.Add(tbStudentKey);
            Controls.Add(panel1);
            Controls.Add(label1);
            Name = "FormWelcome";
            Load += FormWelcome_Load;
            KeyDown += FormWelcome_KeyDown;
            statusStrip.ResumeLayout(false);
            statusStrip.PerformLayout();
            panel1.ResumeLayout(false);
            tableLayoutPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

        }


        /// <summary>
        /// Read fresh from the text box on every access and passed through
        /// TestSet.NormalizeLoginInformation, so the six-character check and every lookup use the
        /// normalized form, not the raw typed text.
        /// </summary>
        private string TestKey
        {
            get { return TestSet.NormalizeLoginInformation(tbTestKey.Text); }
        }

        /// <summary>
        /// The setter normalizes too; assigning an empty string clears the box, which the failure
        /// paths use to force the student key to be typed again.
        /// </summary>
        private string StudentKey
        {
            get { return TestSet.NormalizeLoginInformation(tbStudentKey.Text); }
            set { tbStudentKey.Text = TestSet.NormalizeLoginInformation(value); }
        }
        #endregion

        

        /// <summary>
        /// Initializes a new instance of the FormWelcome class.
        /// </summary>
        public FormWelcome(ICommandContext context, bool ignoreTW)
        {
            Context = context;
            InitializeComponent();

            // Clears the placeholder texts the designer resources put into the info labels, so the
            // panel starts empty until a key matches.
            lblTestInfo.Text =
            lblSchoolLogin.Text =
            lblClassLogin.Text =
            lblNameLogin.Text =
            lblStudentLogin.Text = string.Empty;
            // The resource text of lblVersion is used as a format template, so it must contain a
            // {0} placeholder that receives the entry assembly version.
            lblVersion.Text = string.Format(lblVersion.Text, AssemblyHelper.GetEntryAssemblyVersion());

            ucTitleGradient1.Description = Resources.MSG_FormWelcome;
            chkAgreeToPassTheTest.Text = Resources.MSG_AgreeToPassTheTest;
            // These settings replace the designer values for the check box colours and height.
            chkAgreeToPassTheTest.UseDefaultWebBrowserBackgroundColor = false;
            chkAgreeToPassTheTest.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            chkAgreeToPassTheTest.BackColorText = System.Drawing.Color.FromArgb(235, 236, 239);
            chkAgreeToPassTheTest.Height = 20;
            this.ignoreTW = ignoreTW;
            // Upper-case casing only changes what the boxes show while typing; TestKey and
            // StudentKey still normalize the text when read.
            tbTestKey.CharacterCasing = CharacterCasing.Upper;
            tbStudentKey.CharacterCasing = CharacterCasing.Upper;

            // The upload starts during construction, before the form is shown, and reports through
            // the two handlers below.
            UploadingStart();
        }


        //uploading of the results is initialized after screen appears in background
        void UploadingStart()
        {
            // Progress events update the status label and completion starts the delay timer that
            // clears it.
            TestUploader uploader = new TestUploader();
            uploader.ProgressChanged += uploader_ProgressChanged;
            uploader.Completed += uploader_WorkerComplete;
            uploader.DoWorkAsync();
        }

        void uploader_WorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Timer Tick runs on the UI thread, so the label is cleared there after
            // c_InfoMessageDelay (2000 ms).
            _infoMessageDelayTimer = new Timer() { Interval = c_InfoMessageDelay };
            _infoMessageDelayTimer.Tick += InfoMessageDelayTimerTick;
            _infoMessageDelayTimer.Start();
        }

        void uploader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The resource key is built by appending state.State to "Msg_TestsSending", so every
            // upload state needs a matching resource string; its placeholders receive {0} test
            // number, {1} tests sent and {2} tests total.
            TestUploadState state = (TestUploadState)e.UserState;
            statusLabel.Text = string.Format(
                Resources.ResourceManager.GetString("Msg_TestsSending" + state.State),
                state.TestNumber,
                state.TestsSent,
                state.TestsTotal);
        }

        //zaznaczania przycisku "Przyst¹p do testu"
        private void chkAgreeToPassTheTest_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the login button enabled only while the agreement box is ticked.
            UpdateLoginButtonState();
        }

        //sprawdza czy mo¿na aktywowac ok
        private bool UpdateLoginButtonState()
        {
            // Returns the resulting Enabled value so button1_Click can reuse this method as its
            // guard.
            if (chkAgreeToPassTheTest.Checked == true)
            {
                button1.Enabled = true;
            }
            else
            {
                button1.Enabled = false;
            }
            return button1.Enabled;
        }

        //szuka testu w repozytorium

        private bool GetTestSetIdentifiersFromKey(string login)
        {
            // Three outcomes: one match is taken directly, several matches go through the campaign
            // dialog, none sets testSetId to null.
            List<TestSetIdentifier> identifiers = _testSetManager.FindTestSetsInRepository(login);
            // A single match is selected without asking the user.
            if (identifiers.Count == 1)//if only one test was found
            {
                testSetId = identifiers[0];
            }
            else if (identifiers.Count > 1)
            {
                // With several matches the user chooses by campaign container name in a modal
                // dialog.
                SelectCampaign sc = new SelectCampaign();
                sc.StartPosition = FormStartPosition.CenterScreen;

                List<KeyValuePair<long, string>> campaignContainers = new List<KeyValuePair<long, string>>();

                foreach (TestSetIdentifier identifier in identifiers)
                {
                    // One repository call per matching identifier to get the container id and name
                    // shown in the dialog.
                    TestCampaignContainerInfo testCampaignContainerInfo=
                        _testSetManager.GetTestCampaignContainerInfoFromRepository(identifier.TestCampaignContainerId);

                    campaignContainers.Add(new KeyValuePair<long, string>(testCampaignContainerInfo.TestCampaignContainerId,
                                                                          testCampaignContainerInfo.TestCampaignContainerName));
                }

                // Entries are shown sorted by container name using the culture-aware string
                // comparison of CompareTo.
                campaignContainers.Sort((x, y) => x.Value.CompareTo(y.Value));

                sc.TestCampaignContainers = campaignContainers;

                // ShowDialog blocks until the user confirms or closes the dialog.
                DialogResult selectTestSetResult = sc.ShowDialog();
                if (selectTestSetResult == DialogResult.OK)
                {
                    // Takes the first identifier whose container id equals the chosen value.
                    foreach (
                        TestSetIdentifier identifier in identifiers)
                    {
                        if (identifier.TestCampaignContainerId == sc.SelectedValue.GetValueOrDefault()
                            && sc.SelectedValue != null)
                        {
                            testSetId = identifier;
                            break;
                        }
                    }
                }
                else
                    //if user hasn't selected proper testset identifier from campaign selection dialog then we return false 
                    //to notice that operation of getting proper test has failed 
                    return false;
            }
            else
            {
                // No match is not an error: the method still returns true, so callers must test
                // testSetId for null. False is returned only when the campaign dialog is not
                // confirmed.
                testSetId = null;
            }
            return true;
        }

        /// <summary>
        /// TextChanged fires on every edit, so each keystroke triggers a repository lookup and may
        /// open the campaign dialog.
        /// </summary>
        private void tbTestKey_TextChanged(object sender, EventArgs e)
        {
            // The student details are cleared before the lookup so stale values from a previous
            // key are not shown if the lookup throws.
            lblSchoolLogin.Text =
            lblClassLogin.Text =
            lblNameLogin.Text =
            lblStudentLogin.Text = string.Empty;

            try
            {
                // The return value is ignored here; RefreshInfo decides what to show from
                // testSetId.
                GetTestSetIdentifiersFromKey(TestKey);
                RefreshInfo();
            }
            catch (Exception ex)//if test with key TestKey.Text cannot be loaded
            {
                // Any exception from the lookup or header read is shown with the normalized key as
                // {0}, a line break as {1} and the exception message as {2}.
                AppMessageBox.Show(this,
                                string.Format(Resources.MSG_ErrorReadingTest, TestKey, Environment.NewLine, ex.Message),
                                Resources.MSG_Error,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the info labels from the header of the test set in testSetId, or clears them all
        /// when it is null.
        /// </summary>
        private void RefreshInfo()
        {
            if (testSetId != null)
            {
                TestSet.TestSetXmlHeader testSetXmlHeader = _testSetManager.LoadTestSetHeaderFromRepository(testSetId);
                lblSchoolLogin.Text = testSetXmlHeader.School;
                lblClassLogin.Text = testSetXmlHeader.Class;
                lblNameLogin.Text = testSetXmlHeader.StrippedName;
                lblStudentLogin.Text = testSetXmlHeader.Student;

                // The combined test description is written only when category, mandatoriness and
                // grade are all present in the header; Grade and Mandatoriness are read through
                // Value.
                if (testSetXmlHeader.CategoryName != null &&
                    testSetXmlHeader.Mandatoriness != null &&
                    testSetXmlHeader.Grade != null)
                {
                    lblTestInfo.Text = _textProvider.FormatTestInformation(
                                                    testSetXmlHeader.CategoryName,
                                                    testSetXmlHeader.Grade.Value,
                                                    testSetXmlHeader.Mandatoriness.Value);
                }
            }
            else
            {
                // Empty strings clear every label, including the test description line.
                lblSchoolLogin.Text = "";
                lblClassLogin.Text = "";
                lblNameLogin.Text = "";
                lblStudentLogin.Text = "";
                lblTestInfo.Text = "";
            }
        }


        /// <summary>
        /// Login handler: validates key lengths, then chooses the repository path or the web
        /// service path.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Re-checks the agreement box, so nothing happens unless it is ticked.
            if (UpdateLoginButtonState())
            {
                // Both normalized keys must have exactly six characters. For example, test key
                // "ABC123" with student key "XY12" fails only the student key test and reaches the
                // last branch.
                if (!TestKey.Length.Equals(6) || !StudentKey.Length.Equals(6))
                {
                    // When both are wrong, the two messages are joined by a line break through the
                    // {0} placeholder.
                    if (!TestKey.Length.Equals(6) && !StudentKey.Length.Equals(6))
                    {
                        LogManager.ErrorFormat("Login information from cb and pw have incorrect length.");
                        AppMessageBox.Show(
                            this, 
                            string.Format(
                                Resources.MSG_Login_BedLength + "{0}" + Resources.MSG_Password_BedLength,
                                Environment.NewLine), 
                            Resources.MSG_Error, 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Warning);
                    }
                    else if (!TestKey.Length.Equals(6))
                    {
                        LogManager.ErrorFormat("Login information from cb has incorrect length.");
                        AppMessageBox.Show(this,
                                    string.Format(Resources.MSG_Login_BedLength, Environment.NewLine),
                                    Resources.MSG_Error,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    }
                    else
                    {
                        LogManager.ErrorFormat("Login information from pw has incorrect length.");
                        AppMessageBox.Show(this,
                                    string.Format(Resources.MSG_Password_BedLength, Environment.NewLine),
                                    Resources.MSG_Error,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                    }
                    // After any length error only the student key is cleared; the test key stays
                    // as typed.
                    StudentKey = "";
                    return;
                }

                // The lookup is repeated at click time instead of relying on the result left by
                // TextChanged.
                GetTestSetIdentifiersFromKey(TestKey);//first we're trying to get testuj & studaccess key from repository

                // With no local match, the keys are sent to the web service path, which downloads
                // the batch and then loads it; otherwise the local set is loaded with campaign
                // date validation.
                if (testSetId == null)//if not success
                    //we check if test details can be obtained via webservice
                    GetTestSetDetailsFromNetworkPath(TestKey, StudentKey);
                else
                    LoadTestSetFromRepository(StudentKey, true);
            }
        }

        /// <summary>
        /// Loads and verifies testset
        /// </summary>
        /// <param name="studentKey">User key to be set in test set</param>
        /// <param name="validateCampaignDate">Should verify campaign date</param>
        /// <returns>True if user confirmed selection of testset for loading</returns>
        bool LoadTestSetFromRepository(string studentKey, bool validateCampaignDate)
        {
            // The model version must pass first; a refused or failed check stops before anything
            // is loaded.
            if (VersionCheck(testSetId) == false)
                return false;

            // The student key is passed to the manager and also stored on the set below.
            TestSet testSet = _testSetManager.LoadTestSetFromRepository(testSetId, studentKey);

            // A null result shows an error; the log line carries the normalized test key.
            if (testSet == null)
            {
                LogManager.ErrorFormat("Login information {0} couldn't be opened. [DEL/ChangeTime]", TestKey);
                AppMessageBox.Show(this,
                    string.Format(Resources.MSG_TestCannotBeOpened,
                        Environment.NewLine),
                    Resources.MSG_Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                // Only callers that pass true get the student key cleared; the trial path passes
                // false.
                if (validateCampaignDate)
                {
                    StudentKey = "";
                }

                return false;
            }

            testSet.StudentKey = studentKey;
            // MainTest is required because the server time below is read through its service URLs.
            if (testSet.MainTest == null)
            {
                AppMessageBox.Show(this,
                    string.Format(Resources.TestGenerateError, Environment.NewLine, TestKey),
                                Resources.MSG_Error,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                return false;
            }

            // The set becomes AppContext.Current.CurrentTestSet here, before the date check and
            // confirmation, so the identity prompt, LoadResources and AssignResources all read it
            // from there; it stays opened even when a later step returns false.
            AppContext.Current.OpenTestSet(testSet);


            // Server time, not local time, is used both for the campaign window check and as the
            // recorded open time.
            DateTime serverNow = AppContext.Current.GetServerNow(testSet.MainTest.ServiceUrl1, testSet.MainTest.ServiceUrl2);

            //check whether campaign date range validates

            if (!ignoreTW)
            {
                // Only the Date parts are compared, so both ends are inclusive at any hour: a
                // campaign starting on day 1 and ending on day 5 accepts server dates from day 1
                // through day 5 and rejects day 6. The validateCampaignDate parameter does not
                // affect this check; only ignoreTW does.
                if (testSet.Campaign.DateStarted.Date > serverNow.Date ||
                    serverNow.Date > testSet.Campaign.DateEnded.Date)
                {
                    // The message receives a line break and both campaign dates formatted as
                    // dd-MM-yyyy.
                    AppMessageBox.Show(this,
                    string.Format(Resources.MSG_Err_NoValidWindowOpen,
                        Environment.NewLine,
                        testSet.Campaign.DateStarted.ToString("dd-MM-yyyy"),
                        testSet.Campaign.DateEnded.ToString("dd-MM-yyyy")),
                    Resources.MSG_Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                    return false;
                }
            }


            // The identity prompt defaults to the second button (No), so pressing Enter does not
            // confirm.
            DialogResult res = AppMessageBox.Show(
                this,
                string.Format(Resources.MSG_ConfirmIdentity, AppContext.Current.CurrentTestSet.Student),
                Resources.MSG_ConfirmIdentityTitle,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2);

            // Cancel closes the whole form with a Cancel result; No falls through to the final
            // return false and leaves the form open for another attempt.
            if (res == DialogResult.Cancel)
            {
                this.DialogResult = DialogResult.Cancel;
                CloseForm();
                return false;
            }

            else if (res == DialogResult.Yes)
            {
                // The wait cursor is scoped to resource loading, the browser check, resource
                // assignment and the open-time update.
                using (new WaitCursor(this, button1, btnCancel))
                {
                    // loads testset (attemps included) from 4.2 directory structure
                    ResourceList resourcesFromFile = LoadResources();

                    // The browser check needs the loaded resource list because it inspects
                    // resource types referenced by the tasks.
                    if (!AssureBrowserVersion(testSet, resourcesFromFile))
                    {
                        AppMessageBox.Show(
                            this,
                            string.Format(Resources.Msg_ErrorBrowserIncompatible, BrowserHelper.InstalledMajorVersion),
                            Resources.Msg_ErrorBrowserIncompatibleTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return false;
                    }

                    // Resources are assigned only after the browser check passes.
                    AssignResources(resourcesFromFile);

                    // Open time is the server time fetched above, also sent to the web service
                    // when enabled.
                    UpdateOpenTime(testSet, serverNow);
                }
                // This is the only path that returns true, and it closes the form with OK.
                DialogResult = DialogResult.OK;
                CloseForm();
                return true;
            }
            return false;
        }

        private void GetTestSetDetailsFromNetworkPath(string login, string password)
        {
            // A web service reference is created with the high timeout before the fetch starts.
            AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutHigh);
            try
            {
                // Completed is subscribed before StartFetch so the completion cannot be missed;
                // ShowDialog then blocks until the completion handler closes the dialog.
                _waitingDialog = new BatchCheckDialog(false);
                _waitingDialog.StartPosition = FormStartPosition.CenterParent;
                _waitingDialog.Message = Resources.MSG_FetchingTestInfo;
                _batchInfoFetcher = new BatchInfoFetcher();
                _batchInfoFetcher.Completed += BatchInfoFetcherWorkerComplete;
                _batchInfoFetcher.StartFetch(login, password);
                _waitingDialog.ShowDialog(this);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when batch info fetching ends: reports failure, or sets the current user and starts
        /// the batch download.
        /// </summary>
        void BatchInfoFetcherWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing the waiting dialog ends the ShowDialog call in
            // GetTestSetDetailsFromNetworkPath.
            if (_waitingDialog != null) _waitingDialog.Close();

            if (e.Error != null)
                LogManager.ErrorFormat(e.Error, "Couldn't get login nfo for [{0}]", TestKey);
            // Either an error or an empty result is reported as a non-existing test, and the
            // student key is cleared for re-entry.
            if (e.Error != null || e.Result == null)
            {
                AppMessageBox.Show(this,
                                   string.Format(Resources.MSG_TestDoesNotExist, Environment.NewLine),
                                   Resources.MSG_Error,
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Exclamation);
                StudentKey = "";
            }
            else
            {
                BatchInfo batchInfo = (BatchInfo)e.Result;
                // Handlers are wired before Download is called so progress and completion are not
                // missed.
                _batchDownloader = new BatchDownloader();
                _batchDownloader.ProgressChanged += BatchDownloaderProgressChanged;
                _batchDownloader.DownloadCompleted += BatchDownloaderWorkerComplete;
                _progressForm = new ProgressForm();
                _progressForm.StartPosition = FormStartPosition.CenterParent;
                _progressForm.UpperInfo = Resources.MSG_InitiatingTestDownload;
                _progressForm.LowerInfo = Resources.MSG_LongOperationStudent;
                // The login is taken from batchInfo.Redizo formatted with the invariant culture,
                // so it does not depend on the machine's regional settings.
                string login = batchInfo.Redizo.ToString(CultureInfo.InvariantCulture);
                
                // Written to the exe config only when the setting is empty or missing, so an
                // already stored login is never replaced.
                SaveLoginToConfigFile(login);

                // The password is derived from the login alone: the login string is reversed and
                // then hashed with MD5 through Encryption.HashString, so login "12345" is hashed
                // as "54321".
                string password = Encryption.HashString(StringHelper.ReverseString(login),Encryption.HashAlgorithmType.MD5);
                AppContext.Current.CurrentUser = new Person
                {
                    Login = login,
                    Password = password
                };     

                // Polls the application event handle every 100 ms without blocking, fetching the
                // handle again on each pass, until it is signaled.
                EventWaitHandle wait = BatchDownloader.GetApplicationEventHandle();
                int timer = 0;
                while (!wait.WaitOne(0, false))
                {
                    // When the counted wait reaches TimeoutLow, in the same units as the 100 ms
                    // steps, the download is skipped; with TimeoutLow 3000 that is about 30 polls.
                    // The form then tries to load whatever the repository already holds.
                    if (timer >= AppContext.Current.Configuration.TimeoutLow)
                    {
                        // GetTestSetIdentifiersFromKey returns false only when the campaign choice
                        // is not confirmed, which leads to the not-found message.
                        if(GetTestSetIdentifiersFromKey(TestKey))
                        {
                            RefreshInfo();
                            LoadTestSetFromRepository(StudentKey, true);
                        }

                        else
                        {
                            AppMessageBox.Show(this,
                                               string.Format(Resources.MSG_TestDoesNotExist, Environment.NewLine),
                                               Resources.MSG_Error,
                                               MessageBoxButtons.OK,
                                               MessageBoxIcon.Exclamation);
                            StudentKey = "";
                        }
                        // Returns without starting the download and without showing the progress
                        // form.
                        return;
                    }
                    Thread.Sleep(100);
                    wait = BatchDownloader.GetApplicationEventHandle();
                    timer += 100;
                }
                // pobieramy
                _batchDownloader.Download(batchInfo.TestCampaignContainerId, false, AppContext.Current.Configuration.TimeoutLow, BatchType.Tests);
                // The progress form stays modal until BatchDownloaderWorkerComplete closes it.
                _progressForm.ShowDialog(this);
            }
        }

        private void SaveLoginToConfigFile(string login)
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The check reads the AppSettings loaded at start-up, while the value is added through
            // the configuration object opened above.
            if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["CONFIGFILE-LAST-FETCHED-USER-LOGIN"]))
            {
                ConfigHelper.AddAppSetting(config, "CONFIGFILE-LAST-FETCHED-USER-LOGIN", login);
            }
        }

        /// <summary>
        /// Maps each download stage to the progress form text and bar style.
        /// </summary>
        void BatchDownloaderProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            BatchDownloader.DownloadBatchUserState state = (BatchDownloader.DownloadBatchUserState)e.UserState;
            if (state.State == DownloadAndProcessStateEnum.Downloading)
            {
                _progressForm.ProgressBarStyle = ProgressBarStyle.Continuous;
                // Bytes are shown in megabytes of 1,000,000 bytes: 2,500,000 of 10,000,000 bytes
                // shows "2.5" of "10.0" and sets the bar to 25.
                double read = (double)state.BytesRead / 1000000;
                double total = (double)state.BytesTotal / 1000000;
                _progressForm.UpperInfo = string.Format(Resources.MSG_BatchDownloadStarted, read.ToString("N1"), total.ToString("N1"));
                _progressForm.ProgressBarValue = (int)Math.Round((read / total) * 100);
            }
            if (state.State == DownloadAndProcessStateEnum.DownloadingTutorial)
            {
                _progressForm.UpperInfo = Resources.MSG_TutorialDownloadInProgress;
            }
            if (state.State == DownloadAndProcessStateEnum.ProcessingTestSets)
            {
                // Stages without byte counts switch the bar to marquee style.
                _progressForm.ProgressBarStyle = ProgressBarStyle.Marquee;
                _progressForm.UpperInfo = string.Format(Resources.MSG_BatchProcessStarted, state.TestSetsProcessed);
            }
            if (state.State == DownloadAndProcessStateEnum.ProcessingResources)
            {
                _progressForm.ProgressBarStyle = ProgressBarStyle.Marquee;
                _progressForm.UpperInfo = Resources.MSG_BatchResourcesProcessStarted;
            }
            if (state.State == DownloadAndProcessStateEnum.DeletingTempFiles)
            {
                _progressForm.ProgressBarStyle = ProgressBarStyle.Marquee;
                _progressForm.UpperInfo = Resources.MSG_BatchTempFileDeleteStarted;
            }
        }

        void BatchDownloaderWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            // Closing the progress form ends the ShowDialog call in
            // BatchInfoFetcherWorkerComplete.
            _progressForm.Close();
            // The download counts as failed on a worker error or on any server result other than
            // Success.
            bool failed = e.Error != null;

            if (e.Error != null)
                LogManager.ErrorFormat(e.Error, "Couldn't get batch for [{0}]", TestKey);
            else
            {
                BatchResult result = (BatchResult)e.Result;
                if (result.Result != DownloadAndProcessBatchResultEnum.Success)
                {
                    LogManager.ErrorFormat("Server result: [{0}], TestKey: [{1}]", result.Result, TestKey);
                    failed = true;
                }
            }
            if (failed)
            {
                LogManager.Error("There was a problem with getting the batch", e.Error);
                AppMessageBox.Show(this,
                                   Resources.MSG_ErrorDownloadTest,
                                   Resources.MSG_Error,
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Error);
                return;
            }
            // After a successful download the lookup runs again against the updated repository,
            // the labels are refreshed and the set is loaded with date validation.
            GetTestSetIdentifiersFromKey(TestKey);
            RefreshInfo();
            LoadTestSetFromRepository(StudentKey, true);
        }

        /// <summary>
        /// Assure if browser version is at least 10.
        /// </summary>
        bool AssureBrowserVersion(TestSet testSet, ResourceList resourceList)
        {
            // Only installed browser major versions below 10 are checked; then the first test
            // whose testlet tree has a JavaScript post resource makes the set incompatible.
            if (BrowserHelper.InstalledMajorVersion < 10)
            {
                foreach (Test test in testSet.Tests)
                    if (HasMiniLinq(test.Testlet, resourceList))
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Depth-first search through a testlet and its child testlets; a null testlet yields
        /// false.
        /// </summary>
        bool HasMiniLinq(Testlet testlet, ResourceList resourceList)
        {
            if (testlet == null)
                return false;
            // A task's post resource counts when its own type is Javascript or when the resource
            // list has an entry with the same Id and type Javascript.
            foreach (TestTask testTask in testlet.TestTasks)
                if (testTask.Task.ResourcePost != null &&
                    (testTask.Task.ResourcePost.Type == ResourceType.Javascript ||
                    MiniLinq.Any(resourceList.Resources, x => x.Id == testTask.Task.ResourcePost.Id && x.Type == ResourceType.Javascript)))
                    return true;
            foreach (Testlet childTestlet in testlet.Testlets)
                if (HasMiniLinq(childTestlet, resourceList))
                    return true;
            return false;
        }

        private bool VersionCheck(TestSetIdentifier testSetIdentifier)
        {
            // Returns true when the set's model version matches, or when it differs and the user
            // chooses to load it anyway.
            Version expectedVersion = TestSet.ExpectedModelVersion;
            Version testSetVersion = null;
            TestSet.TestSetXmlHeader testSetXmlHeader;
            try
            {
                // An InvalidDataException while reading the header is reported as a missing
                // version and refuses the load.
                testSetXmlHeader = _testSetManager.LoadTestSetHeaderFromRepository(testSetIdentifier);
                testSetVersion = testSetXmlHeader.Version;
            }
            catch (InvalidDataException)
            {
                AppMessageBox.Show(this,
                string.Format(Resources.EXC_NullVersion, Environment.NewLine),
                Resources.MSG_Error,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

                return false;
            }

            // This configuration flag turns the incompatibility message into a Yes/No question
            // that lets the user load the set anyway.
            bool isTryToLoadIncompatibleTestsEnabled = AppContext.Current.Configuration.TryToLoadIncompatibleTests;

            // Older means a lower major version, or the same major with a lower minor; with
            // expected 4.2, a set at 4.1.9 is older.
            if (testSetVersion.Major < expectedVersion.Major || (testSetVersion.Major == expectedVersion.Major && testSetVersion.Minor < expectedVersion.Minor))
            {
                LogManager.ErrorFormat("Login information {0} has wrong modelVersion: [{1}] required: [{2}] [OLD]", TestKey, testSetVersion, expectedVersion);
                if (isTryToLoadIncompatibleTestsEnabled)
                {
                    DialogResult result = AppMessageBox.Show(this,
                    string.Format(Resources.MSG_XmlFileIsOld,
                        Environment.NewLine,
                        string.Format(Resources.MSG_XmlFileIsWrongButTryToLoad, Environment.NewLine),
                        testSetVersion,
                        expectedVersion),
                    Resources.MSG_Error,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, 
                    MessageBoxDefaultButton.Button1);
                    // Yes is the default button here, and the answer alone decides the result.
                    return (result == DialogResult.Yes);
                }
                else
                {
                    AppMessageBox.Show(this,
                    string.Format(Resources.MSG_XmlFileIsOld,
                        Environment.NewLine,
                        string.Empty,
                        testSetVersion,
                        expectedVersion),
                    Resources.MSG_Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                    return false;
                }
            }
            else if (testSetVersion > expectedVersion)
            {
                LogManager.ErrorFormat("Login information {0} has wrong modelVersion: [{1}] required: [{2}] [NEW]", TestKey, testSetVersion, expectedVersion);
                if (isTryToLoadIncompatibleTestsEnabled)
                {
                    DialogResult result = AppMessageBox.Show(this,
                    string.Format(Resources.MSG_XmlFileIsNewer,
                        Environment.NewLine,
                        string.Format(Resources.MSG_XmlFileIsWrongButTryToLoad, Environment.NewLine),
                        testSetVersion,
                        expectedVersion),
                    Resources.MSG_Error,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question, 
                    MessageBoxDefaultButton.Button1);
                    return (result == DialogResult.Yes);
                }
                else
                {
                    AppMessageBox.Show(this,
                    string.Format(Resources.MSG_XmlFileIsNewer,
                        Environment.NewLine,
                        string.Empty,
                        testSetVersion,
                        expectedVersion),
                    Resources.MSG_Error,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                    return false;
                }
            }
            else
            {
                // Neither older nor newer, so the set is accepted without a prompt.
                return true;
            }
        }


        // loads testset (attemps included) from 4.2 directory structure
        ResourceList LoadResources()
        {
            TestSet testSet = AppContext.Current.CurrentTestSet;
            // The resource file is looked up under the repository path, in a folder named after
            // the campaign container id.
            string path = Path.Combine(
                Path.Combine(AppContext.Current.RepositoryPath, testSet.TestCampaignContainerId.ToString()),
                Consts.Resource30FileName);
            // Only the resource ids the current set needs are requested, read with the set's
            // resources password.
            IList<long> ids = testSet.GetResourceIdList();

            // The stream is not closed here; it is added to Program.ResourceDispose instead.
            FileStream resIn = new FileStream(path, FileMode.Open, FileAccess.Read);
            ResourceList resourceList = ResourceList.FromFileLazy(resIn, testSet.ResourcesPassword, ids);
            Program.ResourceDispose.Add(resIn);
            return resourceList;
        }

        // keeps the persisted resources alive and assigns the resources to the current testset
        void AssignResources(ResourceList resourceList)
        {
            TestSet testSet = AppContext.Current.CurrentTestSet;
            // Media resources are written to disk first and every returned resource is registered
            // in Program.ResourceDispose before the list is assigned to the set.
            List<Resource> persistedResources = ResourcePersister.SaveMediaResourcesToDisk(resourceList);
            persistedResources.ForEach(resource => Program.ResourceDispose.Add(resource));
            // The given message is passed along for resources the set references but the list does
            // not hold.
            testSet.AssignResources(resourceList, Resources.MSG_Err_ResourceDoesNotExist);
        }

        // called once per testset (tutorial / test) load
        void UpdateOpenTime(TestSet set, DateTime openTime)
        {
            // Every test in the set gets the same open time.
            foreach (Test test in set.Tests)
            {
                test.DateOpened = openTime;
            }

            // call webservice to indicate test opening to adres
            if (Program.Const.ENABLE_LOGOWAIE)
            {
                // Each test is reported through its own service URLs with the low timeout, using
                // the set's test key, student key and the test Guid.
                foreach (Test test in set.Tests)
                {
                    try
                    {
                        AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutLow, test.ServiceUrl1, test.ServiceUrl2).OpenTest2(
                            AppContext.Current.CurrentTestSet.TestKey,
                            AppContext.Current.CurrentTestSet.StudentKey,
                            test.Guid);
                    }
                    catch (Exception exc)
                    {
                        // A failed call is logged and skipped, so the remaining tests are still
                        // reported and the load still completes.
                        LogManager.Error("Couldn't call wcf webservice.", exc);
                    }
                }
            }
        }

        private void FormWelcome_Load(object sender, EventArgs e)
        {
            // Puts the cursor in the test key box when the form loads.
            tbTestKey.Focus();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // BatchDownloader is notified before the application exits.
            BatchDownloader.NotifyApplication();
            Context.ExitApplication();
        }

        private void FormWelcome_KeyDown(object sender, KeyEventArgs e)
        {
            // Arrow keys move focus only without Shift, Ctrl or Alt; Down goes forward, Up goes
            // backward, through tab stops, nested controls and wrapping.
            if (!e.Shift && !e.Control && !e.Alt)
            {
                // zmiana focusa kursorami
                if (e.KeyCode == Keys.Down)
                    this.SelectNextControl(this.ActiveControl, true, true, true, true);
                else if (e.KeyCode == Keys.Up)
                    this.SelectNextControl(this.ActiveControl, false, true, true, true);
            }
        }

        private void btnTutorial_Click(object sender, EventArgs e)
        {
            #region show tutorial
            // Tutorials are collected from every campaign container whose type is Tutorial, one
            // entry per test set with its header name.
            List<TestCampaignContainerInfo> testCampaignContainers = _testSetManager.GetTestCampaignContainersInRepository();

            List<KeyValuePair<TestSetIdentifier, string>> tutorials = new List<KeyValuePair<TestSetIdentifier, string>>();

            List<TestSetIdentifier> testSetIdentifiers;
            
            foreach (TestCampaignContainerInfo testCampaignContainerInfo in testCampaignContainers) 
                if (testCampaignContainerInfo.TestCampaignContainerType != null && 
                    testCampaignContainerInfo.TestCampaignContainerType == TestCampaignContainerType.Tutorial)
                {
                    testSetIdentifiers = _testSetManager.GetTestSetsFromCampaign(testCampaignContainerInfo.TestCampaignContainerId);
                    foreach (TestSetIdentifier testSetIdentifier in testSetIdentifiers)
                    {
                        TestSet.TestSetXmlHeader testSetXmlHeader = 
                            _testSetManager.LoadTestSetHeaderFromRepository(testSetIdentifier);

                        tutorials.Add(
                            new KeyValuePair<TestSetIdentifier, string>(
                                testSetIdentifier, 
                                testSetXmlHeader.Name));
                    }
                }

            // With no tutorial test sets an error is shown and nothing opens.
            if (tutorials.Count == 0)
            {
                AppMessageBox.Show(this,
                                    string.Format(Resources.MSG_NoTutorialCampaign, Environment.NewLine),
                                    Resources.MSG_Error,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                return;
            }

            // The selection list is sorted by tutorial name.
            tutorials.Sort((x, y) => x.Value.CompareTo(y.Value));

            SelectTutorial st = new SelectTutorial();
            st.Tutorials = tutorials;
            st.StartPosition = FormStartPosition.CenterScreen;

            st.ShowDialog(this);
            if (st.DialogResult == DialogResult.OK)
            {
                if (st.SelectedValue != null)
                {
                    // Tutorials are loaded with the student key "TUTORIAL" and skip the version
                    // check, date window, browser check and identity prompt.
                    TestSet tutorial = _testSetManager.LoadTestSetFromRepository(st.SelectedValue, "TUTORIAL");
                    using (new WaitCursor(this, button1, btnCancel))
                    {
                        AppContext.Current.OpenTestSet(tutorial);
                        ResourceList ids = LoadResources();
                        AssignResources(ids);
                        // Open time for tutorials is local DateTime.Now, not server time.
                        UpdateOpenTime(tutorial, DateTime.Now);
                    }

                    DialogResult = DialogResult.OK;
                    CloseForm();
                }
            }
            #endregion
        }

        private void btnTrial_Click(object sender, EventArgs e)
        {
            // The student key box is cleared, and the fixed key below is used both as the lookup
            // key and as the student key.
            StudentKey = ""; // empty student key
            // If several sets match, the campaign dialog appears here too.
            GetTestSetIdentifiersFromKey("99999999");
            if (testSetId == null)
            {
                AppMessageBox.Show(this, String.Format(Resources.MSG_NoTrialTest, Environment.NewLine), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                RefreshInfo();
                // Campaign date validation is passed as false, but ignoreTW still controls the
                // date window check; on any failure testSetId is reset and the labels are cleared.
                if (!LoadTestSetFromRepository("99999999", false))
                {
                    testSetId = null;
                    RefreshInfo();
                }
            }
        }

        /// <summary>
        /// Clears the upload status message
        /// </summary>
        private void InfoMessageDelayTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer first makes the message clear only once per upload completion.
            _infoMessageDelayTimer.Stop();
            statusLabel.Text = "";
        }
    }
}
