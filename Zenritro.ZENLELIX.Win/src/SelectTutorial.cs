using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.Service.TestSetManager;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Lets the student choose one of the tutorials of the repository.
    /// </summary>
    public class SelectTutorial : SelectListForm
    {
        public SelectTutorial() : base("Select the tutorial")
        {
        }

        public List<KeyValuePair<TestSetIdentifier, string>> Tutorials
        {
            set { Fill(value); }
        }

        public TestSetIdentifier SelectedValue
        {
            get { return listBox.SelectedItem == null ? null : ((KeyValuePair<TestSetIdentifier, string>)listBox.SelectedItem).Key; }
        }
    }
}
