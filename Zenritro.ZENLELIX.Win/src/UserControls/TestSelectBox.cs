/*
 * A scrollable vertical stack of TestLetBox controls, one added by AddTestLet for each testlet,
 * with one tracked as the selected box. Events from the child boxes are raised again with this
 * control as sender, and the selected task and testlet are updated along the way. SelectTestLet
 * finds a box by testlet name, expands it, and collapses the old one or clears its selection. Each
 * change of client width resizes every child to that width.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;

namespace Zenritro.ZENLELIX.Win.UserControls
{
	public partial class TestSelectBox : UserControl
	{
		public event EventHandler<CancelEventArgs> TaskSelecting;
		public event EventHandler TaskSelected;
		public event EventHandler TaskSelectionCanceled;

		public event EventHandler TestLetSelected;

		private ITestTaskInfo _selectedTask;
		public ITestTaskInfo SelectedTask { get { return _selectedTask; } }

		/// <summary>
		/// A non-null task needs a selected box; a null task only clears the stored task and leaves
		/// the box as it is.
		/// </summary>
		public void SelectTask(ITestTaskInfo testTaskInfo, bool fireEvent = false)
		{
			if (testTaskInfo != null) {
				_selectedTestLet.SelectedTask = testTaskInfo;

				// fireEvent controls whether the TaskSelected event is fired.
				if (fireEvent)
					OnTaskSelected(this, null);
			}

			_selectedTask = testTaskInfo;
		}

		public void SelectFirstTask()
		{
			_selectedTestLet.SelectFirstTask();
		}

		public bool AlwaysExpanded { get; set; }
		public bool ShowHeader { get; set; }

		private ITestletInfo _selectedTestLetInfo;
		public ITestletInfo SelectedTestLet { get { return _selectedTestLetInfo; } }

		/// <summary>
		/// With selectOnly the info is only recorded and no box changes. Without it the box is
		/// found by name; if no name matches, the previous box stays selected.
		/// </summary>
		public void SelectTestLet(ITestletInfo testletInfo, bool fireEvent = false, bool selectOnly = false)
		{
			_selectedTestLetInfo = testletInfo;

			if (!selectOnly) {
				if (_selectedTestLet != null) {
					if (!AlwaysExpanded) {
						_selectedTestLet.Expanded = false;
					} else {
						// When every box stays open, the old box loses its highlight instead of
						// collapsing.
						_selectedTestLet.SelectedTask = null;
					}
				}
				foreach (Control c in flowLayoutPanel.Controls) {
					var t = c as TestLetBox;
					if (t != null && (t.Tag as ITestletInfo).Name.Equals(_selectedTestLetInfo.Name)) {
						_selectedTestLet = c as TestLetBox;
						_selectedTestLet.Expanded = true;
						break;
					}

				}
			}

			if (fireEvent && TestLetSelected != null)
				TestLetSelected(this, null);

			// Repaints every box, because a change of testlet can change which tasks are greyed
			// out.
			UpdateColors();
		}

		private void UpdateColors()
		{
			// Every child of the panel must be a TestLetBox.
			for (int i = 0; i < flowLayoutPanel.Controls.Count; i++) {
				var t = flowLayoutPanel.Controls[i] as TestLetBox;
				t.UpdateTaskColors();
			}
		}

		public TestSelectBox()
		{
			// Set before AddTestLet, because each new box copies ShowHeader only when it is added.
			ShowHeader = false;
			AlwaysExpanded = true;
			InitializeComponent();
		}

		public void AddTestLet(Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.ITestProxy proxy, ITestletInfo testletInfo)
		{
			var testLetBox = new TestLetBox(proxy);
			testLetBox.ShowHeader = ShowHeader;
			// Tag must be set before Expanded, since expanding builds labels from the testlet in
			// Tag.
			testLetBox.Tag = testletInfo;
			testLetBox.TaskSelecting += TestLetBox_TaskSelecting;
			testLetBox.TaskSelected += TestLetBox_TaskSelected;
			testLetBox.TaskSelectionCanceled += TestLetBox_TaskSelectionCanceled;
			testLetBox.HeaderClicked += TestLetBox_HeaderClicked;
			testLetBox.Expanded = true;

			flowLayoutPanel.Controls.Add(testLetBox);
			testLetBox.ResizeWidth(0);

			// Sets the new box, and all others, to the current client width.
			HandleResize();
		}

		private void TestLetBox_TaskSelecting(object sender, CancelEventArgs e)
		{
			OnTaskSelecting(this, e);
		}

		private void TestLetBox_TaskSelected(object sender, EventArgs e)
		{
			var testLetBox = sender as TestLetBox;
			var task = testLetBox.SelectedTask;
			_selectedTask = task;

			// A task picked in another box clears that box's highlight and makes the sender the
			// selected box.
			if (sender != _selectedTestLet) {
				_selectedTestLet.SelectedTask = null;
				_selectedTestLet = sender as TestLetBox;
			}

			OnTaskSelected(this, null);
		}

		private void TestLetBox_TaskSelectionCanceled(object sender, EventArgs e)
		{
			OnTaskSelectionCanceled(this, e);
		}

		protected override void OnLoad(EventArgs e)
		{
			FlowLayoutPanel_ClientSizeChanged(null, null);
		}

		void TestLetBox_HeaderClicked(object sender, EventArgs e)
		{
			// The clicked box has already toggled itself; this collapses the previously selected
			// box only when it is a different one.
			if (_selectedTestLet != null && _selectedTestLet != sender && !AlwaysExpanded) {
				_selectedTestLet.Expanded = false;
			}

			_selectedTestLet = sender as TestLetBox;
			_selectedTestLetInfo = _selectedTestLet.Tag as ITestletInfo;

			if (TestLetSelected != null) {
				TestLetSelected(this, null);
			}
		}

		void FlowLayoutPanel_ClientSizeChanged(object sender, System.EventArgs e)
		{
			// Height-only changes skip the resize.
			if (this.ClientSize.Width != flowLayoutPanel.Width)
				HandleResize();
		}

		void HandleResize()
		{
			this.SuspendLayout();

			flowLayoutPanel.SuspendLayout();
			flowLayoutPanel.Width = this.ClientSize.Width;

			foreach (Control c in flowLayoutPanel.Controls) {
				var t = c as TestLetBox;
				t.SuspendLayout();
				// Each child subtracts 6 from this width.
				t.ResizeWidth(this.ClientSize.Width);
				t.ResizeHeight();
				t.ResumeLayout();
			}

			flowLayoutPanel.ResumeLayout();

			this.ResumeLayout();
		}

		void OnTaskSelected(object sender, EventArgs e)
		{
			if (TaskSelected != null) {
				TaskSelected(sender, e);
			}
		}

		void OnTaskSelecting(object sender, CancelEventArgs e)
		{
			if (TaskSelecting != null) {
				TaskSelecting(sender, e);
			}
		}

		void OnTaskSelectionCanceled(object sender, EventArgs e)
		{
			if (TaskSelectionCanceled != null) {
				TaskSelectionCanceled(sender, e);
			}
		}

		public Label GetActiveTaskLabel()
		{
			// Returns null when the selected box is collapsed or holds no task with the same
			// Number.
			return _selectedTestLet.GetTaskLabelByTestTaskInfo(_selectedTask);
		}
	}
}
