// Stand-in for the DevExpress WinForms controls (DevExpress.XtraEditors, DevExpress.Utils), which are
// not to be had: LabelControl, PanelControl and SimpleButton on top of the standard controls, with
// only the members that the program's forms use.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// Only Default and Center exist in this stub; the DevExpress HorzAlignment also has Near and
    /// Far.
    /// </summary>
    public enum HorzAlignment
    {
        Default,
        Center
    }

    /// <summary>Text options of an appearance.</summary>
    public class TextOptions
    {
        private readonly Control owner;
        private HorzAlignment hAlignment;

        internal TextOptions(Control owner)
        {
            this.owner = owner;
        }

        public HorzAlignment HAlignment
        {
            get { return hAlignment; }
            set
            {
                hAlignment = value;
                Label label = owner as Label;
                if (label != null)
                {
                    label.TextAlign = value == HorzAlignment.Center ? ContentAlignment.TopCenter : ContentAlignment.TopLeft;
                }
            }
        }
    }

    /// <summary>Which appearance settings are used.</summary>
    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    /// <summary>Appearance of a control: font and text options.</summary>
    public class AppearanceObject
    {
        private readonly Control owner;

        internal AppearanceObject(Control owner)
        {
            this.owner = owner;
            Options = new AppearanceOptions();
            TextOptions = new TextOptions(owner);
        }

        public Font Font
        {
            get { return owner.Font; }
            set { owner.Font = value; }
        }

        public AppearanceOptions Options { get; private set; }

        public TextOptions TextOptions { get; private set; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.Utils;

    /// <summary>
    /// Only Default and Vertical exist in this stub; the DevExpress LabelAutoSizeMode also has
    /// Horizontal and None.
    /// </summary>
    public enum LabelAutoSizeMode
    {
        Default,
        Vertical
    }

    /// <summary>A label; it takes its text's size, or with LabelAutoSizeMode.Vertical its height follows its text.</summary>
    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode;

        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
            AutoSize = true;
        }

        public AppearanceObject Appearance { get; private set; }

        public LabelAutoSizeMode AutoSizeMode
        {
            get { return autoSizeMode; }
            set
            {
                autoSizeMode = value;
                AutoSize = value == LabelAutoSizeMode.Default;
                FitHeight();
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            FitHeight();
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            FitHeight();
        }

        private void FitHeight()
        {
            if (autoSizeMode == LabelAutoSizeMode.Vertical && Width > 0)
            {
                int height = TextRenderer.MeasureText(Text, Font, new Size(Width, int.MaxValue), TextFormatFlags.WordBreak).Height;
                if (height != Height)
                {
                    Height = height;
                }
            }
        }
    }

    /// <summary>A panel.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>A button.</summary>
    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject(this);
            AutoSize = true;
        }

        public AppearanceObject Appearance { get; private set; }
    }
}
