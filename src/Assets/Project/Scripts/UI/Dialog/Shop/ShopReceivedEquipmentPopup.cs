/*
 * Popup showing an equipment piece the player has just received, with its name, level, rarity,
 * main stat and perks.
 */
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.UserAuthentication;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopReceivedEquipmentPopup : BaseShopPopup
    {
        GameDataEquipment gameDataEquipment;
        [SerializeField] PrefabPlaceholder equipmentHolderPlaceholder;

        PlayerEquipment playerEquipment;
        EquipmentHolder equipmentHolder;

        [SerializeField] Text equipmentNameText;
        [SerializeField] Text levelText;
        [SerializeField] Text rarityText;
        [SerializeField] Text statNameText;
        [SerializeField] Text statValueText;
        [SerializeField] HopeButton closeButton;
        [SerializeField] EquipmentInfoPerkPanel perksPanel;
      
        /// <summary>
        /// The holder is created here, so Init has to run after Awake.
        /// </summary>
        void Awake()
        {
            equipmentHolder = equipmentHolderPlaceholder.Instantiate<EquipmentHolder>();
        }

        public void Init(PlayerEquipment playerEquipment)
        {
            this.playerEquipment = playerEquipment;
            gameDataEquipment = playerEquipment.GetGameData();
            closeButton.ButtonClicked += OnClickedCloseButton;
            equipmentHolder.SetPlayerEquipment(playerEquipment);
            // Wraps the name in a rich text color tag that uses the rarity's color code.
            equipmentNameText.text =
                $"<color=\"{playerEquipment.GetItemRarity().GetColorCode()}\">{gameDataEquipment.EquipmentName}</color>";
            levelText.text = playerEquipment.Level.ToString();
            rarityText.text = playerEquipment.GetItemRarity().GetNameWithColor();
            // The stat name comes from the equipment's game data, while the stats calculator
            // computes the value from the player's own piece.
            statNameText.text = playerEquipment.GetGameData().GetStatName();
            statValueText.text = PlayerStatsCalculator.GetEquipmentStat(playerEquipment).ToString();
            
            // Perks are looked up for the piece's game data entry, not for the player's own
            // instance.
            perksPanel.Init(GameAuthentication.Instance.GameData.GetAllGameDataEquipmentPerks(playerEquipment.GetGameData()));
        }

        void OnClickedCloseButton()
        {
            Close();
        }
    }
}
