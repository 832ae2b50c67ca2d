/*
 * Fills one perk row with a name and a ranged description, then sizes the description and the row
 * to fit their text at the row's current width. The resulting TotalElementHeight is the value the
 * equipment item sums to size its perk list.
 */
using System;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.Shop
{
    public class OfferEquipmentItemPerk : MonoBehaviour
    {
        [SerializeField]
        [NotNull]
        private Text perkName;

        [SerializeField]
        [NotNull]
        private Text perkDetail;

        public float TotalElementHeight { get; private set;}

        public void SetPerkData(GameDataEquipmentPerk perkData)
        {
            var rectWidth = gameObject.GetComponent<RectTransform>().rect.width;

            perkName.text = perkData.Name;

            perkDetail.text = perkData.GetPerkDescriptionInRange();

            // The description is sized to its own computed height first; the row height is then
            // name height plus description height at the same width, with no padding added.
            perkDetail.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, perkDetail.CalculateHeight(rectWidth));
            TotalElementHeight = perkDetail.CalculateHeight(rectWidth) + perkName.CalculateHeight(rectWidth);
            gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TotalElementHeight);
        }
    }
}
