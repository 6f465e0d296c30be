/*
 * Hosts a WebBrowser that shows one test task as generated HTML, either as an editable
 * drag-and-drop or fill-in exercise (DisplayEditor) or as a script-based preview (Render). The
 * task type selects a builder that turns questions and answers into an IHtmlItem tree, and
 * RenderHtml writes that tree behind a fixed head and stylesheet. Builders register every
 * answer-producing child in m_AnswerableComponents, text boxes in m_ValidatedComponents and drag
 * items in m_ToBeDisposed, and these lists drive UpdateAnswers, ValidateAnswers and Dispose. When
 * the browser reports DocumentCompleted, the root item receives the live DOM, the control height
 * is taken from the rendered body, and validation fills WarningMessages.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.UI;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Helpers;
using TextWriter = System.IO.TextWriter;
using Control = System.Windows.Forms.Control;
using TextBox = Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.TextBox;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask
{
    using Properties;

    class CompositeTask : Control, IAnswerableComponent, IResizableComponent, IValidatedComponents, IDisposable
    {
        /// <summary>
        /// Upper bound for picture answer sizes in GetAnswerTextSize; it is public, static and
        /// mutable, so a change affects every instance.
        /// </summary>
        public static Size ResourceImageSize = new Size(100, 100);

        /// <summary>
        /// Verbatim string, so this is the two characters backslash and n, not a newline; the
        /// builders insert it as HtmlText between questions, and FormatQuestion passes it to the
        /// convertor.
        /// </summary>
        private const string NewLineMarker = @"\n";
        /// <summary>
        /// Two-character marker (backslash, hash) in question text that marks where the answer
        /// control or drop zone goes; question text is split on it.
        /// </summary>
        public const string HorizontalTabMarker = @"\#";
        /// <summary>
        /// Shared by all instances because it is static; only its ReplaceLineEndMarkers is used,
        /// from FormatQuestion.
        /// </summary>
        private static readonly ITextMarkupConvertorForClient TextMarkupConvertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();

        private WebBrowser m_Browser;

        /// <summary>
        /// Children whose Answered event is relayed by this control and whose UpdateAnswers is
        /// called by UpdateAnswers; filled only through AddAnswerableComponent.
        /// </summary>
        private List<IAnswerableComponent> m_AnswerableComponents = new List<IAnswerableComponent>();
        /// <summary>
        /// Only TextBox answers are added here, so ValidateAnswers checks nothing else.
        /// </summary>
        private List<IValidatedComponent> m_ValidatedComponents = new List<IValidatedComponent>();
        /// <summary>
        /// Owns the browser and every DragItem created by the builders; each is disposed in
        /// Dispose.
        /// </summary>
        private List<IDisposable> m_ToBeDisposed = new List<IDisposable>();

        /// <summary>
        /// Set by DisplayEditor or Render; Browser_DocumentCompleted dereferences it, so one of
        /// those must run before the document finishes loading.
        /// </summary>
        private IHtmlItem m_RootHtmlItem;

        /// <summary>
        /// Set to true by Render and never reset; when true, DocumentCompleted attaches a click
        /// handler that recomputes the height.
        /// </summary>
        private bool m_PreviewMode;
        private ScriptTask m_ScriptTask;

        /// <summary>
        /// A split part that starts with one of these is kept on the same line as the preceding
        /// answer control.
        /// </summary>
        private readonly char[] PunctuationCharacters = new char[] { '.', ',', '?', '!', ';', '\'', '"' };

        /// <summary>
        /// Replaced by each drag-drop builder; Dispose disposes only the current one.
        /// </summary>
        private DragDropZoneHandler m_DragDropZoneHandler;

        public CompositeTask()
        {
            // WebBrowser hosting the generated page.
            this.m_Browser = new WebBrowser()
                                 {
                                     AllowWebBrowserDrop = false, //drag and drop is done through code
                                     IsWebBrowserContextMenuEnabled = false, //to prevent context menu appearing on right mouse click
                                     ScrollBarsEnabled = false, //to stop the browser from scrolling when it gets focus
                                     WebBrowserShortcutsEnabled = true, // will be set to false before task is rendered, except for delete keyboard shortcut to support taskEditor
                                     ScriptErrorsSuppressed = true,
                                 };

            // Registered so Dispose releases the browser together with the drag items.
            this.m_ToBeDisposed.Add(this.m_Browser);
            this.m_Browser.PreviewKeyDown += Browser_PreviewKeyDown;
            this.m_Browser.DocumentCompleted += Browser_DocumentCompleted;
        }
        private void Browser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Re-evaluated on every key press: shortcuts stay enabled only while the key is
            // Delete, so any other key turns them off again.
            this.m_Browser.WebBrowserShortcutsEnabled = e.KeyCode == Keys.Delete;
        }

        /// <summary>
        /// Displays the specified task in edit mode
        /// </summary>
        public void DisplayEditor(TestTask task, ContainerControl PopupParent, ScrollableControl ScrollableControl)
        {
            // Must run before GenerateHtmlForTask and RenderHtml, because both read IsTextTask
            // when sizing zones and writing CSS.
            DetermineIfTextTask(task);

            m_RootHtmlItem = GenerateHtmlForTask(task, PopupParent, ScrollableControl);
            string htmlText = RenderHtml(m_RootHtmlItem, false);

            this.Controls.Add(this.m_Browser);
            this.m_Browser.Width = this.Width;
            // Fixed large browser height; only this control's own Height is later recalculated
            // from the rendered content, while the browser keeps this value unless ResizeHeight is
            // given a value.
            this.m_Browser.Height = 4196;

            // With no document yet, assigning DocumentText loads the page.
            if (this.m_Browser.Document == null)
            {
                this.m_Browser.DocumentText = htmlText;
            }
            else
            {
                // With an existing document, the page is written into a fresh document and
                // DocumentText is also reassigned, which navigates again and raises
                // DocumentCompleted.
                this.m_Browser.Document.OpenNew(true);
                this.m_Browser.Document.Write(htmlText);
                this.m_Browser.DocumentText = htmlText;
            }
        }

        /// <summary>
        /// Renders the specified task
        /// </summary>
        public void Render(TestTask task, ScrollableControl ScrollableControl)
        {
            // Preview mode makes DocumentCompleted attach the click handler. DetermineIfTextTask
            // is not called here, so IsTextTask keeps whatever value it already had.
            m_PreviewMode = true;
            m_RootHtmlItem = HtmlForScriptTask(task, ScrollableControl);
            string htmlText = RenderHtml(m_RootHtmlItem, true);

            this.Controls.Add(this.m_Browser);
            this.m_Browser.Width = this.Width;
            this.m_Browser.Height = 4196;

            if (this.m_Browser.Document == null)
            {
                this.m_Browser.DocumentText = htmlText;
            }
            else
            {
                this.m_Browser.Document.OpenNew(true);
                this.m_Browser.Document.Write(htmlText);
                this.m_Browser.DocumentText = htmlText;
            }
        }

        /// <summary>
        /// Builds the full page as a string. Attributes added before RenderBeginTag apply to the
        /// tag that follows, so the class and style go on html and the type goes on style. The head
        /// holds a compatibility meta tag, jQuery only when includePreviewScripts is true, and a
        /// stylesheet. The root item then writes the body, and the last RenderEndTag closes html.
        /// </summary>
        private string RenderHtml(IHtmlItem htmlRoot, bool includePreviewScripts)
        {
            StringWriter writer = new StringWriter();
            HtmlTextWriter output = new HtmlTextWriter(writer);

            output.Write(@"<!DOCTYPE html>");

            output.AddAttribute(HtmlTextWriterAttribute.Class, ".Normal");
            output.AddAttribute(HtmlTextWriterAttribute.Style, "BORDER-BOTTOM: 0px; BORDER-LEFT: 0px; BORDER-RIGHT: 0px; LIST-STYLE-TYPE: none; MARGIN: 1px; VERTICAL-ALIGN: bottom");
            output.RenderBeginTag(HtmlTextWriterTag.Html);
            output.RenderBeginTag(HtmlTextWriterTag.Head);

            output.Write(@"<meta http-equiv='X-UA-Compatible' content='IE=edge' />");

            if (includePreviewScripts)
            {
                output.RenderBeginTag(HtmlTextWriterTag.Script);
                output.Write(Resources.jquery_min);
                output.RenderEndTag();
            }

            output.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
            output.RenderBeginTag(HtmlTextWriterTag.Style);

            // The string ends by opening the DragItem rule, so the properties written after it by
            // the emulation-version check belong to DragItem.
            string customStyleSheet = @".DragDropZone  {" + output.NewLine +
                                      "     MIN-WIDTH: 1px;" + output.NewLine +
                                      "     MIN-HEIGHT: 1px;" + output.NewLine +
                                      "     BORDER-TOP: #6CAEFF 1px solid;" + output.NewLine +
                                      "     BORDER-RIGHT: #6CAEFF 1px solid;" + output.NewLine +
                                      "     BORDER-LEFT: #6CAEFF 1px solid;" + output.NewLine +
                                      "     BORDER-BOTTOM: #6CAEFF 1px solid;" + output.NewLine +
                                      " }" + output.NewLine +
                                      ".DragItem  {" + output.NewLine;

            output.Write(customStyleSheet);
            // Below emulation version 10000 no DragItem properties are written; at or above it,
            // items get a move cursor, and text tasks also cap the item width at 100px.
            if ((int)BrowserHelper.EmulationVersion >= 10000)
            {
                output.Write(@"     CURSOR: move;" + output.NewLine);
                if (IsTextTask)
                {
                    output.Write(@"     MAX-WIDTH: 100px;" + output.NewLine);
                }
            }

            output.RenderEndTag();  // Style tag
            output.RenderEndTag();  // Head tag
            htmlRoot.ToHtml(output);
            output.RenderEndTag();

            return writer.GetStringBuilder().ToString();
        }

        /// <summary>
        /// Maps the four drag-drop and fill-in task types to their body builders; any other type
        /// returns null.
        /// </summary>
        private IHtmlItem GenerateHtmlForTask(TestTask task, ContainerControl PopupParent, ScrollableControl ScrollableControl)
        {
            Body body;
            switch (task.Type)
            {
                case (TestTaskType.LinkTerm):
                    body = HtmlForTextDropAtEnd(task, PopupParent, ScrollableControl);
                    break;
                case (TestTaskType.LinkToText):
                    body = HtmlForImageDropAtEnd(task, PopupParent, ScrollableControl);
                    break;
                case (TestTaskType.CompleteText):
                    body = HtmlForSelectWithDrop(task, PopupParent, ScrollableControl);
                    break;
                case (TestTaskType.CompleteSentences):
                    body = HtmlForTextWithDrop(task, PopupParent, ScrollableControl);
                    break;
                default:
                    body = null;
                    break;
            }
            return body;
        }

        /// <summary>
        /// Used by Render: the whole task is one ScriptTask child, registered so its Answered and
        /// UpdateAnswers take part like other components.
        /// </summary>
        private IHtmlItem HtmlForScriptTask(TestTask task, ScrollableControl ScrollableControl)
        {
            Body body = new Body();
            ScriptTask scriptTask = new ScriptTask(task);
            AddAnswerableComponent(scriptTask);
            body.Children.Add(scriptTask);

            return body;
        }

        /// <summary>
        /// Builds a shuffled pool zone of all answers and a table with one row per question, each
        /// holding that question's drop zones. HtmlForTextAtEndQuestion removes already-answered
        /// items from testAnswers, so only the unplaced answers remain for the pool when the loop
        /// ends.
        /// </summary>
        public Body HtmlForTextDropAtEnd(TestTask task, ContainerControl PopupParent, ScrollableControl ScrollableControl)
        {
            List<TestQuestion> testQuestions = task.TestQuestions;
            var testAnswers = new List<TestAnswer>();
            testQuestions.ForEach(q => q.TestAnswers.ForEach(testAnswers.Add));  // Flatten list of lists

            int seed = ComputeRandomnessSeed(task);
            // The same task and testlet give the same seed and so the same answer order on every
            // display.
            testAnswers = GetDeterministicallyRandomOrder(testAnswers, seed);

            Size answerZoneSize = GetMaxDragItemSize(testAnswers);
            // The pool zone is 4 pixels taller than the largest item.
            answerZoneSize.Height += 4;
            DragDropZone answerZone = new DragDropZone(null, 0, true, true, answerZoneSize, false, IsTextTask);
            m_DragDropZoneHandler = new DragDropZoneHandler(PopupParent, ScrollableControl, m_Browser);

            AddAnswerableComponent(m_DragDropZoneHandler);

            Body body = new Body();
            body.Children.Add(answerZone);
            body.Children.Add(new HorizIndent());

            // The answer type is read from the first answer of the first question and applied to
            // every question, so an empty first question throws here.
            TestAnswerType answerType = testQuestions[0].TestAnswers[0].TestAnswerType;
            var table = new Table();
            body.Children.Add(table);
            foreach (TestQuestion question in testQuestions)
            {
                // TableRow is created with the table; the row is not added to any children list
                // here.
                var row = new TableRow(table);
                HtmlForTextAtEndQuestion(answerZoneSize, answerType, question, row, testAnswers,
                                         m_DragDropZoneHandler);
            }

            // Cloned list is used to allow removal while iterating over original list
            var unassignedAnswers = new List<DragItem>();
            testAnswers.ForEach(
                testAnswer => unassignedAnswers.Add(new DragItem(testAnswer, answerZone, true, true)));
            // Add drag items to correct answer zones
            unassignedAnswers.ForEach(dragItem =>
                                          {
                                              answerZone.AddDragItem(dragItem);
                                              m_ToBeDisposed.Add(dragItem);
                                          });

            // The pool is registered last, after every question zone.
            m_DragDropZoneHandler.RegisterDragDropZone(answerZone);

            return body;
        }

        /// <summary>
        /// Same flow as HtmlForTextDropAtEnd, but questions are laid out as running text in the
        /// body, separated by the newline marker instead of table rows, and pool items are created
        /// with a different last DragItem flag.
        /// </summary>
        public Body HtmlForImageDropAtEnd(TestTask task, ContainerControl PopupParent, ScrollableControl ScrollableControl)
        {
            List<TestQuestion> testQuestions = task.TestQuestions;
            var testAnswers = new List<TestAnswer>();
            testQuestions.ForEach(q => q.TestAnswers.ForEach(testAnswers.Add));  // Flatten list of lists

            int seed = ComputeRandomnessSeed(task);
            testAnswers = GetDeterministicallyRandomOrder(testAnswers, seed);

            Size answerZoneSize = GetMaxDragItemSize(testAnswers);
            // Extra height is 4 pixels at emulation version 7000 or lower and 2 above; for
            // example, a largest item 60 pixels high gives a 64 or 62 pixel zone.
            answerZoneSize.Height = answerZoneSize.Height + ( (int)BrowserHelper.EmulationVersion <= 7000 ? 4 : 2); //the size is bigger for browser emulation mode IE7-, the bigger the dragged element gets.

            DragDropZone answerZone = new DragDropZone(null, 0, true, true, answerZoneSize, false, IsTextTask);
            m_DragDropZoneHandler = new DragDropZoneHandler(PopupParent, ScrollableControl, m_Browser);

            AddAnswerableComponent(m_DragDropZoneHandler);

            Body body = new Body();
            body.Children.Add(answerZone);
            body.Children.Add(new HorizIndent());

            TestAnswerType answerType = testQuestions[0].TestAnswers[0].TestAnswerType;

            for (int i = 0; i < testQuestions.Count; i++)
            {
                TestQuestion question = testQuestions[i];

                HtmlForImageAtEndQuestion(answerZoneSize, answerType, question, body, testAnswers,
                                          m_DragDropZoneHandler);

                // The separator goes only between questions, so none follows the last one.
                if (i < testQuestions.Count - 1)
                    body.Children.Add(new HtmlText(NewLineMarker));
            }

            // Cloned list is used to allow removal while iterating over original list
            var unassignedAnswers = new List<DragItem>();
            testAnswers.ForEach(
                testAnswer => unassignedAnswers.Add(new DragItem(testAnswer, answerZone, true, false)));

            // Add drag items to correct answer zones
            unassignedAnswers.ForEach(dragItem =>
                                          {
                                              answerZone.AddDragItem(dragItem);
                                              m_ToBeDisposed.Add(dragItem);
                                          });

            m_DragDropZoneHandler.RegisterDragDropZone(answerZone);

            return body;
        }

        /// <summary>
        /// Subscribes before storing, so every registered child's Answered is relayed through
        /// AnswerableComponent_OnAnswered.
        /// </summary>
        private void AddAnswerableComponent(IAnswerableComponent answerableComponent)
        {
            answerableComponent.Answered += AnswerableComponent_OnAnswered;
            m_AnswerableComponents.Add(answerableComponent);
        }

        /// <summary>
        /// Fill-in questions laid out as running text, with the newline marker between questions
        /// but not after the last.
        /// </summary>
        public Body HtmlForSelectWithDrop(TestTask task, ContainerControl PopupParent, ScrollableControl ScrollableControl)
        {
            Body body = new Body();
            for (int i = 0; i < task.TestQuestions.Count; i++)
            {
                TestQuestion question = task.TestQuestions[i];
                HtmlForQuestion(question, body);

                if (i < task.TestQuestions.Count - 1)
                    body.Children.Add(new HtmlText(NewLineMarker));
            }
            return body;
        }

        /// <summary>
        /// Like HtmlForSelectWithDrop, but a LineBreak element follows every question, including
        /// the last.
        /// </summary>
        public Body HtmlForTextWithDrop(TestTask task, ContainerControl PopupParent, ScrollableControl ScrollableControl)
        {
            Body body = new Body();

            foreach (TestQuestion question in task.TestQuestions)
            {
                HtmlForQuestion(question, body);
                body.Children.Add(new LineBreak());
            }

            return body;
        }

        #region Helper Methods

        /// <summary>
        /// Set only by DetermineIfTextTask, which only DisplayEditor calls.
        /// </summary>
        private bool IsTextTask
        {
            get;
            set;
        }

        private void DetermineIfTextTask(TestTask task)
        {
            // True as soon as any answer has no resource or a text resource; only when every
            // answer has a non-text resource does it stay false.
            foreach (TestQuestion question in task.TestQuestions)
            {
                foreach (TestAnswer testAnswer in question.TestAnswers)
                {
                    if (testAnswer.Answer.Resource == null || testAnswer.Answer.Resource.Type == ResourceType.Text)
                    {
                        IsTextTask = true;
                        return;
                    }
                }
            }
            IsTextTask = false;
        }

        /// <summary>
        /// Re-raises Answered with this control as sender and null event data.
        /// </summary>
        private void AnswerableComponent_OnAnswered(object sender, EventArgs e)
        {
            if (Answered != null)
            {
                Answered(this, null);
            }

            // Only drag-drop changes trigger a height update, because moving items can change the
            // page layout.
            if (sender is DragDropZoneHandler)
            {
                NotifyComponentHeightUpdated();
            }

        }

        /// <summary>
        /// Combines the testlet GUID with the task id into a seed; if the task, its Task or its
        /// Testlet is null, the seed is 0.
        /// </summary>
        private static int ComputeRandomnessSeed(TestTask task)
        {
            if (task != null && task.Task != null && task.Testlet != null)
            {
                int taskid = (int)task.Task.TaskId;

                byte[] myGuidBytes = task.Testlet.Guid.ToByteArray();

                // Only bytes 0 to 2 are folded: each becomes itself XOR the bytes 4, 8 and 12
                // places later. Byte 3 keeps its value.
                for (int i = 0; i < 3; i++)
                {
                    myGuidBytes[i] = (byte)(myGuidBytes[i] ^ myGuidBytes[i + 4]);
                    myGuidBytes[i] = (byte)(myGuidBytes[i] ^ myGuidBytes[i + 8]);
                    myGuidBytes[i] = (byte)(myGuidBytes[i] ^ myGuidBytes[i + 12]);
                }

                // Bytes 0 to 3 are read as an int in machine byte order and then XORed with the
                // task id; an id that does not fit in an int is truncated by the cast above.
                int seed = BitConverter.ToInt32(myGuidBytes, 0);
                seed = seed ^ taskid;
                return seed;

            }
            return 0;
        }

		/// <summary>
		/// Returns a copy of the input list with elements in random order.
		/// </summary>
		/// <param name="toRandomise">List to be randomised.</param>
		/// <param name="seed">Seed that determines how the list is randomised.</param>
		private static List<T> GetDeterministicallyRandomOrder<T>(List<T> toRandomise, int seed)
        {
			// A null list throws on Count, and an empty one returns a new empty list.
			var result = new List<T>();
			if (toRandomise.Count <= 0) return result;

			var temp = new List<T>(toRandomise);
			var r = new Random(seed);

			// Each pass picks one of the i remaining items and moves it to the result. For
			// example, with [A,B,C], a first pick of index 1 takes B, leaving [A,C] for the next
			// pick from two. A Random with the same seed repeats the same picks, so the order is
			// stable for a given seed.
			for (int i = temp.Count; i > 0; i--)
			{
				int index = r.Next(i);
				T randomThing = temp[index];

				result.Add(randomThing);
				temp.Remove(randomThing);
			}

			return result;
		}

        /// <summary>
        /// Validates the answers in this Task.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the state of this object is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool ValidateAnswers()
        {    
            // Called from DocumentCompleted as well as by callers, so warnings exist as soon as
            // the page loads.
            bool isValid = true;

            // A new list on each call, so earlier warnings are discarded. WarningMessages is null
            // until the first call.
            m_WarningMessages = new List<string>();
            
            List<IValidatedComponent> invalidComponents = new List<IValidatedComponent>();
            foreach (IValidatedComponent validatedComponent in m_ValidatedComponents)
            {
                if (!validatedComponent.ValidateAnswer())
                {
                    invalidComponents.Add(validatedComponent);
                    isValid = false;
                }
            }
            
            // With two or more failures, messages are numbered "1. ...", "2. ..." and each
            // component gets its number; a single failure is unnumbered and gets WarningNumber 0.
            bool hasMultipleComponents = (invalidComponents.Count > 1);
            int count = 1;
            foreach (IValidatedComponent validatedComponent in invalidComponents)
            {
                string warning;
                
                if (hasMultipleComponents)
                {
                    warning = string.Format("{0}. {1}", count, validatedComponent.WarningMessage);
                    validatedComponent.WarningNumber = count;
                }
                else
                {
                    warning = validatedComponent.WarningMessage;
                    validatedComponent.WarningNumber = 0;
                }
                
                m_WarningMessages.Add(warning);
                count++;
                isValid = false;
            }
            
            return isValid;
        }

        private List<string> m_WarningMessages;
        public List<string> WarningMessages
        {
            get
            {
                return m_WarningMessages;
            }
        }

        #endregion

        #region Disposable

        /// <summary>
        /// Disposes the current drag-drop handler once, then the browser and every DragItem;
        /// children that are only in m_AnswerableComponents are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (m_DragDropZoneHandler != null)
            {
                m_DragDropZoneHandler.Dispose();
                m_DragDropZoneHandler = null;
            }

            foreach (IDisposable disposable in m_ToBeDisposed)
            {
                disposable.Dispose();
            }
        }
        #endregion

        #region Html Generation Helpers

        /// <summary>
        /// Adds the question text cell and an answer cell to the row. Answers whose AnsweredValue
        /// equals this question's id are taken out of the shared testAnswers list and placed in
        /// this question's zone or zones, so the caller's pool later receives only unassigned
        /// answers.
        /// </summary>
        public void HtmlForTextAtEndQuestion(Size answerZoneSize, TestAnswerType answerType, TestQuestion question, TableRow row, List<TestAnswer> testAnswers, DragDropZoneHandler dragDropHandler)
        {
            var questionCell = new TableCell(row, true, "AskQuestion");
            var questionText = new HtmlText(FormatQuestion(question.Question.QuestionText));
            questionCell.Children.Add(questionText);

            var dragItemsInQuestionAnswerCell = testAnswers.FindAll(testAnswer =>
                testAnswer.AnsweredValue != null && (long)testAnswer.AnsweredValue == question.Question.Id); // Copy
            // Remove from remaining testAnswers list
            dragItemsInQuestionAnswerCell.ForEach(dragItem => testAnswers.Remove(dragItem));

            // DropZone can be used up to its number of TestAnswers (e.g. for sorting)
            const int multipleUsesOfDropZone = 0;

            var answerCell = new TableCell(row);
            if (answerType == TestAnswerType.Item)
            {
                // Item type: one zone per correct answer, indexed from 0, and a placed answer goes
                // into the zone whose index equals its DropZoneIndex. For example, two correct
                // answers give zones 0 and 1.
                List<TestAnswer> dropZoneAnswers = question.TestAnswers;
                dropZoneAnswers = dropZoneAnswers.FindAll(answer => answer.Answer.IsCorrect);

                for (int dropIdx = 0; dropIdx < dropZoneAnswers.Count; dropIdx++)
                {
                    DragDropZone tempAnswerZone = new DragDropZone(question, dropIdx, true, answerZoneSize, true, IsTextTask);
                    answerCell.Children.Add(tempAnswerZone);

                    TestAnswer testAnswer = dragItemsInQuestionAnswerCell.Find(answer => answer.DropZoneIndex == dropIdx);
                    if (testAnswer != null)
                    {
                        DragItem dragItem = new DragItem(testAnswer, tempAnswerZone, true, true);
                        tempAnswerZone.AddDragItem(dragItem);
                        m_ToBeDisposed.Add(dragItem);
                    }
                    dragDropHandler.RegisterDragDropZone(tempAnswerZone);
                }
            }
            else if (answerType == TestAnswerType.Field)
            {
                // Field type: one zone with index 0 holds all answers placed for this question.
                DragDropZone answerZone = new DragDropZone(question, multipleUsesOfDropZone, true, true, answerZoneSize, false, IsTextTask);
                answerCell.Children.Add(answerZone);

                // Sorts by descending DropZoneIndex, so indices 0, 2, 1 are added as 2, 1, 0.
                dragItemsInQuestionAnswerCell.Sort((d1, d2) => d2.DropZoneIndex - d1.DropZoneIndex);

                foreach (TestAnswer testAnswer in dragItemsInQuestionAnswerCell)
                {
                    var dragItem = new DragItem(testAnswer, answerZone, true, true);
                    answerZone.AddDragItem(dragItem);
                    m_ToBeDisposed.Add(dragItem);
                }
                dragDropHandler.RegisterDragDropZone(answerZone);
            }
        }

        /// <summary>
        /// Writes the question text inline into the body with one drop zone at the first tab
        /// marker. For example, "The cat\#. It sat" splits into "The cat" and ". It sat"; the zone
        /// and "." are kept together unwrapped, then " It sat" follows. With more markers, the
        /// later parts become plain text with the markers removed.
        /// </summary>
        public void HtmlForImageAtEndQuestion(Size answerZoneSize, TestAnswerType answerType, TestQuestion question, Body body, List<TestAnswer> testAnswers, DragDropZoneHandler dragDropHandler)
        {
            String questionText = FormatQuestion(question.Question.QuestionText);
            string[] parts = questionText.Split(new[] { HorizontalTabMarker }, StringSplitOptions.None);

            // IndexOfAny returns 0 only when the first character is punctuation; an empty second
            // part gives -1.
            bool textImmediatelyFollowsIndent = (parts.Length > 1) &&
                                                (parts[1].IndexOfAny(PunctuationCharacters) == 0);

            if (parts.Length > 0)
            {
                string part0 = parts[0];
                // Text with no marker gets a trailing space before the zone that follows it.
                if (parts.Length == 1)
                    part0 += " ";
                var beforeText = new HtmlText(part0);
                body.Children.Add(beforeText);
            }

            // As in HtmlForTextAtEndQuestion, answers already placed on this question are moved
            // out of testAnswers and into this zone.
            List<TestAnswer> dragItemsInQuestionAnswerCell = testAnswers.FindAll(testAnswer =>
                testAnswer.AnsweredValue != null && (long)testAnswer.AnsweredValue == question.Question.Id); // Copy
            // Remove from remaining testAnswers list
            dragItemsInQuestionAnswerCell.ForEach(dragItem => testAnswers.Remove(dragItem));

            // DropZone can be used up to its number of TestAnswers (e.g. for sorting)
            const int multipleUsesOfDropZone = 0;
            var dropZone = new DragDropZone(question, multipleUsesOfDropZone, false, answerZoneSize, true, IsTextTask);
            dropZone.IsInsideText = true;
            if (textImmediatelyFollowsIndent)
            {
                char punctuation = parts[1][0];
                parts[1] = parts[1].Substring(1);

                var nonWrappableContainer = new NonWrappableContainer { PreventWrap = true };

                nonWrappableContainer.Children.Add(dropZone);
                nonWrappableContainer.Children.Add(new HtmlText(punctuation.ToString()));
                body.Children.Add(nonWrappableContainer);
            }
            else
            {
                body.Children.Add(dropZone);
            }

            var dragItems = new List<DragItem>();
            dragItemsInQuestionAnswerCell.ForEach(testAnswer => dragItems.Add(new DragItem(testAnswer, dropZone, true, true)));
            dragItems.ForEach(dragItem =>
                                  {
                                      dropZone.AddDragItem(dragItem);
                                      m_ToBeDisposed.Add(dragItem);
                                  });
            dragDropHandler.RegisterDragDropZone(dropZone);

            for (int i = 1; i < parts.Length; i++)
            {
                HtmlText afterText = new HtmlText(parts[i]);
                body.Children.Add(afterText);
            }
        }

        /// <summary>
        /// Same split-and-insert layout as HtmlForImageAtEndQuestion, but the inserted control is a
        /// text box or drop-down built from the question's answers.
        /// </summary>
        private void HtmlForQuestion(TestQuestion question, Body body)
        {
            string questionText = FormatQuestion(question.Question.QuestionText);
            string[] parts = questionText.Split(new[] { HorizontalTabMarker }, StringSplitOptions.None);

            // Split always returns at least one element, so parts[0] exists even for empty text.
            string part0 = parts[0];
            if (parts.Length == 1)
                part0 += " ";

            bool textImmediatelyFollowsIndent = (parts.Length > 1) &&
                                                (parts[1].IndexOfAny(PunctuationCharacters) == 0);

            var beforeText = new HtmlText(part0);
            body.Children.Add(beforeText);

            IAnswerable answerable = null;
            // The first answer's type decides the control: TextBox uses only that first answer and
            // is also validated, while ComboBox uses all the question's answers. No other type
            // sets answerable.
            switch (question.TestAnswers[0].TestAnswerType)
            {
                case TestAnswerType.TextBox:
                    var textBox = new TextBox(question.TestAnswers[0]);
                    m_ValidatedComponents.Add(textBox);
                    answerable = textBox;
                    break;
                case TestAnswerType.ComboBox:
                    answerable = new DropDown(question.TestAnswers);
                    break;
            }
            AddAnswerableComponent(answerable);

            if (textImmediatelyFollowsIndent)
            {
                char punctuation = parts[1][0];
                parts[1] = parts[1].Substring(1);

                var nonWrappableContainer = new NonWrappableContainer { PreventWrap = true };

                nonWrappableContainer.Children.Add(answerable);
                nonWrappableContainer.Children.Add(new HtmlText(punctuation.ToString()));
                body.Children.Add(nonWrappableContainer);
            }
            else
            {
                body.Children.Add(answerable);
            }

            for (int i = 1; i < parts.Length; i++)
            {
                HtmlText afterText = new HtmlText(parts[i]);
                body.Children.Add(afterText);
            }
        }

        /// <summary>
        /// Width and height are maximised independently; for example, sizes 100x18 and 80x60 give
        /// 100x60. An empty list gives 0x0.
        /// </summary>
        public Size GetMaxDragItemSize(List<TestAnswer> testAnswers)
        {
            var result = new Size();

            testAnswers.ForEach(answer =>
                {
                    Size answerSize = GetAnswerTextSize(answer);
                    if (answerSize.Width > result.Width)
                        result.Width = answerSize.Width;
                    if (answerSize.Height > result.Height)
                        result.Height = answerSize.Height;
                });
            return result;
        }

        /// <summary>
        /// Text answers, and answers without a resource, take their height from the text measured
        /// in the common font, while their width is always 100. Picture answers take their size
        /// from Common.GetImageSize, limited to ResourceImageSize. Any other resource type gives an
        /// empty size.
        /// </summary>
        private Size GetAnswerTextSize(TestAnswer candidateAnswer)
        {
            Size result = new Size();
            if (candidateAnswer.Answer.Resource == null || candidateAnswer.Answer.Resource.Type == Business.ModelCP2.ResourceType.Text)
            {
                string text = candidateAnswer.Answer.AnswerText;
                if (candidateAnswer.Answer.Resource != null)
                {
                    // presumably this means use the text ALTERNATIVE to the image
                    text = candidateAnswer.Answer.Resource.Text;
                }

                result = TextRenderer.MeasureText(text, new System.Drawing.Font(Common.TextFontFamily, (float)Common.TextFontSize));  // Size used by Html and TextRenderer
                result.Width = 100;
            }
            else if (candidateAnswer.Answer.Resource != null && candidateAnswer.Answer.Resource.Type == ResourceType.Picture)
            {
                // There is an image
                result = Common.GetImageSize(candidateAnswer.Answer.Resource.Image.Size);
                if (result.Height > ResourceImageSize.Width)
                    result.Height = ResourceImageSize.Height;
                if (result.Width > ResourceImageSize.Width)
                    result.Width = ResourceImageSize.Width;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Runs after each load. The live DOM is handed to the root item first, because zone and
        /// control sizes can only be read from the rendered document.
        /// </summary>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            this.m_RootHtmlItem.HtmlDocument = this.m_Browser.Document;
            // now we know size of DragDropZone.. make sure the application is updated to reflect new size
            NotifyComponentHeightUpdated();

            ValidateAnswers();

            // In preview, any click in the page can change the layout, so each click recomputes
            // the height.
            if (this.m_PreviewMode)
                HtmlEventProxy.Create("click", this.m_Browser.Document.Body.DomElement, BrowserClick);
        }

        private void NotifyComponentHeightUpdated()
        {
            // The control is 20 pixels taller than the rendered body, so a body scroll height of
            // 380 gives 400; a loaded document is required.
            Height = m_Browser.Document.Body.ScrollRectangle.Height + 20;
            if (ComponentHeightUpdated != null)
            {
                ComponentHeightUpdated(this, null);
            }
        }

        private void BrowserClick(object sender, EventArgs e)
        {
            NotifyComponentHeightUpdated();
        }

        #region IAnswerableComponent


        public event EventHandler Answered;

        /// <summary>
        /// Calls on update all the children. If any of then failed means, returns false
        /// </summary>
        public bool UpdateAnswers()
        {
            bool allOk = true;

            // The child's UpdateAnswers is called before the && test, so every child is updated
            // even after an earlier one fails; with the operands swapped, evaluation would stop at
            // the first failure.
            m_AnswerableComponents.ForEach(answerableComponent => allOk = answerableComponent.UpdateAnswers() && allOk);

            return allOk;
        }

        #endregion

        /// <summary>
        /// Returns the convertor's result for the text, called with the two-character newline
        /// marker that the builders also use between questions.
        /// </summary>
        static string FormatQuestion(string text)
        {
            return TextMarkupConvertor.ReplaceLineEndMarkers(text, NewLineMarker);
        }

        #region IResizableComponent

        /// <summary>
        /// Set the width for this component. If null, the width should be automatically calculated
        /// </summary>
        public void ResizeWidth(int? width)
        {
            // A null width leaves both this control and the browser unchanged.
            if (width.HasValue)
            {
                Width = width.Value;
                this.m_Browser.Width = width.Value;
            }
        }

        /// <summary>
        /// Sets the Height for this component. If null, the Height should be automatically calculated
        /// </summary>
        public void ResizeHeight(int? height)
        {
            // A value sets both this control and the browser, while null recalculates only this
            // control's height from the rendered document.
            if (height.HasValue)
            {
                Height = height.Value;
                this.m_Browser.Height = height.Value;
            }
            else
            {
                this.NotifyComponentHeightUpdated();
            }
        }

        public event EventHandler ComponentHeightUpdated;

        /// <summary>
        /// Explicit implementations that return the control's current size.
        /// </summary>
        int IResizableComponent.Width { get { return Width; } }

        int IResizableComponent.Height { get { return Height; } }

        #endregion
    }
}
