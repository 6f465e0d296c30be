/*
 * Builds in-memory test data whose objects point to each other in both directions, because the
 * serialization and manager tests check that these back references survive a round trip. TestSet
 * wraps one Test; Test chains Test, Testlet and TestTask and adds question 21, worth 4 points,
 * with four check-box answers numbered 31 to 34. Question and AddAnswer register each new object
 * in its parent's list, so tests can add more items to any task. FirstQuestion reads back the
 * first question of the first task.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Tests.Business
{
    /// <summary>
    /// A small test set as the test server sends it: one test, one task with a question of four check boxes.
    /// </summary>
    internal static class Sample
    {
        /// <summary>
        /// TestKey and StudentKey together give the encryption key of the serialized set, so
        /// another student key does not open it.
        /// </summary>
        public const string TestKey = "ABCDE";
        public const string StudentKey = "STUDENT1";
        /// <summary>
        /// CampaignId also names the repository folder that the set is saved under.
        /// </summary>
        public const long CampaignId = 7;
        /// <summary>
        /// After a round trip, ResourcePost.Id is compared with this value.
        /// </summary>
        public const long ResourceId = 41;
        public const string QuestionText = "Which numbers are prime?";

        public static TestSet TestSet(string testKey = TestKey)
        {
            var testSet = new TestSet
            {
                Guid = Guid.NewGuid(),
                TestKey = testKey,
                StudentKey = StudentKey,
                TestCampaignContainerId = CampaignId,
                TestCampaignContainerName = "Spring",
                TestName = "Mathematics",
                Student = new Person { LastName = "Novak", FirstName = "Jan" },
                Class = "5A",
                School = "Main School",
                SchoolYear = 2024,
                CategoryGroupType = CategoryGroupType.Povinny,
                ResourcesPassword = "resources-password",
                Campaign = new TestCampaign { Name = "Spring", DateStarted = new DateTime(2024, 3, 1), DateEnded = new DateTime(2024, 6, 30) }
            };
            // The test always uses OnlyCorrectAnswer, and its TestSet is set so that the set and
            // its test point at each other.
            Test test = Test(EvaluationType.OnlyCorrectAnswer);
            test.TestSet = testSet;
            testSet.Tests.Add(test);
            return testSet;
        }

        public static Test Test(EvaluationType evaluationType, TestTaskType taskType = TestTaskType.Basic)
        {
            var test = new Test { Guid = Guid.NewGuid(), Name = "Primes", TestType = TestType.Test, Duration = TimeSpan.FromMinutes(30), EvaluationType = evaluationType };
            // Test and Testlet reference each other, and the TestTask below points back to the
            // testlet, so every level can reach the test and its EvaluationType.
            var testlet = new Testlet { Guid = Guid.NewGuid(), Duration = TimeSpan.FromMinutes(30), Test = test };
            test.Testlet = testlet;
            var testTask = new TestTask
            {
                Guid = Guid.NewGuid(),
                Type = taskType,
                Task = new Task { TaskId = 11, TaskText = "Choose", ResourcePost = new Resource { ResourceId = ResourceId } },
                Testlet = testlet
            };
            testlet.TestTasks.Add(testTask);
            TestQuestion question = Question(testTask, 21, QuestionText, 4m);
            AddAnswer(question, 31, "2", true, TestAnswerType.CheckBox);
            AddAnswer(question, 32, "3", true, TestAnswerType.CheckBox);
            // The two wrong answers carry distractor values 1 and 3, which set the penalties that
            // the Distractor cases expect.
            AddAnswer(question, 33, "4", false, TestAnswerType.CheckBox, 1);
            AddAnswer(question, 34, "9", false, TestAnswerType.CheckBox, 3);
            return test;
        }

        public static TestQuestion Question(TestTask testTask, long id, string text, decimal points)
        {
            // PointsPositive is the full score of the question. The id becomes
            // Question.QuestionId, the value that linked answers refer to.
            var question = new TestQuestion { Guid = Guid.NewGuid(), PointsPositive = points, TestTask = testTask, Question = new Question { QuestionId = id, QuestionText = text } };
            testTask.TestQuestions.Add(question);
            return question;
        }

        /// <summary>
        /// distractor defaults to 0, so correct answers carry none. The answer is returned so a
        /// caller can set AnsweredValue in the same expression.
        /// </summary>
        public static TestAnswer AddAnswer(TestQuestion question, long id, string text, bool isCorrect, TestAnswerType type, int distractor = 0)
        {
            var testAnswer = new TestAnswer
            {
                Guid = Guid.NewGuid(),
                TestAnswerType = type,
                TestQuestion = question,
                Answer = new Answer { TestAnswerId = id, AnswerText = text, IsCorrect = isCorrect, Distractor = distractor }
            };
            question.TestAnswers.Add(testAnswer);
            return testAnswer;
        }

        public static TestQuestion FirstQuestion(Test test)
        {
            return test.Testlet.TestTasks[0].TestQuestions[0];
        }
    }
}
