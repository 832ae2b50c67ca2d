/*
 * Holds a player's data and the managers built around it, with CurrentPlayer as a static shortcut
 * to the active player held by PlayerManager. Constructing a Player assigns its data and creates
 * the card, equipment, emote and preset managers, each of which receives the Player; Init then
 * initializes the preset manager. CurrentPlayer members read PlayerManager.Instance.CurrentPlayer
 * on every access. Its update helpers change the profile and raise the data-changed event.
 */
using JetBrains.Annotations;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.EquipmentManagement;
using TaltaTix.Hope.PresetManagement;
using UnityEngine;
using TaltaTix.Hope.Emote;

namespace TaltaTix.Hope.PlayerManagement
{
    public static class CurrentPlayer
    {
        /// <summary>
        /// Checks that the manager instance exists and holds a player; the other members read the
        /// player without this check.
        /// </summary>
        public static bool Exists => PlayerManager.HasInstance && PlayerManager.Instance.CurrentPlayer != null;

        public static Player Player => PlayerManager.Instance.CurrentPlayer;

        public static CardManager CardManager => Player.CardManager;

        public static EquipmentManager EquipmentManager => Player.EquipmentManager;

        public static EmoteManager EmoteManager => Player.EmoteManager;
        
        public static PlayerData Data => Player.Data;

        public static PresetManager PresetManager => Player.PresetManager;

        [CanBeNull]
        public static HopeUser Profile => Player.Profile;

        /// <summary>
        /// Short-circuits, so Profile is read only when a player exists, and IsSocialLoggedIn is
        /// called only on a non-null profile.
        /// </summary>
        public static bool IsSocialLoggedIn => Exists && Profile != null && Profile.IsSocialLoggedIn();

        public static void UpdatePlayerProfile(HopeUser user, bool dispatchEvent = true)
        {
            Player.UpdatePlayerProfile(user);
            // With false, the user is replaced but no change event is raised.
            if (dispatchEvent)
            {
                Player.Data.RaiseUserDataChanged();
            }
        }

        public static void UpdateCurrencies(long soft, long hard)
        {
            Player.Profile.SetCurrencies(soft, hard);
            // Unlike UpdatePlayerProfile, this always raises the change event.
            Player.Data.RaiseUserDataChanged();
        }
    }

    public class Player
    {
        public readonly CardManager CardManager;
        public readonly EquipmentManager EquipmentManager;
        public readonly EmoteManager EmoteManager;
        public readonly PlayerData Data;
        public readonly PresetManager PresetManager;

        public Player(PlayerData playerData)
        {
            // Data is set first so that it is already assigned when each manager's constructor
            // receives this.
            Data = playerData;
            CardManager = new CardManager(this);
            EquipmentManager = new EquipmentManager(this);
            EmoteManager = new EmoteManager(this);
            PresetManager = new PresetManager(this);
        }

        /// <summary>
        /// A reference comparison with the player held by PlayerManager.
        /// </summary>
        public bool IsCurrentPlayer => this == CurrentPlayer.Player;

        [CanBeNull]
        public HopeUser Profile => Data.User;

        public RankUpData RankUpData { get; private set; }

        public void Init()
        {
            // Only the preset manager is initialized here; call this after construction.
            PresetManager.Init();
        }

        public void UpdatePlayerProfile(HopeUser user)
        {
            Data.User = user;
        }

        /// <summary>
        /// The check is inclusive: with a balance of 100, a target of 100 is enough and 101 is not.
        /// Currency IDs other than soft and hard log an assertion and return false.
        /// </summary>
        public bool IsEnoughCurrency(long targetAmount, CurrencyID currencyID)
        {
            if (currencyID == CurrencyID.SoftCurrency)
            {
                return targetAmount <= Profile.SoftCurrency;
            }
            else if (currencyID == CurrencyID.HardCurrency)
            {
                return targetAmount <= Profile.HardCurrency;
            }

            Debug.LogAssertion("CurrencyID not math with any case");
            return false;
        }

        public void SetRankUpData(RankUpData data)
        {
            RankUpData = data;
        }
    }
}
