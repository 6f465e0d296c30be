/*
 * Base dialog that lists key/value pairs and closes with OK or Cancel; subclasses call Fill and
 * read the chosen pair from listBox.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Win.Properties;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Base of the selection dialogs of the welcome screen: a list of named items, OK and Cancel.
    /// </summary>
    public class SelectListForm : BaseForm
    {
        /// <summary>
        /// DisplayMember Value makes each KeyValuePair show its string, while the whole pair stays
        /// the list item.
        /// </summary>
        protected readonly ListBox listBox = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Value", IntegralHeight = false };

        public SelectListForm(string title)
        {
            Button ok = new Button { Text = Resources.MSG_OK, DialogResult = DialogResult.OK, Dock = DockStyle.Right, Width = 120 };
            Button cancel = new Button { Text = Resources.MSG_Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right, Width = 120 };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(6) };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            listBox.Font = new Font("Tahoma", 12F);
            // A double-click confirms like OK, but only when an item is selected.
            listBox.DoubleClick += (sender, e) => { if (listBox.SelectedItem != null) ok.PerformClick(); };
            Controls.Add(listBox);
            // Because it is added after the list, the button panel is docked first and takes the
            // bottom strip, so the filled list gets the rest.
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = title;
            ClientSize = new Size(480, 320);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
        }

        /// <summary>
        /// Replaces all items and selects the first, so OK starts with a choice; an empty sequence
        /// leaves nothing selected.
        /// </summary>
        protected void Fill<T>(IEnumerable<KeyValuePair<T, string>> items)
        {
            listBox.Items.Clear();
            foreach (KeyValuePair<T, string> item in items)
                listBox.Items.Add(item);
            if (listBox.Items.Count > 0)
                listBox.SelectedIndex = 0;
        }
    }
}
