// Stand-in for Unity's RenderTexture, RenderTextureFormat and RenderTextureReadWrite: headless, a texture of a
// size that nothing draws into. Temporary textures are handed out and released; RenderTexture.active is the
// current render target.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGBHalf = 2
    }

    public enum RenderTextureReadWrite
    {
        sRGB = 2
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (active == temp)
            {
                active = null;
            }
            DestroyImmediate(temp);
        }
    }
}
