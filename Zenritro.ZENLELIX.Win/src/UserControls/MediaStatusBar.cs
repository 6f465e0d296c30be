using System;
using System.ComponentModel;
using System.Windows.Forms;
using DZ.MediaPlayer;
using DZ.MediaPlayer.Vlc.Io;
using DZ.MediaPlayer.Vlc.WindowsForms;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public class MediaStatusBar : UserControl
    {
        private VlcPlayerControl player;

        public EventHandler StartMedia;
        public EventHandler EndReached;
        private object playingObjectId;
        private IContainer components;
        private TrackBar volumeTrackBar;
        private Label label;
        private ProgressBar progressBar;

        private bool hideDelayOnEnd;
        private static int lastVolume = -1;//stores the last known volume to keep it across media

        private bool isPaused;

        /// <summary>
        /// Initializes and attaches VlcPlayerControl if not exists.
        /// </summary>
        public void InitializeVlcPlayer()
        {
            if(this.PlayerControl != null) return;

            this.player = new VlcPlayerControl();
            this.PlayerControl.PositionChanged = this.OnPositionChanged;
            this.PlayerControl.EndReached += this.player_EndReached;
        }


        public MediaStatusBar()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeVlcPlayer();
            InitializeComponent2();

            InitializeVolume();
        }

        /// <summary>
        /// A gets or sets value determining if we should wait at the end of the media before closing the form a bit.
        /// When we close right after the end of the audio it is usually the case that last 0.5 second is missing. Delay helps to prevent this.
        /// </summary>
        public bool HideDelayOnEnd
        {
            get { return hideDelayOnEnd; }
            set { hideDelayOnEnd = value; }
        }

        public object PlayingObjectId
        {
            get { return playingObjectId; }
        }

        public Boolean Playing
        {
            get { return this.playingObjectId != null; }
        }

        private VlcPlayerControl PlayerControl
        {
            get { return this.player; }
        }


        private void InitializeVolume()
        {
            if (lastVolume >= 0)
            {
                this.volumeTrackBar.Value = lastVolume;
                return;
            }

            this.volumeTrackBar.Value = (int)(this.volumeTrackBar.Maximum * this.PlayerControl.Volume / 100.0);
        
        }

        private Player Player
        {
            get { return PlayerControl.Player; }
        }

        /// <summary>
        /// Parses the input media file, so that the actual length could be obtained.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>PreparsedMedia.</returns>      
        public PreparsedMedia GetMediaInformation(string fileName)
        {

            MediaInput input = new MediaInput(MediaInputType.MEDIA_Path, fileName);
            PreparsedMedia media = Player.ParseMediaInput(input);

            return media;
        }

        public int Volume
        {
            get { return this.volumeTrackBar.Value; }
            set { this.volumeTrackBar.Value = value; }
        }

        public int MaxVolume
        {
            get { return this.volumeTrackBar.Maximum; }

        }

        private void OnVolumeChanged(object sender, EventArgs e)
        {
            try
            {
                TrackBar trackBar = (TrackBar)sender;
                int val = (int)(1.0 * trackBar.Value / trackBar.Maximum * 100);

                PlayerControl.Volume = val;
                lastVolume = trackBar.Value;
            }
            catch (Exception)
            {
            }
        }

        private void OnPositionChanged(object sender,EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new System.Threading.ThreadStart(UpdateProgress));
                return;
            }

            UpdateProgress();
        }

        private void UpdateProgress()
        {
            this.progressBar.Tag = false;
            
            try
            {
                int val = (int)(PlayerControl.Position * 100.0);
                if (val > 100)
                    val = 100;
                if (val != this.progressBar.Value)
                    this.progressBar.Value = val > this.progressBar.Maximum ? this.progressBar.Maximum : val;

                this.progressBar.Value = val;
            }
            finally
            {
                this.progressBar.Tag = true;
            }
        }

        public void Play(string fileName, object objectId)
        {
            if (objectId == null)
                objectId = new object();

            if (!this.player.IsInitialized)
            {
                this.player.Initialize(this); //it requires control to be initialized with a control to which to sync, not FormTask, not MainForm, but MediaStatusBar which is a UserControl (which is later child of MAinForm), because even if we init with correct control, if we dont pass control as a parameter to Initialize(), no events are called. Also commands are slow when played on completely different control, they are fast on the same control for which we call the initialization 
            }
            else if (this.playingObjectId != null)
            {
                Stop();
            }
            

            this.playingObjectId = objectId;

            MediaInput input = new MediaInput(MediaInputType.MEDIA_Path, fileName);
            PlayerControl.Play(input);
            this.IsPaused = false;
            OnStartMedia(this, null);
        }

        public void Stop()
        {
            if (PlayerControl != null)
            {
                PlayerControl.Stop();
            }

            OnStopped();
        }

        private void OnStartMedia(object sender,EventArgs e)
        {
            if (StartMedia != null)
                StartMedia(this, e);
        }

        private void OnStopped()
        {
            if (EndReached != null)
                EndReached(this, null);


            playingObjectId = null;
        }

        public void player_EndReached(object sender, EventArgs e)
        {
            this.progressBar.Value = this.progressBar.Maximum;

            if (EndReached != null)
                EndReached(this, null);

            playingObjectId = null;
        }

        /// <summary>
        /// Gets a value indicating whether Media is paused or not.
        /// </summary>
        /// <value><c>true</c> if this instance is paused; otherwise, <c>false</c>.</value>
        public bool IsPaused
        {
            get { return this.isPaused; }
            private set { this.isPaused = value; }
        }
        public void PauseOrResume()
        {
            if (PlayerControl != null)
                PlayerControl.PauseOrResume();

            this.IsPaused = !this.IsPaused;
        }
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && this.components != null)
            {
                if (Playing) Stop();

                this.components.Dispose();
                this.player.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent2()
        {
            this.components = new Container();
            this.volumeTrackBar = new TrackBar();
            this.label = new Label();
            this.progressBar = new ProgressBar();
            ((ISupportInitialize)(this.volumeTrackBar)).BeginInit();
            this.SuspendLayout();

            // volumeTrackBar
            this.volumeTrackBar.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.volumeTrackBar.AutoSize = false;
            this.volumeTrackBar.Location = new System.Drawing.Point(140, -3);
            this.volumeTrackBar.Margin = new Padding(0);
            this.volumeTrackBar.Name = "bec";
            this.volumeTrackBar.Size = new System.Drawing.Size(110, 40);
            this.volumeTrackBar.TabIndex = 7;
            this.volumeTrackBar.TickStyle = TickStyle.Both;
            this.volumeTrackBar.ValueChanged += new EventHandler(this.OnVolumeChanged);

            // label
            this.label.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.label.AutoSize = true;
            this.label.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label.Location = new System.Drawing.Point(126, 4);
            this.label.Name = "label1";
            this.label.Size = new System.Drawing.Size(21, 24);
            this.label.TabIndex = 9;
            this.label.Text = "";

            // progressBar
            this.progressBar.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.progressBar.Location = new System.Drawing.Point(3, 11);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(110, 12);
            this.progressBar.TabIndex = 6;

            // MediaStatusBar
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.label);
            this.Controls.Add(this.volumeTrackBar);
            this.Controls.Add(this.progressBar);
            this.Name = "MediaStatusBar";
            this.Size = new System.Drawing.Size(247, 36);
            ((ISupportInitialize)(this.volumeTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion





    }
}
