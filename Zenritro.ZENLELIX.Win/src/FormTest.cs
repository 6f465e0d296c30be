/*
 * Runs one test session in a window: it shows the current task's text, its pre and post resources
 * and an answer control, moves between tasks and testlets through the ITestProxy, and ends the
 * test with confirmation dialogs. FormLoad and LoadTestTask build the view for
 * mTestProxy.CurrentTestTask. The navigation handlers save answers with SaveTask, validate them,
 * move the proxy and then call LoadTestTask again. The timekeeping tick drives the progress bars
 * and forces the next testlet or the end of the test on timeout. TerminateTest is the only place
 * that sets mTestTerminated, and the FormClosing handler routes every earlier close through it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zenritro.ZENLELIX.Business;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;
using Zenritro.ZENLELIX.Business.Service;
using Zenritro.ZENLELIX.Win.Code;
using Zenritro.ZENLELIX.Win.Code.TextProvider;
using Zenritro.ZENLELIX.Win.UserControls;
using Zenritro.ZENLELIX.Win.UserControls.CompositeTask;

namespace Zenritro.ZENLELIX.Win
{
    /// <summary>
    /// Implements IGadgetHandler so that gadget start errors and show-desktop requests come back to
    /// this window.
    /// </summary>
    public class FormTest : BaseForm, IGadgetHandler
    {
        #region Fields

        /// <summary>
        /// Supplies the test type names that are formatted into dialog texts, the confirmation
        /// dialog title and the abort button caption.
        /// </summary>
        private readonly ITextProvider mTextProvider;

        /// <summary>
        /// True means the next WebBrowser navigation is allowed. LoadTestTask sets it just before
        /// assigning DocumentText and the Navigated handler clears it, so any later navigation,
        /// such as a click on a link in the task text, is cancelled by webBrowser1_Navigating.
        /// </summary>
        private bool ignoreDocumentNavigationRequests;
        /// <summary>
        /// Holds all test state; the form reads CurrentTestLet and CurrentTestTask from here each
        /// time instead of caching them in fields.
        /// </summary>
        private ITestProxy mTestProxy;
        /// <summary>
        /// Fetched once in the constructor; InitializeGadgetButtons creates one button for each
        /// gadget and each resource, and CloseGadgets walks mGadgets again when the form closes.
        /// </summary>
        private IList<Gadget> mGadgets;
        private IList<Resource> mResources;
        /// <summary>
        /// Delivers mouse wheel messages to MouseWheelReceived; it is added in the constructor and
        /// removed and disposed in TerminateTest.
        /// </summary>
        private MouseMessageFilter mouseMessageFilter;
        /// <summary>
        /// Set only by TerminateTest; while it is false, the FormClosing handler turns every close
        /// attempt into a confirmed termination.
        /// </summary>
        private bool mTestTerminated;
        /// <summary>
        /// Resource currently playing in either the pre or the post resource control, or null;
        /// HandleMedia asks the user before a task change while this is set.
        /// </summary>
        private Resource mResourceBeingPlayed;

        #endregion

        #region Designer Fields

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblTaskNumber;
        private System.Windows.Forms.Panel ControlPanel;
        private System.Windows.Forms.Button btnPreviousTest;
        private System.Windows.Forms.Button btnNextTest;
        /// <summary>
        /// Resource controls above and below the task text; both report play start and finish into
        /// mResourceBeingPlayed.
        /// </summary>
        private ResourceControl userControlErstellen_preresource;
        private ResourceControl userControlErstellen_postresource;
        /// <summary>
        /// Holds the answer control of the current task; AnswerControl, the resize methods and
        /// saving all use the control at index 0.
        /// </summary>
        private System.Windows.Forms.Panel panelCompositeTask;
        /// <summary>
        /// Shows the task text as generated HTML; its own scroll bars are disabled, so
        /// DrawWebBrowserFrame sets its height to the document height.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser1;
        /// <summary>
        /// Scrolling column that stacks the pre resource, the task text, the post resource, a
        /// separator and the answer panel, in that order.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelTest;
        private System.Windows.Forms.Button btnAbort;
        private System.Windows.Forms.ProgressBar progressBarTestDuration;
        private System.Windows.Forms.ProgressBar progressBarTestletDuration;
        private System.Windows.Forms.Label lblNumberOfQuestionsTestletRemaining;
        private System.Windows.Forms.Label lblQuestionsTestlet;
        private System.Windows.Forms.TableLayoutPanel TestProgressLayout;
        /// <summary>
        /// Lists the opened testlets and their tasks; choosing a task there raises TaskSelecting,
        /// which can cancel, and then TaskSelected.
        /// </summary>
        private TestSelectBox testSelectBox;
        private System.Windows.Forms.Label lblTestDuration;
        /// <summary>
        /// Arrows shown over flowLayoutPanelTest while it can scroll further up or down;
        /// ShowCorrectButtons toggles them and a click jumps to the top or bottom.
        /// </summary>
        private System.Windows.Forms.PictureBox scrollArrowTop;
        private System.Windows.Forms.PictureBox scrollArrowBottom;
        private System.Windows.Forms.Label lblQuestionsTotal;
        private System.Windows.Forms.Label lblNumberOfQuestionsTestTotal;
        private System.Windows.Forms.Panel panelResourceBackground;
        private System.Windows.Forms.Label lblTestletDuration;

        #endregion

        /// <summary>
        /// Gets the title of confirmation dialog.
        /// </summary>
        /// <value>The confirmation dialog title.</value>
        private string ConfirmDialogTitle
        {
            get
            {
                // Serves both as the caption of every confirmation dialog and, in
                // EndTestOnTimeout, as the window title used to find and close a confirmation
                // dialog still open when time runs out.
                return string.Format(Properties.Resources.MSG_ConfirmTerminating, mTextProvider.GetShortTestTypeName2Case(mTestProxy.Test.TestType));
            }
        }

        #region BaseForm Members

        /// <summary>
        /// Initializes the form, creates the data source bindings.
        /// </summary>
        public void FormLoad()
        {            
            // A testlet without tasks can't be shown: the content is hidden and repainted, the
            // user is warned, and the form closes with DialogResult.OK. Close still passes through
            // Address_FormClosing, which runs TerminateTest(true, false) because mTestTerminated
            // is still false.
            if (mTestProxy.CurrentTestLet.TestTasks.Count == 0)
            {
                this.userControlErstellen_preresource.Visible =
                this.userControlErstellen_postresource.Visible =
                this.panelCompositeTask.Visible =
                this.ControlPanel.Visible = false;
                // Update repaints at once, so the hidden content is gone before the modal message
                // box appears.
                this.Update();
                AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_TestHasNoQuestions, mTestProxy.Test.NameText), Properties.Resources.MSG_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.DialogResult = DialogResult.OK;
                Close();
                return;
            }

            var assignedClient = mTestProxy.Test.TestSet.PcName;
            
            // Timekeeping starts here, once per form load. The test bar gets its range now, while
            // the testlet bar's range is set by UpdateProgressBarTestlet each time a task loads.
            if (mTestProxy.TimeKeeping != null)
            {
                this.mTestProxy.TimeKeeping.StartTimeKeeping();
                this.progressBarTestDuration.Maximum = this.mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressMaximumTime;
                this.progressBarTestDuration.Minimum = this.mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressMinimumTime;
                this.progressBarTestletDuration.Step = 1;
            }
            else
            {
                this.progressBarTestDuration.Enabled = false;
                this.progressBarTestletDuration.Enabled = false;
            }

            // Counters are filled before any task is shown; LoadTestTask refreshes them again.
            UpdateCounterLabel();

            // The starting testlet is added to the selection box and its current task selected
            // before the task view is built, so the list and the shown task agree from the start.
            var currentTestLet = mTestProxy.GetTestletInfo(mTestProxy.CurrentTestLet);
            this.testSelectBox.AddTestLet(this.mTestProxy, currentTestLet);
            this.testSelectBox.SelectTestLet(currentTestLet,false,false);
            this.testSelectBox.SelectTask(mTestProxy.GetTestTaskInfo(currentTestLet, mTestProxy.CurrentTestTask));
            LoadTestTask();

        }

        /// <summary>
        /// Copies the testlet and test timekeeper progress into the two bars. Current values are
        /// capped at the maximum, since ProgressBar.Value rejects values above Maximum, and
        /// negative values are skipped, leaving the old value; e.g. a testlet time of 130 with a
        /// maximum of 120 shows 120.
        /// </summary>
        private void UpdateProgressBarTestlet()
        {
            if (this.mTestProxy.TimeKeeping!=null)
            {
                this.progressBarTestletDuration.Maximum = this.mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressMaximumTime;
                this.progressBarTestletDuration.Minimum = this.mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressMinimumTime;
                int currentTestletTime = this.mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressCurrentTime;
                int maxProgressValue = this.mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressMaximumTime;
                int checkedProgressValue = currentTestletTime > maxProgressValue ? maxProgressValue : currentTestletTime;
                if (checkedProgressValue >= 0)
                {
                    this.progressBarTestletDuration.Value = checkedProgressValue;
                }

                int currentTestTime = this.mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressCurrentTime;
                int maxTestDuration = this.mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressMaximumTime;
                int checkedTestDuration = currentTestTime > maxTestDuration ? maxTestDuration : currentTestTime;
                if (checkedTestDuration >= 0)
                {
                    this.progressBarTestDuration.Value = checkedTestDuration;
                }

            }
        }

        /// <summary>
        /// Shows the test-wide counter only once no testlet is left unopened, and hides that label
        /// pair before then. The testlet counter is always refreshed, from the answered tasks of
        /// CurrentTestLet and the task count of its testlet info; both counters use the same format
        /// resource with the answered count first.
        /// </summary>
        private void UpdateCounterLabel()
        {
            if (!this.mTestProxy.HasUnopenedTestlet() )
            {
                this.lblNumberOfQuestionsTestTotal.Text = String.Format(Properties.Resources.MSG_UI_TestFlowPanel_TestCounter, mTestProxy.GetAnsweredQuestionsForTest(),
                    mTestProxy.GetTaskCountForTest().ToString());
                this.lblQuestionsTotal.Visible = true;
                this.lblNumberOfQuestionsTestTotal.Visible = true;
            }
            else
            {
                this.lblQuestionsTotal.Visible = false;
                this.lblNumberOfQuestionsTestTotal.Visible = false;
            }
            int answeredTasks = mTestProxy.GetAnsweredQuestionsForTestlet(mTestProxy.CurrentTestLet.TestTasks);
                        this.lblNumberOfQuestionsTestletRemaining.Text = String.Format(Properties.Resources.MSG_UI_TestFlowPanel_TestCounter, answeredTasks,
                mTestProxy.GetTestletInfo(mTestProxy.CurrentTestLet).TestTaskInfos.Count);
        }

        /// <summary>
        /// Builds the view for mTestProxy.CurrentTestTask and runs after every task or testlet
        /// change. In order it stops leftover media, refreshes bars and counters, resets the
        /// navigation buttons, renders the task text, initializes both resource controls, creates
        /// and sizes the answer control and focuses a button; the task stopwatch starts only after
        /// the wait cursor is released.
        /// </summary>
        private void LoadTestTask()
        {
            using (new WaitCursor(this))
            {
                // close left opened media player
                if (!MediaSingleton.Instance.MediaStatusBar.Playing)
                {
                    MediaSingleton.Instance.MediaStatusBar.Hide();
                }
                // The media status bar stays visible while something is still playing; the video
                // player is reset in every case.
                MediaSingleton.Instance.VideoPlayerControl.Reset();

                UpdateProgressBarTestlet();

                // All three buttons are hidden and the form repainted before the slower steps,
                // then shown again below; the previous button only when the proxy reports a
                // previous task.
                btnPreviousTest.Visible = btnNextTest.Visible = btnAbort.Visible = false;
                
                UpdateCounterLabel();
                
                this.Update();

                var tt = mTestProxy.CurrentTestTask;

                this.btnPreviousTest.Enabled = btnPreviousTest.Visible = mTestProxy.HasPreviousTestTask();
                btnNextTest.Enabled = btnNextTest.Visible = true;
                btnAbort.Enabled = btnAbort.Visible = true;

                // Counts how often this task was shown; it is incremented on every load, including
                // reloads through SwitchTask and the selection box.
                tt.Displayed += 1;

                // The label's Tag holds the format, "{0}" as set in the designer, which receives
                // the proxy's current task number.
                lblTaskNumber.Text = String.Format((string)lblTaskNumber.Tag, mTestProxy.CurrentTaskNumber);

                // Allows the single navigation that assigning DocumentText causes; see
                // webBrowser1_Navigating.
                ignoreDocumentNavigationRequests = true;

                ITextMarkupConvertorForClient textMarkupConvertor = TextMarkupConvertorFactory.CreateTextMarkupConvertorForClient();
                // {0} is the task text converted by the markup convertor with links targeted at
                // "_blank"; {1} is the color code that the constructor also uses for the panel
                // backgrounds, so the text area matches the surrounding panel.
                webBrowser1.DocumentText = String.Format(@"
                                                            <html>
                                                                <body style=""background-color:{1};"">
                                                                    <p align=""center"" style=""font-size:14px;font-family:Tahoma;color:#000000"">{0}</p>
                                                                </body>
                                                            </html>
                                                            ", textMarkupConvertor.ConvertTextForView(tt.Task.TaskText, "_blank"), Properties.Resources.UI_TestFlowPanel_ColorCode);

                // Resource controls get the panel's client width minus 27, while answer controls
                // get minus 46 and the browser minus 6; e.g. a client width of 800 gives 773, 754
                // and 794.
                int width = flowLayoutPanelTest.ClientSize.Width - 27;
                this.userControlErstellen_preresource.Width = width;
                this.userControlErstellen_postresource.Width = width;

                // Each resource control gets an identification built from the resource, the task
                // id and a flag that is true for the pre resource and false for the post resource.
                this.userControlErstellen_preresource.Initialize(tt.Task.ResourcePre, UniqueResourceIdentification.CreateIdentificationForTaskResource(tt.Task.ResourcePre, tt.Task.TaskId, true), ResourceControl.ResourceAlignment.Center);
                this.userControlErstellen_postresource.Initialize(tt.Task.ResourcePost, UniqueResourceIdentification.CreateIdentificationForTaskResource(tt.Task.ResourcePost, tt.Task.TaskId, false), ResourceControl.ResourceAlignment.Center);

                this.userControlErstellen_preresource.ResizeWidth(width);
                this.userControlErstellen_postresource.ResizeWidth(width);
                
                // ResizeQuestionControl reads the control that CreateQuestionControl has just put
                // at index 0 of panelCompositeTask, so these two calls must stay in this order.
                CreateQuestionControl();
                ResizeQuestionControl();
                SetFocus();
            }

            
            // Started after the view is built; SaveTask stops and resets it, so each stopwatch run
            // covers one visit of a task.
            if (this.mTestProxy.TimeKeeping!=null)
            {
                this.mTestProxy.TimeKeeping.CurrentTestTaskTimeKeeper.StartStopwatch();
            }
        }

        /// <summary>
        /// Replaces the content of panelCompositeTask with one answer control chosen for the
        /// current task. A JavaScript post resource wins over the task type and gets a
        /// CompositeTask filled through Render. Otherwise the type picks the answer list, the
        /// picture map, the open answer or a CompositeTask through DisplayEditor; an unknown type
        /// throws InvalidOperationException and leaves the panel empty. Each control reports height
        /// changes to ComponentHeigtChanged and answers to ctlDialog_Answered.
        /// </summary>
        private void CreateQuestionControl()
        {
            ClearControlArea();
            
            // The black separator panel is set to the full panel width and one pixel high.
            this.panelResourceBackground.Size = new Size(flowLayoutPanelTest.Width, 1);

            IAnswerableComponent ac;
            TestTask currentTestTask = mTestProxy.CurrentTestTask;
            if (currentTestTask.Task.ResourcePost!=null && currentTestTask.Task.ResourcePost!=null
                && currentTestTask.Task.ResourcePost.Type == ResourceType.Javascript)
            {
                CompositeTask compositeTask = new CompositeTask() {
                    Parent = this.panelCompositeTask,
	                Width = this.flowLayoutPanelTest.ClientSize.Width - 46
                };
                compositeTask.Render(mTestProxy.CurrentTestTask, flowLayoutPanelTest);
                compositeTask.ComponentHeightUpdated += ComponentHeigtChanged;
                ac = compositeTask;
            }
            else if (currentTestTask.Type==TestTaskType.Basic)
            {
                // The answer list and the picture map get no Parent or width here; the shared
                // Parent assignment below adds them and ResizeQuestionControl sets their width
                // afterwards.
                ac = new ucAsnwerList(mTestProxy.GetTaskAsSimple());
                ((ucAsnwerList)ac).ShowAnswers();
                ((ucAsnwerList)ac).ComponentHeightUpdated += ComponentHeigtChanged;
            }
            else if (currentTestTask.Type==TestTaskType.ImageMap)
            {
                ac = new PictureMap(mTestProxy.GetTaskAsPictureMap());
                ((PictureMap)ac).ComponentHeightUpdated += ComponentHeigtChanged;
            }
            else if (currentTestTask.Type==TestTaskType.Open)
            {
                OpenAnswer oa = new OpenAnswer(mTestProxy.GetTaskAsOpen()) {
                    Parent = this.panelCompositeTask ,
                    Width = this.flowLayoutPanelTest.ClientSize.Width - 46,
                };
                ac = oa;
                ((IResizableComponent)ac).ComponentHeightUpdated += ComponentHeigtChanged;
            }
            else if (currentTestTask.Type == TestTaskType.LinkTerm || currentTestTask.Type == TestTaskType.LinkToText
                || currentTestTask.Type == TestTaskType.CompleteText || currentTestTask.Type == TestTaskType.CompleteSentences)
            {
                CompositeTask compositeTaskControl = new CompositeTask() {
                    Parent = this.panelCompositeTask,
                    Width = this.flowLayoutPanelTest.ClientSize.Width - 46
                };
                compositeTaskControl.DisplayEditor(mTestProxy.CurrentTestTask, this, flowLayoutPanelTest);
                compositeTaskControl.ComponentHeightUpdated += ComponentHeigtChanged;
                ac = compositeTaskControl;
            }
            else
            {
                throw new InvalidOperationException(String.Format("Unknown testask type {0}",mTestProxy.CurrentTestTask.Type));
            }
            ((Control) ac).Parent = this.panelCompositeTask;
            // Each answer given is saved at once through SaveToStorage, not only when the task is
            // left.
            ac.Answered += ctlDialog_Answered;
            this.panelCompositeTask.Invalidate();
        }
        /// <summary>
        /// Adjusts the size of the answer area to the size of the answer component.
        /// </summary>
        private void ComponentHeigtChanged(object sender, EventArgs e)
        {
            // Takes the size from the control at index 0: the panel height always follows it, the
            // width only for CompositeTask and OpenAnswer, whose width is set at creation; list
            // and picture map widths are handled in ResizeQuestionControl.
            IResizableComponent resiseComponent = panelCompositeTask.Controls.Count>0 ? panelCompositeTask.Controls[0] as IResizableComponent:null;
            if (resiseComponent!=null)
            {
                this.panelCompositeTask.Height = resiseComponent.Height;
                if (resiseComponent is CompositeTask)
                {
                    this.panelCompositeTask.Width = ((CompositeTask)resiseComponent).Width;
                }

                if (resiseComponent is OpenAnswer)
                {
                    this.panelCompositeTask.Width = ((OpenAnswer) resiseComponent).Width;
                }
            }

        }

        /// <summary>
        /// Disposes each control in the answer panel and then empties the collection; runs before a
        /// new answer control is built, on timeout and on termination.
        /// </summary>
        private void ClearControlArea()
        {
            if (this.panelCompositeTask != null)
            {
                foreach (var ctl in this.panelCompositeTask.Controls) {
                    if (ctl is IDisposable) {
                        ((IDisposable)ctl).Dispose();
                    }
                }
                this.panelCompositeTask.Controls.Clear();
            }
        }

        /// <summary>
        /// Speichert die gesetzten Antworten und aktualisiert die Zähler.
        /// </summary>
        /// <param name="sender">Das ucDialog welches die Antwort gesetzt hat.</param>
        /// <param name="e">EventArgs</param>
        private void ctlDialog_Answered(object sender, EventArgs e)
        {
            SaveToStorage();
        }

        /// <summary>
        /// Sizes the browser to its content: the height comes from the body's scroll rectangle once
        /// a document with a body exists, and stays as it is otherwise; the width is always the
        /// panel client width minus 6. Runs on DocumentCompleted and on resize.
        /// </summary>
        private void DrawWebBrowserFrame()
        {
            Size control;
            if (this.webBrowser1.Document != null && this.webBrowser1.Document.Body != null)
            {
                Rectangle controlRect = this.webBrowser1.Document.Body.ScrollRectangle;
                control = new Size(controlRect.Width, this.webBrowser1.Document.Body.ScrollRectangle.Height);
            }
            else
            {
                control = new Size(this.webBrowser1.Width, webBrowser1.Height);
            }
            this.webBrowser1.Height = control.Height;
            this.webBrowser1.Width = flowLayoutPanelTest.ClientSize.Width - 6;
            this.webBrowser1.Invalidate();
        }

        /// <summary>
        /// List and picture map get the panel client width minus 40 minus 6, the same minus 46 that
        /// composite and open answers get at creation; e.g. 800 gives 754. The panel then takes the
        /// control's width and height.
        /// </summary>
        private void ResizeQuestionControl()
        {
            int maxCompositeQuestionControlWidth = flowLayoutPanelTest.ClientSize.Width - 40;

            IResizableComponent resizable = this.panelCompositeTask.Controls.Count > 0 ? this.panelCompositeTask.Controls[0] as IResizableComponent : null;

            if (resizable is ucAsnwerList || resizable is PictureMap)
            {
                resizable.ResizeWidth(maxCompositeQuestionControlWidth - 6);
                this.panelCompositeTask.Width = resizable.Width;
            }

            if (resizable != null)
            {
                this.panelCompositeTask.Height = resizable.Height;
            }

            try
            {
                // wBar 0 is SB_HORZ in the Win32 ShowScrollBar call, so only the horizontal scroll
                // bar of the task panel is hidden.
                ShowScrollBar(this.flowLayoutPanelTest.Handle, 0, false);
            }
            catch (TypeLoadException)
            {
                // no user32.dll outside Windows (Mono): the scroll bar stays as it is
            }

            this.panelCompositeTask.Invalidate();
            
        }

        /// <summary>
        /// Focus goes to the first visible, enabled button in the order next, abort, previous;
        /// LoadTestTask enables next every time, so the other branches only apply if that changes.
        /// </summary>
        private void SetFocus()
        {
            if (btnNextTest.Visible && btnNextTest.Enabled)
            {
                btnNextTest.Focus();
            }
            else if (btnAbort.Visible && btnAbort.Enabled)
            {
                btnAbort.Focus();
            }
            else if (btnPreviousTest.Visible && btnPreviousTest.Enabled)
            {
                btnPreviousTest.Focus();
            }
        }


        #endregion BaseForm Members

        /// <summary>
        /// Closes current task and persists the data.
        /// </summary>
        /// <returns>True, if storing was successful.</returns>
        private bool SaveTask()
        {
            // The stopwatch is stopped and reset before the save, so this happens even when the
            // save reports failure.
            using (new WaitCursor(this))
            {
                if (mTestProxy.TimeKeeping != null) {
                    mTestProxy.TimeKeeping.CurrentTestTaskTimeKeeper.StopStopwatch();
                    mTestProxy.TimeKeeping.CurrentTestTaskTimeKeeper.ResetStopwatch();
                }

                return SaveToStorage();
            }
        }

        /// <summary>
        /// Stores the task to storage / Data base.
        /// </summary>
        /// <returns>True, if storing was successful.</returns>
        private bool SaveToStorage()
        {
            // Success stays true when the panel holds no IAnswerableComponent, e.g. after
            // ClearControlArea; the counters are refreshed in every case.
            bool success = true;

            var answerableComponent = AnswerControl as IAnswerableComponent;
            if (answerableComponent != null)
            {
                success = answerableComponent.UpdateAnswers();
            }

            UpdateCounterLabel();
            return success;
        }

        private Control AnswerControl
        {
            get
            {
                // First control of the answer panel, or null when the panel is empty.
                Control result = null;
                if (this.panelCompositeTask.Controls.Count>0)
                {
                    result = this.panelCompositeTask.Controls[0];
                }
                return result;
            }
        }

        /// <summary>
        /// Moves on after a testlet ends. Media is closed first; a break of at least one second
        /// raises OnTestletEnded and shows the modal pause form for that break. With openDelayed
        /// false the proxy opens the next testlet, OnTestletOpened is raised even when none was
        /// opened, and only a non-null testlet is added to the selection box; the caller then moves
        /// to its task. With true, the timer path, the proxy switches through NextTestLet(true) and
        /// the task is loaded here on success.
        /// </summary>
        private void OpenNextTestlet(bool openDelayed)
        {
            // close left opened media player
            MediaSingleton.Instance.SafeCloseInstance();
            if (MediaSingleton.Instance.MediaStatusBar != null && MediaSingleton.Instance.MediaStatusBar.Visible)
            {
                MediaSingleton.Instance.MediaStatusBar.Hide();
            }

            if (mTestProxy.CurrentTestLet.Break >= new TimeSpan(0,0,1))
            {
                AppContext.Current.OnTestletEnded(this, new TestletEndedEventArgs(mTestProxy.CurrentTestLet));
				using (var pauseForm = new Win.Forms.FormPause(mTestProxy, mTestProxy.CurrentTestLet.Break))
				{
					pauseForm.ShowDialog(this);
				}
            }

            if (openDelayed == false)
            {
	            Testlet newTestlet = null;
	            newTestlet = mTestProxy.OpenNextTestlet(false);
	            AppContext.Current.OnTestletOpened(this, new TestletOpenedEventArgs(newTestlet));
				if (newTestlet != null) {
					this.testSelectBox.AddTestLet(this.mTestProxy, mTestProxy.GetTestletInfo(newTestlet));
				}

	            UpdateCounterLabel();
			} 
            else if (mTestProxy.NextTestLet(true))
            {
                LoadTestTask();
            }
            // Runs in both branches, so the testlet bar reflects the testlet timekeeper after the
            // switch.
            UpdateProgressBarTestlet();
        }

        /// <summary>
        /// Wenn die Zeit des Tests abgelaufen ist wird der Test als beendet erklärt.
        /// </summary>
        private void EndTestOnTimeout(bool openTestExpired)
        {
            // The answer control is removed first; the caller has already saved the answers, and
            // the SaveTask inside TerminateTest then finds no answer control.
            ClearControlArea();
            if (this.mTestProxy.TimeKeeping!=null)
            {
                this.mTestProxy.TimeKeeping.StopTimeKeeping();
            }

            // Closes any confirmation dialog still open under ConfirmDialogTitle, such as an
            // end-test question the user left open; failures only log a warning, and the timeout
            // handling goes on.
            try
            {
                WindowHelper.CheckDialogWindow(ConfirmDialogTitle, DialogResult.Yes);
                WindowHelper.CheckDialogWindow(ConfirmDialogTitle);
                WindowHelper.CheckAndKillWindow(null, ConfirmDialogTitle);
            }
            catch (Exception ex)
            {
                LogManager.Warn("Dialog Exception", ex);
            }
            this.Update();
            // openTestExpired true means the whole test ran out, false a testlet; each raises its
            // own AppContext event and shows its own message, then the test ends without
            // confirmation and the form closes.
            if (openTestExpired)
            {
                AppContext.Current.OnTestExpired(this, TestExpiredEventArgs.Empty);
                ShowTimeoutMessage(Properties.Resources.MSG_Timeout);
            }
            else
            {
                AppContext.Current.OnTestletExpired(this, TestletExpiredEventArgs.Empty);
                ShowTimeoutMessage(Properties.Resources.MSG_Timeout_Testlets);
            }
            TerminateTest(false, true);
        }

        private void ShowTimeoutMessage(string message)
        {
            AppMessageBox.Show(this, message, Properties.Resources.MSG_Timeout_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private bool IsTestletDurationExceeded(Testlet testlet)
        {
            var t = testlet.Elapsed.Elapsed;
            var d = testlet.Duration.TotalSeconds;
            return t.TotalSeconds <= d;
        }

        /// <summary>
        /// Wenn die Zeit des SubTests abgelaufen ist wird Dialog mit der Zeitüberschrift angezeigt.
        /// </summary>
        private void HandleTimeout()
        {
            if (IsTestletDurationExceeded(mTestProxy.CurrentTestLet))
            {
                var tiTesletInfo = mTestProxy.GetTestletInfo(mTestProxy.CurrentTestLet);

                this.testSelectBox.SelectTestLet(tiTesletInfo,false,false);
                this.testSelectBox.SelectTask(mTestProxy.GetTestTaskInfo(tiTesletInfo, mTestProxy.CurrentTestTask));
            }
            else
            {
                AppContext.Current.OnTestletExpired(this, TestletExpiredEventArgs.Empty);
                AppMessageBox.Show(this, Properties.Resources.MSG_Timeout_Testlet, Properties.Resources.MSG_Timeout_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

	    /// <summary>
	    /// Überprüft die Vollständigkeit der Teilaufgaben und stellt einen Bestätigungs-Dialog zur Verfügung, bevor der Test beendet wird.
	    /// </summary>
	    /// <returns>True, wenn das Beenden bestätigt wurde.</returns>
	    private bool HantleEndTestConfirm()
        {
            // hasUnopenedTestlets is true when the proxy reports no next testlet. Nothing
            // unanswered and no next testlet: one question, FinishNow. Nothing unanswered but a
            // next testlet exists: FinishCurrentTestLet, then FinishNow. Any unanswered task:
            // IrregularEndTestQuestion, then FinishNow. Every dialog defaults to No, and only a
            // final Yes returns true.
            int nonAnsweredCounter = mTestProxy.GetUnansweredTestCountOfCurrentTestlet();

            bool hasUnopenedTestlets = !mTestProxy.HasNextTestLet(null);

            DialogResult result = DialogResult.No;
            //brief dialog, all tasks in the testlet are answered and there is no further testlet
            if (nonAnsweredCounter==0 && hasUnopenedTestlets)
            {
                result = FinishNow();
            }
                //all tasks in the testlet are answered, but further testlets remain
            else if (hasUnopenedTestlets==false && nonAnsweredCounter==0)
            {
                if (FinishCurrentTestLet()==DialogResult.Yes)
                {
                    result = FinishNow();
                }
                else
                {
                    result = DialogResult.No;
                }
            }
                //irregular end of test, tasks in testslets not answered
            else if (IrregularEndTestQuestion(nonAnsweredCounter)==DialogResult.Yes)
            {
                result = FinishNow();
            }
            else
            {
                result = DialogResult.No;
            }
            return result == DialogResult.Yes;
        }

        private DialogResult FinishCurrentTestLet()
        {
            DialogResult confirmed = AppMessageBox.Show(this, String.Format(Properties.Resources.MSG_ConfirmEndTest3, Environment.NewLine, mTextProvider.GetShortTestTypeName4Case(mTestProxy.Test.TestType)), ConfirmDialogTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            return confirmed;
        }

        /// <summary>
        /// Picks the noun form from the count: 1 uses MSG_Confirm_Question1, below 5 uses
        /// MSG_Confirm_Question2_4, and 5 or more uses MSG_Confirm_Question5_; e.g. 3 unanswered
        /// tasks pick the 2_4 text. The default button is No.
        /// </summary>
        private DialogResult IrregularEndTestQuestion(int nonAnsweredQuestions)
        {
            DialogResult confirmed = AppMessageBox.Show(this, String.Format(Properties.Resources.MSG_ConfirmEndTest2
                 , Environment.NewLine, nonAnsweredQuestions,
                        nonAnsweredQuestions == 1 ? Properties.Resources.MSG_Confirm_Question1
                            : (nonAnsweredQuestions < 5 ? Properties.Resources.MSG_Confirm_Question2_4 :
                                Properties.Resources.MSG_Confirm_Question5_),
                        mTextProvider.GetShortTestTypeName4Case(mTestProxy.Test.TestType)
                 ), ConfirmDialogTitle,
            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            return confirmed;
        }

        private DialogResult FinishNow()
        {
            // Uses the full test type name, while the other confirmations use the short name.
            string testType = mTextProvider.GetTestTypeName4Case(mTestProxy.Test.TestType);
            DialogResult confirmed = AppMessageBox.Show(this, String.Format(Properties.Resources.MSG_ConfirmEndTest1, testType), ConfirmDialogTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            return confirmed;
        }


        /// <summary>
        /// Rebuilds the view from mTestProxy.CurrentTestTask; the passed task is not read, so the
        /// caller has to switch the proxy first.
        /// </summary>
        public void SwitchTask(TestTask task)
        {
            LoadTestTask();
        }

        #region Ctor

        /// <summary>
        /// Order matters: gadgets and resources are read before InitializeComponent, and
        /// InitializeGadgetButtons runs after it because the buttons are placed relative to
        /// btnAbort and added to panel1.
        /// </summary>
        public FormTest(ITestProxy testProxy, bool minimizable)
        {
            mTextProvider = TextProviderFactory.Factory().GetTextProvider();
            mTestProxy = testProxy;

            if (minimizable)
            {
                // Reading Handle creates the window handle so the screen can be found; maximizing
                // is then limited to that screen's working area, and the window appears in the
                // taskbar.
                MaximizedBounds = Screen.FromHandle(this.Handle).WorkingArea;
                ShowInTaskbar = true;
            }

            mGadgets = mTestProxy.GetWindowsGadgets();
            mResources = mTestProxy.GetResources();

            InitializeComponent();
            Color welbevanGreyColor = ColorTranslator.FromHtml(Properties.Resources.UI_TestFlowPanel_ColorCode);
            this.flowLayoutPanelTest.BackColor =
            this.userControlErstellen_preresource.BackColor =
            this.userControlErstellen_postresource.BackColor =
            this.panelCompositeTask.BackColor =
            this.scrollArrowTop.BackColor =
            this.scrollArrowBottom.BackColor = welbevanGreyColor;
            // The designer text of btnAbort is a format string; the short test type name is
            // inserted once here.
            this.btnAbort.Text = String.Format(this.btnAbort.Text, mTextProvider.GetShortTestTypeName4Case(testProxy.Test.TestType) );


            this.webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
            this.webBrowser1.Navigating += new WebBrowserNavigatingEventHandler(webBrowser1_Navigating);
            this.webBrowser1.Navigated += new WebBrowserNavigatedEventHandler(webBrowser1_Navigated);
            // Every size change of the task panel lays out the browser, the answer control and the
            // arrows again; see frmTest_ClientSizeChanged.
            this.flowLayoutPanelTest.ClientSizeChanged += new EventHandler(frmTest_ClientSizeChanged);
            // Testlets the proxy loads are added to the selection box by mTestProxy_TestLetLoaded.
            this.mTestProxy.TestLetLoaded += new EventHandler(mTestProxy_TestLetLoaded);
            this.testSelectBox.TaskSelected += new EventHandler(testSelectBox_TaskSelected);
            this.testSelectBox.TaskSelecting += new EventHandler<System.ComponentModel.CancelEventArgs>(testSelectBox_TaskSelecting);
            this.testSelectBox.TaskSelectionCanceled += testSelectBox_TaskSelectionCanceled;
            this.flowLayoutPanelTest.Scroll += flowLayoutPanelTest_Scroll;
            this.scrollArrowTop.Click += ScrollArrowTopClick;
            this.scrollArrowBottom.Click += ScrollArrowBottomClick;

            InitializeGadgetButtons();

            // Lets the wheel scroll whichever of the two panels is under the mouse pointer, even
            // when another control has focus.
            mouseMessageFilter = new MouseMessageFilter();
            mouseMessageFilter.MouseWheelEvent += MouseWheelReceived;
            mouseMessageFilter.AddFilter();

            if (mTestProxy.TimeKeeping != null)
            {
                // The tick handler is attached only when timekeeping exists, and it reads
                // TimeKeeping without a null check.
                mTestProxy.TimeKeeping.TimerTick += new EventHandler(TimeKeeping_TimerTick);
            }

            // Button widths are checked once the form is shown and the control panel has its final
            // size.
            Shown += OnShown;

        }

        private void OnShown(object sender, EventArgs e)
        {
            // Buttons are only adjusted when the row is wider than the control panel.
            if (CalculateOptimalButtonRowWidth() > ControlPanel.Width)
            {
                AdjustButtonsToControlPanel();
            }
        }
        
        private void AdjustButtonsToControlPanel()
        {
            // Makes all three buttons as wide as abort and gives them its font; next keeps its
            // right edge by moving right by the width it lost, e.g. 150 to 120 moves it 30 px. If
            // the row is still too wide, the progress layout shrinks by the excess and moves right
            // by half of it, keeping its center: 40 px excess gives width minus 40 and x plus 20.
            int buttonWidth = btnNextTest.Width - btnAbort.Width;
            btnPreviousTest.Width = btnNextTest.Width = btnAbort.Width;
            btnPreviousTest.Font = btnNextTest.Font = btnAbort.Font;
            btnNextTest.Location = new Point(btnNextTest.Location.X + buttonWidth, btnNextTest.Location.Y);

            int widthToReduce = CalculateOptimalButtonRowWidth() - ControlPanel.Width;
            if (widthToReduce > 0)
            {
                TestProgressLayout.Width = TestProgressLayout.Width - widthToReduce;
                TestProgressLayout.Location = new Point(TestProgressLayout.Location.X + widthToReduce / 2, TestProgressLayout.Location.Y);
            }
        }

        private int CalculateOptimalButtonRowWidth()
        {
            // Previous and next buttons plus the progress layout plus 24 px of spacing.
            return btnPreviousTest.Width + btnNextTest.Width + TestProgressLayout.Width + 24;
        }

        /// <summary>
        /// Scrolls the panel under the mouse pointer, the task panel or the selection box, by the
        /// wheel delta clamped to the scroll range; e.g. value 300 with one forward notch, delta
        /// 120, gives 180, and value 50 gives Minimum. Only wheel events over neither panel are
        /// marked as not accepted.
        /// </summary>
        private void MouseWheelReceived(object sender, MouseFilterEventArgs e)
        {
            int newScrollValue;
            Rectangle screenFTest = flowLayoutPanelTest.RectangleToScreen(flowLayoutPanelTest.ClientRectangle);
            if (screenFTest.Contains(e.X, e.Y))
            {
                newScrollValue = flowLayoutPanelTest.VerticalScroll.Value - e.Delta;
                if (newScrollValue < flowLayoutPanelTest.VerticalScroll.Minimum)
                    flowLayoutPanelTest.VerticalScroll.Value = flowLayoutPanelTest.VerticalScroll.Minimum;
                else
                    if (newScrollValue > flowLayoutPanelTest.VerticalScroll.Maximum)
                        flowLayoutPanelTest.VerticalScroll.Value = flowLayoutPanelTest.VerticalScroll.Maximum;
                    else
                        flowLayoutPanelTest.VerticalScroll.Value = newScrollValue;

                flowLayoutPanelTest.PerformLayout();
                e.Accepted = true;
                // Only the task panel has scroll arrows to update.
                ShowCorrectButtons(flowLayoutPanelTest.VerticalScroll.Value);
            }
            else
            {
                Rectangle screenTestSelectBox = testSelectBox.RectangleToScreen(testSelectBox.ClientRectangle);
                if (screenTestSelectBox.Contains(e.X, e.Y))
                {
                    newScrollValue = testSelectBox.VerticalScroll.Value - e.Delta;
                    if (newScrollValue < testSelectBox.VerticalScroll.Minimum)
                        testSelectBox.VerticalScroll.Value = testSelectBox.VerticalScroll.Minimum;
                    else
                        if (newScrollValue > testSelectBox.VerticalScroll.Maximum)
                            testSelectBox.VerticalScroll.Value = testSelectBox.VerticalScroll.Maximum;
                        else
                            testSelectBox.VerticalScroll.Value = newScrollValue;

                    testSelectBox.PerformLayout();
                    e.Accepted = true;
                    return;
                }
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Brings the active task label into view when the selection box can scroll; any failure is
        /// only logged.
        /// </summary>
        private void ScrollToSelectedTask()
        {
            try
            {
                if (this.testSelectBox.VerticalScroll.Visible)
                {
                    this.testSelectBox.ScrollControlIntoView(this.testSelectBox.GetActiveTaskLabel());
                }
            }
            catch (Exception ex)
            {
                LogManager.Warn("Scrolling of tasks failed", ex);
            }
        }

        private void testSelectBox_TaskSelecting(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Evaluates left to right: when the user declines the validation warning, the media
            // question isn't asked; either refusal cancels the selection.
            e.Cancel = !ValidateAnswers() || !HandleMedia();
        }

        /// <summary>
        /// testlet duration time and test duration watchdog
        /// </summary>
        private void TimeKeeping_TimerTick(object sender, EventArgs e)
        {
            // The test timeout is checked before the testlet timeout and wins when both are up;
            // answers are saved first in both cases. A testlet timeout only advances when a
            // testlet is still unopened; otherwise the tick only updates the bars.
            ProgressBarUpdate();

            if (mTestProxy.TimeKeeping.CurrentTestTimeKeeper.TimeIsUp())
            {
                SaveToStorage();
                EndTestOnTimeout(true);
            }
            else if (mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.TimeIsUp() && mTestProxy.HasUnopenedTestlet())
            {
                SaveToStorage();
                OpenNextTestlet(true);
            }
        }

        /// <summary>
        /// Caps values as UpdateProgressBarTestlet does, but a bar shows its maximum once its time
        /// is up, and only values above zero are written, so zero leaves the previous value.
        /// </summary>
        private void ProgressBarUpdate()
        {
            if (mTestProxy.TimeKeeping.CurrentTestTimeKeeper.TimeIsUp())
                progressBarTestDuration.Value = mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressMaximumTime;
            else
            {
                int currentTestTime = mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressCurrentTime;
                int maxTestDuration = mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ProgressMaximumTime;
                int checkedTestDuration = currentTestTime > maxTestDuration ? maxTestDuration : currentTestTime;
                if (checkedTestDuration > 0)
                {
                    progressBarTestDuration.Value = checkedTestDuration;
                }
            }

            if (mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.TimeIsUp())
                progressBarTestletDuration.Value = mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressMaximumTime;
            else
            {
                int currentTestletTime = mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressCurrentTime;
                int maxProgressValue = mTestProxy.TimeKeeping.CurrentTestletTimeKeeper.ProgressMaximumTime;
                int checkedProgressValue = currentTestletTime > maxProgressValue ? maxProgressValue : currentTestletTime;
                if (checkedProgressValue > 0)
                {
                    progressBarTestletDuration.Value = checkedProgressValue;
                }
            }
        }

        /// <summary>
        /// prevents closing the form unless the test has been terminated
        /// </summary>
        private void Address_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any close before termination, including the window's close box and FormLoad's Close,
            // asks for termination with confirmation but without a second close; when the user
            // declines, the close is cancelled. After TerminateTest has run, closing goes ahead
            // and the gadgets are closed.
            if (!mTestTerminated && !TerminateTest(true,false))
            {
                e.Cancel = true;
                return;
            }
            e.Cancel = false;
            CloseGadgets();
        }

        /// <summary>
        /// on scroll event set correct positions of trigger buttons
        /// </summary>
        private void flowLayoutPanelTest_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
            {
                ShowCorrectButtons(e.NewValue);
            }
        }

        /// <summary>
        /// Clamps below Minimum, hides both arrows when no vertical bar is visible, hides the top
        /// arrow at position 0 and the bottom arrow at Maximum - LargeChange + 1, the largest value
        /// a scroll bar can reach; e.g. Maximum 1000 and LargeChange 300 hide it at 701. The
        /// position is then written back to the scroll bar.
        /// </summary>
        private void ShowCorrectButtons(int scrollPosition)
        {
            if (scrollPosition < flowLayoutPanelTest.VerticalScroll.Minimum)
            {
                scrollPosition = flowLayoutPanelTest.VerticalScroll.Minimum;
            }

            this.SuspendLayout();
            int flowLayoutPanelTestMaximum = flowLayoutPanelTest.VerticalScroll.Maximum;
            bool scrollBarVisible = flowLayoutPanelTest.VerticalScroll.Visible;
            if (!scrollBarVisible)
            {
                scrollArrowTop.Visible = false;
                scrollArrowBottom.Visible = false;
                this.ResumeLayout(false);
                return;
            }
            if (scrollPosition == 0)
            {
                scrollArrowTop.Visible = false;
            }
            else
                scrollArrowTop.Visible = true;
            if (scrollPosition == flowLayoutPanelTestMaximum - flowLayoutPanelTest.VerticalScroll.LargeChange + 1)
            {
                scrollArrowBottom.Visible = false;
            }
            else
                scrollArrowBottom.Visible = true;
            flowLayoutPanelTest.VerticalScroll.Value = scrollPosition;
            flowLayoutPanelTest.VerticalScroll.Value = scrollPosition;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// jump to the upper border of the scroll area
        /// </summary>
        private void ScrollArrowTopClick(object sender, EventArgs e)
        {
            flowLayoutPanelTest.VerticalScroll.Value = flowLayoutPanelTest.VerticalScroll.Minimum;
            flowLayoutPanelTest.VerticalScroll.Value = flowLayoutPanelTest.VerticalScroll.Minimum;
            flowLayoutPanelTest.PerformLayout();
            ShowCorrectButtons(flowLayoutPanelTest.VerticalScroll.Value);
        }

        /// <summary>
        /// jump to the lower border of the scroll area
        /// </summary>
        private void ScrollArrowBottomClick(object sender, EventArgs e)
        {
            flowLayoutPanelTest.VerticalScroll.Value = flowLayoutPanelTest.VerticalScroll.Maximum;
            flowLayoutPanelTest.VerticalScroll.Value = flowLayoutPanelTest.VerticalScroll.Maximum;
            flowLayoutPanelTest.PerformLayout();
            ShowCorrectButtons(flowLayoutPanelTest.VerticalScroll.Value);
        }

        /// <summary>
        /// saves the visited question to storage and switches to the selected task
        /// </summary>
        private void testSelectBox_TaskSelected(object sender, EventArgs e)
        {
            // The task being left is saved before switching; when the proxy refuses the selected
            // task, a message is shown and the previously loaded task stays on screen.
            SaveTask();
            if (!mTestProxy.SwitchToTeskTask(this.testSelectBox.SelectedTask))
            {
                MessageBox.Show(this, Properties.Resources.MSG_TaskUnavailable, Properties.Resources.MSG_TaskUnavailableHeader, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            Testlet currentTestlet = mTestProxy.CurrentTestLet;
            LoadTestTask();
        }

        private void testSelectBox_TaskSelectionCanceled(object sender, EventArgs e)
        {
            TaskSelectionCanceled();
        }

        /// <summary>
        /// Shared message for a task that can't be reached, used by the selection box and by
        /// previousTestTask at a testlet border.
        /// </summary>
        private void TaskSelectionCanceled()
        {
            MessageBox.Show(this, Properties.Resources.MSG_TaskUnavailable, Properties.Resources.MSG_TaskUnavailableHeader, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// adds the loaded testlet to the testSelectionBox and selects the current task
        /// </summary>
        private void mTestProxy_TestLetLoaded(object sender, EventArgs e)
        {
            this.testSelectBox.AddTestLet(this.mTestProxy, mTestProxy.GetTestletInfo(mTestProxy.CurrentTestLet));
            var testLetInfo = mTestProxy.GetTestletInfo(mTestProxy.CurrentTestLet);
            this.testSelectBox.SelectTestLet(testLetInfo, false, false);
            this.testSelectBox.SelectTask(mTestProxy.GetTestTaskInfo(testLetInfo, mTestProxy.CurrentTestTask));
        }

        private void frmTest_ClientSizeChanged(object sender, EventArgs e)
        {
            // While the window is minimized no layout is done; the next size change after
            // restoring redoes it.
            if (WindowState == FormWindowState.Minimized)
            {
                return;
            }

            DrawWebBrowserFrame();
            ResizeQuestionControl();
            ShowCorrectButtons(flowLayoutPanelTest.VerticalScroll.Value);
        }


        /// <summary>
        /// Runs when the generated task HTML has loaded; the body size is known at this point, so
        /// the browser height and then the arrows are updated here.
        /// </summary>
        private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            DrawWebBrowserFrame();

            ShowCorrectButtons(flowLayoutPanelTest.VerticalScroll.Value);
        }

        private void FormTest_Load(object sender, EventArgs e)
        {
            FormLoad();
            // The size after the first layout becomes the minimum, so the window can't be made
            // smaller than it first appeared.
            this.MinimumSize = this.Size;
        }

        private void FormTest_KeyDown(object sender, KeyEventArgs e)
        {
            // PageUp and PageDown without Alt or Ctrl act like the previous and next buttons.
            if (!e.Alt && !e.Control)
            {
                switch (e.KeyCode)
                {
                    case Keys.PageUp:
                        previousTestTask(sender, e);
                        break;
                    case Keys.PageDown:
                        nextTestTask(sender, e);
                        break;
                }
            }
        }

        /// <summary>
        /// handles previous test task request
        /// </summary>
        private void previousTestTask(object sender, EventArgs e)
        {
            // Order: media question, save, validation, same-testlet check, then the move. The
            // answer is saved even when the user then stops at the validation warning, and moving
            // back only works within the current testlet.
            if ( !HandleMedia() )
            {
                return;
            }
            Testlet currentTestlet = this.mTestProxy.CurrentTestLet;
            SaveTask();
            if (!ValidateAnswers())
            {
                return;
            }
            if (!mTestProxy.IsPreviousTaskSameTeslet())
            {
                TaskSelectionCanceled();
                return;
            }
            // PreviousTestTask returns false when there is no previous task; the focus and scroll
            // steps below run in either case.
            if (this.mTestProxy.PreviousTestTask())
            {
                this.testSelectBox.SelectTask(mTestProxy.GetTestTaskInfo(this.testSelectBox.SelectedTestLet, mTestProxy.CurrentTestTask));
                LoadTestTask();
            }
            //Focus kriegt die Aufgabennummer. Dadurch geht der Fokus nicht verloren und der User kann per Knopfdruck die Aufgabe wechseln.
            this.ActiveControl = lblTaskNumber;
            //Test-SelectionBox an letzte aktive Aufgabe scrollen
            ScrollToSelectedTask();
        }



        /// <summary>
        /// handles next test task request
        /// </summary>
        private void nextTestTask(object sender, EventArgs e)
        {
            // Moves forward, crossing into the next testlet when the loaded one has no further
            // task. A failed save is reported but doesn't stop the move; declining the validation
            // warning does. When there is no next task at all, the test is ended with
            // confirmation.
            if (!HandleMedia())
            {
                return;
            }
            if (!SaveTask())
            {
                MessageBox.Show(this, "Failed to save last answer task!", "Confirm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            if (!ValidateAnswers())
            {
                return;
            }
            if (!this.mTestProxy.HasNextTestTask())
            {
                TerminateTest(true, true);
                this.ActiveControl = lblTaskNumber;
                ScrollToSelectedTask();
                return;
            }
            // Before a testlet change up to three questions can appear: unanswered tasks, only
            // when some exist; the testlet change itself; and a break warning when the break is at
            // least one minute. A No, or a current testlet that differs from savedTestlet after a
            // dialog, ends the method without moving.
            int noAnsweredTaskCount = mTestProxy.GetNotAnsweredTaskCount();

            bool hasNextTestTaskInTestlet = mTestProxy.HasNextTestTaskInLoadedTestlet();
            bool lastTaskInTestlet = mTestProxy.IsLastTestTaskInCurrentTestlet();
            
            Testlet savedTestlet = mTestProxy.CurrentTestLet;
            DialogResult result;

            if (!hasNextTestTaskInTestlet)
            {
                if (lastTaskInTestlet)
                {
                    if (noAnsweredTaskCount > 0)
                    {
                        // Logged as an error each time the user leaves a testlet with unanswered
                        // tasks.
                        LogManager.ErrorFormat("Last task in testlet not answered");
                        result = AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_UnansweredTestTasks, noAnsweredTaskCount, Environment.NewLine), 
                            Properties.Resources.MSG_UnansweredTestTasksHeader , 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                        if (result == DialogResult.No || savedTestlet != mTestProxy.CurrentTestLet)
                        {
                            return;
                        }
                    }

                    result = AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_NextTesletConfirmation, noAnsweredTaskCount, Environment.NewLine),
                            Properties.Resources.MSG_NextTestletConfirmationHeader, 
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.No || savedTestlet != mTestProxy.CurrentTestLet)
                    {
                        return;
                    }
                }
            }


            if (!hasNextTestTaskInTestlet)
            {
                if (lastTaskInTestlet && mTestProxy.CurrentTestLet.Break >= TimeSpan.FromMinutes(1))
                {
                    result = AppMessageBox.Show(this, Properties.Resources.MSG_BeforePauseProceed,
                        Properties.Resources.MSG_Error, 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning );

                    if (result == DialogResult.No || savedTestlet != mTestProxy.CurrentTestLet)
                    {
                        return;
                    }
                }
            }

            // With openDelayed false the proxy only opens the next testlet; NextTestTask below
            // moves into it.
            if (!hasNextTestTaskInTestlet)
            {
                OpenNextTestlet(false);
            }

            // Shown when the current task is the last of its testlet and no loaded testlet has a
            // further task. The number is the test duration minus the elapsed time in minutes,
            // truncated by the int cast: 60 minutes with 42.5 elapsed shows 17.
            if (mTestProxy.CurrentTestLet.TestTasks.IndexOf(mTestProxy.CurrentTestTask) == mTestProxy.CurrentTestLet.TestTasks.Count - 1 && !mTestProxy.HasNextTestTaskInLoadedTestlet())
            {
                var timeKeeping = this.mTestProxy.TimeKeeping.CurrentTestTimeKeeper.Duration;
                var elapsedTime = (int) (timeKeeping.TotalMinutes - this.mTestProxy.TimeKeeping.CurrentTestTimeKeeper.ElapsedTime.TotalMinutes);
                AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_NoNewTasks, elapsedTime),
                                    Properties.Resources.MSG_Information, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            Testlet testLetBeforeNext = this.mTestProxy.CurrentTestLet;

            if (mTestProxy.NextTestTask())
            {
                Testlet testLetAfterNext = this.mTestProxy.CurrentTestLet;
                // The selection box changes testlet only when NextTestTask crossed into another
                // testlet; the task is selected in both cases.
                if (!testLetBeforeNext.Equals(testLetAfterNext))
                {
                    this.testSelectBox.SelectTestLet(mTestProxy.GetTestletInfo(testLetAfterNext), false, false);
                }
                this.testSelectBox.SelectTask(mTestProxy.GetTestTaskInfo(testSelectBox.SelectedTestLet, mTestProxy.CurrentTestTask));
                LoadTestTask();
            }
            //Focus kriegt die Aufgabennummer. Dadurch geht der Fokus nicht verloren und der User kann per Knopfdruck die Aufgabe wechseln.
            this.ActiveControl = lblTaskNumber;
            //Test-SelectionBox an letzte aktive Aufgabe scrollen
            ScrollToSelectedTask();

        }

        /// <summary>
        /// Asks before a task change while a resource plays. AllowedPlayCount null uses the
        /// unlimited-repeat text with Yes as default; a count above zero, e.g. 3, is inserted into
        /// the multiple-repeat text with Yes as default; zero or less uses the no-repeat text with
        /// No as default. Yes closes the media instance; No keeps the user on the task. Without a
        /// playing resource it returns true at once.
        /// </summary>
        private bool HandleMedia()
        {
            if (mResourceBeingPlayed != null)
            {
                bool result = true;
                Resource currentResurce = mResourceBeingPlayed;
                if (currentResurce != null)
                {
                    int? nullable = ResourceControl.AllowedPlayCount(currentResurce);
                    if (!nullable.HasValue)
                    {
                        result = AppMessageBox.Show(this, Properties.Resources.MSG_ConfirmStopPlayOnTaskChangeRepeatUnlimited,
                                        Properties.Resources.MSG_ConfirmStopPlayOnTaskChangeTitle,
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                    }
                    else
                    {
                        var timesToPlay = nullable;
                        if (timesToPlay.GetValueOrDefault() > 0 ? timesToPlay.HasValue : false)
                        {
                            result = AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_ConfirmStopPlayOnTaskChangeRepeatMultiple, nullable),
                                        Properties.Resources.MSG_ConfirmStopPlayOnTaskChangeTitle,
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes;
                        }
                        else
                        {
                            result = AppMessageBox.Show(this, Properties.Resources.MSG_ConfirmStopPlayOnTaskChangeNoRepeat,
                                        Properties.Resources.MSG_ConfirmStopPlayOnTaskChangeTitle,
                                         MessageBoxButtons.YesNo,
                                         MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                        }
                    }
                    if (result)
                    {
                        MediaSingleton.Instance.SafeCloseInstance();
                    }
                }
                return result;
            }
            return true;
        }

        /// <summary>
        /// Asks the answer control to validate. One warning is inserted into the single-failure
        /// text; with several, each is appended after a line break, e.g. ["A","B"] gives newline A
        /// newline B. The user can go on anyway with Yes, and controls without IValidatedComponents
        /// always pass.
        /// </summary>
        private bool ValidateAnswers()
        {
            var validatedComponent = this.AnswerControl as IValidatedComponents;
            if (validatedComponent != null)
            {
                if (!validatedComponent.ValidateAnswers())
                {
                    
                    string warning;
                    if (validatedComponent.WarningMessages.Count == 1) {
                        warning = string.Format(Properties.Resources.MSG_SingleValidationFailed, Environment.NewLine, validatedComponent.WarningMessages[0]);
                    } else {
                        var vw = string.Empty;
                        validatedComponent.WarningMessages.ForEach(delegate (string w) { vw = string.Format("{0}{1}{2}", vw, Environment.NewLine, w); });

                        warning = string.Format(Properties.Resources.MSG_MultipleValidationFailed, Environment.NewLine, vw);
                    }


                    return AppMessageBox.Show(this, warning, Properties.Resources.MSG_Warning, MessageBoxButtons.YesNo,
                                             MessageBoxIcon.Warning) == DialogResult.Yes;
                }
            }
            return true;
        }


        /// <summary>
        /// Click handler of btnAbort: ends the test with confirmation and closes the form.
        /// </summary>
        private void TerminateTest(object sender, EventArgs e)
        {
            TerminateTest(true, true);
        }

        /// <summary>
        /// hanle to terminate active test with actual result recording
        /// </summary>
        /// <param name="requestWarning">True, if the user has to confirm the end of the test.</param>
        /// <param name="closeForm">True, if the form is closed afterwards.</param>
        /// <returns>True, if the test was terminated.</returns>
        private bool TerminateTest(bool requestWarning, bool closeForm)
        {
            // The current task is saved before the user is asked, so a declined confirmation keeps
            // the answers. Surveys before and after never ask.
            SaveTask();

            requestWarning = requestWarning && this.mTestProxy.Test.TestType != TestType.SurveyBefore && this.mTestProxy.Test.TestType != TestType.SurveyAfter;

            if (requestWarning && !HantleEndTestConfirm())
            {
                return false;
            }

            // An unknown test type throws ApplicationException after the save but before EndTest,
            // so the test is not marked as terminated.
            switch (mTestProxy.Test.TestType)
            {
                case TestType.Test:
                case TestType.Certification:
                case TestType.School:
                case TestType.Home:
                case TestType.Tutorial:
                    AppMessageBox.Show(this, Properties.Resources.MSG_TestTestEnded, Properties.Resources.MSG_TestTestEnded_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case TestType.SurveyBefore:
                case TestType.SurveyAfter:
                    AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_ThanksFor, mTextProvider.GetTestTypeName2Case(mTestProxy.Test.TestType).ToLower()),
                        string.Format(Properties.Resources.MSG_ThanksFor_Title, mTextProvider.GetTestTypeName2Case(mTestProxy.Test.TestType).ToLower()), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                default:
                    throw new ApplicationException(string.Format("Unbekannte TestException {0}", mTestProxy.Test.TestType));
            }

            using (new WaitCursor(this, this.btnAbort))
            {
                try
                {
                    // Errors from stopping timekeeping or from EndTest are logged and termination
                    // continues, so the form can still be closed afterwards.
                    if (this.mTestProxy.TimeKeeping != null)
                    {
                        this.mTestProxy.TimeKeeping.StopTimeKeeping();
                    }

                    mTestProxy.EndTest(Program.Const.ZENRITRO_BASIC_DATA_WEB_SERVICE_ZENRITRO_SERVISES_AUTHENTIFICATION_LOGIN_AUTOLOGIN);
                }
                catch (Exception ex)
                {
                    LogManager.Error("Error Terminating Test", ex);
                }
            }

            // terminated before the result is set: Mono raises FormClosing of a modal form as soon as it has a result
            mTestTerminated = true;
            DialogResult = DialogResult.OK;

            // Cleanup runs only after a successful termination; when the user declines, the filter
            // and media stay as they are.
            mouseMessageFilter.RemoveFilter();
            mouseMessageFilter.Dispose();
            ClearControlArea();
            MediaSingleton.Instance.SafeCloseInstance();

            // With closeForm false the caller handles closing, as Address_FormClosing does during
            // a close already in progress.
            if (closeForm)
            {
                CloseForm();
            }

            return true;
        }

        /// <summary>
        /// Cancels each navigation except the one the flag allows, so links in the task text don't
        /// replace the page.
        /// </summary>
        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!ignoreDocumentNavigationRequests)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Closes the gate once the DocumentText navigation has completed.
        /// </summary>
        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            ignoreDocumentNavigationRequests = false;
        }

        #endregion Ctor


        #region Dynamische Gadgets

        /// <summary>
        /// Erstellt für jedes Gadget einen Button und hängt diesen an das Panel.
        /// Die Gadgets werden im Testfenster ganz rechts, rechtsbündig, mit Abstand zu "Aufgabe beenden" erstellt.
        /// </summary>
        private void InitializeGadgetButtons()
        {
            //Abstand zum Testablauf-Button
            int margin = 10;

            // Places buttons right to left, starting 40 px left of btnAbort and stepping 128 px,
            // width 118 plus margin 10, per button, gadgets first and then resources; e.g.
            // btnAbort at x 800 puts the first button at 632 and the second at 504. The index i
            // continues from gadgets to resources, and the media bar ends another 40 px left of
            // the last button.
            int x = btnAbort.Location.X - margin * 4;
            int y = 3;

            int width = 118;                                                       // width of the gadget buttons
            int height = 31;

            int fontSize = 11;

            //Erstelle für jedes Gadget einen Button
            int i = 1;

            foreach (Gadget gadget in mGadgets)
            {
                x -= width + margin;

                AddGadgetButton(gadget, x, y, i, width, height, fontSize);
                i++;
            }

            foreach (Resource resource in mResources)
            {
                x -= width + margin;

                AddResourceButton(resource, x, y, i, width, height, fontSize);
                i++;
            }

            x -= 4 * margin;

            AddMedia(x, 2);
        }

        /// <summary>
        /// The shared media status bar is moved into panel1, anchored top right with its right edge
        /// at x, and shown only while it plays.
        /// </summary>
        private void AddMedia(int x, int y)
        {
            var mediaStatusBar = MediaSingleton.Instance.MediaStatusBar;
            mediaStatusBar.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            mediaStatusBar.Location = new Point(x - mediaStatusBar.Width, y);
            mediaStatusBar.Visible = mediaStatusBar.Playing;
            mediaStatusBar.Parent = panel1;
        }

        /// <summary>
        /// Fügt für ein Gadget einen Button hinzu, der das Gadget durch seine Methode startGadgetThread startet.
        /// </summary>
        /// <param name="x">X-Position des Buttons</param>
        /// <param name="y">Y-Positon des Buttons</param>
        /// <param name="index">Index, der zum eindeutig identifizieren des Gadgets (durch das Name-Attribut) benötigst wird.
        /// Beim mehr als 2 Gadgets je Reihe reicht die alleinige Nutzung von i NICHT!</param>
        /// <param name="buttonWidth">Breite des Buttons</param>
        /// <param name="buttonHeight">Höhe des Buttons</param>
        /// <param name="fontSize">Schriftgröße des Buttons</param>
        /// <param name="gadget">Das Gadget</param>
        private void AddGadgetButton(Gadget gadget, int x, int y, int index, int buttonWidth, int buttonHeight, int fontSize)
        {
            //Neuen Button erstellen
            Button button = new GadgetButton(gadget);

            //Position festlegen
            button.Anchor = ((System.Windows.Forms.AnchorStyles.Right));
            // Copies color, font family, flat style and border from btnAbort so gadget buttons
            // match it, with their own font size.
            button.BackColor = this.btnAbort.BackColor;
            button.Font = new Font(btnAbort.Font.Name, fontSize);
            button.Location = new Point(x, y);

            //Name des Buttons festlegen
            //Der Buttonname muss eindeutig sein, daher wird der Index angehängt.
            button.Name = "btnGadget" + index;

            //Buttongröße festlegen
            button.Size = new Size(buttonWidth, buttonHeight);

            //Text des Buttons
            button.Text = gadget.NameText;

            // The click starts the gadget held by the button.
            button.Click += paneNextTestButton_Click;

            button.FlatStyle = this.btnAbort.FlatStyle;
            button.FlatAppearance.BorderColor = this.btnAbort.FlatAppearance.BorderColor;
            button.FlatAppearance.BorderSize = this.btnAbort.FlatAppearance.BorderSize;

            //Button an FormS-Panel anhängen
            panel1.Controls.Add(button);
        }

        /// <summary>
        /// fügt für eine Resource einen Button mit Resource im Click-Event ein.
        /// </summary>
        private void AddResourceButton(Resource resource, int x, int y, int index, int buttonWidth, int buttonHeight, int fontSize)
        {
            //Neuen Button erstellen
            Button button = new ResourceButton(resource);

            //Position festlegen
            button.Anchor = ((System.Windows.Forms.AnchorStyles.Right));
            button.BackColor = this.btnAbort.BackColor;
            button.Font = new Font(btnAbort.Font.Name, fontSize);
            button.Location = new Point(x, y);

            //Name des Buttons festlegen
            //Der Buttonname muss eindeutig sein, daher wird der Index angehängt.
            button.Name = "btnResource" + index;

            //Buttongröße festlegen
            button.Size = new Size(buttonWidth, buttonHeight);

            //Text des Buttons
            button.Text = resource.NameText;

            button.Click += nextTestButtonListen_Click;

            button.FlatStyle = FlatStyle.System;
            button.FlatAppearance.BorderColor = this.btnAbort.FlatAppearance.BorderColor;
            button.FlatAppearance.BorderSize = this.btnAbort.FlatAppearance.BorderSize;

            //Button an FormS-Panel anhängen
            panel1.Controls.Add(button);
        }

        /// <summary>
        /// Wenn ein Gadgetbutton angeklickt wird, wird geprüft welche Datei(gadget.filepath) der Button aufrufen soll und diese gestartet.
        /// </summary>
        /// <param name="sender">Der Button der das Event aufruft</param>
        /// <param name="e">Standart Event Parameter</param>
        private void paneNextTestButton_Click(object sender, EventArgs e)
        {
            // Only ApplicationException leads to the message; other exceptions pass on to the
            // caller.
            GadgetButton button = ((GadgetButton) sender);
            try
            {
                GadgetHelper.StartGadgetAndBringToFrontAsync(this, button.Gadget, 15);
            }
            catch(ApplicationException)
            {
                AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_GadgetNotStarted, button.Gadget.NameText), Properties.Resources.MSG_GadgetNotStarted_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Wenn ein Resourcebutton angeklickt wird, wird die Resource in einem Dialog angezeigt.
        /// </summary>
        /// <param name="sender">Der Button der das Event aufruft</param>
        /// <param name="e">Standart Event Parameter</param>
        private void nextTestButtonListen_Click(object sender, EventArgs e)
        {
            var button = ((ResourceButton)sender);
            try
            {
                // The resource is shown modally, with this form passed to the dialog's
                // constructor, and the dialog is closed after ShowDialog returns.
                var frm = new ResourceForm(button.Resource,this);
                frm.ShowDialog();
                frm.Close();
            }
            catch (ApplicationException)
            {
                AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_GadgetNotStarted, button.Resource.NameText), Properties.Resources.MSG_GadgetNotStarted_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// close all available gadgets
        /// </summary>
        private void CloseGadgets()
        {
            // All gadgets share one try, so the first failure logs an error and the remaining
            // gadgets are not closed.
            try
            {
                foreach (Gadget gadget in mGadgets)
                {
                    GadgetHelper.CloseGadget(gadget);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("Could not close gadget ", ex);
            }
        }


        /// <summary>
        /// remembers the resource being played
        /// </summary>
        private void prcResource_ResourcePlayed(object sender, EventArgs e)
        {
            // Both resource controls write this one field; whichever finishes clears it, even if
            // the other is still playing.
            mResourceBeingPlayed = ((ResourceControl) sender).Resource;
        }

        private void prcResource_ResourceFinished(object sender, EventArgs e)
        {
            mResourceBeingPlayed = null;
        }

        /// <summary>
        /// remembers the resource being played
        /// </summary>
        private void prcResource_2_ResourcePlayed(object sender, EventArgs e)
        {
            mResourceBeingPlayed = ((ResourceControl) sender).Resource;
        }

        private void prcResource_2_ResourceFinished(object sender, EventArgs e)
        {
            mResourceBeingPlayed = null;
        }

        #endregion Methods

        #region IGadgetHandler

        public void GadgetExceptionHandler(Gadget gadget, Exception ex)
        {
            // Gadget errors can arrive on a background thread; then the message is posted to the
            // UI thread with BeginInvoke, which doesn't wait for it.
            if (this.InvokeRequired)
            {
                // Dieser Code wird im Hintergrundthread ausgeführt
                BeginInvoke((MethodInvoker) delegate() { AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_GadgetNotStarted, gadget.NameText), Properties.Resources.MSG_GadgetNotStarted_Title, MessageBoxButtons.OK, MessageBoxIcon.Information); });
            }
            else
            {
                // Dieser Code wird im 'UI-Hauptthread' ausgeführt
                AppMessageBox.Show(this, string.Format(Properties.Resources.MSG_GadgetNotStarted, gadget.NameText), Properties.Resources.MSG_GadgetNotStarted_Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        
        /// <summary>
        /// Called through IGadgetHandler; it minimizes the test window.
        /// </summary>
        public void ShowDesktop()
        {
            this.WindowState = FormWindowState.Minimized;
        }

        #endregion

        #region Designer

        /// <summary>
        /// Disposes the designer components container; the other cleanup of this form happens in
        /// TerminateTest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, applies the localized resources for layout and text, and wires the
        /// Load, KeyDown, FormClosing, button click and media play events that the handlers above
        /// rely on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormTest));
            this.scrollArrowBottom = new System.Windows.Forms.PictureBox();
            this.scrollArrowTop = new System.Windows.Forms.PictureBox();
            this.flowLayoutPanelTest = new System.Windows.Forms.FlowLayoutPanel();
            this.userControlErstellen_preresource = new ResourceControl();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.userControlErstellen_postresource = new ResourceControl();
            this.panelResourceBackground = new System.Windows.Forms.Panel();
            this.panelCompositeTask = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnAbort = new System.Windows.Forms.Button();
            this.lblTaskNumber = new System.Windows.Forms.Label();
            this.ControlPanel = new System.Windows.Forms.Panel();
            this.TestProgressLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblTestDuration = new System.Windows.Forms.Label();
            this.lblTestletDuration = new System.Windows.Forms.Label();
            this.progressBarTestDuration = new System.Windows.Forms.ProgressBar();
            this.progressBarTestletDuration = new System.Windows.Forms.ProgressBar();
            this.lblQuestionsTotal = new System.Windows.Forms.Label();
            this.lblQuestionsTestlet = new System.Windows.Forms.Label();
            this.lblNumberOfQuestionsTestTotal = new System.Windows.Forms.Label();
            this.lblNumberOfQuestionsTestletRemaining = new System.Windows.Forms.Label();
            this.btnPreviousTest = new System.Windows.Forms.Button();
            this.btnNextTest = new System.Windows.Forms.Button();
            this.testSelectBox = new TestSelectBox();
            ((System.ComponentModel.ISupportInitialize)(this.scrollArrowBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.scrollArrowTop)).BeginInit();
            this.flowLayoutPanelTest.SuspendLayout();
            this.panel1.SuspendLayout();
            this.ControlPanel.SuspendLayout();
            this.TestProgressLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // scrollArrowBottom
            // 
            resources.ApplyResources(this.scrollArrowBottom, "scrollArrowBottom");
            this.scrollArrowBottom.Cursor = System.Windows.Forms.Cursors.Hand;
            this.scrollArrowBottom.Image = Properties.Resources.ScrollDown;
            this.scrollArrowBottom.Name = "scrollArrowBottom";
            this.scrollArrowBottom.TabStop = false;
            // 
            // scrollArrowTop
            // 
            resources.ApplyResources(this.scrollArrowTop, "scrollArrowTop");
            this.scrollArrowTop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.scrollArrowTop.Image = Properties.Resources.ScrollUp;
            this.scrollArrowTop.Name = "scrollArrowTop";
            this.scrollArrowTop.TabStop = false;
            // 
            // flowLayoutPanelTest
            // 
            resources.ApplyResources(this.flowLayoutPanelTest, "flowLayoutPanelTest");
            this.flowLayoutPanelTest.Controls.Add(this.userControlErstellen_preresource);
            this.flowLayoutPanelTest.Controls.Add(this.webBrowser1);
            this.flowLayoutPanelTest.Controls.Add(this.userControlErstellen_postresource);
            this.flowLayoutPanelTest.Controls.Add(this.panelResourceBackground);
            this.flowLayoutPanelTest.Controls.Add(this.panelCompositeTask);
            this.flowLayoutPanelTest.Name = "flowLayoutPanelTest";
            // 
            // userControlErstellen_preresource
            // 
            resources.ApplyResources(this.userControlErstellen_preresource, "userControlErstellen_preresource");
            this.userControlErstellen_preresource.Name = "userControlErstellen_preresource";
            this.userControlErstellen_preresource.TabStop = false;
            this.userControlErstellen_preresource.UseDefaultWebBrowserBackgroundColor = false;
            this.userControlErstellen_preresource.MediaPlayStarted += new System.EventHandler(this.prcResource_ResourcePlayed);
            this.userControlErstellen_preresource.MediaPlayFinished += new System.EventHandler(this.prcResource_ResourceFinished);
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            // 
            // userControlErstellen_postresource
            // 
            resources.ApplyResources(this.userControlErstellen_postresource, "userControlErstellen_postresource");
            this.userControlErstellen_postresource.Name = "userControlErstellen_postresource";
            this.userControlErstellen_postresource.TabStop = false;
            this.userControlErstellen_postresource.UseDefaultWebBrowserBackgroundColor = false;
            this.userControlErstellen_postresource.MediaPlayStarted += new System.EventHandler(this.prcResource_2_ResourcePlayed);
            this.userControlErstellen_postresource.MediaPlayFinished += new System.EventHandler(this.prcResource_2_ResourceFinished);
            // 
            // panelResourceBackground
            // 
            resources.ApplyResources(this.panelResourceBackground, "panelResourceBackground");
            this.panelResourceBackground.BackColor = System.Drawing.Color.Black;
            this.panelResourceBackground.CausesValidation = false;
            this.panelResourceBackground.Name = "panelResourceBackground";
            // 
            // panelCompositeTask
            // 
            resources.ApplyResources(this.panelCompositeTask, "panelCompositeTask");
            this.panelCompositeTask.BackColor = System.Drawing.Color.FromArgb(255, 255, 230);
            this.panelCompositeTask.Name = "panelCompositeTask";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(176, 204, 255);
            this.panel1.Controls.Add(this.btnAbort);
            this.panel1.Controls.Add(this.lblTaskNumber);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btnAbort
            // 
            resources.ApplyResources(this.btnAbort, "btnAbort");
            this.btnAbort.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.btnAbort.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnAbort.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnAbort.FlatAppearance.BorderSize = 3;
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.UseVisualStyleBackColor = false;
            this.btnAbort.Click += new System.EventHandler(this.TerminateTest);
            // 
            // lblTaskNumber
            // 
            resources.ApplyResources(this.lblTaskNumber, "lblTaskNumber");
            this.lblTaskNumber.ForeColor = System.Drawing.Color.DimGray;
            this.lblTaskNumber.Name = "lblTaskNumber";
            this.lblTaskNumber.Tag = "{0}";
            // 
            // ControlPanel
            // 
            this.ControlPanel.BackColor = System.Drawing.Color.FromArgb(176, 204, 255);
            this.ControlPanel.Controls.Add(this.TestProgressLayout);
            this.ControlPanel.Controls.Add(this.btnPreviousTest);
            this.ControlPanel.Controls.Add(this.btnNextTest);
            resources.ApplyResources(this.ControlPanel, "ControlPanel");
            this.ControlPanel.Name = "ControlPanel";
            // 
            // TestProgressLayout
            // 
            resources.ApplyResources(this.TestProgressLayout, "TestProgressLayout");
            this.TestProgressLayout.Controls.Add(this.lblTestDuration, 0, 1);
            this.TestProgressLayout.Controls.Add(this.lblTestletDuration, 0, 0);
            this.TestProgressLayout.Controls.Add(this.progressBarTestDuration, 1, 1);
            this.TestProgressLayout.Controls.Add(this.progressBarTestletDuration, 1, 0);
            this.TestProgressLayout.Controls.Add(this.lblQuestionsTotal, 2, 1);
            this.TestProgressLayout.Controls.Add(this.lblQuestionsTestlet, 2, 0);
            this.TestProgressLayout.Controls.Add(this.lblNumberOfQuestionsTestTotal, 3, 1);
            this.TestProgressLayout.Controls.Add(this.lblNumberOfQuestionsTestletRemaining, 3, 0);
            this.TestProgressLayout.Name = "TestProgressLayout";
            // 
            // lblTestDuration
            // 
            resources.ApplyResources(this.lblTestDuration, "lblTestDuration");
            this.lblTestDuration.Name = "lblTestDuration";
            // 
            // lblTestletDuration
            // 
            resources.ApplyResources(this.lblTestletDuration, "lblTestletDuration");
            this.lblTestletDuration.Name = "lblTestletDuration";
            // 
            // progressBarTestDuration
            // 
            resources.ApplyResources(this.progressBarTestDuration, "progressBarTestDuration");
            this.progressBarTestDuration.Name = "progressBarTestDuration";
            // 
            // progressBarTestletDuration
            // 
            resources.ApplyResources(this.progressBarTestletDuration, "progressBarTestletDuration");
            this.progressBarTestletDuration.Name = "progressBarTestletDuration";
            // 
            // lblQuestionsTotal
            // 
            resources.ApplyResources(this.lblQuestionsTotal, "lblQuestionsTotal");
            this.lblQuestionsTotal.Name = "lblQuestionsTotal";
            // 
            // lblQuestionsTestlet
            // 
            resources.ApplyResources(this.lblQuestionsTestlet, "lblQuestionsTestlet");
            this.lblQuestionsTestlet.Name = "lblQuestionsTestlet";
            // 
            // lblNumberOfQuestionsTestTotal
            // 
            resources.ApplyResources(this.lblNumberOfQuestionsTestTotal, "lblNumberOfQuestionsTestTotal");
            this.lblNumberOfQuestionsTestTotal.Name = "lblNumberOfQuestionsTestTotal";
            // 
            // lblNumberOfQuestionsTestletRemaining
            // 
            resources.ApplyResources(this.lblNumberOfQuestionsTestletRemaining, "lblNumberOfQuestionsTestletRemaining");
            this.lblNumberOfQuestionsTestletRemaining.Name = "lblNumberOfQuestionsTestletRemaining";
            // 
            // btnPreviousTest
            // 
            resources.ApplyResources(this.btnPreviousTest, "btnPreviousTest");
            this.btnPreviousTest.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.btnPreviousTest.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnPreviousTest.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnPreviousTest.FlatAppearance.BorderSize = 3;
            this.btnPreviousTest.Name = "btnPreviousTest";
            this.btnPreviousTest.UseVisualStyleBackColor = false;
            this.btnPreviousTest.Click += new System.EventHandler(this.previousTestTask);
            // 
            // btnNextTest
            // 
            resources.ApplyResources(this.btnNextTest, "btnNextTest");
            this.btnNextTest.BackColor = System.Drawing.Color.FromArgb(217, 217, 217);
            this.btnNextTest.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnNextTest.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.btnNextTest.FlatAppearance.BorderSize = 3;
            this.btnNextTest.Name = "btnNextTest";
            this.btnNextTest.UseVisualStyleBackColor = false;
            this.btnNextTest.Click += new System.EventHandler(this.nextTestTask);
            // 
            // testSelectBox
            // 
            this.testSelectBox.AlwaysExpanded = true;
            resources.ApplyResources(this.testSelectBox, "testSelectBox");
            this.testSelectBox.BackColor = System.Drawing.SystemColors.Control;
            this.testSelectBox.Name = "testSelectBox";
            this.testSelectBox.ShowHeader = false;
            // 
            // FormTest
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.Controls.Add(this.scrollArrowBottom);
            this.Controls.Add(this.scrollArrowTop);
            this.Controls.Add(this.testSelectBox);
            this.Controls.Add(this.flowLayoutPanelTest);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ControlPanel);
            this.MaximizeBox = false;
            this.Name = "FormTest";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Address_FormClosing);
            this.Load += new System.EventHandler(this.FormTest_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormTest_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.scrollArrowBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.scrollArrowTop)).EndInit();
            this.flowLayoutPanelTest.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ControlPanel.ResumeLayout(false);
            this.TestProgressLayout.ResumeLayout(false);
            this.TestProgressLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Native methods


        /// <summary>
        /// wBar 0 selects the horizontal bar; where user32.dll can't be loaded, the call raises
        /// TypeLoadException, which ResizeQuestionControl catches.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

        #endregion
    }
}
