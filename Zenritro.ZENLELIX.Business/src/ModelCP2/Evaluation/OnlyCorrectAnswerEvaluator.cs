/*
 * Scores a test question all or nothing, returning either the full PointsPositive or 0. A question
 * with nothing marked or linked scores 0 first. For LinkTerm and LinkToText tasks, each answer's
 * AnsweredValue is read as a long question id and compared with this question's id, across all
 * questions of the same task. For other tasks, every answer must be marked correctly.
 */
using System;
using Zenritro.ZENLELIX.Business.Helpers;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Evaluation
{
    public class OnlyCorrectAnswerEvaluator : ITestQuestionEvaluator
    {
        public decimal Evaluate(TestQuestion tq)
        {
            // Zero is returned before any correctness check when HasAnswers finds nothing marked
            // or linked.
            if (!HasAnswers(tq))
            {
                return 0;
            }

            if (tq.TestTask.Type == TestTaskType.LinkTerm || tq.TestTask.Type == TestTaskType.LinkToText)
            {
                if (IsLinkedCorrectly(tq))
                {
                    return tq.PointsPositive;
                }
                return 0;
            }

            foreach (var item in tq.TestAnswers)
            {
                if (!item.IsMarkedCorrectly)
                {
                    return 0;
                }
            }
            return tq.PointsPositive;
        }

        private bool HasAnswers(TestQuestion tq)
        {
            if (tq.TestTask.Type == TestTaskType.LinkTerm || tq.TestTask.Type == TestTaskType.LinkToText)
            {
                return IsLinked(tq);
            }

            foreach (var item in tq.TestAnswers)
            {
                if (item.IsMarked)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsLinked(TestQuestion tq)
        {
            // Collects the answers of every question in the task, this one included, whose
            // AnsweredValue points at this question's id.
            var linked = new System.Collections.Generic.List<TestAnswer>();
            foreach (var tqLinked in tq.TestTask.TestQuestions)
            {
                foreach (var linkedAnswers in tqLinked.TestAnswers)
                {
                    var value = CommonObjectHelper.GetObjectValue<long>(linkedAnswers.AnsweredValue);
                    if (value == tq.Question.Id)
                    {
                        linked.Add(linkedAnswers);
                    }
                }
            }
            // The answer type is taken from the first answer, so the question needs at least one
            // answer. For Item, the number of links must equal the number of correct answers; for
            // example, 2 correct answers need exactly 2 links to this question. For Field, any
            // link counts. Any other type counts as not linked.
            switch (tq.TestAnswers[0].TestAnswerType)
            {
                case TestAnswerType.Item:
                    var trueAnswers = tq.TestAnswers.FindAll(q => q.Answer.IsCorrect);
                    return trueAnswers.Count == linked.Count;
                case TestAnswerType.Field:
                    return linked.Count > 0;
                default:
                    return false;
            }
        }

        private bool IsLinkedCorrectly(TestQuestion tq)
        {
            // First pass: every correct answer must point to this question, and no incorrect
            // answer may point to it.
            foreach (var answer in tq.TestAnswers)
            {
                var val = CommonObjectHelper.GetObjectValue<long>(answer.AnsweredValue);
                if ((answer.Answer.IsCorrect && val != tq.Question.Id)
                   ||
                   (!answer.Answer.IsCorrect && val == tq.Question.Id))
                {
                    return false;
                }
            }

            // Second pass: no answer belonging to another question of the task may point to this
            // question.
            foreach (var tqLinked in tq.TestTask.TestQuestions)
            {
                foreach (var linkedAnswers in tqLinked.TestAnswers)
                {
                    // This question's own answers are skipped here because the first pass has
                    // already checked them.
                    if (tqLinked != tq)
                    {
                        var val = CommonObjectHelper.GetObjectValue<long>(linkedAnswers.AnsweredValue);
                        if (val == tq.Question.Id)
                        {
                            return false;
                        }
                    }
                }
            }
            
            return true;
        }
    }
}
