using System;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// The window that starts a test's gadgets: it shows the desktop for them and hears of a gadget that failed.
    /// </summary>
    public interface IGadgetHandler
    {
        void GadgetExceptionHandler(Gadget gadget, Exception ex);

        void ShowDesktop();
    }
}
