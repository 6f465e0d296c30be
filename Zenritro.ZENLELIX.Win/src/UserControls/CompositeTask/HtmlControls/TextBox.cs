/*
 * Renders and manages one HTML element in a WebBrowser page that holds the text answer for a
 * TestAnswer. ToHtml writes the element, with an extra empty div when a regex mask is configured;
 * assigning HtmlDocument afterwards finds the element by Id, fills it with any saved answer and
 * attaches TextBox_Change to four element events. Those events re-check a box whose validation has
 * failed and raise Answered. ValidateAnswer matches the text against the whole mask and restyles
 * the element, and UpdateAnswers copies the text back into the TestAnswer.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.BL;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    internal class TextBox : HtmlItem, IAnswerable, IIdElement, IHtmlItem, IAnswerableComponent, IValidatedComponent
    {
        /// <summary>
        /// Answer record that supplies the initial text and mask settings and receives the entered
        /// value.
        /// </summary>
        private TestAnswer _question;
        /// <summary>
        /// Present only when the mask type is Regex with a non-empty expression; while it is null,
        /// ValidateAnswer always succeeds.
        /// </summary>
        private TextBoxMask _tbMask;
        private HtmlElement _warningDiv;
        private EventHandler _answered;
        private int _warningNumber;
        private string _id;
        private string _maskId;
        private HtmlElement _myElement;
        private bool _validationFailed;

        public TextBox(TestAnswer question)
        {
            Id = Common.GenerateId;
            _question = question;

            //In case there is a mask involved
            if (question.Answer.MaskType == MaskType.Regex && !String.IsNullOrEmpty(question.Answer.MaskRegularExpression))
            {
                    // The mask div gets its own random Id, separate from the element's Id.
                    MaskId = Guid.NewGuid().ToString();
                    _tbMask = new TextBoxMask { Mask = question.Answer.MaskRegularExpression };

                
            }
        }   


        public override void ToHtml(HtmlTextWriter writer)
        {

            // When BrowserHelper.EmulationVersion is 7000 or lower, the element is wrapped in an
            // extra styled div closed at the end of this method; FormatStyle applies the same test
            // to add extra style text.
            if (BrowserHelper.EmulationVersion <= 7000)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Style, Z.a("mnobudphobql"));
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Id, Id);
            writer.AddAttribute(HtmlTextWriterAttribute.Size, 200.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute(HtmlTextWriterAttribute.Class, Z.a("cyL.dgm`(bw`ofw/aqi"));

            ToHtml(writer, Z.a("nlkdppap"), true);

            // The empty mask div follows the element only when a mask exists.
            if (_tbMask != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, MaskId);
                writer.AddAttribute(HtmlTextWriterAttribute.Style, Z.a("bnplg|"));
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.RenderEndTag();
            }
            
            if (BrowserHelper.EmulationVersion <= 7000)
            {
                writer.RenderEndTag();
            }
        }

        protected override string FormatStyle()
        {
            // Width comes from measureWidth; extra style text is appended for the older emulation
            // and again while validation has failed, so FormatValidationStyle switches the look by
            // reassigning this string.
            var style = string.Format("font-family: {0}; font-size: {1}px; width: {2}px;", Common.TextFontFamily, Common.TextFontSize, measureWidth());
            if (BrowserHelper.EmulationVersion <= 7000)
            {
                style = style + (Z.a("x.ncvufm`/ugheco*dc)).2 .cpwzw"));
            }
            if (ValidationFailed)
            {
                style = style + (Z.a("x.co`mdr|nh`ou`kg*l6wdp.nhmou6ufhw)"));
            }
            return style;
        }

        private int measureWidth()
        {
            var width = 0;
            foreach (var ms in _question.Answer.AnswerText.Split(new[] { System.Environment.NewLine }, StringSplitOptions.None))
            {
                var textSize = TextRenderer.MeasureText(ms, new Font(Common.TextFontFamily, Common.TextFontSize));
                if (width < textSize.Width)
                {
                    width = textSize.Width;
                }
            }
            width = (int)(width * 1.2);
            return width;
        }

        public string Id 
        {
            get { return _id; }
            set { _id = value; }
        }
        private string MaskId
        {
            get { return _maskId; }
            set { _maskId = value; }
        }
        #region IAnswerable Members

        public HtmlElement GetElement(HtmlDocument doc)
        {
            var myObject = doc.GetElementById(Id);

            return myObject;
        }

        /// <summary>
        /// Requires this box's element to be in the document; if GetElementById finds nothing,
        /// MyElement is null and writing Answer fails.
        /// </summary>
        public override HtmlDocument HtmlDocument
        {
            set
            {
                MyElement = GetElement(value);

                // The as-cast turns a non-string AnsweredValue into null, which then becomes empty
                // text.
                var defaultText = _question.AnsweredValue as string;
                if (defaultText == null) { defaultText = string.Empty; }

                Answer = defaultText;

                setupValidation();
            }
        }

        private void setupValidation()
        {
            MyElement.AttachEventHandler(Z.a("oootqoop"), TextBox_Change);
            MyElement.AttachEventHandler(Z.a("o`hxn"), TextBox_Change);
            MyElement.AttachEventHandler(Z.a("nlzgooakn"), TextBox_Change);
            MyElement.AttachEventHandler(Z.a("sjakdpaoh"), TextBox_Change);
        }

        /// <summary>
        /// Re-checking only after a failure clears the error as soon as the text becomes valid,
        /// without checking a valid box on every change.
        /// </summary>
        void TextBox_Change(object sender, EventArgs e)
        {
            if (ValidationFailed) { ValidateAnswer(); }
            if (_answered != null)
            {
                _answered(this, null);
            }
        }

        public HtmlElement MyElement
        {
            get { return _myElement; }
            private set { _myElement = value; }
        }

        /// <summary>
        /// Read and written through an attribute of the element rather than a cached field, so it
        /// reflects what is currently in the page.
        /// </summary>
        public string Answer
        {
            get
            {
                return MyElement.GetAttribute(Z.a("mnpb`c"));
            }
            private set
            {
                MyElement.SetAttribute(Z.a("mnpb`c"), value);
            }
        }


        public event EventHandler Answered
        {
            add { _answered += value; }
            remove { _answered -= value; }
        }

        /// <summary>
        /// Empty text is stored as null; without an element (HtmlDocument never set) the stored
        /// answer is left unchanged. Always returns true.
        /// </summary>
        public bool UpdateAnswers()
        {
            if (MyElement != null)
            {
                _question.AnsweredValue = (String.IsNullOrEmpty(Answer)) ? null : Answer;
            }
            return true;
        }

        #endregion

        #region IValidations Members

        /// <summary>
        /// Reapplies FormatStyle, and the warning div shows WarningNumber only while validation has
        /// failed and the number is above 0.
        /// </summary>
        public void FormatValidationStyle()
        {
            MyElement.Style = FormatStyle();
            if (_warningDiv != null)
            {
                if (ValidationFailed && WarningNumber > 0)
                {
                    _warningDiv.InnerText = WarningNumber.ToString();
                }
                else
                {
                    _warningDiv.InnerText = string.Empty;
                }
            }
        }

        public bool ValidationFailed
        {
            get
            {
                return _validationFailed;
            }
            private set
            {
                _validationFailed = value;
            }
        }

        /// <summary>
        /// Returns true when there is no element, no text, no mask, or the text matches; only
        /// non-matching text sets ValidationFailed and returns false. An exception while matching
        /// is ignored and the text counts as valid. On success WarningNumber is reset to 0 after
        /// the style is reapplied.
        /// </summary>
        public bool ValidateAnswer()
        {
            if (MyElement == null) { return true; }
            var answer = Answer;
            if (!String.IsNullOrEmpty(answer) && _tbMask != null)
            {
                try
                {
                    if (!maskValidation(_tbMask.Regex, answer))
                    {
                        ValidationFailed = true;
                        FormatValidationStyle();
                        return false;
                    }
                }
                catch (Exception) {}
            }
            ValidationFailed = false;
            FormatValidationStyle();
            WarningNumber = 0;
            return true;
        }


        /// <summary>
        /// Anchors the pattern so the whole input must match: unless it starts with the tested
        /// prefix a '^' is prepended, and unless it ends with the tested suffix a '$' is appended,
        /// so a pattern abc with neither becomes ^abc$. Singleline lets '.' match newlines as well.
        /// </summary>
        private bool maskValidation(string regEx, string input)
        {

            if (!regEx.StartsWith(Z.a("od~uqu^"))) {
                regEx = regEx.PadLeft(regEx.Length + 1, '^');
            }
            if (!regEx.EndsWith(Z.a("qd~puq\\"))) {
                regEx = regEx.PadRight(regEx.Length + 1, '$');
            }
            var maskRegex = new System.Text.RegularExpressions.Regex(
                    regEx,
                    System.Text.RegularExpressions.RegexOptions.Singleline);
            return maskRegex.IsMatch(input);
        }

        public string WarningMessage
        {
            get { return _question.Answer.MaskWarningMessage; }
        }

        public int WarningNumber
        {
            get { return _warningNumber; }
            set { _warningNumber = value; }
        }
        #endregion
    }
}
