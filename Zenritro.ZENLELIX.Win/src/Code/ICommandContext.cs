using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// The student's run: the queue of the commands still to execute and what they share.
    /// </summary>
    public interface ICommandContext
    {
        Queue<ITestSetCommand> TestSetCommands { get; }

        IList<ITestProxy> TestProxies { get; }

        void EnableWindowedRun();

        void DisableWindowedRun();

        void CalculateResults(TestSet testSet);

        void ShowResults();

        void ExitApplication();
    }
}
