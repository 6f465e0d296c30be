/*
 * Checks how a question scores the marks stored in its answers. Each case builds a question
 * through Sample, sets AnsweredValue on chosen answers, calls EvaluateQuestionPoints and then
 * reads QuestionPoints, so the evaluation must run before the points are read. Choice, text and
 * linked answers are covered under the evaluation types of the test. The last test turns grades
 * into text and back with the two grade services.
 */
using System;
using Xunit;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Tests.Business
{
    public class EvaluationTests
    {
        // The sample question is worth 4 points: answers 0 and 1 are correct, 2 and 3 are wrong (distractors 1 and 3).
        [Theory]
        [InlineData(EvaluationType.OnlyCorrectAnswer, new[] { 0, 1 }, 4)]
        [InlineData(EvaluationType.OnlyCorrectAnswer, new[] { 0 }, 0)]
        [InlineData(EvaluationType.RelativeSubstractPoints, new[] { 0 }, 2)]
        [InlineData(EvaluationType.RelativeSubstractPoints, new[] { 0, 1, 2 }, 2)]
        [InlineData(EvaluationType.RelativeSubstractPoints, new[] { 2, 3 }, 0)]
        [InlineData(EvaluationType.Distractor, new[] { 0, 2 }, 1)]
        [InlineData(EvaluationType.Distractor, new[] { 3 }, -3)]
        public void ChoiceQuestionEarnsThePointsOfItsEvaluation(EvaluationType evaluationType, int[] marked, int expected)
        {
            // Each case gets a fresh test, so marks never carry over between cases. The
            // expectations fit 2 points per correct mark (4 points over 2 correct answers). Under
            // RelativeSubstractPoints each wrong mark takes 2 back without going below zero, so
            // marks 0,1,2 give 2 and marks 2,3 give 0 rather than -4. Under Distractor a wrong
            // mark takes its distractor value, so 0,2 gives 2-1 = 1 and 3 alone gives -3.
            TestQuestion question = Sample.FirstQuestion(Sample.Test(evaluationType));
            foreach (int index in marked)
            {
                // For check boxes AnsweredValue holds a bool, and the marked indexes follow the
                // order in which Sample added the answers.
                question.TestAnswers[index].AnsweredValue = true;
            }

            question.EvaluateQuestionPoints();

            Assert.Equal(expected, question.QuestionPoints);
        }

        [Theory]
        [InlineData("prague", 2)]
        [InlineData("Paris", 0)]
        public void TextAnswerCountsWhenItIsOneOfTheCorrectTexts(string typed, int expected)
        {
            Test test = Sample.Test(EvaluationType.OnlyCorrectAnswer);
            TestQuestion question = Sample.Question(test.Testlet.TestTasks[0], 22, "Capital?", 2m);
            // The correct text lists alternatives separated by '|'. Typing "prague" is expected to
            // earn the 2 points, so matching ignores case, while a text outside the list earns
            // nothing.
            Sample.AddAnswer(question, 35, "Praha|Prague", true, TestAnswerType.TextBox).AnsweredValue = typed;

            question.EvaluateQuestionPoints();

            Assert.Equal(expected, question.QuestionPoints);
        }

        [Theory]
        [InlineData(EvaluationType.OnlyCorrectAnswer, 21L, 2)]
        [InlineData(EvaluationType.OnlyCorrectAnswer, 22L, 0)]
        [InlineData(EvaluationType.RelativeSubstractPoints, 22L, 0)]
        [InlineData(EvaluationType.Distractor, 21L, 2)]
        public void LinkedAnswerCountsForTheQuestionItBelongsTo(EvaluationType evaluationType, long linkedTo, int expected)
        {
            // Both questions share one LinkTerm task, so an item can be linked to either.
            // AnsweredValue holds the QuestionId, as a long, that the item was linked to.
            var testTask = new TestTask { Type = TestTaskType.LinkTerm, Testlet = new Testlet { Test = new Test { EvaluationType = evaluationType } } };
            TestQuestion first = Sample.Question(testTask, 21, "Dog", 2m);
            TestQuestion second = Sample.Question(testTask, 22, "Cat", 2m);
            // Linking to 21, the id of its own question, earns the 2 points; linking to 22 earns
            // 0.
            Sample.AddAnswer(first, 31, "barks", true, TestAnswerType.Item).AnsweredValue = linkedTo;
            Sample.AddAnswer(second, 32, "meows", true, TestAnswerType.Item).AnsweredValue = 22L;

            // Only the first question is evaluated; the second question's answer just fills the
            // task with another linkable item.
            first.EvaluateQuestionPoints();

            Assert.Equal(expected, first.QuestionPoints);
        }

        [Fact]
        public void GradeServiceConvertsGradesBothWays()
        {
            // Passing true gives the service that writes grades as text, and the default gives the
            // numeric one that writes "5" for 5.
            IGradeService withText = GradeServiceFactory.Factory().GetGradeService(true);
            IGradeService plain = GradeServiceFactory.Factory().GetGradeService();

            Assert.Equal(5, withText.TextToValue(withText.ValueToText(5)));
            Assert.Equal("5", plain.ValueToText(5));
            Assert.Equal(3, plain.TextToValue("3"));
            // InstallationGrade is left out of the value list but included when GetGrades is
            // called with true.
            Assert.DoesNotContain(GradeService.InstallationGrade, withText.GetGradeValues());
            Assert.True(withText.GetGrades(true).ContainsKey(GradeService.InstallationGrade));
            Assert.False(plain.IsValidGrade(99));
            // The text service rejects a bare number, and a value outside the grades, such as 99,
            // is invalid and cannot be written.
            Assert.Throws<ArgumentException>(() => withText.TextToValue("5"));
            Assert.Throws<ArgumentOutOfRangeException>(() => plain.ValueToText(99));
        }
    }
}
