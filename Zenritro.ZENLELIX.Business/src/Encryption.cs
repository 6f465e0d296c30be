using System;
using System.Text;
using System.Security.Cryptography;

namespace Zenritro.ZENLELIX.Business
{
    public sealed class Encryption
    {
        #region Hashes

        /// <summary>
        /// The default hash algorithm to use
        /// </summary>
        private const HashAlgorithmType DefaultHashAlgorithm = HashAlgorithmType.SHA256;

        /// <summary> This is the algorithm MD5, SHA1, SHA256, SHA384, SHA512
        /// 
        /// MD5 is a 128-bit hash algorithm that was created by Ron Rivest and 
        /// is used to produce a message digest.  The digest is most commonly 
        /// used for signing files or a mathematical stream.  The MD5 algorithm
        /// takes any size input message and outputs a fixed size fingerprint or "message digest".
        /// As far as security is concerned, MD5 is cryptographically
        /// broken and unsuitable for further use. 
        /// 
        /// SHA (Secure Hash Algorithm), is a 160-bit hash algorithm published
        /// by NIST and is patterned after Ron Rivest's MD4 cryptographic
        /// algorithm.  
        /// </summary>
        public enum HashAlgorithmType
        {
            MD5,
            SHA1,
            SHA256,
            SHA384,
            SHA512
        }

        /// <summary>
        /// Creates a hash algorithm object to be used for hashing
        /// </summary>
        /// <param name="eAlgorithm">The hash algorithm to create</param>
        /// <returns>Some object that is based on HashAlgorithm</returns>
        private static HashAlgorithm CreateHashAlgorithm(HashAlgorithmType eAlgorithm)
        {
            HashAlgorithm provider = null;

            switch (eAlgorithm)
            {
                case HashAlgorithmType.MD5:
                    provider = new MD5CryptoServiceProvider();
                    break;

                case HashAlgorithmType.SHA1:
                    provider = new SHA1CryptoServiceProvider();
                    break;

                case HashAlgorithmType.SHA256:
                    provider = new SHA256Managed();
                    break;

                case HashAlgorithmType.SHA384:
                    provider = new SHA384Managed();
                    break;

                case HashAlgorithmType.SHA512:
                    provider = new SHA512Managed();
                    break;

                default:
                    throw new ArgumentException("The hash algorithm you are trying to use is invalid: " + eAlgorithm, "eAlgorithm");
            }

            return provider;
        }

        #endregion

        #region Crypto

        /// <summary>
        /// The default encryption algorithm to use
        /// </summary>
        private const CryptoAlgorithmType DefaultCryptoAlgorithm = CryptoAlgorithmType.Rijndael;

        /// <summary> This is the algorithm DES, RC2, Rijndael/AES, or TripleDES
        /// 
        /// DES is the Data Encryption Standard. It was developed by 
        /// IBM for the US government and is the old DES standard (56-bit key).
        /// 
        /// RC = Rivest Cipher, ARC2, a block encryption algorithm designed 
        /// by Rivest in 1987 (http://www.rsasecurity.com/) It can use a variable key size. 
        /// 
        /// RIJNDAEL / AES algorithm is a symmetric block cipher that can process data 
        /// blocks of 128 bits, using cipher keys with lengths of 128, 
        /// 192, and 256 bits.  AES is officially approved by the U.S. Government.
        /// 
        /// Triple DES (3DES) is a minor variation of DES. It is the DES block 
        /// cipher applied three times in a row, usually with three different 
        /// keys. This is an easy way to get a very strong algorithm.
        /// 
        /// </summary>
        public enum CryptoAlgorithmType
        {
            DES,
            RC2,
            Rijndael,
            TripleDES
        }

        private const int iterations = 1105;

        /// <summary>
        /// Creates a cryptotransform object to use.
        /// </summary>
        /// <param name="cryptoAlgorithm">The crypto algorithm type to use in creating the transform</param>
        /// <param name="key">The key to use</param>
        /// <param name="IV">The IV to use.</param>
        /// <param name="encrypt">True to create an encryptor, false to create a decryptor</param>
        /// <returns>An ICryptoTransform type to use.</returns>
        public static ICryptoTransform CreateCryptoTransformSym(CryptoAlgorithmType cryptoAlgorithm, string key, string IV, bool encrypt)
        {
            SymmetricAlgorithm provider = null;

            switch (cryptoAlgorithm)
            {
                case CryptoAlgorithmType.DES:
                    provider = new DESCryptoServiceProvider();
                    break;

                case CryptoAlgorithmType.RC2:
                    provider = new RC2CryptoServiceProvider();
                    break;

                case CryptoAlgorithmType.Rijndael:
                    provider = new RijndaelManaged();
                    break;

                case CryptoAlgorithmType.TripleDES:
                    provider = new TripleDESCryptoServiceProvider();
                    break;

                default:
                    throw new ArgumentException("The symmetric algorithm you are trying to use is invalid: " + cryptoAlgorithm, "eAlgorithm");
            }

            try
            {
                if (provider == null)
                {
                    throw new ArgumentNullException("provider", "The symmetric algorithm provider must withot be null.");
                }

                ICryptoTransform transform = null;

                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                Rfc2898DeriveBytes deriveBytesKey = new Rfc2898DeriveBytes(key, keyBytes, iterations);
                try
                {
                    byte[] ivBytes = Encoding.UTF8.GetBytes(IV);
                    Rfc2898DeriveBytes deriveBytesIV = new Rfc2898DeriveBytes(IV, ivBytes, iterations);
                    try
                    {
                        // Max Key Size is used, the IV is one block
                        byte[] keyData = deriveBytesKey.GetBytes(provider.LegalKeySizes[0].MaxSize / 8);
                        byte[] ivData = deriveBytesIV.GetBytes(provider.BlockSize / 8);

                        if (encrypt)
                        {
                            transform = provider.CreateEncryptor(keyData, ivData);
                        }
                        else
                        {
                            transform = provider.CreateDecryptor(keyData, ivData);
                        }
                        return transform;
                    }
                    finally
                    {
                        deriveBytesIV.Reset();

                    }
                }
                finally
                {
                    deriveBytesKey.Reset();
                }
            }
            finally
            {
                provider.Clear();
            }
        }

        /// <summary>
        /// Encrypts or decrypts a byte array based on a crypto transform
        /// </summary>
        /// <param name="bInput">Input byte array to transform</param>
        /// <param name="transform">Crypto transform object to use</param>
        /// <returns>Transformed data as a byte array</returns>
        private static byte[] TransformByteArray(byte[] bInput, ICryptoTransform transform)
        {
            return transform.TransformFinalBlock(bInput, 0, bInput.Length);
        }
        #endregion

        #region Hashed Methods

        /// <summary>
        /// Hashes a string
        /// </summary>
        /// <param name="input">String to hash</param>
        /// <param name="hashAlgorithm">This is the hash algorithm MD5, SHA1, SHA256, SHA384, SHA512</param>
        /// <returns>The hashed output as a string</returns>
        public static string HashString(string input, HashAlgorithmType hashAlgorithm = DefaultHashAlgorithm)
        {
            using (var hash = CreateHashAlgorithm(hashAlgorithm))
            {
                var result = hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// Verifies that the hashed value is the same as this hashed value
        /// </summary>
        /// <param name="input">Input we want to see if hashes to the same value</param>
        /// <param name="hashed">The hashed value we want to match to</param>
        /// <param name="hashAlgorithm">This is the hash algorithm we are matching against MD5, SHA1, SHA256, SHA384, SHA512</param>
        /// <returns>True if matches, false if not</returns>
        public static bool VerifyHashString(string input, string hashed, HashAlgorithmType hashAlgorithm = DefaultHashAlgorithm)
        {
            if ((hashed == null) || (hashed.Trim().Length == 0) || (input == null) || (input.Trim().Length == 0))
            {
                return false;
            }

            return (0 == string.Compare(hashed, HashString(input, hashAlgorithm), false));
        }

        #endregion

        #region Encryption 

        /// <summary>
        /// Encrypts a string symmetrically
        /// </summary>
        /// <param name="input">String to encrypt</param>
        /// <param name="key">Key to use for encryption</param>
        /// <param name="eAlgorithm">Symmetric Algorithm to use to encrypt</param>
        /// <returns>The encrypted string</returns>
        public static string EncryptSym(string input, byte[] key, CryptoAlgorithmType eAlgorithm = DefaultCryptoAlgorithm)
        {
            var skey = Encoding.UTF8.GetString(key);

            return EncryptSym(input, skey, eAlgorithm);
        }

        public static string EncryptSym(string input, string key, CryptoAlgorithmType eAlgorithm = DefaultCryptoAlgorithm)
        {
            var output = Encoding.UTF8.GetBytes(input);

            var encrypted = EncryptSym(output, key, eAlgorithm);

            var encstr = Convert.ToBase64String(encrypted);

            return encstr;
        }

        /// <summary>
        /// Encrypts bytes symmetrically
        /// </summary>
        /// <param name="bInput">Bytes to encrypt</param>
        /// <param name="key">Key to use for encryption</param>
        /// <param name="eAlgorithm">Symmetric Algorithm to use to encrypt</param>
        /// <returns>The encrypted bytes</returns>
        public static byte[] EncryptSym(byte[] bInput, string key, CryptoAlgorithmType eAlgorithm = DefaultCryptoAlgorithm)
        {
            using (var transform = CreateCryptoTransformSym(eAlgorithm, key, key, true))
            {
                return TransformByteArray(bInput, transform);
            }
        }

        /// <summary>
        /// Decrypts a string symmetrically
        /// </summary>
        /// <param name="input">Encrypted string to decrypt</param>
        /// <param name="key">Key to use to decrypt</param>
        /// <param name="eAlgorithm">Symmetric algorithm to use to decrypt</param>
        /// <returns>The decrypted string</returns>
        public static string DecryptSym(string input, byte[] key, CryptoAlgorithmType eAlgorithm = DefaultCryptoAlgorithm)
        {
            var skey = Encoding.UTF8.GetString(key);

            return DecryptSym(input, skey, eAlgorithm);
        }

        public static string DecryptSym(string input, string key, CryptoAlgorithmType eAlgorithm = DefaultCryptoAlgorithm)
        {
            using (var transform = CreateCryptoTransformSym(eAlgorithm, key, key, false))
            {
                var inputBytes = Convert.FromBase64String(input);

                var decBytes = TransformByteArray(inputBytes, transform);

                var result = Encoding.UTF8.GetString(decBytes);

                return result;
            }
        }

        /// <summary>
        /// Encrypts a string using asymmetric keys
        /// </summary>
        /// <param name="input">String to encrypt</param>
        /// <param name="xmlStringParameters">XML parameters blob to use for encryption. Produced from the RSA.ToXmlString()</param>
        /// <returns>Encrypted string</returns>
        public static string EncryptAsym(string input, string xmlStringParameters)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlStringParameters);

                var inputBytes = Encoding.UTF8.GetBytes(input);

                var outBytes = rsa.Encrypt(inputBytes, false);

                var outString = Convert.ToBase64String(outBytes);

                return outString;
            }
        }

        /// <summary>
        /// Decrypts a string using asymmetric keys
        /// </summary>
        /// <param name="input">Encrypted string to decrypt</param>
        /// <param name="xmlStringParameters">XML parameters blob to use for decryption. Produced from the RSA.ToXmlString()</param>
        /// <returns>Decrypted string</returns>
        public static string DecryptAsym(string input, string xmlStringParameters)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlStringParameters);

                var inputBytes = Convert.FromBase64String(input);

                var outBytes = rsa.Decrypt(inputBytes, false);

                var outString = Encoding.UTF8.GetString(outBytes);

                return outString;
            }
        }

        #endregion

        #region Sign/Verify

        /// <summary>
        /// Signs a string
        /// </summary>
        /// <param name="input">String to sign</param>
        /// <param name="xmlStringParameters">XML parameters blob to use for signing. Produced from the RSA.ToXmlString()</param>
        /// <param name="hashAlgorithm">The hash algorithm to use MD5, SHA1, SHA256, SHA384, SHA512</param>
        /// <returns>Signature of string</returns>
        public static string SignString(string input, string xmlStringParameters, HashAlgorithmType hashAlgorithm = DefaultHashAlgorithm)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlStringParameters);

                using (var hash = CreateHashAlgorithm(hashAlgorithm))
                {
                    var inputBytes = Encoding.UTF8.GetBytes(input);

                    var signature = rsa.SignData(inputBytes, hash);

                    var signedString = Convert.ToBase64String(signature);

                    return signedString;
                }

            }
        }

        /// <summary>
        /// Verifies a signature against an input and xml param blob
        /// </summary>
        /// <param name="input">Input to verify signature against</param>
        /// <param name="signature">Signature to verify</param>
        /// <param name="xmlStringParameters">XML parameters blob to use for verifying. Produced from the RSA.ToXmlString()</param>
        /// <param name="hashAlgorithm">The hash algorithm to use MD5, SHA1, SHA256, SHA384, SHA512</param>
        /// <returns>True if successful, false if not</returns>
        public static bool VerifySignString(string input, string signature, string xmlStringParameters, HashAlgorithmType hashAlgorithm = DefaultHashAlgorithm)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(xmlStringParameters);

                using (var hash = CreateHashAlgorithm(hashAlgorithm))
                {
                    var inputBytes = Encoding.UTF8.GetBytes(input);
                    var signBytes = Convert.FromBase64String(signature);

                    return rsa.VerifyData(inputBytes, hash, signBytes);
                }
            }
        }

        #endregion 
    }
}
