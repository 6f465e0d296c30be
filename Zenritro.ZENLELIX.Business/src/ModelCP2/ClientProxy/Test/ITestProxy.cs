using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Open;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.PictureMap;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.TimeKeeping;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test
{
    public interface ITestProxy
    {
        /// <summary>
        /// All Testlets and TestTasks accessed through this interface are from one Test.
        /// The testing engine should be able to work with any Testlet and TestTask whatsoever (without getting into troubles).
        /// The methods DIDN'T do any caching at first (it was useful at the first iteration of testing engine prototype)
        /// Now cache some stuff.
        /// </summary>

        TestTask CurrentTestTask { get; }

        /// <summary>
        /// Navigation methods return bool, so a failed move is reported by the result.
        /// </summary>
        bool NextTestTask();

        bool HasNextTestTask();

        /// <summary>
        /// The methods which are interesting when walking withing TestTask. Reason for existence: Testlet 0, which does not contain TaskState.
        /// </summary>
        /// <returns></returns>
        bool HasNextTestTaskInLoadedTestlet();

        bool IsLastTestTaskInCurrentTestlet();

        bool PreviousTestTask();
        bool HasPreviousTestTask();

        /// <summary>
        /// If you have a testlet parameter and it is null, CurrentTestLet will be used instead.
        /// </summary>
       
        bool NextTestLet(bool gotoTestletFirstTask);

        /// <summary>
        /// A null testlet means CurrentTestLet, as the note above says.
        /// </summary>
        bool HasNextTestLet(Testlet testlet = null);

        bool HasUnopenedTestlet();

        bool PreviousTestLet();
        bool HasPreviousTestLet();
        /// <summary>
        /// Returns the testlet it opened. The flag chooses whether to move to its first task.
        /// </summary>
        Testlet OpenNextTestlet(bool gotoTestletFirstTask);


        /// <summary>
        /// Jumps to the task that the info object describes.
        /// </summary>
        bool SwitchToTeskTask(ITestTaskInfo testTaskInfo);


        int CurrentTaskIndex { get; }
        int CurrentTaskNumber { get; }
        ITimeKeeping TimeKeeping { get; }

        Zenritro.ZENLELIX.Business.ModelCP2.Test Test { get; }

        /// <summary>
        /// TaskChanged, TestletChanged and TestletOpened are separate events, so a listener has to
        /// subscribe to each move it cares about.
        /// </summary>
        event EventHandler TaskChanged;
        event EventHandler TestletChanged;
        event EventHandler<TestletEventArgs> TestletOpened;
        
        /// <summary>
        /// GetTaskAsPictureMap, GetTaskAsComposite, GetTaskAsSimple and GetTaskAsOpen are views of
        /// the current task; callers choose one by task type.
        /// </summary>
        IPictureMap GetTaskAsPictureMap();

        ICompositeTask GetTaskAsComposite();

        TestTask GetTaskAsSimple();

        IOpen GetTaskAsOpen();


        Testlet CurrentTestLet { get; }

        /// <summary>
        /// One count covers the whole test and the other only the current testlet.
        /// </summary>
        int GetNotAnsweredTaskCount();
        int GetUnansweredTestCountOfCurrentTestlet();

        ITestletInfo GetTestletInfo(Testlet testlet);
        ITestTaskInfo GetTestTaskInfo(ITestletInfo testletInfo, TestTask testTask);

        event EventHandler TestLetLoaded;

        IList<Gadget> GetWindowsGadgets();
        IList<Resource> GetResources();

        /// <summary>
        /// sendInfo chooses whether the end of the test is reported.
        /// </summary>
        void EndTest(bool sendInfo);

        /// <summary>
        /// Return all testlets which were "used" so far.
        /// The highest test letsNumber equals to the number of non-null TestResult objects.
        /// The order is ascending by test_let.sectionNo.
        /// </summary>
        /// <returns>List of testlets provided with results that were used. The last one (if performing the testing in natural manner)
        /// is the currentlyPerformedOne.</returns>
        List<Testlet> GetUsedTestLets();

        /// <summary>
        /// Counts answered questions only among the tasks passed in.
        /// </summary>
        int GetAnsweredQuestionsForTestlet(IEnumerable<TestTask> testTasks);
        
        int GetAnsweredQuestionsForTest();

        int GetTaskCountForTest();

        bool IsSeletedTaskSameTestlet(ITestTaskInfo selectedTask);

        bool IsPreviousTaskSameTeslet();
    }
}
