/*
 * Login dialog whose OK handler checks the trimmed login and the hashed password with
 * AppContext.LoginUser; only a successful check sets DialogResult.OK and closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using Resources = Zenritro.ZENLELIX.Win.Properties.Resources;

namespace Zenritro.ZENLELIX.Win.Service
{
	/// <summary>
	/// Logs the administrator in at the test server; a wrong login or password keeps the dialog open.
	/// </summary>
	public class LoginForm : Form
	{
		private Label labelLogin;
		private Label labelPassword;
		private TextBox tbLogin;
		private TextBox tbPassword;
		private Button btnOK;
		private Button btnCancel;

		public LoginForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// OK has no DialogResult, so the form stays open after a failure until this handler closes
		/// it.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			bool logged;
			try
			{
				using (new WaitCursor(this, btnOK, btnCancel))
					logged = AppContext.LoginUser(tbLogin.Text.Trim(), Encryption.HashString(tbPassword.Text));
			}
			catch (Exception ex)
			{
				// A thrown error is logged and shown, and the dialog stays open.
				LogManager.Error("LoginUser", ex);
				AppMessageBox.Show(this, ex.Message, Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (!logged)
			{
				AppMessageBox.Show(this, Resources.MSG_LoginFailed, Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Only the password is cleared and refocused; the login text is kept for another
				// try.
				tbPassword.Text = string.Empty;
				tbPassword.Focus();
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			labelLogin = new Label();
			labelPassword = new Label();
			tbLogin = new TextBox();
			tbPassword = new TextBox();
			btnOK = new Button();
			btnCancel = new Button();

			SuspendLayout();
			labelLogin.Location = new Point(12, 15);
			labelLogin.Size = new Size(90, 20);
			labelLogin.Text = Resources.LoginForm_Login;
			tbLogin.Location = new Point(105, 12);
			tbLogin.Name = "tbLogin";
			tbLogin.Size = new Size(170, 20);
			tbLogin.TabIndex = 0;
			labelPassword.Location = new Point(12, 44);
			labelPassword.Size = new Size(90, 20);
			labelPassword.Text = Resources.LoginForm_Password;
			tbPassword.Location = new Point(105, 41);
			tbPassword.Name = "tbPassword";
			tbPassword.Size = new Size(170, 20);
			tbPassword.TabIndex = 1;
			tbPassword.UseSystemPasswordChar = true;
			btnOK.Location = new Point(119, 75);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(75, 23);
			btnOK.TabIndex = 2;
			btnOK.Text = Resources.MSG_OK;
			btnOK.Click += new EventHandler(btnOK_Click);
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(200, 75);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 3;
			btnCancel.Text = Resources.MSG_Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			AutoScaleDimensions = new SizeF(6, 13);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(287, 110);
			Controls.Add(labelLogin);
			Controls.Add(tbLogin);
			Controls.Add(labelPassword);
			Controls.Add(tbPassword);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "LoginForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = Resources.LoginForm_Title;
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
