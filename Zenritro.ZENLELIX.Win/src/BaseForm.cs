using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Base of the test screens.
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary>
        /// Closes the form; the caller sets the DialogResult first.
        /// </summary>
        public void CloseForm()
        {
            Close();
        }
    }
}
