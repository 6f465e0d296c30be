/*
 * One task within a testlet: its identity, type, nested Task and questions, plus a display count
 * and time spent. Serialization attributes select which members each format writes. Guid and the
 * questions go to the batch, test set and test formats; Task and Type go to batch and test set
 * only; Displayed and Spent go to the test format only. Task and questions are written as nodes
 * with a back-reference named TestTask. Points, TotalPoints and IsAnswered recompute their values
 * from the questions on each read.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [SerializeClassToNode]
    public class TestTask : PersistentNamedObject, IUniqueIdentifiedObject
    {
        private Guid _guid;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch
            | ReflectionSerializationFormat.TestSet
            | ReflectionSerializationFormat.Test)
        ]
        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        private Task _task;
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, BackReferencePropertyName = "TestTask")]
        public Task Task
        {
            get { return _task; }
            set { _task = value; }
        }

        private TestTaskType _type;
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public TestTaskType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private int _displayed;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public int Displayed
        {
            get { return _displayed; }
            set { _displayed = value; }
        }

        private TimeSpan _timeSpent;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public TimeSpan Spent
        {
            get { return _timeSpent; }
            set { _timeSpent = value; }
        }

        private List<TestQuestion> _testQuestions;
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet | ReflectionSerializationFormat.Test, BackReferencePropertyName = "TestTask")]
        public List<TestQuestion> TestQuestions
        {
            get { return _testQuestions; }
            // The setter is private, and the constructor is where this class fills the list.
            private set { _testQuestions = value; }
        }

        private Testlet _testlet;
        /// <summary>
        /// Has no serialization attribute, unlike the other members.
        /// </summary>
        public Testlet Testlet
        {
            get { return _testlet; }
            set { _testlet = value; }
        }

        public TestTask()
        {
            // Starting with an empty list means the aggregates give 0, 0 and true for a task
            // without questions.
            TestQuestions = new List<TestQuestion>();
            Displayed = 0;
            Spent = new TimeSpan();
            Type = TestTaskType.Unknown;
        }

        // Score in points, which a user who completed this task would have
        public decimal Points
        {
            get
            {
                // Each read calls EvaluateQuestionPoints on every evaluable question, so reading
                // Points has side effects. Questions that cannot be evaluated, or whose points
                // stay null, add nothing. For example, points of 2, null and 1.5 give 3.5.
                decimal taskScore = 0;
                foreach (TestQuestion question in TestQuestions)
                {
                    if (question.CanEvaluatePoints)
                    {
                        question.EvaluateQuestionPoints();

                        if (question.QuestionPoints != null)
                        {
                            taskScore += question.QuestionPoints.Value;
                        }
                    }
                }
                return taskScore;
            }
        }

        // Returns maximum possible points for the TestTask (only positive points are counted)
        public decimal TotalPoints
        {
            get
            {
                // Sums PointsPositive over every question, without the CanEvaluatePoints filter
                // that Points uses. For example, 2, 0 and 3 give 5.
                decimal result = 0;
                foreach (TestQuestion question in TestQuestions)
                {
                    result += question.PointsPositive;
                }

                return result;
            }
        }

        public bool IsAnswered
        {
            get
            {
                // True only when every question is answered, and vacuously true for an empty list.
                foreach (TestQuestion question in TestQuestions)
                {
                    if (!question.IsAnswered)
                        return false;
                }
                return true;
            }
        }
    }
}
