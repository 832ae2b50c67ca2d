// Stand-in for Unity's UnityEngine.UI.Graphic: headless, nothing is drawn. Holds the color, the material
// and whether the pointer may hit it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;

        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public virtual Material material
        {
            get
            {
                if (m_Material != null)
                {
                    return m_Material;
                }
                // Shaderless, unlike Unity's canvas default material.
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
                }
                return defaultMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>
        /// Raw rect, never pixel-snapped as Unity does on a pixel-perfect canvas; empty without a
        /// RectTransform.
        /// </summary>
        public Rect GetPixelAdjustedRect()
        {
            return rectTransform != null ? rectTransform.rect : new Rect();
        }
    }
}
