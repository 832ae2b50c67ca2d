/*
 * Writes a Deflate stored block: a 3-bit header, byte alignment, the 16-bit length and its one's
 * complement, and then that many raw bytes copied from the input, which are then consumed.
 */
using System;

namespace Unity.IO.Compression
{
	internal class CopyEncoder
	{
		private const int PaddingSize = 5;
		private const int MaxUncompressedBlockSize = 65536;

		public CopyEncoder()
		{
		}

		public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
		{
			// With null input, num stays 0 and an empty block with length 0 is written.
			int num = 0;
			if (input != null)
			{
				// The copy is capped by the space left in output after reserving 5 bytes and the
				// buffered bits, and also by 65531. For example, FreeBytes 100, BitsInBuffer 0 and
				// 200 input bytes give 95.
				num = Math.Min(input.Count, output.FreeBytes - 5 - output.BitsInBuffer);
				if (num > 65531)
				{
					num = 65531;
				}
			}
			if (isFinal)
			{
				// Value 1 in three bits sets the final-block bit with block type 00 (stored).
				// Value 0 marks a stored block that is not final.
				output.WriteBits(3, 1u);
			}
			else
			{
				output.WriteBits(3, 0u);
			}
			output.FlushBits();
			WriteLenNLen((ushort)num, output);
			if (input != null && num > 0)
			{
				output.WriteBytes(input.Buffer, input.StartIndex, num);
				input.ConsumeBytes(num);
			}
		}

		private void WriteLenNLen(ushort len, OutputBuffer output)
		{
			output.WriteUInt16(len);
			// The one's complement of the length, so len 5 gives 0xFFFA.
			ushort value = (ushort)(~len);
			output.WriteUInt16(value);
		}
	}
}
