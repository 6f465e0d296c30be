namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    /// <summary>
    /// Holds the task that the adapters build for a script task.
    /// </summary>
    internal class TaskWrapper
    {
        public Business.ModelAdapters.Contract.Task Task { get; set; }
    }
}
