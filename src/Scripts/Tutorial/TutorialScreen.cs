/*
 * Defines tutorial screens as a string-backed enum that ties each value to a dialog type, so a
 * dialog can be tested against a screen.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Tutorial
{
    public class TutorialScreen : TAStringEnum<TutorialScreen>
    {
        private readonly System.Type dialogType;

        private TutorialScreen(string value, System.Type type) : base(value)
        {
            this.dialogType = type;
        }

        public bool MatchDialog(BaseDialog dialog)
        {
            // Compares the exact runtime type, so a subclass of the dialog type does not match; a
            // null or destroyed dialog fails Unity's bool check.
            return dialog && dialog.GetType() == this.dialogType;
        }

        public static readonly TutorialScreen
            None = new TutorialScreen(string.Empty, null),
            QuestScreen = new TutorialScreen("quest_screen", typeof(QuestDialog)),
            MainMenu = new TutorialScreen("main_menu", typeof(MainMenuDialog)),
            InventoryScreen = new TutorialScreen("inventory_screen", typeof(InventoryDialog));
    }
}
