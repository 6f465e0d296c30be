/*
 * Maps link-style questions between the stored task model and the contract model, where a link is
 * stored on each answer as its AnsweredValue holding the linked question's id. Going in, a
 * question's answer id list is rebuilt from those values when it has none. Going out, the
 * contract's per-question answer id lists are written back to the contract answers' value strings
 * and to the model answers' AnsweredValue.
 */
using System;
using System.Linq;
using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using Answer = Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Answer;
using TestAnswer = Zenritro.ZENLELIX.Business.ModelCP2.TestAnswer;
using TestAnswerType = Zenritro.ZENLELIX.Business.ModelCP2.TestAnswerType;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;
using TestQuestion = Zenritro.ZENLELIX.Business.ModelCP2.TestQuestion;
using TestTaskType = Zenritro.ZENLELIX.Business.ModelCP2.TestTaskType;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Class LinkQuestionAdapter.
    /// </summary>
    /// <seealso cref="Zenritro.ZENLELIX.Win.Code.ModelAdapters.QuestionAdapter" />
    internal class LinkQuestionAdapter : QuestionAdapter
    {
        /// <inheritdoc />
        protected override void AdaptInPostProcess(Task inTask, TestQuestion testQuestion, Question outQuestion)
        {
            base.AdaptInPostProcess(inTask, testQuestion, outQuestion);

            // Only link-term and link-to-text tasks carry links; other task types keep just the
            // base mapping.
            if(inTask.TestTask.Type == TestTaskType.LinkTerm || inTask.TestTask.Type == TestTaskType.LinkToText)
            {
                // Scans the answers of every question in the task, not only this one, since an
                // answer may be linked to any question; e.g. answers 3 and 5 with AnsweredValue 7
                // give question 7 the list [3, 5].
                if(testQuestion.AnswerIds == null)
                    testQuestion.AnswerIds = inTask.TestTask.TestQuestions
                        .SelectMany(a => a.TestAnswers)
                        .Where(a => a.AnsweredValue != null && Convert.ToInt64(a.AnsweredValue) == testQuestion.Question.Id)
                        .Select(a => (long?)a.Answer.Id)
                        .ToList();

                outQuestion.answerIds = testQuestion.AnswerIds;

                // answerCount is set only when this question has an Item answer, and it counts
                // this question's correct answers.
                if (testQuestion.TestAnswers.Any(a => a.TestAnswerType == TestAnswerType.Item))
                    outQuestion.answerCount = testQuestion.TestAnswers.Count(a => a.Answer.IsCorrect);
            
            }
        }

        /// <inheritdoc />
        public override void AdaptOut(Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Task inTask, Task outTask)
        {
            base.AdaptOut(inTask, outTask);


            // Pairs each answer with the first question that lists it, and collects all pairs
            // before any value is changed.
            var answerQuestions = inTask.answers
                .Select(a => new
                {
                    AnswerId = a.id,
                    Question =
                        inTask.questions.FirstOrDefault(q => q.answerIds.Contains(a.id)),
                })
                .ToList();

            // An answer that no question lists gets a null value.
            foreach (var answerQuestion in answerQuestions)
                inTask.answers.First(a => a.id == answerQuestion.AnswerId).value = answerQuestion.Question != null ? answerQuestion.Question.id.ToString() : null;

            foreach (var inQuestion in inTask.questions)
            {
                var outQuestion = outTask.TestTask.TestQuestions.First(q => q.Question.Id == inQuestion.id);
                outQuestion.AnswerIds = inQuestion.answerIds.ToList();
                foreach (var answerId in inQuestion.answerIds)
                {
                    // Null and negative ids stay in AnswerIds but link no model answer.
                    if (answerId != null && answerId >= 0)
                    {
                        var testAnswer = outTask.TestTask.TestQuestions.SelectMany(q => q.TestAnswers).First(a => a.Answer.Id == answerId);
                        testAnswer.AnsweredValue = outQuestion.Question.Id;
                    }
                }

            }

        }

    }
}
