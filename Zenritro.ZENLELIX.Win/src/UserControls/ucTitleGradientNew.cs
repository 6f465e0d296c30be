/*
 * User control with a title label in a top panel and an HTML description in a web browser docked
 * below it. Setting Description wraps the fragment in a right-to-left page, shows it and caches
 * it. Each time the browser finishes a document, it raises DocumentReady, shows the cached page
 * once more the first time, and resizes the browser to fill the control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public class ucTitleGradientNew : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.WebBrowser wbInfo;
        private System.Windows.Forms.Panel panel1;
        private string cachedDescription;
        private bool resolved=false;
        
        /// <summary>
        /// Public delegate field, raised from each browser DocumentCompleted event when it has a
        /// handler.
        /// </summary>
        public WebBrowserDocumentCompletedEventHandler DocumentReady;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this.wbInfo = new System.Windows.Forms.WebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 20.25F);
            this.label2.Location = new System.Drawing.Point(-6, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 32);
            this.label2.TabIndex = 0;
            this.label2.Text = "ا";
            // 
            // wbInfo
            // 
            this.wbInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.wbInfo.Location = new System.Drawing.Point(25, 58);
            this.wbInfo.Margin = new System.Windows.Forms.Padding(2);
            this.wbInfo.MinimumSize = new System.Drawing.Size(20, 20);
            this.wbInfo.Name = "wbInfo";
            this.wbInfo.ScrollBarsEnabled = false;
            this.wbInfo.Size = new System.Drawing.Size(795, 245);
            this.wbInfo.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(25, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(795, 42);
            this.panel1.TabIndex = 2;
            // 
            // ucTitleGradientNew
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.wbInfo);
            this.Name = "ucTitleGradientNew";
            this.Padding = new System.Windows.Forms.Padding(25, 0, 25, 0);
            this.Size = new System.Drawing.Size(845, 303);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        public ucTitleGradientNew()
        {
            InitializeComponent();
            
            //listen the finished load event
            wbInfo.DocumentCompleted += (sender, e) => { if (DocumentReady != null) DocumentReady(sender, e); };
            // Added after the forwarding lambda, so subscribers to DocumentReady are called before
            // the cached description is applied again.
            wbInfo.DocumentCompleted += wbInfo_DocumentReady;
        }

        private void wbInfo_DocumentReady(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // The first completed document after a description is cached sets DocumentText again.
            // The document load that this starts finds resolved true and only resizes. With
            // nothing cached, it returns without resizing.
            if (!resolved)
            {
                if (string.IsNullOrEmpty(cachedDescription))
                    return;
                wbInfo.DocumentText = cachedDescription;
                resolved = true;
            }
            updateHeight();
        }
        #region Public Properties

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get { return label2.Text; }
            set { label2.Text = value; }
        }


        /// <summary>
        /// Description (HTML)
        /// </summary>
        public string Description
        {
            get { return cachedDescription;}
            set
            {

                // Null or empty values are ignored and the previous description stays.
                if (string.IsNullOrEmpty(value))
                    return;

                string output = "<html lang=\"ar\"><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=Edge\" /><style type=\"text/css\"><!--html*{font-family:Tahoma;}--></style></head><body dir=\"rtl\">" + value + "</body></html>";

                wbInfo.DocumentText = output;

                // The getter returns this full wrapped page, not the fragment that was set.
                cachedDescription = output;
                updateHeight();
            }
        }
        #endregion
        private void updateHeight()
        {
            // Example: a control 303 pixels tall gives the browser 238; its width follows the
            // title panel's client width.
            wbInfo.Height = this.Height - 65;
            wbInfo.Width = this.panel1.ClientSize.Width;
            wbInfo.Invalidate();
        }
    }
}
