// Stand-in for Unity's UnityEngine.UI.Text: headless, nothing is drawn. Holds the text and its settings;
// the preferred size is measured by TextGenerator with the headless font metrics.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_Text = string.Empty;

        [SerializeField]
        private Font m_Font;

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        private FontStyle m_FontStyle = FontStyle.Normal;

        [SerializeField]
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        [SerializeField]
        private bool m_RichText = true;

        [SerializeField]
        private bool m_AlignByGeometry;

        [SerializeField]
        private float m_LineSpacing = 1f;

        /// <summary>
        /// Unlike Unity, no public property sets either overflow mode.
        /// </summary>
        [SerializeField]
        private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        [SerializeField]
        private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { m_FontStyle = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { m_RichText = value; }
        }

        public bool alignByGeometry
        {
            get { return m_AlignByGeometry; }
            set { m_AlignByGeometry = value; }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; }
        }

        /// <summary>
        /// Not divided by pixelsPerUnit as in Unity.
        /// </summary>
        public float preferredWidth
        {
            get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        public float preferredHeight
        {
            get
            {
                Vector2 extents = new Vector2(rectTransform != null ? rectTransform.rect.size.x : 0f, 0f);
                return new TextGenerator().GetPreferredHeight(m_Text, GetGenerationSettings(extents));
            }
        }

        /// <summary>
        /// Unity sets scaleFactor to pixelsPerUnit, updateBounds false, the color and best-fit
        /// sizes, and fontSize only for a dynamic font; here scale is 1, bounds are updated, and
        /// color and best fit are omitted.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                generationExtents = extents,
                pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
                textAnchor = m_Alignment,
                richText = m_RichText,
                font = m_Font,
                fontSize = m_FontSize,
                fontStyle = m_FontStyle,
                lineSpacing = m_LineSpacing,
                alignByGeometry = m_AlignByGeometry,
                horizontalOverflow = m_HorizontalOverflow,
                verticalOverflow = m_VerticalOverflow,
                scaleFactor = 1f,
                updateBounds = true
            };
        }
    }
}
