/*
 * Form whose designer sets only a 1024×768 client area.
 */
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.Forms
{
    public partial class BackgroundForm : BaseForm
    {
        public BackgroundForm()
        {
            InitializeComponent();
        }
    }
}
