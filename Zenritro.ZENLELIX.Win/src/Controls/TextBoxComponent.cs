/*
 * A single-line or multi-line text box that shows and edits one text answer held by an
 * ITextBoxData object, and can check that answer against a regular-expression mask. The
 * constructor builds the child controls, then loads any stored answer and validates it. Validation
 * recolours the box, sets the tooltip and raises ValidationChanging only when the pass/fail state
 * flips. The first edit raises Answered once. UpdateAnswers writes the text back to the data
 * object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Globalization;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;

namespace Zenritro.ZENLELIX.Win.Controls
{
    public class TextBoxComponent : UserControl, IAnswerableComponent, IValidatedComponent
    {
        #region Implementation of IAnswerableComponent

        public Business.ModelCP2.ClientProxy.CompositeTask.ITextBoxData TextBoxObject
        {
            get;private set;
        }

        private TextBox textBox;
        private Label warningLabel;

        /// <summary>
        /// Fixed at construction. It selects the layout, unlimited MaxLength (0) versus 200
        /// characters, and makes MatchRegex throw.
        /// </summary>
        private bool _multiLine;
        /// <summary>
        /// Latch that stops Answered from being raised again after the first text change.
        /// </summary>
        private bool _changed;
        /// <summary>
        /// Backing delegate for the Answered event's custom accessors.
        /// </summary>
        private EventHandler _eventHandler = null;
        /// <summary>
        /// Changed only through ValidationFailed, so that every real change raises
        /// ValidationChanging.
        /// </summary>
        private bool _validationFailed = false;
        private ToolTip toolTip;
        private int _warningNumber = 0;

        #region Constructors
        public TextBoxComponent(ITextBoxData textBoxObject, bool multiLine = false)
        {
            TextBoxObject = textBoxObject;
            _multiLine = multiLine;
            base.Font = new Font(new FontFamily("Tahoma"), 14);
            base.Width = 150;

            // The order matters: GenerateComponent writes textBox.Text and may show the warning
            // label, so both controls must already exist. Setting Text here fires TextChanged
            // before anyone can subscribe to Answered, so the one-time latch stays unset.
            InitializeComponent();
            GenerateComponent();
        }
        #endregion

        /// <summary>
        /// A multi-line box is docked to fill the control. A single-line box is twice as wide as
        /// the widest known answer: if the widest measures 80 px, the box is 160 px. The hidden
        /// warning label is placed just right of the box.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.textBox = new TextBox { Font = new Font(new FontFamily("Tahoma"), 14), MaxLength = (_multiLine ? 0 : 200), Multiline = _multiLine };
            if (_multiLine)
            {
                this.textBox.Width = 754;
                this.textBox.Height = (int)(this.Height * 0.8);
                this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                this.textBox.Dock = DockStyle.Fill;
                this.textBox.ScrollBars = ScrollBars.Vertical;
                this.textBox.WordWrap = true;
            }
            else
            {
                int width = CalcWidth();
                this.textBox.Width = 2 * width;
                this.Height = textBox.Height;
            }
            this.textBox.TextChanged += TextBox_TextChanged;


            this.warningLabel = new Label { ForeColor = Color.Red, Height=this.textBox.Height, Font = new Font(new FontFamily("Tahoma"), 12), Width =0, Margin = new Padding(0,0,0,0), Visible = false };
            this.warningLabel.AutoSize = true;
            this.warningLabel.Left = this.textBox.Width+ this.textBox.Margin.Right;
            ResizeControl();
            this.textBox.Parent = this;
            this.warningLabel.Parent = this;
            this.ResumeLayout(true);
        }

        /// <summary>
        /// The control's width follows the label. If the box is 160 px, the visible label measures
        /// 10 px and its left margin is 3, the width becomes 173; when the label is hidden it is
        /// 160.
        /// </summary>
        private void ResizeControl()
        {
            if (this.warningLabel.Visible)
            {
                warningLabel.Width = System.Windows.Forms.TextRenderer.MeasureText(warningLabel.Text, warningLabel.Font).Width;
                this.Width = textBox.Width + warningLabel.Width + warningLabel.Margin.Left;
            }
            else this.Width = this.textBox.Width ;

        }
        /// <summary>
        /// Returns the largest rendered pixel width among all possible answers, using the text box
        /// font. An empty list gives 0.
        /// </summary>
        private int CalcWidth()
        {

            List<string> answers = TextBoxObject.AllAnswers;
            int width = 0;
            foreach (string ans in answers)
            {
                var size = System.Windows.Forms.TextRenderer.MeasureText(ans, this.textBox.Font);
                if (width < size.Width) width = size.Width;
            }
            return width;
        }

        /// <summary>
        /// Re-validating only after a failure lets the red state clear as soon as the user types a
        /// matching value, without flagging text while it is first being entered.
        /// </summary>
        void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_changed && _eventHandler != null)
            {
                _eventHandler(this, null);
                _changed = true;
            }
            if (ValidationFailed) ValidateAnswer();
        }

        private void GenerateComponent()
        {
            // The stored answer is cast to string, and an empty or null answer leaves the box
            // blank and unvalidated.
            string answer = (string)TextBoxObject.GetAnswer();
            if (!string.IsNullOrEmpty(answer))
            {
                this.textBox.Text = answer;
                ValidateAnswer();
            }
        }
        #endregion
        #region Implementation of IAnswerableComponent

        public event EventHandler Answered
        {
            // Handlers are combined into one delegate, which TextBox_TextChanged invokes with null
            // event args.
            add { _eventHandler = (EventHandler)Delegate.Combine(_eventHandler, value); }
            remove { _eventHandler = (EventHandler)Delegate.Remove(_eventHandler, value); }
        }

        /// <summary>
        /// Updates AnswerText properties of the Answer object according 
        /// to data present in the representing user control.
        /// </summary>
        /// <returns>True if user filled all mandatory AnswerText boxes</returns>
        public bool UpdateAnswers()
        {
            // The text is stored as it is, without validation, and true is returned on every call.
            TextBoxObject.SetAnswer(this.textBox.Text);
            return true;
        }

        #endregion Implemention of IAnswerableComponent


        #region IValidatedComponent Members

        /// <summary>
        /// Empty text, or a data object without a mask, always passes. Any exception thrown while
        /// matching, including the multi-line NotSupportedException, is caught, and the text then
        /// takes the passing path.
        /// </summary>
        public bool ValidateAnswer()
        {
            if (!String.IsNullOrEmpty(textBox.Text) && TextBoxObject.HasMask)
            {
                try
                {
                    if (!MatchRegex(TextBoxObject.TextBoxMask.Regex, textBox.Text))
                    {
                        textBox.BackColor = System.Drawing.Color.LightCoral;
                        ShowError(true);
                        ValidationFailed = true;
                        return false;
                    }
                }
                catch (Exception)
                {
                }
            }

            textBox.BackColor = System.Drawing.SystemColors.Window;
            ValidationFailed = false;
            ShowError(false);
            // Zero hides the numbered warning label and shrinks the control back to the box width.
            WarningNumber = 0;

            return true;
        }

        /// <summary>
        /// The mask is anchored at both ends, so the whole text must match: "\d+" becomes "^\d+$",
        /// and "12a" fails instead of matching on its digits. Singleline lets "." match newlines.
        /// </summary>
        bool MatchRegex(string regex, string s)
        {
            if (_multiLine)
                throw new NotSupportedException("Masked multi-line is not supported");

            if (!regex.StartsWith("^"))
                regex = regex.PadLeft(regex.Length + 1, '^');
            if (!regex.EndsWith("$"))
                regex = regex.PadRight(regex.Length + 1, '$');

            Regex seek = new Regex(regex, RegexOptions.Singleline);
            return seek.IsMatch(s);
        }

        #region Implementation of IValidatedComponent

        void ShowError(bool show)
        {
            // The tooltip is created lazily, and its delays are configured once on first use.
            if (toolTip == null)
            {
                toolTip = new ToolTip();
                toolTip.AutomaticDelay = 5000;
                toolTip.AutoPopDelay = 50000;
                toolTip.InitialDelay = 100;
                toolTip.ReshowDelay = 500;

            }
            if (show)
            {
                // The same mask message is attached to both the box and the label, so hovering
                // over either shows it.
                toolTip.SetToolTip(textBox, this.WarningMessage);
                toolTip.SetToolTip(warningLabel, this.WarningMessage);
            }
            else { 
                toolTip.Hide(textBox);
                toolTip.Hide(warningLabel);
            }
        }
        public string WarningMessage
        {
            get { return TextBoxObject.MaskWarningMessage; }
        }

        /// <summary>
        /// A positive value is shown in the red label, formatted for the current UI culture. Zero
        /// or a negative value hides the label. The control is resized in every case.
        /// </summary>
        public int WarningNumber { get {
            return _warningNumber; 
        } set {
            _warningNumber = value;
            if (value > 0)
            {
                this.warningLabel.Text =value.ToString(CultureInfo.CurrentUICulture);
                this.warningLabel.Visible = true;
            }
            else this.warningLabel.Visible = false;
            ResizeControl();
            } }
        public bool ValidationFailed
        {
            get { return _validationFailed; }
            set
            {
                // Only a real change notifies listeners, so repeated failed checks raise
                // ValidationChanging once.
                if (_validationFailed != value)
                {
                    _validationFailed = value;
                    OnValidationChanging(this, null);
                }
            }
        }


        private void OnValidationChanging(object sender, EventArgs args)
        {
            if (ValidationChanging != null)
            {
                ValidationChanging(sender, args);
            }
        }

        /// <summary>
        /// A public delegate field rather than an event. It is invoked with null args.
        /// </summary>
        public EventHandler ValidationChanging;
        #endregion Implementation of IValidatedComponent

        #endregion IValidatedComponent Members
    }
}
