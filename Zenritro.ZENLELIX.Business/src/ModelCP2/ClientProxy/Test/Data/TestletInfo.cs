/*
 * Wraps a testlet with a display name and builds one task-info entry per test task, numbering the
 * entries one after another from a given start.
 */
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data
{
    public class TestletInfo : ITestletInfo
    {
        public TestletInfo(string name, Testlet testlet, int startId = 0)
        {
            OriginalTestlet = testlet;
            Name = name;

            this.testTaskInfos = new List<ITestTaskInfo>();

            // A start of 0 means numbering begins at 1; TestProxy.GetTestletInfo passes the count
            // of tasks in earlier testlets plus one, so numbers continue across testlets.
            int taskId = startId != 0 ? startId : 1;

            // Each entry is built with this object and takes the current number before it is
            // incremented.
            foreach (TestTask tt in OriginalTestlet.TestTasks)
                testTaskInfos.Add(new TestTaskInfo(this, tt, taskId++, false));
        }

        #region ITestletInfo Members

        public List<ITestTaskInfo> TestTaskInfos
        {
            get { return testTaskInfos; }
            set { testTaskInfos = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Testlet OriginalTestlet
        {
            get { return originalTestlet; }
            set { originalTestlet = value; }
        }

        #endregion

        private List<ITestTaskInfo> testTaskInfos;
        private string name;
        private Testlet originalTestlet;
    }
}
