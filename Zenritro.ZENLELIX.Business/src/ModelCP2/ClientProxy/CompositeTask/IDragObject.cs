/*
 * Exposes, read-only, the test answer an object carries.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    public interface IDragObject
    {
        TestAnswer TestAnswer { get; }
    }
}
