/*
 * Converts objects to and from strings in several forms: plain XML, Base64 of gzipped XML, Base64
 * of gzipped or raw BinaryFormatter output, and Base64 of XML that is gzipped and then encrypted
 * with Rijndael under a password. Each Write method pairs with the Read method of the same suffix,
 * and a string only round-trips through its matching pair with the same T. The binary readers
 * resolve types through RequestedTypeBinder, and GetCryptKey builds the password the crypt methods
 * take.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;
using Zenritro.ZENLELIX.Business.Service;

namespace Zenritro.ZENLELIX.Business
{
    public static class TestManager
    {
        /// <summary>
        /// The empty prefix and namespace pair stops the serializer from adding its default xsi and
        /// xsd declarations to the root element.
        /// </summary>
        public static string WriteToXml<T>(T obj)
        {
            using (var xml = new StringWriter())
            using (var writer = XmlWriter.Create(xml))
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                //Clear all namespaces
                ns.Add("", "");
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, obj, ns);
                return xml.ToString();
            }
        }

        /// <summary>
        /// Passing "" as the default namespace matches elements written without a namespace, as
        /// WriteToXml writes them.
        /// </summary>
        public static T ReadFromXml<T>(string str)
        {
            using (var strReader = new StringReader(str))
            using (var xmlReaderOfTest = XmlReader.Create(strReader))
            {
                //Clear all namespaces
                XmlSerializer serializer = new XmlSerializer(typeof(T), "");
                return (T)serializer.Deserialize(xmlReaderOfTest);
            }
        }

        /// <summary>
        /// Data flows from the serializer into gzip, then into the MemoryStream, and the compressed
        /// bytes are returned as Base64.
        /// </summary>
        public static string WriteToZip<T>(T obj)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(zip, obj);
                }
                // The gzip stream must be disposed first so its final block is written; ToArray
                // still works after that disposal closes the MemoryStream.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Reverses WriteToZip; input that is not valid Base64 throws FormatException before any
        /// decompression.
        /// </summary>
        public static T ReadFromZip<T>(string str)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(str)))
            {
                using (var zip = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    return (T)serializer.Deserialize(zip);
                }
            }
        }

        /// <summary>
        /// Same layering as WriteToZip but with BinaryFormatter, so T and every object it
        /// references must be serializable.
        /// </summary>
        public static string WriteToBinZip<T>(T obj)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new System.IO.Compression.GZipStream(output, System.IO.Compression.CompressionMode.Compress))
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(zip, obj);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static T ReadFromBinZip<T>(string str)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(str)))
            {
                using (var zip = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress))
                {
                    // The binder decides which type names in the stream may be bound during
                    // deserialization.
                    IFormatter formatter = new BinaryFormatter { Binder = new RequestedTypeBinder<T>() };
                    return (T)formatter.Deserialize(zip);
                }
            }
        }

        /// <summary>
        /// Binary serialization without compression; ReadFromBin is its counterpart.
        /// </summary>
        public static string WriteToBin<T>(T obj)
        {
            using (var output = new MemoryStream())
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Serialize(output, obj);
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static T ReadFromBin<T>(string str)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(str)))
            {
                IFormatter formatter = new BinaryFormatter { Binder = new RequestedTypeBinder<T>() };
                return (T)formatter.Deserialize(input);
            }
        }

        /// <summary>
        /// The serializer writes into gzip, gzip into the CryptoStream, and the CryptoStream
        /// encrypts into output. The password serves as both key and IV source: for Rijndael,
        /// CreateCryptoTransformSym derives a 32-byte key and a 16-byte IV, each by PBKDF2 with
        /// 1105 iterations and the password's UTF-8 bytes as salt.
        /// </summary>
        public static string WriteToCrypt<T>(T obj, string password)
        {
            using (var output = new MemoryStream())
            {
                var transform = Encryption.CreateCryptoTransformSym(Encryption.CryptoAlgorithmType.Rijndael, password, password, true);
                using (var crypt = new CryptoStream(output, transform, CryptoStreamMode.Write))
                {
                    using (var zip = new System.IO.Compression.GZipStream(crypt, System.IO.Compression.CompressionMode.Compress))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        serializer.Serialize(zip, obj);
                    }
                }
                // Disposing gzip and then the CryptoStream flushes the final padded block; reading
                // output before both are closed would return truncated ciphertext.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// Undoes WriteToCrypt in reverse order: Base64, decrypt, gunzip, deserialize. A different
        /// password yields a different key and IV, so decryption or decompression usually throws.
        /// </summary>
        public static T ReadFromCrypt<T>(string str, string password)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(str)))
            {
                var transform = Encryption.CreateCryptoTransformSym(Encryption.CryptoAlgorithmType.Rijndael, password, password, false);
                using (var crypt = new CryptoStream(input, transform, CryptoStreamMode.Read))
                {
                    using (var zip = new System.IO.Compression.GZipStream(crypt, System.IO.Compression.CompressionMode.Decompress))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        return (T)serializer.Deserialize(zip);
                    }
                }
            }
        }

        /// <summary>
        /// Takes Base64 text as a stream and decodes it on the fly with FromBase64Transform, so the
        /// whole string is never held in memory; disposing the outer CryptoStream also closes the
        /// caller's input stream.
        /// </summary>
        public static T ReadFromCrypt<T>(Stream input, string password)
        {
            using (var fb64 = new CryptoStream(input, new FromBase64Transform(), CryptoStreamMode.Read))
            {
                var transform = Encryption.CreateCryptoTransformSym(Encryption.CryptoAlgorithmType.Rijndael, password, password, false);
                using (var crypt = new CryptoStream(fb64, transform, CryptoStreamMode.Read))
                {
                    using (var zip = new System.IO.Compression.GZipStream(crypt, System.IO.Compression.CompressionMode.Decompress))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        return (T)serializer.Deserialize(zip);
                    }
                }
            }
        }

        public static ITestService CreateServiceReference(ITestServiceFactory factory)
        {
            ITestService test = factory.CreateInstance();
            return test;
        }

        /// <summary>
        /// The two keys are joined with a dot and uppercased, so "ab" and "cd" give "AB.CD" and key
        /// case does not change the derived password.
        /// </summary>
        public static string GetCryptKey(string testKey, string studentKey)
        {
            return string.Format("{0}.{1}", testKey, studentKey).ToUpperInvariant();

        }

        // Binds T, the types derived from it (an Image is written as a Bitmap) and the types of T's serialized fields
        private sealed class RequestedTypeBinder<T> : SerializationBinder
        {
            /// <summary>
            /// Handles any name that is not T or derived from it, using T's declared field types.
            /// </summary>
            private readonly SerializationBinder _fieldTypes = new ReflectionSerializer<object>.DeclaredTypeBinder(typeof(T));

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Passing false makes an unresolvable name return null instead of throwing.
                var type = Type.GetType(System.Reflection.Assembly.CreateQualifiedName(assemblyName, typeName), false);
                // A resolved type is accepted directly only if it can be assigned to T; anything
                // else goes to the field-type binder.
                return type != null && typeof(T).IsAssignableFrom(type) ? type : _fieldTypes.BindToType(assemblyName, typeName);
            }
        }
    }
}
