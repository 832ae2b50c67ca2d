// Missing piece of the bundled deflate port (Unity.IO.Compression): the output byte buffer that
// encoders write deflate bits (least significant first) and whole bytes into.
namespace Unity.IO.Compression
{
	internal class OutputBuffer
	{
		private readonly byte[] byteBuffer;
		private int pos;
		private uint bitBuf;
		private int bitCount;

		public OutputBuffer(byte[] output)
		{
			byteBuffer = output;
		}

		public int BytesWritten
		{
			get { return pos; }
		}

		public int FreeBytes
		{
			get { return byteBuffer.Length - pos; }
		}

		// Bytes that the pending bits take once flushed, plus one spare.
		public int BitsInBuffer
		{
			get { return bitCount / 8 + 1; }
		}

		public void WriteBits(int n, uint bits)
		{
			bitBuf |= bits << bitCount;
			bitCount += n;
			if (bitCount >= 16)
			{
				WriteUInt16((ushort)bitBuf);
				bitBuf >>= 16;
				bitCount -= 16;
			}
		}

		public void FlushBits()
		{
			while (bitCount >= 8)
			{
				byteBuffer[pos++] = (byte)bitBuf;
				bitBuf >>= 8;
				bitCount -= 8;
			}
			if (bitCount > 0)
			{
				byteBuffer[pos++] = (byte)bitBuf;
				bitBuf = 0;
				bitCount = 0;
			}
		}

		public void WriteUInt16(ushort value)
		{
			byteBuffer[pos++] = (byte)value;
			byteBuffer[pos++] = (byte)(value >> 8);
		}

		public void WriteBytes(byte[] byteArray, int offset, int count)
		{
			if (bitCount == 0)
			{
				System.Array.Copy(byteArray, offset, byteBuffer, pos, count);
				pos += count;
				return;
			}
			for (int i = 0; i < count; i++)
			{
				WriteBits(8, byteArray[offset + i]);
			}
		}
	}
}
