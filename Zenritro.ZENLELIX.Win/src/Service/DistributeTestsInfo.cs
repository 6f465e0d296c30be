/*
 * Read-only report dialog with a message line above a scrollable, unwrapped log box; its OK button
 * is both the accept and the cancel button, so Enter and Escape both close it with OK.
 */
using System.Drawing;
using System.Windows.Forms;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win.Service
{
	/// <summary>
	/// Shows the outcome of distributing the test sets to the test stations: the counts and the log.
	/// </summary>
	public class DistributeTestsInfo : Form
	{
		private Label labelMessage;
		private TextBox tbLog;
		private Button btnOK;

		public DistributeTestsInfo(string message, string text)
		{
			InitializeComponent();
			labelMessage.Text = message;
			tbLog.Text = text;
			Text = Resources.MSG_ConfirmDistributeTests_Title;
		}

		private void InitializeComponent()
		{
			labelMessage = new Label();
			tbLog = new TextBox();
			btnOK = new Button();

			SuspendLayout();
			labelMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			labelMessage.Location = new Point(12, 9);
			labelMessage.Name = "labelMessage";
			labelMessage.Size = new Size(500, 20);
			tbLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tbLog.Location = new Point(12, 32);
			tbLog.Multiline = true;
			tbLog.Name = "tbLog";
			tbLog.ReadOnly = true;
			tbLog.ScrollBars = ScrollBars.Both;
			tbLog.Size = new Size(500, 250);
			tbLog.WordWrap = false;
			btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(437, 291);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 23);
			btnOK.Text = Resources.MSG_OK;
			AcceptButton = btnOK;
			CancelButton = btnOK;
			AutoScaleDimensions = new SizeF(6, 13);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(524, 326);
			Controls.Add(labelMessage);
			Controls.Add(tbLog);
			Controls.Add(btnOK);
			MinimizeBox = false;
			Name = "TestsInfo";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
