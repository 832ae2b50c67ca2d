// Stand-in for Unity's Texture, Texture2D, TextureFormat, FilterMode and TextureWrapMode: headless. A texture
// holds its pixels in memory; nothing is uploaded or drawn, so ReadPixels reads a black screen.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;

        public virtual int width
        {
            get { return widthValue; }
            set { widthValue = value; }
        }

        public virtual int height
        {
            get { return heightValue; }
            set { heightValue = value; }
        }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        internal Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        private void Resize(int w, int h)
        {
            widthValue = Math.Max(w, 0);
            heightValue = Math.Max(h, 0);
            pixels = new Color[widthValue * heightValue];
        }

        public Color[] GetPixels()
        {
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            // A short array fills only its own length here, where Unity rejects an array smaller
            // than the texture.
            Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        }

        private void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < widthValue && y < heightValue)
            {
                pixels[y * widthValue + x] = color;
            }
        }

        public void Apply(bool updateMipmaps = true)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        public bool LoadImage(byte[] data)
        {
            Color[] decoded = Headless.ImageCodec.Decode(data, out int w, out int h);
            if (decoded == null)
            {
                // Unity also turns the texture into 8 by 8 on bad data but fills it with a
                // question-mark image; here the pixels stay clear.
                Resize(8, 8);
                return false;
            }
            Resize(w, h);
            SetPixels(decoded);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return Headless.ImageCodec.EncodePng(widthValue, heightValue, pixels);
        }

        public byte[] EncodeToJPG()
        {
            return Headless.ImageCodec.EncodeJpg(widthValue, heightValue, pixels, 75);
        }
    }
}
