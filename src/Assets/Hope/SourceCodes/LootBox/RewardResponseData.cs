/*
 * Shared reply shape for rewards: updated user, equipment and cards, plus sets of item IDs that
 * SetupNewItemList marks as new.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.LootBox
{
    public class RewardResponseData : ResponseData
    {
        [JsonProperty("user")]
        public HopeUser User { get; private set; }

        [JsonProperty("equipments")]
        public PlayerEquipment[] Equipments { get; private set; }

        [JsonProperty("cards")]
        public PlayerCard[] Cards { get; private set; }

        public HashSet<string> NewCardIDs { get; private set; }


        public HashSet<string> NewEquipmentWeaponIDs { get; private set; }

        /// <summary>
        /// Must be called before the player's cards are replaced with the reward data. Otherwise
        /// every card is already owned and NewCardIDs stays empty. A null array leaves its set
        /// empty, and duplicate IDs collapse in the HashSet.
        /// </summary>
        public void SetupNewItemList()
        {
            NewCardIDs = new HashSet<string>();
            NewEquipmentWeaponIDs = new HashSet<string>();

            if (Cards != null)
            {
                foreach (PlayerCard card in Cards)
                {
                    // A card counts as new when no owned card has the same game data ID.
                    if (!PlayerManagement.CurrentPlayer.Data.Cards.Exists(x => x.GameDataID == card.GameDataID))
                    {
                        NewCardIDs.Add(card.GameDataID);
                    }
                }
            }
            
            if (Equipments != null)
            {
                foreach (PlayerEquipment item in Equipments)
                {
                    // Equipment with no weapon game data is skipped, so only weapons can be marked
                    // new.
                    var equipmentWeapon = item.GetGameData<GameDataEquipmentWeapon>();
                    if (equipmentWeapon == null)
                        continue;

                    // A weapon is marked new while its weapon type is still locked in the player's
                    // preset manager.
                    bool isFirstTimeOpened = PlayerManagement.CurrentPlayer.PresetManager.IsWeaponTypeLocked(equipmentWeapon.WeaponType);
                    if (isFirstTimeOpened)
                    {
                        NewEquipmentWeaponIDs.Add(equipmentWeapon.ID);
                    }

                }
            }
        }
    }
}
