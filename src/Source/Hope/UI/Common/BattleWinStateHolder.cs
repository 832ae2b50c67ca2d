/*
 * Shows a battle result badge. For Win, Lose or Draw it sets the icon sprite, an optional
 * highlight sprite and the localized result text; any other state leaves the badge unchanged. It
 * can also restyle the text by group name and stretch itself to fill its parent.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Localization;

namespace TaltaTix.Hope.UI.Common
{
    public class BattleWinStateHolder : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image textHighlight;

        [SerializeField] private Sprite victorySprite;
        [SerializeField] private Sprite defeatSprite;
        [SerializeField] private Sprite drawSprite;

        [SerializeField] private Sprite victoryHighlightSprite;
        [SerializeField] private Sprite defeatHighlightSprite;
        [SerializeField] private Sprite drawHighlightSprite;

        [SerializeField] private LocalizedText resultText;

        public void Setup(BattleWinState winState)
        {
            // There is no default branch, so a value outside the three cases keeps the previous
            // sprites and text.
            switch (winState)
            {
                case BattleWinState.Win:
                    icon.sprite = victorySprite;
                    SetHighlight(victoryHighlightSprite);
                    resultText.text = "replay/result/win-text".Get();
                    break;
                case BattleWinState.Lose:
                    icon.sprite = defeatSprite;
                    SetHighlight(defeatHighlightSprite);
                    resultText.text = "replay/result/lose-text".Get();
                    break;
                case BattleWinState.Draw:
                    icon.sprite = drawSprite;
                    SetHighlight(drawHighlightSprite);
                    resultText.text = "replay/result/draw-text".Get();
                    break;
            }
        }

        public void SetTextStyle(string groupName)
        {
            resultText.SetStyleByGroupName(groupName);
        }

        public void SetStretchToParent()
        {
            gameObject.GetComponent<RectTransform>().SetStretchToParent();
        }

        private void SetHighlight(Sprite sprite)
        {
            // The highlight image is optional; a sprite is required only when that image is
            // assigned.
            if (textHighlight != null)
            {
                Debug.Assert(sprite != null, "Highlight sprite for battle win state should not be null.");
                textHighlight.sprite = sprite;
            }
        }
    }
}
