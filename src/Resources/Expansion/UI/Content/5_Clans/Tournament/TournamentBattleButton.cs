/*
 * Tournament battle button. It shows the remaining battle count and swaps between active and
 * inactive visuals. A click starts the tournament battle flow through BattleController.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentBattleButton : HopeButton
    {
        [SerializeField, NotNull] private Text remainingCountText = null;
        [SerializeField, NotNull] private GameObject activateObject = null;
        [SerializeField, NotNull] private GameObject deactivateObject = null;

        public void SetActive(bool isActive)
        {
            // Clickability and visuals are set together so the button never looks active while
            // ignoring clicks.
            interactable = isActive;

            activateObject.SetActive(isActive);
            deactivateObject.SetActive(!isActive);
        }

        public void SetRemainingBattle(int count)
        {
            // Plain ToString, so there is no digit grouping.
            remainingCountText.text = count.ToString();
        }

        protected override void OnClicked()
        {
            // This override does not call base.OnClicked.
            MonoSingleton<BattleController>.Instance.StartTournamentBattleFlow();
        }
    }
}
