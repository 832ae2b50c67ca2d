// Stand-in for Unity's Sprite: headless, a rect of a texture; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Rect rectValue = new Rect(0f, 0f, 2f, 2f);
        private Texture2D textureValue;

        private Sprite()
        {
        }

        public Rect rect
        {
            get { return rectValue; }
        }

        public Texture2D texture
        {
            get { return textureValue; }
        }

        /// <summary>
        /// The pivot is ignored, unlike Unity, which keeps it in Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                textureValue = texture,
                rectValue = rect,
                name = texture == null ? string.Empty : texture.name
            };
        }
    }
}
