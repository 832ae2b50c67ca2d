/*
 * Lays out one perk entry with the name above the detail. Both texts are fitted to their content,
 * and the entry's own height is set to their sum plus spacing. That height is exposed as Height so
 * the panel can stack entries.
 */
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Equipment
{
    public class EquipmentInfoPerkItem : MonoBehaviour
    {
        [SerializeField]
        private float spacing = 0;
        [SerializeField]
        private Text perkName = null;
        [SerializeField]
        private Text perkDetail = null;

        public float Height { get; private set; }

        public void Init(string name, string detail)
        {
            perkName.text = name;
            perkDetail.text = detail;

            perkName.FitHeight();
            perkDetail.FitHeight();

            RectTransform rect = gameObject.GetComponent<RectTransform>();
            float width = rect.rect.width;

            var heightPerkName = perkName.CalculateHeight(width);
            var heightPerkDetail = perkDetail.CalculateHeight(width);
            // Puts the detail one name height plus spacing below the top. For example, a name 30
            // high with spacing 8 puts the detail at y = -38, and Height becomes 38 plus the
            // detail height.
            perkDetail.rectTransform.localPosition = new Vector2(perkDetail.rectTransform.localPosition.x, -(heightPerkName + spacing));
            Height = heightPerkName + heightPerkDetail + spacing;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Height);
        }
    }
}
