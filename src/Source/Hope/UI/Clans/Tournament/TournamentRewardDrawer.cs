/*
 * Builds a strip of reward items, either from a TournamentRewardInfo or from separate loot box and
 * currency amounts. Each Setup first destroys the items from the previous call, then creates new
 * items from the prefab under parent, in the order loot boxes, hard currency, soft currency. Loot
 * box items open an info dialog for their box when clicked. Currency items get the MVP flag, which
 * changes only their amount text. The created items stay in rewardItems so later calls can
 * grayscale them or return them.
 */
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using UnityEngine;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentRewardDrawer : MonoBehaviour
    {
        [SerializeField] [NotNull] private Transform parent;
        [SerializeField] [NotNull] private TournamentRewardItem rewardItemPrefab;
        [SerializeField] [NotNull] private HorizontalLayoutGroup layoutGroup;

        private List<TournamentRewardItem> rewardItems = new List<TournamentRewardItem>();

        public void Setup(TournamentRewardInfo rewardInfo, bool isMVP = false)
        {
            CleanUp();

            var rank = Singleton<PlayerManager>.Instance.CurrentPlayer.Profile.GetPVPRank().Rank;

            GameDataLootbox lootBoxData = rewardInfo.LootBoxReward;
            // The loot box item is always added here, whatever LootBoxAmount is; the currency
            // items below are added only for positive amounts.
            CreateReward().InitLootBox(lootBoxData, rewardInfo.LootBoxAmount, () => { OnClickLootBoxRewards(lootBoxData); });
            if (rewardInfo.HardCurrency > 0)
            {
                CreateReward().InitCurrency(CurrencyID.HardCurrency, rewardInfo.HardCurrency, isMVP);
            }

            if (rewardInfo.SoftCurrency > 0)
            {
                CreateReward().InitCurrency(CurrencyID.SoftCurrency, rewardInfo.SoftCurrency, isMVP);
            }
        }

        public void Setup(Dictionary<string, int> lootBoxes, int softCurrency, int hardCurrency, bool isMVP = false)
        {
            CleanUp();

            if (lootBoxes != null)
            {
                foreach (var lootBox in lootBoxes)
                {
                    // Each key is a loot box ID resolved through game data, and its value is the
                    // count shown on the item.
                    GameDataLootbox lootBoxData = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataLootBoxByID(lootBox.Key);
                    CreateReward().InitLootBox(lootBoxData, lootBox.Value, () => { OnClickLootBoxRewards(lootBoxData); });
                }
            }

            // Zero or negative amounts add no item, so a call with only loot boxes yields only
            // loot box items.
            if (hardCurrency > 0)
            {
                CreateReward().InitCurrency(CurrencyID.HardCurrency, hardCurrency, isMVP);
            }

            if (softCurrency > 0)
            {
                CreateReward().InitCurrency(CurrencyID.SoftCurrency, softCurrency, isMVP);
            }
        }

        public void SetRewardGrayscale(bool isGrayscale)
        {
            foreach (var item in rewardItems)
            {
                item.SetGrayscale(isGrayscale);
            }
        }

        public List<TournamentRewardItem> GetAllRewardItems()
        {
            // Returns the live list rather than a copy, so its contents change on the next Setup.
            return rewardItems;
        }

        public void SetLeftPadding(int value)
        {
            layoutGroup.padding.left = value;
        }

        private void CleanUp()
        {
            foreach (var item in rewardItems)
            {
                // Destroy takes effect at the end of the frame, but clearing the list at once
                // keeps old items out of later grayscale calls.
                Destroy(item.gameObject);
            }
            rewardItems.Clear();
        }

        private TournamentRewardItem CreateReward()
        {
            var rewardItem = Instantiate(rewardItemPrefab);
            // Passing false keeps the prefab's local layout values instead of its world position
            // under the new parent.
            rewardItem.transform.SetParent(parent, false);
            rewardItems.Add(rewardItem);

            return rewardItem;
        }

        private void OnClickLootBoxRewards(GameDataLootbox gameDataLootBox)
        {
            LootBoxInfoDialog lootBoxInfoDialog = DialogManager.Instance.Factory.Create<LootBoxInfoDialog>();
            lootBoxInfoDialog.Init(gameDataLootBox);
            DialogManager.Instance.ShowDialog(lootBoxInfoDialog);
        }
    }
}
