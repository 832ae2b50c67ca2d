/*
 * Shows a card's progress toward its next upgrade and redraws whenever the serialized CardHolder
 * raises CardUpdated. Init subscribes to that event once, guarded by a flag, and OnDestroy
 * detaches it. Each update hides the bar if the holder has no card. Otherwise it fills the bar
 * with owned amount divided by the amount required and picks a sprite. Max level then overrides
 * both the sprite and the fill.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.UI.CardManagement
{
    public class CardProgressBarController : MonoBehaviour
    {
        [SerializeField] private CardHolder cardHolder = null;
        [SerializeField] private string progressTextFormat = "{0}/{1}";
        [SerializeField] private Image progressImage = null;
        [SerializeField] private ProgressBar progressBar = null;
        [SerializeField] private Sprite progressUpgradableSprite = null;
        [SerializeField] private Sprite progressNotUpgradableSprite = null;
        [SerializeField] private Sprite progressMaxSprite = null;

        private bool isInitialzed;

        private CardManager cardManager { get { return CurrentPlayer.CardManager; } }
        private PlayerCard playerCard { get { return cardHolder.PlayerCard; } }

        public void Init()
        {
            // Repeated Init calls return early, so the handler is never added twice.
            if (isInitialzed)
                return;            

            cardHolder.CardUpdated += OnCardUpdated;
            isInitialzed = true;
        }

        public void Hide(bool hide = true)
        {
            gameObject.SetActive(!hide);            
        }

        public void SetProgressBar(float value)
        {
            // The range is reset to 0..1 on each call, so callers always pass a fraction, not a
            // raw count.
            progressBar.SetRangeValues(0, 1);
            progressBar.SetValue(value);
        }

        private void OnCardUpdated()
        {
            UpdateVisual();
        }

        private void UpdateVisual()
        {
            if (playerCard != null)
                UpdateInformation();
            else
                Hide(true);
        }

        private void UpdateInformation()
        {
            bool upgradable = cardManager.IsCardUpgradable(playerCard);
            GameDataCardLevelByRarity gameDataCardLevel = playerCard.GetLevelByRarity();
            int requiredAmount = gameDataCardLevel.CardRequired;
            int cardAmount = playerCard.Amount;

            // Both sides are cast to float to avoid integer division; 3 owned of 4 required gives
            // 0.75, where integer division would give 0.
            SetProgressBar(((float)cardAmount / (float)requiredAmount));

            // This is the default sprite; the later checks may replace it, and the last one
            // applied wins.
            Sprite progressSprite = progressNotUpgradableSprite;

            if (upgradable)
                progressSprite = progressUpgradableSprite;

            progressImage.sprite = progressSprite;

            // The ready sprite is applied whenever enough cards are owned, even if
            // IsCardUpgradable returned false above.
            if (cardAmount >= requiredAmount && !playerCard.IsMaximumLevel())
                DisplayReadyToUpgrade();

            // Max level is checked last, so its sprite and full bar override everything set
            // before.
            if (playerCard.IsMaximumLevel())
                DisplayMaxLevelCardProgress();

            Hide(false);
        }        

        private void DisplayReadyToUpgrade()
        {
            progressImage.sprite = progressUpgradableSprite;
        }

        private void DisplayMaxLevelCardProgress()
        {
            progressImage.sprite = progressMaxSprite;

            SetProgressBar(1);

            // This only turns the component off; the CardUpdated subscription stays, so later
            // updates still run UpdateVisual.
            enabled = false;
        }

        private void OnDestroy()
        {
            if(cardHolder != null)
                cardHolder.CardUpdated -= OnCardUpdated;
            // Resetting the flag means a later Init on this instance would subscribe again.
            isInitialzed = false;
        }
    }
}
