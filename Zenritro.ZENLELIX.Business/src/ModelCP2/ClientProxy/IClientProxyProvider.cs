/*
 * Creates an ITestProxy for a ModelCP2 Test, named in full because a plain Test here resolves to
 * the ClientProxy.Test namespace.
 */
using NLog;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;


namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy
{
    public interface IClientProxyProvider
    {
        ITestProxy CreateTestProxy(Zenritro.ZENLELIX.Business.ModelCP2.Test test);
    }

}
