// Missing piece of the bundled deflate port (Unity.IO.Compression): the window of input bytes
// that an encoder reads from and consumes.
namespace Unity.IO.Compression
{
	internal class DeflateInput
	{
		public byte[] Buffer { get; set; }

		public int Count { get; set; }

		public int StartIndex { get; set; }

		public void ConsumeBytes(int n)
		{
			StartIndex += n;
			Count -= n;
		}
	}
}
