using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Answer = Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Answer;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Hands the answers offered, their masks and the pupil's answers to the script task, and takes its answers back.
    /// </summary>
    internal class AnswerAdapter : ITaskAdapter, IValidatable
    {
        public virtual void AdaptIn(Task inTask, TaskWrapper outTask)
        {
            outTask.Task.answers = new List<Answer>();
            foreach (TestQuestion testQuestion in inTask.TestTask.TestQuestions)
            {
                foreach (TestAnswer testAnswer in testQuestion.TestAnswers)
                {
                    Answer answer = CreateAnswer();
                    answer.id = testAnswer.Answer.Id;
                    answer.qid = testQuestion.Question.Id;
                    answer.text = TaskTextEncoder.EncodeText(testAnswer.Answer.AnswerText);
                    if (testAnswer.Answer.Resource != null)
                    {
                        answer.img = ResourceAdapter.ConvertToJsResource(testAnswer.Answer.Resource).path;
                    }
                    string regex = GetMaskRegex(testAnswer);
                    if (regex != null)
                    {
                        answer.mask = new Mask
                        {
                            regexp = Convert.ToBase64String(Encoding.UTF8.GetBytes(regex)),
                            warnmsg = TaskTextEncoder.EncodeText(testAnswer.Answer.MaskWarningMessage)
                        };
                    }
                    answer.value = testAnswer.AnsweredValue == null ? null : Convert.ToString(testAnswer.AnsweredValue, CultureInfo.InvariantCulture);
                    AdaptInPostProcess(inTask, testAnswer, answer);
                    outTask.Task.answers.Add(answer);
                }
            }
        }

        protected virtual Answer CreateAnswer()
        {
            return new Answer();
        }

        protected virtual void AdaptInPostProcess(Task inTask, TestAnswer testAnswer, Answer outAnswer)
        {
        }

        public virtual void AdaptOut(Business.ModelAdapters.Contract.Task inTask, Task outTask)
        {
            foreach (Answer answer in inTask.answers)
            {
                TestAnswer testAnswer = FindTestAnswer(outTask, answer.id);
                if (testAnswer != null)
                {
                    testAnswer.AnsweredValue = ToAnsweredValue(answer.value, testAnswer.TestAnswerType);
                }
            }
        }

        public IDictionary<Int64, string> Validate(Business.ModelAdapters.Contract.Task inTask, Task task)
        {
            var warnings = new Dictionary<Int64, string>();
            foreach (Answer answer in inTask.answers)
            {
                TestAnswer testAnswer = FindTestAnswer(task, answer.id);
                string regex = testAnswer == null ? null : GetMaskRegex(testAnswer);
                if (regex != null && !string.IsNullOrEmpty(answer.value)
                    && !System.Text.RegularExpressions.Regex.IsMatch(answer.value, "^(?:" + regex + ")$", System.Text.RegularExpressions.RegexOptions.Singleline))
                {
                    warnings[answer.id] = testAnswer.Answer.MaskWarningMessage;
                }
            }
            return warnings;
        }

        private static TestAnswer FindTestAnswer(Task task, long answerId)
        {
            return task.TestTask.TestQuestions.SelectMany(q => q.TestAnswers).FirstOrDefault(a => a.Answer.Id == answerId);
        }

        private static string GetMaskRegex(TestAnswer testAnswer)
        {
            if (testAnswer.Answer.MaskType != MaskType.Regex || string.IsNullOrEmpty(testAnswer.Answer.MaskRegularExpression))
            {
                return null;
            }
            return new TextBoxMask { Mask = testAnswer.Answer.MaskRegularExpression }.Regex;
        }

        /// <summary>
        /// The script task's answer as the model keeps it: the id of the question an item was put to,
        /// the text typed, or whether the answer was chosen.
        /// </summary>
        private static object ToAnsweredValue(string value, TestAnswerType testAnswerType)
        {
            switch (testAnswerType)
            {
                case TestAnswerType.Item:
                case TestAnswerType.Field:
                    return string.IsNullOrEmpty(value) ? null : (object)long.Parse(value, CultureInfo.InvariantCulture);
                case TestAnswerType.TextBox:
                case TestAnswerType.MultilineTextBox:
                    return string.IsNullOrEmpty(value) ? null : value;
                default:
                    return string.IsNullOrEmpty(value) ? null : (object)CommonObjectHelper.GetBooleanValue(value);
            }
        }
    }
}
