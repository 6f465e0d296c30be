/*
 * A persistent named resource holding HTML text and image bytes, both written for the Batch and
 * Resource serialization formats. The class attribute points serialization at EncryptedResource
 * for the encrypted value and at EncryptionPassword, which reads the password from the owning
 * Batch, so Batch must be set before that property is read. The Image property is rebuilt lazily
 * from ImageBytes on its first read and then cached.
 */
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Zenritro.ZENLELIX.Business.ModelCP1.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP1.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP1
{
    [ReferentialProperty("Id")]
    [SerializeClassToNode(EncryptedValuePropertyName = "EncryptedResource", EncryptionPasswordPropertyName = "EncryptionPassword")]
    public class Resource : PersistentNamedObject
    {
        #region Const

        internal const string PREFIX = "Res";

        internal const string HELP_PREFIX = "I";

        #endregion Const

        #region Fields

        private Image _image;
        private string _text;
        private byte[] _imageBytes;
        private Batch _batch;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Aliases the inherited Id so that it is serialized under the name "Id".
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource, Name = "Id")]
        public long ResourceId
        {
            get { return Id; }
            set { Id = value; }
        }

        /// <summary>
        /// HTML code of the resource.
        /// </summary>
        [SerializeToCData(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Fake property to serialize.
        /// </summary>
        [SerializeToCData(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { _imageBytes = value; }
        }
        
        public Batch Batch
        {
            get { return _batch; }
            set { _batch = value; }
        }

        #endregion Properties

        #region Help

        /// <summary>
        /// Setting Image does not update ImageBytes; the getter returns a set image as it is and
        /// decodes ImageBytes only while _image is null.
        /// </summary>
        public Image Image
        {
            get
            {
                DeserializeImageFromImageBytes();
                return _image;
            }
            set { _image = value; }
        }

        /// <summary>
        /// Helper method to restore _image from _imageBytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void DeserializeImageFromImageBytes()
        {
            // The Synchronized attribute locks on the instance, so concurrent first reads decode
            // only once and later reads return the cached image.
            if (_image != null)
                return;

            // An empty or missing byte array leaves _image null, which is the state the
            // constructor sets up.
            if (ImageBytes == null || ImageBytes.LongLength == 0)
                return;            
            
            using (MemoryStream ms = new MemoryStream(ImageBytes))
            {
                // originalImage depends on ms, which is disposed when the using block ends; the
                // value cached is the one returned by the TestManager round trip instead.
                Image originalImage = Image.FromStream(ms);
                string serialized = TestManager.WriteToBin(originalImage);
                Image deserialized = TestManager.ReadFromBin<Image>(serialized);
                _image = deserialized;
            }
        }

        #endregion Help

        #region Encryption/Decryption

        /// <summary>
        /// Throws a NullReferenceException if Batch has not been assigned.
        /// </summary>
        public string EncryptionPassword { get { return Batch.ResourcesPassword; } }

        public string EncryptedResource
        {
            get { return _encryptedResource; }
            set
            {
                // A non-empty value marks the resource as already encrypted; null or empty marks
                // it as not encrypted.
                _encryptedResource = value;
                IsAlreadyEncrypted = !string.IsNullOrEmpty(value);
            }
        }

        private string _encryptedResource = string.Empty;

        #endregion Encryption/Decryption

        /// <summary>
        /// Starting with an empty byte array means the Image getter returns null without trying to
        /// decode anything.
        /// </summary>
        public Resource()
        {
            ImageBytes = new byte[0];
            Text = null;
        }
    }
}
