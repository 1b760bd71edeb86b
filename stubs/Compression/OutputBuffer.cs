// Replacement for Unity.IO.Compression's OutputBuffer (does the real work): writes deflate's bit fields, lowest bit first, and whole bytes into a given byte array.
using System;

namespace Unity.IO.Compression
{
    public class OutputBuffer
    {
        readonly byte[] buffer;
        int position;
        ulong pendingBits;
        int pendingCount;

        public OutputBuffer(byte[] buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>Whole bytes written so far.</summary>
        public int BytesWritten
        {
            get { return position; }
        }

        public int FreeBytes
        {
            get { return buffer.Length - position; }
        }

        /// <summary>Bytes the bits not yet written will take once flushed.</summary>
        public int BitsInBuffer
        {
            get { return (pendingCount + 7) / 8; }
        }

        /// <summary>Writes the low n bits (0 to 32) of value after the bits already written.</summary>
        public void WriteBits(int n, uint value)
        {
            if (n < 0 || n > 32)
                throw new ArgumentOutOfRangeException("n");
            ulong mask = n == 32 ? uint.MaxValue : (1UL << n) - 1;
            pendingBits |= (value & mask) << pendingCount;
            pendingCount += n;
            while (pendingCount >= 8)
            {
                buffer[position++] = (byte)pendingBits;
                pendingBits >>= 8;
                pendingCount -= 8;
            }
        }

        /// <summary>Writes the last partial byte, zero-padded, so the next write starts on a byte boundary.</summary>
        public void FlushBits()
        {
            if (pendingCount > 0)
            {
                buffer[position++] = (byte)pendingBits;
                pendingBits = 0;
                pendingCount = 0;
            }
        }

        /// <summary>Writes a 16-bit value, low byte first.</summary>
        public void WriteUInt16(ushort value)
        {
            WriteBits(16, value);
        }

        public void WriteBytes(byte[] bytes, int offset, int count)
        {
            if (pendingCount == 0)
            {
                Buffer.BlockCopy(bytes, offset, buffer, position, count);
                position += count;
            }
            else
            {
                for (int i = 0; i < count; i++)
                    WriteBits(8, bytes[offset + i]);
            }
        }
    }
}
