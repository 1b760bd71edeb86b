using System;

#pragma warning disable

namespace Unity.IO.Compression {
	internal class CopyEncoder {
		// The algorithm has to encode at least one bit, so the maximum number of 
		// bytes returned for each step is sizeof(int) + 1;

		private const int PaddingSize = sizeof(int) + 1;

		private const int MaxUncompressedBlockSize = 65536; // 2 ^ 16 (bytes)

		public CopyEncoder() { }

		//
		// Block header is a three bit sequence indicating:
		//      1 - If this block is the last block (1 bit)
		//      0,0 - Indicates this is an uncompressed block (2 bits)
		//
		//  Uncompressed blocks have the form:
		//      <3 byte header> <0 - 7 bits of padding> <2 byte len> <2 byte len compliment> <len bytes of literal data>
		//
		//  len is the length of the data
		//  nlen is the one's complement of len

		public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal) {
			int len = 0;

			if (input != null) {
				// Leaves room for the header, length fields and bits still pending in the buffer.
				len = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
				// Keeps the block under 64 KiB so len fits the 16-bit field.
				if (len > MaxUncompressedBlockSize - PaddingSize)
					len = MaxUncompressedBlockSize - PaddingSize;
			}

			// The header's low bit marks the final block; block type 00 means stored data.
			if (isFinal) {
				output.WriteBits(3, 0x1);
			} else {
				output.WriteBits(3, 0x0);
			}
			// Flushing aligns to a byte boundary, as stored block lengths must start on one.
			output.FlushBits();
			// A zero length still writes a valid empty block, e.g. with null input.
			WriteLenNLen((ushort)len, output);
			if (input != null && len > 0) {
				output.WriteBytes(input.Buffer, input.StartIndex, len);
				input.ConsumeBytes(len);
			}

		}

		private void WriteLenNLen(ushort len, OutputBuffer output) {
			output.WriteUInt16(len);
			// The complement lets a reader check the length, e.g. len 5 gives 0xFFFA.
			ushort complement = (ushort)~len;
			output.WriteUInt16(complement);
		}
	}
}
