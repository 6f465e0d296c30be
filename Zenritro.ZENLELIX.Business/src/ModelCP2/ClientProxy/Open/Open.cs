/*
 * Models an open task on top of TextBoxObject, bound to the first question of its test task.
 * Variant is read from the first test answer: any non-attachment type means typed text, and an
 * attachment is either a file or a QR sheet. OpenAnswerCode is rebuilt on every read by an
 * ordering algorithm chosen for the converted test, from the test set key and the task guid. The
 * three ways of answering all write to the same AnsweredValue, so AttachmentName also returns
 * typed text or a code.
 */
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Open
{
    /// <summary>
    /// An open task: a text typed by the student, an attached file or an answer written on a QR sheet.
    /// </summary>
    internal class Open : TextBoxObject, IOpen
    {
        /// <summary>
        /// The three fields are kept only to compute OpenAnswerCode.
        /// </summary>
        private readonly TestTask _testTask;
        private readonly TestSet _testSet;
        private readonly ModelCP2.Test _test;

        public Open(TestTask testTask, TestSet testSet, ModelCP2.Test test)
            : base(testTask.TestQuestions[0])
        {
            _testTask = testTask;
            _testSet = testSet;
            _test = test;
        }

        public OpenTaskVariant Variant
        {
            get
            {
                if (TestAnswer.TestAnswerType != TestAnswerType.Attachment)
                {
                    return OpenTaskVariant.MultilineText;
                }
                return TestAnswer.Answer.AttachmentType == OpenAnswerAttachmentTypeEnum.QRSheet ? OpenTaskVariant.QRSheet : OpenTaskVariant.Attachment;
            }
        }

        public string QuestionText
        {
            get { return TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient().ConvertTextForView(TestQuestion.Question.QuestionText); }
        }

        /// <summary>
        /// The code that identifies the student's answer sheet or attachment for this task.
        /// </summary>
        public string OpenAnswerCode
        {
            get
            {
                // A new algorithm is fetched on each read, chosen for the test after conversion to
                // the ordering proxy.
                IOpenTaskOrderingAlgorithm algorithm = OpenTaskOrderingFactory.Factory()
                    .GetOpenTaskOrderingAlgorithm(TestTaskOrderingModelCP2Convertor.ConvertTestToTestTaskOrderingTestProxy(_test));
                // The QR flag is true only for the QR sheet variant, so the same task can yield
                // different codes for the two attachment kinds.
                return algorithm.GetOpenTestTaskCode(_testSet.TestKey, _testTask.Guid, Variant == OpenTaskVariant.QRSheet);
            }
        }

        public void SetAttachment(string filename, byte[] data)
        {
            // The file name goes into AnsweredValue, which is where AttachmentName reads it back
            // from.
            TestAnswer.AnsweredValue = filename;
            TestAnswer.Attachment = data;
        }

        public void SetQrSheetAnswered()
        {
            // The generated code stands in as the answer, since the text itself is written on
            // paper.
            TestAnswer.AnsweredValue = OpenAnswerCode;
        }

        public string AttachmentName
        {
            // Returns null when the answered value is not a string.
            get { return TestAnswer.AnsweredValue as string; }
        }
    }
}
