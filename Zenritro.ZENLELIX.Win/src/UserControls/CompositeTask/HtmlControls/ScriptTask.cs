/*
 * Embeds a script-driven task in generated HTML and reads the learner's edits back into the same
 * task object. ToHtml writes a script that builds the task from its serialized JSON and starts it
 * in the js-object div, followed by raw text decoded from the task's resource bytes. Once the page
 * has loaded, UpdateAnswers calls the page's getTask function through the HtmlDocument that the
 * container assigns, then merges the returned JSON into TestTask.Task.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web.UI;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Interface;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.ModelAdapters;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls
{
    class ScriptTask : BaseContainer<IHtmlItem>, IAnswerable
    {
        /// <summary>
        /// This is a composite format string: doubled braces become literal braces and {0} receives
        /// the task JSON. In the page, decodeTask restores each answer's mask regexp from base64
        /// with atob. If start throws, taskLoaded is set to false and an error box is shown.
        /// Because of that flag, getTask only calls save after a successful start.
        /// </summary>
        string _javascript = "var task;var taskLoaded;$(document).ready(function () {{task = {0};decodeTask(task);try {{jsObject.start($(\"#js-object\"), task);taskLoaded = true;}} catch (ex) {{taskLoaded = false;$(\"#js-object\").html('<div class=\"js-error\" style=\"font-size:12pt;color:red;\" onclick=\\'$(\".js-error .stack\").toggle();\\'>Během zpracování úlohy došlo k chybě. Výsledky této úlohy nebudou uloženy. Informuj vyučujícího a pokračuj v testu.<pre class=\"stack\" style=\"display:none;font-weight:normal;\">'+ ex.stack + '</pre></div>');}}}});function getTask() {{if (taskLoaded) jsObject.save(task);return JSON.stringify(task);}}function decodeTask(task) {{task.answers.map(function (answer) {{if (typeof answer.mask != \"undefined\" && answer.mask != null && answer.mask.regexp != null && typeof atob != \"undefined\") {{answer.mask.regexp = atob(answer.mask.regexp);}}}});}}";
        HtmlDocument _htmlDocument;

        public ScriptTask(TestTask testTask)
        {
            TestTask = testTask;
        }


        public override void ToHtml(System.Web.UI.HtmlTextWriter writer)
        {
            writer.AddAttribute("type", "text/javascript");
            writer.RenderBeginTag("script");
            writer.Write(_javascript, getJson2());
            writer.RenderEndTag();
            writer.RenderBeginTag("div");
            // The resource bytes are written as they are, so any markup or script they contain
            // becomes part of the page after the js-object div.
            writer.Write("<div id=\"js-object\"></div>" + getJson());
            writer.RenderEndTag();
        }

        private string getJson()
        {
            string json = System.Text.Encoding.UTF8.GetString(TestTask.Task.ResourcePost.ImageBytes);
            return json;
        }

        public override HtmlDocument HtmlDocument
        {
            set { _htmlDocument = value; }
        }



        public TestTask TestTask { get; set; }


        private EventHandler _answerReceivedEventHandler;
        public event EventHandler Answered
        {
            add { _answerReceivedEventHandler += value; }
            remove { _answerReceivedEventHandler -= value; }
        }

        public string Answer
        {
            get { return null; }
        }

        public string Id
        {
            get { return null; }
            set { }
        }

        public HtmlElement MyElement
        {
            get { return null; }
        }

        public bool UpdateAnswers()
        {
            // This requires the HtmlDocument setter to have run first. A null result from the
            // script call returns false and leaves the task unchanged.
            String json = (string)_htmlDocument.InvokeScript("getTask");
            var noteAdapter = new JsonTaskAdapter();
            if (json == null) { return false; }
            noteAdapter.UpdateTaskFromJson(json, TestTask.Task);
            return true;
        }
        private string getJson2()
        {
            var noteAdapter = new JsonTaskAdapter();
            TaskData taskData = noteAdapter.SerializeToJson(TestTask.Task);
            return taskData.Json;
        }
    }
}
