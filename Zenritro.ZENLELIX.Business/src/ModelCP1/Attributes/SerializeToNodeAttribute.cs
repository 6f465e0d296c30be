/*
 * Marks a property, at most once per property, for serialization to a node, carrying a
 * serialization format plus an optional node name, a back-reference property name and two flags.
 * The constructor takes only the format and sets the other values to empty strings and false, so
 * callers change them through named arguments on the attribute. Each property is a plain wrapper
 * over its backing field with no validation.
 */
using System;
using Zenritro.ZENLELIX.Business.ModelCP1.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP1.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SerializeToNodeAttribute : Attribute
    {
        #region Fields

        private string _backReferencePropertyName;
        
        private ReflectionSerializationFormat _format;
        
        private string _name;
        
        private bool _referenceOnly;
        
        private bool _simpleStringOnly;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only the format is required; Name and BackReferencePropertyName start as String.Empty
        /// rather than null, and both flags start false.
        /// </summary>
        public SerializeToNodeAttribute(ReflectionSerializationFormat format)
        {
            BackReferencePropertyName = String.Empty;
            Format = format;
            Name = String.Empty;
            ReferenceOnly = false;
            SimpleStringOnly = false;
        }

        #endregion Constructors

        #region Properties

        public string BackReferencePropertyName
        {
            get { return _backReferencePropertyName; }
            
            set { _backReferencePropertyName = value; }
        }

        public ReflectionSerializationFormat Format
        {
            get { return _format; }
            
            set { _format = value; }
        }

        public string Name
        {
            get { return _name; }
            
            set { _name = value; }
        }

        public bool ReferenceOnly
        {
            get { return _referenceOnly; }
            
            set { _referenceOnly = value; }
        }

        public bool SimpleStringOnly
        {
            get { return _simpleStringOnly; }
            
            set { _simpleStringOnly = value; }
        }

        #endregion Properties
    }
}
