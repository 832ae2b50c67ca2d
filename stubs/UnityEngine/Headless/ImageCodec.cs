// Stand-in for Unity's native image codecs behind Texture2D.LoadImage/EncodeToPNG/EncodeToJPG: decodes and encodes
// with StbImageSharp/StbImageWriteSharp. Pixels are kept bottom row first, as Unity stores them.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine.Headless
{
    internal static class ImageCodec
    {
        internal static Color[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length == 0)
            {
                return null;
            }
            ImageResult image;
            try
            {
                // StbImageSharp also decodes BMP, TGA, GIF and PSD data here, while Unity's
                // Texture2D.LoadImage does not accept those formats.
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return null;
            }
            width = image.Width;
            height = image.Height;
            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                int source = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    int i = source + x * 4;
                    pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return pixels;
        }

        private static byte[] ToBytes(int width, int height, Color[] pixels)
        {
            byte[] bytes = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int target = (height - 1 - y) * width * 4;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int i = target + x * 4;
                    bytes[i] = c.r;
                    bytes[i + 1] = c.g;
                    bytes[i + 2] = c.b;
                    bytes[i + 3] = c.a;
                }
            }
            return bytes;
        }

        internal static byte[] EncodePng(int width, int height, Color[] pixels)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(ToBytes(width, height, pixels), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        internal static byte[] EncodeJpg(int width, int height, Color[] pixels, int quality)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(ToBytes(width, height, pixels), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
                return stream.ToArray();
            }
        }
    }
}
