/*
 * Shows the XP gained from a quest reward as an animated bar. If the reward crossed a level
 * threshold, it then shows a level-up panel, and finally closes and hands control on. Init must be
 * called before the dialog becomes active. It derives before and after XP from the profile's
 * current XP and the reward, and picks the bar range for the level being filled. OnActive then
 * starts AnimateXpBar, which lerps the bar, swaps sprites and panels, waits, and closes through
 * CloseWithCallback. After closing it either shows a max-level warning dialog or calls the close
 * callback; both paths only reach the callback when a loot box was passed.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class QuestClaimXPRewardDialog : BaseProgressDialog
    {
        public override DialogLayer GetDialogLayer
        {
            get { return DialogLayer.Normal; }
        }


        /// <summary>
        /// Duration in seconds of the bar fill. It is measured with realtimeSinceStartup, so
        /// Time.timeScale does not affect it.
        /// </summary>
        private const float xpAnimateTime = 1.0f;
        /// <summary>
        /// Pause after the fill and any level-up panel, before closing. WaitForSeconds counts
        /// scaled time, unlike the fill.
        /// </summary>
        private const float waitingTimeBeforDisplayLootBoxClaim = 2f;
        [SerializeField] private RectTransform xpIncreaseContent;
        [SerializeField] private RectTransform levelUpContent;
        [SerializeField] private RectTransform levelMaxContent;
        [SerializeField] private ProgressBar xpBar;
        [SerializeField] private Text xpGain;
        [SerializeField] private Text xpAmount;
        [SerializeField] private Color xpGainColor;
        [SerializeField] private Sprite maxXPSprite;
        [SerializeField] private Image frontProgress;
        [SerializeField] private Image backPrpgress;
        [SerializeField] private Text level;
        [SerializeField] private Text hpGain;

        /// <summary>
        /// The after value is read from the profile, and the before value is derived by subtracting
        /// the reward. The profile's XP must therefore already include the reward when Init runs.
        /// </summary>
        private long xpAfterReceivedReward;
        private long xpBeforeReceiveReward;
        /// <summary>
        /// Bar range: from the XP threshold of the level the player started in to the threshold of
        /// the next level.
        /// </summary>
        private long xpRangeMin;
        private long xpRangeMax;

        private PlayerLootBox rewardedLootBox;

        private System.Action closeCallback;

        public void Init(long xpReward, PlayerLootBox lootBox, System.Action closeCallback)
        {
            this.closeCallback = closeCallback;
            rewardedLootBox = lootBox;
            xpAfterReceivedReward = PlayerManagement.CurrentPlayer.Profile.XP;
            // E.g. profile XP 1200 and a reward of 300 give a before value of 900.
            xpBeforeReceiveReward = xpAfterReceivedReward - xpReward;

            // IsPlayerLevelUp reads both XP fields, so they must be set first.
            bool isPlayerLevelUp = IsPlayerLevelUp();
            int playerLevel = PlayerManagement.CurrentPlayer.Data.User.Level;
            GameData gameData = GameAuthentication<PlayerData, GameData>.Instance.GameData;
            // On a level-up, the level read here already counts the new level, so the range steps
            // back one. E.g. at level 5 after a level-up, the range runs from
            // GetMinimumXPRequireToLevelUp(4) to GetMinimumXPRequireToLevelUp(5), the threshold
            // just crossed, and the bar fills to its end.
            xpRangeMin = gameData.GetMinimumXPRequireToLevelUp(isPlayerLevelUp ? playerLevel - 1 : playerLevel);
            xpRangeMax = gameData.GetMinimumXPRequireToLevelUp(isPlayerLevelUp ? playerLevel : playerLevel + 1);
            xpBar.SetRangeValues(xpRangeMin, xpRangeMax);
            xpBar.SetValue(xpBeforeReceiveReward);
            xpBar.SetValueForStaticBar(xpAfterReceivedReward);

            // The localized format receives two arguments: the gain color as an RGB hex string and
            // the reward amount.
            xpGain.text = string.Format(LocalizationKeyExtension.Get("quest/claim-xp-reward-dialog/got-exp"),
                ColorUtility.ToHtmlStringRGB(xpGainColor), xpReward.ToString());

            SetXp(xpBeforeReceiveReward);
        }

        protected override void OnActive()
        {
            base.OnActive();
            SetActivePanel(xpIncreaseContent);
            StartCoroutine(AnimateXpBar());
        }

        private void Awake()
        {
            Debug.Assert(xpIncreaseContent != null, "XPIncreaseContent cannot be null");
            Debug.Assert(levelUpContent != null, "LevelUpConent cannot be null");
            Debug.Assert(levelMaxContent != null, "LevelMaxContent cannot be null");
            Debug.Assert(xpBar != null, "xpBar canoot be null");
            Debug.Assert(xpGain != null, "xpGain canoot be null");
            Debug.Assert(xpAmount != null, "xpAmount canoot be null");
            Debug.Assert(level != null, "level cannot be null");
            Debug.Assert(hpGain != null, "hpGain cannot be null");
        }

        /// <summary>
        /// Activates only the panel passed in and hides the other two. A panel not among the three
        /// hides all of them.
        /// </summary>
        private void SetActivePanel(RectTransform panel)
        {
            xpIncreaseContent.gameObject.SetActive(panel == xpIncreaseContent);
            levelUpContent.gameObject.SetActive(panel == levelUpContent);
            levelMaxContent.gameObject.SetActive(panel == levelMaxContent);
        }

        /// <summary>
        /// Reads the level after the reward, so the HP shown is GetCharacterHp for the new level.
        /// </summary>
        private void SetLevelUpContent()
        {
            int currentLevel = PlayerManagement.CurrentPlayer.Data.User.Level;
            long addedHp = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetCharacterHp(currentLevel);
            hpGain.text = string.Format(LocalizationKeyExtension.Get("quest/claim-xp-reward-dialog/hp-gain"),
                addedHp.ToString());
            level.text = currentLevel.ToString();
        }

        private IEnumerator AnimateXpBar()
        {
            float time = 0;
            float startTime = Time.realtimeSinceStartup;
            long currentValue = xpBeforeReceiveReward;
            bool isPlayerLevelUp = IsPlayerLevelUp();

            // The back image takes the max sprite before the fill starts; the front image only
            // takes it after the fill ends.
            if (isPlayerLevelUp)
            {
                backPrpgress.sprite = maxXPSprite;
            }

            while (time <= xpAnimateTime)
            {
                // Lerp runs in float and the cast truncates to int, so intermediate values are
                // approximate; the exact post-reward XP is set after the loop. E.g. 900 to 1200 at
                // half time gives 1050.
                currentValue = (int) Mathf.Lerp(xpBeforeReceiveReward, xpAfterReceivedReward, time / xpAnimateTime);
                SetXp(currentValue);
                // Ends the fill early only on an exact hit of the range max. Values past it are
                // clamped by SetXp instead.
                if (currentValue == xpRangeMax)
                {
                    break;
                }

                // Elapsed time is taken after drawing, so the first frame shows the before value.
                // Once elapsed time exceeds xpAnimateTime, the loop exits without another lerp.
                time = Time.realtimeSinceStartup - startTime;
                yield return null;
            }

            SetXp(xpAfterReceivedReward);

            if (isPlayerLevelUp)
            {
                frontProgress.sprite = maxXPSprite;
            }

            // Lets the current frame finish with the final bar state before the panel switch
            // below.
            yield return new WaitForEndOfFrame();

            if (isPlayerLevelUp)
            {
                SetActivePanel(levelUpContent);
                SetLevelUpContent();
            }

            yield return new WaitForSeconds(waitingTimeBeforDisplayLootBoxClaim);

            // At the level cap, the max-level warning is shown after closing, and the close
            // callback is only reached from that dialog's own callback.
            if (PlayerManagement.CurrentPlayer.Profile.Level == GameAuthentication<PlayerData, GameData>.Instance.GameData.GetPlayerLevelCap())
            {
                CloseWithCallback(
                    () => { DisplayLevelMaxRewardWarningDialog(rewardedLootBox); }
                );
            }
            else
            {
                CloseWithCallback(() =>
                {
                    // With no loot box, the callback is not invoked at all.
                    if (rewardedLootBox != null && closeCallback != null)
                    {
                        closeCallback();
                    }
                });
            }
        }

        private void DisplayLevelMaxRewardWarningDialog(PlayerLootBox lootBox)
        {
            HopeDialogHelper.ShowMessage(
                LocalizationKeyExtension.Get("quest/quest-reached-max-level-dialog/title"),
                LocalizationKeyExtension.Get("quest/quest-reached-max-level-dialog/message"),
                () =>
                {
                    if (lootBox == null || closeCallback == null)
                    {
                        return;
                    }

                    closeCallback();
                }
            );
        }

        /// <summary>
        /// Clamps to the range max, so XP past the threshold shows as a full bar. E.g. with max
        /// 1000, a value of 1050 is displayed as 1000 / 1000.
        /// </summary>
        private void SetXp(long value)
        {
            value = value <= xpRangeMax ? value : xpRangeMax;
            xpBar.SetValue(value);
            xpAmount.text = string.Format("{0} / {1}", value.ToString(), xpRangeMax.ToString());
        }

        /// <summary>
        /// True only when pre-reward XP was below the threshold for the current profile level and
        /// post-reward XP is at or above it; level 1 never counts. E.g. threshold 1000, before 900
        /// and after 1200 give true.
        /// </summary>
        private bool IsPlayerLevelUp()
        {
            int playerLevel = PlayerManagement.CurrentPlayer.Profile.Level;
            long xpRequireToLevelUp =
                GameAuthentication<PlayerData, GameData>.Instance.GameData.GetMinimumXPRequireToLevelUp(playerLevel);
            bool isPlayerLevelUp = playerLevel > 1 && xpBeforeReceiveReward < xpRequireToLevelUp &&
                                   xpAfterReceivedReward >= xpRequireToLevelUp;

            return isPlayerLevelUp;
        }
    }
}
