/*
 * Builds small composite tasks in memory, opens each in a CompositeTask inside a throwaway Form,
 * and checks the HTML page the control renders and the answers that UpdateAnswers writes back. The
 * private helpers share the counter _id, so every task, question and answer within one test gets
 * its own id. Open and Root reach the private RenderHtml method and the m_RootHtmlItem field by
 * reflection, which lets a test read the page and the tree of HTML items behind it. Move edits
 * that tree before UpdateAnswers reads it. The last test leaves the control out and sends a link
 * task through JsonTaskAdapter to JSON and back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code.ModelAdapters;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls;
using CompositeTask = Zenritro.ZENLELIX.Win.UserControls.CompositeTask.CompositeTask;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;

namespace Zenritro.ZENLELIX.Tests.Win
{
    /// <summary>
    /// Composite and script tasks: from a task to the page that CompositeTask writes into its browser, and back to the
    /// answers through UpdateAnswers. The browser shows nothing under Mono, so a test moves the drag items the way the
    /// page's drag and drop does.
    /// </summary>
    public class CompositeTaskTests
    {
        /// <summary>
        /// NewTask, AddQuestion and AddAnswer all draw from this counter, and each takes the
        /// current value and then raises it, so ids never collide within a test. xUnit makes a new
        /// instance for each test, so every test starts again at 100: for example, the first test's
        /// task is 100 and its questions are 101 and 102.
        /// </summary>
        private long _id = 100;

        /// <summary>
        /// Links TestTask and Task both ways. resourcePost stays null except in the script test,
        /// which passes its Javascript resource here.
        /// </summary>
        private TestTask NewTask(TestTaskType type, Resource resourcePost = null)
        {
            var testTask = new TestTask { Type = type };
            testTask.Task = new Task { Id = _id++, ResourcePost = resourcePost, TestTask = testTask };
            return testTask;
        }

        private TestQuestion AddQuestion(TestTask testTask, string text)
        {
            // The question's id is the value that the link tests expect to see in AnsweredValue.
            var question = new TestQuestion { TestTask = testTask, Question = new Question { Id = _id++, QuestionText = text } };
            testTask.TestQuestions.Add(question);
            return question;
        }

        /// <summary>
        /// The text, correctness and optional picture go on the Answer. TestAnswerType chooses how
        /// the control shows it; these tests use Field, ComboBox, TextBox and RadioBox.
        /// </summary>
        private TestAnswer AddAnswer(TestQuestion question, TestAnswerType type, string text, bool isCorrect, Resource resource = null)
        {
            var answer = new TestAnswer { TestQuestion = question, TestAnswerType = type,
                Answer = new Answer { Id = _id++, AnswerText = text, IsCorrect = isCorrect, Resource = resource } };
            question.TestAnswers.Add(answer);
            return answer;
        }

        /// <summary>
        /// Paints a PNG of one colour at 200x100. Its 2:1 shape is what the LinkToText test expects
        /// to see scaled to 100x50.
        /// </summary>
        private static Resource Picture(Color color)
        {
            using (var bitmap = new Bitmap(200, 100))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(color);
                bitmap.Save(stream, ImageFormat.Png);
                // ToArray copies the bytes out before the using blocks dispose the stream and the
                // bitmap.
                return new Resource { Type = ResourceType.Picture, ImageBytes = stream.ToArray() };
            }
        }

        /// <summary>
        /// Opens the task as FormTest does (DisplayEditor, or Render for a script task) and returns the page written.
        /// </summary>
        private static string Open(CompositeTask control, TestTask testTask, Form form, bool script)
        {
            // Gives the control a parent chain up to the form and a fixed width of 600 before the
            // task is displayed in it.
            var panel = new FlowLayoutPanel { Parent = form };
            control.Parent = panel;
            control.Width = 600;
            if (script)
            {
                control.Render(testTask, panel);
            }
            else
            {
                control.DisplayEditor(testTask, form, panel);
            }
            // RenderHtml is private. It is invoked on the root Body that DisplayEditor or Render
            // built, with the same script flag, to get the page text the browser would be given.
            return (string)typeof(CompositeTask).GetMethod("RenderHtml", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { Root(control), script });
        }

        private static Body Root(CompositeTask control)
        {
            // The Body in this field is the tree that the display step built. Tests walk its
            // Children to find drop zones and text boxes.
            return (Body)typeof(CompositeTask).GetField("m_RootHtmlItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        /// <summary>
        /// What the page does when the pupil drops an item into a zone.
        /// </summary>
        private static void Move(DragItem item, DragDropZone to)
        {
            ((DragDropZone)item.Parent).RemoveDragItem(item);
            // The item is taken out of its old zone first so that zone no longer lists it. Setting
            // Parent then hangs it under the new zone, where UpdateAnswers finds it.
            item.Parent = to;
        }

        [Fact]
        public void LinkTermWritesPoolAndQuestionRowsAndReadsTheItemsBack()
        {
            TestTask testTask = NewTask(TestTaskType.LinkTerm);
            TestQuestion dog = AddQuestion(testTask, "Dog");
            TestQuestion cat = AddQuestion(testTask, "Cat");
            TestAnswer woof = AddAnswer(dog, TestAnswerType.Field, "Woof", true);
            TestAnswer meow = AddAnswer(cat, TestAnswerType.Field, "Meow", true);
            // Woof starts out placed on Dog, because its AnsweredValue holds Dog's question id.
            // Meow starts out unplaced.
            woof.AnsweredValue = dog.Question.Id;

            using (var form = new Form())
            using (var control = new CompositeTask())
            {
                string html = Open(control, testTask, form, false);

                // the pool holds the free answer, the earlier answer stands in its question's row
                Assert.StartsWith("<!DOCTYPE html><html", html);
                Assert.Contains("<table>", html);
                Assert.Contains("word-wrap:break-word;", html);
                // Unplaced Meow is written in the pool, ahead of every question row.
                Assert.True(html.IndexOf("Meow") < html.IndexOf("Dog"));
                // Rows follow the order of the questions, with the earlier answer Woof inside
                // Dog's row and before Cat's row.
                Assert.True(html.IndexOf("Dog") < html.IndexOf("Woof") && html.IndexOf("Woof") < html.IndexOf("Cat"));

                Body body = Root(control);
                // The Body's first child is the pool zone and its third child is the table. In
                // each row, the second cell holds that question's drop zone.
                var pool = (DragDropZone)body.Children[0];
                var rows = ((Table)body.Children[2]).Children;
                var dogZone = (DragDropZone)rows[0].Children[1].Children[0];
                var catZone = (DragDropZone)rows[1].Children[1].Children[0];
                // Meow goes from the pool to Cat's zone, and Woof goes from Dog's zone back to the
                // pool. Single fails the test if a zone holds anything but one item.
                Move((DragItem)pool.Children.Single(), catZone);
                Move((DragItem)dogZone.Children.Single(), pool);

                // Each zone is mapped back to answers: an item in a question's zone gets that
                // question's id, and an item left in the pool gets null.
                Assert.True(control.UpdateAnswers());
                Assert.Equal(cat.Question.Id, meow.AnsweredValue);
                Assert.Null(woof.AnsweredValue);
            }
        }

        [Fact]
        public void LinkToTextWritesPicturesIntoTheTextAndKeepsTheEarlierAnswer()
        {
            TestTask testTask = NewTask(TestTaskType.LinkToText);
            // The \# marks where the drop zone stands in the text, which splits it into "The red
            // flag " and " The blue one stays.".
            TestQuestion question = AddQuestion(testTask, @"The red flag \#. The blue one stays.");
            TestAnswer red = AddAnswer(question, TestAnswerType.Field, "red", true, Picture(Color.Red));
            TestAnswer blue = AddAnswer(question, TestAnswerType.Field, "blue", false, Picture(Color.Blue));
            // Red starts out dropped into the text, and blue starts out in the pool.
            red.AnsweredValue = question.Question.Id;

            using (var form = new Form())
            using (var control = new CompositeTask())
            {
                string html = Open(control, testTask, form, false);

                // a 200x100 picture is shown at most 100 pixels wide; the dropped one stands between the text's parts
                var pictures = Regex.Matches(html, "file:///([^'&]+)").Cast<Match>().ToList();
                // There are two pictures: blue in the pool before the text, and red between the
                // two parts of the text.
                Assert.Equal(2, pictures.Count);
                // The 200x100 picture is scaled to a width of 100, which keeps the 2:1 shape and
                // gives a height of 50.
                Assert.Contains("width: 100px; height: 50px;", html);
                // The path on the page points to a file that was written to disk.
                Assert.True(File.Exists(pictures[1].Groups[1].Value));
                int text = html.IndexOf("The red flag ");
                Assert.True(pictures[0].Index < text && text < pictures[1].Index);
                Assert.True(pictures[1].Index < html.IndexOf(" The blue one stays."));

                // Nothing was moved, so red keeps the question id and blue stays null.
                Assert.True(control.UpdateAnswers());
                Assert.Equal(question.Question.Id, red.AnsweredValue);
                Assert.Null(blue.AnsweredValue);
            }
        }

        [Fact]
        public void CompleteTextWritesADropDownOfTheAnswersInTheText()
        {
            TestTask testTask = NewTask(TestTaskType.CompleteText);
            // The \# is where the select element is written into the sentence.
            TestQuestion question = AddQuestion(testTask, @"The sun rises in the \#.");
            TestAnswer east = AddAnswer(question, TestAnswerType.ComboBox, "east", true);
            AddAnswer(question, TestAnswerType.ComboBox, "west", false);
            // For a combo box answer, AnsweredValue is a bool that marks the chosen option.
            east.AnsweredValue = true;

            using (var form = new Form())
            using (var control = new CompositeTask())
            {
                string html = Open(control, testTask, form, false);

                int select = html.IndexOf("<select");
                Assert.True(html.IndexOf("The sun rises in the ") < select);
                // The options are written in the order of the answers, inside the select element.
                Assert.True(select < html.IndexOf("east") && html.IndexOf("east") < html.IndexOf("west"));
                Assert.True(html.IndexOf("west") < html.IndexOf("</select>"));

                // the choice lives in the loaded document: without one the earlier answer stays
                Assert.True(control.UpdateAnswers());
                Assert.Equal(true, east.AnsweredValue);
            }
        }

        [Fact]
        public void CompleteSentencesWritesATextBoxPerLine()
        {
            TestTask testTask = NewTask(TestTaskType.CompleteSentences);
            // Each question has one \# and becomes its own line, with the lines separated by
            // <br/>.
            TestQuestion first = AddQuestion(testTask, @"Seven is \#");
            TestQuestion second = AddQuestion(testTask, @"Eight is \#");
            TestAnswer seven = AddAnswer(first, TestAnswerType.TextBox, "7", true);
            AddAnswer(second, TestAnswerType.TextBox, "8", true);
            // The regex mask lets ValidateAnswers check the earlier answer "7" against [0-9]+.
            seven.Answer.MaskType = MaskType.Regex;
            seven.Answer.MaskRegularExpression = "[0-9]+";
            seven.AnsweredValue = "7";

            using (var form = new Form())
            using (var control = new CompositeTask())
            {
                string html = Open(control, testTask, form, false);

                Assert.True(html.IndexOf("Seven is ") < html.IndexOf("<br/>"));
                Assert.True(html.IndexOf("<br/>") < html.IndexOf("Eight is "));
                // The type is named in full because System.Windows.Forms also has a TextBox. One
                // text box per question sits directly under the root Body.
                Assert.Equal(2, Root(control).Children.OfType<Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.TextBox>().Count());

                Assert.True(control.ValidateAnswers());
                Assert.True(control.UpdateAnswers());
                Assert.Equal("7", seven.AnsweredValue);
            }
        }

        [Fact]
        public void ScriptTaskWritesTheScriptAndTheTaskAsJson()
        {
            // The bytes of the script resource go into the page unchanged, right after the
            // js-object element.
            var jsObject = new Resource { Type = ResourceType.Javascript, ImageBytes = Encoding.UTF8.GetBytes("<script>var jsObject = {};</script>") };
            TestTask testTask = NewTask(TestTaskType.Basic, jsObject);
            TestQuestion question = AddQuestion(testTask, "How much is 2 + 3?");
            AddAnswer(question, TestAnswerType.RadioBox, "4", false);
            TestAnswer five = AddAnswer(question, TestAnswerType.RadioBox, "5", true);
            // This bool comes out as the string "True" in the task's JSON below.
            five.AnsweredValue = true;

            using (var form = new Form())
            using (var control = new CompositeTask())
            {
                string html = Open(control, testTask, form, true);

                // the task's script runs from a script element, the task's own script follows the js-object element
                Assert.Contains("<div id=\"js-object\"></div><script>var jsObject = {};</script>", html);
                int taskScript = html.IndexOf("<script type=\"text/javascript\">");
                // The page writes the task as "{task = ...;decodeTask", so the JSON is the text
                // between those two markers. start points just past the first marker, and the
                // check below keeps it inside the task script.
                int start = html.IndexOf("{task = ", taskScript) + "{task = ".Length;
                Assert.True(taskScript >= 0 && start < html.IndexOf("</script>", taskScript));
                JObject task = JObject.Parse(html.Substring(start, html.IndexOf(";decodeTask", start) - start));
                // The task type is carried as its integer value.
                Assert.Equal((int)TestTaskType.Basic, (int)task["parameters"]["type"]);
                Assert.Equal("How much is 2 + 3?", (string)task["questions"][0]["text"]);
                Assert.Equal(new[] { "4", "5" }, task["answers"].Select(a => (string)a["text"]));
                // The unanswered answer has no value, and the answered one carries "True".
                Assert.Equal(new string[] { null, "True" }, task["answers"].Select(a => (string)a["value"]));
            }
        }

        [Fact]
        public void ScriptLinkTaskJsonRoundTripMovesTheAnswers()
        {
            // This is the same link task as the first test, without the control.
            TestTask testTask = NewTask(TestTaskType.LinkTerm);
            TestQuestion dog = AddQuestion(testTask, "Dog");
            TestQuestion cat = AddQuestion(testTask, "Cat");
            TestAnswer woof = AddAnswer(dog, TestAnswerType.Field, "Woof", true);
            TestAnswer meow = AddAnswer(cat, TestAnswerType.Field, "Meow", true);
            woof.AnsweredValue = dog.Question.Id;

            var adapter = new JsonTaskAdapter();
            // Each question's answerIds lists the ids of the answers placed on it.
            JObject task = JObject.Parse(adapter.SerializeToJson(testTask.Task).Json);
            JToken dogQuestion = task["questions"].Single(q => (long)q["id"] == dog.Question.Id);
            JToken catQuestion = task["questions"].Single(q => (long)q["id"] == cat.Question.Id);
            // Woof's AnsweredValue of Dog's id shows up as Woof's answer id in Dog's list, and
            // Cat's list is empty.
            Assert.Equal(new long?[] { woof.Answer.Id }, dogQuestion["answerIds"].Select(i => (long?)i));
            Assert.Empty(catQuestion["answerIds"]);

            // the pupil takes the dog's answer back and gives the cat its own, as the script's save writes it
            dogQuestion["answerIds"] = new JArray();
            catQuestion["answerIds"] = new JArray(meow.Answer.Id);
            // Each answer listed under a question gets that question's id as its AnsweredValue,
            // and an answer listed nowhere gets null. Each question's AnswerIds then match its
            // list.
            adapter.UpdateTaskFromJson(task.ToString(), testTask.Task);

            Assert.Null(woof.AnsweredValue);
            Assert.Equal(cat.Question.Id, meow.AnsweredValue);
            Assert.Equal(new long?[] { meow.Answer.Id }, cat.AnswerIds);
            Assert.Empty(dog.AnswerIds);
        }
    }
}
