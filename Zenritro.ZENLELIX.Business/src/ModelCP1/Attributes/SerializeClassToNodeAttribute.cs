/*
 * Attribute allowed once per class that carries three name settings, each set to an empty string
 * by the constructor so an unset value is not null.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP1.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SerializeClassToNodeAttribute : Attribute
    {
        public SerializeClassToNodeAttribute()
        {
            this.EncryptedValuePropertyName = string.Empty;
            this.EncryptionPasswordPropertyName = string.Empty;
            this.Name = string.Empty;
        }

        public string EncryptedValuePropertyName { get; set; }
        public string EncryptionPasswordPropertyName { get; set; }
        public string Name { get; set; }

    }
}
