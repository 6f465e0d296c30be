/*
 * Searches a TestSet depth-first for the TestTask whose Task carries a given Id, starting from
 * each test's root testlet.
 */
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    static class TestCustomProcessor
    {
        public static void SetAnswers(TestSet testSet, ResourceList testModelResources)
        {
        }

        private static TestTask FindTask(TestSet testSet, int taskId)
        {
            // Tests are searched in order and the first match wins; null means no test holds a
            // task with that Id.
            foreach (Test test in testSet.Tests)
            {
                var testlet = test.Testlet;

                var targetTask = FindTask(testlet, taskId);

                if (targetTask != null)
                    return targetTask;
            }

            return null;
        }

        private static TestTask FindTask(Testlet testlet, int taskId)
        {
            // A testlet's own tasks are checked before its nested testlets, and entries without a
            // Task are passed over.
            foreach (TestTask oTestTask in testlet.TestTasks)
            {
                if (oTestTask.Task != null && oTestTask.Task.Id == taskId)
                {
                    return oTestTask;
                }
            }

            foreach (Testlet oTestlet in testlet.Testlets)
            {
                var result = FindTask(oTestlet, taskId);
                if (result != null)
                    return result;
            }

            return null;
        }
    }
}
