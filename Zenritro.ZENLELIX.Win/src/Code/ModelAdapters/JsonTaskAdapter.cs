/*
 * Converts a Business.ModelCP2.Task to and from JSON through TaskAdapter. Serializing adapts the
 * task into a TaskWrapper and writes out its Task, while updating and validating first deserialize
 * the JSON into the contract Task. Each call builds its own adapter, so no state is shared between
 * calls.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using JsonTask = Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Task;

namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    public class JsonTaskAdapter
    {
        public TaskData SerializeToJson(Business.ModelCP2.Task task)
        {
            TaskAdapter adapter = new TaskAdapter();
            TaskWrapper wrapper = new TaskWrapper();

            adapter.AdaptIn(task, wrapper);

            return new TaskData
                       {
                           Json = JsonConvert.SerializeObject(wrapper.Task)
                       };
        }

        public void UpdateTaskFromJson(string json, Business.ModelCP2.Task task)
        {
            var jsonTask = JsonConvert.DeserializeObject<JsonTask>(json);

            TaskAdapter adapter = new TaskAdapter();

            adapter.AdaptOut(jsonTask, task);
        }

        public IDictionary<long, string> ValidateTask(string json, Business.ModelCP2.Task task)
        {
            var jsonTask = JsonConvert.DeserializeObject<JsonTask>(json);

            TaskAdapter adapter = new TaskAdapter();
            // The result is a dictionary keyed by long with string values, returned unchanged from
            // TaskAdapter.Validate.
            var result = adapter.Validate(jsonTask, task);
            return result;
        }
    }
}
