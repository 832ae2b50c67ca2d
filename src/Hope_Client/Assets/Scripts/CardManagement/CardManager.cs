/*
 * Manages one player's cards: the inventory, card presets per preset ID that can be edited
 * locally, and backend requests that upgrade cards or mark them as seen. CardManager builds the
 * inventory and the request manager from the player's data and listens for card changes there.
 * Each change raises InventoryUpdated and makes every cached CardPreset reload from the inventory,
 * which drops its pending edits. CardPreset holds the working set of cards for one preset ID and
 * tracks adds and removes until Refresh. CardRequestManager sends requests and, when an upgrade
 * succeeds, applies the returned user, card and loot boxes to local state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TaltaTix.Hope.CardManagement.Requests;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Backend;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using PresetUpdatedHandler = TaltaTix.Hope.CardManagement.CardPreset.PresetUpdatedHandler;
using TAGameAuth = TaltaTix.Utilities.Singleton<TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>>;

namespace TaltaTix.Hope.CardManagement {
    public class CardManager {
        public readonly CardInventory Inventory;

        /// <summary>
        /// Cards queued as seen but not yet sent; SaveMarkCardsAsSeen sends them and empties the
        /// set.
        /// </summary>
        readonly HashSet<PlayerCard> pendingMarkAsSeenCards = new HashSet<PlayerCard>();
        /// <summary>
        /// Cache of presets by ID, filled lazily by GetPreset and refreshed together in
        /// OnCardsChanged.
        /// </summary>
        readonly Dictionary<int, CardPreset> presets;
        readonly CardRequestManager requestManager;
        readonly Player player;

        public CardManager(Player player) {
            this.player = player;
            Inventory = new CardInventory(PlayerData);
            presets = new Dictionary<int, CardPreset>();
            requestManager = new CardRequestManager(PlayerData);
            PlayerData.CardsChanged += OnCardsChanged;
        }

        /// <summary>
        /// Creates a preset on its first request for an ID and returns the same instance after
        /// that.
        /// </summary>
        public CardPreset GetPreset(int presetID) {
            if (!presets.ContainsKey(presetID)) {
                var preset = new CardPreset(this, presetID);
                preset.PresetUpdated += PresetUpdated;
                presets.Add(presetID, preset);
            }

            return presets[presetID];
        }

        public PlayerData PlayerData => player.Data;

        public event System.Action InventoryUpdated;
        public event PresetUpdatedHandler PresetUpdated;

        /// <summary>
        /// Fills free slots in three passes, each stopping once the slots run out: cards from the
        /// source preset, then the weapon's default cards the player owns, then any compatible
        /// owned card in inventory order. Example: with 8 slots and 5 cards, 3 are free; if the
        /// source gives 2 new cards, the default pass adds 1 and the last pass is skipped.
        /// </summary>
        public void PopulatePreset(CardPreset preset, int? sourcePreset) {
            var targetWeaponType = player.PresetManager.GetPresetInfo(preset.CardPresetID).WeaponType;
            // Computed once here and lowered only by addCardIfPossible, so the loop conditions
            // below track cards that were actually added.
            var emptySlots = CardPreset.MaxCardsInPreset - preset.Cards.Count;

            // Skips cards already in the preset, so duplicates across passes use no slot.
            System.Action<string, PlayerCard> addCardIfPossible = (sourceName, card) => {
                if (preset.Cards.Contains(card)) {
                    return;
                }

                preset.Add(card);
                emptySlots--;
            };

            CardPreset usingPreset = null;
            WeaponType sourceWeaponType = null;

            if (sourcePreset.HasValue) {
                usingPreset = GetPreset(sourcePreset.Value);
                sourceWeaponType = player.PresetManager.GetPresetInfo(usingPreset.CardPresetID).WeaponType;
            }

            // Source cards are copied only when a source preset is given, its weapon type matches
            // the target's, and it is not the target preset itself.
            if (emptySlots > 0 && targetWeaponType == sourceWeaponType && preset != usingPreset) {
                for (var i = 0; i < usingPreset.Cards.Count && emptySlots > 0; i++) {
                    addCardIfPossible("Source", usingPreset.Cards.ElementAt(i));
                }
            }

            // Default cards already in the preset are removed from the list first, matched by
            // their game data.
            if (emptySlots > 0) {
                var defaultCards = GetDefaultCards(targetWeaponType);
                foreach (var card in preset.Cards) {
                    defaultCards.Remove(card.GetGameData());
                }

                // Defaults the player doesn't own return null from the inventory and are passed
                // over.
                for (var i = 0; i < defaultCards.Count && emptySlots > 0; i++) {
                    var card = Inventory.GetCard(defaultCards[i].ID);
                    if (card != null) {
                        addCardIfPossible("Default", card);
                    }
                }
            }

            if (emptySlots > 0) {
                var ownedCards = Inventory.GetCards();
                for (var i = 0; i < ownedCards.Count && emptySlots > 0; i++) {
                    var card = ownedCards[i];
                    if (preset.IsCardCompatible(card)) {
                        addCardIfPossible("Any", card);
                    }
                }
            }
        }

        public void UpgradeCard(PlayerCard card, System.Action<bool, long> upgradeCallback) {
            Debug.Assert(card != null, "PlayerCard for upgrading cannot be null");
            Debug.Assert(IsCardUpgradable(card), "CardManager: card is not upgradable");

            requestManager.UpgradeCard(card, upgradeCallback);
        }

        /// <summary>
        /// Only the logged-in player's cards are queued; for another player's manager this does
        /// nothing.
        /// </summary>
        public void MarkCardsAsSeen(WeaponType weaponType) {
            if (player != CurrentPlayer.Player) {
                return;
            }

            foreach (var card in Inventory.GetCards()) {
                if (card.IsNew && IsCardCompatible(card, weaponType)) {
                    MarkCardsAsSeen(card);
                }
            }
        }

        public void MarkCardsAsSeen(PlayerCard card) {
            if (player != CurrentPlayer.Player) {
                return;
            }

            if (card.IsNew && !pendingMarkAsSeenCards.Contains(card)) {
                pendingMarkAsSeenCards.Add(card);
            }
        }

        /// <summary>
        /// Cards are marked seen locally right after the request is sent, without waiting for the
        /// reply.
        /// </summary>
        public void SaveMarkCardsAsSeen() {
            if (pendingMarkAsSeenCards.Count > 0) {
                var pendingCardIDs = pendingMarkAsSeenCards.Select(card => card.GameDataID).ToArray();
                requestManager.MarkCardSeen(pendingCardIDs, isSuccess => {
                });

                foreach (var card in pendingMarkAsSeenCards) {
                    card.MarkSeen();
                }

                pendingMarkAsSeenCards.Clear();
            }
        }

        /// <summary>
        /// Needs the card's own upgrade check and enough soft currency for the cost given by its
        /// level-by-rarity data.
        /// </summary>
        public bool IsCardUpgradable(PlayerCard card) {
            var gameDataCardLevelByRarity = card.GetLevelByRarity();

            var isMaterialsEnough = player.IsEnoughCurrency(gameDataCardLevelByRarity.SoftCurrencyRequired,
                                                            CurrencyID.SoftCurrency);
            return card.IsUpgradable() && isMaterialsEnough;
        }

        public bool IsCardCompatible(PlayerCard card, int presetID) {
            var targetWeaponType = player.PresetManager.GetPresetInfo(presetID).WeaponType;
            return IsCardCompatible(card, targetWeaponType);
        }

        /// <summary>
        /// A preset with no cards counts as compatible.
        /// </summary>
        public bool IsPresetCompatible(CardPreset preset) {
            var targetWeaponType = player.PresetManager.GetPresetInfo(preset.CardPresetID).WeaponType;
            foreach (var card in preset.Cards) {
                if (!IsCardCompatible(card, targetWeaponType)) {
                    return false;
                }
            }

            return true;
        }

        public bool IsPVPRankCompatible(GameDataCard gameDataCard) {
            var pvpRank = PlayerData.User.GetPVPRank();
            return IsPVPRankCompatible(gameDataCard, pvpRank);
        }

        /// <summary>
        /// Unlocked when the rank is at least the card's unlock rank, e.g. rank 5 against
        /// UnlockRank 5 is true.
        /// </summary>
        public bool IsPVPRankCompatible(GameDataCard gameDataCard, PVPRank pvpRank) {
            return pvpRank.Rank >= gameDataCard.UnlockRank;
        }

        /// <summary>
        /// Merges by GameDataID into an existing card, or appends a new one, then calls
        /// RaiseCardsChanged on PlayerData.
        /// </summary>
        public void UpdatePlayerCard(PlayerCard card) {
            var existingCard = Inventory.GetCard(card.GameDataID);
            if (existingCard != null) {
                existingCard.UpdateData(card);
            } else {
                PlayerData.Cards.Add(card);
            }

            PlayerData.RaiseCardsChanged();
        }

        /// <summary>
        /// Selects game-data cards whose InitWeaponType equals the weapon type's short name.
        /// </summary>
        private List<GameDataCard> GetDefaultCards(WeaponType weaponType) {
            var weaponName = weaponType.Shorten;

            var defaultGameDataCards = new List<GameDataCard>();
            foreach (var card in TAGameAuth.Instance.GameData.Cards) {
                if (card.InitWeaponType == weaponName) {
                    defaultGameDataCards.Add(card);
                }
            }

            return defaultGameDataCards;
        }

        private bool IsCardCompatible(PlayerCard card, WeaponType weaponType) {
            return card.GetGameData().WeaponType == weaponType;
        }

        /// <summary>
        /// Each cached preset reloads from the inventory and loses its unsaved adds and removes.
        /// </summary>
        void OnCardsChanged() {
            InventoryUpdated?.Invoke();
            foreach (var preset in presets.Values) {
                preset.Refresh();
            }
        }
    }

    /// <summary>
    /// Working copy of one preset's cards. Edits go into Cards at once and are recorded in
    /// AddedCards and RemovedCards, so a card added and then removed ends up in neither set.
    /// </summary>
    public class CardPreset {
        public delegate void PresetUpdatedHandler(CardPreset preset);

        readonly HashSet<PlayerCard> AddedCards;
        readonly CardManager cardManager;

        readonly HashSet<PlayerCard> RemovedCards;
        public readonly int CardPresetID;

        public CardPreset(CardManager cardManager, int cardPresetID) {
            this.cardManager = cardManager;
            CardPresetID = cardPresetID;
            Cards = Inventory.GetPresetCards(CardPresetID);
            RemovedCards = new HashSet<PlayerCard>();
            AddedCards = new HashSet<PlayerCard>();
            IsDirty = false;
        }

        public CardInventory Inventory => cardManager.Inventory;

        public event PresetUpdatedHandler PresetUpdated;

        /// <summary>
        /// Read from the game config on each access.
        /// </summary>
        public static int MaxCardsInPreset =>
            TAGameAuth.Instance.GameData.GameConfig.PresetCardAmount;

        public bool IsDirty { get; private set; }

        public float LastModifyTime { get; private set; }

        public HashSet<PlayerCard> Cards { get; private set; }

        /// <summary>
        /// Passes a null source, so only default and other compatible owned cards are used.
        /// </summary>
        public void FillEmptySlots() {
            if (Cards.Count < MaxCardsInPreset) {
                cardManager.PopulatePreset(this, null);
            }
        }

        public void Add(PlayerCard card) {
            Add(card, true);
        }

        public void Remove(PlayerCard card) {
            Remove(card, true);
        }

        /// <summary>
        /// Performs both changes and then raises a single PresetUpdated, so listeners never see the
        /// preset one card short.
        /// </summary>
        public void Swap(PlayerCard addingCard, PlayerCard removingCard) {
            Remove(removingCard, false);
            Add(addingCard, false);

            RaisePresetUpdated();
        }

        public bool IsCardCompatible(PlayerCard card) {
            return cardManager.IsCardCompatible(card, CardPresetID);
        }

        public bool IsPresetCompatible() {
            return cardManager.IsPresetCompatible(this);
        }

        /// <summary>
        /// Asserts that there is room, that the card is not already present and that it matches the
        /// preset's weapon type.
        /// </summary>
        void Add(PlayerCard card, bool raiseEvent) {
            Debug.Assert(Cards.Count < MaxCardsInPreset, "CardPreset exceeding limit: " + MaxCardsInPreset);
            Debug.Assert(!Cards.Contains(card), "CardPreset already contained this card");
            Debug.Assert(IsCardCompatible(card));

            Cards.Add(card);
            AddedCards.Add(card);
            RemovedCards.Remove(card);

            MarkDirty();

            if (raiseEvent) {
                RaisePresetUpdated();
            }
        }

        /// <summary>
        /// Asserts that the card is in the preset before it is removed.
        /// </summary>
        void Remove(PlayerCard card, bool raiseEvent) {
            Debug.Assert(Cards.Contains(card), "CardPreset don't contain this card");

            Cards.Remove(card);
            RemovedCards.Add(card);
            AddedCards.Remove(card);

            MarkDirty();

            if (raiseEvent) {
                RaisePresetUpdated();
            }
        }

        void MarkDirty() {
            IsDirty = true;
            LastModifyTime = Time.time;
        }

        /// <summary>
        /// Cards is replaced only when the inventory's set differs, but the edit tracking is reset
        /// and PresetUpdated raised every time.
        /// </summary>
        public void Refresh() {
            var newPresetCards = Inventory.GetPresetCards(CardPresetID);
            var isChanged = Cards == null ||
                            !Cards.SetEquals(newPresetCards);

            if (isChanged) {
                Cards = newPresetCards;
            }

            RemovedCards.Clear();
            AddedCards.Clear();
            IsDirty = false;
            RaisePresetUpdated();
        }

        void RaisePresetUpdated() {
            PresetUpdated?.Invoke(this);
        }

        /// <summary>
        /// Empty presets return 0 so there is no division by zero.
        /// </summary>
        public int GetAverageStamina() {
            if (Cards.Count == 0) {
                return 0;
            }

            var totalStaminaCost = 0;
            foreach (var card in Cards) {
                totalStaminaCost += card.GetGameData().StaminaCost;
            }

            // Rounded average, e.g. costs 2, 3 and 3 give 8 / 3 = 2.67, which rounds to 3.
            return Mathf.RoundToInt(totalStaminaCost / (float) Cards.Count);
        }
    }

    public class CardRequestManager {
        readonly PlayerData playerData;

        public CardRequestManager(PlayerData playerData) {
            this.playerData = playerData;
        }

        /// <summary>
        /// The callback gets the success flag and the change in weapon-master NPC XP; on failure
        /// the change stays 0.
        /// </summary>
        public void UpgradeCard(PlayerCard playerCard, System.Action<bool, long> upgradeCallback) {
            var upgradeParams = new UpgradeCard.Params {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                CardID = playerCard.GameDataID,
            };

            // Read before sending so the XP gain can be found once the reply updates the profile.
            var npcXpBeforeUpgraded = CurrentPlayer.Profile.WeaponMasterNpcXp;
            var deltaXp = 0;
            var upgradeRequest = new UpgradeCard(upgradeParams, response => {
                if (!response.IsSuccess) {
                    HopeDialogHelper.ShowResponseError(response, null);
                } else {
                    var successResponse = response as ResponseSuccess;
                    var model = successResponse.ModelData as UpgradeCardResponse;
                    Debug.Assert(model.RewardLootBoxes != null, "Loot box data should not be null");

                    if (model.RewardLootBoxes.Length > 0) {
                        LootBoxManager.Instance.AddMultipleLootBoxes(model.RewardLootBoxes);
                    }

                    // Called even when no loot boxes were awarded.
                    LootBoxManager.Instance.SetUnseenRewardLootBox(model.RewardLootBoxes);
                    CurrentPlayer.UpdatePlayerProfile(model.User, true);

                    playerCard.UpdateData(model.UpgradedCard);

                    var npcXpAfterUpgraded = CurrentPlayer.Profile.WeaponMasterNpcXp;
                    // Example: 120 XP before and 150 after gives 30.
                    deltaXp = npcXpAfterUpgraded - npcXpBeforeUpgraded;
                }

                if (upgradeCallback != null) {
                    upgradeCallback(response.IsSuccess, deltaXp);
                }
            });
            
            BackendService.Instance.SendRequest(upgradeRequest);
        }

        /// <summary>
        /// The callback is invoked without a null check, so callers must pass one.
        /// </summary>
        public void MarkCardSeen(IEnumerable<string> cardDataIDs, System.Action<bool> callback) {
            var parameters = new MarkCardSeen.Params {
                PlayerID = CurrentPlayer.Profile.PlayerId,
                CardDataIDs = cardDataIDs,
            };

            var request = new MarkCardSeen(parameters, response => {
                callback(response.IsSuccess);
            });

            BackendService.Instance.SendRequest(request);
        }
    }
}
