using System;
using System.Drawing;
using System.Windows.Forms;
using DZ.MediaPlayer.Vlc.Io;

namespace Zenritro.ZENLELIX.Win.UserControls {
    public partial class VideoPlayerControl : UserControl {
        #region Fields and Constructor & Properties

        private bool playing;

        public EventHandler EndReached;
        public EventHandler Stopped;
        public EventHandler EncounteredError;
        public EventHandler ButtonPlayClicked;

        public VideoPlayerControl() {
            InitializeComponent();

            playerControlBar1.PlayerControl = vlcPlayerControl;
            vlcPlayerControl.EndReached += this.PlayerControl_EndReached;
            vlcPlayerControl.Stopped += this.PlayerControl_Stopped;
            vlcPlayerControl.EncounteredError += this.PlayerControl_EncounteredError;

            splitContainer.DataBindings.Add("BackColor", vlcPlayerControl, "BackColor");
            vlcPlayerControl.Initialize();
            AttachControlEvents();
        }

        // Events are detached and reattached to suppress spurious events that were
        // causing the video to reset
        private void AttachControlEvents() {
            playerControlBar1.StartMedia += new PlayerControlBar.StartMediaEventHandler(playerControlBar1_StartMedia);
            playerControlBar1.StopMedia += new EventHandler(playerControlBar1_StopMedia);
            playerControlBar1.PauseResumeMedia += new EventHandler(playerControlBar1_PauseResumeMedia);
        }

        public PlayerControlBar PlayerControl {
            get { return playerControlBar1; }
        }

        public DZ.MediaPlayer.Player Player {
            get { return vlcPlayerControl.Player; }
        }

        public DZ.MediaPlayer.PreparsedMedia GetMediaInformation(string fileName) {
            MediaInput mi = new MediaInput(MediaInputType.Path, fileName);
            return Player.ParseMediaInput(mi);
        }

        #endregion

        public void Play(string fileName) {
            if(!vlcPlayerControl.IsInitialized) {
                vlcPlayerControl.Initialize(this);
            }
            
            MediaInput mi = new MediaInput(MediaInputType.Path, fileName);
            vlcPlayerControl.Play(mi);
            playing = true;
        }

        // This must be called whenever a media file is changed before playing
        public void Reset() {
            if(this.playing) {
                Stop();
            }
            playerControlBar1.Reset();
            playerControlBar1.StartMedia = new PlayerControlBar.StartMediaEventHandler(playerControlBar1_StartMedia);
            playerControlBar1.StopMedia = new EventHandler(playerControlBar1_StopMedia);
        }

        public void Stop() {
            playerControlBar1.Stop();
        }

        public void PauseOrResume() {
            vlcPlayerControl.PauseOrResume();
        }



        public Size PlayerControlSize {
            get { return this.vlcPlayerControl.Size; }
            set { this.Size = new Size(value.Width, value.Height + splitContainer.Panel2.Height); }
        }



        /// <summary>
        /// This method sets the size of the videoplayer
        /// The minimum size parameter should be a little wider than controlbar width
        /// if the minimumSize height and width are smaller than videoSize,
        /// the videoplayer size is set to video size
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="minimumSize">Minimum Size of the control</param>
        public void MatchVideoSize(string fileName, Size minimumSize) {
            DZ.MediaPlayer.PreparsedMedia mi = this.GetMediaInformation(fileName);

            if(mi.GetVideoTracks().Length > 0) {
                DZ.MediaPlayer.VideoTrackInfo vti = mi.GetVideoTracks()[0];
                Size videoSize = new Size(vti.Width, vti.Height);

                // this block expands the size of the control to match width of player control bar
                // when the video height is less than the player control bar width.
                // For example when the media is audio only
                if(vti.Width < minimumSize.Width) {
                    videoSize.Height = (int) (videoSize.Height *(1f * minimumSize.Width / videoSize.Width));
                    videoSize.Width = minimumSize.Width;
                }

                if(vti.Height < minimumSize.Height) {
                    videoSize.Width = (int) (videoSize.Width *(1f * minimumSize.Height / videoSize.Height));
                    videoSize.Height = minimumSize.Height;
                }

                this.PlayerControlSize = videoSize;
            }
        }

        public bool Playing {
            get { return playing; }
        }

        void PlayerControl_EndReached(object sender, EventArgs e) {
            playing = false;
            if(EndReached != null) {
                EndReached(this, e);
            }
        }

        void PlayerControl_Stopped(object sender, EventArgs e) {
            if(Stopped != null) {
                Stopped(this, e);
            }
        }

        void PlayerControl_EncounteredError(object sender, EventArgs e) {
            if(EncounteredError != null) {
                EncounteredError(sender, e);
            }
        }

        void playerControlBar1_StopMedia(object sender, EventArgs e) {
            playing = false;
        }

        void playerControlBar1_StartMedia(object sender, EventArgs e) {
            playing = true;
        }
        void playerControlBar1_PauseResumeMedia(object sender, EventArgs e) {

        }

        public void ClearPreviousEvents() {
            playerControlBar1.ClearPreviousEvents();
            AttachControlEvents();
        }
    }
}
