/*
 * Marks a property to be serialized as a child node for the given formats. The constructor sets
 * the node name and back-reference name to empty and every flag to false. Resource, for example,
 * sets SimpleStringOnly on its text properties and names the node for Name "Name".
 */
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SerializeToNodeAttribute : Attribute
    {
        public SerializeToNodeAttribute(ReflectionSerializationFormat format)
        {
            BackReferencePropertyName = string.Empty;
            Format = format;
            Name = string.Empty;
            ReferenceOnly = false;
            SimpleStringOnly = false;
            Optional = false;
        }

        public string BackReferencePropertyName { get; set; }

        public ReflectionSerializationFormat Format { get; set; }

        public string Name { get; set; }

        public bool ReferenceOnly { get; set; }

        public bool SimpleStringOnly { get; set; }

        public bool Optional { get; set; }
    }
}
