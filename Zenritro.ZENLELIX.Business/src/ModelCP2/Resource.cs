/*
 * Represents one media or text item, with header values such as ids, type, format, metadata and
 * play settings, and with content made of text, name, original file name and bytes.
 * FromFileStreamLazy parses only the opening tag from a file stream. It records where the content
 * starts and whether that content is wrapped in <Encrypted>. The first read of Text, Name,
 * OriginalFileName or ImageBytes then calls LoadImageBytes, which reads the content, decrypts it
 * if needed and parses it. The save methods write the bytes to disk and can hold an exclusive
 * handle open until UnlockFile, DeleteFile or Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Web;
using System.Xml;
using Zenritro.ZENLELIX.Business.Helpers;
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using iSET.Client.BussinesLogic;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Names EncryptedResource as the property holding the encrypted value and EncryptionPassword
    /// as the property holding the password.
    /// </summary>
    [SerializeClassToNode(
        EncryptedValuePropertyName = nameof(EncryptedResource),
        EncryptionPasswordPropertyName = nameof(EncryptionPassword)
    )]
    [ReferentialProperty("Id")]
    public class Resource : PersistentNamedObject, IDisposable
    {
        /// <summary>
        /// IsFrontal checks Metadata for this prefix; an audio resource whose Metadata starts with
        /// "f;" counts as frontal.
        /// </summary>
        public const string FrontalMetadataPrefix = "f;";

        internal const string ResourceNodeName = "Res";

        /// <summary>
        /// Name of the child element that LoadContent reads the Name value from.
        /// </summary>
        internal const string NameNodeName = "I";

        private const string CDataStart = "<![CDATA[";

        private const string CDataEnd = "]]>";

        /// <summary>
        /// Marks the end of raw content in GetObjectSize and the end of the whole record that
        /// ToFileStream copies.
        /// </summary>
        private const string ResourceClosingTag = "</Resource>";

        /// <summary>
        /// Separator characters for a list of resource identifiers.
        /// </summary>
        public static readonly string ResourceIdSeparator = ";";

        /// <summary>
        /// These header names equal the property names; FindTag looks each one up as "name=" in the
        /// opening tag.
        /// </summary>
        private const string IdTag = nameof(Id);

        private const string TestCampaignContainerIdTag = nameof(TestCampaignContainerId);

        private const string MediaResourceIdTag = nameof(MediaResourceId);

        private const string FormatTag = nameof(Format);

        private const string TypeTag = nameof(Type);

        private const string MetadataTag = nameof(Metadata);

        private const string AllowStopPlayingTag = nameof(AllowStopPlaying);

        private const string MaximumPlayCountTag = nameof(MaximumPlayCount);

        /// <summary>
        /// FromFileStreamLazy chooses the value by checking whether the content begins with an
        /// &lt;Encrypted&gt; element.
        /// </summary>
        private enum DataType
        {

            /// <summary>
            /// Data is RAW binary data
            /// </summary>
            Raw,

            /// <summary>
            /// Data is encrypted
            /// </summary>
            Encrypted
        }
        private string _text;

        private string _originalFileName;

        private byte[] _imageBytes;

        /// <summary>
        /// This is a temporary file stream to hold a create file lock (i.e., "None" FileShare parameter)
        /// </summary>
        private System.IO.FileStream _lockedFileStream;

        /// <summary>
        /// Stream passed to FromFileStreamLazy. Nothing here closes it, and LoadImageBytes and
        /// ToFileStream seek in it later, so it must stay open while they may run.
        /// </summary>
        private System.IO.FileStream _sourceStream;

        /// <summary>
        /// Password that LoadImageBytes passes to StringCrypt.DecryptStream for encrypted content.
        /// </summary>
        private string _password;

        /// <summary>
        /// Absolute stream position of the content: just after "&lt;Encrypted&gt;" for encrypted
        /// data, otherwise the first byte after the whitespace that follows the opening tag.
        /// </summary>
        private long _dataOffset;

        private Resource.DataType _dataType;

        /// <summary>
        /// True from FromFileStreamLazy until LoadImageBytes completes; the content getters use it
        /// to load on first access.
        /// </summary>
        private bool _isLoadPending;

        /// <summary>
        /// Alias of the base Id, written as the "Id" attribute that LoadFields reads back.
        /// </summary>
        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource, Name = IdTag)]
        public long ResourceId
        {
            get
            {
                return Id;
            }
            set
            {
                Id = value;
            }
        }

        /// <summary>
        /// Position of the record's opening tag; ToFileStream copies from here.
        /// </summary>
        private long _headerOffset;

        private long _testCampaignContainerId;

        private long _mediaResourceId;

        private ResourceType _type;

        private MediaResourceFormat _format;

        private string _metadata;

        private bool _allowStopPlaying;

        private int? _maximumPlayCount;

        private Batch _batch;

        private int _actualPlayCount;

        private string _fileName;

        private List<Resource> _jsResources;

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public long TestCampaignContainerId
        {
            get
            {
                return _testCampaignContainerId;
            }
            set
            {
                _testCampaignContainerId = value;
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public long MediaResourceId
        {
            get
            {
                return _mediaResourceId;
            }
            set
            {
                _mediaResourceId = value;
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public ResourceType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public MediaResourceFormat Format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource, SimpleStringOnly = true)]
        public string Text
        {
            get
            {
                // A pending lazy load runs before the value is returned. Setters don't clear the
                // flag, so a value set while a load is pending is replaced when that load runs.
                if (_isLoadPending)
                {
                    LoadImageBytes();
                }
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource, Name = "Name", SimpleStringOnly = true)]
        public string Name
        {
            get
            {
                if (_isLoadPending)
                {
                    LoadImageBytes();
                }
                // NameText comes from the base class; this property only adds the lazy load.
                return NameText;
            }
            set
            {
                NameText = value;
            }
        }

        [SerializeToNode(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource, SimpleStringOnly = true)]
        public string OriginalFileName
        {
            get
            {
                if (_isLoadPending)
                {
                    LoadImageBytes();
                }
                return _originalFileName;
            }
            set
            {
                _originalFileName = value;
            }
        }

        /// <summary>
        /// Serialized as CDATA; LoadContent reads it back as base64 text inside a CDATA child.
        /// </summary>
        [SerializeToCData(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public byte[] ImageBytes
        {
            get
            {
                if (_isLoadPending)
                {
                    LoadImageBytes();
                }
                return _imageBytes;
            }
            set
            {
                _imageBytes = value;
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public string Metadata
        {
            get
            {
                return _metadata;
            }
            set
            {
                _metadata = value;
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public bool AllowStopPlaying
        {
            get
            {
                return _allowStopPlaying;
            }
            set
            {
                _allowStopPlaying = value;
            }
        }

        [SerializeToAttribute(ReflectionSerializationFormat.Batch | ReflectionSerializationFormat.Resource)]
        public int? MaximumPlayCount
        {
            get
            {
                return _maximumPlayCount;
            }
            set
            {
                _maximumPlayCount = value;
            }
        }

        public bool IsFrontal
        {
            get
            {
                // Only Audio and Video qualify. A Video with Metadata "f;1" is frontal, a Picture
                // with the same Metadata is not, and null Metadata is never frontal.
                return (Type == ResourceType.Audio || Type == ResourceType.Video) &&
                       Metadata != null && Metadata.StartsWith(FrontalMetadataPrefix);
            }
        }

        public Batch Batch
        {
            get
            {
                return _batch;
            }
            set
            {
                _batch = value;
            }
        }

        public Image Image
        {
            get
            {
                // Other types return null without reading ImageBytes. Otherwise every read decodes
                // a new Image, and that Image is IDisposable.
                if (Type != ResourceType.Picture && Type != ResourceType.PictureMap)
                {
                    return null;
                }
                return MakeImage();
            }
        }

        public string EncryptionPassword
        {
            get
            {
                // Throws NullReferenceException when Batch is null.
                return Batch.ResourcesPassword;
            }
        }

        private string _encryptedResource = string.Empty;

        public string EncryptedResource
        {
            get
            {
                return _encryptedResource;
            }
            set
            {
                _encryptedResource = value;

                // If this is filled then we already encrypted it
                IsAlreadyEncrypted = !string.IsNullOrEmpty(value);
            }
        }

        public Resource()
        {
            // Starting with an empty array makes IsEmpty true and lets the save methods write a
            // zero-length file rather than failing on null.
            ImageBytes = new byte[0];
            Text = null;
        }

        /// <summary>
        /// Synchronized on the instance, so concurrent Image reads decode one at a time. The bytes
        /// are copied so that later writes into the ImageBytes array don't reach the image. The
        /// MemoryStream is left open because a GDI+ image loaded from a stream needs that stream
        /// for its whole lifetime.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private Image MakeImage()
        {
            if (ImageBytes == null || ImageBytes.LongLength == 0)
            {
                return null;
            }
            var imageBytesClone = new byte[ImageBytes.Length];
            ImageBytes.CopyTo(imageBytesClone, 0);
            var stream = new MemoryStream(imageBytesClone);
            var image = Image.FromStream(stream);
            return image;
        }

        public int ActualPlayCount
        {
            get { return _actualPlayCount; }
            set { _actualPlayCount = value; }
        }

        /// <summary>
        /// Set by the save methods and cleared only when DeleteFile succeeds.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            private set { _fileName = value; }
        }

        public List<Resource> JsResources
        {
            get { return _jsResources; }
            set { _jsResources = value; }
        }

        /// <summary>
        /// overwriteExistingFile selects FileMode.Create, which truncates or creates, instead of
        /// CreateNew, which throws IOException if the file exists. The file is opened with
        /// FileShare.None. With createLocked the stream stays open in _lockedFileStream, so no
        /// other handle can open the file until UnlockFile runs.
        /// </summary>
        public void SaveToFile(string fileName, bool createLocked, bool overwriteExistingFile)
        {
            var fileStream = new FileStream(fileName, (overwriteExistingFile == true) ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
            fileStream.Write(ImageBytes, 0, ImageBytes.Length);

            FileName = fileName;

            if (createLocked)
            {
                _lockedFileStream = fileStream;
            }
            else
            {
                fileStream.Close();
            }
        }

        public void SaveToFileWithOriginalExtension(string fileName, bool createLocked, bool overwriteExistingFile)
        {
            if (OriginalFileName != null)
            {
                // Only the extension is taken from OriginalFileName: "out.tmp" with
                // OriginalFileName "clip.mp4" becomes "out.mp4".
                fileName = Path.ChangeExtension(fileName, Path.GetExtension(OriginalFileName));
            }

            var fileStream = new FileStream(fileName, (overwriteExistingFile == true) ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
            fileStream.Write(ImageBytes, 0, ImageBytes.Length);

            FileName = fileName;

            if (createLocked)
            {
                _lockedFileStream = fileStream;
            }
            else
            {
                fileStream.Close();
            }
        }

        public void SaveToFileResized(string fileName, bool createLocked, bool overwriteExistingFile, Size newSize, bool preserveAspectRatio = true, InterpolationMode interpolationMode = InterpolationMode.Default)
        {
            // Requires a Picture or PictureMap resource with bytes, because Image is null
            // otherwise and ResizeImage fails on a null image.
            Image image = ResizeImage(Image, newSize, preserveAspectRatio, interpolationMode);

            var fileStream = new FileStream(fileName, (overwriteExistingFile == true) ? FileMode.Create : FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
            // Image.RawFormat comes from a fresh decode of the original bytes, so the file keeps
            // the source format rather than the format of the resized Bitmap.
            image.Save(fileStream, Image.RawFormat);

            FileName = fileName;

            if (createLocked)
            {
                _lockedFileStream = fileStream;
            }
            else
            {
                fileStream.Close();
            }
        }

        /// <summary>
        /// headerOffset must point at the first byte of the record's opening tag. The header is
        /// parsed now and the password is kept for a later decrypt. The stream's position is left
        /// just after the peek below.
        /// </summary>
        public void FromFileStreamLazy(System.IO.FileStream stream, long headerOffset, String password)
        {
            this._sourceStream = stream;
            this._headerOffset = headerOffset;

            _sourceStream.Seek(headerOffset, System.IO.SeekOrigin.Begin);

            this._password = password;

            // Reads bytes up to and including the first '>', so only the opening tag and its
            // attributes are decoded as UTF-8 and parsed here.
            byte[] data = ReadDataToClosingTag(stream);
            string xml = ReadStringFromBytes(data);
            LoadFields(xml);

            // From here on, the first read of any of the four content properties calls
            // LoadImageBytes.
            this._isLoadPending = true;

            Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.SkipWhitespaces(stream);
            long currentPos = stream.Position;
            // Peeks "<Encrypted>".Length, which is 11, characters. On a match the content begins
            // after them; otherwise _dataOffset keeps the position from before the peek, so raw
            // content loses none of its first bytes.
            string dataTag = Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.ReadString(stream, "<Encrypted>".Length);
            if (dataTag.Equals("<Encrypted>"))
            {
                _dataType = DataType.Encrypted;
                _dataOffset = stream.Position;
            }
            else
            {
                _dataType = DataType.Raw;
                _dataOffset = currentPos;
            }
        }

        /// <summary>
        /// The content length is the position FindFirst reports for the end marker minus
        /// _dataOffset, using "&lt;/Encrypted&gt;" for encrypted data and "&lt;/Resource&gt;" for
        /// raw data. Content at 120 with its end marker at 520 gives 400. The result is cast to
        /// int.
        /// </summary>
        private int GetObjectSize()
        {
            int objectSize = 0;

            _sourceStream.Seek(_dataOffset, System.IO.SeekOrigin.Begin);
            if (_dataType == Resource.DataType.Encrypted)
            {
                long dataEndPos = Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.FindFirst(_sourceStream, "</Encrypted>");
                objectSize = (int)(dataEndPos - _dataOffset);
            }
            else
            {
                long dataEndpos = Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.FindFirst(_sourceStream, ResourceClosingTag);
                objectSize = (int)(dataEndpos - _dataOffset);
            }
            return objectSize;
        }

        /// <summary>
        /// Does nothing unless FromFileStreamLazy left a load pending. The flag is cleared only
        /// after parsing succeeds, so a read, decrypt or parse that throws leaves it set, and the
        /// next property read tries again.
        /// </summary>
        public void LoadImageBytes()
        {
            if (!_isLoadPending || _sourceStream == null)
            {
                return;
            }

            // ok, load...
            int objectSize = GetObjectSize();
            byte[] objectData = new byte[objectSize];
            this._sourceStream.Seek(_dataOffset, System.IO.SeekOrigin.Begin);
            this._sourceStream.Read(objectData, 0, objectSize);
            if (this._dataType == Resource.DataType.Encrypted)
            {
                // Encrypted content is decrypted with the password given to FromFileStreamLazy,
                // which yields the XML text LoadContent expects; raw content is decoded as UTF-8
                // XML.
                String inData = StringCrypt.DecryptStream(new MemoryStream(objectData), _password);
                LoadContent(inData);
            }
            if (this._dataType == Resource.DataType.Raw)
            {
                string xml = ReadStringFromBytes(objectData);
                LoadContent(xml);
            }
            this._isLoadPending = false;
        }

        /// <summary>
        /// Copies the record's bytes unchanged, from the opening tag through "&lt;/Resource&gt;",
        /// without decrypting or loading anything. With the header at 100 and the closing tag found
        /// at 500, it copies 500 - 100 + 11 = 411 bytes. FromFileStreamLazy must have set
        /// _sourceStream first.
        /// </summary>
        public void ToFileStream(System.IO.FileStream stream)
        {
            _sourceStream.Seek(_dataOffset, System.IO.SeekOrigin.Begin);
            long dataEndpos = Zenritro.ZENLELIX.Business.ModelCP2.Serialization.FileStreamOperation.FindFirst(_sourceStream, ResourceClosingTag);
            int objectSize = (int)(dataEndpos - _headerOffset + ResourceClosingTag.Length);
            byte[] objectData = new byte[objectSize];
            _sourceStream.Seek(_headerOffset, System.IO.SeekOrigin.Begin);
            _sourceStream.Read(objectData, 0, objectSize);
            stream.Write(objectData, 0, objectSize);
        }

        /// <summary>
        /// Only non-empty values overwrite properties. Metadata is the exception: it is always
        /// assigned and becomes an empty string when the attribute is absent, because FindTag then
        /// returns one. Id and MediaResourceId go through Convert.ToInt32 and
        /// TestCampaignContainerId through Convert.ToInt64. Format and Type must name an enum
        /// member, since Enum.Parse here is case-sensitive and throws otherwise. AllowStopPlaying
        /// must be "true" or "false" in any casing.
        /// </summary>
        private void LoadFields(string header)
        {
            // Read from header!
            string strVal = FindTag(header, IdTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                Id = Convert.ToInt32(strVal);
            }
            strVal = FindTag(header, TestCampaignContainerIdTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                TestCampaignContainerId = Convert.ToInt64(strVal);
            }
            strVal = FindTag(header, MediaResourceIdTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                MediaResourceId = Convert.ToInt32(strVal);
            }
            strVal = FindTag(header, FormatTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                Format = (MediaResourceFormat)Enum.Parse(typeof(MediaResourceFormat), strVal);
            }
            strVal = FindTag(header, TypeTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                Type = (ResourceType)Enum.Parse(typeof(ResourceType), strVal);
            }
            strVal = FindTag(header, MetadataTag);
            Metadata = strVal;
            strVal = FindTag(header, AllowStopPlayingTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                AllowStopPlaying = bool.Parse(strVal);
            }
            strVal = FindTag(header, MaximumPlayCountTag);
            if (!string.IsNullOrEmpty(strVal))
            {
                MaximumPlayCount = int.Parse(strVal);
            }
        }

        /// <summary>
        /// The dummy root lets content made of several sibling elements be parsed as one document
        /// through InnerXml. Text, Name and OriginalFileName become null when their element is
        /// missing. ImageBytes keeps its current value unless its element has a CDATA child.
        /// </summary>
        private void LoadContent(string contentXml)
        {
            var xmlHeader = "<Dummy></Dummy>";
            var doc = new XmlDocument();
            doc.LoadXml(xmlHeader);
            // This is para Sub xml resource
            var xmlNodeResource = doc.DocumentElement;

            xmlNodeResource.InnerXml = contentXml;

            Text = ReadItemFromXml(xmlNodeResource, "Text");
            Name = ReadItemFromXml(xmlNodeResource, NameNodeName);
            OriginalFileName = ReadItemFromXml(xmlNodeResource, "OriginalFileName");
            var xmlNodeList = xmlNodeResource.SelectNodes("ImageBytes");
            if (xmlNodeList.Count > 0 && xmlNodeList[0].FirstChild != null && xmlNodeList[0].FirstChild.NodeType == XmlNodeType.CDATA)
            {
                ImageBytes = Convert.FromBase64String(xmlNodeList[0].FirstChild.Value);
            }
        }

        /// <summary>
        /// Uses the first node that matches xpath. A CDATA child holds base64 of a
        /// BinaryFormatter-serialized string, and empty decoded bytes give null. A text child gives
        /// its value, and a node without a child gives XmlNode.Value, which is null for an element.
        /// </summary>
        private string ReadItemFromXml(XmlNode parentNode, string xpath)
        {
            string result = null;
            XmlNodeList xmlNodeList = parentNode.SelectNodes(xpath);
            if (xmlNodeList.Count > 0)
            {
                if (xmlNodeList[0].FirstChild != null)
                {
                    if (xmlNodeList[0].FirstChild.NodeType == XmlNodeType.CDATA)
                    {
                        byte[] data = Convert.FromBase64String(xmlNodeList[0].FirstChild.Value);
                        if (data.Length > 0)
                        {
                            using (MemoryStream ms = new MemoryStream(data))
                            {
                                var binFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new StringOnlyBinder() };
                                result = (string)binFormatter.Deserialize(ms);
                            }
                        }
                    }
                    else
                    {
                        result = xmlNodeList[0].FirstChild.Value;
                    }
                }
                else
                {
                    result = xmlNodeList[0].Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Only plain strings are accepted; any serialized object type is rejected.
        /// </summary>
        private sealed class StringOnlyBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                throw new SerializationException("Unexpected type in serialized text: " + typeName);
            }
        }

        /// <summary>
        /// Returns the value after the first occurrence of tagName + "=" anywhere in the header and
        /// treats the character after "=" as the delimiter. For &lt;Resource Type="Video"&gt; and
        /// "Type", the delimiter is '"' and the loop collects Video". The trailing quote is then
        /// dropped and the rest is HTML-decoded to Video. A missing tag yields an empty string.
        /// </summary>
        private string FindTag(string header, string tagName)
        {
            var startTag = tagName + "=";
            var indx = header.IndexOf(startTag);
            char delimiter;
            var builder = new StringBuilder();

            if (indx >= 0)
            {
                indx = indx + startTag.Length;
                delimiter = header[indx];
                indx++;

                char newChar;
                do
                {
                    newChar = header[indx];
                    builder.Append(newChar);
                    indx++;
                } while (newChar != delimiter && indx < header.Length - 1);

                // If this is the delimiter, we need to remove from the data...
                if (newChar == delimiter && builder.Length > 0)
                {
                    builder.Length = builder.Length - 1;
                }
            }

            return HttpUtility.HtmlDecode(builder.ToString());
        }

        private string ReadStringFromBytes(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Reads one byte at a time and keeps the final '&gt;'. It also stops when ReadByte returns
        /// 0 or -1, the end of the stream.
        /// </summary>
        private byte[] ReadDataToClosingTag(FileStream stream)
        {
            var bytesToReturn = new List<byte>();
            int value;
            do
            {
                value = stream.ReadByte();
                bytesToReturn.Add((byte)value);
            } while (value != '>' && value > 0);

            return bytesToReturn.ToArray();
        }

        /// <summary>
        /// After the first call the field is null, so later calls do nothing.
        /// </summary>
        public void UnlockFile()
        {
            if (_lockedFileStream != null)
            {
                _lockedFileStream.Close();
                _lockedFileStream = null;
            }
        }

        /// <summary>
        /// The lock is released first because the held stream was opened with FileShare.None, which
        /// would make File.Delete fail. Delete errors are swallowed and FileName is kept, so a
        /// later call tries again. With no file name, or no file on disk, nothing happens.
        /// </summary>
        public void DeleteFile()
        {
            UnlockFile();

            if (!string.IsNullOrEmpty(FileName))
            {
                if (File.Exists(FileName))
                {
                    try
                    {
                        File.Delete(FileName);
                        FileName = null;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Disposal only removes the file written by a save method; the stream given to
        /// FromFileStreamLazy stays open.
        /// </summary>
        public void Dispose()
        {
            DeleteFile();
        }

        /// <summary>
        /// With preserveAspectRatio the smaller scale factor is used, so the result fits inside
        /// size. For 800x600 into 400x400 the factors are 0.5 and 0.667; 0.5 wins and gives
        /// 400x300. Without it, the image is stretched to exactly size. The result is a new Bitmap,
        /// and the input image is not disposed.
        /// </summary>
        public static Image ResizeImage(Image image, Size size, bool preserveAspectRatio = true, InterpolationMode interpolationMode = InterpolationMode.Default)
        {
            int newWidth, newHeight;
            if (preserveAspectRatio)
            {
                int originalWidth = image.Width;
                int originalHeight = image.Height;
                float percentWidth = (float)size.Width / (float)originalWidth;
                float percentHeight = (float)size.Height / (float)originalHeight;
                float percent = percentHeight < percentWidth ? percentHeight : percentWidth;
                newWidth = (int)(originalWidth * percent);
                newHeight = (int)(originalHeight * percent);
            }
            else
            {
                newWidth = size.Width;
                newHeight = size.Height;
            }
            Image newImage = new Bitmap(newWidth, newHeight);
            using (Graphics graphicsHandle = Graphics.FromImage(newImage))
            {
                graphicsHandle.InterpolationMode = interpolationMode;
                graphicsHandle.DrawImage(image, 0, 0, newWidth, newHeight);
            }
            return newImage;
        }

        public bool IsEmpty
        {
            get
            {
                // Reading ImageBytes here can trigger a pending lazy load.
                return ImageBytes == null || ImageBytes.Length == 0; 
            }
        }

        public Resource Clone()
        {
            // Shallow copy: the clone shares the byte array, the JsResources list, Batch, the
            // source stream, the locked stream and FileName. Disposing either copy therefore
            // deletes the file both refer to.
            return (Resource)MemberwiseClone();
        }
    }
}
