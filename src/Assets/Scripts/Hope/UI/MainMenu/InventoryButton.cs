/*
 * Main-menu button that creates the inventory dialog through the DialogManager factory and shows
 * it when clicked.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class InventoryButton : HopeButton
    {
        protected override void OnClicked()
        {
            var inventoryDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(inventoryDialog);
        }
    }
}
