/*
 * Holds a task as a serialized node in the Batch and TestSet formats. The text is a plain child
 * node, the resources shown before and after the task are written only as references, and the
 * owning TestTask is not serialized.
 */
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Task of a test task: its text and the resources shown before and after it.
    /// </summary>
    [SerializeClassToNode]
    public class Task : PersistentObject
    {
        /// <summary>
        /// Exposes the base Id under the attribute name "Id", so reading the attribute sets the
        /// persistent Id directly.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, Name = "Id")]
        public long TaskId
        {
            get { return Id; }
            set { Id = value; }
        }

        /// <summary>
        /// SimpleStringOnly keeps the text as one plain string node.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, SimpleStringOnly = true)]
        public string TaskText { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, ReferenceOnly = true)]
        public Resource ResourcePre { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, ReferenceOnly = true)]
        public Resource ResourcePost { get; set; }

        /// <summary>
        /// Back link to the owning test task, left out of serialization.
        /// </summary>
        public TestTask TestTask { get; set; }
    }
}
