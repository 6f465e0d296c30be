namespace Zenritro.ZENLELIX.Win.UserControls
{
    partial class MappingControl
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

        private void InitializeComponent()
        {
            this.panelMain = new System.Windows.Forms.Panel();
            this.boxQuestions = new System.Windows.Forms.FlowLayoutPanel();
            this.panelSeparator = new System.Windows.Forms.Panel();
            this.panelSpacer = new System.Windows.Forms.Panel();
            this.boxImages = new System.Windows.Forms.FlowLayoutPanel();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.boxQuestions);
            this.panelMain.Controls.Add(this.panelSeparator);
            this.panelMain.Controls.Add(this.panelSpacer);
            this.panelMain.Controls.Add(this.boxImages);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelMain.Location = new System.Drawing.Point(0, 0);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(600, 277);
            this.panelMain.TabIndex = 0;
            // 
            // boxQuestions
            // 
            this.boxQuestions.AutoScroll = true;
            this.boxQuestions.BackColor = System.Drawing.Color.White;
            this.boxQuestions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.boxQuestions.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.boxQuestions.Location = new System.Drawing.Point(0, 0);
            this.boxQuestions.Name = "boxQuestions";
            this.boxQuestions.Size = new System.Drawing.Size(484, 277);
            this.boxQuestions.TabIndex = 4;
            this.boxQuestions.WrapContents = false;
            // 
            // panelSeparator
            // 
            this.panelSeparator.BackColor = System.Drawing.Color.Silver;
            this.panelSeparator.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelSeparator.Location = new System.Drawing.Point(484, 0);
            this.panelSeparator.Name = "panelSeparator";
            this.panelSeparator.Size = new System.Drawing.Size(4, 277);
            this.panelSeparator.TabIndex = 7;
            // 
            // panelSpacer
            // 
            this.panelSpacer.BackColor = System.Drawing.Color.White;
            this.panelSpacer.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelSpacer.Location = new System.Drawing.Point(488, 0);
            this.panelSpacer.Name = "panelSpacer";
            this.panelSpacer.Size = new System.Drawing.Size(16, 277);
            this.panelSpacer.TabIndex = 5;
            // 
            // boxImages
            // 
            this.boxImages.AutoScroll = true;
            this.boxImages.BackColor = System.Drawing.Color.White;
            this.boxImages.Dock = System.Windows.Forms.DockStyle.Right;
            this.boxImages.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.boxImages.Location = new System.Drawing.Point(504, 0);
            this.boxImages.Name = "boxImages";
            this.boxImages.Size = new System.Drawing.Size(96, 277);
            this.boxImages.TabIndex = 3;
            this.boxImages.WrapContents = false;
            // 
            // MappingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelMain);
            this.Name = "MappingControl";
            this.Size = new System.Drawing.Size(582, 277);
            this.SizeChanged += new System.EventHandler(this.MappingControl_SizeChanged);
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.FlowLayoutPanel boxQuestions;
        private System.Windows.Forms.FlowLayoutPanel boxImages;
        private System.Windows.Forms.Panel panelSeparator;
        private System.Windows.Forms.Panel panelSpacer;
    }
}
