/*
 * Modal wait dialog with a marquee bar, shown while a BackgroundWorker runs; the caller sets
 * Message and Worker and closes the dialog when the work ends.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win.Service
{
	/// <summary>
	/// Waits while a question to the test server runs on a BackgroundWorker; the worker's owner hides it when done.
	/// With cancelling allowed, its Cancel button cancels the Worker.
	/// </summary>
	public class BatchCheckDialog : Form
	{
		private Label labelMessage;
		private ProgressBar progressBar;
		private Button btnCancel;

		public BatchCheckDialog(bool allowCancel)
		{
			InitializeComponent();
			btnCancel.Visible = allowCancel;
			// Without a control box, the user can close the dialog only with Cancel, and only when
			// that button is shown.
			ControlBox = false;
		}

		public string Message
		{
			get { return labelMessage.Text; }
			set { labelMessage.Text = value; }
		}

		public BackgroundWorker Worker { get; set; }

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// CancelAsync only requests cancellation; the worker's code must check
			// CancellationPending.
			if (Worker != null && Worker.IsBusy)
				Worker.CancelAsync();
			Close();
		}

		private void InitializeComponent()
		{
			labelMessage = new Label();
			progressBar = new ProgressBar();
			btnCancel = new Button();

			SuspendLayout();
			labelMessage.Location = new Point(8, 9);
			labelMessage.Name = "labelMessage";
			labelMessage.Size = new Size(395, 20);
			labelMessage.Text = Resources.MSG_CheckingBatches;
			labelMessage.TextAlign = ContentAlignment.MiddleCenter;
			progressBar.Location = new Point(47, 32);
			progressBar.Name = "progressBar";
			progressBar.Size = new Size(319, 23);
			progressBar.Style = ProgressBarStyle.Marquee;
			btnCancel.Location = new Point(168, 66);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.Text = Resources.MSG_Cancel;
			btnCancel.Click += new EventHandler(btnCancel_Click);
			AutoScaleDimensions = new SizeF(6, 13);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(411, 99);
			Controls.Add(labelMessage);
			Controls.Add(progressBar);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "BatchCheckDialog";
			Text = "";
			ResumeLayout(false);
		}
	}
}
