using System;
using Zenritro.ZENLELIX.Business.ModelCP1.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP1.Attributes
{
    /// <summary>
    /// SerializeToCData attribute indicates CData element that will be used instead of just value,
    /// so serialized XML will produce correct results
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SerializeToCDataAttribute : Attribute
    {
        public SerializeToCDataAttribute(ReflectionSerializationFormat format)
        {
            Format = format;
            Name = string.Empty;
        }

        ReflectionSerializationFormat _format;
        public ReflectionSerializationFormat Format
        {
            get { return _format; } 
            set { _format = value; }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
