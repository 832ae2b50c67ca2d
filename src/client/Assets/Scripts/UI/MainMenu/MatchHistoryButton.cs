/*
 * Clicking creates a match history dialog from the dialog manager's factory and shows it.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.MatchHistory;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class MatchHistoryButton : HopeButton
    {
        protected override void OnClicked()
        {
            MatchHistoryDialog matchHistoryDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<MatchHistoryDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(matchHistoryDialog);
        }
    }
}
