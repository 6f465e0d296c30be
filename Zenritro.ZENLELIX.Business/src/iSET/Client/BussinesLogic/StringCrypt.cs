using System.IO;
using System.Text;
using Zenritro.ZENLELIX.Business;

namespace iSET.Client.BussinesLogic
{
    /// <summary>
    /// Password based encryption of strings, built on <see cref="Encryption"/>: the cipher text is Base64.
    /// </summary>
    public static class StringCrypt
    {
        public static string Encrypt(string plainText, string password)
        {
            return Encryption.EncryptSym(plainText, password);
        }

        public static string Decrypt(string cipherText, string password)
        {
            return Encryption.DecryptSym(cipherText.Trim(), password);
        }

        /// <summary>
        /// Decrypts the Base64 cipher text that the stream holds.
        /// </summary>
        public static string DecryptStream(Stream stream, string password)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return Decrypt(reader.ReadToEnd(), password);
            }
        }
    }
}
