/*
 * Shows a task resource as a single button; a click raises DownloadClick with this control as
 * sender, and the subscriber does the opening.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Win.UserControls
{
    /// <summary>
    /// A file of a task: a button with the file's name that opens it.
    /// </summary>
    public class DownloadResourceControl : UserControl
    {
        public event EventHandler DownloadClick;

        private Button downloadButton;

        public DownloadResourceControl(Resource resource)
        {
            InitializeComponent();
            // Uses NameText when the resource has no original file name.
            downloadButton.Text = string.IsNullOrEmpty(resource.OriginalFileName) ? resource.NameText : resource.OriginalFileName;
        }

        private void DownloadButton_Click(object sender, EventArgs e)
        {
            // Nothing happens when there is no subscriber.
            if (DownloadClick != null)
            {
                DownloadClick(this, e);
            }
        }

        private void InitializeComponent()
        {
            downloadButton = new Button();
            SuspendLayout();
            downloadButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            downloadButton.Font = new Font("Tahoma", 14F);
            downloadButton.Location = new Point(12, 12);
            downloadButton.Name = "downloadButton";
            downloadButton.Size = new Size(576, 48);
            downloadButton.UseVisualStyleBackColor = true;
            downloadButton.Click += DownloadButton_Click;
            Controls.Add(downloadButton);
            Name = "DownloadResourceControl";
            Size = new Size(600, 150);
            ResumeLayout(false);
        }
    }
}
