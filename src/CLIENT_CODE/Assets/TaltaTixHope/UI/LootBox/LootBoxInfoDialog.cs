/*
 * Fills a scrollable info dialog with one LootBoxInfoItem row per possible reward of a loot box.
 * Init reads the game data and adds rows in a fixed order: card rows by rarity, random-card rows,
 * equipment rows by rarity, random-equipment rows, then soft and hard currency. Each row is a
 * prefab instance added under contentRoot, so rows appear in the order they are created. Icons are
 * loaded by asset path through ResourceManager. Init must be called before the dialog is shown,
 * because random rows read the stored lootBoxData.
 */
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using TaltaTix.ResourceMamanagement;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.LootBox
{
    public class LootBoxInfoDialog : BaseDialog
    {
        /// <summary>
        /// GetIconByRarityLevel appends an asset name built from one of the two formats below to
        /// this folder path.
        /// </summary>
        const string iconPath = "AssetBundles/UI/LootBox/InfoIcons/";
        const string randomIconAssetName = "Random";
        const string equipmentIconAssetNameFormat = "IconEquipment{0}";
        const string cardIconAssetNameFormat = "IconCard{0}";

        [SerializeField]
        Text titleText;

        [SerializeField]
        TAButtonWithEvent closeButton;

        [SerializeField]
        Transform contentRoot;

        [SerializeField]
        LootBoxInfoItem itemPrefab;

        /// <summary>
        /// Kept after Init so that CreateItemRandom can read the per-rarity percentages.
        /// </summary>
        GameDataLootbox lootBoxData;

        public override DialogLayer GetDialogLayer
        {
            get
            {
                return DialogLayer.Normal;
            }
        }

        public void Init(GameDataLootbox lootBoxGameData)
        {
            lootBoxData = lootBoxGameData;

            titleText.text = LocalizationKeyExtension.Get(lootBoxData.LocalizationName);

            Rarity[] rarityOrderedList;
            // Fixed-reward boxes list each card reward with its exact amount. All Rarity members
            // are kept for the equipment pass below.
            if (lootBoxData.IsFixedRewardsLootBox())
            {
                rarityOrderedList = TAStringEnum<Rarity>.Members.ToArray();
                var fixedRewards = lootBoxData.GetFixedRewardsData();
                // Only card rewards are listed here, sorted by descending Rarity.
                var cardRewards = fixedRewards.Where(o => o.Type == LootBoxFixedRewardType.Card).OrderByDescending(o => o.GetCardData().Rarity);

                foreach (var reward in cardRewards)
                {
                    var card = reward.GetCardData();
                    // Min and max are both reward.Amount, so the row shows a single number such as
                    // "3" rather than a range.
                    CreateItemInfo(GetIconByRarityLevel(card.Rarity.RarityLevel.ToString(), true) , false, LocalizationKeyExtension.Get("lootbox/info-dialog/reward-card" ), card.Rarity.GetName(), reward.Amount, reward.Amount);
                }
            }
            else
            {
                // Only three rarities get their own rows here; Common has no row and shows up only
                // in the random rows' rate panel.
                rarityOrderedList = new Rarity[] { Rarity.Legendary, Rarity.Rare, Rarity.Uncommon };
                foreach (var rarity in rarityOrderedList)
                {
                    CreateItemInfoByLootBoxRarity(GetIconByRarityLevel(rarity.RarityLevel.ToString(), true), LocalizationKeyExtension.Get("lootbox/info-dialog/reward-card"), lootBoxData.GetCardLootBoxDataByRarity(rarity));
                }
            }
            

            // Adds one random-card row per count; a count of zero adds none.
            for (int i = 0; i < lootBoxData.RandomRarityCardCount; i++)
            {
                CreateItemRandom(GetIconByRarityLevel(randomIconAssetName, true), LocalizationKeyExtension.Get("lootbox/info-dialog/reward-card"), true);
            }

            // Reuses rarityOrderedList, so fixed boxes list equipment for every Rarity member and
            // other boxes for only three.
            foreach (var rarity in rarityOrderedList)
            {
                CreateItemInfoByLootBoxRarity(GetIconByRarityLevel(rarity.RarityLevel.ToString(), false), LocalizationKeyExtension.Get("lootbox/info-dialog/reward-equipment"), lootBoxData.GetEquipmentLootBoxDataByRarity(rarity));
            }
            for (int i = 0; i < lootBoxData.RandomRarityEquipmentCount; i++)
            {
                CreateItemRandom(GetIconByRarityLevel(randomIconAssetName, false), LocalizationKeyExtension.Get("lootbox/info-dialog/reward-equipment"), false);
            }

            // Currency rows appear only when the max is positive. The null rarity hides the row's
            // rarity text, and a min of 100 with a max of 250 shows "100-250".
            if (lootBoxData.SoftCurrencyMax > 0)
            {
                var currencyData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCurrencyByID(CurrencyID.SoftCurrency);
                CreateItemInfo(currencyData.GetLootBoxCurrencySprite(), true, LocalizationKeyExtension.Get(currencyData.LocalizationName), null, lootBoxData.SoftCurrencyMin, lootBoxData.SoftCurrencyMax);
            }
            if (lootBoxData.HardCurrencyMax > 0)
            {
                var currencyData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCurrencyByID(CurrencyID.HardCurrency);
                CreateItemInfo(currencyData.GetLootBoxCurrencySprite(), true, LocalizationKeyExtension.Get(currencyData.LocalizationName), null, lootBoxData.HardCurrencyMin, lootBoxData.HardCurrencyMax);
            }
        }

        void Awake()
        {
            closeButton.ButtonClicked += OnClickCloseButton;
        }

        void OnClickCloseButton()
        {
            Close();
        }


        void CreateItemInfo(Sprite icon, bool isCurrencySprite, string title, string rarityName, long min, long max)
        {
            var item = CreateItem();
            item.Init(icon, isCurrencySprite, title, rarityName);
            item.SetAmountRange(min, max);
        }

        void CreateItemInfoByLootBoxRarity(Sprite icon, string title, LootBoxByRarity data)
        {
            // Adds data.Count identical rows; a Count of 2 gives two rows with the same min-max
            // range.
            for (int i = 0; i < data.Count; i++)
            {
                CreateItemInfo(icon, false, title, data.Rarity.GetName(), data.MinAmount, data.MaxAmount);
            }
        }


        void CreateItemRandom(Sprite icon, string title, bool isCard)
        {
            var item = CreateItem();
            // The localized "random" label takes the rarity slot. SetRarityRate then replaces the
            // amount description with the rate panel.
            item.Init(icon, false, title, LocalizationKeyExtension.Get("lootbox/info-dialog/reward-random"));
            if (isCard)
            {
                item.SetRarityRate(
                    lootBoxData.GetCardLootBoxDataByRarity(Rarity.Common).Percent,
                    lootBoxData.GetCardLootBoxDataByRarity(Rarity.Uncommon).Percent,
                    lootBoxData.GetCardLootBoxDataByRarity(Rarity.Rare).Percent,
                    lootBoxData.GetCardLootBoxDataByRarity(Rarity.Legendary).Percent
                    );
            }
            else
            {
                item.SetRarityRate(
                    lootBoxData.GetEquipmentLootBoxDataByRarity(Rarity.Common).Percent,
                    lootBoxData.GetEquipmentLootBoxDataByRarity(Rarity.Uncommon).Percent,
                    lootBoxData.GetEquipmentLootBoxDataByRarity(Rarity.Rare).Percent,
                    lootBoxData.GetEquipmentLootBoxDataByRarity(Rarity.Legendary).Percent
                    );
            }
        }

        LootBoxInfoItem CreateItem()
        {
            var item = Instantiate(itemPrefab);
            // worldPositionStays false keeps the prefab's local layout, and the new child goes
            // last under contentRoot.
            item.transform.SetParent(contentRoot, false);
            return item;
        }

        Sprite GetIconByRarityLevel(string rarityLevel, bool isCard)
        {
            string assetName = null;
            if (isCard)
            {
                // For example, "Random" with isCard true gives the path ending in
                // "InfoIcons/IconCardRandom".
                assetName = string.Format(cardIconAssetNameFormat, rarityLevel);
            }
            else
            {
                assetName = string.Format(equipmentIconAssetNameFormat, rarityLevel);
            }

            return Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(iconPath + assetName);
        }
    }
}
