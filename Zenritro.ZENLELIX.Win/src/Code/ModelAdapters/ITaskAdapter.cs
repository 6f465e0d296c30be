namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// One part of the conversion between a task of the model and the task that a script task reads and writes as JSON.
    /// </summary>
    internal interface ITaskAdapter
    {
        void AdaptIn(Business.ModelCP2.Task inTask, TaskWrapper outTask);

        void AdaptOut(Business.ModelAdapters.Contract.Task inTask, Business.ModelCP2.Task outTask);
    }
}
