/*
 * Records that a test task was interrupted: the task's Guid, a timestamp, and the kind of
 * interruption. Each property is marked with SerializeToAttribute for the Test format. An unset
 * InterruptionType is None, because None is the enum's first member with value 0.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum TestInterruptionType
    {
        None,
        FlashIssue,
        RetakeTest
    }

    [SerializeClassToNode]
    public class TestInterruption : PersistentObject
    {
        private Guid _testTaskGuid;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public Guid TestTaskGuid
        {
            get { return _testTaskGuid; }
            set { _testTaskGuid = value; }
        }

        private DateTime _timeStamp;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }
        private TestInterruptionType _interruptionType;
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public TestInterruptionType InterruptionType
        {
            get { return _interruptionType; }
            set { _interruptionType = value; }
        }
    }
}
