/*
 * Describes one equipment item read from JSON and turns its columns into what the UI needs: a
 * localized name and description, an icon sprite, the prefab path for the item and the label of
 * its stat. Weapons and other slots differ throughout. Weapons take paths from the weapon folders
 * and use MaleAssetName only, while other slots pick the male or female column and folder. The
 * sprite and localization lookups go through the ResourceManager and LocalizationManager
 * singletons on every call, with no caching here.
 */
using Newtonsoft.Json;
using System.Text;
using TaltaTix.Hope.Utilities;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using TaltaTix.ResourceMamanagement;

namespace TaltaTix.Hope.UserAuthentication
{
    public class GameDataEquipment
    {
        [JsonProperty("id")]
        public string ID { get; private set; }

        [JsonProperty("look_id")]
        public string LookID { get; private set; }

        [JsonProperty("localization_name")]
        public string LocalizationName { get; private set; }

        [JsonProperty("localization_desc")]
        public string LocalizationDesc { get; private set; }

        [JsonProperty("set")]
        public string Set { get; private set; }

        [JsonProperty("variation")]
        public string Variation { get; private set; }

        [JsonProperty("male_asset_sprite")]
        public string MaleAssetSprite { get; private set; }

        [JsonProperty("male_asset_name")]
        public string MaleAssetName { get; private set; }

        [JsonProperty("female_asset_sprite")]
        public string FemaleAssetSprite { get; private set; }

        [JsonProperty("female_asset_name")]
        public string FemaleAssetName { get; private set; }

        [JsonProperty("rarity")]
        public Rarity Rarity { get; private set; }

        [JsonProperty("slot")]
        public string Slot { get; private set; }

        [JsonProperty("slot_id")]
        public EquipmentSlotType SlotID { get; private set; }

        [JsonProperty("material")]
        public EquipmentMaterial Material { get; private set; }

        [JsonProperty("type")]
        public string Type { get; private set; }

        [JsonProperty("stat_value_multiplier")]
        [JsonConverter(typeof(StringFPConverter))]
        public FP StatValueMultiplierFP { get; private set; }

        [JsonProperty("perk_1_uncommon")]
        public string PerkOneUncommon { get; private set; }

        [JsonProperty("perk_2_rare")]
        public string PerkTwoRare { get; private set; }

        [JsonProperty("perk_3_legendary")]
        public string PerkThreeLegendary { get; private set; }

        [JsonProperty("loot_box_weight")]
        public int LootBoxWeight { get; private set; }

        [JsonProperty("price_soft_currency")]
        public long PriceSoftCurrency { get; private set; }

        [JsonProperty("unlock_rank")]
        public int UnlockAtPVPRank { get; private set; }

        //UI
        public string EquipmentName
        {
            get
            {
                // Falls back to ID as the localization key when LocalizationName is null or empty;
                // EquipmentDescription below does the same with LocalizationDesc.
                return Singleton<LocalizationManager>.Instance.GetLocalizedString(
                   !string.IsNullOrEmpty(LocalizationName) ? LocalizationName : ID, null, true);
            }
        }

        public string EquipmentDescription
        {
            get
            {
                return Singleton<LocalizationManager>.Instance.GetLocalizedString(
                   !string.IsNullOrEmpty(LocalizationDesc) ? LocalizationDesc : ID, null, true);
            }
        }

        private const string malePath =
           "AssetBundles/UI/EquipmentIcons/Male/";
        private const string femalePath =
           "AssetBundles/UI/EquipmentIcons/Female/";
        private const string weaponPath =
           "AssetBundles/UI/EquipmentIcons/Weapon/";

        /// <summary>
        /// Weapons ignore isMale and always use MaleAssetName under the weapon folder, while other
        /// slots pick the gendered sprite column; isLarge appends _big, so a weapon with
        /// MaleAssetName X and isLarge true loads AssetBundles/UI/EquipmentIcons/Weapon/X_big.
        /// </summary>
        public Sprite GetItemSprite(bool isMale, bool isLarge = false)
        {
            string tag = "_big";

            var maleAssetSpritePath = malePath + MaleAssetSprite;
            var femaleAssetSpritePath = femalePath + FemaleAssetSprite;
            
            string assetPath;
            if (SlotID == EquipmentSlotType.Weapon)
            {
                assetPath = weaponPath + MaleAssetName;
            }
            else
            {
                assetPath = isMale ? maleAssetSpritePath : femaleAssetSpritePath;
            }

            if (isLarge)
            {
                assetPath += tag;
            }
            
            return Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(assetPath);
        }

        public string GetFullPathAsset(string gender)
        {
            // Weapons resolve to AssetBundles/Weapon/{Set}/ and other slots to a gender-and-set
            // character folder; for example, gender ch_gender_m and Set S give
            // AssetBundles/Characters/ch_gender_m_S/Prefabs_ch_gender_m_S/.
            StringBuilder sb = new StringBuilder(128);
            if (SlotID == EquipmentSlotType.Weapon)
            {
                sb.AppendFormat("AssetBundles/Weapon/{0}/", this.Set);
            }
            else
            {
                sb.AppendFormat("AssetBundles/Characters/{0}_{1}/Prefabs_{0}_{1}/",
                    gender.ToLower(), this.Set);
            }

            // The asset name is chosen by an exact, case-sensitive match on ch_gender_m, while the
            // folder uses the lowercased gender; any other string, for weapons too, selects
            // FemaleAssetName.
            sb.Append(gender == "ch_gender_m" ?
                this.MaleAssetName : this.FemaleAssetName);
            
            return sb.ToString();
        }

        /// <summary>
        /// Weapons get the atk label key and every other slot gets the def label key, resolved
        /// through the Get string extension.
        /// </summary>
        public string GetStatName()
        {
            return SlotID == EquipmentSlotType.Weapon ?
                "common/misc/atk".Get(null, true) : "common/misc/def".Get(null, true);
        }
    }
}
