/*
 * Shows the rewards from a completed store purchase and reveals them one at a time. Init builds
 * reward cells from the response in a fixed order: equipment, cards, grouped lootboxes, then soft
 * and hard currency gains. Start runs a coroutine that plays each cell's show-up animation and
 * waits until that cell reports it has finished before moving on; after the last cell, every cell
 * becomes interactable. Close also stops that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;
using GameAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;
using Object = UnityEngine.Object;

namespace TaltaTix.Hope.UI.Shop
{
    public class ShopPromotionRewardPopup : BaseShopPopup
    {
        [SerializeField]
        [NotNull]
        private RewardItem rewardItemPrefab;

        [SerializeField]
        [NotNull]
        private Transform rewardItemContent;

        private List<RewardItem> allRewardItems;

        /// <summary>
        /// Gate the coroutine yields on; a show-up callback calls Finish, and Reset re-arms it
        /// before each wait.
        /// </summary>
        private YieldTrigger trigger = new();

        private Dictionary<string, int> lootboxDict;

        private int shownRewardCount;

        private Coroutine rewardAnimationCoroutine;

        /// <summary>
        /// Currency gains are the response's new balances minus the balances passed in, e.g. 800 −
        /// 500 gives a soft reward of 300. Init has to run before the end of the frame in which
        /// Start runs, since the coroutine first reads allRewardItems after that frame.
        /// </summary>
        public void Init(StoreResponseModel responseData, long prevSoftCurrency, long prevHardCurrency)
        {
            allRewardItems = new List<RewardItem>();
            Populate(responseData, responseData.User.SoftCurrency - prevSoftCurrency, responseData.User.HardCurrency - prevHardCurrency);
        }

        private void Start()
        {
            rewardAnimationCoroutine = StartCoroutine(AnimationSequence());
        }

        private void Populate(StoreResponseModel responseData, long softCurrencyIncreaseAmount, long hardCurrencyIncreaseAmount)
        {
            if (responseData?.Equipments != null)
            {
                foreach (var equipment in responseData.Equipments)
                {
                    var reward = CreateUIReward();
                    reward.InitRewardItem(equipment);
                    // Marks the cell as new when its game data id is in the response's list of
                    // newly gained ids.
                    reward.SetNewIcon(responseData.NewEquipmentWeaponIDs.Contains(equipment.GameDataID));
                }
            }

            if (responseData?.Cards != null)
            {
                foreach (var card in responseData.Cards)
                {
                    var reward = CreateUIReward();
                    reward.InitRewardItem(card);
                    reward.SetCardDetail(true);
                    reward.SetNewIcon(responseData.NewCardIDs.Contains(card.GameDataID));
                }
            }

            if (responseData?.LootBoxes != null)
            {
                // Lootboxes are merged by game data id, so each kind becomes one cell with its
                // count.
                ConvertLootboxListToDict(responseData.LootBoxes.Select(x => x.LootBoxGameDataID).ToList());

                foreach (var lootboxId in lootboxDict.Keys)
                {
                    var gameDataLootbox = GameAuthentication.Instance.GameData.GetGameDataLootBoxByID(lootboxId);

                    var reward = CreateUIReward();
                    reward.InitLootbox(gameDataLootbox, lootboxDict[lootboxId]);
                }
            }

            // A zero change adds no cell.
            if (softCurrencyIncreaseAmount != 0)
            {
                var reward = CreateUIReward();
                reward.InitCurrency(softCurrencyIncreaseAmount, CurrencyID.SoftCurrency);
            }

            if (hardCurrencyIncreaseAmount != 0)
            {
                var reward = CreateUIReward();
                reward.InitCurrency(hardCurrencyIncreaseAmount, CurrencyID.HardCurrency);
            }
        }

        private RewardItem CreateUIReward()
        {
            var reward = Instantiate(rewardItemPrefab);
            // worldPositionStays false keeps the prefab's local layout values under the content
            // transform.
            reward.gameObject.transform.SetParent(rewardItemContent, false);
            // Cells stay non-interactable until the reveal sequence has reached all of them.
            reward.interactable = false;
            allRewardItems.Add(reward);
            return reward;
        }

        /// <summary>
        /// Same counting as in the lootbox offer container: ["a", "a", "b"] yields a → 2 and b → 1.
        /// </summary>
        private void ConvertLootboxListToDict(List<string> lootboxIds)
        {
            lootboxDict = new Dictionary<string, int>();

            if (lootboxIds != null)
            {
                foreach (string lootboxID in lootboxIds)
                {
                    if (!lootboxDict.ContainsKey(lootboxID))
                        lootboxDict.Add(lootboxID, 1);
                    else
                    {
                        lootboxDict[lootboxID]++;
                    }
                }
            }
        }

        private IEnumerator AnimationSequence()
        {
            yield return new WaitForEndOfFrame();
            trigger.Reset();
            foreach (var item in allRewardItems)
            {
                // Subscribe before playing, so a show-up that ends right away still finishes the
                // trigger.
                item.ShowUpAnimationFinished += OnAnimationShowUpDone;
                item.PlayAnimationShowUp();
                yield return trigger;
                // Re-arms the gate so the next cell waits for its own show-up callback.
                trigger.Reset();
            }

            foreach (var rewardItem in allRewardItems)
            {
                rewardItem.interactable = true;
            }
        }

        /// <summary>
        /// Counts finished reward animations and finishes the trigger once the count equals the
        /// number of cells.
        /// </summary>
        private void OnAnimationRewardDone(RewardItem rewardItem)
        {
            shownRewardCount++;

            if (shownRewardCount == allRewardItems.Count)
            {
                trigger.Finish();
            }
        }

        private void OnAnimationShowUpDone(RewardItem rewardItem)
        {
            // Removes the handler after it fires, so it runs only once for each cell.
            rewardItem.ShowUpAnimationFinished -= OnAnimationShowUpDone;
            trigger.Finish();
        }

        protected override void Close()
        {
            base.Close();

            // Stopping the coroutine ends the reveal midway; cells not yet reached stay
            // non-interactable.
            if (rewardAnimationCoroutine != null)
            {
                StopCoroutine(rewardAnimationCoroutine);
                rewardAnimationCoroutine = null;
            }
        }
    }
}
