/*
 * Minimal test view used for ordering, exposing only its testlets.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.Service
{
    public interface ITestTaskOrderingTestProxy
    {
        List<ITestTaskOrderingTestletProxy> Testlets { get; }
    }
}
