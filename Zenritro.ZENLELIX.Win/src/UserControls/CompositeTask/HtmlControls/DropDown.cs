/*
 * Renders a list of test answers as an HTML select element, then binds to the live document
 * element to track the user's choice. ToHtml writes the markup under a generated id. Setting
 * HtmlDocument looks that id up, preselects the previously answered item and hooks onchange. The
 * selected position is mirrored into a custom "state" attribute, which TestAnswer reads back, and
 * UpdateAnswers copies it into the answers' AnsweredValue flags. HtmlDocument must be set after
 * the markup is loaded and before TestAnswer or UpdateAnswers is used.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Globalization;

using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;
using System.ComponentModel;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    internal class DropDown : HtmlItem, IAnswerable
    {
        private readonly List<TestAnswer> _testAnswers;

        private TestAnswer _initialAnswer;

        private HtmlElement _control;

        public DropDown(List<TestAnswer> testAnswers)
        {
            this.Id = Common.GenerateId;

            this._testAnswers = testAnswers;
            // The first answer whose AnsweredValue is true becomes the preselection; if none is,
            // this is null and the setter later stores index -1.
            this._initialAnswer = testAnswers.Find(x => x.AnsweredValue != null && (bool)x.AnsweredValue);
        }

        public override void ToHtml(HtmlTextWriter writer)
        {
            var textMarkupConvertorForClient = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();

            if (BrowserHelper.EmulationVersion <= IEEMULATIONVERSION.IEEMULATIONVERSION7)
            {
                writer.AddAttribute("valign", "top");
                writer.RenderBeginTag("td");
            }
            
            writer.AddAttribute("style", this.FormatStyle());
            writer.AddAttribute("id", this.Id);
            writer.RenderBeginTag("select");

            // Options get no value attribute, so their order is the only link from a selected
            // index back to _testAnswers.
            _testAnswers.ForEach(testAnswer => RenderTestAnswer(writer, testAnswer, textMarkupConvertorForClient));
            writer.RenderEndTag();

            if (BrowserHelper.EmulationVersion <= IEEMULATIONVERSION.IEEMULATIONVERSION7)
            {
                writer.RenderEndTag();
            }
        }

        private void RenderTestAnswer(HtmlTextWriter writer, TestAnswer testAnswer, ITextMarkupConvertorForClient textMarkupConvertorForClient)
        {
            writer.RenderBeginTag("option");
            writer.Write(textMarkupConvertorForClient.ConvertTextForCombo(testAnswer.Answer.AnswerText));
            writer.RenderEndTag();
        }

        protected override string FormatStyle()
        {
            string style = String.Format("width : {0}px; Height : {1}px; ", Common.DropdownWidth, Common.DropdownHeight);
            if (BrowserHelper.EmulationVersion <= IEEMULATIONVERSION.IEEMULATIONVERSION7)
            {
                style += "vertical-align:top;";
            }
            return style;
        }

        [Browsable(true)]
        public string Id { get; set; }


        public HtmlDocument HtmlDocument
        {
            set
            {
                this._control = value.GetElementById(this.Id);

                // The select must already exist in the document under Id; otherwise _control is
                // null and this line throws.
                this.TestAnswer = this._initialAnswer;

                this._control.AttachEventHandler("onchange", delegate
                {
                    // Copies the browser's current selected index into "state", so TestAnswer
                    // reflects the user's choice.
                    this._control.SetAttribute("state", this._control.GetAttribute("selectedIndex"));
                    this.OnAnswered();
                });
            }
        }


        private void OnAnswered()
        {
            var eventHandler = this.Answered;
            if (eventHandler != null)
            {
                eventHandler(this, null);
            }
        }

    
        public HtmlElement MyElement
        {
            get { return this._control; }
        }

     
        public TestAnswer TestAnswer
        {
            get
            {
                // For example, "state" "2" returns the third answer, while "-1" (nothing selected)
                // returns null.
                var idx = Convert.ToInt32(this._control.GetAttribute("state"));
                if (idx >= 0)
                    return this._testAnswers[idx];

                return null;
            }
            private set
            {
                var idx = -1;
                if (value != null)
                {
                    // An answer not in the list gives -1, the same as null.
                    idx = this._testAnswers.IndexOf(value);
                }
                this._control.SetAttribute("state", idx.ToString(CultureInfo.InvariantCulture));
                this._control.SetAttribute("selectedIndex", idx.ToString(CultureInfo.InvariantCulture));
            }
        }

        public String Answer
        {
            get
            {
                // Since options carry no value attribute, the DOM reports the selected option's
                // text here.
                return this._control.GetAttribute("value");
            }
        }

        public event EventHandler Answered;

        public bool UpdateAnswers()
        {
            // Before the element is bound this changes nothing and still returns true.
            if (this._control != null)
            {
                var testAnswer = this.TestAnswer;
                
                // Every flag is cleared first, so at most one answer ends up true; with no
                // selection all are left null.
                this._testAnswers.ForEach(x => x.AnsweredValue = null);
                
                if (testAnswer != null)
                {
                    testAnswer.AnsweredValue = true;
                }
            }
            return true;
        }

    }
}
