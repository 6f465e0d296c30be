/*
 * Dialog that lists batches from the given array with the first one preselected; after OK the
 * caller reads SelectedBatch, which is null when the array was empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win.Service
{
	/// <summary>
	/// Lets the administrator pick one of the batches the test server offers to the school.
	/// </summary>
	public class BatchSelectorSimple : Form
	{
		protected ListBox listBatches;
		protected Button btnOK;
		protected Button btnCancel;

		public BatchSelectorSimple(GetBatchListForSchoolClient_Result[] batches)
		{
			InitializeComponent();
			listBatches.Items.AddRange(batches);
			if (listBatches.Items.Count > 0)
				listBatches.SelectedIndex = 0;
		}

		public GetBatchListForSchoolClient_Result SelectedBatch
		{
			get { return (GetBatchListForSchoolClient_Result)listBatches.SelectedItem; }
		}

		/// <summary>
		/// Shows each batch as its container name followed by its start and end dates, in the
		/// culture's short date pattern, inside parentheses and joined by a dash.
		/// </summary>
		private void listBatches_Format(object sender, ListControlConvertEventArgs e)
		{
			var batch = (GetBatchListForSchoolClient_Result)e.ListItem;
			e.Value = string.Format("{0} ({1:d} - {2:d})", batch.TestCampaignContainerName, batch.TestCampaignContainerStartDate, batch.TestCampaignContainerEndDate);
		}

		private void InitializeComponent()
		{
			listBatches = new ListBox();
			btnOK = new Button();
			btnCancel = new Button();

			SuspendLayout();
			listBatches.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listBatches.FormattingEnabled = true;
			listBatches.Location = new Point(12, 12);
			listBatches.Name = "listBatches";
			listBatches.Size = new Size(400, 160);
			listBatches.TabIndex = 0;
			listBatches.Format += new ListControlConvertEventHandler(listBatches_Format);
			listBatches.DoubleClick += delegate { btnOK.PerformClick(); };
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(256, 212);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 23);
			btnOK.TabIndex = 2;
			btnOK.Text = Resources.MSG_OK;
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(337, 212);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 3;
			btnCancel.Text = Resources.MSG_Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			AutoScaleDimensions = new SizeF(6, 13);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(424, 247);
			Controls.Add(listBatches);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "BatchSelectorSimple";
			StartPosition = FormStartPosition.CenterParent;
			Text = Resources.MSG_ConfirmDownloadBatch_Title;
			ResumeLayout(false);
		}
	}
}
