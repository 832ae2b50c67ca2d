/*
 * Shows one sub-item text, resizes its own RectTransform to the text's height, and keeps that
 * height for a parent to sum.
 */
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentSubContentItem : MonoBehaviour
    {
        [SerializeField] [NotNull] private Text subContentText;

        private float contentHeight;

        public void SetContent(string subContent)
        {
            subContentText.text = subContent;
            subContentText.FitHeight();
            // Height is measured at the current rect width, so it depends on the width already
            // laid out.
            contentHeight = subContentText.CalculateHeight(subContentText.rectTransform.rect.width);
            gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentHeight);
        }

        public float GetSubContentHeight()
        {
            return contentHeight;
        }
    }
}
