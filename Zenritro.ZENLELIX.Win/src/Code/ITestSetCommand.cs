namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// One step of the student's run, executed by the <see cref="ICommandContext"/> in the order of its queue.
    /// </summary>
    public interface ITestSetCommand
    {
        void Execute(ICommandContext context);
    }
}
