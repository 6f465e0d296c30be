namespace Zenritro.ZENLELIX.Win.UserControls
{
    partial class CheckRadioBox
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.pbxImage = new System.Windows.Forms.PictureBox();
            this.pnlWhite = new System.Windows.Forms.Panel();
            this.resourceControl = new ResourceControl();
            ((System.ComponentModel.ISupportInitialize)(this.pbxImage)).BeginInit();
            this.SuspendLayout();
            // 
            // pbxImage
            // 
            this.pbxImage.Dock = System.Windows.Forms.DockStyle.Left;
            this.pbxImage.Location = new System.Drawing.Point(0, 0);
            this.pbxImage.Name = "pbxImage";
            this.pbxImage.Size = new System.Drawing.Size(64, 50);
            this.pbxImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbxImage.TabIndex = 0;
            this.pbxImage.TabStop = false;
            this.pbxImage.Click += new System.EventHandler(this.pbxRadio_Click);
            // 
            // pnlWhite
            // 
            this.pnlWhite.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlWhite.Location = new System.Drawing.Point(64, 0);
            this.pnlWhite.Name = "pnlWhite";
            this.pnlWhite.Size = new System.Drawing.Size(14, 50);
            this.pnlWhite.TabIndex = 6;
            // 
            // resourceControl
            // 
            this.resourceControl.AutoSize = true;
            this.resourceControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resourceControl.Location = new System.Drawing.Point(78, 0);
            this.resourceControl.Name = "resourceControl";
            this.resourceControl.Size = new System.Drawing.Size(933, 50);
            this.resourceControl.TabIndex = 7;
            this.resourceControl.UseDefaultWebBrowserBackgroundColor = false;
            // 
            // CheckRadioBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.resourceControl);
            this.Controls.Add(this.pnlWhite);
            this.Controls.Add(this.pbxImage);
            this.Name = "CheckRadioBox";
            this.Size = new System.Drawing.Size(1011, 50);
            ((System.ComponentModel.ISupportInitialize)(this.pbxImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox pbxImage;
        private System.Windows.Forms.Panel pnlWhite;
        private ResourceControl resourceControl;
    }
}
