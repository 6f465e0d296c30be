/*
 * Lets callers enable visual styles and exit the application through an interface; ApplicationExit
 * disposes the form before calling Application.Exit.
 */
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Business.Helpers.SystemAbstraction.ApplicationHelper
{
    public class WindowsApplicationHelper : IApplicationHelper
    {
        public void EnableVisualStyles()
        {
            Application.EnableVisualStyles();
        }

        public void ApplicationExit(IControlFormHelper form, bool disposing)
        {
            form.DisposeBase(disposing);
            Application.Exit();
        }
    }
}
