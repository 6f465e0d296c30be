/*
 * Byte-level helpers that start at the stream's current position and move it forward. FindAll
 * calls FindFirst repeatedly, and each call continues from where the previous match ended. Search
 * and whitespace skipping seek backwards, so the stream must support seeking. Text is compared as
 * its UTF-8 bytes and is never decoded.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zenritro.ZENLELIX.Business.ModelCP2.Serialization
{
    /// <summary>
    /// Byte level search and copy in a stream holding UTF-8 text, from its current position.
    /// </summary>
    public static class FileStreamOperation
    {
        /// <summary>
        /// Returns the position where the text starts, or -1; the stream is left behind the match.
        /// </summary>
        public static long FindFirst(Stream stream, string text)
        {
            byte[] pattern = Encoding.UTF8.GetBytes(text);
            int matched = 0;
            int value;
            while ((value = stream.ReadByte()) >= 0)
            {
                // matched counts the pattern bytes matched so far in the current attempt.
                if (value == pattern[matched])
                {
                    matched++;
                    if (matched == pattern.Length)
                    {
                        // Position is already past the last matched byte. A 3-byte pattern whose
                        // last byte sits at offset 9 leaves Position at 10 and returns 7.
                        return stream.Position - pattern.Length;
                    }
                }
                else if (matched > 0)
                {
                    // restart one byte after the start of the partial match
                    stream.Seek(-matched, SeekOrigin.Current);
                    // The mismatched byte is not tested against the first pattern byte here but is
                    // read again after the seek. Searching "aab" in "aaab": the third "a" fails at
                    // offset 2, the stream seeks back to 1, and the match at 1 is found.
                    matched = 0;
                }
            }
            // When nothing is found, the stream is left at its end.
            return -1;
        }

        public static List<long> FindAll(Stream stream, string text)
        {
            var positions = new List<long>();
            long position;
            // Each search starts just past the previous match, so overlapping matches are skipped:
            // "aa" in "aaa" gives only position 0.
            while ((position = FindFirst(stream, text)) >= 0)
            {
                positions.Add(position);
            }
            return positions;
        }

        public static void Copy(Stream source, Stream target, long count)
        {
            var buffer = new byte[81920];
            while (count > 0)
            {
                // Never asks for more than the bytes still owed, so no more than count bytes are
                // copied.
                int read = source.Read(buffer, 0, (int)System.Math.Min(buffer.Length, count));
                if (read <= 0)
                {
                    // Stops early at the end of the source, so fewer than count bytes can be
                    // copied without any error.
                    break;
                }
                target.Write(buffer, 0, read);
                count -= read;
            }
        }

        public static string ReadString(Stream stream, int length)
        {
            var buffer = new byte[length];
            // A single Read may return fewer bytes than length, and only the bytes actually read
            // are decoded.
            int read = stream.Read(buffer, 0, length);
            return Encoding.UTF8.GetString(buffer, 0, read);
        }

        public static void SkipWhitespaces(Stream stream)
        {
            int value;
            while ((value = stream.ReadByte()) >= 0)
            {
                // Each byte is tested on its own as a char, so only single-byte whitespace is
                // recognised.
                if (!char.IsWhiteSpace((char)value))
                {
                    // Steps back one byte so the next read returns the first non-whitespace byte.
                    stream.Seek(-1, SeekOrigin.Current);
                    return;
                }
            }
        }
    }
}
