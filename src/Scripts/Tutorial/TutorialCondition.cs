/*
 * Defines named tutorial conditions as a string-backed enum, each pairing a string with a delegate
 * that checks player or game state. The delegates read live singletons when IsConditionMet is
 * called, so the same condition can give different results between calls.
 */
using System;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Tutorial
{
    public class TutorialCondition : TAStringEnum<TutorialCondition>
    {
        private Func<bool> conditionEvaluator;

        private TutorialCondition(string value, Func<bool> evaluator) : base(value)
        {
            this.conditionEvaluator = evaluator;
        }

        /// <summary>
        /// Runs the stored delegate on every call; no result is cached.
        /// </summary>
        public bool IsConditionMet()
        {
            return this.conditionEvaluator();
        }

        public static readonly TutorialCondition
            None = new TutorialCondition(string.Empty, null),
            CompletedQuest1 = new TutorialCondition("complete_tut_quest_1",
                () =>
                {
                    return MonoSingleton<TutorialManager>.Instance.GetSetByID(TutorialSetType.Quest1).IsFinished();
                }),
            EnoughSoftCurrency = new TutorialCondition("enough_soft_currency",
                () =>
                {
                    // Uses the same first upgradeable card that SequenceCardUpgradeCardSelect
                    // points at; e.g. 500 soft currency against a 300 requirement is true, and
                    // with no upgradeable card the result is false.
                    var playerCard = PlayerManager.Instance.CurrentPlayer.CardManager.Inventory.GetFirstUpgradeableCard();
                    if (playerCard == null)
                    {
                        return false;
                    }
                    return PlayerManager.Instance.CurrentPlayer.Profile.SoftCurrency >=
                           playerCard.GetLevelByRarity().SoftCurrencyRequired;
                }),
            HasUpgradableCard = new TutorialCondition("has_upgradable_card",
                () =>
                {
                    return PlayerManager.Instance.CurrentPlayer.CardManager.Inventory.GetFirstUpgradeableCard() != null;
                }),

            RankedUp = new TutorialCondition("ranked_up", () =>
            {
                // True from rank 2 upward.
                return PlayerManager.Instance.CurrentPlayer.Profile.GetPVPRank().Rank > 1;
            }),

            NewWeaponType = new TutorialCondition("new_weapon_type", () =>
            {
                // Asks only whether the SwordAndShield preset is new, not any weapon type.
                return PlayerManager.Instance.CurrentPlayer.PresetManager.IsNewWeaponPreset(WeaponType.SwordAndShield);
            }),

            ClanUnlock = new TutorialCondition("clan_unlock", () =>
            {
                // Reaching the unlock level exactly counts, e.g. level 10 with ClanUnlockLevel 10
                // is true.
                return PlayerManager.Instance.CurrentPlayer.Profile.Level >=
                       GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig.ClanUnlockLevel;
            }),

            PlayerInClan =
                new TutorialCondition("player_in_clan", () =>
                {
                    // A player with no clan is false before the member count is read.
                    if (Singleton<ClanSystem>.Instance.PlayerClan == null)
                    {
                        return false;
                    }
                    var memberRequirement =
                        GameAuthentication<PlayerData, GameData>.Instance.GameData.GameConfig
                            .TournamentClanMemberRequirement;

                    // True when the clan has at least TournamentClanMemberRequirement members,
                    // e.g. 5 members with a requirement of 5 passes.
                    return Singleton<ClanSystem>.Instance.PlayerClan.Members.Count >= memberRequirement;
                }),
            CharacterComplete = new TutorialCondition("create_character_complete", () =>
            {
                return PlayerManager.Instance.CurrentPlayer.Profile.CharacterCreated;
            });
    }
}
