/*
 * Marks a property to be written as an attribute for the given serialization formats. Name starts
 * empty; Resource sets it so that ResourceId is written as "Id".
 */
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SerializeToAttributeAttribute : Attribute
    {

        public SerializeToAttributeAttribute(ReflectionSerializationFormat format)
        {
            Format = format;
            Name = string.Empty;
        }

        public ReflectionSerializationFormat Format { get; set; }

        public string Name { get; set; }
    }
}
