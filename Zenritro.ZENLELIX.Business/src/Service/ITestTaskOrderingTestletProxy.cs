/*
 * Minimal testlet view used for ordering: its tasks, section number, difficulty, and whether it
 * was shown to the user.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITestTaskOrderingTestletProxy
    {
        IList<ITestTaskOrderingTaskProxy> Tasks { get; }
        int SectionNo { get; }
        int Difficulty { get; }
        bool WasShownToUser { get; }
    }
}
