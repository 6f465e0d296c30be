/*
 * Plain data holders that implement the task-ordering proxy interfaces, with no logic or
 * validation. A test proxy holds a flat list of testlet proxies. Each testlet proxy holds a
 * section number, a difficulty, a shown flag and task proxies. Each task proxy holds a type, an
 * answer type and a guid. The convertor fills them, and the constructors leave the collections
 * null until assigned.
 */
using System;
using System.Collections.Generic;
using Zenritro.ZENLELIX.Business.ModelCP2;

namespace Zenritro.ZENLELIX.Business.Service
{
    public class TestTaskOrderingTestProxy : ITestTaskOrderingTestProxy
    {
        /// <summary>
        /// Stays null until assigned. The convertor stores the whole testlet tree here as one flat
        /// list.
        /// </summary>
        private List<ITestTaskOrderingTestletProxy> _testlets;
        public List<ITestTaskOrderingTestletProxy> Testlets
        {
            get { return _testlets; }
            set { _testlets = value; }
        }

        public TestTaskOrderingTestProxy()
        {
        }
    }

    public class TestTaskOrderingTestletProxy : ITestTaskOrderingTestletProxy
    {
        private IList<ITestTaskOrderingTaskProxy> _tasks;
        /// <summary>
        /// The convertor stores nesting depth here, so sibling testlets share a value.
        /// </summary>
        private int _sectionNo;
        private int _difficulty;
        private bool _wasShownToUser;

        public IList<ITestTaskOrderingTaskProxy> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; }
        }

        public int SectionNo
        {
            get { return _sectionNo; }
            set { _sectionNo = value; }
        }

        public int Difficulty
        {
            get { return _difficulty; }
            set { _difficulty = value; }
        }

        public bool WasShownToUser
        {
            get { return _wasShownToUser; }
            set { _wasShownToUser = value; }
        }

        public TestTaskOrderingTestletProxy()
        {
        }
    }

    public class TestTaskOrderingTaskProxy : ITestTaskOrderingTaskProxy
    {
        private TestTaskType _type;
        private TestAnswerType _answerType;
        /// <summary>
        /// Holds the TestTask.Guid of the source task, linking the proxy back to it.
        /// </summary>
        private Guid _testTaskGuid;

        public TestTaskType TaskType
        {
            get { return _type; }
            set { _type = value; }
        }

        public TestAnswerType AnswerType
        {
            get { return _answerType; }
            set { _answerType = value; }
        }

        public Guid TestTaskGuid
        {
            get { return _testTaskGuid; }
            set { _testTaskGuid = value; }
        }

        public TestTaskOrderingTaskProxy()
        {
        }
    }
}
