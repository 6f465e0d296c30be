/*
 * Carries out the command only by asking the given context to show its results.
 */
namespace Zenritro.ZENLELIX.Win.Code.TestSetCommand {
    internal class SaveAndSendTestSetCommand : ITestSetCommand {

        public void Execute(ICommandContext context)
        {
            context.ShowResults();
        }
    }
}
