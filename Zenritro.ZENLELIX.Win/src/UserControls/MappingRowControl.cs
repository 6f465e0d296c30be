/*
 * A user control that shows one test answer as a row, with the answer text in a label filling the
 * left and an image in a picture box docked right. The picture box accepts drops, and its
 * mouse-down, drag-enter and drag-drop events are passed on through the control's own events, so
 * the subscriber does the handling. LoadAnswer stores the TestAnswer in Tag, where the TestAnswer
 * property reads it back. It takes the image from a dictionary keyed by the answered value, or
 * uses a placeholder when that value is missing or not a number.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Properties;
using Zenritro.ZENLELIX.Business;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    public class MappingRowControl : UserControl
    {
        // Methods
        public MappingRowControl()
        {
            this.InitializeComponent();
            
            // Without AllowDrop the picture box would never raise DragEnter or DragDrop.
            this.pcbResImage.AllowDrop = true;
            this.pcbResImage.MouseDown += new MouseEventHandler(this.pcbResImage_MouseDown);
            this.pcbResImage.DragEnter += new DragEventHandler(this.pcbResImage_DragEnter);
            this.pcbResImage.DragDrop += new DragEventHandler(this.pcbResImage_DragDrop);
        }

        private void pcbResImage_MouseDown(object sender, MouseEventArgs e)
        {
            // Raised only when someone has subscribed; the sender passed on is the picture box,
            // not this control.
            if (ImageMouseDown != null)
                ImageMouseDown(sender,e);
        }

        private void pcbResImage_DragEnter(object sender, DragEventArgs e)
        {
            if (ImageDragEnter != null)
                ImageDragEnter(sender, e);
        }

        private void pcbResImage_DragDrop(object sender, DragEventArgs e)
        {
            if (ImageDragDrop != null)
                ImageDragDrop(sender, e);
        }

        internal void LoadAnswer(TestAnswer testAnswer, IDictionary<long, Image> iImages)
        {
            Tag = testAnswer;
            this.ResourceText = testAnswer.Answer.NameText;
            long i = 0;
            
            // The value is parsed from its string form, so for example an AnsweredValue of 12 or
            // "12" selects iImages[12].
            if ((testAnswer.AnsweredValue != null) && long.TryParse(testAnswer.AnsweredValue.ToString(), out i))
                this.ResourceImage = iImages[i];
            else
            {
                this.ResourceImage = Resources.Pretahni;
                // The getter returns the Image object the picture box now holds, so this Tag lands
                // on the placeholder just assigned.
                this.ResourceImage.Tag = 0L;
            }
        }

        [System.ComponentModel.Category("Zenritro"), System.ComponentModel.Browsable(true)]
        public string ResourceText 
        {
            get
            {
                return this.resText;
            }
            set
            {
                resText = value;
                // Only the label shows the normalised text; the getter still returns the value
                // exactly as set.
                this.lblResource.Text = StringHelper.NormalizeHtmlString(resText);
            }
        }

        [System.ComponentModel.Category("Zenritro"), System.ComponentModel.Browsable(true)]
        public Image ResourceImage
        {
            get
            {
                return this.pcbResImage.Image;
            }
            set
            {
                this.pcbResImage.Image = value;
            }
        }

        public TestAnswer TestAnswer
        {
            get
            {
                // Null whenever Tag holds anything other than a TestAnswer, for example before
                // LoadAnswer has run.
                TestAnswer ret = this.Tag as TestAnswer;
                return ret;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblResource = new Label();
            this.pcbResImage = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pcbResImage)).BeginInit();
            base.SuspendLayout();
            this.lblResource.Dock = DockStyle.Fill;
            this.lblResource.Location = new Point(0, 0);
            this.lblResource.Name = "lblResource";
            this.lblResource.Size = new Size(0x180, 0x40);
            this.lblResource.TabIndex = 2;
            this.pcbResImage.BackColor = Color.White;
            this.pcbResImage.BorderStyle = BorderStyle.FixedSingle;
            this.pcbResImage.Dock = DockStyle.Right;
            this.pcbResImage.Location = new Point(0x180, 0);
            this.pcbResImage.Name = "pcbResImage";
            this.pcbResImage.Size = new Size(0x60, 0x40);
            this.pcbResImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.pcbResImage.TabIndex = 1;
            this.pcbResImage.TabStop = false;
            this.AutoScaleMode = AutoScaleMode.None;
            base.Controls.Add(this.lblResource);
            base.Controls.Add(this.pcbResImage);
            base.Name = "MappingRowControl";
            base.Size = new Size(480, 0x40);
            ((System.ComponentModel.ISupportInitialize)(this.pcbResImage)).EndInit();
            base.ResumeLayout(false);
        }

        // Events
        public event MouseEventHandler ImageMouseDown;
        public event DragEventHandler ImageDragEnter;
        public event DragEventHandler ImageDragDrop;

        // Fields
        private string resText = string.Empty;
        private System.ComponentModel.IContainer components = null;
        private PictureBox pcbResImage;
        private Label lblResource;

    }
}
