/*
 * Holds the drag resources placed on one question's drop zone. On construction it picks its layout
 * from the question's first answer type, then takes from the shared DragZone every resource whose
 * answer already points at this question's Id. UpdateTestAnswer writes the placement back into the
 * answers, reversing that load.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public enum DropZoneType
    {
        SingleRow,
        Split
    }

    public class DropZone : ICompositeTaskObject, IAnswerableObject
    {
        public TestQuestion TestQuestion { get; set; }

        public DragZone DragZone { get; set; }

        public List<DragResource> Answered { get; private set; }

        /// <summary>
        /// Order matters: TestQuestion must be set before GetDropZoneType reads its answers, and
        /// Answered must exist before UpdateAnswersInternal adds to it.
        /// </summary>
        public DropZone(DragZone dragZone, TestQuestion testQuestion)
        {
            DragZone = dragZone;
            TestQuestion = testQuestion;
            Type = GetDropZoneType();
            Answered = new List<DragResource>();
            UpdateAnswersInternal(testQuestion);
        }

        public List<DragResource> DragResourcesByAnswerIndex(int index)
        {
            var answer = new List<DragResource>();
            foreach (DragResource dragResource in Answered)
            {
                if (dragResource.DropZoneIndex == index)
                {
                    answer.Add(dragResource);
                }
            }
            return answer;
        }

        /// <summary>
        /// Uses only the first answer, so the question needs at least one answer. Item answers give
        /// Split, Field answers give SingleRow, and any other type throws ArgumentException.
        /// </summary>
        private DropZoneType GetDropZoneType()
        {
            DropZoneType type;
            switch (TestQuestion.TestAnswers[0].TestAnswerType)
            {
                case TestAnswerType.Item:
                    type = DropZoneType.Split;
                    break;
                case TestAnswerType.Field:
                    type = DropZoneType.SingleRow;
                    break;
                default:
                    throw new ArgumentException(String.Format(qd.a("\u0008\u0002\u000c\u000c\u0019\u0015\u000e\u001a\t\t\u0017\n\u0005\u001e\u0019\u000e\u000b¨\u0018\u001f \u000f\u0019¹", 59089), TestQuestion.TestAnswers[0].TestAnswerType));
            }
            return type;
        }

        private void UpdateAnswersInternal(TestQuestion testQuestion)
        {
            TestQuestion = testQuestion;
            var question = testQuestion.Question;
            foreach (TestQuestion item in testQuestion.TestTask.TestQuestions)
            {
                foreach (TestAnswer answer in item.TestAnswers)
                {
                    // Only answers whose value is a boxed long equal to this question's Id count
                    // as placed here; null values and values of other types are skipped.
                    if (answer.AnsweredValue is long
                        && (long)answer.AnsweredValue == question.Id)
                    {
                        foreach (DragResource resource in DragZone.DragResources)
                        {
                            if (resource.TestAnswer == answer)
                                Answered.Add(resource);
                        }
                    }
                }
            }
            // Resources are removed from DragZone in a separate pass so DragZone.DragResources
            // isn't changed while the inner loop enumerates it.
            foreach (DragResource resource in Answered)
            {
                DragZone.DragResources.Remove(resource);
            }
        }

        public DropZoneType Type { get; private set; }

        /// <summary>
        /// Excludes resources belonging to another question even when they are correct, since only
        /// answers owned by this zone's question qualify.
        /// </summary>
        public List<TestAnswer> GetCorrectAnswers()
        {
            var correctAnswers = new List<TestAnswer>();

            foreach (DragResource dragResource in Answered)
            {
                if (dragResource.TestAnswer.Answer.IsCorrect
                    && dragResource.TestAnswer.TestQuestion == TestQuestion)
                {
                    correctAnswers.Add(dragResource.TestAnswer);
                }
            }
            return correctAnswers;
        }

        /// <summary>
        /// Counts the correct answers among the question's own answers regardless of placement; for
        /// example, with three correct answers of which two are dropped here, this returns 3.
        /// </summary>
        public int CorrectAnswerCount
        {
            get
            {
                int count = 0;
                foreach (TestAnswer testAnswer in TestQuestion.TestAnswers)
                {
                    if (testAnswer.Answer.IsCorrect)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// First clears every answer in the task that points at this question, then points each
        /// placed resource's answer at it. Without the clearing step, a resource moved out of this
        /// zone would still count as placed here.
        /// </summary>
        public void UpdateTestAnswer()
        {
            var question = TestQuestion.Question;
            foreach (TestQuestion item in TestQuestion.TestTask.TestQuestions)
            {
                foreach (TestAnswer answer in item.TestAnswers)
                {
                    if (answer.AnsweredValue is long
                        && (long)answer.AnsweredValue == question.Id)
                    {
                        answer.AnsweredValue = null;
                    }
                }
            }
            foreach (DragResource dragResource in Answered)
            {
                dragResource.TestAnswer.AnsweredValue = question.Id;
            }
        }

        public object Answer
        {
            get { return Answered; }
            // Replaces the placed resources with the given ones. A value that isn't an
            // IEnumerable<DragResource> throws InvalidCastException, and null makes AddRange
            // throw.
            set
            {
                Answered.Clear();
                Answered.AddRange((IEnumerable<DragResource>)value);
            }
        }
    }
}
