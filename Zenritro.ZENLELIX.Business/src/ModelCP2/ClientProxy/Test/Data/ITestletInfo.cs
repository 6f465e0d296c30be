/*
 * Groups task infos under a named testlet and keeps the original Testlet they belong to.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data
{
    public interface ITestletInfo
    {
        List<ITestTaskInfo> TestTaskInfos { get; set; }
        string Name { get; set; }
        Testlet OriginalTestlet { get; set; }
    }
}
