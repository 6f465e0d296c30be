using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
using Task = Zenritro.ZENLELIX.Business.ModelCP2.Task;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Tells the script task the kind of the task and of its answers.
    /// </summary>
    internal class ParametersAdapter : ITaskAdapter
    {
        public void AdaptIn(Task inTask, TaskWrapper outTask)
        {
            var testQuestions = inTask.TestTask.TestQuestions;
            outTask.Task.parameters = new Parameters
            {
                type = (int)inTask.TestTask.Type,
                subtype = testQuestions.Count > 0 && testQuestions[0].TestAnswers.Count > 0 ? (int)testQuestions[0].TestAnswers[0].TestAnswerType : 0
            };
        }

        public void AdaptOut(Business.ModelAdapters.Contract.Task inTask, Task outTask)
        {
        }
    }
}
