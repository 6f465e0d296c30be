/*
 * Hosts the administration window. After a login dialog it lists test-set files from the
 * repository folder and the delivery folder in two grids, edits a test-station list stored as XML,
 * and shows an HTML report about this computer. Batches and tutorials are downloaded from the web
 * service through BatchDownloader. Test-set zip archives are imported into or exported from
 * per-campaign folders, selected repository files are distributed to and collected from test
 * stations through ProxyClient, and delivered results are uploaded. Many actions end with
 * ReloadSettings so the grids match the files on disk, and export, send and distribution read the
 * grids' hidden FileName and TestCampaignContainerId columns back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ionic.Zip;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;
using Zenritro.ZENLELIX.Business.Utility;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Service;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win
{
	/// <summary>
	/// Form_Load sets the start-up order and the Shown handler adds a background check for new
	/// batches, so everything else runs from button, menu, key and worker events on the UI thread.
	/// </summary>
	public class AppSettingsForm : Form
	{
		// Other
		#region //Other

		private const string exportTestsZipFileName = "ExportedTests.zip";
		/// <summary>
		/// File name written by ExportExecutedTests. btnImportResults_Click also formats it into
		/// the open-file filter, so results import looks for that archive by default.
		/// </summary>
		private const string exportExecutedTestsZipFileName = "ExportedExecutedTests.zip";

		/// <summary>
		/// Naming provider for the Repository location. It matches test-set and campaign-info file
		/// names and builds campaign folders and campaign-info paths for import, export and
		/// distribution.
		/// </summary>
		private readonly ITestSetNamingProvider _currentVersionNamingProvider = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Repository); 
		/// <summary>
		/// Naming provider for the Delivery location. Only ExtractTests uses it, to recognise
		/// result files inside an imported archive and to choose where each one is written.
		/// </summary>
		private readonly ITestSetNamingProvider _oldVersionNamingProvider = TestSetManagerFactory.Factory().CreateTestSetNamingProvider(NamingLocationEnum.Delivery); 

		/// <summary>
		/// The name of the BatchDownloadTestSet element
		/// </summary>
		public const string BatchDownloadTestSetElementName = "TestSet";

		/// <summary>
		/// The name of the BatchDownloadTestKey attribute
		/// </summary>
		public const string BatchDownloadTestKeyAttributeName = "TestKey";

		/// <summary>
		/// The name of the BatchDownloadResourceIdAttributeName attribute
		/// </summary>
		public string BatchDownloadResourceIdAttributeName = Consts.DataAccessColumnResourceId;

		/// <summary>
		/// The name of the Resources element
		/// </summary>
		public const string BatchDownloadResourcesElementName = "Resources";

		/// <summary>
		/// The name of the Resource element
		/// </summary>
		public const string BatchDownloadResourceElementName = "Resource";

		/// <summary>
		/// Milliseconds the final upload status stays in the status bar before
		/// TestUploadStatusUpdateTimer_Tick clears it.
		/// </summary>
		private const int TestUploadStateUpdateWait = 2000;

		/// <summary>
		/// Test-set manager handed to BatchDownloader.ProcessBatch when importing tutorials, and
		/// used by ImportTests to read and store campaign-info files.
		/// </summary>
		private readonly Code.TestLoader.ITestSetManager _currentVersionOutputTestSetManager = TestSetManagerFactory.Factory().CreateTestSetManager();
		#endregion
		/// <summary>
		/// Set by the Shown handler and closed by workerCheckMessages_RunWorkerCompleted, so the
		/// modal wait dialog ends when the background batch check finishes.
		/// </summary>
		BatchCheckDialog batchCheckDialog;
		/// <summary>
		/// Replaced by each call to DownloadTutorial or GetBatch. Each new instance gets the
		/// progress and completion handlers attached.
		/// </summary>
		BatchDownloader batchDownloader = null;
		/// <summary>
		/// Progress window shared by the two download starters and the download event handlers.
		/// DownloadAndProcessBatch_OnCompleted closes it, which ends the modal ShowDialog call in
		/// the starter.
		/// </summary>
		ProgressForm progressForm;
		/// <summary>
		/// Created anew on every upload completion and stopped by its own first tick, so it fires
		/// only once.
		/// </summary>
		System.Windows.Forms.Timer TestUploadStatusUpdateTimer;
		/// <summary>
		/// Cleared at the start of distribution and collection, and set to true when either one
		/// throws.
		/// </summary>
		bool isError = false;
		/// <summary>
		/// Guards Form_Closing so the station list is written back only if ReloadTestStationsFile
		/// read it successfully.
		/// </summary>
		bool hasTestStationsLoaded = false;

		/// <summary>
		/// Name of the hidden long column in both grid tables. Export, distribution and the import
		/// of results read the campaign container id from it.
		/// </summary>
		private const string TestCampaignContainerIdColumnName = "TestCampaignContainerId";

		private System.ComponentModel.IContainer components = null;
		private TabControl tabControl1;
		private TabPage tabPageRepository;
		private Panel panelBottom;
		private Panel panelRepositoryButtons;
		private DataGridView dataGridView1;
		private BindingSource bindingSourceFiles;
		private Button btnCachingBatch;
		private CheckBox cbxDeleteExistingTestSets;
		private TabPage tabPageDelivery;
		private DataGridView dataGridView2;
		private Button btnExitApplication;
		private DataGridViewTextBoxColumn colTestKey;
		private DataGridViewTextBoxColumn colStudentName;
		private DataGridViewTextBoxColumn colClass;
		private DataGridViewTextBoxColumn colSchoolYear;
		private ContextMenuStrip contextMenuGrid;
		private ToolStripMenuItem refreshToolStripMenuItem;
		private Label lblVersion;
		private Panel panelDeliveryButtons;
		private Button btnSendTests;
		private Button btnExportExecutedTests;
		private OpenFileDialog openFileDialog1;
		private Button btnImportTutorial;
		private FolderBrowserDialog folderBrowserDialog1;
		private Button btnLogin;
		private Button btnImportTests;
		private Button btnExportTests;
		private TabPage tabPageTestStations;
		private Panel panelTestStations;
		private BindingSource gridTestStationsBindingSource;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridView dataGridViewTestStations;
		private Button btnSaveTestStations;
		private DataGridViewTextBoxColumn colTestStationId;
		private DataGridViewTextBoxColumn colTestStationName;
		private Button btnDistributeSelected;
		private BindingSource bindingSourceDelivery;
		private Button btnCollectTests;
		private DataGridViewTextBoxColumn colDeliveryTestKey;
		private DataGridViewTextBoxColumn colDeliveryStudentName;
		private DataGridViewTextBoxColumn colDeliveryClass;
		private DataGridViewTextBoxColumn colDeliverySchoolYear;
		private DataGridViewTextBoxColumn colDeliveryInfo;
		private DataGridViewTextBoxColumn colDeliveryState;
		private DataGridViewTextBoxColumn colDateStarted;
		private DataGridViewTextBoxColumn colDateEnded;
		private DataGridViewTextBoxColumn colName;
		private DataGridViewTextBoxColumn colDeliveryName;
		private TabPage tabPageComputerCheck;
		private LinkLabel lnkGoToHelp;
		private WebBrowser webBrowser1;
		private Panel panelComputerCheck;
		private Button btnCheckAdvanced;
		private Button btnDownloadTutorial;
		private Button btnImportResults;
		private CheckBox ccbShowTestSetsInOuput;
		private BackgroundWorker workerCheckMessages;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel toolStripStatusLabel1;

		/// <summary>
		/// The designer text of lblVersion acts as a format string, and the entry assembly version
		/// is substituted into it.
		/// </summary>
		public AppSettingsForm()
		{
			InitializeComponent();

			lblVersion.Text = string.Format(lblVersion.Text, AssemblyHelper.GetEntryAssemblyVersion());
			HasTestStationsLoaded = false;
		}

		/// <summary>
		/// Disposes the designer-created components container, which holds the context menu and
		/// binding sources, before the base form cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-built layout: texts, sizes and positions come from the form's resource file
		/// through ApplyResources. The grid columns are bound by DataPropertyName because
		/// AutoGenerateColumns is off, so only the listed columns appear. KeyPreview lets F5 reach
		/// AppSettingsForm_KeyDown from any focused control.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppSettingsForm));
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			this.tabControl1 = new TabControl();
			this.tabPageRepository = new TabPage();
			this.dataGridView1 = new DataGridView();
			this.colTestKey = new DataGridViewTextBoxColumn();
			this.colStudentName = new DataGridViewTextBoxColumn();
			this.colClass = new DataGridViewTextBoxColumn();
			this.colSchoolYear = new DataGridViewTextBoxColumn();
			this.colName = new DataGridViewTextBoxColumn();
			this.contextMenuGrid = new ContextMenuStrip(this.components);
			this.refreshToolStripMenuItem = new ToolStripMenuItem();
			this.bindingSourceFiles = new BindingSource(this.components);
			this.panelRepositoryButtons = new Panel();
			this.btnDistributeSelected = new Button();
			this.btnExportTests = new Button();
			this.btnImportTests = new Button();
			this.btnImportTutorial = new Button();
			this.cbxDeleteExistingTestSets = new CheckBox();
			this.btnDownloadTutorial = new Button();
			this.btnCachingBatch = new Button();
			this.tabPageDelivery = new TabPage();
			this.dataGridView2 = new DataGridView();
			this.colDeliveryTestKey = new DataGridViewTextBoxColumn();
			this.colDeliveryStudentName = new DataGridViewTextBoxColumn();
			this.colDeliveryClass = new DataGridViewTextBoxColumn();
			this.colDeliverySchoolYear = new DataGridViewTextBoxColumn();
			this.colDeliveryInfo = new DataGridViewTextBoxColumn();
			this.colDeliveryState = new DataGridViewTextBoxColumn();
			this.colDateStarted = new DataGridViewTextBoxColumn();
			this.colDateEnded = new DataGridViewTextBoxColumn();
			this.colDeliveryName = new DataGridViewTextBoxColumn();
			this.bindingSourceDelivery = new BindingSource(this.components);
			this.panelDeliveryButtons = new Panel();
			this.ccbShowTestSetsInOuput = new CheckBox();
			this.btnCollectTests = new Button();
			this.btnSendTests = new Button();
			this.btnImportResults = new Button();
			this.btnExportExecutedTests = new Button();
			this.tabPageTestStations = new TabPage();
			this.dataGridViewTestStations = new DataGridView();
			this.colTestStationId = new DataGridViewTextBoxColumn();
			this.colTestStationName = new DataGridViewTextBoxColumn();
			this.gridTestStationsBindingSource = new BindingSource(this.components);
			this.panelTestStations = new Panel();
			this.btnSaveTestStations = new Button();
			this.tabPageComputerCheck = new TabPage();
			this.webBrowser1 = new WebBrowser();
			this.panelComputerCheck = new Panel();
			this.btnCheckAdvanced = new Button();
			this.panelBottom = new Panel();
			this.lnkGoToHelp = new LinkLabel();
			this.btnLogin = new Button();
			this.btnExitApplication = new Button();
			this.lblVersion = new Label();
			this.openFileDialog1 = new OpenFileDialog();
			this.folderBrowserDialog1 = new FolderBrowserDialog();
			this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
			this.workerCheckMessages = new BackgroundWorker();
			this.statusStrip1 = new StatusStrip();
			this.toolStripStatusLabel1 = new ToolStripStatusLabel();
			this.tabControl1.SuspendLayout();
			this.tabPageRepository.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.contextMenuGrid.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceFiles)).BeginInit();
			this.panelRepositoryButtons.SuspendLayout();
			this.tabPageDelivery.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceDelivery)).BeginInit();
			this.panelDeliveryButtons.SuspendLayout();
			this.tabPageTestStations.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewTestStations)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTestStationsBindingSource)).BeginInit();
			this.panelTestStations.SuspendLayout();
			this.tabPageComputerCheck.SuspendLayout();
			this.panelComputerCheck.SuspendLayout();
			this.panelBottom.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPageRepository);
			this.tabControl1.Controls.Add(this.tabPageDelivery);
			this.tabControl1.Controls.Add(this.tabPageTestStations);
			this.tabControl1.Controls.Add(this.tabPageComputerCheck);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// tabPageRepository
			// 
			this.tabPageRepository.Controls.Add(this.dataGridView1);
			this.tabPageRepository.Controls.Add(this.panelRepositoryButtons);
			resources.ApplyResources(this.tabPageRepository, "tabPageRepository");
			this.tabPageRepository.Name = "tabPageRepository";
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToOrderColumns = true;
			this.dataGridView1.AutoGenerateColumns = false;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
				this.colTestKey,
				this.colStudentName,
				this.colClass,
				this.colSchoolYear,
				this.colName});
			this.dataGridView1.ContextMenuStrip = this.contextMenuGrid;
			this.dataGridView1.DataSource = this.bindingSourceFiles;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = SystemColors.Window;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			dataGridViewCellStyle1.ForeColor = Color.FromArgb(32, 31, 53);
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
			this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dataGridView1.EnableHeadersVisualStyles = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// 
			// colTestKey
			// 
			this.colTestKey.DataPropertyName = "TestKey";
			resources.ApplyResources(this.colTestKey, "colTestKey");
			this.colTestKey.Name = "colTestKey";
			this.colTestKey.ReadOnly = true;
			// 
			// colStudentName
			// 
			this.colStudentName.DataPropertyName = "StudentName";
			resources.ApplyResources(this.colStudentName, "colStudentName");
			this.colStudentName.Name = "colStudentName";
			this.colStudentName.ReadOnly = true;
			// 
			// colClass
			// 
			this.colClass.DataPropertyName = "Class";
			resources.ApplyResources(this.colClass, "colClass");
			this.colClass.Name = "colClass";
			this.colClass.ReadOnly = true;
			// 
			// colSchoolYear
			// 
			this.colSchoolYear.DataPropertyName = "SchoolYear";
			resources.ApplyResources(this.colSchoolYear, "colSchoolYear");
			this.colSchoolYear.Name = "colSchoolYear";
			this.colSchoolYear.ReadOnly = true;
			// 
			// colName
			// 
			this.colName.DataPropertyName = "Name";
			resources.ApplyResources(this.colName, "colName");
			this.colName.Name = "colName";
			this.colName.ReadOnly = true;
			// 
			// contextMenuGrid
			// 
			this.contextMenuGrid.Items.AddRange(new ToolStripItem[] {
				this.refreshToolStripMenuItem});
			this.contextMenuGrid.Name = "contextMenuGrid";
			resources.ApplyResources(this.contextMenuGrid, "contextMenuGrid");
			// 
			// refreshToolStripMenuItem
			// 
			this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
			resources.ApplyResources(this.refreshToolStripMenuItem, "refreshToolStripMenuItem");
			this.refreshToolStripMenuItem.Click += new EventHandler(this.refreshToolStripMenuItem_Click);
			// 
			// bindingSourceFiles
			// 
			this.bindingSourceFiles.DataSource = typeof(TestSet);
			// 
			// panelRepositoryButtons
			// 
			this.panelRepositoryButtons.Controls.Add(this.btnDistributeSelected);
			this.panelRepositoryButtons.Controls.Add(this.btnExportTests);
			this.panelRepositoryButtons.Controls.Add(this.btnImportTests);
			this.panelRepositoryButtons.Controls.Add(this.btnImportTutorial);
			this.panelRepositoryButtons.Controls.Add(this.cbxDeleteExistingTestSets);
			this.panelRepositoryButtons.Controls.Add(this.btnDownloadTutorial);
			this.panelRepositoryButtons.Controls.Add(this.btnCachingBatch);
			resources.ApplyResources(this.panelRepositoryButtons, "panelRepositoryButtons");
			this.panelRepositoryButtons.Name = "panelRepositoryButtons";
			// 
			// btnDistributeSelected
			// 
			resources.ApplyResources(this.btnDistributeSelected, "btnDistributeSelected");
			this.btnDistributeSelected.Name = "btnDistributeSelected";
			this.btnDistributeSelected.UseVisualStyleBackColor = true;
			this.btnDistributeSelected.Click += new EventHandler(this.btnDistributeSelected_Click);
			// 
			// btnExportTests
			// 
			resources.ApplyResources(this.btnExportTests, "btnExportTests");
			this.btnExportTests.Name = "btnExportTests";
			this.btnExportTests.Click += new EventHandler(this.btnExportTests_Click);
			// 
			// btnImportTests
			// 
			resources.ApplyResources(this.btnImportTests, "btnImportTests");
			this.btnImportTests.Name = "btnImportTests";
			this.btnImportTests.Click += new EventHandler(this.btnImportTests_Click);
			// 
			// btnImportTutorial
			// 
			resources.ApplyResources(this.btnImportTutorial, "btnImportTutorial");
			this.btnImportTutorial.Name = "btnImportTutorial";
			this.btnImportTutorial.Click += new EventHandler(this.btnImportTutorial_Click);
			// 
			// cbxDeleteExistingTestSets
			// 
			resources.ApplyResources(this.cbxDeleteExistingTestSets, "cbxDeleteExistingTestSets");
			this.cbxDeleteExistingTestSets.Checked = true;
			this.cbxDeleteExistingTestSets.CheckState = CheckState.Checked;
			this.cbxDeleteExistingTestSets.Name = "cbxDeleteExistingTestSets";
			// 
			// btnDownloadTutorial
			// 
			resources.ApplyResources(this.btnDownloadTutorial, "btnDownloadTutorial");
			this.btnDownloadTutorial.Name = "btnDownloadTutorial";
			this.btnDownloadTutorial.Click += new EventHandler(this.btnDownloadTutorial_Click);
			// 
			// btnCachingBatch
			// 
			resources.ApplyResources(this.btnCachingBatch, "btnCachingBatch");
			this.btnCachingBatch.Name = "btnCachingBatch";
			this.btnCachingBatch.Click += new EventHandler(this.btnCachingBatch_Click);
			// 
			// tabPageDelivery
			// 
			this.tabPageDelivery.Controls.Add(this.dataGridView2);
			this.tabPageDelivery.Controls.Add(this.panelDeliveryButtons);
			resources.ApplyResources(this.tabPageDelivery, "tabPageDelivery");
			this.tabPageDelivery.Name = "tabPageDelivery";
			// 
			// dataGridView2
			// 
			this.dataGridView2.AllowUserToAddRows = false;
			this.dataGridView2.AllowUserToDeleteRows = false;
			this.dataGridView2.AllowUserToOrderColumns = true;
			this.dataGridView2.AutoGenerateColumns = false;
			this.dataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView2.Columns.AddRange(new DataGridViewColumn[] {
				this.colDeliveryTestKey,
				this.colDeliveryStudentName,
				this.colDeliveryClass,
				this.colDeliverySchoolYear,
				this.colDeliveryInfo,
				this.colDeliveryState,
				this.colDateStarted,
				this.colDateEnded,
				this.colDeliveryName});
			this.dataGridView2.ContextMenuStrip = this.contextMenuGrid;
			this.dataGridView2.DataSource = this.bindingSourceDelivery;
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Window;
			dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			dataGridViewCellStyle2.ForeColor = Color.FromArgb(32, 31, 53);
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			this.dataGridView2.DefaultCellStyle = dataGridViewCellStyle2;
			resources.ApplyResources(this.dataGridView2, "dataGridView2");
			this.dataGridView2.EditMode = DataGridViewEditMode.EditProgrammatically;
			this.dataGridView2.EnableHeadersVisualStyles = false;
			this.dataGridView2.Name = "dataGridView2";
			this.dataGridView2.ReadOnly = true;
			this.dataGridView2.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView2.SelectionChanged += new EventHandler(this.dataGridView2_SelectionChanged);
			// 
			// colDeliveryTestKey
			// 
			this.colDeliveryTestKey.DataPropertyName = "TestKey";
			resources.ApplyResources(this.colDeliveryTestKey, "colDeliveryTestKey");
			this.colDeliveryTestKey.Name = "colDeliveryTestKey";
			this.colDeliveryTestKey.ReadOnly = true;
			// 
			// colDeliveryStudentName
			// 
			this.colDeliveryStudentName.DataPropertyName = "StudentName";
			resources.ApplyResources(this.colDeliveryStudentName, "colDeliveryStudentName");
			this.colDeliveryStudentName.Name = "colDeliveryStudentName";
			this.colDeliveryStudentName.ReadOnly = true;
			// 
			// colDeliveryClass
			// 
			this.colDeliveryClass.DataPropertyName = "Class";
			resources.ApplyResources(this.colDeliveryClass, "colDeliveryClass");
			this.colDeliveryClass.Name = "colDeliveryClass";
			this.colDeliveryClass.ReadOnly = true;
			// 
			// colDeliverySchoolYear
			// 
			this.colDeliverySchoolYear.DataPropertyName = "SchoolYear";
			resources.ApplyResources(this.colDeliverySchoolYear, "colDeliverySchoolYear");
			this.colDeliverySchoolYear.Name = "colDeliverySchoolYear";
			this.colDeliverySchoolYear.ReadOnly = true;
			// 
			// colDeliveryInfo
			// 
			this.colDeliveryInfo.DataPropertyName = "DeliveryInfo";
			resources.ApplyResources(this.colDeliveryInfo, "colDeliveryInfo");
			this.colDeliveryInfo.Name = "colDeliveryInfo";
			this.colDeliveryInfo.ReadOnly = true;
			// 
			// colDeliveryState
			// 
			this.colDeliveryState.DataPropertyName = "DeliveryState";
			resources.ApplyResources(this.colDeliveryState, "colDeliveryState");
			this.colDeliveryState.Name = "colDeliveryState";
			this.colDeliveryState.ReadOnly = true;
			// 
			// colDateStarted
			// 
			this.colDateStarted.DataPropertyName = "DateStarted";
			resources.ApplyResources(this.colDateStarted, "colDateStarted");
			this.colDateStarted.Name = "colDateStarted";
			this.colDateStarted.ReadOnly = true;
			// 
			// colDateEnded
			// 
			this.colDateEnded.DataPropertyName = "DateEnded";
			resources.ApplyResources(this.colDateEnded, "colDateEnded");
			this.colDateEnded.Name = "colDateEnded";
			this.colDateEnded.ReadOnly = true;
			// 
			// colDeliveryName
			// 
			this.colDeliveryName.DataPropertyName = "Name";
			resources.ApplyResources(this.colDeliveryName, "colDeliveryName");
			this.colDeliveryName.Name = "colDeliveryName";
			this.colDeliveryName.ReadOnly = true;
			// 
			// bindingSourceDelivery
			// 
			this.bindingSourceDelivery.DataSource = typeof(TestSet);
			// 
			// panelDeliveryButtons
			// 
			this.panelDeliveryButtons.Controls.Add(this.ccbShowTestSetsInOuput);
			this.panelDeliveryButtons.Controls.Add(this.btnCollectTests);
			this.panelDeliveryButtons.Controls.Add(this.btnSendTests);
			this.panelDeliveryButtons.Controls.Add(this.btnImportResults);
			this.panelDeliveryButtons.Controls.Add(this.btnExportExecutedTests);
			resources.ApplyResources(this.panelDeliveryButtons, "panelDeliveryButtons");
			this.panelDeliveryButtons.Name = "panelDeliveryButtons";
			// 
			// ccbShowTestSetsInOuput
			// 
			resources.ApplyResources(this.ccbShowTestSetsInOuput, "ccbShowTestSetsInOuput");
			this.ccbShowTestSetsInOuput.Checked = true;
			this.ccbShowTestSetsInOuput.CheckState = CheckState.Checked;
			this.ccbShowTestSetsInOuput.Name = "ccbShowTestSetsInOuput";
			this.ccbShowTestSetsInOuput.UseVisualStyleBackColor = true;
			this.ccbShowTestSetsInOuput.CheckedChanged += new EventHandler(this.ccbShowTestSetsInOuput_CheckedChanged);
			// 
			// btnCollectTests
			// 
			resources.ApplyResources(this.btnCollectTests, "btnCollectTests");
			this.btnCollectTests.Name = "btnCollectTests";
			this.btnCollectTests.UseVisualStyleBackColor = true;
			this.btnCollectTests.Click += new EventHandler(this.btnCollectTests_Click);
			// 
			// btnSendTests
			// 
			resources.ApplyResources(this.btnSendTests, "btnSendTests");
			this.btnSendTests.Name = "btnSendTests";
			this.btnSendTests.Click += new EventHandler(this.btnSendTests_Click);
			// 
			// btnImportResults
			// 
			resources.ApplyResources(this.btnImportResults, "btnImportResults");
			this.btnImportResults.Name = "btnImportResults";
			this.btnImportResults.Click += new EventHandler(this.btnImportResults_Click);
			// 
			// btnExportExecutedTests
			// 
			resources.ApplyResources(this.btnExportExecutedTests, "btnExportExecutedTests");
			this.btnExportExecutedTests.Name = "btnExportExecutedTests";
			this.btnExportExecutedTests.Click += new EventHandler(this.btnExportExecutedTests_Click);
			// 
			// tabPageTestStations
			// 
			this.tabPageTestStations.BackColor = SystemColors.Control;
			this.tabPageTestStations.Controls.Add(this.dataGridViewTestStations);
			this.tabPageTestStations.Controls.Add(this.panelTestStations);
			resources.ApplyResources(this.tabPageTestStations, "tabPageTestStations");
			this.tabPageTestStations.Name = "tabPageTestStations";
			// 
			// dataGridViewTestStations
			// 
			this.dataGridViewTestStations.AutoGenerateColumns = false;
			this.dataGridViewTestStations.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridViewTestStations.Columns.AddRange(new DataGridViewColumn[] {
				this.colTestStationId,
				this.colTestStationName});
			this.dataGridViewTestStations.ContextMenuStrip = this.contextMenuGrid;
			this.dataGridViewTestStations.DataSource = this.gridTestStationsBindingSource;
			resources.ApplyResources(this.dataGridViewTestStations, "dataGridViewTestStations");
			this.dataGridViewTestStations.EnableHeadersVisualStyles = false;
			this.dataGridViewTestStations.Name = "dataGridViewTestStations";
			this.dataGridViewTestStations.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dataGridViewTestStations.CellValidating += new DataGridViewCellValidatingEventHandler(this.TestStationsTab_CellValidating);
			// 
			// colTestStationId
			// 
			this.colTestStationId.DataPropertyName = Consts.DataAccessColumnResourceId;
			resources.ApplyResources(this.colTestStationId, "colTestStationId");
			this.colTestStationId.Name = "colTestStationId";
			// 
			// colTestStationName
			// 
			this.colTestStationName.DataPropertyName = "Path";
			resources.ApplyResources(this.colTestStationName, "colTestStationName");
			this.colTestStationName.Name = "colTestStationName";
			// 
			// gridTestStationsBindingSource
			// 
			this.gridTestStationsBindingSource.DataSource = typeof(TestStation);
			// 
			// panelTestStations
			// 
			this.panelTestStations.BackColor = SystemColors.Control;
			this.panelTestStations.Controls.Add(this.btnSaveTestStations);
			resources.ApplyResources(this.panelTestStations, "panelTestStations");
			this.panelTestStations.Name = "panelTestStations";
			// 
			// btnSaveTestStations
			// 
			resources.ApplyResources(this.btnSaveTestStations, "btnSaveTestStations");
			this.btnSaveTestStations.Name = "btnSaveTestStations";
			this.btnSaveTestStations.UseVisualStyleBackColor = true;
			this.btnSaveTestStations.Click += new EventHandler(this.btnSaveTestStations_Click);
			// 
			// tabPageComputerCheck
			// 
			this.tabPageComputerCheck.Controls.Add(this.webBrowser1);
			this.tabPageComputerCheck.Controls.Add(this.panelComputerCheck);
			resources.ApplyResources(this.tabPageComputerCheck, "tabPageComputerCheck");
			this.tabPageComputerCheck.Name = "tabPageComputerCheck";
			this.tabPageComputerCheck.UseVisualStyleBackColor = true;
			// 
			// webBrowser1
			// 
			resources.ApplyResources(this.webBrowser1, "webBrowser1");
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.Url = new Uri("", UriKind.Relative);
			// 
			// panelComputerCheck
			// 
			this.panelComputerCheck.BackColor = SystemColors.Control;
			this.panelComputerCheck.Controls.Add(this.btnCheckAdvanced);
			resources.ApplyResources(this.panelComputerCheck, "panelComputerCheck");
			this.panelComputerCheck.Name = "panelComputerCheck";
			// 
			// btnCheckAdvanced
			// 
			resources.ApplyResources(this.btnCheckAdvanced, "btnCheckAdvanced");
			this.btnCheckAdvanced.Name = "btnCheckAdvanced";
			this.btnCheckAdvanced.UseVisualStyleBackColor = true;
			this.btnCheckAdvanced.Click += new EventHandler(this.btnCheckAdvanced_Click);
			// 
			// panelBottom
			// 
			resources.ApplyResources(this.panelBottom, "panelBottom");
			this.panelBottom.Controls.Add(this.lnkGoToHelp);
			this.panelBottom.Controls.Add(this.btnLogin);
			this.panelBottom.Controls.Add(this.btnExitApplication);
			this.panelBottom.Controls.Add(this.lblVersion);
			this.panelBottom.Name = "panelBottom";
			// 
			// lnkGoToHelp
			// 
			resources.ApplyResources(this.lnkGoToHelp, "lnkGoToHelp");
			this.lnkGoToHelp.Name = "lnkGoToHelp";
			this.lnkGoToHelp.TabStop = true;
			this.lnkGoToHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkGoToHelp_LinkClicked);
			// 
			// btnLogin
			// 
			resources.ApplyResources(this.btnLogin, "btnLogin");
			this.btnLogin.Name = "btnLogin";
			this.btnLogin.Click += new EventHandler(this.btnLogin_Click);
			// 
			// btnExitApplication
			// 
			resources.ApplyResources(this.btnExitApplication, "btnExitApplication");
			this.btnExitApplication.Name = "btnExitApplication";
			this.btnExitApplication.Click += new EventHandler(this.btnExitApplication_Click);
			// 
			// lblVersion
			// 
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.Name = "lblVersion";
			// 
			// openFileDialog1
			// 
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			this.openFileDialog1.Multiselect = true;
			// 
			// folderBrowserDialog1
			// 
			resources.ApplyResources(this.folderBrowserDialog1, "folderBrowserDialog1");
			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.DataPropertyName = "Class";
			resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			// 
			// workerCheckMessages
			// 
			this.workerCheckMessages.WorkerSupportsCancellation = true;
			this.workerCheckMessages.DoWork += new DoWorkEventHandler(this.workerCheckMessages_DoWork);
			this.workerCheckMessages.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.workerCheckMessages_RunWorkerCompleted);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new ToolStripItem[] {
				this.toolStripStatusLabel1});
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Name = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
			// 
			// AppSettingsForm
			// 
			this.AcceptButton = this.btnExitApplication;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.panelBottom);
			this.Controls.Add(this.tabControl1);
			this.KeyPreview = true;
			this.Name = "AppSettingsForm";
			this.FormClosing += new FormClosingEventHandler(this.Form_Closing);
			this.Load += new EventHandler(this.Form_Load);
			this.Shown += new EventHandler(this.AppSettingsForm_Shown);
			this.KeyDown += new KeyEventHandler(this.AppSettingsForm_KeyDown);
			this.tabControl1.ResumeLayout(false);
			this.tabPageRepository.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.contextMenuGrid.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceFiles)).EndInit();
			this.panelRepositoryButtons.ResumeLayout(false);
			this.tabPageDelivery.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceDelivery)).EndInit();
			this.panelDeliveryButtons.ResumeLayout(false);
			this.panelDeliveryButtons.PerformLayout();
			this.tabPageTestStations.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewTestStations)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridTestStationsBindingSource)).EndInit();
			this.panelTestStations.ResumeLayout(false);
			this.tabPageComputerCheck.ResumeLayout(false);
			this.panelComputerCheck.ResumeLayout(false);
			this.panelBottom.ResumeLayout(false);
			this.panelBottom.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Raw value from the application configuration, passed unchanged to ProxyClient as the
		/// repository folder. A missing key gives null.
		/// </summary>
		public string RepositoryFolder
		{
			get
			{
				return ConfigurationManager.AppSettings["RepositoryFolder"];
			}
		}

		/// <summary>
		/// Raw configuration value passed to ProxyClient as the delivery folder. A missing key
		/// gives null.
		/// </summary>
		public string DeliveryFolder
		{
			get
			{
				return ConfigurationManager.AppSettings["DeliveryFolder"];
			}
		}

		/// <summary>
		/// Result flag of the last distribution or collection, reset to false before each one
		/// starts.
		/// </summary>
		public bool IsError
		{
			get { return isError; }
			set { isError = value; }
		}

		/// <summary>
		/// Set only after the station file has been read and bound, so closing the form does not
		/// overwrite the file with an empty list after a read failure.
		/// </summary>
		public bool HasTestStationsLoaded
		{
			get { return hasTestStationsLoaded; }
			set { hasTestStationsLoaded = value; }
		}

		/// <summary>
		/// Start-up sequence. Nothing touches files or services until the login dialog returns OK.
		/// </summary>
		private void Form_Load(object sender, EventArgs e)
		{
			//login
			var loginForm = new LoginForm();

			// Any result other than OK, including closing the dialog, closes the form and stops
			// the start-up sequence here.
			if (loginForm.ShowDialog() != DialogResult.OK)
			{
				// login unsuccessfull -> exit application
				Close();
				return;
			}

			// The login state is known only after the dialog, so the download and send buttons are
			// enabled from it before anything else runs.
			UIGridManageButtonStatus();

			// remove former temp dir
			DeleteAllFilesInUnzipFolder();

			// Passing true lets the old-file prompt offer Cancel, and choosing Cancel closes the
			// whole form.
			ReloadSettings(true);

			// Must run before the form can close normally, because Form_Closing saves stations
			// only when this load succeeded.
			ReloadTestStationsFile();

			CheckComputerConfiguration();

			// Starts the background upload last, so its status messages appear after the grids and
			// station list are ready.
			TestUpload();
		}

		/// <summary>
		/// Subscribes to progress and completion before starting, so no early progress report is
		/// missed. The uploader's work runs asynchronously and its events update the status bar.
		/// </summary>
		private void TestUpload()
		{
			var tester = new TestUploader();
			tester.ProgressChanged += TestUploaded_OnProgressChanged;
			tester.Completed += TestUploaded_OnCompleted;

			tester.DoWorkAsync();
		}

		/// <summary>
		/// Leaves the last progress text visible for TestUploadStateUpdateWait milliseconds. The
		/// timer then clears it once.
		/// </summary>
		void TestUploaded_OnCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			var temp = new System.Windows.Forms.Timer();
			temp.Interval = TestUploadStateUpdateWait;
			this.TestUploadStatusUpdateTimer = temp;
			TestUploadStatusUpdateTimer.Tick += TestUploadStatusUpdateTimer_Tick;
			TestUploadStatusUpdateTimer.Start();
		}

		/// <summary>
		/// Picks a status text by appending the state to the resource key prefix MSG_TestUpload_.
		/// It then fills that template with the test number, the count sent and the total.
		/// </summary>
		private void TestUploaded_OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			var state = (TestUploadState)e.UserState;

			toolStripStatusLabel1.Text = string.Format(
				Resources.ResourceManager.GetString("MSG_TestUpload_" + state.State), state.TestNumber, state.TestsSent,
				state.TestsTotal);
		}

		/// <summary>
		/// Clean directory for data
		/// </summary>
		private void DeleteAllFilesInUnzipFolder()
		{
			// Same temporary folder that ImportTests extracts archives into. Removing it at
			// start-up drops leftovers from an import that stopped midway.
			var batchFolder = Path.Combine(AppContext.Current.RepositoryPath, "ArchiveUnzipFoler");

			try
			{
				FileSystemHelper.DeleteAllFiles(batchFolder, SearchOption.AllDirectories);
				// Directory.Delete without recursion succeeds only on an empty folder. The empty
				// catch also covers the folder not existing, so start-up never fails here.
				Directory.Delete(batchFolder);
			}
			catch { }
		}

		/// <summary>
		/// Writes the station list back and clears BatchDownloader's in-memory file cache whenever
		/// the form closes, including a close caused by a cancelled login.
		/// </summary>
		private void Form_Closing(object sender, FormClosingEventArgs e)
		{
			if (HasTestStationsLoaded)
				SaveTestStationsFile();

			BatchDownloader.ClearMemoryFileCache();
		}

		/// <summary>
		/// Close application
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnExitApplication_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Lets the user pick one batch from the web service's list for this school, then downloads
		/// it through GetBatch. The delete option comes from the repository tab's checkbox.
		/// </summary>
		private void btnCachingBatch_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			if (!AppContext.Current.IsUserLogged)
				return;

			var service = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutHigh);
			GetBatchListForSchoolClient_Result batchResultTemp = null;
			try
			{
				// The login is parsed as a long. A non-numeric login throws FormatException, which
				// the catch below reports as a download error.
				var result = service.GetBatchListForSchool(null, long.Parse(AppContext.Current.CurrentUser.Login));
				// An empty list is reported as an error and ends the action before any selector
				// opens.
				if (result.Length == 0)
				{
					AppMessageBox.Show(this, Resources.MSG_ErrorDownloadBatch_NoBatches, Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				var selector = new BatchSelectorSimple(result);
				if (selector.ShowDialog() == DialogResult.OK)
				{
					batchResultTemp = selector.SelectedBatch;
				}
			}
			catch (Exception ex)
			{
				LogManager.Error("DownloadAndProcessBatch", ex);

				AppMessageBox.Show(this, string.Format(Resources.MSG_ErrorDownloadBatch, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Stays null when the selector is cancelled, so nothing is downloaded in that case.
			if (batchResultTemp != null)
			{
				GetBatch(batchResultTemp, cbxDeleteExistingTestSets.Checked);
			}
		}

		/// <summary>
		/// Logs the exception, then chooses the detail text shown in the {1} slot of the messages
		/// format by searching the exception message for known substrings. The first match wins, in
		/// the order shown.
		/// </summary>
		private void ProcessFailure(string logText, string messages, Exception ex)
		{
			LogManager.Error(logText, ex);
			if (ex.Message.Contains(ErrorMessageStrings.WcfLimitExceeded) || ex.Message.Contains(ErrorMessageStrings.ZipSourceFileMaxedOut))
			{
				AppMessageBox.Show(this, string.Format(messages, Environment.NewLine, Resources.MSG_ErrorDownloadBatch_MultipleSimultaneousDownloadsForbidden), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (ex.Message.Contains(ErrorMessageStrings.WcfSocketNotRespondding))
			{
				AppMessageBox.Show(this, string.Format(messages, Environment.NewLine, Resources.MSG_ErrorDownloadBatch_TimeOut), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else if (ex.Message.Contains(ErrorMessageStrings.XmlCannotimportedTryAgain))
			{
				AppMessageBox.Show(this, string.Format(messages, Environment.NewLine, Resources.MSG_ErrorDownloadBatch_XmlError), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
			{
				// With no known substring, both placeholders are filled with empty strings, so the
				// user sees only the general message.
				AppMessageBox.Show(this, string.Format(messages, string.Empty, string.Empty), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btnDownloadTutorial_Click(object sender, EventArgs e)
		{
			DownloadTutorial();
		}

		private void refreshToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ReloadSettings();
		}

		/// <summary>
		/// KeyPreview on the form lets this handler see the key from any control. F5 with Alt or
		/// Ctrl held is ignored.
		/// </summary>
		private void AppSettingsForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (!e.Alt && !e.Control && e.KeyCode == Keys.F5)
			{
				ReloadSettings();
			}
		}

		/// <summary>
		/// The confirmation wording depends on the delete checkbox, and the default button is No.
		/// The file dialog opens only after a Yes.
		/// </summary>
		private void btnImportTutorial_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			if (cbxDeleteExistingTestSets.Checked)
			{
					if(
						AppMessageBox.Show(this, Resources.MSG_ConfirmImportBatchesDelete,
							Resources.MSG_ConfirmImportBatches_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return;
			}
			else
			{
				if (
					AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmImportBatches, Environment.NewLine),
						Resources.MSG_ConfirmImportBatches_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return;
			}
			
			// The shared open-file dialog is reused by three actions, so each one sets its own
			// filter before showing it. Multiselect is on, so several files can be imported at
			// once.
			openFileDialog1.Filter = Resources.OpenFileDialogFileFilterLopc;
			if (openFileDialog1.ShowDialog() == DialogResult.OK && openFileDialog1.FileNames != null && openFileDialog1.FileNames.Length > 0)
			{
				ImportTutorial(openFileDialog1.FileNames);
			}
		}

		/// <summary>
		/// Same confirm-then-choose flow as the tutorial import, but with the test-archive filter.
		/// The files go to ImportTests.
		/// </summary>
		private void btnImportTests_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			if (cbxDeleteExistingTestSets.Checked)
			{
				if (
					AppMessageBox.Show(this, Resources.MSG_ConfirmImportTestsDelete,
						Resources.MSG_ConfirmImportTests_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return;
			}
			else
			{
				if (
					AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmImportTests, Environment.NewLine),
						Resources.MSG_ConfirmImportTests_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return;
			}

			openFileDialog1.Filter = Resources.OpenFileDialogFileFilterLotc;
			if (openFileDialog1.ShowDialog() == DialogResult.OK && openFileDialog1.FileNames != null && openFileDialog1.FileNames.Length > 0)
			{
				ImportTests(openFileDialog1.FileNames);
			}
		}

		/// <summary>
		/// Folder first, then confirmation. Only UnauthorizedAccessException is caught here, and
		/// other failures are handled inside ExportTests.
		/// </summary>
		private void btnExportTests_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				if (
					AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmExportTestSets, Environment.NewLine),
						Resources.MSG_ConfirmExportTestSets_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					try
					{
						ExportTests(folderBrowserDialog1.SelectedPath);
					}
					catch (UnauthorizedAccessException ex)
					{
						LogManager.Error("Export Error", ex);
						AppMessageBox.Show(this, string.Format(Resources.EXC_ErrorExportingTestSets, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// Same flow as btnExportTests_Click, but it zips the selected rows of the delivery grid.
		/// </summary>
		private void btnExportExecutedTests_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				if (
					AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmExportTestSets, Environment.NewLine),
						Resources.MSG_ConfirmExportTestSets_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					try
					{
						ExportExecutedTests(folderBrowserDialog1.SelectedPath);
					}
					catch (UnauthorizedAccessException ex)
					{
						LogManager.Error("Export Error", ex);
						AppMessageBox.Show(this, string.Format(Resources.EXC_ErrorExportingTestSets, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		/// <summary>
		/// The confirmation shows how many delivery rows are selected. The grids are reloaded
		/// afterwards so sent files show their new state.
		/// </summary>
		private void btnSendTests_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			if (!AppContext.Current.IsUserLogged)
				return;

			if (AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmSendTests, dataGridView2.SelectedRows.Count),
				Resources.MSG_Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) ==
				DialogResult.Yes)
			{
				SendTests();
				ReloadSettings();
			}
		}

		private void dataGridView2_SelectionChanged(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();
		}

		/// <summary>
		/// The grids are refreshed whatever the login dialog returns, and the button states follow
		/// the resulting login state.
		/// </summary>
		private void btnLogin_Click(object sender, EventArgs e)
		{
			var loginForm = new LoginForm();

			loginForm.ShowDialog();
			UIGridManageButtonStatus();
			ReloadSettings();
		}

		private void btnSaveTestStations_Click(object sender, EventArgs e)
		{
			SaveTestStationsFile();
		}

		/// <summary>
		/// The result dialog is shown even when DistributeFiles fails, and then it receives empty
		/// texts. This action does not reload the grids.
		/// </summary>
		private void btnDistributeSelected_Click(object sender, EventArgs e)
		{
			IsError = false;
			if (
				AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmDistributeTests, Environment.NewLine), Resources.MSG_ConfirmDistributeTests_Title,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				string message;
				string text;
				DistributeFiles(out message, out text);

				var info = new DistributeTestsInfo(message, text);
				if (info.ShowDialog() == DialogResult.OK)
				{
					info.Close();
				}
			}
		}

		/// <summary>
		/// Unlike distribution, collection is followed by ReloadSettings, because collected files
		/// change the delivery grid.
		/// </summary>
		private void btnCollectTests_Click(object sender, EventArgs e)
		{
			IsError = false;
			if (
				AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmCollectTests, Environment.NewLine), Resources.MSG_ConfirmCollectTests_Title,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				string message;
				string text;
				CollectFiles(out message, out text);

				var info = new CollectTestsInfo(message, text);
				if (info.ShowDialog() == DialogResult.OK)
				{
					info.Close();
				}
				ReloadSettings();
			}
		}

		/// <summary>
		/// Every tab switch writes the station grid to its file, so edits are kept without pressing
		/// the save button.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			SaveTestStationsFile();
		}

		/// <summary>
		/// Checks only column 0, the station id column. The formatted value is tested against the
		/// other rows; for a duplicate it warns and sets Cancel, which keeps the user in the cell
		/// until it is changed.
		/// </summary>
		private void TestStationsTab_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			var list = (List<TestStation>)gridTestStationsBindingSource.DataSource;
			List<TestStation> testStations = list;
			var group = new TestStationsGroup(testStations);
			if (e.ColumnIndex == 0 && !group.IsCorrectTestStationId(e.FormattedValue.ToString(), e.RowIndex))
			{
				AppMessageBox.Show(this, StringHelper.Format(Resources.MSG_InfoDuplicateTestStations),
					Resources.MSG_InfoDuplicateTestStations_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				e.Cancel = true;
			}
		}

		private void btnCheckAdvanced_Click(object sender, EventArgs e)
		{
			CheckComputerConfiguration();
		}

		private void lnkGoToHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenHelp();
		}

		/// <summary>
		/// Download needs a login, export of executed tests needs at least one selected delivery
		/// row, and sending needs both.
		/// </summary>
		private void UIGridManageButtonStatus()
		{
			btnCachingBatch.Enabled = AppContext.Current.IsUserLogged;
			btnExportExecutedTests.Enabled = dataGridView2.RowCount > 0 && dataGridView2.SelectedRows.Count > 0;
			btnSendTests.Enabled = AppContext.Current.IsUserLogged && dataGridView2.RowCount > 0 && dataGridView2.SelectedRows.Count > 0;
		}



		/// <summary>
		/// Runs the old-file prompt before reloading, so files deleted there are gone from the
		/// grids. The indexes 5 and 8 are passed on to TestSet.GetListOfTestSetFiles.
		/// </summary>
		private void ReloadSettings(bool preload = false)
		{
			ClearFiles(preload, 5, 8);
			ReloadRepositoryDataFiles();
			ReloadDeliveryDataFiles();
		}

		/// <summary>
		/// Rebuilds the repository grid from the headers of the files in the repository path. The
		/// DataTable replaces the grid's data source, so grid selections map to DataRowView items.
		/// </summary>
		private void ReloadRepositoryDataFiles()
		{
			try
			{
				IList<DataXmlHeader> headers = GetRepositoryFilesData();

				// FileName and TestCampaignContainerId have no visible grid column. Export and
				// distribution read them back through the selected rows.
				var dt = new DataTable();
				dt.Columns.Add("TestKey", typeof(string));
				dt.Columns.Add("StudentName", typeof(string));
				dt.Columns.Add("Name", typeof(string));
				dt.Columns.Add("Class", typeof(string));
				dt.Columns.Add("SchoolYear", typeof(string));
				dt.Columns.Add("FileName", typeof(string));
				dt.Columns.Add("TestCampaignContainerId", typeof(long));

				foreach (DataXmlHeader header in headers)
				{
					try
					{
						var row = dt.NewRow();
						row["TestKey"] = header.TestKey;
						row["StudentName"] = header.StudentName;
						row["Name"] = header.Name;
						row["Class"] = header.Class;
						row["SchoolYear"] = header.SchoolYear;
						row["FileName"] = header.FileName;
						row[TestCampaignContainerIdColumnName] = header.TestCampaignContainerId;

						dt.Rows.Add(row);
					}
					catch (Exception ex)
					{
						// A header that cannot fill a row is logged and skipped, so one bad file
						// does not empty the grid.
						LogManager.ErrorFormat(ex, "There was problem with file {0}", header.TestKey);
					}
				}
				dataGridView1.DataSource = dt;
			}
			catch (Exception ex)
			{
				LogManager.Error("ViewBatches", ex);
				AppMessageBox.Show(this, string.Format(Resources.EXC_ReadingTestSetsFailedWithMessage, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Builds the delivery grid in the same way, with dates, delivery state, error state and PC
		/// name added. The checkbox value goes to GetDeliveryFilesData.
		/// </summary>
		private void ReloadDeliveryDataFiles()
		{
			try
			{
				var headers =
					GetDeliveryFilesData(ccbShowTestSetsInOuput.Checked);

				var dt = new DataTable();
				dt.Columns.Add("TestKey", typeof(string));
				dt.Columns.Add("StudentName", typeof(string));
				dt.Columns.Add("Name", typeof(string));
				dt.Columns.Add("Class", typeof(string));
				dt.Columns.Add("SchoolYear", typeof(string));
				dt.Columns.Add("FileName", typeof(string));
				dt.Columns.Add("DateStarted", typeof(DateTime));
				dt.Columns.Add("DateEnded", typeof(DateTime));
				dt.Columns.Add("DeliveryState", typeof(string));
				dt.Columns.Add("DeliveryErrorState", typeof(string));
				dt.Columns.Add("PCName", typeof(string));
				dt.Columns.Add(TestCampaignContainerIdColumnName, typeof(long));

				foreach (var header in headers)
				{
					try
					{
						var row = dt.NewRow();
						row["TestKey"] = header.TestKey;
						row["StudentName"] = header.StudentName;
						row["Name"] = header.Name;
						row["Class"] = header.Class;
						row["SchoolYear"] = header.SchoolYear;
						row["FileName"] = header.FileName;
						row["DateStarted"] = header.DateStarted;
						row["DateEnded"] = header.DateEnded;
						row["DeliveryState"] = header.DeliveryState.ToString();
						row["DeliveryErrorState"] = header.DeliveryErrorState;
						row["PCName"] = header.PcName;
						row[TestCampaignContainerIdColumnName] = header.TestCampaignContainerId;

						dt.Rows.Add(row);
					}
					catch (Exception ex)
					{
						LogManager.ErrorFormat(ex, "There was problem with file {0}", header.TestKey);
					}
				}
				dataGridView2.DataSource = dt;
			}
			catch (Exception ex)
			{
				LogManager.Error("SentData Failure", ex);
				AppMessageBox.Show(this, string.Format(Resources.EXC_ReadingSentTestSetsFailedWithMessage, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Gathers the test-set files that GetListOfTestSetFiles returns for each index, in both
		/// the repository and the delivery paths. It asks the user once and deletes them on Yes.
		/// With closeOnCancel a third choice, Cancel, closes the form.
		/// </summary>
		private void ClearFiles(bool closeOnCancel, params int[] selectedIndexes)
		{
			// No indexes, or no matching files below, means no prompt at all.
			if (selectedIndexes == null || selectedIndexes.Length == 0)
				return;

			var testFilesInfoText = new StringBuilder();

			var repositorySearchPatterns = new List<string>(selectedIndexes.Length);
			var deliverySearchPatterns = new List<string>(selectedIndexes.Length);
			foreach (int index in selectedIndexes)
			{
				var repositoryFilesToDelete =
					(List<string>)TestSet.GetListOfTestSetFiles(AppContext.Current.RepositoryPath, SearchOption.AllDirectories, index);
				var deliveryFilesToDelete =
					(List<string>)TestSet.GetListOfTestSetFiles(AppContext.Current.DeliveryPath, SearchOption.AllDirectories, index);

				if (repositoryFilesToDelete.Count > 0)
					repositoryFilesToDelete.ForEach(file => repositorySearchPatterns.Add(file));
				if (deliveryFilesToDelete.Count > 0)
					deliveryFilesToDelete.ForEach(file => deliverySearchPatterns.Add(file));
			}

			// For example, 3 repository files and 0 delivery files give a prompt with only the
			// repository count line.
			if (repositorySearchPatterns.Count + deliverySearchPatterns.Count == 0)
				return;

			if (repositorySearchPatterns.Count > 0)
				testFilesInfoText.AppendFormat(Resources.MSG_N_CountOfRepositoryTestSets, Environment.NewLine, repositorySearchPatterns.Count);
			if (deliverySearchPatterns.Count > 0)
				testFilesInfoText.AppendFormat(Resources.MSG_N_CountOfDeliveryTestSets, Environment.NewLine, deliverySearchPatterns.Count);
			// The intro text is inserted at the front after the count lines are appended, so the
			// message reads intro, counts, then the delete question.
			testFilesInfoText.Insert(0, string.Format(Resources.MSG_N_CountOfOldTestsInfo, Environment.NewLine));

			testFilesInfoText.AppendFormat(Resources.MSG_N_CountOfOldTestsDelete, Environment.NewLine);

			// Yes is the default button here, unlike the import confirmations.
			var result = AppMessageBox.Show(this, testFilesInfoText.ToString(), Resources.MSG_N_CountOfOldTestsTitle,
				closeOnCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1);

			// Deletion failures are added up across both lists. A total of 0 gives the OK message,
			// and any other total is shown in the error message.
			if (result == DialogResult.Yes)
			{
				int countFailed = DeleteFiles(repositorySearchPatterns);
				countFailed += DeleteFiles(deliverySearchPatterns);

				if (countFailed == 0)
					AppMessageBox.Show(this, Resources.MSG_N_CountOfOldTestsOK, Resources.MSG_OK, MessageBoxButtons.OK, MessageBoxIcon.Information);
				else
					AppMessageBox.Show(this, string.Format(Resources.MSG_N_CountOfOldTestsError, countFailed), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// No keeps the files and continues. Cancel only closes the form when it was offered.
			if (result == DialogResult.Cancel)
				if (closeOnCancel)
					Close();
		}

		/// <summary>
		/// Deletes each path on its own and counts failures instead of stopping. For example, 4
		/// paths with 1 locked file return 1 and delete the other 3.
		/// </summary>
		private int DeleteFiles(IList<string> searchPatterns)
		{
			int countFailed = 0;
			var fileToDelete = string.Empty;
			foreach (var pattern in searchPatterns)
			{
				try
				{
					fileToDelete = pattern;
					File.Delete(fileToDelete);
				}
				catch (Exception ex)
				{
					countFailed++;
					LogManager.ErrorFormat(ex, "File to delete: \"{0}\"", fileToDelete);
				}
			}
			return countFailed;
		}

		private IList<DataXmlHeader> GetDeliveryFilesData(bool useCCBData)
		{
			return TestSetUtil.CreateList(AppContext.Current.DeliveryPath, true, useCCBData);
		}

		private IList<DataXmlHeader> GetRepositoryFilesData()
		{
			return TestSetUtil.CreateList(AppContext.Current.RepositoryPath, false, false);
		}

		private IList<DataXmlHeader> GetInProcessFilesData()
		{
			return TestSetUtil.CreateList(AppContext.Current.InProcessPath, false, false);
		}

		/// <summary>
		/// Zips the files behind the selected delivery rows into ExportedExecutedTests.zip in the
		/// chosen folder. An empty folder or an empty selection does nothing.
		/// </summary>
		private void ExportExecutedTests(string folder)
		{
			if (string.IsNullOrEmpty(folder))
			{
				return;
			}

			var selectedRows = dataGridView2.SelectedRows;
			if (selectedRows == null || selectedRows.Count == 0)
				return;

			// Each file goes into a zip directory named after its campaign container id, written
			// with the invariant culture. For example, id 1042 gives entries under 1042/.
			using (var zipArchive = new ZipFile())
			{
				foreach (DataGridViewRow row in selectedRows)
				{
					var rowView = (DataRowView)row.DataBoundItem;
					string fileName = rowView["FileName"].ToString();
					string key = rowView["TestKey"].ToString();

					try
					{
						// Constructing a FileInfo throws for a malformed path, which sends the row
						// to the catch. A failing row is reported and skipped, and the rest are
						// still zipped.
						new FileInfo(fileName);
						long containerId = (long)rowView[TestCampaignContainerIdColumnName];

						zipArchive.AddFile(fileName, containerId.ToString(CultureInfo.InvariantCulture));
					}
					catch (Exception ex)
					{
						LogManager.ErrorFormat(ex, "Filename: {0}", fileName);

						AppMessageBox.Show(this, string.Format(Resources.MSG_TestExportError, Environment.NewLine, key, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				try
				{
					zipArchive.Save(Path.Combine(folder, exportExecutedTestsZipFileName));
				}
				catch (Exception ex)
				{
					LogManager.ErrorFormat(ex, "Filename: {0}", exportExecutedTestsZipFileName);

					AppMessageBox.Show(this, string.Format(Resources.MSG_TestExportError, Environment.NewLine, "Zip file", ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Writes every entry whose name matches the Delivery naming regex and whose header carries
		/// a container id to the path that provider builds. It returns how many were written.
		/// </summary>
		private int ExtractTests(string filename)
		{
			var count = 0;
			using (ZipFile archive = ZipFile.Read(filename))
			{
				foreach (ZipEntry entry in archive.EntriesSorted)
				{
					// Group 2 of the regex match is used as the test key. Entries that do not
					// match, or that give an empty key, are skipped.
					var fileNameMatch = _oldVersionNamingProvider.TestSetFileNameRegex.Match(Path.GetFileName(entry.FileName));
					var key = fileNameMatch.Success ? fileNameMatch.Groups[2].Value : null;
					if (!string.IsNullOrEmpty(key))
					{

						long? containerId = null;
						// The entry is read into memory first to get its container id from the XML
						// header, then extracted a second time into the target file.
						using (var memStream = new MemoryStream())
						{
							entry.Extract(memStream);
							string xml = Encoding.UTF8.GetString(memStream.ToArray());
							TestSet.TestSetXmlHeader armHeader = TestSet.TestSetXmlHeader.LoadFromXml(xml);

							containerId = armHeader.TestCampaignContainerId;
						}

						// Entries whose header has no container id are skipped and not counted.
						if (containerId.HasValue)
						{
							var path = _oldVersionNamingProvider.GetUniqueTestSetPath(new TestSetIdentifier() { TestCampaignContainerId = containerId.Value, TestKey = key });
							FileSystemHelper.EnsureFileDirectory(path, true);

							// FileMode.CreateNew throws if a file already exists at that path. The
							// exception leaves this method, and the caller reports the whole
							// archive as failed.
							using (var stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
							{
								entry.Extract(stream);
							}

							count++;
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Imports result archives one by one. A failing archive is reported and the rest continue.
		/// The grids are reloaded once, then the total count is shown.
		/// </summary>
		private void ImportExportedTestSets(string[] filenames)
		{
			if (filenames == null || filenames.Length == 0)
				return;

			var count = 0;
			foreach (var filename in filenames)
			{
				try
				{
					// Only successfully finished archives add to the count.
					count += ExtractTests(filename);
				}
				catch (Exception ex)
				{
					LogManager.ErrorFormat(ex, "Filename: {0}", filename);

					AppMessageBox.Show(this, string.Format(Resources.ImportResultImportError, Environment.NewLine, filename, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			//after import check available files
			ReloadSettings();

			AppMessageBox.Show(this, StringHelper.Format(Resources.MSG_InfoTestSetsImportedCount, count), Resources.MSG_InfoTestSetsImportedCount_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Feeds each selected batch file to BatchDownloader.ProcessBatch into the repository and
		/// adds up the rows it returns. A file that throws is reported and the next one is tried.
		/// </summary>
		private void ImportTutorial(string[] filenames)
		{
			if (filenames == null || filenames.Length == 0)
				return;
			var progress = new BatchResult(BatchType.Tests);
			var path = AppContext.Current.RepositoryPath;
			var rownum = 0;
			foreach (var filename in filenames)
			{
				try
				{
					var batchHeader = Batch.GetBatchHeader(filename);
					// With the checkbox set, the repository files of this batch's campaign and the
					// repository root files are deleted before the new batch is processed.
					if (cbxDeleteExistingTestSets.Checked)
					{
						FileSystemHelper.DeleteAllFiles(path, batchHeader.TestCampaignContainerId, SearchOption.TopDirectoryOnly);
						FileSystemHelper.DeleteAllFilesInRepositoryRoot();
					}

					var rowsTemp = BatchDownloader.ProcessBatch(null, _currentVersionOutputTestSetManager, _currentVersionNamingProvider, progress, batchHeader, filename);
					// Consts.WrongInt is left out of the total. For example, results 12, WrongInt
					// and 3 give 15.
					if (rowsTemp != Consts.WrongInt)
					{
						rownum += rowsTemp;
					}
				}
				catch (Exception ex)
				{
					LogManager.ErrorFormat(ex, "Filename: {0}", filename);

					AppMessageBox.Show(this, string.Format(Resources.MSG_BatchImportError, Environment.NewLine, new FileInfo(filename).Name, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			//after import check available files
			ReloadSettings();

			ShowImportedTestSetsCount(rownum);
		}

		/// <summary>
		/// For each archive it extracts everything into ArchiveUnzipFoler and copies the test-set
		/// XML files into their campaign folders in the repository. It also stores campaign-info
		/// files, merges each campaign's resource list, then empties the temp folder before the
		/// next archive.
		/// </summary>
		private void ImportTests(string[] filenames)
		{
			if (filenames == null || filenames.Length == 0)
				return;

			var repositoryPath = AppContext.Current.RepositoryPath;
			var zipFileUnzipFolder = Path.Combine(repositoryPath, "ArchiveUnzipFoler");
			var count = 0;
			// Spans all archives, so a campaign split across several archives is cleared only once
			// and earlier copies are not deleted by a later archive.
			var clearedCampaigns = new List<long>();

			foreach (var filename in filenames)
			{
				// Existing files from a previous archive were removed at the end of its iteration,
				// and OverwriteSilently replaces any that remain.
				ZipFile archive = new ZipFile(filename);

				archive.ExtractAll(zipFileUnzipFolder, ExtractExistingFileAction.OverwriteSilently);


				// Only .xml files are examined, so other extracted files are ignored apart from
				// the resource list merged below.
				var files = FileSystemHelper.GetFiles(zipFileUnzipFolder, SearchOption.AllDirectories,"*.xml");

				// Reset for each archive, so a campaign's resource list is merged once per archive
				// in which it appears.
				var ccbResourceFilesAlreadyProcessed = new List<long>();

				foreach (var file in files)
				{
					// TestSet files
					if (_currentVersionNamingProvider.TestSetFileNameRegex.IsMatch(Path.GetFileName(file)))
					{
						// Only the header is read here, to learn the campaign container id that
						// decides the target folder.
						DataXmlHeader testSetHeader;
						using (var testSetStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
							testSetHeader = TestSetUtil.ReadHeader(testSetStream, false);

						// The campaign folder is created when missing, so the first test set of a
						// new campaign can be copied.
						var outputFolderOfCampaign = _currentVersionNamingProvider.GetTestCampaignPath(testSetHeader.TestCampaignContainerId);
						if (!Directory.Exists(outputFolderOfCampaign))
							Directory.CreateDirectory(outputFolderOfCampaign);

						// With the delete option, a campaign's old files and the repository root
						// files are removed just before its first file from these archives is
						// copied.
						if (cbxDeleteExistingTestSets.Checked && !clearedCampaigns.Contains(testSetHeader.TestCampaignContainerId))
						{
							FileSystemHelper.DeleteAllFiles(outputFolderOfCampaign, SearchOption.TopDirectoryOnly);
							FileSystemHelper.DeleteAllFilesInRepositoryRoot();

							clearedCampaigns.Add(testSetHeader.TestCampaignContainerId);
						}

						var fileInfo = new FileInfo(file);
						try
						{

							// Overwrites a file of the same name. A failed copy is reported and
							// not counted, and the loop goes on.
							File.Copy(file, Path.Combine(outputFolderOfCampaign, fileInfo.Name), true);
							count++;

						}
						catch (Exception ex)
						{
							LogManager.ErrorFormat(ex, "Filename: {0}", file);

							AppMessageBox.Show(this,
							                            string.Format(Resources.MSG_TestImportError, Environment.NewLine, fileInfo.Name, ex.Message),
							                            Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
			
						// merge the campaign's resource list once per campaign
						if (!ccbResourceFilesAlreadyProcessed.Contains(testSetHeader.TestCampaignContainerId))
						{
							ResourceList.MergeResourceListFiles(
								Path.Combine(Path.GetDirectoryName(file), Consts.Resource30FileName),
								Path.Combine(outputFolderOfCampaign, Consts.Resource30FileName));

							ccbResourceFilesAlreadyProcessed.Add(testSetHeader.TestCampaignContainerId);
						}
					}

					// CampaignInfo file
					else if (_currentVersionNamingProvider.CampaignInfoFileNameRegex.IsMatch(file))
					{
						// Campaign-info files are matched on the full path rather than the file
						// name, and they are stored through the test-set manager instead of being
						// copied.
						TestCampaignContainerInfo testCampaignInfoIdentifier = _currentVersionOutputTestSetManager.GetTestCampaignContainerInfoFromArbitraryFile(file);
						// Clears the campaign the same way as for test-set files, so whichever
						// file of a campaign comes first triggers the clearing.
						if (cbxDeleteExistingTestSets.Checked && !clearedCampaigns.Contains(testCampaignInfoIdentifier.TestCampaignContainerId))
						{
							var outputFolderOfCampaign = _currentVersionNamingProvider.GetTestCampaignPath(testCampaignInfoIdentifier.TestCampaignContainerId);
							FileSystemHelper.DeleteAllFiles(outputFolderOfCampaign, SearchOption.TopDirectoryOnly);
							FileSystemHelper.DeleteAllFilesInRepositoryRoot();

							clearedCampaigns.Add(testCampaignInfoIdentifier.TestCampaignContainerId);
						}
						_currentVersionOutputTestSetManager.CreateOrUpdateTestCampaignContainerInfoInRepository(testCampaignInfoIdentifier);
					}

				}
				// Empties the temp folder, so files from this archive cannot be picked up again
				// while the next archive is processed.
				FileSystemHelper.DeleteAllFiles(zipFileUnzipFolder, SearchOption.AllDirectories);
			}

			// Recursive delete of the temp folder once all archives are done.
			Directory.Delete(zipFileUnzipFolder, true);

			//after import check available files
			ReloadSettings();

			ShowImportedTestSetsCount(count);
		}

		/// <summary>
		/// Picks the text by count: 1 uses the singular text, 2 to 4 use the second text, and 0 or
		/// 5 and more use the third. For example, 3 gives MSG_InfoTestSetsCount2_4.
		/// </summary>
		private void ShowImportedTestSetsCount(int count)
		{
			var text = count == 1
				? Resources.MSG_InfoTestSetsCount1
				: count >= 2 && count <= 4 ? Resources.MSG_InfoTestSetsCount2_4 : Resources.MSG_InfoTestSetsCount5_;

			AppMessageBox.Show(this, string.Format(text, count), Resources.MSG_InfoTestSetsCount_Title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/// <summary>
		/// Chooses the message from the batch types in the dictionary: tests and tutorials
		/// together, tests only, or tutorials only. With neither, no message is shown.
		/// </summary>
		private void ShowDownloadedTestSetsCount(IDictionary<BatchType, int> downloadedTestSets)
		{
			string text = null;
			if (downloadedTestSets.ContainsKey(BatchType.Tests))
			{
				if (downloadedTestSets.ContainsKey(BatchType.Tutorial))
				{
					text = string.Format(Resources.MSG_InfoTestSetsTutorialsCount, downloadedTestSets[BatchType.Tests],
						downloadedTestSets[BatchType.Tutorial]);
				}
				else
				{
					text = string.Format(Resources.MSG_InfoTestSetsCount, downloadedTestSets[BatchType.Tests]);
				}
			}
			else if (downloadedTestSets.ContainsKey(BatchType.Tutorial))
			{
				text = string.Format(Resources.MSG_InfoTutorialCount, downloadedTestSets[BatchType.Tutorial]);
			}
			if (text != null)
			{
				AppMessageBox.Show(this, text, Resources.MSG_InfoTestSetsCount_Title,
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Zips the selected repository files under directories named by container id. It adds each
		/// campaign's info file and resource list, then saves ExportedTests.zip into the chosen
		/// folder.
		/// </summary>
		private void ExportTests(string folder)
		{
			if (string.IsNullOrEmpty(folder))
			{
				return;
			}

			var repositoryPath = AppContext.Current.RepositoryPath;

			var selectedRows = dataGridView1.SelectedRows;
			if (selectedRows == null || selectedRows.Count == 0)
				return;

			using (var zipArchive = new ZipFile())
			{
				// Distinct container ids of the rows added successfully, so campaign files are
				// added once per campaign.
				var containerIds = new List<long>();

				foreach (DataGridViewRow row in selectedRows)
				{
					var rowView = (DataRowView)row.DataBoundItem;
					string fileName = rowView["FileName"].ToString();
					string key = rowView["TestKey"].ToString();

					try
					{
						new FileInfo(fileName);
						long containerId = (long)rowView[TestCampaignContainerIdColumnName];

						// Same layout as the executed-test export: entry directory equals the
						// container id written with the invariant culture.
						zipArchive.AddFile(fileName, containerId.ToString(CultureInfo.InvariantCulture));

						if (!containerIds.Contains(containerId))
							containerIds.Add(containerId);
					}
					catch (Exception ex)
					{
						LogManager.ErrorFormat(ex, "Filename: {0}", fileName);

						AppMessageBox.Show(this, string.Format(Resources.MSG_TestExportError, Environment.NewLine, key, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				// Campaign files are added only if they exist on disk, so missing ones are skipped
				// without a message.
				foreach (var containerId in containerIds)
				{
					var campaignInfoPath = _currentVersionNamingProvider.GetTestCampaignInfoPath(containerId);
					if (File.Exists(campaignInfoPath))
						zipArchive.AddFile(campaignInfoPath, containerId.ToString(CultureInfo.InvariantCulture));

					var containerFolder = containerId.ToString(CultureInfo.InvariantCulture);
					// The resource list is looked up in the repository subfolder named after the
					// container id.
					var resourceFilePath = Path.Combine(Path.Combine(repositoryPath, containerFolder), Consts.Resource30FileName);
					if (File.Exists(resourceFilePath))
						ResourceList.MergeResourceListFiles(resourceFilePath, folder, containerFolder, zipArchive);
				}

				try
				{
					zipArchive.Save(Path.Combine(folder, exportTestsZipFileName));
					// After the save, a file named Consts.Resource30FileName in the target folder
					// is deleted. If saving throws, this line is skipped as well.
					File.Delete(Path.Combine(folder, Consts.Resource30FileName));
				}
				catch (Exception ex)
				{
					LogManager.ErrorFormat(ex, "Filename: {0}", exportTestsZipFileName);

					AppMessageBox.Show(this, string.Format(Resources.MSG_TestExportError, Environment.NewLine, "Zip file", ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Uploads each selected delivery file with the current user's credentials, then marks it
		/// as sent. A failure is reported per row and the loop continues.
		/// </summary>
		private void SendTests()
		{
			// The WaitCursor scope covers this form and the listed buttons and checkbox for the
			// whole upload loop.
			using (new WaitCursor(this,
				cbxDeleteExistingTestSets,
				btnCachingBatch,
				btnDownloadTutorial,
				btnExportExecutedTests,
				btnImportTutorial,
				btnImportTests,
				btnSendTests))
			{
				var service = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutHigh);
				var selectedRows = dataGridView2.SelectedRows;

				var countSent = 0;
				foreach (DataGridViewRow row in selectedRows)
				{
					var rowView = (DataRowView)row.DataBoundItem;
					var filePath = rowView["FileName"].ToString();
					var key = rowView["TestKey"].ToString();
					try
					{
						var xml = File.ReadAllText(filePath);

						// The whole file content is sent as the XML argument together with the
						// test key from the grid row.
						service.UploadTestSetByAdmin(AppContext.Current.CurrentUser.Login, AppContext.Current.CurrentUser.Password, key, xml);
					
						// Runs only after the upload call returns, so a failed upload leaves the
						// file's state unchanged.
						TestSetUtil.ResetTestSet(filePath, TestSetDeliveryState.Sent, string.Empty, ReflectionSerializationFormat.Test);
					
						countSent++;
					}
					catch (Exception ex)
					{

						LogManager.ErrorFormat(ex, "Test key: {0}", key);
						AppMessageBox.Show(this, string.Format(Resources.MSG_SendError, Environment.NewLine, key, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}

				AppMessageBox.Show(this, string.Format(Resources.SendResultsTests, countSent), Resources.MSG_TestingDone_Send_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Binds the station list read from the configured stations file. A missing file name in
		/// the configuration is raised as an error and shown, and HasTestStationsLoaded stays
		/// false.
		/// </summary>
		private void ReloadTestStationsFile()
		{
			try
			{
				if (AppContext.Current.Configuration.TestStationsFileName != null)
				{
					var pcNameList = ReadTestStationsFile(AppContext.Current.TestStationsPath);
					gridTestStationsBindingSource.DataSource = pcNameList;
					HasTestStationsLoaded = true;
				}
				else
				{
					throw new ApplicationException(Resources.ConfigFileReadError);
				}
			}
			catch (Exception ex)
			{
				LogManager.Error("TestStationsFileRead", ex);
				AppMessageBox.Show(this, string.Format(Resources.PcListReadError, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A missing file gives a new, empty group rather than an error. Read or parse errors are
		/// logged and shown.
		/// </summary>
		private IList<TestStation> ReadTestStationsFile(string testStationFile)
		{
			TestStationsGroup testStationsGroup = null;
			try
			{
				var ser = new XmlSerializer(typeof(TestStationsGroup));
				if (File.Exists(testStationFile))
					using (TextReader reader = new StreamReader(testStationFile))
						testStationsGroup = (TestStationsGroup)ser.Deserialize(reader);
				else
					testStationsGroup = new TestStationsGroup();
			}
			catch (Exception ex)
			{
				LogManager.Error("TestStationsFileParse", ex);
				AppMessageBox.Show(this, string.Format(Resources.PcListReadError, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return testStationsGroup.TestStations;
		}

		private void SaveTestStationsFile()
		{
			try
			{
				// Built from the binding source's list, so it includes rows the user added in the
				// grid.
				var testStationsGroup = new TestStationsGroup((List<TestStation>)gridTestStationsBindingSource.List);
				// Duplicate ids are normalised, and the grid is rebound to the normalised list
				// before the user is told. The normalised list is then saved.
				if (!testStationsGroup.HaveUniqueIds)
				{
					testStationsGroup.NormalizeTestStations();
					gridTestStationsBindingSource.DataSource = testStationsGroup.TestStations;
					AppMessageBox.Show(this, StringHelper.Format(Resources.MSG_InfoDuplicateTestStations),
						Resources.MSG_InfoDuplicateTestStations_Title, MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk);
				}
				if (AppContext.Current.TestStationsPath != null)
				{
					SaveXmlTestStationFile(AppContext.Current.TestStationsPath, testStationsGroup);
				}
				else
				{
					throw new ApplicationException(Resources.ConfigFilerReadError);
				}
			}
			catch (Exception ex)
			{
				LogManager.Error("TestStationsFileSave", ex);
				AppMessageBox.Show(this, string.Format(Resources.PcListReadError, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Serialises the group as XML, replacing the file's previous content.
		/// </summary>
		private void SaveXmlTestStationFile(string fileName, TestStationsGroup testStationsGroup)
		{
			var serializer = new XmlSerializer(typeof(TestStationsGroup));
			if (!File.Exists(fileName))
			{
				// Creates the file and closes its handle at once, so the StreamWriter below can
				// open it.
				using (File.Create(fileName))
				{
				}
			}

			using (TextWriter textWriter = new StreamWriter(fileName))
				serializer.Serialize(textWriter, testStationsGroup);
		}

		/// <summary>
		/// Sends the selected repository files and their campaign files to the bound test stations
		/// through ProxyClient. It returns the proxy's label message and log text, or empty texts
		/// when it throws.
		/// </summary>
		private void DistributeFiles(out string messages, out string text)
		{
			messages = string.Empty;
			text = string.Empty;
			try
			{
				var filesAndTestCampaings = PrepareDataForDistribution();
				var testStations = PrepareTestStationsDataForDistribution();
				// The folder arguments are the raw configuration values, not the AppContext paths
				// used elsewhere in this form.
				var proxy = new ProxyClient(filesAndTestCampaings, testStations, RepositoryFolder, DeliveryFolder);

				proxy.DistributeFiles();

				messages = proxy.DistributeLabelMessage;
				text = proxy.LogText;
			}
			catch (Exception ex)
			{
				LogManager.ErrorFormat(ex, "DistributeTests | Exception: {0}", ex);
				AppMessageBox.Show(this, string.Format(Resources.TestDistributionError, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				IsError = true;
			}
		}

		/// <summary>
		/// Collects results from the bound stations through ProxyClient and returns its label
		/// message and log text. On an exception the texts stay empty and IsError is set.
		/// </summary>
		private void CollectFiles(out string messages, out string text)
		{
			messages = string.Empty;
			text = string.Empty;

			var testStations = PrepareTestStationsDataForDistribution();
			var proxy = new ProxyClient(testStations, RepositoryFolder, DeliveryFolder);
			try
			{
				proxy.CollectFiles();

				messages = proxy.CollectLabelMessage;
				text = proxy.LogText;
			}
			catch (Exception ex)
			{
				LogManager.ErrorFormat(ex, "CollectTests | Exception: {0}", ex);
				AppMessageBox.Show(this, string.Format(Resources.TestCollectionError, Environment.NewLine, ex.Message), Resources.MSG_Error,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				IsError = true;
			}
		}

		private List<TestSet> PrepareDataForExport()
		{
			var selectedRows = dataGridView1.SelectedRows;

			var testSetList = new List<TestSet>();

			for (int i = 0; i < bindingSourceFiles.List.Count; i++)
			{
				if (dataGridView1.Rows[i].Selected)
				{
					DataRowView row = ((DataRowView)bindingSourceFiles.List[i]);

					TestSet testSet = new TestSet {
                        TestKey = row["TestKey"].ToString(),
                        LocalPath = row["FileName"].ToString()
                    };
                    testSetList.Add(testSet);
				}
			}

			return testSetList;
		}

		/// <summary>
		/// Maps each selected file to its campaign container id, then adds each campaign's resource
		/// list and campaign-info file when they exist. An empty selection gives an empty
		/// dictionary.
		/// </summary>
		private Dictionary<FileInfo, long> PrepareDataForDistribution()
		{
			var filesAndTestCampaings = new Dictionary<FileInfo, long>();
			var selectedRows = dataGridView1.SelectedRows;
			if (selectedRows == null || selectedRows.Count == 0)
				return new Dictionary<FileInfo, long>();

			var testCampaignFolders = new Dictionary<long, string>();

			foreach (DataGridViewRow row in selectedRows)
			{
				var rowView = (DataRowView)row.DataBoundItem;
				var fileName = rowView["FileName"].ToString();
				var fi = new FileInfo(fileName);
				// The hidden column holds a long, so this unboxing cast matches the column type
				// set in ReloadRepositoryDataFiles.
				var containerId = (long)rowView[TestCampaignContainerIdColumnName];

				// The first selected file of a campaign gives the folder in which that campaign's
				// resource list is looked up.
				if (!testCampaignFolders.ContainsKey(containerId))
					testCampaignFolders.Add(containerId, Path.GetDirectoryName(fileName));

				filesAndTestCampaings.Add(fi, containerId);
			}


			foreach (var testCampaignFolder in testCampaignFolders)
			{
				var campaignResourceFilePath = Path.Combine(testCampaignFolder.Value, Consts.Resource30FileName);

				if (File.Exists(campaignResourceFilePath))
				{
					var fiResourceFile = new FileInfo(campaignResourceFilePath);

					filesAndTestCampaings.Add(fiResourceFile, testCampaignFolder.Key);
				}


				var campaignInfofFilePath = _currentVersionNamingProvider.GetTestCampaignInfoPath(testCampaignFolder.Key);

				if (File.Exists(campaignInfofFilePath))
				{
					var fiCampaignInfoFile = new FileInfo(campaignInfofFilePath);

					filesAndTestCampaings.Add(fiCampaignInfoFile, testCampaignFolder.Key);
				}
			}

			return filesAndTestCampaings;
		}

		/// <summary>
		/// Returns the bound list itself, not a copy, or an empty list when the source is not a
		/// List of TestStation.
		/// </summary>
		private List<TestStation> PrepareTestStationsDataForDistribution()
		{
			if (gridTestStationsBindingSource != null && gridTestStationsBindingSource.DataSource is List<TestStation>)
				return (List<TestStation>)gridTestStationsBindingSource.DataSource;
			return new List<TestStation>();
		}

		/// <summary>
		/// Builds a hardware and software report, writes it as HTML next to the executable, and
		/// shows it in the embedded browser.
		/// </summary>
		private void CheckComputerConfiguration()
		{
			var info = new ComputerInfo();
			info.Initialize();
			info.InitializeSW();

			var helppath = AppDomain.CurrentDomain.BaseDirectory;

			var html = info.CreateHTMLReport();
			SaveReportFile(Path.Combine(helppath, AppContext.Current.Configuration.PCAccessoriesReportFileName), html);

			// HelpFileUrlBase formatted with the base directory gives the base URI, and the report
			// file name is resolved against it.
			webBrowser1.Url = new Uri(new Uri(String.Format(Resources.HelpFileUrlBase, helppath)), AppContext.Current.Configuration.PCAccessoriesReportFileName);
		}

		/// <summary>
		/// Overwrites the file as UTF-8. A write failure is only logged, and the browser still
		/// navigates to whatever file exists.
		/// </summary>
		private void SaveReportFile(string fileName, string content)
		{
			try
			{
				using (var file = new StreamWriter(fileName, false, Encoding.UTF8))
					file.Write(content);
			}
			catch (Exception ex)
			{
				LogManager.ErrorFormat(ex, "File write error: {0}", ex);
			}
		}

		/// <summary>
		/// Starts the help target through Process.Start, built from HelpFileUrlBase and the current
		/// working directory, which can differ from the base directory that
		/// CheckComputerConfiguration uses.
		/// </summary>
		private void OpenHelp()
		{
			try
			{
				var base_dir = Directory.GetCurrentDirectory();
				var path = string.Format(Resources.HelpFileUrlBase, base_dir);

				var startInfo = new ProcessStartInfo(path, string.Empty);
				Process.Start(startInfo);
			}
			catch (Exception ex)
			{
				LogManager.ErrorFormat(ex, "Error in OpenHelp | Exception: {0}", ex);
				AppMessageBox.Show(this, string.Format(Resources.HelpError, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Starts a tutorial-only download once no other download holds the application event, then
		/// blocks on the progress window until the completion handler closes it.
		/// </summary>
		private void DownloadTutorial()
		{
			while (true)
			{
				// The event handle is shared by the application. WaitOne with a zero timeout only
				// tests whether it is signalled and does not block.
				EventWaitHandle waitHandle = BatchDownloader.GetApplicationEventHandle();
				// Not signalled means a download is running. Yes tests again, No abandons the
				// tutorial download.
				bool loopEnd = waitHandle.WaitOne(0, false);
				if (!loopEnd)
				{
					if (
						AppMessageBox.Show(this, Resources.MSG_DownloadInProgress, Resources.MSG_DownloadInProgress_Title,
							MessageBoxButtons.YesNo, MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button2) == DialogResult.No)
						return;
					else
						continue;
				}
				break;
			}
			
			// show progress form
			progressForm = new ProgressForm
			{
				UpperInfo = Resources.MSG_InitiatingBatchDownload,
				LowerInfo = Resources.MSG_TutorialDownloadInProgress,
				StartPosition = FormStartPosition.CenterParent
			};

			// A new downloader per download, with both handlers attached before Download starts,
			// so no event is missed.
			batchDownloader = new BatchDownloader();

			batchDownloader.ProgressChanged += DownloadAndProcessBatch_OnProgressChanged;
			batchDownloader.DownloadCompleted += DownloadAndProcessBatch_OnCompleted;

			batchDownloader.Download(null, true, AppContext.Current.Configuration.TimeoutHigh, BatchType.Tutorial);
			// Modal until DownloadAndProcessBatch_OnCompleted closes the progress form.
			progressForm.ShowDialog(this);
		}

		/// <summary>
		/// Imports results exported by ExportExecutedTests. The filter defaults to that archive
		/// name, and the user confirms after picking files.
		/// </summary>
		private void btnImportResults_Click(object sender, EventArgs e)
		{
			UIGridManageButtonStatus();

			// HelpFileUrlBase is not used here; the zip filter template receives the exported
			// archive name.
			openFileDialog1.Filter = String.Format(Resources.OpenFileDialogFileFilterZip, exportExecutedTestsZipFileName);

			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if (AppMessageBox.Show(this, Resources.MSG_ConfirmImportResults, Resources.MSG_ConfirmImportResults_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					try
					{
						ImportExportedTestSets(openFileDialog1.FileNames);
					}
					catch (UnauthorizedAccessException ex)
					{
						LogManager.Error("Export Error", ex);
						AppMessageBox.Show(this, string.Format(Resources.EXC_ErrorExportingTestSets, Environment.NewLine, ex.Message), Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		#region EventHandler DownloadAndProcessBatch

		/// <summary>
		/// Updates the shared progress form for each state. Only the Downloading state uses a
		/// continuous bar, and the processing and cleanup states switch to marquee.
		/// </summary>
		private void DownloadAndProcessBatch_OnProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			var state = (BatchDownloader.DownloadBatchUserState)e.UserState;

			if (state.State == DownloadAndProcessStateEnum.Downloading)
			{
				progressForm.ProgressBarStyle = ProgressBarStyle.Continuous;
				// Bytes are shown in decimal megabytes. For example, 2,500,000 of 10,000,000 bytes
				// gives 2.50 and 10.00, and the bar value is 25.
				double megabytesRead = state.BytesRead / 1e6;
				double megabytesTotal = state.BytesTotal / 1e6;
				progressForm.UpperInfo = string.Format(Resources.MSG_BatchDownloadStarted, megabytesRead.ToString("0.00"), megabytesTotal.ToString("0.00"));
				progressForm.ProgressBarValue = (int)Math.Round(megabytesRead / megabytesTotal * 100d);
			}
			if (state.State == DownloadAndProcessStateEnum.DownloadingTutorial)
			{
				progressForm.UpperInfo = Resources.MSG_TutorialDownloadInProgress;
			}
			if (state.State == DownloadAndProcessStateEnum.ProcessingTestSets)
			{
				progressForm.ProgressBarStyle = ProgressBarStyle.Marquee;
				progressForm.UpperInfo = string.Format(Resources.MSG_BatchProcessStarted, state.TestSetsProcessed);
			}
			if (state.State == DownloadAndProcessStateEnum.ProcessingResources)
			{
				progressForm.ProgressBarStyle = ProgressBarStyle.Marquee;
				progressForm.UpperInfo = Resources.MSG_BatchResourcesProcessStarted;
			}
			if (state.State == DownloadAndProcessStateEnum.DeletingTempFiles)
			{
				progressForm.ProgressBarStyle = ProgressBarStyle.Marquee;
				progressForm.UpperInfo = Resources.MSG_BatchTempFileDeleteStarted;
			}
		}

		/// <summary>
		/// Closes the progress form first, which releases the modal wait in the starter, then
		/// reports the outcome.
		/// </summary>
		private void DownloadAndProcessBatch_OnCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// hide progress form
			progressForm.Close();

			if (e != null && e.Error != null)
			{
				LogManager.Error("DownloadAndProcessBatch", e.Error);
				AppMessageBox.Show(this, string.Format(Resources.MSG_ErrorDownloadBatch, Environment.NewLine, e.Error),
					Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// Reached only when the worker finished without an error, so Result holds the
			// BatchResult.
			var result = (BatchResult)e.Result;
			if (result.Result == DownloadAndProcessBatchResultEnum.Success)
			{
				// Success with every count equal to Consts.WrongInt shows nothing and does not
				// reload.
				if (MiniLinq.Any(result.DownloadedTestSets, pair => pair.Value != Consts.WrongInt))
				{
					// refresh counters after re-new TestSets
					ReloadSettings();
					ShowDownloadedTestSetsCount(result.DownloadedTestSets);
				}
				return;
			}
			// A failure that involved tests or tutorials gets its general message and returns, so
			// the specific checks below run only for results that list neither batch type.
			if (result.Result != DownloadAndProcessBatchResultEnum.Success && result.BatchTypes.Contains(BatchType.Tests))
			{
				AppMessageBox.Show(this, string.Format(Resources.MSG_ErrorDownloadBatchTests, Environment.NewLine), Resources.MSG_Error,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (result.Result != DownloadAndProcessBatchResultEnum.Success && result.BatchTypes.Contains(BatchType.Tutorial))
			{
				AppMessageBox.Show(this,
					string.Format(Resources.MSG_ErrorDownloadBatchTutorial, Environment.NewLine), Resources.MSG_Error,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// These checks are independent ifs, and the BatchResult values are compared one by
			// one.
			if (result.Result == DownloadAndProcessBatchResultEnum.NoData)
			{
				AppMessageBox.Show(this, Resources.MSG_ErrorDownloadBatch_NoData, Resources.MSG_Error, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (result.Result == DownloadAndProcessBatchResultEnum.ConnectionErrorWithStackTrace)
			{
				LogManager.Error("DownloadAndProcessBatch", result.Exception);
				ProcessFailure("DownloadAndProcessBatch", Resources.MSG_ErrorDownloadBatch, result.Exception);
			}
			if (result.Result == DownloadAndProcessBatchResultEnum.UnzipError)
			{
				LogManager.ErrorFormat("There was problem with file {0}",
					string.Join(", ", MiniLinq.ToArray(result.BatchPaths)));
				AppMessageBox.Show(this, Resources.EXC_CannotReadBatchString, Resources.MSG_Error, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (result.Result == DownloadAndProcessBatchResultEnum.ConfigError)
			{
				AppMessageBox.Show(this, Resources.MSG_InfoConfigurationError, Resources.MSG_Error, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (result.Result == DownloadAndProcessBatchResultEnum.IOErrorWithStackTrace)
			{
				LogManager.ErrorFormat(result.Exception, "There was problem with file {0}", string.Join(", ", MiniLinq.ToArray(result.BatchPaths)));
				AppMessageBox.Show(this, Resources.EXC_CannotReadBatchString, Resources.MSG_Error, MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
			if (result.Result == DownloadAndProcessBatchResultEnum.SomeTestSetsAreCorrupted)
			{
				AppMessageBox.Show(this,
					StringHelper.Format(Resources.MSG_InfoTestSetsCountErr, result.CorruptedTestSets),
					Resources.MSG_InfoTestSetsCount_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			if (result.Result == DownloadAndProcessBatchResultEnum.SomeResourceFilesAreCorrupted)
			{
				AppMessageBox.Show(this,
					StringHelper.Format(Resources.MSG_InfoResourcesCountErr, result.CorruptedResources),
					Resources.MSG_InfoTestSetsCount_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Sets Enabled on every control in the array. A null or empty array changes nothing.
		/// </summary>
		private void SetControlEnabledWhileImportTestSetIsBeingRefreshed(Control[] controls, bool enabled)
		{
			if (controls != null && controls.Length > 0)
			{
				foreach (
					var control in controls)
				{
					control.Enabled = enabled;
				}
			}
		}

		private void ccbShowTestSetsInOuput_CheckedChanged(object sender, EventArgs e)
		{
			ReloadDeliveryDataFiles();
		}

		/// <summary>
		/// Shows the batch-check wait dialog modally while workerCheckMessages looks for new
		/// batches on a background thread.
		/// </summary>
		private void AppSettingsForm_Shown(object sender, EventArgs e)
		{
			// closed by a cancelled login (Mono still raises Shown)
			if (IsDisposed)
				return;

			// This local shadows the field. The assignment below stores it in the field so the
			// completion handler can close it.
			var batchCheckDialog = new BatchCheckDialog(true);
			batchCheckDialog.StartPosition = FormStartPosition.CenterParent;
			batchCheckDialog.Worker = workerCheckMessages;
			this.batchCheckDialog = batchCheckDialog;

			// The worker starts before the dialog opens, and its completion closes the dialog.
			workerCheckMessages.RunWorkerAsync();

			this.batchCheckDialog.ShowDialog(this);
		}

		/// <summary>
		/// Returns null without a login. Service errors are not caught here and reach the worker as
		/// e.Error.
		/// </summary>
		private GetBatchListForSchoolClient_Result[] GetBatchesList()
		{
			if (!AppContext.Current.IsUserLogged)
				return null;

			var service = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutHigh);
			GetBatchListForSchoolClient_Result[] result = service.GetBatchListForSchool(
				null, long.Parse(AppContext.Current.CurrentUser.Login));
			return result;
		}

		/// <summary>
		/// Keeps the online batches whose campaign container id does not appear in any repository
		/// header. It stops early on an empty list or a cancellation request.
		/// </summary>
		void workerCheckMessages_DoWork(object sender, DoWorkEventArgs e)
		{
			var batches = GetBatchesList();
			// Returning leaves e.Result null, and the completion handler then shows no selector.
			if (batches == null || batches.Length == 0 || workerCheckMessages.CancellationPending)
				return;

			var batchesFromOnline = MiniLinq.ToList(batches);

			var existingBatches = GetRepositoryFilesData();

			var batchesForAdd = new List<GetBatchListForSchoolClient_Result>();
			foreach (var online in batchesFromOnline)
			{
				// For example, online ids 7, 8 and 9 with repository files for 8 leave 7 and 9 to
				// offer.
				if (MiniLinq.All(existingBatches, l => l.TestCampaignContainerId != online.TestCampaignContainerId))
					batchesForAdd.Add(online);
            }

			if (workerCheckMessages.CancellationPending)
				return;

			e.Result = batchesForAdd;

		}

		/// <summary>
		/// Closes the wait dialog first. An error from the worker, such as a failed service call,
		/// is then ignored and no message is shown.
		/// </summary>
		void workerCheckMessages_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (batchCheckDialog != null)
				batchCheckDialog.Close();

			if (e.Error != null)
				return;

			// The cast is safe because DoWork either sets this list or leaves the result null.
			var messages = (List<GetBatchListForSchoolClient_Result>)e.Result;

			if (messages != null && MiniLinq.Any(messages))
			{

				var form = new BatchSelector
					{
						StartPosition = FormStartPosition.CenterParent,
						Batches = messages
					};
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					this.GetBatch(form.SelectedBatch, form.DeleteExistingTestsets);
				}
			}

			return;
		}

		/// <summary>
		/// Asks for confirmation, waits until no other download holds the application event, then
		/// downloads tests and tutorials of the chosen campaign. It returns false if the user
		/// declines at either prompt, and true after the progress form closes.
		/// </summary>
		private bool GetBatch(GetBatchListForSchoolClient_Result batchObject, bool deleteExistingTestSets)
		{
			if (deleteExistingTestSets)
			{
				if (AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmDownloadBatchDelete, Environment.NewLine), Resources.MSG_ConfirmDownloadBatch_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return false;
			}
			else
			{
				if (AppMessageBox.Show(this, string.Format(Resources.MSG_ConfirmDownloadBatch, Environment.NewLine), Resources.MSG_ConfirmDownloadBatch_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return false;
			}

			// Same non-blocking probe as in DownloadTutorial: Yes tests the handle again, No gives
			// up.
			while (true)
			{
				EventWaitHandle waitHandle = BatchDownloader.GetApplicationEventHandle();
				bool loopEnd = waitHandle.WaitOne(0, false);
				if (!loopEnd)
				{
					if (
						AppMessageBox.Show(this, Resources.MSG_DownloadInProgress, Resources.MSG_DownloadInProgress_Title,
							MessageBoxButtons.YesNo, MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button2) == DialogResult.No)
						return false;
					else
						continue;
				}
				break;
			}
			
			// show progress form
			progressForm = new ProgressForm
			{
				UpperInfo = Resources.MSG_InitiatingBatchDownload,
				LowerInfo = Resources.MSG_LongOperation,
				StartPosition = FormStartPosition.CenterParent
			};

			batchDownloader = new BatchDownloader();

			batchDownloader.ProgressChanged += DownloadAndProcessBatch_OnProgressChanged;
			batchDownloader.DownloadCompleted += DownloadAndProcessBatch_OnCompleted;

			// Both batch types are requested for the chosen campaign id, and the delete flag comes
			// from the caller.
			batchDownloader.Download(batchObject.TestCampaignContainerId, deleteExistingTestSets, AppContext.Current.Configuration.TimeoutHigh, BatchType.Tests, BatchType.Tutorial);
			// Modal until the completion handler closes it, so the method returns only after the
			// download has finished.
			progressForm.ShowDialog(this);

			return true;
        }

		/// <summary>
		/// The timer is stopped before the label is cleared, so it ticks only once.
		/// </summary>
		void TestUploadStatusUpdateTimer_Tick(object sender, EventArgs e)
		{
			TestUploadStatusUpdateTimer.Stop();

			toolStripStatusLabel1.Text = "";
		}
		#endregion

	}
}
