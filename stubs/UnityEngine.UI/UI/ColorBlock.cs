// Stand-in for Unity's UnityEngine.UI.ColorBlock: headless, the tints a Selectable would draw with.
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's, holds no highlighted, pressed or selected tint, multiplier or fade duration.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
        [SerializeField]
        private Color m_NormalColor;

        [SerializeField]
        private Color m_DisabledColor;

        public Color normalColor
        {
            get { return m_NormalColor; }
            set { m_NormalColor = value; }
        }

        public Color disabledColor
        {
            get { return m_DisabledColor; }
            set { m_DisabledColor = value; }
        }

        internal static ColorBlock Default
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = Color.white,
                    m_DisabledColor = new Color(0.784f, 0.784f, 0.784f, 0.502f)
                };
            }
        }
    }
}
