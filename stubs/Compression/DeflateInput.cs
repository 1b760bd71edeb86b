// Replacement for Unity.IO.Compression's DeflateInput (does the real work): a window on the bytes still to be encoded.
using System;

namespace Unity.IO.Compression
{
    public class DeflateInput
    {
        public DeflateInput(byte[] buffer, int startIndex, int count)
        {
            if (startIndex < 0 || count < 0 || startIndex + count > buffer.Length)
                throw new ArgumentOutOfRangeException("count");
            Buffer = buffer;
            StartIndex = startIndex;
            Count = count;
        }

        public byte[] Buffer { get; private set; }

        public int StartIndex { get; private set; }

        /// <summary>Bytes left from StartIndex on.</summary>
        public int Count { get; private set; }

        /// <summary>Moves the window past n bytes that were encoded.</summary>
        public void ConsumeBytes(int n)
        {
            if (n < 0 || n > Count)
                throw new ArgumentOutOfRangeException("n");
            StartIndex += n;
            Count -= n;
        }
    }
}
