/*
 * Creates the client proxy for a model test by wrapping it in a new TestProxy; a null test gives
 * null instead of a proxy, so callers can get null back.
 */
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy {
    /// <summary>
    /// Simple implementation of client proxy provider
    /// </summary>
    public class ClientProxyProvider : IClientProxyProvider {
        #region IClientProxyProvider Members

        public ITestProxy CreateTestProxy(ModelCP2.Test test) {
            if (test == null) return null;
            return new TestProxy(test);
        }

        #endregion
    }
}
