/*
 * Shows a small fixed dialog with a progress bar between two centered labels, and its properties
 * read and write those controls directly. The bar starts in Marquee style, and with the control
 * box turned off the caller must close the form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zenritro.ZENLELIX.Win.Service
{
	public class ProgressForm : Form
	{
		private System.ComponentModel.IContainer components;
		private ProgressBar progressBar;
		private Label labelInfoLower;
		private Label labelInfoUpper;

		public ProgressForm()
		{
			InitializeComponent();
			ControlBox = false;
		}

		public string UpperInfo
		{
			get
			{
				return labelInfoUpper.Text;
			}
			set
			{
				labelInfoUpper.Text = value;
			}
		}

		public string LowerInfo
		{
			get
			{
				return labelInfoLower.Text;
			}
			set
			{
				labelInfoLower.Text = value;
			}				
		}

		public ProgressBarStyle ProgressBarStyle
		{
			get
			{
				return progressBar.Style;
			}
			set
			{
				progressBar.Style = value;
			}
		}

		public int ProgressBarValue
		{
			get
			{
				return progressBar.Value;
			}
			set
			{
				// ProgressBar throws ArgumentOutOfRangeException for values outside its Minimum to
				// Maximum range, which is 0 to 100 unless changed.
				progressBar.Value = value;	
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			progressBar = new ProgressBar();
			labelInfoLower = new Label();
			labelInfoUpper = new Label();

			SuspendLayout();
			// 
			// progressBar
			// 
			progressBar.ImeMode = ImeMode.NoControl;
			progressBar.Location = new Point(47, 32);
			progressBar.Name = "progressBar";
			progressBar.Size = new Size(319, 23);
			progressBar.Style = ProgressBarStyle.Marquee;
			progressBar.TabIndex = 7;
			// 
			// labelInfoLower
			// 
			labelInfoLower.ImeMode = ImeMode.NoControl;
			labelInfoLower.Location = new Point(8, 69);
			labelInfoLower.Name = "labelInfoLower";
			labelInfoLower.Size = new Size(395, 41);
			labelInfoLower.TabIndex = 6;
			labelInfoLower.Text = "";
			labelInfoLower.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// labelInfoUpper
			// 
			labelInfoUpper.ImeMode = ImeMode.NoControl;
			labelInfoUpper.Location = new Point(8, 9);
			labelInfoUpper.Name = "labelInfoUpper";
			labelInfoUpper.Size = new Size(395, 20);
			labelInfoUpper.TabIndex = 5;
			labelInfoUpper.Text = "";
			labelInfoUpper.TextAlign = ContentAlignment.MiddleCenter;
			// 
			// ProgressForm
			// 
			AutoScaleDimensions = new SizeF(6, 13);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(411, 119);
			Controls.Add(progressBar);
			Controls.Add(labelInfoLower);
			Controls.Add(labelInfoUpper);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ProgressForm";
			Text = "";
			ResumeLayout(false);
		}
	}
}
