/*
 * One row of a tournament reward breakdown. The left side shows one of three modes: a battle win
 * state, a win-count text, or an MVP icon. The right side is a reward drawer filled by one of two
 * SetReward overloads. The win state holder is created from a placeholder in Awake and styled once
 * there, so the Show methods rely on Awake having run. Highlight is toggled independently of the
 * mode.
 */
using System.Collections.Generic;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class DetailRewardRow : MonoBehaviour
    {
        [SerializeField, NotNull] private PrefabPlaceholder battleWinStatePlaceholder = null;
        [SerializeField, NotNull] private RectTransform battleWinStateRoot = null;
        [SerializeField, NotNull] private TournamentRewardDrawer rewardDrawer = null;
        [SerializeField, NotNull] private Text winCountText = null;
        [SerializeField, NotNull] private GameObject textPanel = null;
        [SerializeField, NotNull] private Image mvpIcon = null;
        [SerializeField, NotNull] private Image highlightBG = null;
        [SerializeField, NotNull] private RectTransform rewardDrawerRect = null;

        /// <summary>
        /// Created in Awake; ShowWinState uses it, so it must not be called before Awake.
        /// </summary>
        private BattleWinStateHolder winStateHolder;

        public TournamentRewardDrawer RewardDrawer
        {
            get { return rewardDrawer; }
        }

        private void Awake()
        {
            winStateHolder = battleWinStatePlaceholder.Instantiate<BattleWinStateHolder>();
            winStateHolder.SetTextStyle("Header Small");
            // Makes the instantiated holder fill its placeholder area.
            winStateHolder.SetStretchToParent();
        }

        /// <summary>
        /// Each Show method sets all three mode elements itself, so calling them in any order
        /// leaves one consistent mode.
        /// </summary>
        public void ShowWinState(Battle.BattleWinState winState)
        {
            winStateHolder.Setup(winState);
            battleWinStateRoot.gameObject.SetActive(true);
            textPanel.SetActive(false);
            mvpIcon.gameObject.SetActive(false);
        }

        public void ShowWinCount(int amount)
        {
            battleWinStateRoot.gameObject.SetActive(false);
            textPanel.SetActive(true);
            // The localized format string gets the amount at its {0} slot; for 3 wins the number 3
            // is inserted there.
            winCountText.text = string.Format(LocalizationKeyExtension.Get("tournament/detail-reward-row/wins-rewards"), amount);
            mvpIcon.gameObject.SetActive(false);
        }

        public void ShowMVP()
        {
            battleWinStateRoot.gameObject.SetActive(false);
            textPanel.SetActive(false);
            // Zeroing offsetMin stretches the drawer to the row's left and bottom edges, using the
            // space the text would occupy. The other modes leave this offset as it is.
            rewardDrawerRect.offsetMin = Vector2.zero;
            mvpIcon.gameObject.SetActive(true);
        }

        public void SetReward(TournamentRewardInfo rewardInfo)
        {
            rewardDrawer.Setup(rewardInfo, false);
        }

        public void SetHighlight(bool isOn)
        {
            highlightBG.gameObject.SetActive(isOn);
        }

        public void SetReward(Dictionary<string, int> lootBoxes, int softCurrency, int hardCurrency, bool isMVP)
        {
            // Unlike the other overload, this takes raw loot box counts and currencies plus the
            // MVP flag directly.
            rewardDrawer.Setup(lootBoxes, softCurrency, hardCurrency, isMVP);
        }
    }
}
