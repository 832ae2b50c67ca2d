/*
 * Clicking creates the quest dialog through the dialog manager's factory and shows it.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class QuestButton : HopeButton
    {
        protected override void OnClicked()
        {
            QuestDialog questDialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<QuestDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(questDialog);
        }
    }
}
