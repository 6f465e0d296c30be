/*
 * Models one question inside a test task with its answer list, and decides whether the question
 * has been answered and how many points it earns. Link tasks are checked across all questions of
 * the task by looking for answers whose AnsweredValue equals this question's Id. Other task types
 * count as answered when any answer is marked. Points come from an evaluator picked by evaluation
 * type, taken by default from the test that owns the topmost testlet.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    using System;
    using System.Collections.Generic;
    using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
    using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;

    [SerializeClassToNode]
    public class TestQuestion : PersistentObject, IUniqueIdentifiedObject
    {
        public bool IsAnswered
        {
            get
            {
                // Link tasks store the answer on other questions' answers, so they need a check
                // across the whole task.
                if (this.TestTask.Type == TestTaskType.LinkTerm || this.TestTask.Type == TestTaskType.LinkToText)
                    return IsAnsweredLinkTest();
                else
                    foreach (TestAnswer ta in TestAnswers)
                        if (ta.IsMarked)
                            return true;
                return false;
            }
        }

        private bool IsAnsweredLinkTest()
        {
            List<TestAnswer> selectedAnswers = new List<TestAnswer>();
            foreach (TestQuestion tq in this.TestTask.TestQuestions)//TQRA <- check only the selected answers related on the current question, not all answers
                foreach (TestAnswer ta in tq.TestAnswers)
                {
                    // Every answer of every question in the task is compared against this
                    // question's Id.
                    long AnsweredValue = Business.Helpers.CommonObjectHelper.GetObjectValue<long>(ta.AnsweredValue);

                    if (this.Question.Id == AnsweredValue)
                        selectedAnswers.Add(ta);
                }

            // Expects at least one entry in TestAnswers; the type of the first answer decides the
            // rule for the whole question.
            switch (this.TestAnswers[0].TestAnswerType)
            {
                case TestAnswerType.Item:
                    // Item answers count as answered only when the number of answers linked here
                    // equals this question's number of correct answers: with 2 correct and 2
                    // linked it is true, with 2 correct and 1 linked it is false.
                    List<TestAnswer> correctAnswers = TestAnswers.FindAll(gd => gd.Answer.IsCorrect);
                    return correctAnswers.Count == selectedAnswers.Count;

                case TestAnswerType.Field:
                    // For Field answers one linked answer is enough.
                    return selectedAnswers.Count > 0;

                default:
                    return false;
            }
        }

        public bool CanEvaluatePoints
        {
            get
            {
                // If any answer is a MultilineTextBox or an Attachment, points cannot be evaluated
                // for the whole question.
                foreach (TestAnswer ta in this.TestAnswers)
                    if (ta.TestAnswerType == TestAnswerType.MultilineTextBox
                        || ta.TestAnswerType == TestAnswerType.Attachment)
                        return false;
                return true;
            }
        }

        public void EvaluateQuestionPoints(EvaluationType? evaluationType = null)
        {
            // TQ-CP > Determining calculation method (*)
            if (!evaluationType.HasValue)
            {
                Testlet testlet = this.TestTask.Testlet;
                // Climbs ParentTestlet to the root testlet, since only the root reaches the Test
                // that holds the EvaluationType; this needs TestTask and its Testlet to be set.
                while (testlet.ParentTestlet != null)
                    testlet = testlet.ParentTestlet;
                evaluationType = testlet.Test.EvaluationType;
            }

            // The result overwrites QuestionPoints.
            QuestionPoints = Evaluation.TestQuestionEvaluatorFactory
                .GetInstance(evaluationType.Value).Evaluate(this);
        }

        private decimal formerQuestionPoints;

        public decimal FormerQuestionPoints
        {
            get { return formerQuestionPoints; }
            set { formerQuestionPoints = value; }
        }

        #region Additional data for testset test

        private List<long?> answerIds;

        public List<long?> AnswerIds
        {
            get { return answerIds; }
            set { answerIds = value; }
        }

        private Guid guid;

        [SerializeToAttribute(ModelCP2.Serialization.ReflectionSerializationFormat.TestSet | ModelCP2.Serialization.ReflectionSerializationFormat.Batch |
                             Serialization.ReflectionSerializationFormat.Test)]
        public Guid Guid
        {
            get { return guid; }
            set { guid = value; }
        }

        private decimal pointsPositive;

        [SerializeToAttribute(ModelCP2.Serialization.ReflectionSerializationFormat.TestSet | ModelCP2.Serialization.ReflectionSerializationFormat.Batch)]
        public decimal PointsPositive
        {
            get { return pointsPositive; }
            set { pointsPositive = value; }
        }

        /// <summary>
        /// Nullable and serialized only in the Test format, so sets read in the TestSet or Batch
        /// formats carry no awarded points.
        /// </summary>
        private decimal? questionPoints;

        [SerializeToAttribute(ModelCP2.Serialization.ReflectionSerializationFormat.Test)]
        public decimal? QuestionPoints
        {
            get { return questionPoints; }
            set { questionPoints = value; }
        }

        private Question question;

        /// <summary>
        /// The question content is written only in the TestSet and Batch formats; a file written in
        /// the Test format keeps just the answers and the points.
        /// </summary>
        [SerializeToNode(ModelCP2.Serialization.ReflectionSerializationFormat.TestSet | ModelCP2.Serialization.ReflectionSerializationFormat.Batch, BackReferencePropertyName = "TestQuestion")]
        public Question Question
        {
            get { return question; }
            set { question = value; }
        }

        private List<TestAnswer> testAnswers;

        [SerializeToNode(ModelCP2.Serialization.ReflectionSerializationFormat.TestSet | ModelCP2.Serialization.ReflectionSerializationFormat.Batch
            | Serialization.ReflectionSerializationFormat.Test, BackReferencePropertyName = "TestQuestion")]
        public List<TestAnswer> TestAnswers
        {
            get { return testAnswers; }
            private set { testAnswers = value; }
        }

        
        #endregion

        private TestTask testTask;

        public TestQuestion()
        {
            // TestAnswers is never null after construction, and its private setter keeps this
            // instance in use.
            this.TestAnswers = new List<TestAnswer>();
        }

        public TestTask TestTask
        {
            get { return testTask; }
            set { testTask = value; }
        }
    }
}
