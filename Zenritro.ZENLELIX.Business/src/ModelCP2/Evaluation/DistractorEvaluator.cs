/*
 * Scores one test question in decimal points. Link-type tasks are handed to
 * RelativeSubstractPointsEvaluator.GetLinkTaskPoints. For other tasks, each correctly marked
 * answer earns an equal share of PointsPositive. A penalty is then taken off, weighted by the
 * Distractor values of the wrong answers that were marked.
 */
using System;
namespace Zenritro.ZENLELIX.Business.ModelCP2.Evaluation
{
    public class DistractorEvaluator : ITestQuestionEvaluator
    {
        public decimal Evaluate(TestQuestion tq)
        {
            if (tq.TestTask.Type == TestTaskType.LinkTerm || tq.TestTask.Type == TestTaskType.LinkToText)
            {
                return RelativeSubstractPointsEvaluator.GetLinkTaskPoints(tq);
            }

            return EvaluateTestAnswersType(tq);
        }

        private static decimal EvaluateTestAnswersType(TestQuestion tq)
        {
            int correctCount = CountCorrect(tq);
            int distractedSum = 0;
            int distractedAll = 0;
            decimal onePoint = 0;
            if (correctCount > 0)
            {
                // The share is PointsPositive divided by the count of correct answers. With no
                // correct answers, onePoint stays 0, so marked answers add nothing and the
                // division by zero is avoided.
                onePoint = tq.PointsPositive / correctCount;
            }
            decimal sum = 0;
            foreach (var testAnswer in tq.TestAnswers)
            {
                if (testAnswer.IsMarked)
                {
                    if (testAnswer.IsAnsweredCorrectly)
                    {
                        sum += onePoint;
                    }
                    else
                    {
                        distractedSum += testAnswer.Answer.Distractor;
                    }
                }
                // Every incorrect answer adds its Distractor to the total, whether marked or not.
                // This total is the denominator of the penalty.
                if (!testAnswer.Answer.IsCorrect)
                {
                    distractedAll += testAnswer.Answer.Distractor;
                }
            }
            if (distractedAll != 0)
            {
                // Example: PointsPositive is 6 with 3 correct answers, so onePoint is 2. The wrong
                // answers have Distractor values 1 and 3, so distractedAll is 4. Marking two
                // correct answers and the Distractor-3 one gives 4 − 6·3/4 = −0.5. The result is
                // not clamped at zero.
                sum -= (tq.PointsPositive * distractedSum) / distractedAll;
            }
            return sum;
        }

        private static int CountCorrect(TestQuestion tq)
        {
            int result = 0;
            foreach (var answer in tq.TestAnswers)
            {
                if (answer.Answer.IsCorrect)
                    result++;
            }
            return result;
        }

    }
}
