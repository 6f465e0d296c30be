/*
 * A collapsible list of clickable labels, one for each task of the testlet held in Tag, with a
 * header label that toggles the list. RecreateComponents rebuilds the labels from Tag whenever
 * Expanded changes or the control loads, and ChangeTaskColor paints each label from the proxy's
 * current testlet and the task's Visited and Answered flags. A click raises TaskSelecting, asks
 * the proxy whether the task may be chosen, and then either raises TaskSelectionCanceled or sets
 * SelectedTask and raises TaskSelected. Setting SelectedTask recolors the previous task's label
 * and turns the new one gold.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;

namespace Zenritro.ZENLELIX.Win.UserControls
{
	public partial class TestLetBox : UserControl
	{
		/// <summary>
		/// Supplies the current testlet for coloring and decides whether a clicked task can be
		/// selected.
		/// </summary>
		private ITestProxy _testProxy = null;

		private ITestTaskInfo _selectedTask;
		public event EventHandler<CancelEventArgs> TaskSelecting;
		public event EventHandler TaskSelected;
		public event EventHandler TaskSelectionCanceled;

		public event EventHandler HeaderClicked;


		public TestLetBox(ITestProxy proxy)
		{
			InitializeComponent();
			_testProxy = proxy;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			RecreateComponents();
		}

		/// <summary>
		/// Tag must hold an ITestletInfo before this, Text or RecreateComponents is used.
		/// </summary>
		public List<ITestTaskInfo> Tasks { get { return (this.Tag as ITestletInfo).TestTaskInfos; } }

		public ITestTaskInfo SelectedTask
		{
			get
			{
				return this._selectedTask;
			}
			set
			{
				// The old task is kept so its label can be repainted as answered or visited once
				// the new one turns gold.
				var previous = _selectedTask;
				this._selectedTask = value;
                UpdateCurrentTestTaskColor(value, previous);
			}
		}

		/// <summary>
		/// An empty task list makes this and SelectLastTask throw, since they index the list
		/// directly.
		/// </summary>
		public void SelectFirstTask()
		{
			SelectedTask = Tasks[0];
		}

		public void SelectLastTask()
		{
			SelectedTask = Tasks[Tasks.Count - 1];
		}

		private bool _expanded = false;
		/// <summary>
		/// Every assignment rebuilds the labels, even when the value does not change.
		/// </summary>
		public bool Expanded { get { return _expanded; } set { _expanded = value; RecreateComponents(); } }

		public bool ShowHeader
		{
			get { return pnlHeader.Visible; }
			set
			{
				pnlHeader.Visible = value;
				if (value) {
					// Moves the list below the 24-pixel header, leaving a one-pixel gap.
					flowLayoutPanel.Location = new Point(0, 25);
				} else {
					flowLayoutPanel.Location = new Point(0, 0);
				}
			}
		}

		protected void RecreateComponents()
		{
			// Copies the testlet name from Tag, through the Text override, into the header.
			pnlHeader.Text = this.Text;

			// When collapsed, the panel is left empty, so label lookups return null and the color
			// methods do nothing.
			flowLayoutPanel.Controls.Clear();
			if (Expanded) {
				// Each task must be a TestTaskInfo; the foreach cast throws otherwise.
				foreach (TestTaskInfo task in Tasks) {
					Label taskLabel = GenerateTaskLabel();
					taskLabel.Tag = task;

					taskLabel.Text = task.RenderIntoString();
					taskLabel.Click += new EventHandler(TaskClicked);
					taskLabel.Width = this.Width;

					// New labels start white, so an unvisited task in the current testlet stays
					// white.
					ChangeTaskColor(taskLabel);

					flowLayoutPanel.Controls.Add(taskLabel);
				}
			}

			flowLayoutPanel.Invalidate();
		}

		public void UpdateTaskColors()
		{
			// Only repaints labels that already exist; an active task's gold is overwritten here
			// if that task has been visited.
			foreach (Label label in flowLayoutPanel.Controls) {
				ChangeTaskColor(label);
			}
		}

		public override string Text { get { return (this.Tag as ITestletInfo).Name; } set { (this.Tag as ITestletInfo).Name = value; } }

		void TaskClicked(object sender, EventArgs e)
		{
			var taskLabel = sender as Label;
			var taskInfo = taskLabel.Tag as TestTaskInfo;
			// Starts as not canceled; a TaskSelecting handler may set Cancel to true.
			var args = new CancelEventArgs(false);
			OnTaskSelecting(this, args);
			// The proxy's check comes after TaskSelecting, so its handlers run even when the proxy
			// then refuses the task.
			if(_testProxy.IsSeletedTaskSameTestlet((ITestTaskInfo)taskInfo) == false) {
				OnTaskSelectionCanceled(this, null);
				return;
			}
			if (!args.Cancel) {
				SelectedTask = taskInfo;
				OnTaskSelected(this, null);
			}
		}

		private Label GenerateTaskLabel()
		{
			Label label = new Label();
			label.AutoSize = false;
			label.BackColor = System.Drawing.Color.White;
			label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;

			// Padding is a struct, so the label's Padding stays all zero and only the Margin gets
			// the one-pixel top.
			System.Windows.Forms.Padding padding = new System.Windows.Forms.Padding(0);
			label.Padding = padding;
			padding.Top = 1;
			label.Margin = padding;
			label.TextAlign = ContentAlignment.MiddleLeft;

			return label;
		}

		void Header_Clicked(object sender, System.EventArgs e)
		{
			// The Expanded setter already rebuilds the labels before the call below.
			Expanded = !Expanded;

			RecreateComponents();

			HeaderClicked(this, null);
		}

		public void ResizeWidth(int width)
		{
			this.SuspendLayout();
			flowLayoutPanel.SuspendLayout();

			// The control, header, panel and every label all get the given width minus 6; for
			// example, 200 gives 194.
			width = width - 6;

			this.Width = width;
			pnlHeader.Width = width;
			flowLayoutPanel.Width = width;

			foreach (Control c in flowLayoutPanel.Controls) {
				var l = c as Label;
				l.SuspendLayout();
				l.Width = width;
				l.ResumeLayout();
			}

			flowLayoutPanel.ResumeLayout();

			this.ResumeLayout();
		}

		public void ResizeHeight()
		{
			if (Expanded) {
				flowLayoutPanel.Height = 0;
			}
		}

		void ChangeTaskColor(Label taskInfo)
		{
			var taskTag = taskInfo.Tag as ITestTaskInfo;
			// Tasks whose parent's original testlet is not the proxy's current testlet are greyed
			// out whatever their state.
			if (_testProxy.CurrentTestLet != taskTag.Parent.OriginalTestlet) {
				ChangeColorUnselectableTask(taskInfo);
				return;
			}
			if (taskTag.Visited) {
				if (taskTag.Answered) {
					ChangeColorAnsweredTask(taskInfo);
				} else {
					ChangeColorVisitedTask(taskInfo);
				}
			}
		}

		void ChangeColorActiveTask(Label taskInfo)
		{
			if (taskInfo != null)
				taskInfo.BackColor = Color.Gold;
		}

		void ChangeColorVisitedTask(Label taskInfo)
		{
			if (taskInfo != null)
				taskInfo.BackColor = Color.LightGray;
		}

		void ChangeColorAnsweredTask(Label taskInfo)
		{
			if (taskInfo != null)
				taskInfo.BackColor = Color.SkyBlue;
		}

		void ChangeColorUnselectableTask(Label taskInfo)
		{
			if (taskInfo != null)
				taskInfo.BackColor = Color.FromArgb(154, 154, 154);
		}

		/// <summary>
		/// Either argument may be null, and that side is then skipped.
		/// </summary>
		void UpdateCurrentTestTaskColor(ITestTaskInfo newTaskInfo, ITestTaskInfo prevTaskInfo)
		{
			if(prevTaskInfo != null) {
				if (prevTaskInfo.Answered) {
					ChangeColorAnsweredTaskForInfo(prevTaskInfo);
				}
				else {
					ChangeColorVisitedTaskForInfo(prevTaskInfo);
				}
			}
			if(newTaskInfo != null) {
				ChangeColorActiveTaskForInfo(newTaskInfo);
			}
		}

		void ChangeColorActiveTaskForInfo(ITestTaskInfo taskInfo)
		{
			Label taskLabel = GetTaskLabelByTestTaskInfo(taskInfo);
			ChangeColorActiveTask(taskLabel);
		}

		void ChangeColorVisitedTaskForInfo(ITestTaskInfo taskInfo)
		{
			Label taskLabel = GetTaskLabelByTestTaskInfo(taskInfo);
			ChangeColorVisitedTask(taskLabel);
		}

		void ChangeColorAnsweredTaskForInfo(ITestTaskInfo taskInfo)
		{
			Label taskLabel = GetTaskLabelByTestTaskInfo(taskInfo);
			ChangeColorAnsweredTask(taskLabel);
		}

		/// <summary>
		/// Matches by Number and returns the first label with an equal Number, or null when none
		/// matches or the list is collapsed.
		/// </summary>
		public Label GetTaskLabelByTestTaskInfo(ITestTaskInfo task)
		{
			foreach (Control c in flowLayoutPanel.Controls) {
				var l = c as Label;
				var t = l.Tag as ITestTaskInfo;
				if (t.Number.Equals(task.Number)) {
					return l;
				}
			}
			return null;
		}

		void OnTaskSelected(object sender, EventArgs e)
		{
			if (TaskSelected != null) {
				TaskSelected(sender, e);
			}
		}

		void OnTaskSelectionCanceled(object sender, EventArgs e)
		{
			if (TaskSelectionCanceled != null) {
				TaskSelectionCanceled(sender, e);
			}
		}

		void OnTaskSelecting(object sender, CancelEventArgs e)
		{
			if (TaskSelecting != null) {
				TaskSelecting(sender, e);
			}
		}
	}
}
