/*
 * Button that shows a quest's loot box sprite and, when clicked, opens a loot box info dialog for
 * that box. SetLootBoxInfo must run first so the click knows which box to look up.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Dialog;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.UI.LootBox;

namespace TaltaTix.Hope.UI.QuestManagement
{
    public class QuestLootBoxInfoButton : HopeButton
    {
        /// <summary>
        /// Kept so the click can look up the box's game data when the dialog opens.
        /// </summary>
        private string lootBoxID;

        public void SetLootBoxInfo(string lootBoxID, Sprite lootBoxSprite)
        {
            this.lootBoxID = lootBoxID;

            SetButtonImage(lootBoxSprite);
        }

        /// <summary>
        /// Each click creates a new info dialog, fills it with the game data found for the stored
        /// ID, and hands it to the dialog manager to show.
        /// </summary>
        protected override void OnClicked()
        {
            var lootBoxInfoDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<LootBoxInfoDialog>();
            lootBoxInfoDialog.Init(Singleton<global::TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByID(lootBoxID));
            MonoSingleton<DialogManager>.Instance.ShowDialog(lootBoxInfoDialog);
        }

        private void SetButtonImage(Sprite lootBoxSprite)
        {
            // Expects an Image on the same object; the sprite is set on that image.
            var lootBoxImage = GetComponent<Image>();

            Debug.Assert(lootBoxImage != null);

            lootBoxImage.sprite = lootBoxSprite;
        }
    }
}
