/*
 * Static helpers that convert text to and from bytes and base-64, compare, strip and trim strings,
 * and forward encryption and hashing to the Encryption type. Overloads without an encoding use
 * Encoding.Default, so text round-trips only when both sides share that default. Null and empty
 * input usually comes back as given or as an empty array. FromByteArray returns null for empty
 * input, and Encrypt and Decrypt return string.Empty for it.
 */
using System;
using System.Text;
using System.Globalization;

namespace Zenritro.ZENLELIX.Business
{
    /// <summary>
    /// Manipulating strings and data conversion.
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Converts a string to a base-64 encoded string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string ToBase64(string input)
        {
            // Null and empty are returned as given, so null stays null rather than being encoded.
            if (string.IsNullOrEmpty(input))
                return input;

            string result = ToBase64(input, Encoding.Default);
            return result;
        }

        /// <summary>
        /// Converts a string to a base-64 encoded string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public static string ToBase64(string input, Encoding encoding)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // With UTF-8, "Hi" gives bytes 72 and 105, which encode to "SGk=".
            byte[] bytes = encoding.GetBytes(input);
            string output = Convert.ToBase64String(bytes);
            return output;
        }

        /// <summary>
        /// Converts a base-64 encoded string to a string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string FromBase64(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            string result = FromBase64(input, Encoding.Default);
            return result;
        }

        /// <summary>
        /// Converts a base-64 encoded string to a string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public static string FromBase64(string input, Encoding encoding)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // Input that is not valid base-64 throws FormatException. The decoding encoding must
            // match the one used to encode, or the text comes back garbled.
            byte[] bytes = Convert.FromBase64String(input);
            string output = encoding.GetString(bytes);
            return output;
        }

        /// <summary>
        /// Converts a string to a byte array.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static byte[] ToByteArray(string input)
        {
            // Unlike ToBase64, null and empty give an empty array rather than the input itself.
            if (string.IsNullOrEmpty(input))
                return new byte[0];

            byte[] bytes = Encoding.Default.GetBytes(input);
            return bytes;
        }

        /// <summary>
        /// Converts a byte array to a string.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public static string FromByteArray(byte[] bytes)
        {
            string result = null;
            // A null or zero-length array yields null, so "" passed through ToByteArray and then
            // this method comes back as null.
            if (bytes != null && !bytes.Length.Equals(0))
                result = Encoding.Default.GetString(bytes);

            return result;
        }

        /// <summary>
        /// Converts a base-64 encoded string to a byte array.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static byte[] Base64ToByteArray(string input)
        {
            // Null and empty give an empty array instead of reaching Convert, which would throw on
            // null.
            if (string.IsNullOrEmpty(input))
                return new byte[0];

            return Convert.FromBase64String(input);
        }

        public static string Format(string format, params object[] args)
        {
            // Invariant culture keeps placeholder output independent of the thread culture, so 1.5
            // always renders as "1.5".
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        public static bool Contains(string input, string value, StringComparison comparsionType)
        {
            // IndexOf returns 0 for an empty value, so any non-null input contains "". A null
            // input throws.
            return input.IndexOf(value, comparsionType) >= 0;
        }

        public static bool IsNullOrEmpty(object value)
        {
            // Returns true for every non-string, including null and boxed numbers, so only a
            // non-empty string gives false.
            return ((!(value is string)) || string.IsNullOrEmpty(Convert.ToString(value)));
        }

        public static string ReverseString(string s)
        {
            // Null input throws here because there is no guard.
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        public static string Encrypt(string input, string key, Encryption.CryptoAlgorithmType algorithm = Encryption.CryptoAlgorithmType.Rijndael)
        {
            // Null and empty input become string.Empty without calling Encryption.
            return (!string.IsNullOrEmpty(input)) ? Encryption.EncryptSym(input, key, algorithm) : string.Empty;
        }

        public static string Encrypt(string input, byte[] key, Encryption.CryptoAlgorithmType algorithm = Encryption.CryptoAlgorithmType.Rijndael)
        {
            return (!string.IsNullOrEmpty(input)) ? Encryption.EncryptSym(input, key, algorithm) : string.Empty;
        }

        public static string Decrypt(string input, string key, Encryption.CryptoAlgorithmType algorithm = Encryption.CryptoAlgorithmType.Rijndael)
        {
            return (!string.IsNullOrEmpty(input)) ? Encryption.DecryptSym(input, key, algorithm) : string.Empty;
        }

        public static string Decrypt(string input, byte[] key, Encryption.CryptoAlgorithmType algorithm = Encryption.CryptoAlgorithmType.Rijndael)
        {
            return (!string.IsNullOrEmpty(input)) ? Encryption.DecryptSym(input, key, algorithm) : string.Empty;
        }

        public static string ComputeHash(string input, Encryption.HashAlgorithmType algorithm = Encryption.HashAlgorithmType.SHA256)
        {
            // Unlike Encrypt, there is no empty check, so input reaches Encryption.HashString as
            // given.
            return Encryption.HashString(input, algorithm);
        }

        public static bool VerifyHash(string input, string hashed, Encryption.HashAlgorithmType algorithm = Encryption.HashAlgorithmType.SHA256)
        {
            return Encryption.VerifyHashString(input, hashed, algorithm);
        }

        public static bool AreEqual(this object strA, object strB, bool ignoreCase = false, bool ignoreDiacritic = false)
        {
            // If either side is not a string, the result is false, so two nulls are not equal.
            if ((!(strA is string)) || (!(strB is string)))
                return false;

            if (ignoreDiacritic)
            {
                // Both sides are stripped first, so "Café" and "cafe" compare equal when both
                // flags are set.
                string normStrA = RemoveDiacritic((string)strA);
                string normStrB = RemoveDiacritic((string)strB);
                return (string.Compare(normStrA, normStrB, ignoreCase) == 0);
            }
            else
            {
                // string.Compare uses the current culture, so case folding can differ between
                // cultures.
                return (string.Compare((string)strA, (string)strB, ignoreCase) == 0);
            }
        }

        public static string RemoveDiacritic(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;

            // FormD splits "é" into "e" plus a combining acute accent, which the loop drops as a
            // nonspacing mark. Letters such as "ø" have no decomposition and survive.
            string normalizedString = input.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            foreach (char c in normalizedString)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            // The result stays in FormD and is not recomposed.
            return stringBuilder.ToString();
        }

        public static string Abbreviate(string input, int length)
        {
            // Input is returned unchanged when length is at or above its length. A negative length
            // throws from Substring. For example, "Hello" with 3 gives "Hel".
            if (string.IsNullOrEmpty(input) || input.Length <= length)
                return input;

            return input.Substring(0, length);
        }

        public static string NormalizeHtmlString(string input)
        {
            // Whitespace-only input is returned unchanged.
            if (string.IsNullOrEmpty(input) || input.Trim().Length == 0)
            {
                return input;
            }

            // Only these six entities are replaced, and matching is case-sensitive, so "&eacute;"
            // and other entities stay as written.
            return input.Replace("&Agrave;", "À").
                         Replace("&Aacute;", "Á").
                         Replace("&Acirc;", "Â").
                         Replace("&Atilde;", "Ã").
                         Replace("&Auml;", "Ä").
                         Replace("&Eacute;", "É");
        }
    }
}
