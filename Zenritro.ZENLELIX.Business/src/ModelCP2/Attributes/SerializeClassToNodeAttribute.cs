/*
 * Marks a class, once at most, with a node name and the names of two of its properties: one
 * holding an encrypted value and one holding the password for it.
 */
using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Attributes {
    /// <summary>
    /// AllowMultiple is false, so the compiler rejects a second use on the same class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SerializeClassToNodeAttribute : Attribute {
        private string _encryptionPasswordPropertyName;
        private string _encryptedValuePropertyName;
        private string _name;

        /// <summary>
        /// All three names start as empty strings, so any setting left out when the attribute is
        /// applied reads as string.Empty, not null.
        /// </summary>
        public SerializeClassToNodeAttribute() {
            EncryptedValuePropertyName = string.Empty;
            EncryptionPasswordPropertyName = string.Empty;

            Name = string.Empty;
        }

        public string EncryptedValuePropertyName {
            get { return _encryptedValuePropertyName; }
            set {
                _encryptedValuePropertyName = value;
            }
        }
        public string EncryptionPasswordPropertyName {
            get { return _encryptionPasswordPropertyName; }
            set {
                _encryptionPasswordPropertyName = value;
            }
        }
        public string Name {
            get { return _name; }
            set {
                _name = value;
            }
        }
    }
}
