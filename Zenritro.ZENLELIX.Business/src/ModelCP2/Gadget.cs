/*
 * Holds a gadget as a serialized node in the Batch and TestSet formats. Name and Type are written
 * as attributes and the resource only as a reference; Test carries no attribute and is not
 * written.
 */
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// A tool offered during a test (calculator, dictionary, ...), run from its resource.
    /// </summary>
    [SerializeClassToNode]
    public class Gadget : PersistentNamedObject
    {
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public string Name
        {
            // Name reads and writes the NameText of the base class, so both names hold one value.
            get { return NameText; }
            set { NameText = value; }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet)]
        public GadgetType Type { get; set; }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.TestSet, ReferenceOnly = true)]
        public Resource Resource { get; set; }

        /// <summary>
        /// Back link to the owning test, left out of serialization.
        /// </summary>
        public Test Test { get; set; }
    }
}
