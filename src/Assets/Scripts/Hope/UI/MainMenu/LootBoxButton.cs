/*
 * Main-menu button that creates and shows the loot box dialog.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class LootBoxButton : HopeButton
    {
        protected override void OnClicked()
        {
            var lootBoxDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<LootBoxDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(lootBoxDialog);
        }
    }
}
