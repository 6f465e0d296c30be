/*
 * Builds an ordering algorithm for a given test view, and a code parser.
 */
namespace Zenritro.ZENLELIX.Business.Service
{
    public interface IOpenTaskOrderingFactory
    {
        IOpenTaskOrderingAlgorithm GetOpenTaskOrderingAlgorithm(ITestTaskOrderingTestProxy test);

        IOpenTaskCodeParser GetOpenTaskCodeParser();
    }
}
