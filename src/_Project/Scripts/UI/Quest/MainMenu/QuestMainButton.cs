/*
 * Drives the single action button on a quest entry, which works in one of three modes: claim a
 * finished quest, proceed to its location, or pay to fast-forward a quest that is still searching.
 * Init must run first. It stores the quest element and the owning dialog, derives
 * currentDisplayState from the quest, then writes the text, then the sprite and colors, and picks
 * the click sound. OnClicked later branches on that stored state, so the state set at Init or by
 * ForceToDisplayFastForward decides what a tap does. During the server call, claiming hides the
 * quest entry and purchasing hides the button, and each restores what it hid in the request's
 * callback.
 */
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.QuestManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using AnalyticsEnum = TaltaTix.Hope.Analytics.AnalyticsEnum;

namespace TaltaTix.Hope.UI
{
    public class QuestMainButton: HopeButton
    {
        public const float ButtonHighLightXScale = 1.4f;
        public const float ButtonHighLightYScale = 0.95f;

        /// <summary>
        /// Hex color placed into the rich-text color tag that wraps the limit counter in the
        /// fast-forward confirmation message.
        /// </summary>
        private const string fastForwardTextColorCode = "78becd";

        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Text buttonText;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Image currencyImage;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Text finishNowText;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Sprite proceedStateSprite;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Sprite claimStateSprite;
        [SerializeField]
        [TaltaTix.Utilities.Inspector.NotNull]
        private Sprite disableStateSprite;
        [SerializeField]
        private Color proceedStateTextColor;
        [SerializeField]
        private Color claimStateTextColor;
        [SerializeField]
        private Color disableStateTextColor;

        /// <summary>
        /// Quest entry this button acts on; its Quest decides the display state and supplies the
        /// database ID sent with claim and fast-forward requests.
        /// </summary>
        private QuestElement questElement;
        /// <summary>
        /// Owning quest dialog, flagged to reinitialize after a successful claim.
        /// </summary>
        private QuestDialog dialog;
        /// <summary>
        /// Mode chosen at Init or by ForceToDisplayFastForward; OnClicked branches on it.
        /// </summary>
        private DisplayState currentDisplayState;

        /// <summary>
        /// Player level captured just before a claim request and compared with the level cap once
        /// the reward arrives, to decide whether the XP dialog is shown.
        /// </summary>
        private int playerLevelBeforeClaimed;

        public enum DisplayState
        {
            Claim,
            Proceed,
            Purchase
        }

        public void Init(QuestDialog dialog, QuestElement questElement)
        {
            this.questElement = questElement;
            this.dialog = dialog;
            // Must run before the two display calls, because both of them read
            // currentDisplayState.
            SetCurrentButtonDisplayState();
            SetButtonText();
            // Runs after SetButtonText so that, when the fast-forward limit is reached, the maxed
            // text replaces the price that SetButtonText wrote.
            SetButtonDisplay(currentDisplayState);
            // Claimable quests get the completion sound; every other state uses the general click.
            if (currentDisplayState == DisplayState.Claim)
            {
                SetTargetSound(SoundIDs.QuestAndAchievementComplete);
            }
            else
            {
                SetTargetSound(SoundIDs.GeneralClick);
            }
        }

        /// <summary>
        /// Switches the button into fast-forward mode whatever the quest's own state is: the price
        /// and the finish-now label appear, and the next click goes to HandlePurchase. Sprite and
        /// text colors are left as they were.
        /// </summary>
        public void ForceToDisplayFastForward()
        {
            DisplayFastForward(true);
            currentDisplayState = DisplayState.Purchase;
        }

        private void SetButtonText()
        {
            // Hides the fast-forward label and currency icon first so Claim and Proceed never keep
            // them from an earlier state; Purchase turns them back on and shows the price as the
            // button text.
            DisplayFastForward(false);
            switch (currentDisplayState)
            {
                case DisplayState.Purchase:
                    DisplayFastForward(true);
                    break;
                case DisplayState.Claim:
                    SetButtonText(LocalizationKeyExtension.Get("common/buttons/claim"));
                    break;
                case DisplayState.Proceed:
                    SetButtonText(LocalizationKeyExtension.Get("common/buttons/proceed"));
                    break;
            }
        }

        private void SetCurrentButtonDisplayState()
        {
            // Purchase is checked first, so an inactive quest that is still searching gets the
            // fast-forward offer even if IsClaimable would also be true; otherwise a claimable
            // quest gives Claim and anything else falls to Proceed.
            if (questElement.Quest.IsActive() == false && questElement.Quest.IsSearching())
            {
                currentDisplayState = DisplayState.Purchase;
            }
            else if (questElement.Quest.IsClaimable())
            {
                currentDisplayState = DisplayState.Claim;
            }
            else
            {
                currentDisplayState = DisplayState.Proceed;
            }
        }

        protected override void OnClicked()
        {
            switch (currentDisplayState)
            {
                case DisplayState.Proceed:
                    HandleProceed();
                    break;
                case DisplayState.Claim:
                    HandleClaim();
                    break;
                case DisplayState.Purchase:
                    HandlePurchase();
                    break;
            }
        }

        private void HandleProceed()
        {
            MonoSingleton<QuestManager>.Instance.ProceedToQuestLocation(questElement.Quest);
        }

        private void HandleClaim()
        {
            // Captured before the request because the claim can change the profile;
            // HandleDisplayClaimRewardDialog compares this earlier value with the cap.
            playerLevelBeforeClaimed = CurrentPlayer.Profile.Level;
            // The quest entry is hidden and a loading overlay is shown while the server call runs.
            // A failed claim brings the entry back; a successful one leaves it hidden and flags
            // the dialog to rebuild.
            questElement.gameObject.SetActive(false);
            LoadingOverlay.ShowLoading(true);
            MonoSingleton<QuestManager>.Instance.ClaimQuest(questElement.Quest.QuestDbID, (result, xp, quest, lootBox) =>
            {
                if (result)
                {
                    dialog.SetShouldReinitialize(true);
                    // A returned loot box is registered with the loot box manager before any
                    // reward dialog appears.
                    if (lootBox != null)
                    {
                        Singleton<LootBoxManager>.Instance.AddLootBox(lootBox);
                    }
                    HandleDisplayClaimRewardDialog(xp, lootBox);
                }
                else
                {
                    questElement.gameObject.SetActive(true);
                }
                
                // Runs for both outcomes, so the overlay shown above is closed whenever the
                // callback fires.
                LoadingOverlay.LoadingFinish();
            });
        }

        private void SetButtonDisplay(DisplayState state)
        {
            if (state == DisplayState.Claim)
            {
                SetButtonTextColor(claimStateTextColor);
                SetButtonSprite(claimStateSprite);
            }
            else if (state == DisplayState.Purchase)
            {
                // In Purchase mode, a player FastForwardLimit at or above the configured
                // QuestFastForwardLimit gives the maxed look: maxed text, disabled colors and
                // sprite, and a hidden currency icon. With a limit of 3, a value of 3 gives maxed,
                // while 2 keeps the proceed look with the price.
                if (CurrentPlayer.Data.User.FastForwardLimit >= Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardLimit)
                {
                    SetButtonText(LocalizationKeyExtension.Get("common/buttons/maxed"));
                    SetButtonTextColor(disableStateTextColor);
                    SetButtonSprite(disableStateSprite);
                    currencyImage.gameObject.SetActive(false);
                }
                else
                {
                    SetButtonTextColor(proceedStateTextColor);
                    SetButtonSprite(proceedStateSprite);
                }
            }
            else
            {
                SetButtonTextColor(proceedStateTextColor);
                SetButtonSprite(proceedStateSprite);
            }
        }

        private void SetButtonTextColor(Color color)
        {
            buttonText.color = color;
        }

        private void SetButtonSprite(Sprite sprite)
        {
            // image is the sprite target inherited from HopeButton.
            image.sprite = sprite;
        }

        private void HandleDisplayClaimRewardDialog(long xp, PlayerLootBox lootBox)
        {
            // Below the level cap the XP dialog comes first, and its callback then opens the loot
            // box dialog. A player who was already at the cap, for example level 50 with a cap of
            // 50, goes straight to the loot box.
            if (playerLevelBeforeClaimed != Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPlayerLevelCap())
            {
                DisplayQuestClaimXPRewardDialog(xp, lootBox);
            }
            else
            {
                DisplayReceivedLootBoxDialog(lootBox);
            }
        }

        private void DisplayQuestClaimXPRewardDialog(long xp, PlayerLootBox lootBox)
        {
            // This local dialog shadows the field of the same name; the field still refers to the
            // owning quest dialog.
            var dialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<QuestManagement.QuestClaimXPRewardDialog>();
            dialog.Init(xp, lootBox, () =>
            {
                DisplayReceivedLootBoxDialog(lootBox);
            });
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(dialog);
        }

        private void DisplayReceivedLootBoxDialog(PlayerLootBox lootBox)
        {
            // Debug.Assert only logs, so the call below still runs.
            Debug.Assert(lootBox != null,"Reward LootBox cannot be null");
            Singleton<LootBoxManager>.Instance.DisplayReceivedLootBox(lootBox);
        }

        private void HandlePurchase()
        {
            // Hides the button so it cannot be tapped again while a dialog or request is pending;
            // each branch below re-enables it when its dialog or request completes.
            gameObject.SetActive(false);

            
            // The fast-forward tutorial quest skips the limit check, the confirmation and the
            // currency check, and goes straight to the request.
            if (questElement.Quest.IsQuestForFastForwardSearchingTimeTutorial())
            {
                HandleFastForward();
                return;
            }

            // Under the limit, the player confirms with the profile's FastForwardLimit and the
            // configured limit shown as a counter such as 2/3, followed by the detail text. At or
            // over the limit, the player gets a reached-limit message and the rejection is logged
            // for analytics.
            if (CurrentPlayer.Data.User.FastForwardLimit < Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardLimit)
            {
                var title = LocalizationKeyExtension.Get("quest/quest-fast-forward-dialog/title");
                var message = string.Format("{0}: <color=#{1}>{2}/{3}</color> \n {4}"
                    , LocalizationKeyExtension.Get("quest/quest-fast-forward-dialog/limit-message")
                    , fastForwardTextColorCode
                    , CurrentPlayer.Profile.FastForwardLimit
                    , Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardLimit
                    , LocalizationKeyExtension.Get("quest/quest-fast-forward-dialog/detail-message"));
                var dialog = HopeDialogHelper.ShowConfirmation(title, message, (result) =>
                {
                    if(result)
                    {
                        // Re-checked after the dialog because the value may have changed while it
                        // was open; the assertion only logs.
                        Debug.Assert(CurrentPlayer.Data.User.FastForwardLimit < Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.QuestFastForwardLimit, "Fast forward limit is exceeded");

                        // The price is read again at confirmation time and checked against the
                        // player's hard currency. Too little currency opens the shortage dialog,
                        // tagged for quest fast-forward analytics, and re-enables the button.
                        var fastForwardCost = MonoSingleton<QuestManager>.Instance.GetFastForwardSearchingTimePrice(questElement.Quest);
                        if(CurrentPlayer.Player.IsEnoughCurrency(fastForwardCost, CurrencyID.HardCurrency))
                        {
                            HandleFastForward();
                        }
                        else
                        {
                            HopeDialogHelper.ShowCurrencyNotEnough(AnalyticsEnum.PurchaseType.QuestFastForward, questElement.Quest.GameDataID, fastForwardCost, CurrencyID.HardCurrency);
                            gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                });
                // Shows the same hard-currency price on the confirmation dialog.
                dialog.SetShowCurrency(MonoSingleton<QuestManager>.Instance.GetFastForwardSearchingTimePrice(questElement.Quest), CurrencyID.HardCurrency);
            }
            else
            {
                var title = LocalizationKeyExtension.Get("quest/quest-fast-forward-dialog/title");
                var message = LocalizationKeyExtension.Get("quest/quest-fast-forward-dialog/reached-limit-message");
                HopeDialogHelper.ShowMessage(title, message, () =>
                {
                    gameObject.SetActive(true);
                });

                MonoSingleton<HopeAnalytics>.Instance.Quest.LogQuestFastForwardRejected(questElement.Quest);
            }
        }

        private void HandleFastForward()
        {
            // On success the quest entry raises its refresh; on failure an error message is shown.
            // The button is re-enabled in both cases.
            MonoSingleton<QuestManager>.Instance.FastForwardQuest(questElement.Quest.QuestDbID, (fastForwardResult) =>
            {
                if (fastForwardResult)
                {
                    questElement.RaiseRefreshUI();
                }
                else
                {
                    var title = LocalizationKeyExtension.Get("FastForwardQuest");
                    var message = LocalizationKeyExtension.Get("Something went wront while trying to fast forward quest");

                    HopeDialogHelper.ShowMessage(title, message);
                }
                gameObject.SetActive(true);
            });
        }

        private void DisplayFastForward(bool display)
        {
            Debug.Assert(finishNowText != null, "FinishNowText cannot be null");
            Debug.Assert(currencyImage != null, "CurrencyImage cannot be null");

            // The label and the currency icon are toggled together; when they are shown, the
            // button text becomes the fast-forward price from the quest manager.
            finishNowText.gameObject.SetActive(display);
            currencyImage.gameObject.SetActive(display);

            if (display)
            {
                finishNowText.text = LocalizationKeyExtension.Get("common/misc/finish-now");

                SetButtonText(MonoSingleton<QuestManager>.Instance.GetFastForwardSearchingTimePrice(questElement.Quest).ToString());
            }
        }

        private void SetButtonText(string text)
        {
            Debug.Assert(buttonText != null,"ButtonText cannot be null");
            buttonText.text = text;
        }
    }
}
