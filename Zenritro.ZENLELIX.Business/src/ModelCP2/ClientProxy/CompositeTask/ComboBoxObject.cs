using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    /// <summary>
    /// A combo box of a task line: each test answer of the question is one option, the chosen one is marked.
    /// </summary>
    public class ComboBoxObject : ICompositeTaskObject, IAnswerableObject
    {
        private string _answer;

        public ComboBoxObject(TestQuestion testQuestion)
        {
            TestQuestion = testQuestion;
            Options = new Dictionary<string, TestAnswer>();
            ITextMarkupConvertorForClient convertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();
            foreach (TestAnswer testAnswer in testQuestion.TestAnswers)
            {
                string option = convertor.ConvertTextForCombo(testAnswer.Answer.AnswerText);
                if (!Options.ContainsKey(option))
                {
                    Options.Add(option, testAnswer);
                }
                if (CommonObjectHelper.GetBooleanValue(testAnswer.AnsweredValue))
                {
                    _answer = option;
                }
            }
        }

        public TestQuestion TestQuestion { get; private set; }

        /// <summary>
        /// The option texts, each with its test answer.
        /// </summary>
        public Dictionary<string, TestAnswer> Options { get; private set; }

        /// <summary>
        /// The text of the chosen option; setting it marks that option's test answer.
        /// </summary>
        public object Answer
        {
            get { return _answer; }
            set
            {
                _answer = value as string;
                UpdateTestAnswer();
            }
        }

        public void UpdateTestAnswer()
        {
            foreach (KeyValuePair<string, TestAnswer> option in Options)
            {
                option.Value.AnsweredValue = option.Key == _answer;
            }
        }
    }
}
