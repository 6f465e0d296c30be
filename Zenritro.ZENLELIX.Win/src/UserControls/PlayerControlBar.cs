/*
 * A Windows Forms bar that wraps a VlcPlayerControl with play, pause and stop buttons and a 0 to
 * 100 volume slider. The play and pause buttons do not drive the player themselves. They raise the
 * StartMedia and PauseResumeMedia delegates, and the owner acts on them, for example by calling
 * Play or PauseOrResume. The stop button calls Stop. The playing flag and the stop button's
 * Enabled state track whether a medium runs: Play sets them, and Finish clears them when the
 * medium is stopped or ends. PlayerControl must be assigned before Play is called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DZ.MediaPlayer.Vlc.Io;
using DZ.MediaPlayer.Vlc.WindowsForms;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    /// <summary>
    /// The bar under the video player: play, pause, stop and the volume of the player control it drives.
    /// </summary>
    public class PlayerControlBar : UserControl
    {
        /// <summary>
        /// A handler may set Cancel on the CancelableEventArgs to refuse the start.
        /// </summary>
        public delegate void StartMediaEventHandler(object sender, CancelableEventArgs e);

        /// <summary>
        /// These are public delegate fields, not events, so the owner assigns or combines them
        /// directly. A null field means nobody is told, and ClearPreviousEvents drops them all at
        /// once.
        /// </summary>
        public StartMediaEventHandler StartMedia;
        public EventHandler StopMedia;
        public EventHandler PauseResumeMedia;
        public EventHandler EndReached;

        private VlcPlayerControl playerControl;
        /// <summary>
        /// True from Play until Stop, the end of the medium or a cancelled start. It gates the
        /// pause click and decides whether Stop raises StopMedia.
        /// </summary>
        private bool playing;
        private Button playButton;
        private Button pauseButton;
        private Button stopButton;
        private TrackBar volumeTrackBar;

        public PlayerControlBar()
        {
            // Must run before Reset, because Reset touches stopButton, which InitializeComponent
            // creates.
            InitializeComponent();
            Reset();
        }

        public VlcPlayerControl PlayerControl
        {
            get { return playerControl; }
            // Moves the EndReached subscription from the old control to the new one, so only the
            // current player's end reaches this bar. It then pushes the slider's volume so the new
            // player matches what the bar shows.
            set
            {
                if (playerControl != null)
                {
                    playerControl.EndReached -= PlayerControl_EndReached;
                }
                playerControl = value;
                if (playerControl != null)
                {
                    playerControl.EndReached += PlayerControl_EndReached;
                    playerControl.Volume = Volume;
                }
            }
        }

        public bool PlayEnabled
        {
            get { return playButton.Enabled; }
            set { playButton.Enabled = value; }
        }

        public bool PauseEnabled
        {
            get { return pauseButton.Enabled; }
            set { pauseButton.Enabled = value; }
        }

        public bool PlayVisible
        {
            get { return playButton.Visible; }
            set { playButton.Visible = value; }
        }

        /// <summary>
        /// TrackBar throws ArgumentOutOfRangeException for values outside its range of 0 to 100. A
        /// change fires ValueChanged, which forwards the value to the player.
        /// </summary>
        public int Volume
        {
            get { return volumeTrackBar.Value; }
            set { volumeTrackBar.Value = value; }
        }

        /// <summary>
        /// There is no null check here, unlike Stop and PauseOrResume, so PlayerControl must
        /// already be set. The file name is passed as a path input.
        /// </summary>
        public void Play(string fileName)
        {
            playerControl.Play(new MediaInput(MediaInputType.Path, fileName));
            playing = true;
            stopButton.Enabled = true;
        }

        /// <summary>
        /// Stops the medium; StopMedia tells of it when one was playing.
        /// </summary>
        public void Stop()
        {
            // Captured before Finish clears the flag. Stopping an idle bar still resets the
            // buttons but raises nothing.
            bool wasPlaying = playing;
            if (playerControl != null)
            {
                playerControl.Stop();
            }
            Finish(wasPlaying ? StopMedia : null, EventArgs.Empty);
        }

        public void PauseOrResume()
        {
            if (playerControl != null)
            {
                playerControl.PauseOrResume();
            }
        }

        /// <summary>
        /// Puts the buttons back as they are before a medium is played.
        /// </summary>
        public void Reset()
        {
            playing = false;
            stopButton.Enabled = false;
        }

        /// <summary>
        /// Removes every handler, so a new owner can assign fresh ones without the previous owner's
        /// handlers also firing.
        /// </summary>
        public void ClearPreviousEvents()
        {
            StartMedia = null;
            StopMedia = null;
            PauseResumeMedia = null;
            EndReached = null;
        }

        /// <summary>
        /// The shared ending path for a stop and for the end of a medium. State is cleared before
        /// the handler runs, so the handler sees an idle bar and may call Play again.
        /// </summary>
        private void Finish(EventHandler handler, EventArgs e)
        {
            playing = false;
            stopButton.Enabled = false;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Raises EndReached whatever the playing flag says.
        /// </summary>
        private void PlayerControl_EndReached(object sender, EventArgs e)
        {
            Finish(EndReached, e);
        }

        /// <summary>
        /// The click itself starts nothing. The playing flag becomes true only if a StartMedia
        /// handler calls Play, and a cancel sets it back to false.
        /// </summary>
        private void PlayButton_Click(object sender, EventArgs e)
        {
            var args = new CancelableEventArgs();
            if (StartMedia != null)
            {
                StartMedia(this, args);
            }
            if (args.Cancel)
            {
                playing = false;
            }
        }

        private void PauseButton_Click(object sender, EventArgs e)
        {
            // A pause click is ignored while nothing plays. The bar leaves the actual
            // PauseOrResume call to the handler.
            if (playing && PauseResumeMedia != null)
            {
                PauseResumeMedia(this, e);
            }
        }

        private void StopButton_Click(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Slider moves made before a player is assigned stay in the track bar and are pushed when
        /// PlayerControl is set.
        /// </summary>
        private void VolumeTrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (playerControl != null)
            {
                playerControl.Volume = volumeTrackBar.Value;
            }
        }

        /// <summary>
        /// Each button is 48 by 40 at y 4 and is added to this control with its click handler
        /// wired.
        /// </summary>
        private Button CreateButton(string glyph, int x, EventHandler click)
        {
            var button = new Button();
            button.Font = new Font("TaskMedia", 24F, FontStyle.Regular, GraphicsUnit.Pixel);
            button.Location = new Point(x, 4);
            button.Size = new Size(48, 40);
            button.Text = glyph;
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// The buttons sit at x 4, 56 and 108: 4 plus 48 is 52, and a 4-pixel gap gives 56. The
        /// track bar is anchored top-right, so it keeps its distance from the right edge when the
        /// bar is resized. Its value of 50 is set before the ValueChanged handler is attached.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            playButton = CreateButton("\x34", 4, PlayButton_Click);
            pauseButton = CreateButton("\x3b", 56, PauseButton_Click);
            stopButton = CreateButton("\x3c", 108, StopButton_Click);
            volumeTrackBar = new TrackBar();
            volumeTrackBar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            volumeTrackBar.AutoSize = false;
            volumeTrackBar.Location = new Point(300, 4);
            volumeTrackBar.Maximum = 100;
            volumeTrackBar.Name = "volumeTrackBar";
            volumeTrackBar.Size = new Size(110, 40);
            volumeTrackBar.TickStyle = TickStyle.None;
            volumeTrackBar.Value = 50;
            volumeTrackBar.ValueChanged += VolumeTrackBar_ValueChanged;
            Controls.Add(volumeTrackBar);
            Name = "PlayerControlBar";
            Size = new Size(420, 48);
            ResumeLayout(false);
        }
    }
}
