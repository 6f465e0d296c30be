/*
 * Builds one HTML results page for a finished test from string templates in the resources, all at
 * construction, and shows it in the embedded browser once the test's allotted time has passed. The
 * constructor flattens the testlet tree into one question list. FillTemplate then replaces the
 * report template's placeholders with the correct and wrong counts, a per-category table and, for
 * each question, a navigation grid followed by the question and its answers. On load the form
 * either shows the report at once, or restarts the test's stopwatch and lets a one-second timer
 * count down until ShowReport swaps the countdown panel for the browser. Question images are
 * written to temporary files, which the Close handler deletes after the user confirms.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Win.Properties;

#endregion

namespace Zenritro.ZENLELIX.Win
{
    public partial class FormReport : BaseForm
    {
        #region Constants

        /// <summary>
        /// Strong shades mark the current question or a marked answer, and the pale shades fill the
        /// other grid cells.
        /// </summary>
        private const string GreenColor = "#6AFF7D";
        private const string GreenBackColor = "#B7FFC0";
        private const string RedColor = "#FF4F4F";
        private const string RedBackColor = "#FF8C8C";
        private const string WhiteColor = "white";
        /// <summary>
        /// Height of each column of the question grid: question idx is placed in column idx / 13
        /// and row idx % 13.
        /// </summary>
        private const int MaxQuestionsPerRow = 13;

        #endregion

        #region Fields

        /// <summary>
        /// Supplies the questions, the stopwatch, the allotted duration and the category name; this
        /// form starts and stops its stopwatch.
        /// </summary>
        private readonly Test m_test;

        /// <summary>
        /// Questions of the whole testlet tree in depth-first order, with a testlet's own questions
        /// before its children's; the index here plus one is the number shown in the report.
        /// </summary>
        private readonly List<TestQuestion> m_questions = new List<TestQuestion>();

        /// <summary>
        /// Temporary image file paths written while the report is built, kept so the confirmed
        /// close can delete them.
        /// </summary>
        private readonly IList<string> m_images = new List<string>();

        private readonly Regex m_regex = new Regex(Resources.StudentReportTemplateQuestionList);

        /// <summary>
        /// Finished HTML, built once in the constructor and handed to the browser only in
        /// ShowReport.
        /// </summary>
        private string m_body;

        #endregion

        #region Constructor

        public FormReport(Test test)
        {
            m_test = test;
            // Questions must be collected before the template is filled, because every count and
            // table comes from m_questions; none of it touches controls, so it can run before
            // InitializeComponent.
            AddQuestions(test.Testlet);
            m_body = Resources.StudentReportTemplate;
            m_body = FillTemplate(m_body);

            InitializeComponent();
        }

        #endregion

        #region Event Handling

        private void HandleFormLoad(object sender, EventArgs e)
        {
            // Init form
            if (m_test.Elapsed.Elapsed >= m_test.Duration)
            {
                // The time is already used up, so the report appears at once and the countdown
                // never starts.
                ShowReport();
                return;
            }
            // the test screen stopped the test's clock: it runs on until the test's time has passed
            m_test.Elapsed.Start();
            panelTimer.Visible = true;
            // The timer ticks every 1000 ms, and the remaining-time labels stay hidden until the
            // first tick shows them.
            m_timerEllapsed.Enabled = true;
        }

        private void HandleTimerTick(object sender, EventArgs e)
        {
            TimeSpan remaining = m_test.Duration - m_test.Elapsed.Elapsed;
            // Example: a 20 minute duration with 18:30 elapsed leaves 1:30, which is passed to the
            // format as minutes 1 and seconds 30.
            if (remaining.TotalSeconds <= 0)
            {
                ShowReport();
                return;
            }
            labelTimerTitle.Visible = labelTimer.Visible = true;
            labelTimer.Text = string.Format(Resources.StudentReport_Time, remaining.Minutes, remaining.Seconds);
        }

        private void ShowReport()
        {
            // Stopping the stopwatch and the timer first keeps a later tick from running
            // ShowReport a second time.
            m_test.Elapsed.Stop();
            m_timerEllapsed.Enabled = false;
            panelTimer.Visible = false;
            webBrowserReport.Visible = true;
            // The Close button starts hidden and disabled, so it can close the form only after the
            // report is shown; as AcceptButton it also answers Enter.
            buttomClose.Visible = buttomClose.Enabled = true;
            webBrowserReport.DocumentText = m_body;
            webBrowserReport.Focus();
        }

        #endregion

        #region Methods

        private void AddQuestions(Testlet testlet)
        {
            // A parent testlet's questions are added before recursing, which fixes the numbering
            // order.
            m_questions.AddRange(testlet.TestQuestions);
            foreach (Testlet childTestlet in testlet.Testlets)
                AddQuestions(childTestlet);
        }

        // a question is right when the scoring gave it all its points
        private static bool IsCorrect(TestQuestion question)
        {
            // A question with no recorded points, or worth no positive points, never counts as
            // correct, and partial points count as wrong.
            return question.QuestionPoints.HasValue && question.PointsPositive > 0 && question.QuestionPoints.Value >= question.PointsPositive;
        }

        // the ModelCP2 question has no category of its own: it is the test set's
        private string CategoryName(TestQuestion question)
        {
            return m_test.TestSet.CategoryName;
        }

        private string FillTemplate(string body)
        {
            int m_correctCount = GetCorrectCount();
            // Wrong covers every question that is not correct, including unanswered and unscored
            // ones.
            int m_wrongCount = m_questions.Count - m_correctCount;
            body = FillCount(body, Resources.StudentReportTemplateCorrectAnswers, m_correctCount);
            body = FillCount(body, Resources.StudentReportTemplateIncorrectAnswers, m_wrongCount);

            body = FillCategory(body, Resources.StudentReportTemplateCategoryList);
            // Each question gets its own copy of the question template, and the report's
            // question-list placeholder is replaced by all of them.
            body = FillQuestion(body, Resources.StudentReport_QuestionList, Resources.StudentReportTemplateQuestionList);
            return body;
        }

        private string FillCategory(string body, string replacement)
        {
            IList<string> categories = GetCategories();
            StringBuilder sb = new StringBuilder();
            // The table is built only for two or more categories; otherwise the placeholder
            // becomes an empty string. CategoryName returns the test set's name for every
            // question, so this list holds at most one name.
            if (categories.Count > 1)
            {
                sb.Append(Resources.FormReport_BrowserTag);
                foreach (string category in categories)
                    sb.AppendFormat(Resources.FormReport_BrowserHead, 100/categories.Count, category);
                sb.Append(Resources.FormReport_BrowserTableBody);
                foreach (string category in categories)
                {
                    sb.AppendFormat(Resources.FormReport_BrowserBody, 100/categories.Count,
                        CategoryLabel(category));
                }
                sb.Append(Resources.FormReport_BrowserCategoryTableFooter);
            }
            body = body.Replace(replacement, sb.ToString());
            return body;
        }

        private string CategoryLabel(string category)
        {
            int total = m_questions.FindAll(x => CategoryName(x).Equals(category)).Count;
            int correct =
                m_questions.FindAll(x => CategoryName(x).Equals(category) && IsCorrect(x)).Count;
            // Correct count, then the delimiter resource, then the category's remaining questions.
            return correct + Resources.FormReport_BrowserCategoryDelim + (total - correct);
        }

        private IList<string> GetCategories()
        {
            IList<string> categories = new List<string>();
            m_questions.ForEach(delegate(TestQuestion item)
            {
                // An exception for one question only skips that question; names keep the order of
                // first appearance and duplicates are dropped.
                try
                {
                    if (!categories.Contains(CategoryName(item)))
                        categories.Add(CategoryName(item));
                }
                catch
                {
                }
            });
            return categories;
        }

        private int GetCorrectCount()
        {
            return m_questions.FindAll(delegate(TestQuestion item) { return IsCorrect(item); }).Count;
        }

        private string FillCount(String body, String replacement, Object count)
        {
            return body.Replace(replacement, count.ToString());
        }

        private string FillQuestion(string body, string replacement, string question)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_questions.Count; i++)
            {
                string q = question;
                // Question i is the highlighted cell, so each question block carries the whole
                // grid with its own cell marked.
                q = FillQuestionTable(q, i, Resources.StudentReportTemplateQuestionListNum);
                q = FillQuestionListWrap(q, m_questions[i], i + 1, Resources.StudentReport_TestQuestionWrap);

                sb.Append(q);
            }
            body = body.Replace(replacement, sb.ToString());
            return body;
        }

        private string FillQuestionTable(string body, int start, string replacement)
        {
            StringBuilder table = new StringBuilder(Resources.FormReport_BrowserQuestionTableHead);
            int total = m_questions.Count;
            // With 30 questions, 30/13 is 2, giving 13 rows and 3 columns; with 5 questions, 5/13
            // is 0, giving 5 rows and 1 column.
            int rows = (total/MaxQuestionsPerRow > 0) ? MaxQuestionsPerRow : total;
            int columns = (total/MaxQuestionsPerRow) + 1;
            for (int i = 0; i < rows; i++)
            {
                table.Append(Resources.FormReport_BrowserQuestionTableRow);
                for (int j = 0; j < columns; j++)
                {
                    // Column-major order: with 30 questions, row 3 holds 3, 16 and 29, and row 4's
                    // third slot is 30, which gets a filler cell.
                    int idx = j*MaxQuestionsPerRow + i;
                    if (idx < total)
                    {
                        TestQuestion q = m_questions[idx];
                        // The current cell takes the strong color and a different border; widths
                        // are 70 and 30 percent split by column count, for example 23 and 10 with
                        // three columns.
                        table.AppendFormat(Resources.FormReport_BrowserQuestionTableBody,
                            70/columns, GetCellBackgroundColor(q, (idx == start)),
                            (idx == start) ? Resources.FormReport_BrowserLeftMostBorder : Resources.FormReport_BrowserBorder,
                            string.Format(Resources.FormReport_BrowserQuestionLink, idx, idx + 1),
                            30/columns);
                    }
                    else
                    {
                        table.AppendFormat(Resources.FormReport_BrowserNoQuestionTableBody, 70/columns, 30/columns);
                    }
                }
                table.Append(Resources.FormReport_BrowserTableTR);
            }
            table.Append(Resources.FormReport_BrowserTableFooter);
            body = body.Replace(replacement, table.ToString());
            return body;
        }

        private string GetCellBackgroundColor(TestQuestion question, bool isStart)
        {
            if (!IsCorrect(question))
            {
                // The current question shows the strong red or green and the others the pale
                // shade.
                return isStart ? RedColor : RedBackColor;
            }
            return isStart ? GreenColor : GreenBackColor;
        }

        private string FillQuestionListWrap(string body, TestQuestion question, int number, string replacement)
        {
            string END = Resources.FormReport_BrowserSpan;
            StringBuilder sb = new StringBuilder(Resources.FormReport_BrowserSingleQuestionTableHead);
            sb.AppendFormat(END, Resources.StudentReportTemplateQuestionLine + number);
            if (!string.IsNullOrEmpty(question.Question.NameText))
                sb.AppendFormat(END, question.Question.NameText);
            if (!string.IsNullOrEmpty(question.Question.QuestionText))
                sb.AppendFormat(END, question.Question.QuestionText);

            Image image = question.Question.ResourcePre == null ? null : question.Question.ResourcePre.Image;
            if (null != image)
            {
                // GetTempFileName creates an empty .tmp file; the PNG is written over it and its
                // path goes into the image markup.
                string temp = Path.GetTempFileName();
                m_images.Add(temp);
                image.Save(temp, ImageFormat.Png);
                sb.AppendFormat(Resources.FormReport_BrowserSingleQuestionImage,
                    Resources.FormReport_BrowserQuestionImageFormat + temp +
                    Resources.FormReport_BrowserQuestionImageFormatSpacer + question.Question.QuestionText + Resources.FormReport_BrowserQuestionImageFormatEnd
                    );
            }
            sb.Append(Resources.FormReport_BrowserTableFooter);
            sb.Append(Resources.FormReport_BrowserSingleQuestionTableBody);
            for (int i = 0; i < question.TestAnswers.Count; i++)
            {
                TestAnswer answer = question.TestAnswers[i];
                bool correctAnswer = answer.Answer.IsCorrect;
                bool answered = answer.IsMarked;
                // Letters come from 65 plus the index, so the first answer is A and the third is
                // C. The marker is green only when the answer was marked, the question can be
                // evaluated and the answer was right; it is red for other marked answers and white
                // for unmarked ones. The text is green for an answer keyed as correct.
                sb.Append(string.Format(Resources.FormReport_BrowserSingleQuestionList, GetAnswerSpan(answered && question.CanEvaluatePoints && answer.IsAnsweredCorrectly, answered), Convert.ToChar(i + 65),
                                        correctAnswer ? GreenColor : WhiteColor, answer.Answer.AnswerText));
            }
            sb.Append(Resources.FormReport_BrowserTableFooter);
            body = body.Replace(replacement, sb.ToString());
            return body;
        }

        private string GetAnswerSpan(bool correct, bool answered)
        {
            // An unmarked answer stays white whatever its correctness.
            if (!answered) return WhiteColor;
            return !correct ? RedColor : GreenColor;
        }

        private void DeleteImages()
        {
            // A single try wraps the loop, so an exception on one file ends it and leaves the
            // later files in place.
            try
            {
                foreach (string temp in m_images)
                {
                    File.Delete(temp);
                }
            }
            catch
            {
                // ignored
            }
        }

        private void HandleButtonClick(object sender, EventArgs e)
        {
            // No is the default button, and only an explicit Yes deletes the images and closes
            // with OK.
            if (DialogResult.Yes != AppMessageBox.Show(this, Resources.MSG_ConfirmCloseReport, Resources.MSG_ConfirmCloseReport_Title, MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                return;
            DeleteImages();
            DialogResult = DialogResult.OK;
            CloseForm();
        }

        #endregion
    }
}
