/*
 * Shows one open question: its HTML in a WebBrowser, then an answer area that fits the task's
 * variant, which is a text box, a file chooser or an answer code for a QR sheet. The constructor
 * loads the page and builds the variant's controls. Once DocumentCompleted has measured the page,
 * ResizeContent stacks the browser, the code label and the answer panel and raises
 * ComponentHeightUpdated; ResizeWidth repeats this only after that point. The file also holds
 * QuestionAdapter, which copies a task's questions into contract questions, and a subclass that
 * adds answer ids.
 */
namespace Zenritro.ZENLELIX.Win.UserControls {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Open;
	using Zenritro.ZENLELIX.Win.Code;
	using Zenritro.ZENLELIX.Win.Controls;
	
	public class OpenAnswer : UserControl, IResizableComponent, IAnswerableComponent, IValidatedComponents {
		private IOpen openTaskData;
		
		private EventHandler answered;
		
		/// <summary>
		/// Add and remove swap the delegate with CompareExchange and retry when another thread
		/// changed the field between the read and the swap.
		/// </summary>
		public event EventHandler Answered {
			add {
				EventHandler h = this.answered;
				EventHandler h2;
				do {
					h2 = h;
					EventHandler value2 = (EventHandler) Delegate.Combine(h2, value);
					h = Interlocked.CompareExchange<EventHandler>(ref this.answered, value2, h2);
				} while (h != h2);
			}
			remove {
				EventHandler h = this.answered;
				EventHandler h2;
				do {
					h2 = h;
					EventHandler value2 = (EventHandler) Delegate.Remove(h2, value);
					h = Interlocked.CompareExchange<EventHandler>(ref this.answered, value2, h2);
				} while (h != h2);
			}
		}
		
		/// <summary>
		/// Only the text variant pushes its answer here; an attachment is stored when it is picked
		/// and a QR sheet is marked answered at setup, so the result is always true.
		/// </summary>
		public bool UpdateAnswers() {
			switch (this.openTaskData.Variant) {	
					case OpenTaskVariant.MultilineText:
						this.textBoxComponent.UpdateAnswers();
						break;
						
					case OpenTaskVariant.Attachment:
						break;
						
					case OpenTaskVariant.QRSheet:
						break;
			}
			return true;
		}
		
		private EventHandler componentHeightUpdated;
		
		/// <summary>
		/// Raised with null event args each time ResizeContent sets a new height.
		/// </summary>
		public event EventHandler ComponentHeightUpdated {
			add {
				EventHandler h = this.componentHeightUpdated;
				EventHandler h2;
				do {
					h2 = h;
					EventHandler value2 = (EventHandler) Delegate.Combine(h2, value);
					h = Interlocked.CompareExchange<EventHandler>(ref this.componentHeightUpdated, value2, h2);
				} while (h != h2);
			}
			remove {
				EventHandler h = this.componentHeightUpdated;
				EventHandler h2;
				do {
					h2 = h;
					EventHandler value2 = (EventHandler) Delegate.Remove(h2, value);
					h = Interlocked.CompareExchange<EventHandler>(ref this.componentHeightUpdated, value2, h2);
				} while (h != h2);
			}
		}
		
		public OpenAnswer(IOpen openTaskData) {
			this.InitializeComponent();
			this.openTaskData = openTaskData;
			// The same resource string becomes the page's CSS background, so the browser and the
			// panels share one color.
			Color d = ColorTranslator.FromHtml(Properties.Resources.UI_TestFlowPanel_ColorCode);
			this.BackColor = d;
			this.answerContainerPanel.BackColor = d;
			this.fileUploadPanel.BackColor = d;
			this.answerTextBoxPanel.BackColor = d;
			// Hooked before LoadContent assigns DocumentText, so the completion that follows the
			// assignment is not missed.
			this.wbQuestionText.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.WbQuestionText_DocumentCompleted);
			this.LoadContent();
		}
		
		/// <summary>
		/// Stays false until the page has been measured; until then ResizeWidth does nothing.
		/// </summary>
		bool documentLoaded;
		
		TextBoxComponent textBoxComponent;
		
		/// <summary>
		/// The browser has no scroll bars, so it is grown to the body's scroll height; without a
		/// body it keeps its current size.
		/// </summary>
		void WbQuestionText_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
			Size size;
			if (this.wbQuestionText.Document != null && this.wbQuestionText.Document.Body != null) {
				Rectangle scrollRectangle = this.wbQuestionText.Document.Body.ScrollRectangle;
				size = new Size(scrollRectangle.Width, this.wbQuestionText.Document.Body.ScrollRectangle.Height);
			} else {
				size = new Size(this.wbQuestionText.Width, this.wbQuestionText.Height);
			}
			this.wbQuestionText.Height = size.Height;
			this.wbQuestionText.Width = this.Width - 6;
			this.wbQuestionText.Invalidate();
			// Moves the label and the answer panel below the browser by adding its height to their
			// current Y; with the designer's label at Y 0 and a 300-pixel page, the label lands at
			// Y 301.
			this.openTaskCodeLabel.Location = new System.Drawing.Point(3, this.openTaskCodeLabel.Location.Y + this.wbQuestionText.Height + 1);
			this.answerContainerPanel.Location = new System.Drawing.Point(3, this.answerContainerPanel.Location.Y + this.wbQuestionText.Height + this.openTaskCodeLabel.Height);
			this.documentLoaded = true;
			this.ResizeContent(this.Width - 6);
		}
		
		void LoadContent() {
			// Doubled braces keep the CSS braces intact through string.Format; {0} is the
			// background color, and {1} is the question HTML, placed in the body as markup.
			this.wbQuestionText.DocumentText = string.Format((@"
<!DOCTYPE html>
<html style=""height: 100%"">
<head>
<style>
	body {{
		font-family: 'Source Sans Pro',sans-serif;
		font-weight: 400;
		/* color */
		color: #ffffff;
		font-size: 14px;
		line-height: 24px;
		/* background-color */
		background-color: {0};
		word-wrap: break-word;
	}}
</style>
</head>
<body>
{1}
</body>
</html>")
					, Zenritro.ZENLELIX.Win.Properties.Resources.UI_TestFlowPanel_ColorCode, this.openTaskData.QuestionText);
			// Any other variant shows only the question.
			switch (this.openTaskData.Variant) {
					default:
						return;
						
					case OpenTaskVariant.MultilineText:
						this.InitTextVariant();
						return;
						
					case OpenTaskVariant.Attachment:
						this.InitUploadVariant();
						return;
						
					case OpenTaskVariant.QRSheet:
						this.InitQrCodeVariant();
						return;
			}
		}
		
		/// <summary>
		/// Setting Dock makes the text component fill textBoxPanel, which overrides the location
		/// given above; the panel gets half the primary screen's working height, for example 520 of
		/// 1040.
		/// </summary>
		void InitTextVariant() {
			this.textBoxComponent = new TextBoxComponent(this.openTaskData, true) {
				Parent = this.textBoxPanel,
				Anchor = AnchorStyles.Top | AnchorStyles.Left,
				Location = new Point(12, 12),
				Margin = new Padding(12, 12, 12, 4),
				TabIndex = 1
			};
			this.textBoxComponent.Answered += new EventHandler(this.TextBoxComponent_Answered);
			this.textBoxComponent.Dock = DockStyle.Fill;
			this.openTaskCodeLabel.Text = "";
			this.openTaskCodeLabel.Visible = false;
			this.answerTextBoxPanel.Visible = true;
			this.answerTextBoxPanel.Height = (int) (Screen.PrimaryScreen.WorkingArea.Height * 0.5);
		}
		
		/// <summary>
		/// Re-raises the component's Answered event with its original sender.
		/// </summary>
		void TextBoxComponent_Answered(object sender, EventArgs e) {
			this.answered(sender, e);
		}
		
		/// <summary>
		/// Shows the stored attachment name if there is one, together with the formatted answer
		/// code.
		/// </summary>
		void InitUploadVariant() {
			string attachmentName = this.openTaskData.AttachmentName;
			if (!string.IsNullOrEmpty(attachmentName)) {
				this.selectedFilePathTextBox.Text = attachmentName;
			}
			this.fileUploadPanel.Visible = true;
			this.openTaskCodeLabel.Text = string.Format(Zenritro.ZENLELIX.Win.Properties.Resources.OpenAnswer_CodeFormatted, this.openTaskData.OpenAnswerCode);
			this.openTaskCodeLabel.Visible = true;
		}
		
		/// <summary>
		/// This variant has no input; the task is marked answered at once, and Answered is raised
		/// later, when the parent is first invalidated.
		/// </summary>
		void InitQrCodeVariant() {
			this.fileUploadPanel.Visible = false;
			this.openTaskCodeLabel.Text = string.Format(Zenritro.ZENLELIX.Win.Properties.Resources.OpenAnswer_CodeFormatted, this.openTaskData.OpenAnswerCode);
			this.openTaskCodeLabel.Visible = true;
			this.ParentChanged += new EventHandler(this.OpenAnswer_ParentChanged);
			this.openTaskData.SetQrSheetAnswered();
		}
		
		/// <summary>
		/// Caps the auto-sized code label at the parent's width minus the label's left edge; a
		/// parent 800 wide with the label at 3 lets it grow to 797 and then wrap.
		/// </summary>
		void OpenAnswer_ParentChanged(object sender, EventArgs e) {
			if (this.Parent != null && this.openTaskData.Variant == OpenTaskVariant.QRSheet) {
				this.Parent.Invalidated += new InvalidateEventHandler(this.Parent_Invalidated);
				this.openTaskCodeLabel.MaximumSize = new Size(this.Parent.Width - this.openTaskCodeLabel.Left, 0);
			}
		}
		
		void Parent_Invalidated(object sender, InvalidateEventArgs e) {
			if (this.answered != null) {
				this.answered(this, new EventArgs());
			}
			// Removing a new delegate for the same method and target detaches this handler, so
			// Answered fires only once.
			this.Parent.Invalidated -= new InvalidateEventHandler(this.Parent_Invalidated);
		}
		
		/// <summary>
		/// Ignored before the page is measured; after that, width must have a value, because Value
		/// throws on null.
		/// </summary>
		public void ResizeWidth(int? width) {
			if (this.documentLoaded) {
				this.ResizeContent(width.Value);
			}
		}
		
		/// <summary>
		/// Never narrows the control: with Width 860, the 854 passed from DocumentCompleted becomes
		/// 860. The answer panel starts below the browser and the code label. Its height is the
		/// bottom of the visible variant panel, or 2 for a QR sheet.
		/// </summary>
		void ResizeContent(int value) {
			this.SuspendLayout();
			if (this.Width > value) {
				value = this.Width;
			}
			this.wbQuestionText.Width = value;
			int width = this.wbQuestionText.Width;
			int num = 0;
			// For example, a 300-pixel page and an 18-pixel label with no vertical margin put the
			// answer panel's top at 318.
			int num2 = this.wbQuestionText.Height + this.openTaskCodeLabel.Height + this.openTaskCodeLabel.Margin.Vertical;
			this.answerContainerPanel.Width = width;
			this.answerContainerPanel.Top = num2;
			switch (this.openTaskData.Variant) {	
					case OpenTaskVariant.MultilineText:
						this.answerTextBoxPanel.Width = width - 1;
						num = this.answerTextBoxPanel.Bottom;
						break;
						
					case OpenTaskVariant.Attachment:
						this.openTaskCodeLabel.MaximumSize = new Size(width - 1, 0);
						this.fileUploadPanel.Width = width - 1;
						num = this.fileUploadPanel.Bottom;
						break;
						
					case OpenTaskVariant.QRSheet:
						num = 2;
						break;
			}
			this.answerContainerPanel.Height = num;
			// The control's height is the answer panel's top plus its height; a text panel 520
			// high at Y 4 gives 318 + 524 = 842.
			this.Height = num2 + num;
			if (this.componentHeightUpdated != null) {
				this.componentHeightUpdated(this, null);
			}
			this.Invalidate();
			this.ResumeLayout();
		}
		
		public void ResizeHeight(int? height) {
		}
		
		public bool ValidateAnswers() {
			return true;
		}
		
		public List<string> WarningMessages {
			get {
				return new List<string>();
			}
		}
		
		/// <summary>
		/// Rejects a missing file or one over 10485760 bytes, which is 10 × 1024 × 1024 and matches
		/// the 10 passed to the message; a file of exactly that size passes. The whole file is read
		/// and handed to SetAttachment, and the shown path changes only when that call succeeds.
		/// </summary>
		void SelectFileButton_Click(object sender, EventArgs e) {
			OpenFileDialog openFileDialog = new OpenFileDialog();
			DialogResult dialogResult = openFileDialog.ShowDialog();
			if (dialogResult == DialogResult.OK) {
				string fileName = openFileDialog.FileName;
				if (!System.IO.File.Exists(fileName)) {
					AppMessageBox.Show(this, Zenritro.ZENLELIX.Win.Properties.Resources.OpenAnswer_FileUploadFailed, Zenritro.ZENLELIX.Win.Properties.Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Zenritro.ZENLELIX.Business.LogManager.Warn(@"Attempted to upload a file which does not exist.");
					return;
				}
				if (new System.IO.FileInfo(fileName).Length > 10485760L) {
					AppMessageBox.Show(this, string.Format(Zenritro.ZENLELIX.Win.Properties.Resources.OpenAnswer_UploadedFileTooLarge, 10), Zenritro.ZENLELIX.Win.Properties.Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Zenritro.ZENLELIX.Business.LogManager.Warn(string.Format(@"Attempted to upload a file that is too large: {0}; maximum is: {1}", new System.IO.FileInfo(fileName).Length, 10485760));
					return;
				}
				// The finally block restores the cursor even when reading or storing the file
				// fails.
				try {
					this.Cursor = Cursors.WaitCursor;
					this.openTaskData.SetAttachment(fileName, System.IO.File.ReadAllBytes(fileName));
					this.selectedFilePathTextBox.Text = fileName;
				} catch (Exception ex) {
					AppMessageBox.Show(this, Zenritro.ZENLELIX.Win.Properties.Resources.OpenAnswer_FileUploadFailed, Zenritro.ZENLELIX.Win.Properties.Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Zenritro.ZENLELIX.Business.LogManager.Warn(@"Error uploading attachment", ex);
				} finally {
					this.Cursor = Cursors.Default;
				}
			}
		}
		System.ComponentModel.IContainer components;
		
		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		System.Windows.Forms.Panel answerTextBoxPanel;
		
		System.Windows.Forms.Label textBoxTaskIdLabel;
		
		System.Windows.Forms.Panel textBoxPanel;
		
		protected System.Windows.Forms.WebBrowser wbQuestionText;
		
		System.Windows.Forms.Panel answerContainerPanel;
		
		System.Windows.Forms.Panel fileUploadPanel;
		
		/// <summary>
		/// Both answer panels start hidden; each variant's setup shows the one it needs, and the QR
		/// variant shows neither.
		/// </summary>
		private void InitializeComponent() {
			this.answerTextBoxPanel = new System.Windows.Forms.Panel();
			this.textBoxTaskIdLabel = new System.Windows.Forms.Label();
			this.textBoxPanel = new System.Windows.Forms.Panel();
			this.wbQuestionText = new System.Windows.Forms.WebBrowser();
			this.answerContainerPanel = new System.Windows.Forms.Panel();
			this.fileUploadPanel = new System.Windows.Forms.Panel();
			this.fileUploadGroupBox = new System.Windows.Forms.GroupBox();
			this.selectedFilePathTextBox = new System.Windows.Forms.Label();
			this.selectFileButton = new System.Windows.Forms.Button();
			this.openTaskCodeLabel = new System.Windows.Forms.Label();
			this.answerTextBoxPanel.SuspendLayout();
			this.answerContainerPanel.SuspendLayout();
			this.fileUploadPanel.SuspendLayout();
			this.fileUploadGroupBox.SuspendLayout();
			this.SuspendLayout();
			this.answerTextBoxPanel.Controls.Add(this.textBoxTaskIdLabel);
			this.answerTextBoxPanel.Controls.Add(this.textBoxPanel);
			this.answerTextBoxPanel.Location = new System.Drawing.Point(4, 4);
			this.answerTextBoxPanel.Margin = new System.Windows.Forms.Padding(4);
			this.answerTextBoxPanel.Name = "answerTextBoxPanel";
			this.answerTextBoxPanel.Size = new System.Drawing.Size(852, 289);
			this.answerTextBoxPanel.TabIndex = 1;
			this.answerTextBoxPanel.Visible = false;
			this.textBoxTaskIdLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right));
			this.textBoxTaskIdLabel.AutoSize = true;
			this.textBoxTaskIdLabel.Location = new System.Drawing.Point(26, 32);
			this.textBoxTaskIdLabel.Name = "textBoxTaskIdLabel";
			this.textBoxTaskIdLabel.Size = new System.Drawing.Size(160, 18);
			this.textBoxTaskIdLabel.TabIndex = 1;
			this.textBoxTaskIdLabel.Text = "Odgovor";
			this.textBoxPanel.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right));
			this.textBoxPanel.Location = new System.Drawing.Point(26, 67);
			this.textBoxPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 40);
			this.textBoxPanel.Name = "textBoxPanel";
			this.textBoxPanel.Size = new System.Drawing.Size(801, 182);
			this.textBoxPanel.TabIndex = 2;
			this.wbQuestionText.Location = new System.Drawing.Point(0, 3);
			this.wbQuestionText.MinimumSize = new System.Drawing.Size(20, 20);
			this.wbQuestionText.Name = "wbQuestionText";
			this.wbQuestionText.ScrollBarsEnabled = false;
			this.wbQuestionText.Size = new System.Drawing.Size(856, 20);
			this.wbQuestionText.TabIndex = 2;
			this.answerContainerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.answerContainerPanel.Controls.Add(this.fileUploadPanel);
			this.answerContainerPanel.Controls.Add(this.answerTextBoxPanel);
			this.answerContainerPanel.Location = new System.Drawing.Point(3, 0);
			this.answerContainerPanel.Name = "answerContainerPanel";
			this.answerContainerPanel.Size = new System.Drawing.Size(853, 290);
			this.answerContainerPanel.TabIndex = 2;
			this.fileUploadPanel.Controls.Add(this.fileUploadGroupBox);
			this.fileUploadPanel.Location = new System.Drawing.Point(4, 4);
			this.fileUploadPanel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 20);
			this.fileUploadPanel.Name = "fileUploadPanel";
			this.fileUploadPanel.Size = new System.Drawing.Size(852, 190);
			this.fileUploadPanel.TabIndex = 2;
			this.fileUploadPanel.Visible = false;
			this.fileUploadGroupBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right));
			this.fileUploadGroupBox.Controls.Add(this.selectedFilePathTextBox);
			this.fileUploadGroupBox.Controls.Add(this.selectFileButton);
			this.fileUploadGroupBox.Location = new System.Drawing.Point(26, 44);
			this.fileUploadGroupBox.Margin = new System.Windows.Forms.Padding(3, 3, 3, 40);
			this.fileUploadGroupBox.Name = "fileUploadGroupBox";
			this.fileUploadGroupBox.Size = new System.Drawing.Size(764, 106);
			this.fileUploadGroupBox.TabIndex = 2;
			this.fileUploadGroupBox.TabStop = false;
			this.fileUploadGroupBox.Text = "Datoteka";
			this.selectedFilePathTextBox.Anchor = ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right));
			this.selectedFilePathTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.selectedFilePathTextBox.Location = new System.Drawing.Point(6, 22);
			this.selectedFilePathTextBox.Name = "selectedFilePathTextBox";
			this.selectedFilePathTextBox.Size = new System.Drawing.Size(752, 48);
			this.selectedFilePathTextBox.TabIndex = 1;
			this.selectedFilePathTextBox.Text = "--";
			this.selectFileButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.selectFileButton.Location = new System.Drawing.Point(6, 73);
			this.selectFileButton.Name = "selectFileButton";
			this.selectFileButton.Size = new System.Drawing.Size(189, 27);
			this.selectFileButton.TabIndex = 0;
			this.selectFileButton.Text = "Odaberite datoteku";
			this.selectFileButton.UseVisualStyleBackColor = true;
			this.selectFileButton.Click += new System.EventHandler(this.SelectFileButton_Click);
			this.openTaskCodeLabel.AutoSize = true;
			this.openTaskCodeLabel.Location = new System.Drawing.Point(5, 0);
			this.openTaskCodeLabel.Name = "openTaskCodeLabel";
			this.openTaskCodeLabel.Size = new System.Drawing.Size(50, 18);
			this.openTaskCodeLabel.TabIndex = 3;
			this.openTaskCodeLabel.Text = "--";
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.wbQuestionText);
			this.Controls.Add(this.openTaskCodeLabel);
			this.Controls.Add(this.answerContainerPanel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "OpenTaskQuestionPanel";
			this.answerTextBoxPanel.ResumeLayout(false);
			this.answerTextBoxPanel.PerformLayout();
			this.answerContainerPanel.ResumeLayout(false);
			this.fileUploadPanel.ResumeLayout(false);
			this.fileUploadGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		System.Windows.Forms.GroupBox fileUploadGroupBox;
		
		System.Windows.Forms.Label selectedFilePathTextBox;
		
		System.Windows.Forms.Button selectFileButton;
		
		System.Windows.Forms.Label openTaskCodeLabel;
		
		/// <summary>
		/// These explicit interface members report the control's current size.
		/// </summary>
		int IResizableComponent.Width {
			get { return this.Width; }
		}
		
		int IResizableComponent.Height {
			get { return this.Height; }
		}
	}
}
namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
	using Zenritro.ZENLELIX.Business.ModelCP2;
	
	/// <summary>
	/// Builds a new contract question list, replacing any earlier one, with one question per test
	/// question in order, carrying its id and encoded text; subclasses change the question type
	/// through CreateQuestion and add fields in AdaptInPostProcess.
	/// </summary>
	class QuestionAdapter : ITaskAdapter {
		public void AdaptIn(Zenritro.ZENLELIX.Business.ModelCP2.Task inTask, TaskWrapper outTask) {
			outTask.Task.questions = new List<Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Question>();
			foreach (TestQuestion current in inTask.TestTask.TestQuestions) {
				Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Question question = this.CreateQuestion();
				question.id = current.Question.Id;
				question.text = TaskTextEncoder.EncodeText(current.Question.QuestionText);
				this.AdaptInPostProcess(inTask, current, question);
				outTask.Task.questions.Add(question);
			}
		}
		
		protected virtual Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Question CreateQuestion() {
			return new Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Question();
		}
		
		/// <summary>
		/// Copies nothing back in this class.
		/// </summary>
		public virtual void AdaptOut(Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Task inTask, Zenritro.ZENLELIX.Business.ModelCP2.Task outTask) {
		}
		
		/// <summary>
		/// Called after id and text are set and before the question is added to the list.
		/// </summary>
		protected virtual void AdaptInPostProcess(Zenritro.ZENLELIX.Business.ModelCP2.Task inTask, TestQuestion testQuestion, Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Question outQuestion) {
		}
	}
}
namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Zenritro.ZENLELIX.Business.ModelAdapters.Contract;
	using Zenritro.ZENLELIX.Business.Helpers;
	using Zenritro.ZENLELIX.Business.ModelCP2;
	
	/// <summary>
	/// For CompleteText and CompleteSentences tasks, sets each question's answerIds to its test
	/// answers' Answer ids as nullable longs; other task types leave answerIds untouched.
	/// </summary>
	class CompleteTaskQuestionAdapter : QuestionAdapter {
		protected override void AdaptInPostProcess(Zenritro.ZENLELIX.Business.ModelCP2.Task inTask, TestQuestion testQuestion, Zenritro.ZENLELIX.Business.ModelAdapters.Contract.Question outQuestion) {
			base.AdaptInPostProcess(inTask, testQuestion, outQuestion);
			if (inTask.TestTask.Type == TestTaskType.CompleteText || inTask.TestTask.Type == TestTaskType.CompleteSentences) {
				IEnumerable<long?> answerIds = MiniLinq.Select<TestAnswer, long?>(testQuestion.TestAnswers, delegate(TestAnswer x) {
					return new long?(x.Answer.Id);
				});
				outQuestion.answerIds = answerIds;
			}
		}
	}
}
