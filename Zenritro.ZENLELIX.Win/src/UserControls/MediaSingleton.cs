using System;
using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    /// <summary>
    /// The one audio status bar and the one video player that the tasks of a test share. A part that was disposed
    /// with its test form is made anew for the next one.
    /// </summary>
    class MediaSingleton
    {
        private static readonly MediaSingleton instance = new MediaSingleton();

        private MediaStatusBar mediaStatusBar;
        private VideoPlayerControl videoPlayerControl;

        private MediaSingleton()
        {
        }

        public static MediaSingleton Instance
        {
            get { return instance; }
        }

        public MediaStatusBar MediaStatusBar
        {
            get
            {
                if (mediaStatusBar == null || mediaStatusBar.IsDisposed)
                {
                    mediaStatusBar = new MediaStatusBar();
                }
                return mediaStatusBar;
            }
        }

        public VideoPlayerControl VideoPlayerControl
        {
            get
            {
                if (videoPlayerControl == null || videoPlayerControl.IsDisposed)
                {
                    videoPlayerControl = new VideoPlayerControl();
                }
                return videoPlayerControl;
            }
        }

        /// <summary>
        /// Stops whatever plays; a failure is logged.
        /// </summary>
        public void SafeCloseInstance()
        {
            try
            {
                if (mediaStatusBar != null && !mediaStatusBar.IsDisposed && mediaStatusBar.Playing)
                {
                    mediaStatusBar.Stop();
                }
                if (videoPlayerControl != null && !videoPlayerControl.IsDisposed && videoPlayerControl.Playing)
                {
                    videoPlayerControl.Stop();
                }
            }
            catch (Exception ex)
            {
                LogManager.Warn("Media could not be stopped", ex);
            }
        }
    }
}
