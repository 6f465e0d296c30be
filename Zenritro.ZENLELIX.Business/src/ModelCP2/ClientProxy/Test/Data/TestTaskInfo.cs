/*
 * Wraps a TestTask together with a display number and a parent testlet for listing tasks in a
 * test. Name, Answered and Visited read through to the wrapped TestTask on every access, and Name
 * also writes through to it, so TestTask must be set before these are used. Number and Parent are
 * stored only on this wrapper.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data
{
    public class TestTaskInfo : ITestTaskInfo
    {
        private TestTask _testTask;
        public TestTask TestTask
        {
            get { return _testTask; }
            set { _testTask = value; }
        }

        public string Name
        {
            get
            {
                return TestTask.NameText;
            }
            set
            {
                TestTask.NameText = value;
            }
        }

        private int _number;
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        }

        public bool Answered
        {
            get { return TestTask.IsAnswered; }
        }

        public bool Visited
        {
            // The task counts as visited once its Displayed counter is above zero. Zero or a
            // negative value means not visited.
            get { return TestTask.Displayed > 0; }
        }

        private ITestletInfo _parent;
        public ITestletInfo Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }
        
        public TestTaskInfo(ITestletInfo parent, TestTask testTask, int number, bool visited = false)
        {
            TestTask = testTask;
            Parent = parent;
            Number = number;
        }

        public string RenderIntoString()
        {
            // For a Name of "Intro" and a Number of 3, this returns "Intro 3".
            return Name + " " + Number;
        }
    }
}
