/*
 * Shows one Resource inside a WinForms user control by building a single child control chosen by
 * resource type: an HTML WebBrowser for text, a PictureBox for pictures, the shared video player
 * wrapped in a bordered panel, a play button that drives the shared audio status bar, or a
 * download control. Every display path clears Controls, sets ControlMode and builds the child, and
 * the sizing and alignment code then works on Controls[0]. Playback goes through MediaSingleton,
 * so all instances share one video player and one status bar, and the static _playerControlBar
 * remembers the last video bar across instances. Play limits compare MaximumPlayCount with
 * ActualPlayCount through CanPlayAgain before and after each playback. Text height is only known
 * once the browser finishes loading, when DocumentCompleted measures the body, resizes and raises
 * SizingComplete.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Properties;
using System.ComponentModel;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public class ResourceControl : UserControl, IResizableComponent
    {
        /// <summary>
        /// Handed to MatchVideoSize together with the file name each time a video is displayed.
        /// </summary>
        public static readonly Size MinimumVideoSize = new Size(352, 272);
        internal const int ImgWidth = 130;
        /// <summary>
        /// Font size in pixels used by the overload that takes a window handle.
        /// </summary>
        private const int FontSizeZENLELIX = 18;
        private const string UnitPixel = "px";
        /// <summary>
        /// Initial browser height before DocumentCompleted measures the real content height.
        /// </summary>
        private const int DefaultHeight = 1024;

        /// <summary>
        /// Only the null-resource branch of Initialize sets Hidden; the unknown-type branch hides
        /// the control but leaves the previous mode in place.
        /// </summary>
        public enum ResurceControlMode
        {
            Hidden,
            Text,
            Image,
            Video,
            Audio,
            Download,
        }

        /// <summary>
        /// Read by CenterHorizontal; Left leaves the child's Left untouched. Only the picture
        /// branch of Initialize assigns it, so other modes keep the last value, Center by default.
        /// </summary>
        public enum ResourceAlignment
        {
            Left,
            Center,
            Right
        }

        public event EventHandler MediaPlayStarted;
        public event EventHandler MediaPlayFinished;
        public event EventHandler ComponentHeightUpdated;
        /// <summary>
        /// Added to the measured text size in DocumentCompleted: Horizontal to the width, only
        /// Bottom to the height. Passing noMargin replaces it with 1,0,1,0 and nothing sets it
        /// back.
        /// </summary>
        public Padding BodyMargin = new Padding(5, 0, 5, 0);
        private UniqueResourceIdentification _uniqueResourceIdentification;
        /// <summary>
        /// Set by ResizeWidth for non-text modes so that UpdateSize in Image mode keeps the given
        /// width instead of shrinking to the picture.
        /// </summary>
        private bool _alwaysWidth = false;
        private bool _useDefaultBackgroundColor = false;
        /// <summary>
        /// When set, UpdateSize in Text mode applies these to the control instead of the child's
        /// size; DocumentCompleted stores the measured size here.
        /// </summary>
        private int? _width;
        /// <summary>
        /// Explicit body colour, set only by the five-argument overload; it wins over every other
        /// colour choice in DocumentCompleted and stays for later text loads.
        /// </summary>
        private string _backgroundColorString;
        private ResourceAlignment _resourceAlignment = ResourceAlignment.Center;
        public WebBrowser wbDescription;

        /// <summary>
        /// Reapplied to the browser by the InnerHtml setter so re-measuring starts from the initial
        /// width and DefaultHeight.
        /// </summary>
        private Size _textContentSize;
        private ResurceControlMode _controlMode;
        private Resource _resource;

        /// <summary>
        /// Static, so initializing any ResourceControl stops and forgets the video bar set up by
        /// any other instance.
        /// </summary>
        private static PlayerControlBar _playerControlBar;
        private Button _playAudioButton;
        private DownloadResourceControl _downloadControl;

        private int? _height;

        /// <summary>
        /// Raised from DocumentCompleted only when the measured text size differs from the
        /// browser's current size.
        /// </summary>
        public EventHandler<SizingCompleteEventArgs> SizingComplete;

        public ResourceControl()
        {
        }

        public ResurceControlMode ControlMode
        {
            get { return _controlMode; }
            private set { _controlMode = value; }
        }

        /// <summary>
        /// Clears the children and stops the previous video bar before dispatching on
        /// resource.Type. Only the video, audio and file paths store the resource in Resource; text
        /// and picture paths leave it as it was.
        /// </summary>
        public void Initialize(Resource resource, UniqueResourceIdentification uniqueResourceIdentification, ResourceAlignment align = ResourceAlignment.Center)
        {
            this.Controls.Clear();

            _uniqueResourceIdentification = uniqueResourceIdentification;

            if (_playerControlBar != null)
            {
                _playerControlBar.Stop();
                _playerControlBar = null;
            }

            if (resource != null)
            {
                this.Visible = true;
                switch (resource.Type)
                {
                    case ResourceType.Text:
                        Initialize(resource.Text);
                        break;
                    case ResourceType.Picture:
                        _resourceAlignment = align;
                        Initialize(resource.Image);
                        break;
                    case ResourceType.Video:
                        // An empty video with no file name gets a placeholder picture instead of a
                        // player.
                        if (resource.IsEmpty && string.IsNullOrEmpty(resource.FileName))
                        {
                            // isDefaultImage true leaves the PictureBox background at its default;
                            // the new padding moves only the top to 10 and keeps the other sides.
                            var defaultImage = AddImage(Resources.video, true);
                            defaultImage.Padding = new Padding(defaultImage.Padding.Left, 10, defaultImage.Padding.Right,
                                defaultImage.Padding.Bottom);
                        }
                        else
                            DisplayVideo(resource);
                        break;
                    case ResourceType.Audio:
                        if (resource.IsEmpty && string.IsNullOrEmpty(resource.FileName))
                        {
                            var defaultImage = AddImage(Resources.audio, true);
                            defaultImage.Padding = new Padding(defaultImage.Padding.Left, 10, defaultImage.Padding.Right,
                                defaultImage.Padding.Bottom);
                        }
                        else
                            DisplayAudio(resource);
                        break;
                    case ResourceType.File:
                        DisplayDownload(resource);
                        break;
                    default:
                        // Unknown types collapse to zero height so they take no room in the parent
                        // layout.
                        Height = 0;
                        Visible = false;
                        break;
                }
            }
            else
            {
                this.Visible = false;
                ControlMode = ResurceControlMode.Hidden;
            }
        }

        /// <summary>
        /// Stops only the video bar; audio in the shared status bar keeps playing.
        /// </summary>
        public void StopMedia()
        {
            if (_playerControlBar != null)
            {
                _playerControlBar.Stop();
            }
        }

        /// <summary>
        /// Defaults to 18 px with the normal body margin.
        /// </summary>
        public void Initialize(string textOnly)
        {
            Initialize(textOnly, 18, "px");
        }

        public void Initialize(string textOnly, int fontSizePt)
        {
            Initialize(textOnly, fontSizePt, "px", false);
        }

        /// <summary>
        /// Uses MyWebBrowser built with the given handle and the fixed 18 px size. Unlike the
        /// four-argument overload it leaves _textContentSize unchanged and attaches no Navigating
        /// handler.
        /// </summary>
        public void Initialize(string textOnly, IntPtr hwnd)
        {
            // This SuspendLayout is balanced by the ResumeLayout at the end of DocumentCompleted,
            // so layout stays suspended until the browser reports completion.
            SuspendLayout();
            this.Controls.Clear();
            this.Visible = true;
            ControlMode = ResurceControlMode.Text;
            wbDescription = new MyWebBrowser(hwnd)
            {
                AllowWebBrowserDrop = false,
                IsWebBrowserContextMenuEnabled = false,
                ScrollBarsEnabled = false,
                WebBrowserShortcutsEnabled = false,
                Width = this.Width,
                Parent = this,
                Margin = new Padding(0, 0, 0, 0),
                Height = DefaultHeight
            };
            wbDescription.WebBrowserShortcutsEnabled = false;
            wbDescription.DocumentCompleted += DocumentCompleted;
            var content = BuildZENLELIXTextHtml(textOnly, FontSizeZENLELIX, "px", false);
            // A fresh browser has no document yet, so DocumentText alone loads it; otherwise the
            // existing document is reopened and written before DocumentText is also set.
            if (wbDescription.Document == null)
            {
                wbDescription.DocumentText = content;
            }
            else
            {
                wbDescription.Document.OpenNew(true);
                wbDescription.Document.Write(content);
                wbDescription.DocumentText = content;
            }
        }

        /// <summary>
        /// Builds the browser at the control's current width and DefaultHeight; its real size is
        /// set later by DocumentCompleted.
        /// </summary>
        public void Initialize(string textOnly, int fontSizePx, string unit, bool noMargin = false)
        {
            if (noMargin)
            {
                BodyMargin = new Padding(1, 0, 1, 0);
            }

            // Matched by the ResumeLayout in DocumentCompleted, which runs once the browser
            // finishes loading.
            SuspendLayout();
            this.Controls.Clear();
            this.Visible = true;

            ControlMode = ResurceControlMode.Text;
            wbDescription = new WebBrowser
            {
                AllowWebBrowserDrop = false,
                IsWebBrowserContextMenuEnabled = false,
                ScrollBarsEnabled = false,
                WebBrowserShortcutsEnabled = false,
                Width = this.Width,
                Parent = this,
                Margin = new Padding(0, 0, 0, 0),
                Height = DefaultHeight
            };
            // Remembered so the InnerHtml setter can reset the browser to this size before
            // measuring new content.
            _textContentSize = new Size(this.Width, DefaultHeight);

            wbDescription.WebBrowserShortcutsEnabled = false;
            wbDescription.DocumentCompleted += DocumentCompleted;
            wbDescription.Navigating += WbDescriptionOnNavigating;

            var content = BuildZENLELIXTextHtml(textOnly, fontSizePx, unit, noMargin);

            if (wbDescription.Document == null)
            {
                wbDescription.DocumentText = content;
            }
            else
            {
                wbDescription.Document.OpenNew(true);
                wbDescription.Document.Write(content);
                wbDescription.DocumentText = content;
            }
        }

        /// <summary>
        /// Loading DocumentText navigates to about:blank, so that is let through; any other
        /// navigation, such as a clicked link, is passed with its URL to an external process and
        /// cancelled so the shown text stays in place.
        /// </summary>
        private void WbDescriptionOnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (e.Url.ToString() != "about:blank")
            {
                System.Diagnostics.Process.Start("BROWSER_PROGRAM", e.Url.ToString());
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Requires a loaded text document containing the element built by BuildZENLELIXTextHtml.
        /// It swaps that body's content in place and calls DocumentCompleted directly to
        /// re-measure, which also runs ResumeLayout.
        /// </summary>
        public string InnerHtml
        {
            set
            {
                wbDescription.Size = _textContentSize;
                wbDescription.Document.GetElementById("zenlelixBodyElement").InnerHtml = value;
                DocumentCompleted(this, null);
            }
        }

        /// <summary>
        /// Places the text unescaped inside one styled span, so it may carry markup. Example: "Hi",
        /// 18, "px", false gives &lt;body class= zenlelixBody id='zenlelixBodyElement'&gt;&lt;span
        /// style='font-size: 18px;'&gt;Hi&lt;/span&gt;&lt;/body&gt;. DocumentCompleted measures
        /// that span as the body's first child.
        /// </summary>
        private static string BuildZENLELIXTextHtml(string text, int fontSizePx, string unit, bool noMargin)
        {
            string zenlelixBodyClass = noMargin ? "zenlelixBodyNoMargin" : "zenlelixBody";
            string zenlelixBody = String.Format("<body class= {0} id='zenlelixBodyElement'>",zenlelixBodyClass);
            zenlelixBody += string.Format("<span style='font-size: {0}{1};'>{2}</span>", fontSizePx, unit, text);
            zenlelixBody += "</body>";
            return zenlelixBody;
        }

        /// <summary>
        /// Stores the colour before loading so DocumentCompleted can apply it once the document is
        /// ready.
        /// </summary>
        public void Initialize(string textOnly, int fontSizePx, string unit, string bgcolor, bool noMargin)
        {
            _backgroundColorString = bgcolor;
            Initialize(textOnly, fontSizePx, unit, noMargin);
        }

        public void Initialize(Image image)
        {
            AddImage(image, false);
        }

        /// <summary>
        /// AutoSize makes the PictureBox follow the image once it is assigned, so the 100×50
        /// starting size is replaced; UpdateSize then copies that size to this control in Image
        /// mode and aligns it. The PictureBox is returned so callers can adjust its padding.
        /// </summary>
        private PictureBox AddImage(Image image, bool isDefaultImage)
        {
            SuspendLayout();
            this.Controls.Clear();
            this.Visible = true;

            ControlMode = ResurceControlMode.Image;

            var imageControl = new PictureBox();
            ((ISupportInitialize) (imageControl)).BeginInit();
            if (!isDefaultImage)
            {
                imageControl.BackColor = Color.White;
            }
            imageControl.Location = new Point(0, 0);
            imageControl.Size = new Size(100, 50);
            imageControl.SizeMode = PictureBoxSizeMode.AutoSize;
            imageControl.TabStop = false;
            Controls.Add(imageControl);
            ((ISupportInitialize) (imageControl)).EndInit();
            imageControl.Image = image;

            UpdateSize();
            
            ResumeLayout(true);
            return imageControl;
        }

        /// <summary>
        /// Positions only Controls[0]. Example: control width 600 and child width 130 give Left 235
        /// for Center and 470 for Right.
        /// </summary>
        public void CenterHorizontal()
        {
            if (this.Controls.Count > 0)
            {
                Control ctrl = this.Controls[0];

                switch (_resourceAlignment)
                {
                    case ResourceAlignment.Center:
                        ctrl.Left = (this.Width - ctrl.Width)/2;
                        break;
                    case ResourceAlignment.Right:
                        ctrl.Left = this.Width - ctrl.Width;
                        break;
                }
            }
        }

        public Resource Resource
        {
            get { return _resource; }
            private set { _resource = value; }
        }

        /// <summary>
        /// Reuses the singleton video player. Its earlier handlers are cleared before this control
        /// subscribes, so a player last used by another control does not call back into it.
        /// </summary>
        private void DisplayVideo(Resource resource)
        {
            SuspendLayout();
            this.Controls.Clear();
            Resource = resource;

            ControlMode = ResurceControlMode.Video;
            VideoPlayerControl video = MediaSingleton.Instance.VideoPlayerControl;

            video.ClearPreviousEvents();

            video.PlayerControl.StartMedia += ShowElementOnStart;
            video.PlayerControl.PauseResumeMedia += PlayerControlOnPauseResumeMedia;

            // The file is unlocked before MatchVideoSize reads it.
            Resource.UnlockFile();
            video.MatchVideoSize(Resource.FileName, MinimumVideoSize);

            // Example: MaximumPlayCount 2 with ActualPlayCount 2 disables Play and leaves end and
            // stop unhooked.
            if (!CanPlayAgain(Resource))
            {
                video.PlayerControl.PlayEnabled = false;
            }
            else
            {
                video.PlayerControl.PlayEnabled = true;
                video.PlayerControl.PauseEnabled = Resource.AllowStopPlaying;

                video.PlayerControl.EndReached += OnVideoPlayFinished;
                video.PlayerControl.StopMedia += OnVideoPlayFinished;
            }

            _playerControlBar = video.PlayerControl;

            Panel panel = WrapMedia(video);

            // Controls[0] is the panel just parented by WrapMedia, so the whole player is greyed
            // out when no plays remain.
            if (!CanPlayAgain(Resource)) this.Controls[0].Enabled = false;

            // The control takes the panel height, which WrapMedia copied from the player.
            Height = panel.Height;
            CenterHorizontal();
            ResumeLayout(true);
        }

        /// <summary>
        /// If this resource is the status bar's current item, the click toggles pause. Otherwise it
        /// may ask before replacing other media, stops any video, starts this file under this
        /// control's id and counts one play; a resume never counts as a play.
        /// </summary>
        private void PlayAudioButtonOnClick(object sender, EventArgs eventArgs)
        {
            if (IsAudioPlaying())
            {
                MediaSingleton.Instance.MediaStatusBar.PauseOrResume();
                UpdateAudioPlayButtonText();
            }
            else
            {
                // The dialog appears only when some media is playing; answering No leaves that
                // playback untouched.
                if (IsCompositeTaskMediaIsPlaying() && !IsUserSelectContinuePlaying())
                {
                    return;
                }

                if (MediaSingleton.Instance.VideoPlayerControl.Playing)
                {
                    MediaSingleton.Instance.VideoPlayerControl.Stop();
                }

                MediaSingleton.Instance.MediaStatusBar.Play(Resource.FileName, _uniqueResourceIdentification);
                OnMediaPlayStarted(this, null);
                // Update PlayCount
                Resource.ActualPlayCount += 1;

                // When stopping is not allowed, the button is disabled after starting so the user
                // cannot pause it.
                _playAudioButton.Enabled = Resource.AllowStopPlaying;

                UpdateAudioPlayButtonText();
            }
        }

        /// <summary>
        /// Callers can pass the state to skip the query; OnMediaPlayFinished passes false. The play
        /// glyph is also shown while the status bar is paused.
        /// </summary>
        private void UpdateAudioPlayButtonText(bool? isAudioPlaying = null)
        {
            if (!isAudioPlaying.HasValue)
            {
                isAudioPlaying = IsAudioPlaying();
            }

            if (!isAudioPlaying.Value || MediaSingleton.Instance.MediaStatusBar.IsPaused)
            {
                _playAudioButton.Text = '\x34'.ToString(); // Play icon
            }
            else
            {
                _playAudioButton.Text = '\x3b'.ToString(); // Pause icon
            }
        }

        /// <summary>
        /// Compares this control's id with the status bar's current id through object.Equals; a
        /// null current id means nothing is playing.
        /// </summary>
        private bool IsAudioPlaying()
        {
            var playingObjectId = MediaSingleton.Instance.MediaStatusBar.PlayingObjectId;
            if (playingObjectId == null)
            {
                return false;
            }
            return ((object)_uniqueResourceIdentification).Equals(playingObjectId);
        }

        /// <summary>
        /// Forwards pause or resume to whichever bar raised the event.
        /// </summary>
        private void PlayerControlOnPauseResumeMedia(object sender, EventArgs eventArgs)
        {
            var playControlBar = sender as PlayerControlBar;
            if (playControlBar != null)
            {
                playControlBar.PauseOrResume();
            }
        }

        /// <summary>
        /// Runs when the video bar asks to start. If the status bar is playing audio, Yes stops the
        /// audio and No sets e.Cancel so the video does not start. Each start that goes through
        /// counts one play.
        /// </summary>
        void ShowElementOnStart(object sender, CancelableEventArgs e)
        {
            var obj = sender as PlayerControlBar;
            if (obj != null)
            {
                if (MediaSingleton.Instance.MediaStatusBar.Playing)
                {
                    if (IsUserSelectContinuePlaying())
                    {
                        MediaSingleton.Instance.MediaStatusBar.Stop();
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                obj.Play(Resource.FileName);

                OnMediaPlayStarted(this, null);
                // Update PlayCount
                Resource.ActualPlayCount += 1;
            }
        }

        /// <summary>
        /// True whenever the shared video player or the status bar is playing, whichever resource
        /// it belongs to.
        /// </summary>
        private bool IsCompositeTaskMediaIsPlaying(PlayerControlBar playControlBar = null)
        {
            return
                MediaSingleton.Instance.VideoPlayerControl.Playing ||
                MediaSingleton.Instance.MediaStatusBar.Playing;
        }

        /// <summary>
        /// Only a Yes answer counts as consent.
        /// </summary>
        private bool IsUserSelectContinuePlaying()
        {
            return MessageBox.Show(Resources.MSG_PlayNewMedia,
                Resources.MSG_Warning, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private void OnMediaPlayStarted(object sender, EventArgs eventArgs)
        {
            if (MediaPlayStarted != null)
            {
                MediaPlayStarted(sender, eventArgs);
            }
        }

        /// <summary>
        /// Hooked to the shared status bar, so every audio control receives it; only the one whose
        /// id matches the status bar refreshes its button text and enabled state, while
        /// MediaPlayFinished is raised in every case.
        /// </summary>
        private void OnMediaPlayFinished(object sender, EventArgs ea)
        {
            if (_uniqueResourceIdentification != null && ((object)_uniqueResourceIdentification).Equals(MediaSingleton.Instance.MediaStatusBar.PlayingObjectId))
            {
                UpdateAudioPlayButtonText(false);
                if (!CanPlayAgain(Resource))
                {
                    this.Controls[0].Enabled = false;
                }
                else
                {
                    this.Controls[0].Enabled = true;
                }
            }
            if (MediaPlayFinished != null)
            {
                MediaPlayFinished(this, null);
            }
        }
        /// <summary>
        /// Hooked to both end and stop, so a manual stop also re-checks the limit and enables or
        /// disables the panel and the Play button together.
        /// </summary>
        private void OnVideoPlayFinished(object sender, EventArgs e)
        {
            var videoControl = MediaSingleton.Instance.VideoPlayerControl;
            if (_uniqueResourceIdentification != null)
            {
                if (!CanPlayAgain(Resource))
                {
                    this.Controls[0].Enabled = false;
                    videoControl.PlayerControl.PlayEnabled = false;
                }
                else
                {
                    this.Controls[0].Enabled = true;
                    videoControl.PlayerControl.PlayEnabled = true;
                }
            }
            if (MediaPlayFinished != null)
            {
                MediaPlayFinished(this, null);
            }
        }

        /// <summary>
        /// The panel takes the player's size before being parented to this control.
        /// </summary>
        private Panel WrapMedia(Control player)
        {
            var panel = new Panel();
            panel.Size = player.Size;
            panel.Controls.Add(player);
            panel.BorderStyle = BorderStyle.FixedSingle;
            panel.Controls.Add(player);
            panel.Parent = this;
            return panel;
        }

        /// <summary>
        /// Builds a single play button. The status bar stays visible while this resource has plays
        /// left or something is already playing.
        /// </summary>
        public void DisplayAudio(Resource resource)
        {
            SuspendLayout();
            this.Controls.Clear();
            Resource = resource;

            ControlMode = ResurceControlMode.Audio;

            _playAudioButton = new System.Windows.Forms.Button();
            _playAudioButton.Font = new System.Drawing.Font("TaskMedia", 34F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Pixel);
            _playAudioButton.Location = new System.Drawing.Point(4, 4);
            _playAudioButton.Name = "audioPlayButton";
            _playAudioButton.Size = new System.Drawing.Size(60, 48);
            _playAudioButton.Text = "\x34"; // Play icon
            _playAudioButton.UseVisualStyleBackColor = true;

            resource.UnlockFile();

            MediaSingleton.Instance.MediaStatusBar.Visible = CanPlayAgain(resource) || MediaSingleton.Instance.MediaStatusBar.Playing;

            // A disabled button is never hooked to the click or the end event.
            if (IsDisplayDisabled(resource))
            {
                _playAudioButton.Enabled = false;
            }
            else
            {
                _playAudioButton.Click += PlayAudioButtonOnClick;
                // Removing before adding keeps one subscription when the same control displays
                // audio again.
                MediaSingleton.Instance.MediaStatusBar.EndReached -= OnMediaPlayFinished;
                MediaSingleton.Instance.MediaStatusBar.EndReached += OnMediaPlayFinished;
            }

            // With the default button margin of 3 on each side: 48 + 6 + 4 gives a height of 58.
            this.Height = _playAudioButton.Height + _playAudioButton.Margin.Vertical + _playAudioButton.Top;
            _playAudioButton.Parent = this;

            CenterHorizontal();
            UpdateAudioPlayButtonText();

            ResumeLayout(true);
        }

        /// <summary>
        /// &amp;&amp; binds before ||: disabled when no plays remain and this resource is not
        /// playing, or when it is playing and stopping is not allowed. Example: limit 1, one play
        /// done, not playing gives disabled.
        /// </summary>
        private bool IsDisplayDisabled(Resource resource)
        {
            return !CanPlayAgain(resource) && !IsAudioPlaying() || IsAudioPlaying() && !resource.AllowStopPlaying;
        }

        /// <summary>
        /// Maps the stored maximum to a limit: null becomes 1, -1 becomes null for unlimited, any
        /// other value is kept, so 0 allows no plays.
        /// </summary>
        private static int? ConvertMaxPlayCount2TimesRemains(int? maximumPlayCount)
        {
            if (!maximumPlayCount.HasValue) return 1; // If it is null, play once!

            return maximumPlayCount.Value == -1 ? (int?) null : maximumPlayCount.Value;
        }

        /// <summary>
        /// Example: MaximumPlayCount null with ActualPlayCount 0 gives 0 &lt; 1, true; after one
        /// play 1 &lt; 1 is false. An unlimited limit always returns true.
        /// </summary>
        public static bool CanPlayAgain(Resource resource)
        {
            var playCount = ConvertMaxPlayCount2TimesRemains(resource.MaximumPlayCount);
            if (playCount.HasValue)
            {
                return resource.ActualPlayCount < playCount.Value;
            }
            return true;
        }

        /// <summary>
        /// Returns remaining plays, or null when unlimited. Example: maximum 3 and 1 play done give
        /// 2; the result goes negative if ActualPlayCount passes the limit.
        /// </summary>
        public static int? AllowedPlayCount(Resource resource)
        {
            var playCount = ConvertMaxPlayCount2TimesRemains(resource.MaximumPlayCount);
            return playCount == null ? (int?) null : playCount.Value - resource.ActualPlayCount;
        }

        /// <summary>
        /// The download control has a fixed 600×150 size with auto-sizing off, so this control's
        /// height is 150 plus its vertical margin plus the top offset of 4.
        /// </summary>
        private void DisplayDownload(Resource resource)
        {
            SuspendLayout();
            this.Controls.Clear();
            Resource = resource;

            ControlMode = ResurceControlMode.Download;

            _downloadControl = new DownloadResourceControl(resource);
            _downloadControl.Location = new System.Drawing.Point(4, 4);
            _downloadControl.Size = new System.Drawing.Size(600, 150);

            _downloadControl.AutoScaleMode = AutoScaleMode.None;
            _downloadControl.AutoSizeMode = AutoSizeMode.GrowOnly;
            _downloadControl.AutoSize = false;
            _downloadControl.DownloadClick += _downloadButton_Click;

            resource.UnlockFile();

            this.Height = _downloadControl.Height + _downloadControl.Margin.Vertical + _downloadControl.Top;
            _downloadControl.Parent = this;

            CenterHorizontal();

            ResumeLayout(true);
        }

        /// <summary>
        /// Opens the file with its associated program; a Win32Exception, such as a file with no
        /// association, falls back to the Windows Open With dialog through rundll32.
        /// </summary>
        private void _downloadButton_Click(object sender, EventArgs e)
        {
            try
            {
                Process.Start(Resource.FileName);
            } catch (Win32Exception)
            {
                const string program = "Rundll32.exe";
                string commandLine = String.Format("Shell32.dll,OpenAs_RunDLL {0}", Resource.FileName);
                LogManager.DebugFormat("Process {0} not found. Attempting to run with command line: {1}", program, commandLine);
                Process.Start(program, commandLine);
            }
        }

        /// <summary>
        /// Measures only when the document is fully loaded: width from the first body child (the
        /// text span) plus the horizontal margin, height from the body scroll height plus the
        /// bottom margin. Example: span 300 wide, scroll height 40, margin 5,0,5,0 give 310×40. The
        /// body colour is applied on every completion.
        /// </summary>
        private void DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (wbDescription.ReadyState == WebBrowserReadyState.Complete)
            {
                var preferablySize = wbDescription.Document.Body.ScrollRectangle;
                var maximumXY = wbDescription.Document.Body.FirstChild.OffsetRectangle;
                
                var newSize = new Size(maximumXY.Width + BodyMargin.Horizontal, preferablySize.Height + BodyMargin.Bottom);
                
                // Sizes are stored and SizingComplete is raised only on a real change.
                if (newSize.Width != wbDescription.Width || newSize.Height != wbDescription.Height)
                {
                    wbDescription.Size = newSize;
                    _height = newSize.Height;
                    _width = newSize.Width;

                    UpdateSize();
                    OnSizingComplete(new SizingCompleteEventArgs(newSize));
                }

                if (!String.IsNullOrEmpty(_backgroundColorString))
                {
                    wbDescription.Document.Body.SetAttribute("bgcolor", _backgroundColorString);
                }
                else if (_useDefaultBackgroundColor)
                {
                    wbDescription.Document.Body.SetAttribute("bgcolor", Resources.UI_TestFlowPanel_ColorCode);
                }
                else
                {
                    // Falls back to this control's own colour as RRGGBB hex; white gives FFFFFF.
                    wbDescription.Document.Body.SetAttribute("bgcolor", this.BackColor.R.ToString("X2") + this.BackColor.G.ToString("X2") + this.BackColor.B.ToString("X2"));
                }
            }

            // Runs even before the document is complete, balancing the SuspendLayout of the text
            // Initialize overloads.
            ResumeLayout(true);
        }

        private void OnSizingComplete(SizingCompleteEventArgs args)
        {
            if (SizingComplete != null)
            {
                SizingComplete(this, args);
            }
            
        }

        /// <summary>
        /// Does nothing without a child. In Text mode stored sizes win, otherwise the child takes
        /// the control's width and the control takes the child's height; Image mode follows the
        /// picture unless _alwaysWidth is set; Video and Audio only realign; Download only
        /// repaints.
        /// </summary>
        private void UpdateSize()
        {
            var control = Controls.Count > 0 ? Controls[0] : null;

            if (control == null) return;

            switch (ControlMode)
            {
                case ResurceControlMode.Text:
                    if (_width.HasValue)
                    {
                        this.Width = _width.Value;
                    }
                    else
                    {
                        control.Width = this.Width;
                    }

                    if (_height.HasValue)
                    {
                        this.Height = _height.Value;
                    }
                    else
                    {
                        this.Height = control.Height;
                    }
                    break;
                case ResurceControlMode.Image:
                    if (!_alwaysWidth) this.Width = control.Width;

                    this.Height = control.Height;
                    CenterHorizontal();
                    break;
                case ResurceControlMode.Video:
                case ResurceControlMode.Audio:
                    CenterHorizontal();
                    break;
            }
            Invalidate();
        }

        /// <summary>
        /// Text mode ignores the argument and clears _alwaysWidth; every other mode needs a
        /// non-null width, since width.Value throws on null.
        /// </summary>
        public void ResizeWidth(int? width = null)
        {
            if (ControlMode == ResurceControlMode.Text)
            {
                _alwaysWidth = false;
            }
            else
            {
                this.Width = width.Value;
                _alwaysWidth = true;
            }
            UpdateSize();
        }

        /// <summary>
        /// Stores the height in _height in every mode, and UpdateSize uses it in Text mode. In
        /// Image mode a value resizes only the picture, while null sets the control to the
        /// picture's height.
        /// </summary>
        public void ResizeHeight(int? height)
        {
            var control = Controls.Count > 0 ? Controls[0] : null;

            if (control == null) return;

            _height = height;
            if (ControlMode == ResurceControlMode.Text)
            {
                if (height.HasValue)
                {
                    this.Height = height.Value;
                    control.Height = height.Value;
                }
                else
                {
                    this.Height = wbDescription.Height;
                }
            }
            else if (ControlMode == ResurceControlMode.Image)
            {
                if (height.HasValue)
                {
                    control.Height = height.Value;
                }
                else
                {
                    this.Height = control.Height;
                }
            }
        }

        /// <summary>
        /// Consulted in DocumentCompleted only when no explicit colour string is set.
        /// </summary>
        public bool UseDefaultWebBrowserBackgroundColor
        {
            get { return _useDefaultBackgroundColor; }
            set { _useDefaultBackgroundColor = value; }
        }

        /// <summary>
        /// Disposes the browser this control created and clears the field before the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && wbDescription != null)
            {
                wbDescription.Dispose();
                wbDescription = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit interface members expose the control's own Width and Height.
        /// </summary>
        int IResizableComponent.Width
        {
            get { return Width; }
        }

        int IResizableComponent.Height
        {
            get { return Height; }
        }
    }
}
