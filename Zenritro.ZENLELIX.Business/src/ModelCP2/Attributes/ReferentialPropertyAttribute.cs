using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Attributes
{
    /// <summary>
    /// Attribut pour déterminer la propriété à utiliser pour résoudre dans IdRéférentiel dans Hapi
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ReferentialPropertyAttribute : Attribute
    {
        /// <summary>
        /// Backing field for Name; the constructor stores the argument here unchanged, so a null or
        /// empty property name is kept as given and only surfaces when the marker is read.
        /// </summary>
        string _name;
        /// <summary>
        /// Attribut pour déterminer la propriété à utiliser pour résoudre dans IdRéférentiel dans Hapi
        /// </summary>
        /// <param name="propertyName"></param>
        public ReferentialPropertyAttribute(string propertyName)
        {
            // AllowMultiple = false allows one marker per class, so a class has exactly one lookup
            // property name.
            Name = propertyName;
        }

        /// <summary>
        /// Nom de la propriété
        /// </summary>
        public String Name { get { return _name; } set { _name = value; } }
    }
}
