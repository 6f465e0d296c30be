/*
 * Batch picker that starts empty, gets its list through Batches, and adds a checkbox, checked by
 * default, for deleting the existing test sets.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win.Service
{
	/// <summary>
	/// Offers the batches not yet in the repository when the administrator's station opens, with the choice
	/// to delete the existing test sets.
	/// </summary>
	public class BatchSelector : BatchSelectorSimple
	{
		private CheckBox cbxDeleteExistingTestSets;

		/// <summary>
		/// The base gets an empty array; the Batches setter fills the list later.
		/// </summary>
		public BatchSelector()
			: base(new GetBatchListForSchoolClient_Result[0])
		{
			cbxDeleteExistingTestSets = new CheckBox();
			cbxDeleteExistingTestSets.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			cbxDeleteExistingTestSets.Checked = true;
			cbxDeleteExistingTestSets.Location = new Point(12, 182);
			cbxDeleteExistingTestSets.Name = "cbxDeleteExistingTestSets";
			cbxDeleteExistingTestSets.Size = new Size(400, 24);
			cbxDeleteExistingTestSets.TabIndex = 1;
			cbxDeleteExistingTestSets.Text = Resources.BatchSelector_DeleteExisting;
			Controls.Add(cbxDeleteExistingTestSets);
		}

		/// <summary>
		/// Write-only: it replaces all items and selects the first, and a null list throws at
		/// ToArray.
		/// </summary>
		public List<GetBatchListForSchoolClient_Result> Batches
		{
			set
			{
				listBatches.Items.Clear();
				listBatches.Items.AddRange(value.ToArray());
				if (listBatches.Items.Count > 0)
					listBatches.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Read after the dialog closes to decide whether the existing test sets are deleted.
		/// </summary>
		public bool DeleteExistingTestsets
		{
			get { return cbxDeleteExistingTestSets.Checked; }
		}
	}
}
