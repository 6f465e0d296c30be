using System;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    /// <summary>
    /// A web browser that belongs to the window with the given handle.
    /// </summary>
    public class MyWebBrowser : WebBrowser
    {
        private readonly IntPtr ownerHandle;

        public MyWebBrowser(IntPtr ownerHandle)
        {
            this.ownerHandle = ownerHandle;
        }
    }
}
