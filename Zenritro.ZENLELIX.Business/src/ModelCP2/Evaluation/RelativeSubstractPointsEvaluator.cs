using System.Linq;
using Zenritro.ZENLELIX.Business.Helpers;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Evaluation
{
    /// <summary>
    /// Each correct answer given earns its share of the question's points, each wrong answer given takes a
    /// share off; the result stays between zero and the question's points.
    /// </summary>
    public class RelativeSubstractPointsEvaluator : ITestQuestionEvaluator
    {
        public decimal Evaluate(TestQuestion tq)
        {
            if (tq.TestTask.Type == TestTaskType.LinkTerm || tq.TestTask.Type == TestTaskType.LinkToText)
            {
                return GetLinkTaskPoints(tq);
            }

            int correctCount = tq.TestAnswers.Count(ta => ta.Answer.IsCorrect);
            int wrongCount = tq.TestAnswers.Count - correctCount;
            decimal sum = 0;
            foreach (TestAnswer testAnswer in tq.TestAnswers)
            {
                if (!testAnswer.IsMarked)
                {
                    continue;
                }
                if (testAnswer.IsAnsweredCorrectly)
                {
                    sum += correctCount > 0 ? tq.PointsPositive / correctCount : 0;
                }
                else
                {
                    sum -= wrongCount > 0 ? tq.PointsPositive / wrongCount : tq.PointsPositive;
                }
            }
            return Bound(sum, tq.PointsPositive);
        }

        /// <summary>
        /// Points of a question of a link task: each answer linked to the question earns a share of its points when
        /// it belongs to the question and takes one off when it does not.
        /// </summary>
        public static decimal GetLinkTaskPoints(TestQuestion tq)
        {
            int correctCount = tq.TestAnswers.Count(ta => ta.Answer.IsCorrect);
            if (correctCount == 0)
            {
                return 0;
            }
            decimal onePoint = tq.PointsPositive / correctCount;
            decimal sum = 0;
            foreach (TestQuestion linkedQuestion in tq.TestTask.TestQuestions)
            {
                foreach (TestAnswer testAnswer in linkedQuestion.TestAnswers)
                {
                    if (CommonObjectHelper.GetObjectValue<long>(testAnswer.AnsweredValue) == tq.Question.Id)
                    {
                        sum += linkedQuestion == tq && testAnswer.Answer.IsCorrect ? onePoint : -onePoint;
                    }
                }
            }
            return Bound(sum, tq.PointsPositive);
        }

        private static decimal Bound(decimal points, decimal maximum)
        {
            return points < 0 ? 0 : (points > maximum ? maximum : points);
        }
    }
}
