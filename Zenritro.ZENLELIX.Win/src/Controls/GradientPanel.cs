/*
 * A Panel that fills its whole client area with a linear gradient from BackColor to GradientColor
 * at the Rotation angle, then lets the base panel paint.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


namespace Zenritro.ZENLELIX.Win.Controls
{
    [ToolboxBitmap(typeof(Panel))]
    public class GradientPanel : Panel
    {
        private Color _GradientColor;

        #region Properties

        /// <summary>
        /// Gets or sets the GradientColor associated with the BackColor.
        /// </summary>
        public Color GradientColor
        {
            get
            {
                return this._GradientColor;
            }
            set
            {
                this._GradientColor = value;
            }
        }

        float _rotation;
        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        #endregion Properties

        #region OnPaint

        protected override void OnPaint(PaintEventArgs e)
        {
            if (e.ClipRectangle.IsEmpty)
            {
                return;
            }

            // The brush spans ClientRectangle, not the clip area, so the gradient stays aligned to
            // the panel whatever part is redrawn; Rotation is in degrees.
            using (LinearGradientBrush brush = new LinearGradientBrush(this.ClientRectangle, this.BackColor, this.GradientColor, this.Rotation))
            {
                e.Graphics.FillRectangle(brush, this.ClientRectangle);
            }

            // Called after the fill, so Paint event handlers draw over the gradient.
            base.OnPaint(e);
        }

        #endregion OnPaint
    }
}
