namespace Zenritro.ZENLELIX.Win.UserControls
{
    using Zenritro.ZENLELIX.Business.ModelCP2;
    using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap;
    using Zenritro.ZENLELIX.Win.Code;
    using Zenritro.ZENLELIX.Win.Properties;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using PictureMapRegion = Zenritro.ZENLELIX.Business.ModelAdapters.Contract.PictureMapRegion;

    public class PictureMap : UserControl, IResizableComponent, IAnswerableComponent
    {
        #region Event Handlers

        /// <summary>
        /// Event that is called each time the height of the component is
        /// updated, e.g. due to changes in the screen resolution.
        /// </summary>
        public event EventHandler ComponentHeightUpdated;

        #endregion
        #region Events & Properties
        /// <summary>
        /// Gets or sets the currently selected answer
        /// </summary>
        public Answer SelectedAnswer { get; set; }
        #endregion
        #region Fields
        /// <summary>
        /// Reference to the interface
        /// </summary>
        private IPictureMap _data;
        /// <summary>
        /// Brush used to render the map regions
        /// </summary>
        private Brush RegionBrush;
        /// <summary>
        /// Pen used to render the region outlines
        /// </summary>
        private Pen RegionPen;
        /// <summary>
        /// Brush used to render the highlighting of a region mouse is hovering over
        /// </summary>
        private Brush RegionHoverBrush;
        /// <summary>
        /// Pen used to render the outline of a region mouse is hovering over
        /// </summary>
        private Pen RegionHoverPen;
        /// <summary>
        /// Brush used to render [A] letter noting current selection
        /// </summary>
        private Brush RegionSelectTextBrush;
        /// <summary>
        /// Font used to render [A] letter noting current selection
        /// </summary>
        private Font RegionSelectTextFont;
        /// <summary>
        /// Dictionary of region name to region rectangle for hit detection & selection
        /// </summary>
        private Dictionary<string, Rectangle> RegionSetup;
        /// <summary>
        /// Name of the region currently selected by the user
        /// </summary>
        private string RegionCurrentSelected;
        /// <summary>
        /// Name of the region that is currently being hovered over
        /// </summary>
        private string RegionCurrentHover;
        #region GDI Resources
        private SolidBrush _regionHoverSelectedFillBrush;
        private Pen _regionHoverPen;
        private MouseMessageFilter m_Message;
        private SolidBrush _regionSelectedFillBrush;
        private Pen _regionSelectedPen;
        /// <summary>
        /// Event triggered when the user selects a region
        /// </summary>
        public event EventHandler Answered;
        #endregion
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox picture;
        private System.Windows.Forms.WebBrowser browser;
        #endregion

        public PictureMap(IPictureMap data)
        {
            _data = data;
            RegionCurrentSelected = data.SelectedRegionName;
            InitializeComponent();

            Color backColor = ColorTranslator.FromHtml(Resources.UI_TestFlowPanel_ColorCode);
            this.BackColor = backColor;
            picture.BackColor = backColor;

            picture.Paint += picture_Paint;
            picture.Click += picture_Click;
            browser.DocumentCompleted += Browser_DocumentCompleted;
            browser.DocumentText = string.Format("<html><body style=\"background-color:{1}\">{0}</body></html>", data.QuestionText, Resources.UI_TestFlowPanel_ColorCode);

            InitializeUserControl();
            SetupGDI();

            this.Disposed += PictureMap_Disposed;
            m_Message = new MouseMessageFilter();
            m_Message.MouseMoveEvent += MouseMoved;
            m_Message.AddFilter();
        }

        /// <summary>
        /// Redefined on load function
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        // Hooked to the mouse message filter's MouseMove event
        private void MouseMoved(object sender, MouseFilterEventArgs e)
        {
            // Get the client mouse coordinates
            Point lcClientLocation = picture.PointToClient(e.Location);
            // See if the picture contains the mouse point
            Rectangle clLocal = picture.ClientRectangle;

            if (clLocal.Contains(lcClientLocation))
            {
                // Give this implementation a chance to handle event
                e.Accepted = true;
            }
            else
            {
                // Don't care about it
                e.Accepted = false;
                return;
            }

            // Check for Hover change
            foreach (KeyValuePair<string, Rectangle> region in RegionSetup)
            {
                if (region.Value.Contains(lcClientLocation))
                {
                    RegionCurrentHover = region.Key;
                    this.picture.Invalidate();
                    return;
                }
            }

            // Not hovering over anything anymore, thus need to invalidate any hovered regions!
            RegionCurrentHover = null;
            this.picture.Invalidate();
        }

        /// <summary>
        /// Web browser is done loading; correct size of web browser and ensure the proper orintation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            Size interface_size;
            if (browser.Document != null && browser.Document.Body != null)
            {
                Rectangle bodyRectangle = browser.Document.Body.ScrollRectangle;
                interface_size = new Size(bodyRectangle.Width, browser.Document.Body.ScrollRectangle.Height);
            }
            else
            {
                interface_size = new Size(browser.Width, browser.Height);
            }
            browser.Height = interface_size.Height;
            browser.Width = interface_size.Width;

            browser.Invalidate();
            picture.Location = new Point(picture.Location.X, browser.Height + browser.Top);

            // Refit the width of our size according to how the textblock turned out
            ResizeWidth(this.ClientSize.Width);
        }

        private void picture_Click(object sender, EventArgs e)
        {
            var clientMousePosition = picture.PointToClient(Cursor.Position);
            foreach (KeyValuePair<string, Rectangle> region in RegionSetup)
            {
                if (region.Value.Contains(clientMousePosition))
                {
                    RegionCurrentSelected = region.Key;
                    this.picture.Invalidate();
                    if (Answered != null)
                    {
                        Answered(this, null);
                    }
                }
            }
        }

        private void InitializeUserControl()
        {
            // Sizing & positioning
            this.Width = picture.Width;
            this.Height = picture.Height;
        }

        /// <summary>
        /// Handles rendering this picture map!
        /// </summary>
        /// <param name="sender">The ctrl firing the render</param>
        /// <param name="e">The graphics object and clipping info</param>
        private void picture_Paint(object sender, PaintEventArgs e)
        {
            // Draw the regions
            foreach (KeyValuePair<string, Rectangle> region in RegionSetup)
            {
                if (region.Key == RegionCurrentSelected && RegionCurrentHover != region.Key)
                {
                    // Selected & NOT hovering!
                    e.Graphics.FillRectangle(RegionHoverBrush, region.Value);
                    e.Graphics.DrawRectangle(RegionHoverPen, region.Value);
                    e.Graphics.DrawString("[A]", RegionSelectTextFont, RegionSelectTextBrush, region.Value.Right - 50, region.Value.Bottom - 45);
                }
                else if (region.Key == RegionCurrentSelected && RegionCurrentHover == region.Key)
                {
                    // Selected & hovering!
                    e.Graphics.FillRectangle(_regionHoverSelectedFillBrush, region.Value);
                    e.Graphics.DrawRectangle(_regionHoverPen, region.Value);
                    e.Graphics.DrawString("[A]", RegionSelectTextFont, RegionSelectTextBrush, region.Value.Right - 50, region.Value.Bottom - 45);
                }
                else if (region.Key == RegionCurrentHover)
                {
                    e.Graphics.FillRectangle(_regionSelectedFillBrush, region.Value);
                    e.Graphics.DrawRectangle(_regionSelectedPen, region.Value);
                }
                else
                {
                    // Not selected and NOT hovering
                    e.Graphics.FillRectangle(RegionBrush, region.Value);
                    e.Graphics.DrawRectangle(RegionPen, region.Value);
                }
            }
        }

        /// <summary>
        /// Setup the GDI resources for this interface
        /// </summary>
        private void SetupGDI()
        {
            // Setup brush for the selection letter (in corner of region)
            RegionSelectTextBrush = new SolidBrush(Color.FromArgb(255, 0, 0, 0));
            RegionSelectTextFont = new System.Drawing.Font("Arial", 35);

            // Setup brush for the map regions
            this.RegionBrush = new SolidBrush(Color.FromArgb(96, 255, 255, 255));
            this.RegionPen = new Pen(Color.FromArgb(153, 0, 0, 15), 1.0f);
            this._regionSelectedFillBrush = new SolidBrush(Color.FromArgb(170, 255, 255, 255));
            this._regionSelectedPen = new Pen(Color.FromArgb(255, 0, 0, 15), 1.0f);

            // Setup the brushes for the hover states
            this.RegionHoverBrush = new SolidBrush(Color.FromArgb(96, 78, 238, 148));
            this.RegionHoverPen = new Pen(Color.FromArgb(96, 0, 0, 0), 1.0f);
            this._regionHoverSelectedFillBrush = new SolidBrush(Color.FromArgb(170, 78, 238, 148));
            this._regionHoverPen = new Pen(Color.FromArgb(255, 0, 0, 0), 1.0f);

            // Setup regions
            this.RegionSetup = new Dictionary<string, Rectangle>();
            if (_data != null)
            {
                foreach (PictureMapRegion region in _data.Regions)
                {
                    RegionSetup.Add(region.Name, new Rectangle(region.Left, region.Top, region.Width, region.Height));
                }
                this.picture.Image = _data.Resource;
            }
        }

        private void CenterImageInControl()
        {
            picture.Left = (ClientSize.Width - picture.Width) / 2;
        }

        /// <summary>
        /// Resizes the control to the requested width.
        /// 
        /// The control adjusts its height to fit the question text and the picture.
        /// </summary>
        /// <param name="width">The width to shrink/grow this control to</param>
        public void ResizeWidth(int? width)
        {
            // If we have a requested width, use it
            if(width != null)
            {
                this.Width = width.Value;
                // Minimum Width
                if((this.Width < picture.Width))
                {
                    this.Width = picture.Width;
                }
            }
            else
            {
                this.Width = picture.Width;
            }

            // Compute the height
            this.Height = picture.Height + browser.Height + browser.Top;

            if(ComponentHeightUpdated != null)
            {
                ComponentHeightUpdated(this, null);
            }

            // Re-center the image
            CenterImageInControl();
        }

        /// <summary>
        /// Resizing by height is not supported by this control.
        /// </summary>
        /// <param name="height">The height to resize this control to.</param>
        public void ResizeHeight(int? height)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends current state to base data structure
        /// </summary>
        /// <returns></returns>
        public bool UpdateAnswers()
        {
            _data.SelectedRegionName = RegionCurrentSelected;
            return true;
        }

        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == false)
            {
                m_Message.RemoveFilter();
            }
        }

        private void PictureMap_ParentChanged(object sender, EventArgs e)
        {
            if (this.Parent == null)
            {
                m_Message.RemoveFilter();
            }
        }

        private void PictureMap_Disposed(object sender, EventArgs e)
        {
            m_Message.RemoveFilter();
        }
        #region IResizableComponent Implementation
        /// <summary>
        /// The width of the component
        /// </summary>
        int IResizableComponent.Width
        {
            get { return this.Width; }
        }

        /// <summary>
        /// The height of the component
        /// </summary>
        int IResizableComponent.Height
        {
            get { return this.Height; }
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picture = new System.Windows.Forms.PictureBox();
            this.browser = new System.Windows.Forms.WebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
            this.SuspendLayout();
            // 
            // picture
            // 
            this.picture.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.picture.Location = new System.Drawing.Point(0, 57);
            this.picture.Name = "picture";
            this.picture.Size = new System.Drawing.Size(459, 310);
            this.picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picture.TabIndex = 0;
            this.picture.TabStop = false;
            // 
            // browser
            // 
            this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.browser.Location = new System.Drawing.Point(0, 3);
            this.browser.MinimumSize = new System.Drawing.Size(20, 20);
            this.browser.Name = "browser";
            this.browser.ScrollBarsEnabled = false;
            this.browser.Size = new System.Drawing.Size(459, 48);
            this.browser.TabIndex = 1;
            // 
            // PictureMap
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.FromArgb(255, 255, 230);
            this.Controls.Add(this.browser);
            this.Controls.Add(this.picture);
            this.Name = "PictureMap";
            this.Size = new System.Drawing.Size(462, 371);
            this.VisibleChanged += OnVisibleChanged;
            this.ParentChanged += PictureMap_ParentChanged;
            ((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
