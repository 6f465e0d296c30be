/*
 * A user control that shows a check-box or radio-button image beside an area showing a picture, a
 * text resource or plain text. Type and Checked together pick which of the four images pbxImage
 * shows. Resource and Text pick what resourceControl shows, and Resource takes precedence.
 * Clicking the image raises Click and then toggles Checked, which raises PropertyChanged and then
 * CheckedChanged. Any size change is passed on through ResizePanelAnswersHeight.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Properties;
using System;
using System.Drawing;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public partial class CheckRadioBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Equals the 64-pixel width the designer gives pbxImage.
        /// </summary>
        internal static readonly int imageWidth = 64;

        public CheckRadioBox()
        {
            InitializeComponent();
            // The colour is read from a resource string in HTML notation and applied to the
            // control and all three children, so the image, the spacer and the content area share
            // one background.
            var backColor = System.Drawing.ColorTranslator.FromHtml(Resources.UI_TestFlowPanel_ColorCode);
            BackColor = backColor;
            resourceControl.BackColor = backColor;
            pnlWhite.BackColor = backColor;
            pbxImage.BackColor = backColor;
            // The designer sets this to false; it is switched on here only after the colours have
            // been applied.
            resourceControl.UseDefaultWebBrowserBackgroundColor = true;
            this.SizeChanged += new EventHandler(CheckRadioBox_SizeChanged);
        }

        void CheckRadioBox_SizeChanged(object sender, EventArgs e)
        {
            // The event arguments are always null, so handlers must not read them.
            if (ResizePanelAnswersHeight != null) ResizePanelAnswersHeight(this, null);
        }

        [Category("Zenritro")]
        [Browsable(true)]
        public bool UseDefaultWebBrowserBackgroundColor
        {
            get { return resourceControl.UseDefaultWebBrowserBackgroundColor; }
            set
            {
                // Assigning the current value raises no PropertyChanged.
                if (resourceControl.UseDefaultWebBrowserBackgroundColor != value)
                {
                    resourceControl.UseDefaultWebBrowserBackgroundColor = value;
                    OnPropertyChanged("UseDefaultWebBrowserBackgroundColor");
                }
            }
        }


        /// <summary>
        /// The four images are loaded when each instance is created and are swapped into pbxImage
        /// by UpdateImage.
        /// </summary>
        private Image trueRadio = Properties.Resources.RadioButtonTrue;
        private Image falseRadio = Properties.Resources.RadioButtonFalse;

        private Image trueCheck = Properties.Resources.CheckBoxTrue;
        private Image falseCheck = Properties.Resources.CheckBoxFalse;

        private CheckRadioBoxType _type;
        [Browsable(true)]
        [Category("Zenritro")]
        public CheckRadioBoxType Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    // The image is redrawn before listeners are notified, so they see the new
                    // image already in place.
                    UpdateImage();
                    OnPropertyChanged("Type");
                }
            }
        }

        [Browsable(true)]
        [Category("Zenritro")]
        public Color BackColorText
        {
            get { return resourceControl.BackColor; }
            set
            {
                if (resourceControl.BackColor != value)
                {
                    // The chained assignment colours the content area, the image box and the
                    // spacer, but not the control's own BackColor, which keeps the colour set in
                    // the constructor.
                    resourceControl.BackColor = pbxImage.BackColor = pnlWhite.BackColor = value;
                    UpdateResource();
                    OnPropertyChanged("BackColorText");
                }
            }
        }

        private bool _checked;
        [Browsable(true)]
        [Category("Zenritro")]
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked != value)
                {
                    // Because the values differ and are booleans, flipping gives the same result
                    // as assigning value. After the flip come the image update, PropertyChanged
                    // and then CheckedChanged.
                    _checked = !_checked;
                    UpdateImage();
                    OnPropertyChanged("Checked");
                    if (CheckedChanged != null)
                        CheckedChanged(this, EventArgs.Empty);
                }

            }
        }

        private string _text;
        [Browsable(true)]
        [Category("Zenritro")]
        public string Text
        {
            get { return _text; }
            set
            {
                // Null is stored as an empty string, so setting null and then empty counts as one
                // change. Before any assignment, the getter still returns null.
                if (value == null)
                    value = string.Empty;
                if (_text == value)
                    return;
                _text = value;
                UpdateResource();
                OnPropertyChanged("Text");
            }
        }



        public event EventHandler Click;
        public event EventHandler CheckedChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        private Resource _resource;
        [Category("Zenritro")]
        [Browsable(true)]
        public Resource Resource
        {
            get { return _resource; }
            set
            {
                // There is no equality check, so assigning the same reference again still
                // re-initializes the content and raises PropertyChanged.
                _resource = value;
                UpdateResource();
                OnPropertyChanged("Resource");
            }
        }

        /// <summary>
        /// Order of precedence: a Picture resource is shown left-aligned, a Text resource with
        /// non-null Text is shown centred, then plain _text, and otherwise the area is hidden. For
        /// example, a Text resource whose Text is null, together with Text "A", shows "A".
        /// </summary>
        private void UpdateResource()
        {
            if (_resource != null && _resource.Type == ResourceType.Picture)
            {
                resourceControl.Initialize(_resource, UniqueResourceIdentification.CreateIdentificationForAnswerResource(_resource),
                                            ResourceControl.ResourceAlignment.Left);
                resourceControl.Visible = true;
            }
            else if (_resource != null && _resource.Type == ResourceType.Text && _resource.Text != null)
            {
                resourceControl.Initialize(_resource, UniqueResourceIdentification.CreateIdentificationForAnswerResource(_resource),
                                           ResourceControl.ResourceAlignment.Center);
                resourceControl.Visible = true;
            }
            else if (!string.IsNullOrEmpty(_text))
            {
                resourceControl.Initialize(_text);
                resourceControl.Visible = true;
            }
            else
            {
                resourceControl.Visible = false;
            }
        }

        private void UpdateImage()
        {
            // Any Type other than CheckBox gets the radio images.
            if (Type == CheckRadioBoxType.CheckBox)
            {
                if (Checked) pbxImage.Image = trueCheck;
                else pbxImage.Image = falseCheck;
            }
            else
            {
                if (Checked) pbxImage.Image = trueRadio;
                else pbxImage.Image = falseRadio;
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, e);
            }
        }


        private void pbxRadio_Click(object sender, EventArgs e)
        {
            // Click is raised before the toggle, so its handlers still see the old Checked value.
            // CheckedChanged follows from the toggle.
            if (Click != null)
                Click(this, e);
            Checked = !Checked;
        }

        public event EventHandler ResizePanelAnswersHeight;
    }
}
