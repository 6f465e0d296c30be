using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Zenritro.ZENLELIX.Win.UserControls;
using Timer = System.Windows.Forms.Timer;

namespace Zenritro.ZENLELIX.Win
{
    partial class FormReport
    {
        private IContainer components;
        private ucTitleGradientNew ucTitle;
        private PanelControl panelBottom;
        private PanelControl panelBrowser;
        private WebBrowser webBrowserReport;
        private SimpleButton buttomClose;
        private PanelControl panelTimer;
        private LabelControl labelInfo;
        private LabelControl labelTimer;
        private LabelControl labelTimerTitle;
        private Timer m_timerEllapsed;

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
            components = new Container();
            m_timerEllapsed = new Timer(components);
            buttomClose = new SimpleButton();
            panelBrowser = new PanelControl();
            webBrowserReport = new WebBrowser();
            panelTimer = new PanelControl();
            labelTimer = new LabelControl();
            labelTimerTitle = new LabelControl();
            labelInfo = new LabelControl();
            panelBottom = new PanelControl();
            ucTitle = new ucTitleGradientNew();
            ((ISupportInitialize) panelBrowser).BeginInit();
            panelBrowser.SuspendLayout();
            ((ISupportInitialize) panelTimer).BeginInit();
            panelTimer.SuspendLayout();
            ((ISupportInitialize) panelBottom).BeginInit();
            panelBottom.SuspendLayout();
            SuspendLayout();
            // 
            // m_timerEllapsed
            // 
            m_timerEllapsed.Interval = 1000;
            m_timerEllapsed.Tick += HandleTimerTick;
            // 
            // buttomClose
            // 
            buttomClose.Appearance.Font = new Font("Tahoma", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 238);
            buttomClose.Appearance.Options.UseFont = true;
            buttomClose.Cursor = Cursors.Default;
            buttomClose.Enabled = false;
            buttomClose.Location = new Point(34, 26);
            buttomClose.Name = "buttomClose";
            buttomClose.Size = new Size(200, 50);
            buttomClose.TabIndex = 7;
            buttomClose.Text = "Close";
            buttomClose.Visible = false;
            buttomClose.Click += HandleButtonClick;
            // 
            // panelBrowser
            // 
            panelBrowser.Controls.Add(webBrowserReport);
            panelBrowser.Dock = DockStyle.Fill;
            panelBrowser.Location = new Point(0, 302);
            panelBrowser.Name = "panelBrowser";
            panelBrowser.Size = new Size(1024, 366);
            panelBrowser.TabIndex = 2;
            // 
            // webBrowserReport
            // 
            webBrowserReport.Dock = DockStyle.Fill;
            webBrowserReport.Location = new Point(2, 2);
            webBrowserReport.MinimumSize = new Size(20, 20);
            webBrowserReport.Name = "webBrowserReport";
            webBrowserReport.Size = new Size(1020, 362);
            webBrowserReport.TabIndex = 0;
            webBrowserReport.Visible = false;
            // 
            // panelTimer
            // 
            panelTimer.Controls.Add(labelTimer);
            panelTimer.Controls.Add(labelTimerTitle);
            panelTimer.Controls.Add(labelInfo);
            panelTimer.Dock = DockStyle.Top;
            panelTimer.Location = new Point(0, 199);
            panelTimer.Name = "panelTimer";
            panelTimer.Size = new Size(1024, 103);
            panelTimer.TabIndex = 3;
            panelTimer.Visible = false;
            // 
            // labelTimer
            // 
            labelTimer.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, 238);
            labelTimer.Location = new Point(318, 65);
            labelTimer.Name = "labelTimer";
            labelTimer.Size = new Size(37, 19);
            labelTimer.TabIndex = 0;
            labelTimer.Text = "00:00";
            labelTimer.Visible = false;
            // 
            // labelTimerTitle
            // 
            labelTimerTitle.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, 238);
            labelTimerTitle.Location = new Point(34, 65);
            labelTimerTitle.Name = "labelTimerTitle";
            labelTimerTitle.Size = new Size(251, 19);
            labelTimerTitle.TabIndex = 0;
            labelTimerTitle.Text = "Time remaining until the report:";
            labelTimerTitle.Visible = false;
            // 
            // labelInfo
            // 
            labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelInfo.Appearance.Font = new Font("Tahoma", 12F, FontStyle.Regular, GraphicsUnit.Point, 238);
            labelInfo.AutoSizeMode = LabelAutoSizeMode.Vertical;
            labelInfo.Location = new Point(34, 29);
            labelInfo.Name = "labelInfo";
            labelInfo.Size = new Size(969, 19);
            labelInfo.TabIndex = 0;
            labelInfo.Text = "The report will be shown when the time limit of the test has passed.";
            // 
            // panelBottom
            // 
            panelBottom.Controls.Add(buttomClose);
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Location = new Point(0, 668);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new Size(1024, 100);
            panelBottom.TabIndex = 1;
            // 
            // ucTitle
            // 
            ucTitle.Description = "Test results";
            ucTitle.Dock = DockStyle.Top;
            ucTitle.Location = new Point(0, 0);
            ucTitle.Name = "ucTitle";
            ucTitle.Size = new Size(1024, 199);
            ucTitle.TabIndex = 0;
            ucTitle.Title = "Report";
            // 
            // FormReport
            // 
            AcceptButton = buttomClose;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1024, 768);
            Controls.Add(panelBrowser);
            Controls.Add(panelTimer);
            Controls.Add(panelBottom);
            Controls.Add(ucTitle);
            Name = "FormReport";
            Text = "FormReport";
            Load += HandleFormLoad;
            ((ISupportInitialize) panelBrowser).EndInit();
            panelBrowser.ResumeLayout(false);
            ((ISupportInitialize) panelTimer).EndInit();
            panelTimer.ResumeLayout(false);
            panelTimer.PerformLayout();
            ((ISupportInitialize) panelBottom).EndInit();
            panelBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
