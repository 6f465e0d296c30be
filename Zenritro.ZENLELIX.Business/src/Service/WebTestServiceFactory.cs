using System.Runtime.CompilerServices;
using System.Threading;
using Zenritro.ZENLELIX.ModelCP2.Constants;

namespace Zenritro.ZENLELIX.Business.Service
{
    /// <summary>
    /// Factory for <see cref="WebTestService"/>
    /// </summary>
    public class WebTestServiceFactory : ITestServiceFactory
    {
        #region [ Constructors ]
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timeout">Timeout in milliseconds.</param>
        /// <param name="urls">Service URL's</param>
        public WebTestServiceFactory(int timeout, params string[] urls)
        {
            _url = urls;
            _timeout = timeout;
        }
        #endregion [ Constructors ]

        #region [ Fields ]
        private string[] _url;
        private int _timeout;
        #endregion [ Fields ]

        #region [ Methods ]

        /// <summary>
        /// Uses the URL provided in the constructor and creates instance of the service wrapper.
        /// </summary>
        /// <returns>
        /// Instance of the service wrapper.
        /// </returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public ITestService CreateInstance()
        {
            LogManager.Debug(NameResolver.ReturnString("Zenritro.ZENLELIX.Business.Service.WebTestServiceFactory.ServiceInstLogMsg"));
            WebTestService service = new WebTestService(this._timeout, this._url);
            return service;
        }
        #endregion
    }
}
