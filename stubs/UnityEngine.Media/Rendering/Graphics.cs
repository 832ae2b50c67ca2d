// Stand-in for Unity's Graphics: headless, render textures hold no pixels, so a blit draws nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
