/*
 * Decompresses a stream of bit-packed blocks, each starting with a last-block flag and a 3-bit
 * type. A block is either a byte-aligned raw block with a 16-bit length, or a Huffman-coded block
 * whose literal/length and distance trees are either reused without reading header bits or read
 * from the stream. Decompress pulls output through Inflater.Read in 4096-byte chunks. Inflater
 * reads headers through BitReader, decodes symbols by walking HuffmanNode trees bit by bit, and
 * copies back-references out of OutputWindow. Per-block state lives in Inflater fields, so one
 * block can span many Read calls, and every output byte also goes into the window for later
 * back-references.
 */
using System;
using System.IO;

/// <summary>
/// A growable int list that starts with a capacity of 16 and doubles its storage when full.
/// </summary>
class IntList
{
    int[] items;
    int count;
    public int Count
    {
        get { return count; }
    }
    public int this[int index]
    {
        get { return items[index]; }
    }
    public IntList()
    {
        items = new int[16];
    }
    /// <summary>
    /// Returns the index the value was stored at. For example, the 17th Add finds count equal to
    /// 16, copies the items into a new 32-slot array and stores the value at index 16.
    /// </summary>
    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        return count++;
    }
    /// <summary>
    /// Returns a new array trimmed to Count, so later Adds do not change it.
    /// </summary>
    public int[] ToArray()
    {
        int[] result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}
/// <summary>
/// A binary decoding tree: an inner node sends a 0 bit to Zero and a 1 bit to One, and only a
/// leaf's Symbol is returned by DecodeSymbol.
/// </summary>
sealed class HuffmanNode
{
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Zero;
    internal HuffmanNode One;
}
/// <summary>
/// Literals yields literal bytes (0-255), end of block (256) and length symbols (257-285);
/// Distances yields the symbols that ReadDistance turns into a distance.
/// </summary>
sealed class HuffmanTables
{
    internal HuffmanNode Literals;
    internal HuffmanNode Distances;
}
sealed class Decompressor
{
    /// <summary>
    /// Stops only when Read returns 0, which happens once the final block is exhausted; output is
    /// neither flushed nor closed here.
    /// </summary>
    public static void Decompress(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        Inflater inflater = new Inflater(input);
        int read;
        while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
    }
    public sealed class Inflater
    {
        BitReader reader;
        HuffmanTables tables;
        bool lastBlock;
        int storedRemaining;
        long blockStart;
        long blockEnd;
        bool finished;
        /// <summary>
        /// Back-reference bytes still owed because the caller's buffer filled up; ReadBlock resumes
        /// them before decoding new symbols.
        /// </summary>
        int copyRemaining;
        bool endOfBlock;
        /// <summary>
        /// Every produced byte is recorded here; a distance of 0 or one larger than Size is
        /// rejected in ReadBlock.
        /// </summary>
        OutputWindow window = new OutputWindow(32769);
        /// <summary>
        /// -1 means no block is active, which makes Read load the next header.
        /// </summary>
        int blockType = -1;
        int copyDistance = -1;
        public Inflater(Stream input)
        {
            reader = new BitReader(input);
        }
        /// <summary>
        /// Fills up to count bytes, possibly across several blocks. ReadBlock returning 0 marks the
        /// current block as exhausted, so blockType is reset and the next header is read. Returns
        /// fewer than count only when the last block has ended.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0 || finished)
            {
                return 0;
            }
            int total = 0;
            while (total < count)
            {
                while (blockType < 0 && !finished)
                {
                    finished = !ReadBlockHeader();
                }
                if (finished)
                {
                    break;
                }
                int read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0)
                {
                    total += read;
                }
                else
                {
                    blockType = -1;
                }
            }
            return total;
        }
        /// <summary>
        /// Returns false once a block flagged as last has already been consumed; otherwise reads
        /// the flag and type and prepares the block state.
        /// </summary>
        bool ReadBlockHeader()
        {
            if (lastBlock)
            {
                return false;
            }
            blockStart = reader.Position;
            lastBlock = reader.ReadBits(1) > 0;
            blockType = reader.ReadBits(3);
            // Raw block: it skips to the next byte boundary, and endOfBlock is set so the Huffman
            // path in ReadBlock never runs for it.
            if (blockType == 4)
            {
                reader.AlignToByte();
                // The stored length is the next 16 bits XORed with a fixed constant.
                storedRemaining = reader.ReadBits(16) ^ 59572;
                tables = null;
                endOfBlock = true;
            }
            else if (blockType == 3)
            {
                storedRemaining = 0;
                tables = qk.uj;
                endOfBlock = false;
            }
            else if (blockType == 1)
            {
                HuffmanCode[] literalCodes, distanceCodes;
                ReadDynamicTables(reader, out literalCodes, out distanceCodes);
                storedRemaining = 0;
                tables = qk.g(literalCodes, distanceCodes);
                endOfBlock = false;
            }
            blockEnd = reader.Position;
            return true;
        }
        /// <summary>
        /// Returns how many bytes were written; 0 means the block has nothing left, including a
        /// Huffman block whose end symbol was already seen on an earlier call.
        /// </summary>
        int ReadBlock(byte[] buffer, int offset, int count)
        {
            int start = offset;
            if (blockType == 4)
            {
                if (storedRemaining > 0)
                {
                    int length = Math.Min(count, storedRemaining);
                    reader.ReadBytes(buffer, offset, length);
                    window.Write(buffer, offset, length);
                    storedRemaining -= length;
                    count -= length;
                    offset += length;
                }
            }
            else if (!endOfBlock)
            {
                if (copyRemaining > 0)
                {
                    CopyFromWindow(buffer, ref offset, ref count);
                }
                while (count > 0)
                {
                    int symbol = DecodeSymbol(reader, tables.Literals);
                    // Symbol 256 ends the block. Bytes written before it are still returned, and
                    // the next call returns 0.
                    endOfBlock = symbol == 256;
                    if (endOfBlock)
                    {
                        break;
                    }
                    if (symbol < 256)
                    {
                        buffer[offset++] = (byte)symbol;
                        window.Add((byte)symbol);
                        count--;
                    }
                    else if (symbol <= 285)
                    {
                        int length = ReadLength(reader, symbol);
                        int distance = ReadDistance(reader, tables.Distances);
                        // Example: length 5 with distance 1 repeats the previous byte five times.
                        if (distance < 1 || distance > window.Size)
                        {
                            throw new InvalidDataException();
                        }
                        copyDistance = distance;
                        copyRemaining = length;
                        CopyFromWindow(buffer, ref offset, ref count);
                    }
                }
            }
            blockEnd = reader.Position;
            return offset - start;
        }
        /// <summary>
        /// Handles copies longer than their distance by reusing the fetched chunk. Example:
        /// distance 2, length 5, last bytes "ab": the chunk is "ab", the loop emits "ab" twice, and
        /// the tail emits "a", giving "ababa". If count is smaller, say copyRemaining 10 and count
        /// 4, only 4 bytes are produced and 6 stay pending. Because each piece is also written to
        /// the window, the same distance still points at the right bytes on the next call.
        /// </summary>
        void CopyFromWindow(byte[] buffer, ref int offset, ref int count)
        {
            int length = Math.Min(copyRemaining, count);
            byte[] chunk = window.Read(copyDistance, Math.Min(length, copyDistance));
            count -= length;
            copyRemaining -= length;
            while (length > chunk.Length)
            {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset += chunk.Length;
                length -= chunk.Length;
                window.Write(chunk, 0, chunk.Length);
            }
            Array.Copy(chunk, 0, buffer, offset, length);
            offset += length;
            window.Write(chunk, 0, length);
        }
        /// <summary>
        /// Discards up to count bytes and returns true only if all of them were available.
        /// </summary>
        public bool Skip(int count)
        {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0)
            {
                count -= read;
            }
            return count <= 0;
        }
        public void SkipToEnd()
        {
            byte[] buffer = new byte[1024];
            do
            {
            }
            while (Read(buffer, 0, 1024) > 0);
        }
        /// <summary>
        /// Reads one bit per tree level, with the root's choice taken from the first bit.
        /// </summary>
        static int DecodeSymbol(BitReader reader, HuffmanNode node)
        {
            while (!node.IsLeaf)
            {
                node = reader.ReadBits(1) > 0 ? node.One : node.Zero;
            }
            return node.Symbol;
        }
        /// <summary>
        /// The extra bits are read as an unsigned value and added to the base length for the
        /// symbol.
        /// </summary>
        static int ReadLength(BitReader reader, int symbol)
        {
            int baseLength, extraBits;
            qk.j(symbol, out baseLength, out extraBits);
            if (extraBits > 0)
            {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }
        static int ReadDistance(BitReader reader, HuffmanNode tree)
        {
            int symbol = DecodeSymbol(reader, tree);
            int baseDistance = qk.un[symbol];
            int extraBits = qk.uo[symbol];
            if (extraBits > 0)
            {
                return baseDistance + reader.ReadBits(extraBits);
            }
            return baseDistance;
        }
        /// <summary>
        /// Header fields: 5 bits + 257 literal codes, 5 bits + 1 distance codes, 4 bits + 4
        /// code-length codes. The code-length lengths are 3 bits each, placed in the permuted order
        /// given by qk.uk; unlisted entries stay 0. Both alphabets share one length sequence, so a
        /// run can cross between them. For example, 260 literals and 2 distances give 262 lengths,
        /// and the last 2 become distance lengths.
        /// </summary>
        void ReadDynamicTables(BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
        {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = qk.uk;
            int[] codeLengthLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++)
            {
                codeLengthLengths[order[i]] = reader.ReadBits(3);
            }
            HuffmanNode codeLengthTree = qk.h(qk.e(codeLengthLengths));
            int[] lengths = ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
            literalCodes = new HuffmanCode[literalCount];
            for (int i = 0; i < literalCount; i++)
            {
                literalCodes[i].Length = lengths[i];
            }
            qk.f(literalCodes);
            distanceCodes = new HuffmanCode[distanceCount];
            for (int i = 0; i < distanceCount; i++)
            {
                distanceCodes[i].Length = lengths[i + literalCount];
            }
            qk.f(distanceCodes);
        }
        /// <summary>
        /// Symbols 0-15 are lengths themselves. 16 repeats the previous length 3-6 times and is
        /// invalid at index 0. 17 skips 3-10 entries and 18 skips 11-138; these stay 0 from the new
        /// array. Any run past count throws InvalidDataException. Each case advances index by run-1
        /// because the loop adds 1. For example, at index 5, symbol 17 with bits 2 leaves indices
        /// 5-9 at 0 and continues at 10.
        /// </summary>
        static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count)
        {
            int[] lengths = new int[count];
            for (int index = 0; index < count; index++)
            {
                int symbol = DecodeSymbol(reader, tree);
                if (symbol < 16)
                {
                    lengths[index] = symbol;
                }
                else if (symbol == 16)
                {
                    int repeat = reader.ReadBits(2) + 3;
                    if (index == 0 || index + repeat > count)
                    {
                        throw new InvalidDataException();
                    }
                    for (int i = 0; i < repeat; i++)
                    {
                        lengths[index + i] = lengths[index - 1];
                    }
                    index += repeat - 1;
                }
                else if (symbol == 17)
                {
                    int zeros = reader.ReadBits(3) + 3;
                    if (index + zeros > count)
                    {
                        throw new InvalidDataException();
                    }
                    index += zeros - 1;
                }
                else if (symbol == 18)
                {
                    int zeros = reader.ReadBits(7) + 11;
                    if (index + zeros > count)
                    {
                        throw new InvalidDataException();
                    }
                    index += zeros - 1;
                }
            }
            return lengths;
        }
    }
    /// <summary>
    /// Returns bits least-significant first from whole bytes pulled one at a time; Position counts
    /// bits consumed, including those discarded by alignment.
    /// </summary>
    sealed class BitReader
    {
        uint buffer;
        int bitsUsed;
        int bitsAvailable;
        Stream stream;
        internal long Position;
        internal BitReader(Stream input)
        {
            stream = input;
        }
        /// <summary>
        /// Example: with byte 0xB4 loaded, ReadBits(3) returns 4 (low bits 100). ReadBits(5) then
        /// returns 22 (10110), and since all 8 bits are used the buffer resets.
        /// </summary>
        internal int ReadBits(int count)
        {
            Position += count;
            int missing = count - (bitsAvailable - bitsUsed);
            while (missing > 0)
            {
                // ReadByte gives -1 at end of stream, and the checked cast turns that into an
                // OverflowException instead of all-ones bits.
                buffer |= checked((uint)stream.ReadByte()) << bitsAvailable;
                bitsAvailable += 8;
                missing -= 8;
            }
            int result = (int)(buffer >> bitsUsed) & ((1 << count) - 1);
            bitsUsed += count;
            if (bitsAvailable == bitsUsed)
            {
                bitsAvailable = bitsUsed = 0;
                buffer = 0;
                return result;
            }
            // Shifts consumed whole bytes out so the unread bits sit at the bottom and the 32-bit
            // buffer does not fill.
            if (bitsUsed >= 8)
            {
                buffer >>= bitsUsed;
                bitsAvailable -= bitsUsed;
                bitsUsed = 0;
            }
            return result;
        }
        /// <summary>
        /// After any ReadBits fewer than 8 bits remain buffered; these are the rest of the current
        /// byte, so dropping them lands on a byte boundary.
        /// </summary>
        internal void AlignToByte()
        {
            if (bitsAvailable != bitsUsed)
            {
                Position += bitsAvailable - bitsUsed;
            }
            bitsAvailable = bitsUsed = 0;
            buffer = 0;
        }
        /// <summary>
        /// Reads straight from the stream, bypassing the bit buffer, so it is only correct right
        /// after AlignToByte has emptied that buffer. A short stream throws EndOfStreamException.
        /// </summary>
        internal void ReadBytes(byte[] target, int offset, int count)
        {
            int read = 0;
            while (read < count)
            {
                int got = stream.Read(target, offset + read, count - read);
                if (got <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += got;
            }
            Position += read << 3;
        }
    }
    /// <summary>
    /// Circular buffer of the last Size output bytes: position is the next slot to write, and Total
    /// counts every byte ever added.
    /// </summary>
    sealed class OutputWindow
    {
        byte[] data;
        int position;
        internal int Size;
        internal long Total;
        internal OutputWindow(int size)
        {
            Size = size;
            data = new byte[size];
        }
        internal void Add(byte value)
        {
            data[position++] = value;
            if (position >= Size)
            {
                position = 0;
            }
            Total++;
        }
        internal void Write(byte[] source, int offset, int count)
        {
            Total += count;
            // If the input is at least Size bytes, only the last Size bytes are stored and
            // position restarts at 0.
            if (count >= Size)
            {
                Array.Copy(source, offset + count - Size, data, 0, Size);
                position = 0;
                return;
            }
            // Wrapping write example: with Size 10, position 8 and count 5, 2 bytes fill slots
            // 8-9, 3 fill slots 0-2, and position becomes 3.
            if (position + count > Size)
            {
                int first = Size - position;
                int rest = position + count - Size;
                Array.Copy(source, offset, data, position, first);
                Array.Copy(source, offset + first, data, 0, rest);
                position = rest;
                return;
            }
            Array.Copy(source, offset, data, position, count);
            position += count;
            if (position == Size)
            {
                position = 0;
            }
        }
        /// <summary>
        /// Returns a copy of length bytes starting distance bytes behind position; CopyFromWindow
        /// keeps length at most distance. Example: Size 10, position 2, distance 5, length 4: tail
        /// is 3, so slots 7-9 are copied, then slot 0.
        /// </summary>
        internal byte[] Read(int distance, int length)
        {
            byte[] result = new byte[length];
            if (position < distance)
            {
                int tail = distance - position;
                if (tail < length)
                {
                    Array.Copy(data, Size - tail, result, 0, tail);
                    Array.Copy(data, 0, result, tail, length - tail);
                }
                else
                {
                    Array.Copy(data, Size - tail, result, 0, length);
                }
            }
            else
            {
                Array.Copy(data, position - distance, result, 0, length);
            }
            return result;
        }
    }
}
/// <summary>
/// Pairs a code with its bit length; ReadDynamicTables fills only Length.
/// </summary>
struct HuffmanCode
{
    public int Code;
    public int Length;
}
