/*
 * Describes a device as a serialized node in the Test format. Identity, system type and version,
 * and model are written as attributes, and the resolution as an optional child node.
 */
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// The mobile device a test set was taken on.
    /// </summary>
    [SerializeClassToNode]
    public class MobileDeviceInfo : PersistentObject
    {
        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public string DeviceId { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public MobileOperatingSystemType OperatingSystemType { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public string OperatingSystemVersion { get; set; }

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public string Model { get; set; }

        /// <summary>
        /// Has no serialization attribute, so it is not written and is not restored when read back.
        /// </summary>
        public ulong RamSize { get; set; }

        /// <summary>
        /// Optional, so a missing node is accepted and a null value may be left out.
        /// </summary>
        [SerializeToNode(ReflectionSerializationFormat.Test, Optional = true)]
        public MobileResolution Resolution { get; set; }
    }
}
