using System;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Attributes
{
    /// <summary>
    /// Tells the serializer that a class or a property is written encrypted in the given formats.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
    public class SerializeEncryptedAttribute : Attribute
    {
        public SerializeEncryptedAttribute(ReflectionSerializationFormat format)
        {
            Format = format;
        }

        public ReflectionSerializationFormat Format { get; set; }
    }
}
