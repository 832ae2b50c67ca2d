/*
 * Shows the enhanced equipment's icon holder, name, level, rarity, main stat and perks once an
 * enhancement succeeds. SetData fills every field from the given equipment. Pressing OK only
 * raises Closed, leaving the owning dialog to decide what follows.
 */
#pragma warning disable 1591

namespace TaltaTix.Hope.UI.Inventory
{
    using TaltaTix.Hope.PlayerManagement;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Equipment;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.UserAuthentication;
    using TaltaTix.Utilities;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class EnhanceEquipmentDialogSuccess : MonoBehaviour
    {
        // === INSPECTOR VARIABLES ===

        [SerializeField]
        private PrefabPlaceholder equipmentHolderPlaceholder;

        [SerializeField]
        private Text equipmentName;
        [SerializeField]
        private Text levelValue;
        [SerializeField]
        private Text rarityValue;
        [SerializeField]
        private Text statName;
        [SerializeField]
        private Text statValue;

        [SerializeField]
        private EquipmentInfoPerkPanel perksPanel;

        [SerializeField]
        private HopeButton okButton;

        // === PRIVATE MEMBER VARIABLES ===

        public Action Closed;

        private EquipmentHolder equipmentHolder;

        private PlayerEquipment targetEquipment;

        // === MAIN METHODS ===

        private void Awake()
        {
            // The holder is created once in Awake and reused by each SetData call.
            equipmentHolder = equipmentHolderPlaceholder.Instantiate<EquipmentHolder>();

            okButton.ButtonClicked += OnOkButtonClick;
        }

        // === PUBLIC METHODS ===

        public void SetData(PlayerEquipment playerEquipment)
        {
            GameDataEquipmentLevel _currentLevel = playerEquipment.GetEquipmentLevel();

            equipmentHolder.SetPlayerEquipment(playerEquipment);

            equipmentName.text = playerEquipment.GetItemName();

            levelValue.text = playerEquipment.Level.ToString();
            Rarity _rarity = playerEquipment.GetGameData().Rarity;
            rarityValue.text = _rarity.GetName();
            // The rarity colour tints both the rarity label and the equipment name.
            rarityValue.color = _rarity.GetColor();
            equipmentName.color = _rarity.GetColor();

            // The stat name is shown in upper case, and the value is the equipment's Stats number.
            statName.text = playerEquipment.GetGameData().GetStatName().ToUpper();
            statValue.text = playerEquipment.Stats.ToString();

            // Perks come from the game data for the equipment's type, not from the player's copy.
            var _perks = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData
                .GetAllGameDataEquipmentPerks(playerEquipment.GetGameData());
            perksPanel.Init(_perks);
        }

        // === PRIVATE METHODS ===

        private void OnOkButtonClick()
        {
            // Closed is a public delegate field, so with no subscriber the click does nothing.
            Closed?.Invoke();
        }
    }
}
