namespace Zenritro.ZENLELIX.Win.UserControls {
    partial class VideoPlayerControl {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DZ.MediaPlayer.Vlc.WindowsForms.VlcPlayerControl vlcPlayerControl;
        private System.Windows.Forms.SplitContainer splitContainer;
        private Zenritro.ZENLELIX.Win.UserControls.PlayerControlBar playerControlBar1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.vlcPlayerControl = new DZ.MediaPlayer.Vlc.WindowsForms.VlcPlayerControl();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.playerControlBar1 = new Zenritro.ZENLELIX.Win.UserControls.PlayerControlBar();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // vlcPlayerControl
            // 
            this.vlcPlayerControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vlcPlayerControl.Location = new System.Drawing.Point(0, 0);
            this.vlcPlayerControl.Name = "vlcPlayerControl";
            this.vlcPlayerControl.Position = 0D;
            this.vlcPlayerControl.Size = new System.Drawing.Size(420, 265);
            this.vlcPlayerControl.TabIndex = 1;
            this.vlcPlayerControl.Time = System.TimeSpan.Parse("00:00:00");
            this.vlcPlayerControl.Volume = 50;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.vlcPlayerControl);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.playerControlBar1);
            this.splitContainer.Size = new System.Drawing.Size(420, 314);
            this.splitContainer.SplitterDistance = 265;
            this.splitContainer.SplitterWidth = 1;
            this.splitContainer.TabIndex = 6;
            // 
            // playerControlBar1
            // 
            this.playerControlBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.playerControlBar1.Location = new System.Drawing.Point(0, 0);
            this.playerControlBar1.Name = "playerControlBar1";
            this.playerControlBar1.PauseEnabled = false;
            this.playerControlBar1.PlayEnabled = true;
            this.playerControlBar1.PlayerControl = null;
            this.playerControlBar1.PlayVisible = true;
            this.playerControlBar1.Size = new System.Drawing.Size(420, 48);
            this.playerControlBar1.TabIndex = 0;
            this.playerControlBar1.Volume = 0;
            // 
            // VideoPlayerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitContainer);
            this.MinimumSize = new System.Drawing.Size(250, 50);
            this.Name = "VideoPlayerControl";
            this.Size = new System.Drawing.Size(420, 314);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
