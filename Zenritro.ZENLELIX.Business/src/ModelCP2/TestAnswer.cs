using System;
using System.Xml.Serialization;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Test answer.
    /// </summary>
    [SerializeClassToNode]
    public class TestAnswer : PersistentObject, IUniqueIdentifiedObject
    {
        public TestAnswer() {}

        private Guid guid;
        private object answeredValue;
        private Answer answer;
        private TestQuestion testQuestion;
        
        /// <summary>
        /// Get the GUID of the test answer. 
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch |
            ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        /// <summary>
        /// Get the value with which the student answered the given question within the current test.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Test, SimpleStringOnly = true)]
        public object AnsweredValue
        {
            get { return answeredValue; }
            set { answeredValue = value; }
        }

        /// <summary>
        /// The kind of control that takes this answer.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TestAnswerType TestAnswerType { get; set; }

        /// <summary>
        /// The file attached as the answer of an open task.
        /// </summary>
        [SerializeToCData(ReflectionSerializationFormat.Test)]
        public byte[] Attachment { get; set; }

        /// <summary>
        /// The slot of a split drop zone that the answer was dropped in.
        /// </summary>
        public int DropZoneIndex { get; set; }

        /// <summary>
        /// The student gave this answer: chose it, typed text or dropped it somewhere.
        /// </summary>
        public bool IsMarked
        {
            get { return HasValue; }
        }

        /// <summary>
        /// The answer is marked if and only if it is correct (a text: if it is one of the correct texts).
        /// </summary>
        public bool IsMarkedCorrectly
        {
            get { return IsAnsweredCorrectly; }
        }

        /// <summary>
        /// Get the answer corresponding to the given test question answered by the student.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch |
            ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test)]
        public Answer Answer
        {
            get { return answer; }
            set { answer = value; }
        }

        /// <summary>
        /// The test question whose predefined <see cref="Answer"/> length answered values belongs to, 
        /// where length equals the number of answers predefined in the test answer.
        /// </summary>
        public TestQuestion TestQuestion
        {
            get
            {
                return testQuestion;
            }
            set
            {
                testQuestion = value;
            }
        }

        /// <summary>
        /// If the test answer contains a value. For MultipleSelect question, an value could be null or empty arrary.
        /// </summary>
        public bool HasValue { 
            get {
                switch (TestAnswerType) {
                    case TestAnswerType.RadioBox: 
                    case TestAnswerType.CheckBox:
                    case TestAnswerType.ComboBox:
                    case TestAnswerType.Region:
                        return Helpers.CommonObjectHelper.GetBooleanValue(AnsweredValue);

                    case TestAnswerType.TextBox:
                    case TestAnswerType.MultilineTextBox:
                    case TestAnswerType.Attachment:
                        return AnsweredValue != null && AnsweredValue is string && !string.IsNullOrEmpty((string)AnsweredValue);

                    case TestAnswerType.Item:
                    case TestAnswerType.Field:
                        return Helpers.CommonObjectHelper.GetObjectValue<long>(AnsweredValue) > 0; 

                    case TestAnswerType.Unknown:
                    default:
                        throw new ApplicationException(String.Format(qd.a("TestAnswer.cs_1", 33133068), TestAnswerType));
                }
            }
        }

        /// <summary>
        /// Is the test answer correct? (corrected is true), or not (corrected is false).
        /// </summary>
        public bool IsAnsweredCorrectly { 
            get {
                switch (TestAnswerType)
                {
                    case TestAnswerType.RadioBox:
                    case TestAnswerType.CheckBox: 
                    case TestAnswerType.ComboBox:
                    case TestAnswerType.Region:
                        return Helpers.CommonObjectHelper.GetBooleanValue(AnsweredValue) == Answer.IsCorrect;
                    case TestAnswerType.TextBox:
                        return IsTextValid();
                    case TestAnswerType.Item:
                    case TestAnswerType.Field:
                        return IsLinkValid();
                    case TestAnswerType.Unknown:
                    default: 
                        throw new ApplicationException(String.Format(qd.a("TestAnswer.cs_1", 33133068), TestAnswerType));
                }
            }
        }

        private bool IsMapValid()
        {
            if (AnsweredValue == null)
                return false;

            if (AnsweredValue is long)
                return ((long)AnsweredValue) == Answer.Resource.Id;

            long id = 0;
            if (long.TryParse(AnsweredValue.ToString(), out id))
                return id == Answer.Resource.Id;

            return false;
        }

        private static object ConvertAnsweredValueToTestQuestionType(string answerdin, TestAnswerType type)
        {
            switch (type) 
            {
                case TestAnswerType.RadioBox: 
                case TestAnswerType.CheckBox: 
                case TestAnswerType.ComboBox:
                    return Helpers.CommonObjectHelper.GetBooleanValue(answerdin); 
                case TestAnswerType.TextBox:
                case TestAnswerType.MultilineTextBox:
                    return answerdin != null ? answerdin.ToString():string.Empty; 
                default: 
                    throw new ApplicationException(String.Format(qd.a("TestAnswer.cs_1", 33133068), type));
            }
        }

        private bool IsLinkValid()
        {
            long questionId = TestQuestion.Question.Id;
            return (Helpers.CommonObjectHelper.GetObjectValue<long>(AnsweredValue) == questionId) == Answer.IsCorrect;
        }

        private bool IsTextValid()
        {
            string[] correctAnswers = Answer.NameText.Split(new string[] { Utility.Consts.TextAnswerDelimiter }, StringSplitOptions.RemoveEmptyEntries);
            if (correctAnswers == null || correctAnswers.Length == 0)
                throw new ApplicationException(qd.a("TestAnswer.cs_2", 30823787));

            foreach (string ca in correctAnswers)
            {
                if (EqualsText((string)AnsweredValue, ca))
                    return true;
            }

            return false;
        }

        private bool EqualsText(string inputAnswer, string correctAnswer)
        {
            if (string.IsNullOrEmpty(inputAnswer) || string.IsNullOrEmpty(inputAnswer.Trim()))
                return false;

            string inputSentence = System.Text.RegularExpressions.Regex.Replace(inputAnswer.Trim(),
                                                                            qd.a("TestAnswer.cs_3", 59432153),
                                                                            qd.a("TestAnswer.cs_4", 24265324),
                                                                            System.Text.RegularExpressions.RegexOptions.Multiline);
            string correctSentence = System.Text.RegularExpressions.Regex.Replace(correctAnswer.Trim(),
                                                                            qd.a("TestAnswer.cs_3", 59432153),
                                                                            qd.a("TestAnswer.cs_4", 24265324),
                                                                            System.Text.RegularExpressions.RegexOptions.Multiline);

            return StringHelper.AreEqual(inputSentence, correctSentence, true, false);
        }

        private static object ConvertToSserilizeObject(object obj)
        {

            if (obj is bool)
            {
                if ((bool)obj == true)
                    return qd.a("TestAnswer.cs_5", 48907506);
                else
                    return qd.a("TestAnswer.cs_6", 34691362);
            }
            else
            {
                return "";
            }
        }
    }
}
