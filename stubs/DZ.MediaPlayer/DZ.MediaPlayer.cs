// Stand-in for the VLC media player library (DZ.MediaPlayer.*), which is not to be had. It plays
// nothing: a started medium ends right after Play returns (EndReached), and parsing finds no video track. Only the
// members that the program's media controls use.
using System;
using System.Windows.Forms;

namespace DZ.MediaPlayer
{
    /// <summary>A video track of a parsed medium.</summary>
    public class VideoTrackInfo
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    /// <summary>A parsed medium.</summary>
    public class PreparsedMedia
    {
        private readonly VideoTrackInfo[] videoTracks = new VideoTrackInfo[0];

        public VideoTrackInfo[] GetVideoTracks()
        {
            return videoTracks;
        }
    }

    /// <summary>The player behind a player control.</summary>
    public class Player
    {
        public PreparsedMedia ParseMediaInput(Vlc.Io.MediaInput input)
        {
            return new PreparsedMedia();
        }
    }
}

namespace DZ.MediaPlayer.Vlc.Io
{
    public enum MediaInputType
    {
        Path,
        MEDIA_Path = Path
    }

    /// <summary>A medium to play.</summary>
    public class MediaInput
    {
        public MediaInput(MediaInputType type, string source)
        {
            Type = type;
            Source = source;
        }

        public MediaInputType Type { get; private set; }

        public string Source { get; private set; }
    }
}

namespace DZ.MediaPlayer.Vlc.WindowsForms
{
    using DZ.MediaPlayer.Vlc.Io;

    /// <summary>The player control: a medium that is played ends right after Play returns.</summary>
    public class VlcPlayerControl : Control
    {
        private readonly Player player = new Player();
        private readonly Timer endTimer = new Timer { Interval = 100 };

        public VlcPlayerControl()
        {
            endTimer.Tick += OnEnd;
        }

        public event EventHandler EndReached;
        public event EventHandler Stopped;
        public event EventHandler EncounteredError;

        public EventHandler PositionChanged;

        public Player Player
        {
            get { return player; }
        }

        public bool IsInitialized { get; private set; }

        public double Position { get; set; }

        public TimeSpan Time { get; set; }

        public int Volume { get; set; }

        public void Initialize()
        {
            IsInitialized = true;
        }

        public void Initialize(Control control)
        {
            IsInitialized = true;
        }

        public void Play(MediaInput input)
        {
            endTimer.Start();
        }

        private void OnEnd(object sender, EventArgs e)
        {
            endTimer.Stop();
            Position = 1;
            if (PositionChanged != null)
            {
                PositionChanged(this, EventArgs.Empty);
            }
            if (EndReached != null)
            {
                EndReached(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            endTimer.Stop();
            Position = 0;
            if (Stopped != null)
            {
                Stopped(this, EventArgs.Empty);
            }
        }

        public void PauseOrResume()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                endTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
