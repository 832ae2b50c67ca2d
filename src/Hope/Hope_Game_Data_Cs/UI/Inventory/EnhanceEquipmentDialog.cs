/*
 * Hosts the equipment enhancement flow as a normal-layer dialog that switches between a selection
 * panel and a success panel. Init hands the target equipment to the selection panel and listens
 * for its success event. On success the dialog stores the enhanced equipment and its reward loot
 * boxes, refreshes the presets that held the item, and shows the success panel. Closing that panel
 * closes this dialog and opens an NPC level-up dialog for the Blacksmith, using the stored
 * rewards.
 */
#pragma warning disable 1591

namespace TaltaTix.Hope.UI.Inventory
{
    using UnityEngine;
    using TaltaTix.Hope.UserAuthentication;
    using TaltaTix.Hope.EquipmentManagement;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Npc;
    using TaltaTix.Dialog;
    using TaltaTix.Utilities;
    using TaltaTix.Sound;
    using TaltaTix.Hope.Sound;

    public class EnhanceEquipmentDialog : BaseDialog
    {
        // === PRIVATE MEMBER VARIABLES ===

        [SerializeField]
        private EnhanceEquipmentDialogSelection selectionPanel;

        [SerializeField]
        private EnhanceEquipmentDialogSuccess successPanel;

        [SerializeField]
        private PrefabPlaceholder npcPlaceholder;

        /// <summary>
        /// Replaced by the enhanced equipment on success, so the close handler reads the level data
        /// of the item after enhancement.
        /// </summary>
        private PlayerEquipment targetEquipment;
        private PlayerLootBox[] rewardLootBoxes;

        private NPCData npcData;

        // === PROPERTIES ===

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        // === MAIN METHODS ===

        public void Init(PlayerEquipment playerEquipment)
        {
            targetEquipment = playerEquipment;

            selectionPanel.OnSuccess += OnEnhanceSuccess;
            selectionPanel.Init(targetEquipment);

            successPanel.Closed += OnSuccessPanelClosed;

            ShowPanel(selectionPanel);

            npcData = NPC.Blacksmith.GetNPCData();
            npcPlaceholder.Instantiate<NpcPanel>().SetData(npcData, true);
        }

        // === PRIVATE METHODS ===

        private void OnEnhanceSuccess(PlayerEquipment playerEquipment, PlayerLootBox[] lootBoxes)
        {
            // Presets are looked up with the old reference before targetEquipment is overwritten,
            // so the presets that held the item before enhancement can be updated below.
            var playerEquipentPresets = PlayerManagement.CurrentPlayer.EquipmentManager.GetEquippedPresets(targetEquipment);

            targetEquipment = playerEquipment;
            rewardLootBoxes = lootBoxes;

            successPanel.SetData(playerEquipment);

            foreach (EquipmentPreset preset in playerEquipentPresets)
            {
                preset.UpdateEquipment();
            }

            Singleton<SoundManager>.Instance.Play(SoundIDs.EnhanceCompleted.Path, false);

            ShowPanel(successPanel);
        }

        private void OnSuccessPanelClosed()
        {
            Close();

            // The level data of the enhanced equipment supplies the NPC XP gain passed to the
            // level-up dialog.
            var _enhEquipmentMaxLvl = targetEquipment.GetEquipmentLevel();

            var _blacksmithDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<NpcLevelUpDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(_blacksmithDialog);

            _blacksmithDialog.SetLootBoxes(rewardLootBoxes);
            _blacksmithDialog.SetData(npcData.NPC,
                PlayerManagement.CurrentPlayer.Profile.BlacksmithNpcXp,
                _enhEquipmentMaxLvl.NpcXpGain);
        }

        private void ShowPanel(MonoBehaviour panel)
        {
            // Given one of the two panels, exactly one is active; any other argument hides both.
            selectionPanel.gameObject.SetActive(panel == selectionPanel);
            successPanel.gameObject.SetActive(panel == successPanel);
        }
    }
}
