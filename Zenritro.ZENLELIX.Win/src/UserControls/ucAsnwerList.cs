/*
 * A WinForms control that shows a test task's first question as HTML in a WebBrowser, with the
 * answer inputs below it: radio buttons, check boxes or a text box. The first answer's
 * TestAnswerType picks which one. ShowAnswers builds the view. When the browser finishes loading,
 * the completed handler sizes the browser to the HTML body, moves the answer panel below it, sets
 * a fixed width and recomputes the height, raising ComponentHeightUpdated. UpdateAnswers writes
 * the on-screen state back into the TestAnswer objects or the text box component. Every method
 * indexes TestQuestions[0] and TestAnswers[0], so the task needs at least one question with at
 * least one answer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.ModelAdapters;
using Zenritro.ZENLELIX.Win.Controls;
using Zenritro.ZENLELIX.Win.Properties;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Win.UserControls {
    public partial class ucAsnwerList :
            UserControl, IResizableComponent, IAnswerableComponent, IValidatedComponents
    {
        /// <summary>
        /// Extra height added in the resize handler after the answer rows are summed.
        /// </summary>
        private const int PADDING_HEIGHT = 20;
        /// <summary>
        /// Raised when a check or radio box changes state or when the text box component reports an
        /// answer, with the changed control as sender.
        /// </summary>
        public event EventHandler Answered;
        /// <summary>
        /// Raised after the resize handler sets a new height, so a parent can re-lay itself out.
        /// </summary>
        public event EventHandler ComponentHeightUpdated;

        private TestTask _testTask;        
        private TextBoxComponent _textBoxComponent;
        /// <summary>
        /// Turns answer and resource text into display form, and replaces line-end markers in the
        /// question text.
        /// </summary>
        private ITextMarkupConvertorForClient _textMarkupConvertorForClient = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();

        public ucAsnwerList(TestTask testTask) {
            _testTask = testTask;
            InitializeComponent();
            // The same configured colour goes on the control and every panel, and ShowAnswers also
            // uses it as the HTML body background, so the browser matches the panels.
            var color = System.Drawing.ColorTranslator.FromHtml(Resources.UI_TestFlowPanel_ColorCode);
            BackColor = color;
            pWbQuestionAndAnswers.BackColor = color;
            pnlArea.BackColor = color;
            flpCheckBoxes.BackColor = color;
            flpRadioButtons.BackColor = color;
            // Final sizing depends on the rendered HTML, so layout is finished in this handler
            // rather than in ShowAnswers.
            wbQuestionText.DocumentCompleted += WbQuestionText_DocumentCompleted;
        }

        private void WbQuestionText_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
            Size bodyHeight;
            // With no document body the browser keeps its current size, so its height does not
            // change.
            if (wbQuestionText.Document != null && wbQuestionText.Document.Body != null)
            {
                var sc = wbQuestionText.Document.Body.ScrollRectangle;
                // ScrollRectangle height is the full content height, so the browser shows the
                // whole question without scrolling. Scroll bars are turned off in the designer.
                bodyHeight = new Size(sc.Width, wbQuestionText.Document.Body.ScrollRectangle.Height);
            }
            else
            {
                bodyHeight = new Size(wbQuestionText.Width, wbQuestionText.Height);
            }

            wbQuestionText.Height = bodyHeight.Height;
            wbQuestionText.Width = this.ClientSize.Width - 6;
            wbQuestionText.Invalidate();
            // The browser height is added to the panel's current Y. For example, a panel at Y=0
            // with a 120-pixel body moves to Y=120.
            pWbQuestionAndAnswers.Location = new Point(3, pWbQuestionAndAnswers.Location.Y + wbQuestionText.Height);
            // Passing a width turns AutoSize off, and the resize handler needs that before it
            // computes a height.
            ResizeWidth(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width);
            // Called directly with null arguments to recompute the height at once.
            UcAsnwerList_Resize(this, null);            
        }
        
        /// <summary>
        /// The text box answer is built from the first question, and the component is placed inside
        /// pnlTextBox.
        /// </summary>
        private void CreateTextBoxComponent() {
            var textBoxObject = new TextBoxObject(_testTask.TestQuestions[0]);
            _textBoxComponent = new TextBoxComponent(textBoxObject, false) {
                Parent = this.pnlTextBox,
                Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                          | AnchorStyles.Right),
                Location = new Point(12, 12),
                Margin = new Padding(12, 12, 12, 4),
                Size = new Size(770, 27),
                TabIndex = 1,
            };
            _textBoxComponent.Answered += _textBoxComponent_Answered;
            // Fill docking overrides the location and size set above, so the component takes up
            // the whole panel.
            _textBoxComponent.Dock = DockStyle.Fill;
            // A later ResizeWidth call with a value replaces this width.
            this.Width = 200;
            pnlArea.Visible = true;
        }

        private void _textBoxComponent_Answered(object sender, EventArgs e) {
            if (Answered != null) Answered(sender, e);
        }

        /// <summary>
        /// Clears the container and adds one CheckRadioBox per answer of the first question. A box
        /// starts checked only when AnsweredValue is a boolean true, so null or non-boolean values
        /// show unchecked. Tag keeps the TestAnswer so updateCheckBoxAnswers can write the state
        /// back.
        /// </summary>
        private void CreateCheckRadioBoxComponents(CheckRadioBoxType type, Panel wrappingContainer) {
            wrappingContainer.Controls.Clear();
            foreach (var answer in _testTask.TestQuestions[0].TestAnswers) {
                var checkRadioBox =
                        new CheckRadioBox() {
                            Type = type,
                            Width = this.Width,
                            Text = _textMarkupConvertorForClient.ConvertTextForView(answer.Answer.NameText),
                            Checked = (answer.AnsweredValue is bool)
                                      && ((bool)answer.AnsweredValue),
                            Tag = answer,
                        };

                // Resource text is converted for view only when it is non-empty.
                if (answer.Answer.Resource != null) {                    
                    checkRadioBox.Resource = answer.Answer.Resource;                    
                    if (string.IsNullOrEmpty(checkRadioBox.Resource.Text) == false)
                    {
                        checkRadioBox.Resource.Text = _textMarkupConvertorForClient.ConvertTextForView(checkRadioBox.Resource.Text);
                    }
                }
                
                checkRadioBox.Click += checkRadioBox_Click;
                checkRadioBox.CheckedChanged += checkRadioBox_CheckedChanged;
                // A box that reports a size change triggers a full height recompute.
                checkRadioBox.ResizePanelAnswersHeight += new EventHandler(this.UcAsnwerList_Resize);
                wrappingContainer.Controls.Add(checkRadioBox);
            }
            wrappingContainer.Visible = true;
        }

        private void checkRadioBox_CheckedChanged(object sender, EventArgs e) {
            if (Answered != null) Answered(sender, e);
        }

        /// <summary>
        /// Radio exclusivity is kept by hand: clicking a radio-type box unchecks every other
        /// CheckRadioBox in flpRadioButtons. Check boxes are left alone.
        /// </summary>
        private void checkRadioBox_Click(object sender, EventArgs e) {
            if (sender is CheckRadioBox &&
                    (sender as CheckRadioBox).Type == CheckRadioBoxType.RadioButton) {
                foreach (var control in flpRadioButtons.Controls) {
                    if (control is CheckRadioBox &&
                            !object.ReferenceEquals(sender, control)) {
                        (control as CheckRadioBox).Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// All three answer areas are hidden first, so only the one whose create method runs below
        /// becomes visible.
        /// </summary>
        public void ShowAnswers() {
            SuspendLayout();
            flpCheckBoxes.Visible = false;
            pnlArea.Visible = false;
            flpRadioButtons.Visible = false;

            string newQuestionText = _textMarkupConvertorForClient.ReplaceLineEndMarkers(
                    _testTask.TestQuestions[0].Question.QuestionText);
            // Setting DocumentText starts a load, which later raises DocumentCompleted and
            // finishes the layout.
            this.wbQuestionText.DocumentText = 
                string.Format("<HTML><BODY BGCOLOR='{0}'>{1}</BODY>", Resources.UI_TestFlowPanel_ColorCode, newQuestionText);            
            
            // Unknown or any unlisted type throws an ApplicationException naming the type.
            // UpdateAnswers and ResizeWidth follow the same pattern.
            switch (_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType) {
                case TestAnswerType.RadioBox:
                    CreateCheckRadioBoxComponents(CheckRadioBoxType.RadioButton, flpRadioButtons);
                    break;
                case TestAnswerType.CheckBox:
                    CreateCheckRadioBoxComponents(CheckRadioBoxType.CheckBox, flpCheckBoxes);
                    break;                    
                case TestAnswerType.TextBox:
                    CreateTextBoxComponent();
                    break;
                case TestAnswerType.Unknown:
                default:
                    throw new ApplicationException($"Type='{_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType}'");
            }

            ResumeLayout();
        }

        /// <summary>
        /// Copies each box's Checked value into its tagged TestAnswer, so every answer is set to
        /// true or false, not only the selected one. Controls that are not CheckRadioBox are
        /// skipped.
        /// </summary>
        private void updateCheckBoxAnswers(CheckRadioBoxType type, FlowLayoutPanel wrappingContainer) {
            foreach (var control in wrappingContainer.Controls) {
                var checkRadioBox = control as CheckRadioBox;
                if (checkRadioBox != null) {
                    var testAnswer = checkRadioBox.Tag as TestAnswer;
                    testAnswer.AnsweredValue = checkRadioBox.Checked;
                }
            }
        }

        /// <summary>
        /// ShowAnswers must already have created the text box component.
        /// </summary>
        private void updateTextBoxAnswers() {            
            _textBoxComponent.UpdateAnswers();
        }

        /// <summary>
        /// Returns true every time it does not throw.
        /// </summary>
        public bool UpdateAnswers() {
            switch (_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType) {
                case TestAnswerType.RadioBox:
                    updateCheckBoxAnswers(CheckRadioBoxType.RadioButton, flpRadioButtons);
                    break;
                case TestAnswerType.CheckBox:
                    updateCheckBoxAnswers(CheckRadioBoxType.CheckBox, flpCheckBoxes);
                    break;
                case TestAnswerType.TextBox:
                    updateTextBoxAnswers();
                    break;
                case TestAnswerType.Unknown:
                default:
                    throw new ApplicationException($"Type='{_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType}'");
            }
            return true;
        }

        /// <summary>
        /// A null width switches to auto-size mode for the control and for the active answer
        /// container. A value sets a fixed width with AutoSize off. Both branches throw for an
        /// unknown type.
        /// </summary>
        public void ResizeWidth(int? width) {
            SuspendLayout();
            if (!width.HasValue) {
                AutoSize = true;
                var taType = _testTask.TestQuestions[0].TestAnswers[0].TestAnswerType;
                switch (taType)
                {
                    case TestAnswerType.RadioBox:
                        flpRadioButtons.AutoSize = true;
                        break;
                    case TestAnswerType.CheckBox:
                        flpCheckBoxes.AutoSize = true;
                        break;
                    case TestAnswerType.TextBox:
                        pnlArea.AutoSize = true;
                        break;
                    case TestAnswerType.Unknown:
                    default:
                        throw new ApplicationException($"Type='{_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType}'");
                }

            } else {
                // AutoSize goes off before Width is set so the width holds. This also lets
                // UcAsnwerList_Resize compute heights.
                AutoSize = false;
                switch (_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType) {
                    case TestAnswerType.RadioBox:
                    case TestAnswerType.CheckBox:
                    case TestAnswerType.TextBox:
                        Width = width.Value;
                        break;
                    case TestAnswerType.Unknown:
                    default:
                        throw new ApplicationException($"Type='{_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType}'");
                }
            }
            Invalidate();
            ResumeLayout();
        }

        //Called after Answer list resized 
        //The height of the Answer list is dependent on the question size
        //closing the current loop, Ask relevant parent classes to set their heights
        private void UcAsnwerList_Resize(object sender, EventArgs e) {
            // Height is computed only in fixed-width mode.
            if (!AutoSize) {
                // Starts from the browser height and adds each answer row's height plus its top
                // and bottom margins, then PADDING_HEIGHT. Example: a 100-pixel browser and two
                // 30-pixel radios with 3-pixel margins give 100+36+36+20 = 192.
                var newHeight = wbQuestionText.Height;

                var newWidthQuestion = wbQuestionText.Width;
                switch (_testTask.TestQuestions[0].TestAnswers[0].TestAnswerType) {
                    case TestAnswerType.RadioBox:
                        foreach (Control control in flpRadioButtons.Controls) {
                            newHeight += control.Height + control.Margin.Top + control.Margin.Bottom;
                            // The panel width becomes the widest of the browser and any answer
                            // row.
                            newWidthQuestion = (newWidthQuestion < control.Width) ? control.Width : newWidthQuestion;
                        }
                        //We need padding height here since the looping result gives offset of 20
                        newHeight += PADDING_HEIGHT;
                        pWbQuestionAndAnswers.Height = flpRadioButtons.Height = newHeight;
                        pWbQuestionAndAnswers.Width = newWidthQuestion;

                        break;
                    case TestAnswerType.CheckBox:
                        foreach (Control control in flpCheckBoxes.Controls) {
                            newHeight += control.Height + control.Margin.Top + control.Margin.Bottom;
                            newWidthQuestion =  (newWidthQuestion < control.Width) ? control.Width: newWidthQuestion;
                        }
                        //We need padding height here since the looping result gives offset of 20
                        newHeight += PADDING_HEIGHT;
                        // Here both panels get newHeight plus another PADDING_HEIGHT, while the
                        // control height set below uses newHeight. For example, 192 gives panels
                        // of 212 and a control of 192.
                        pWbQuestionAndAnswers.Height = flpCheckBoxes.Height = newHeight + PADDING_HEIGHT;
                        pWbQuestionAndAnswers.Width = newWidthQuestion;
                        break;
                    case TestAnswerType.TextBox:
                        // The answer panel is placed just under the browser, and the height is the
                        // browser height plus pnlArea's height.
                        var bodyHeight = wbQuestionText.Height;
                        pWbQuestionAndAnswers.Width = newWidthQuestion;
                        pWbQuestionAndAnswers.Top = bodyHeight;
                        newHeight = bodyHeight + pnlArea.Height;
                        break;

                    case TestAnswerType.Unknown:
                    default:
                        // Any other type leaves the height at the browser height.
                        break;
                }
                this.Height = newHeight;
                if (ComponentHeightUpdated != null) ComponentHeightUpdated(this, null);
            }
        }

        /// <summary>
        /// Does nothing, because the height follows the content through the resize handler.
        /// </summary>
        public void ResizeHeight(int? height) {
        }

        public bool ValidateAnswers() {
            // Only the text box answer is validated, and radio or check box answers always count
            // as valid.
            return (_textBoxComponent == null) ? true : _textBoxComponent.ValidateAnswer();
        }

        /// <summary>
        /// Builds a new list on each read. It holds the text box component's warning when that
        /// component exists and is empty otherwise.
        /// </summary>
        public List<string> WarningMessages {
            get {
                var warningMessages = new List<string>();
                if (_textBoxComponent != null) warningMessages.Add(_textBoxComponent.WarningMessage);
                return warningMessages;
            }
        }

        /// <summary>
        /// Explicit interface members that forward to the control's own Width and Height.
        /// </summary>
        int IResizableComponent.Width { get { return Width; } }

        int IResizableComponent.Height { get { return Height; } }
    }
}
