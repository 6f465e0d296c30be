/*
 * Converts a task between the business model task and the contract task held in a TaskWrapper by
 * handing the work to a list of part adapters chosen from the test task's type. Every list starts
 * with the parameters and resource adapters and then adds one question/answer pair. AdaptIn first
 * gives the wrapper a new contract task that carries only the id, then runs the adapters in list
 * order so each one fills in its own part. AdaptOut runs the same kind of list over an existing
 * business task.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    internal class TaskAdapter : ITaskAdapter, IValidatable
    {
        /// <summary>
        /// Builds a new list on every call, so no adapter state is shared between calls. Link types
        /// get the link pair, the two complete types get CompleteTaskQuestionAdapter with the
        /// generic AnswerAdapter, and image maps get the picture map pair. Any other type falls to
        /// the default QuestionAdapter and AnswerAdapter. inTask.TestTask must be non-null.
        /// </summary>
        private static List<ITaskAdapter> GetTaskAdapters(Business.ModelCP2.Task inTask) {
            var res = new List<ITaskAdapter>() { new ParametersAdapter(), new ResourceAdapter() };

            switch (inTask.TestTask.Type) {
                case Business.ModelCP2.TestTaskType.LinkTerm:
                case Business.ModelCP2.TestTaskType.LinkToText:
                    res.Add(new LinkQuestionAdapter());
                    res.Add(new LinkAnswerAdapter());
                    break;
                case Business.ModelCP2.TestTaskType.CompleteText:
                case Business.ModelCP2.TestTaskType.CompleteSentences:
                    res.Add(new CompleteTaskQuestionAdapter());
                    res.Add(new AnswerAdapter());
                    break;
                case Business.ModelCP2.TestTaskType.ImageMap:
                    res.Add(new PictureMapQuestionAdapter());
                    res.Add(new PictureMapAnswerAdapter());
                    break;
                default:
                    res.Add(new QuestionAdapter());
                    res.Add(new AnswerAdapter());
                    break;
            }
            return res;
        }

        public void AdaptIn(Business.ModelCP2.Task inTask, TaskWrapper outTask) {
            // Replaces whatever contract task the wrapper held before, and the adapters below
            // write onto this new object.
            outTask.Task = new Business.ModelAdapters.Contract.Task() { id = inTask.Id };
            // get all adapters by    Type
            var adapters = GetTaskAdapters(inTask);
            // adapt with each adapter
            foreach (var adapter in adapters) {
                adapter.AdaptIn(inTask, outTask);
            }
        }

        public void AdaptOut(Business.ModelAdapters.Contract.Task inTask,Business.ModelCP2.Task outTask) {
            // The adapter set is chosen from the business task's type, not from the contract task.
            var adapters = GetTaskAdapters(outTask);
            // adapt with each adapter
            foreach (var adapter in adapters) {
                adapter.AdaptOut(inTask,outTask);
            }
        }

        public IDictionary<Int64, string> Validate(Business.ModelAdapters.Contract.Task inTask, Business.ModelCP2.Task task) {
            GetTaskAdapters(task);
            // Validation is handed to AnswerAdapter whatever the task type is.
            var answerAdapter = new AnswerAdapter();
            return answerAdapter.Validate(inTask, task);
        }
    }
}
