/*
 * Binds a text box to one TestQuestion, with nothing cached in the object itself. Reads and writes
 * of the typed text, and the mask settings, all go to the question's first test answer. AllAnswers
 * gathers the correct texts of every test answer, not only the first. A subclass reuses this
 * binding and adds its own ways of filling AnsweredValue.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.Utility;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    /// <summary>
    /// A text box of a task line: the typed text is the answered value of the question's first test answer.
    /// </summary>
    public class TextBoxObject : ICompositeTaskObject, IAnswerableObject, ITextBoxData
    {
        public TextBoxObject(TestQuestion testQuestion)
        {
            TestQuestion = testQuestion;
        }

        public TestQuestion TestQuestion { get; private set; }

        /// <summary>
        /// Indexes element 0 on every access, so the question must have at least one test answer
        /// before any answer or mask member is used.
        /// </summary>
        protected TestAnswer TestAnswer
        {
            get { return TestQuestion.TestAnswers[0]; }
        }

        public object Answer
        {
            get { return GetAnswer(); }
            // A value that is not a string becomes null through the as cast, which clears the
            // stored answer.
            set { SetAnswer(value as string); }
        }

        public void UpdateTestAnswer()
        {
        }

        /// <summary>
        /// The correct texts of the test answers.
        /// </summary>
        public List<string> AllAnswers
        {
            get
            {
                var answers = new List<string>();
                foreach (TestAnswer testAnswer in TestQuestion.TestAnswers)
                {
                    if (!string.IsNullOrEmpty(testAnswer.Answer.AnswerText))
                    {
                        // One answer text can hold several alternatives joined by
                        // Consts.TextAnswerDelimiter, and empty pieces are dropped. Two answers,
                        // one of them holding two alternatives, give three strings; answers with
                        // null or empty text add nothing.
                        answers.AddRange(testAnswer.Answer.AnswerText.Split(new[] { Consts.TextAnswerDelimiter }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
                return answers;
            }
        }

        public void SetAnswer(string answer)
        {
            TestAnswer.AnsweredValue = answer;
        }

        public object GetAnswer()
        {
            return TestAnswer.AnsweredValue;
        }

        public bool HasMask
        {
            // A regex mask type with an empty expression counts as no mask.
            get { return TestAnswer.Answer.MaskType == MaskType.Regex && !string.IsNullOrEmpty(MaskString); }
        }

        public string MaskString
        {
            get { return TestAnswer.Answer.MaskRegularExpression; }
        }

        public string MaskWarningMessage
        {
            get { return TestAnswer.Answer.MaskWarningMessage; }
        }

        public TextBoxMask TextBoxMask
        {
            // Builds a new TextBoxMask on each read, or returns null when HasMask is false.
            get { return HasMask ? new TextBoxMask { Mask = MaskString } : null; }
        }
    }
}
