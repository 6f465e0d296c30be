/*
 * Drives a student's walk through a test made of testlets that are opened one at a time: the first
 * is the test's root testlet, and each later one comes from GetNextTestlet on the most recently
 * opened testlet. The opened testlets are kept in order in usedTestlets, and the position is a
 * pair of zero-based indexes: currentTaskLetIndex into that list and currentTaskIndex into the
 * current testlet's tasks. Navigation methods move this pair, open new testlets when the end is
 * reached, and raise TaskChanged, TestletChanged, TestletOpened and TestLetLoaded. Counts and
 * progress figures cover only opened testlets.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Open;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test
{
    public class TestProxy : ITestProxy
    {
        #region Events

        public event EventHandler TaskChanged;

        public event EventHandler TestletChanged;

        public event EventHandler<TestletEventArgs> TestletOpened;

        public event EventHandler TestLetLoaded;

        #endregion

        private Zenritro.ZENLELIX.Business.ModelCP2.Test test;

        private int currentTaskIndex;//index in the Current Testlet (0 based)

        private int currentTaskLetIndex;//index in the testlets list (0 based)

        private TimeKeeping.ITimeKeeping timeKeeper;

        #region Constructors

        /// <summary>
        /// Order matters: usedTestlets must exist before OpenNextTestlet runs. Because the list is
        /// empty, that call adds the root testlet at index 0, matching currentTaskLetIndex, so
        /// CurrentTestTask then points at its first task.
        /// </summary>
        public TestProxy(Zenritro.ZENLELIX.Business.ModelCP2.Test test)
        {
            this.test = test;
            currentTaskIndex = 0;

            usedTestlets = new List<Testlet>();
            test.Testlet.ShowOn = AppContext.Current.GetServerNow(test.ServiceUrl1, test.ServiceUrl2);
            timeKeeper = new TimeKeeping.TimeKeeping(this);

            currentTaskLetIndex = 0;
            OpenNextTestlet(false);

            OnTaskChanged(this, null);
        }
        #endregion

        #region ITestProxy Members

        public IPictureMap GetTaskAsPictureMap()
        {
            return new PictureMap.PictureMap(CurrentTestTask);
        }

        /// <summary>
        /// Picks the converter method by task type and passes it the task's questions; any other
        /// type throws ArgumentException.
        /// </summary>
        public ICompositeTask GetTaskAsComposite()
        {

            ICompositeTaskConvertor conv = new CompositeTaskConvertor();

            switch (CurrentTestTask.Type)
            {
                case TestTaskType.LinkTerm:
                    return conv.ConvertToLinkTermCompositeTask(CurrentTestTask.TestQuestions);
                case TestTaskType.LinkToText:
                    return conv.ConvertToLinkTextCompositeTask(CurrentTestTask.TestQuestions);
                case TestTaskType.CompleteText:
                    return conv.ConvertToCompleteTextCompositeTask(CurrentTestTask.TestQuestions);
                case TestTaskType.CompleteSentences:
                    return conv.ConvertToCompleteSentencesCompositeTask(CurrentTestTask.TestQuestions);
                default:
                    throw new ArgumentException(String.Format(qd.a("TestProxy.cs_1", 18210581), CurrentTestTask.Type));
            }
        }

        public TestTask GetTaskAsSimple()
        {
            return CurrentTestTask;
        }

        public IOpen GetTaskAsOpen()
        {
            return new Open.Open(CurrentTestTask, test.TestSet, test);
        }
        /// <summary>
        /// Assumes the current testlet has at least one task; with an empty one the indexing fails.
        /// </summary>
        public TestTask CurrentTestTask
        {
            get
            {
                return usedTestlets[currentTaskLetIndex].TestTasks[currentTaskIndex];
            }
        }
        public Testlet CurrentTestLet
        {
            get
            {
                return usedTestlets[currentTaskLetIndex];
            }
        }

        public int CurrentTaskIndex
        {
            get
            {
                return currentTaskIndex;
            }
        }

        /// <summary>
        /// Gives the one-based number of the current task across all opened testlets: the tasks of
        /// earlier testlets plus the index plus one. With earlier testlets of 3 and 4 tasks,
        /// currentTaskLetIndex 2 and currentTaskIndex 1, the result is 1 + 3 + 4 + 1 = 9.
        /// </summary>
        public int CurrentTaskNumber
        {
            get
            {
                int num = 1;
                for (int i = 0; i < currentTaskLetIndex; ++i)
                {
                    num += usedTestlets[i].TestTasks.Count;
                }
                num += currentTaskIndex;
                return num;
            }
        }

        /// <summary>
        /// Moves within the testlet when possible. At the last task it steps to the next testlet,
        /// opening one if the current testlet is the last opened. If that testlet has no tasks, the
        /// position returns to the task it came from and TestletChanged is raised, yet the method
        /// still returns true and raises TaskChanged. It returns false without events when no
        /// further testlet exists.
        /// </summary>
        public bool NextTestTask()
        {
            if (currentTaskIndex + 1 < CurrentTestLet.TestTasks.Count)
                currentTaskIndex++;
            else
            {
                // Saved because NextTestLet resets currentTaskIndex to 0 when it moves.
                int oldCurrentTaskIndex = currentTaskIndex;
                bool res = NextTestLet(false);
                if (!res)
                    return false;
                if (CurrentTestLet.TestTasks.Count > 0)
                    currentTaskIndex = 0;
                else
                {
                    currentTaskLetIndex--;
                    currentTaskIndex = oldCurrentTaskIndex;
                    OnTestletChanged(this, null);
                }
            }

            OnTaskChanged(this, null);
            return true;
        }

        /// <summary>
        /// Past the last task, a next task is assumed when the current testlet has child testlets
        /// and either the next testlet is not opened yet or the opened next testlet has tasks or
        /// children of its own.
        /// </summary>
        public bool HasNextTestTask()
        {
            if (currentTaskIndex < CurrentTestLet.TestTasks.Count - 1)
                return true;

            return HasNextTestLet() &&
                (usedTestlets.Count - 1 <= currentTaskLetIndex || (usedTestlets[currentTaskLetIndex + 1].TestTasks.Count > 0 ||
                (usedTestlets[currentTaskLetIndex + 1].Testlets != null && usedTestlets[currentTaskLetIndex + 1].Testlets.Count > 0)));
        }

        /// <summary>
        /// Looks only at testlets already opened and never opens one. An empty current testlet
        /// counts as not at its last task, since 0 + 1 never equals 0.
        /// </summary>
        public bool HasNextTestTaskInLoadedTestlet()
        {
            if (!IsLastTestTaskInCurrentTestlet() || (currentTaskLetIndex + 1 < usedTestlets.Count &&
                usedTestlets[currentTaskLetIndex + 1].TestTasks.Count>0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Read only
        /// </summary>
        public bool IsLastTestTaskInCurrentTestlet()
        {
            return currentTaskIndex + 1 == usedTestlets[currentTaskLetIndex].TestTasks.Count;
        }

        /// <summary>
        /// At the first task of a testlet, moves to the previous testlet and lands on its last
        /// task, calling itself again to skip empty testlets. Returns false at the first task of
        /// the first testlet.
        /// </summary>
        public bool PreviousTestTask()
        {
            if (currentTaskIndex > 0)
                currentTaskIndex--;
            else
            {
                bool res = PreviousTestLet();
                if (!res)
                    return false;
                if (CurrentTestLet.TestTasks.Count == 0)
                    return PreviousTestTask();

                currentTaskIndex = CurrentTestLet.TestTasks.Count - 1;
            }

            OnTaskChanged(this, null);
            return true;
        }

        /// <summary>
        /// Does not check that earlier testlets hold any tasks, so PreviousTestTask can still
        /// return false after this returns true.
        /// </summary>
        public bool HasPreviousTestTask()
        {
            if (currentTaskIndex > 0 || HasPreviousTestLet())
            {
                return true;
            }
            return false;
        }

        public bool IsSeletedTaskSameTestlet(ITestTaskInfo selectedTask)
        {
            return selectedTask.Parent.OriginalTestlet == CurrentTestLet;
        }

        public bool IsPreviousTaskSameTeslet()
        {
            return currentTaskIndex > 0;
        }

        /// <summary>
        /// Works only inside the current testlet: a task from another testlet, or one not found by
        /// == among its tasks, returns false without moving.
        /// </summary>
        public bool SwitchToTeskTask(ITestTaskInfo testTaskInfo)
        {
            if (testTaskInfo.Parent.OriginalTestlet != CurrentTestLet)
                return false;


            for (int i = 0; i < CurrentTestLet.TestTasks.Count; i++)
            {
                if (CurrentTestLet.TestTasks[i] == testTaskInfo.TestTask)
                {
                    currentTaskIndex = i;
                    OnTaskChanged(this, null);
                    return true;
                }
            }
            return false;
        }

        public Zenritro.ZENLELIX.Business.ModelCP2.Test Test
        {
            get { return test; }
        }

        /// <summary>
        /// Counts over every opened testlet; tasks of testlets not yet opened are not included.
        /// </summary>
        public int GetNotAnsweredTaskCount()
        {
            int notAnsweredCount = 0;
            foreach (Testlet tl in usedTestlets)
            foreach (TestTask tt in tl.TestTasks)
            {
                if (!tt.IsAnswered)
                    notAnsweredCount++;
            }
            return notAnsweredCount;
        }

        public int GetUnansweredTestCountOfCurrentTestlet()
        {
            int unansweredTaskCount = 0;
            
            Testlet tl = CurrentTestLet;
            foreach (TestTask tt in tl.TestTasks)
            {
                if (!tt.IsAnswered)
                    unansweredTaskCount++;
            }
            return unansweredTaskCount;
        }

        /// <summary>
        /// The name is a fixed prefix followed by the zero-based testlet index, and task numbering
        /// starts after all tasks of earlier opened testlets. For a testlet at index 2 after
        /// testlets of 3 and 4 tasks, the first task number is 8. A testlet not in usedTestlets
        /// throws ArgumentException.
        /// </summary>
        public ITestletInfo GetTestletInfo(Testlet testlet)
        {
            int tlIndex = usedTestlets.FindIndex(tl => tl == testlet);
            if (!usedTestlets.Contains(testlet))
                throw new ArgumentException(qd.a("TestProxy.cs_2", 33644704));

            int fistTaskIndexInTestlet = 0;
            for (int i = 0; i < tlIndex; i++)
            {
                fistTaskIndexInTestlet += usedTestlets[i].TestTasks.Count;
            }

            return new TestletInfo(qd.a("TestProxy.cs_3", 14940167) + Convert.ToString(tlIndex), testlet, fistTaskIndexInTestlet + 1);
        }

        /// <summary>
        /// Matches the task by ==; returns null when no entry wraps it.
        /// </summary>
        public ITestTaskInfo GetTestTaskInfo(ITestletInfo testletInfo, TestTask testTask)
        {
            foreach (ITestTaskInfo tti in testletInfo.TestTaskInfos)
                if (tti.TestTask == testTask)
                    return tti;

            return null;
        }

        /// <summary>
        /// Returns an empty list when there is no test or no gadget list.
        /// </summary>
        public IList<Gadget> GetWindowsGadgets()
        {
            List<Gadget> windowsGadgets = new List<Gadget>();
            if (this.Test != null && this.Test.Gadgets != null)
            {
                foreach (Gadget gadget in this.Test.Gadgets)
                {
                    if (gadget.Type == GadgetType.Windows)
                        windowsGadgets.Add(gadget);
                }
            }

            return windowsGadgets;
        }

        public IList<Resource> GetResources()
        {
           return this.Test.Resources.Resources;
        }
        #endregion

        #region Private Events

        private void OnTaskChanged(object sender, EventArgs e)
        {
            if (TaskChanged != null)
                this.TaskChanged(sender, e);
        }

        private void OnTestletChanged(object sender, EventArgs e)
        {
            if (TestletChanged != null)
                this.TestletChanged(sender, e);
        }

        private void OnTestLetOpened(object sender, TestletEventArgs e)
        {
            if (TestletOpened != null)
                this.TestletOpened(sender, e);
        }

        #endregion

        #region Testlet Management
        /// <summary>
        /// If the current testlet is the last opened one, a new testlet is opened and the position
        /// jumps to its first task. Otherwise the index moves to the next opened testlet at task 0.
        /// TestletChanged follows either move, and TestLetLoaded follows only the opening one.
        /// Returns false without change when nothing can be opened.
        /// </summary>
        public bool NextTestLet(bool gotoTestletFirstTask)
        {
            bool lastTl = usedTestlets.Count - 1 == currentTaskLetIndex;
            if (lastTl)
            {
                if (OpenNextTestlet(true) == null)
                    return false;
            }
            else
            {
                currentTaskLetIndex++;
                currentTaskIndex = 0;
            }

            OnTestletChanged(this, null);
            if (lastTl && TestLetLoaded != null)
                    TestLetLoaded(this, null);
            return true;
        }

        /// <summary>
        /// Takes the next testlet from the last opened one, not from the current position, so
        /// calling this while browsing back still extends the end of the list. The new testlet gets
        /// ShowOn from server time, is appended and is announced through TestletOpened. The
        /// position moves to it only when gotoTestletFirstTask is true. Returns null with no change
        /// when there is no further testlet.
        /// </summary>
        public Testlet OpenNextTestlet(bool gotoTestletFirstTask)
        {
            Testlet currentTestlet = null;
            if (usedTestlets.Count == 0)
                currentTestlet = test.Testlet;
            else
                currentTestlet = usedTestlets[usedTestlets.Count - 1].GetNextTestlet();

            if (currentTestlet == null)
                return null;

            currentTestlet.ShowOn = AppContext.Current.GetServerNow(test.ServiceUrl1, test.ServiceUrl2);
            usedTestlets.Add(currentTestlet);

            if (gotoTestletFirstTask)
            {
                currentTaskLetIndex = usedTestlets.Count - 1;
                currentTaskIndex = 0;
            }

            OnTestLetOpened(this, new TestletEventArgs(usedTestlets[usedTestlets.Count - 1]));
            return usedTestlets[usedTestlets.Count - 1];
        }

        /// <summary>
        /// Checks the last opened testlet, not the current one, for child testlets.
        /// </summary>
        public bool HasUnopenedTestlet()
        {
            if (usedTestlets.Count > 0 && usedTestlets[usedTestlets.Count - 1].Testlets != null && usedTestlets[usedTestlets.Count - 1].Testlets.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the given testlet, or the current one when null, and is true when that testlet has
        /// child testlets.
        /// </summary>
        public bool HasNextTestLet(Testlet testlet = null)
        {
            return (testlet != null) ? testlet.Testlets != null && testlet.Testlets.Count > 0 : CurrentTestLet.Testlets != null && CurrentTestLet.Testlets.Count > 0;
        }

        /// <summary>
        /// Lands on the first task of the previous testlet; PreviousTestTask then moves to its last
        /// task.
        /// </summary>
        public bool PreviousTestLet()
        {
            if (currentTaskLetIndex == 0)
                return false;

            currentTaskLetIndex--;
            currentTaskIndex = 0;

            OnTestletChanged(this, null);
            return true;
        }

        public bool HasPreviousTestLet()
        {
            if (currentTaskLetIndex == 0)
                return false;

            return true;
        }

        #endregion

        #region EndTest

        /// <summary>
        /// DateEnded is always set from server time. Only when sendInfo is true is the service
        /// called with the test key, student key and test guid, followed by a log entry.
        /// </summary>
        public void EndTest(bool sendInfo)
        {
            test.DateEnded = AppContext.Current.GetServerNow(test.ServiceUrl1, test.ServiceUrl2);

            if (sendInfo)
            {
                ITestService service = AppContext.CreateWebServiceReference(AppContext.Current.Configuration.TimeoutLow, this.test.ServiceUrl1, this.test.ServiceUrl2);
                service.EndTest2(test.TestSet.TestKey, test.TestSet.StudentKey, test.Guid);
                LogManager.Info(qd.a("TestProxy.cs_4", 38655039));
            }
        }

        public ITimeKeeping TimeKeeping
        {
            get { return timeKeeper; }
        }

        #endregion

        #region ProgresBar

        /// <summary>
        /// Returns the live list, so changes made by a caller alter the proxy's navigation state.
        /// </summary>
        public List<Testlet> GetUsedTestLets()
        {
            return usedTestlets;
        }

        private List<Testlet> usedTestlets;
        #endregion


        public int GetAnsweredQuestionsForTestlet(IEnumerable<TestTask> testTasks)
        {
            int answered = 0;
            foreach (TestTask tt in testTasks)
            {
                if (tt.IsAnswered)
                    answered++;
            }

            return answered;
        }

        public int GetAnsweredQuestionsForTest()
        {
            int answered = 0;
            foreach (Testlet t in usedTestlets)
            {
                answered += GetAnsweredQuestionsForTestlet(t.TestTasks);
            }
            return answered;
        }

        /// <summary>
        /// Like the answered count, covers only opened testlets, so the total can grow as more
        /// testlets open.
        /// </summary>
        public int GetTaskCountForTest()
        {
            int returnCount = 0;
            foreach (Testlet t in usedTestlets)
            {
                returnCount += t.TestTasks.Count;
            }
            return returnCount;
        }
    }
}
