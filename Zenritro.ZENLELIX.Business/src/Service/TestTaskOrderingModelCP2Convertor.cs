/*
 * Builds ordering proxies from a test by walking its testlet tree depth-first, parent before
 * children. Each testlet becomes one proxy in a flat list that records its depth, and each of its
 * tasks becomes a task proxy. The test must have a root testlet, and every task needs at least one
 * question with at least one answer, otherwise the walk throws.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Business.Service
{
    internal static class TestTaskOrderingModelCP2Convertor
    {
        public static ITestTaskOrderingTestProxy ConvertTestToTestTaskOrderingTestProxy(Test test)
        {
            // A null test.Testlet throws NullReferenceException inside HandleTestlet.
            return new TestTaskOrderingTestProxy
            {
                Testlets = HandleTestlet(test.Testlet, 0),
            };
        }

        private static List<ITestTaskOrderingTestletProxy> HandleTestlet(Testlet testlet, int nesting)
        {
            List<ITestTaskOrderingTestletProxy> tasks = new List<ITestTaskOrderingTestletProxy>();
            // The parent is added before its children, giving pre-order. For example, root R with
            // children A (which has child A1) and B gives R(0), A(1), A1(2), B(1).
            tasks.Add(ConvertTestlet(nesting, testlet));

            foreach (Testlet subTestlet in testlet.Testlets)
            {
                tasks.AddRange(HandleTestlet(subTestlet, nesting + 1));
            }
            return tasks;
        }

        private static ITestTaskOrderingTestletProxy ConvertTestlet(int nesting, Testlet testlet)
        {
            var result = new TestTaskOrderingTestletProxy()
            {
                SectionNo = nesting,
                Difficulty = testlet.Difficulity,
                WasShownToUser = testlet.ShowOn != null,
                Tasks = new List<ITestTaskOrderingTaskProxy>()
            };

            foreach (TestTask testTask in testlet.TestTasks)
            {
                result.Tasks.Add(ConvertTestTask(testTask));
            }

            return result;
        }

        private static ITestTaskOrderingTaskProxy ConvertTestTask(TestTask task)
        {
            return new TestTaskOrderingTaskProxy()
            {
                TaskType = task.Type,
                AnswerType = task.TestQuestions[0].TestAnswers[0].TestAnswerType,
                TestTaskGuid = task.Guid
            };
        }
    }
}
