using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Lets the student choose the campaign when the test key stands in several campaigns of the repository.
    /// </summary>
    public class SelectCampaign : SelectListForm
    {
        public SelectCampaign() : base("Select the campaign")
        {
        }

        public List<KeyValuePair<long, string>> TestCampaignContainers
        {
            set { Fill(value); }
        }

        public long? SelectedValue
        {
            get { return listBox.SelectedItem == null ? (long?)null : ((KeyValuePair<long, string>)listBox.SelectedItem).Key; }
        }
    }
}
