/*
 * Marks a property, at most once, to be written as an attribute by the reflection serializer,
 * carrying the serialization format and a name that starts empty.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP1.Attributes
{
    using System;
    using Zenritro.ZENLELIX.Business.ModelCP1.Serialization;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SerializeToAttributeAttribute : Attribute
    {
        private string name;
        private ReflectionSerializationFormat format;

        #region Constructor
        /// <summary>
        /// Name is set to an empty string rather than left null, so readers of it see a string even
        /// when no name was assigned.
        /// </summary>
        public SerializeToAttributeAttribute(ReflectionSerializationFormat format)
        {
            Format = format;
            Name = string.Empty;
        }
        #endregion

        public ReflectionSerializationFormat Format
        {
            get { return format; }
            set { format = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
