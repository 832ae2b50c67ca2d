/*
 * Clicking creates the leaderboard dialog through the dialog manager's factory and shows it.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class RankingButton : HopeButton
    {
        protected override void OnClicked()
        {
            LeaderboardDialog leaderboardDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<LeaderboardDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(leaderboardDialog);
        }
    }
}
