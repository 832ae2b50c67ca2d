/*
 * Shows the end-of-battle summary and, in tournament mode, a second clan page. Init shows the win,
 * draw or lose panel and fills in round and damage stats. It takes the score from the PVP rating,
 * or in tournament mode from tournament points together with the player's clan content. The next
 * button steps through the pages and raises NextClicked from the last one. Closing the dialog
 * fades out music and ambience unless the battle is a replay.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Result
{
    public class BattleResultDialog : BaseDialog
    {
        [SerializeField] private Sprite rankScoreIcon;
        [SerializeField] private Sprite tournamentScoreIcon;
        
        [Header("Result")]
        [SerializeField] private Color negativeRewardTextColor;
        [SerializeField] private Color positiveRewardTextColor;
        [SerializeField] private RectTransform resultPanelRoot;
        [SerializeField] private RectTransform victoryPanel;
        [SerializeField] private RectTransform drawPanel;
        [SerializeField] private RectTransform losePanel;
        [SerializeField] private Text roundsWonValue;
        [SerializeField] private Text roundsLostValue;
        [SerializeField] private Text score;
        [SerializeField] private Image scoreIcon;
        [SerializeField] private Text damageDoneValue;
        [SerializeField] private Text damageAvoidedValue;
        [SerializeField] private GameObject[] currencyRewardObjects;
        [SerializeField] private Text rewardsValue;
        [SerializeField] private Text resultNextButtonValue;
        [SerializeField] private HopeButton resultNextButton;
        
        [Header("Clan")]
        [SerializeField] private RectTransform clanPanelRoot;
        [SerializeField] private PrefabPlaceholder clanBadgePlaceholder;
        [SerializeField] private Text clanName;
        [SerializeField] private Text clanTournamentScore;

        /// <summary>
        /// Set by Init and read by the next-button handler to decide whether the clan page comes
        /// before NextClicked.
        /// </summary>
        private bool isTournamentMode;

        public event Action NextClicked;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        /// <summary>
        /// The button and its confirm sound are wired once here, so repeated Init calls do not add
        /// handlers.
        /// </summary>
        private void Awake()
        {
            resultNextButton.ButtonClicked += OnClickResultNextButton;
            resultNextButton.SetTargetSound(SoundIDs.Confirm);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            // Replays leave music and ambience running; every other battle type fades both out
            // over the default fading time.
            if (MonoSingleton<BattleController>.Instance.Type != BattleType.Replay)
            {
                Singleton<SoundManager>.Instance.Stop(SoundTypeID.Music, true, SoundFadeVolume.DefaultConfig.FadingTime);
                Singleton<SoundManager>.Instance.Stop(SoundTypeID.Ambience, true, SoundFadeVolume.DefaultConfig.FadingTime);
            }
        }

        public void Init(BattleResult result, bool isTournamentMode)
        {
            var winState = result.WinState;
            this.isTournamentMode = isTournamentMode;
            // Exactly one panel is shown for Win, Draw or Lose; any other state leaves all three
            // hidden.
            victoryPanel.gameObject.SetActive(winState == BattleWinState.Win);
            drawPanel.gameObject.SetActive(winState == BattleWinState.Draw);
            losePanel.gameObject.SetActive(winState == BattleWinState.Lose);

            damageAvoidedValue.text = result.DamageAvoided.ToString();
            damageDoneValue.text = result.DamageDone.ToString();
            roundsLostValue.text = result.RoundsLost.ToString();
            roundsWonValue.text = result.RoundsWins.ToString();

            // A soft-currency reward of 0 or less hides every currency object and leaves the
            // sliding number untouched; for example, 150 shows them and slides the number to 150.
            bool hasCurrencyReward = result.Rewards.SoftCurrency > 0;
            foreach (var rewardObject in currencyRewardObjects)
            {
                rewardObject.SetActive(hasCurrencyReward);
            }

            if (hasCurrencyReward)
                rewardsValue.gameObject.GetComponent<SlidingNumber>().SetTargetNumber(result.Rewards.SoftCurrency);

            // The score can be negative. For example, a value of -12 slides to -12 and uses the
            // negative color, while 0 counts as positive.
            long scoreValue = 0;
            if (isTournamentMode)
            {
                scoreIcon.sprite = tournamentScoreIcon;
                scoreValue = result.Rewards.PointsEarned;
                var clanData = Singleton<ClanSystem>.Instance.PlayerClan.Data;
                // The clan name and badge come from the player's clan, which is read without a
                // null check, and the total comes from the battle data manager rather than from
                // the result.
                SetClanContent(clanData.Name, clanData.Badge, MonoSingleton<MainGameplayManager>.Instance.BattleDataManager.ClanTotalTournamentScore);
            }
            else
            { 
                scoreValue = result.Rewards.PVPRating;
                scoreIcon.sprite = rankScoreIcon;
            }

            score.gameObject.GetComponent<SlidingNumber>().SetTargetNumber(scoreValue);
            score.color = scoreValue >= 0 ? positiveRewardTextColor : negativeRewardTextColor;

            // Init always ends with the result page visible, and the next-button handler relies on
            // this to show the clan page first.
            ShowResultContent();
        }

        public void ShowResultContent()
        {
            resultPanelRoot.gameObject.SetActive(true);
            clanPanelRoot.gameObject.SetActive(false);
        }

        public void ShowClanContent()
        {
            clanPanelRoot.gameObject.SetActive(true);
            resultPanelRoot.gameObject.SetActive(false);
        }

        public void SetClanContent(string clanName, ClanBadgeData clanBadgeData, long tournamentScore)
        {
            this.clanName.text = clanName;

            var clanBadge = clanBadgePlaceholder.Instantiate<ClanBadge>();
            clanBadge.SetData(clanBadgeData);
            
            // N0 formats with group separators and no decimals in the current culture; for
            // example, 1234567 becomes 1,234,567 under English settings.
            clanTournamentScore.text = tournamentScore.ToString("N0");
        }

        public void SetButtonText(string text)
        {
            resultNextButtonValue.text = text;
        }

        private void OnClickResultNextButton()
        {
            // The decision rests on whether the clan root is active, so it depends on which page
            // is showing, not on how many presses came before.
            if(isTournamentMode && !clanPanelRoot.gameObject.activeSelf)
            {
                ShowClanContent();
            }
            else
            {
                NextClicked.InvokeIfNotNull();
            }
        }
    }
}
