/*
 * Defines the tutorial sets as a string-backed enum; each set has a fixed string identifier, with
 * None as an explicit value.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Tutorial
{
    public class TutorialSetType : TAStringEnum<TutorialSetType>
    {
        /// <summary>
        /// The private constructor means the static fields below are the only instances this class
        /// creates.
        /// </summary>
        TutorialSetType(string value) : base(value) {}

        public static readonly TutorialSetType
            None = new TutorialSetType("none"),
            Combat = new TutorialSetType("combat_tutorial"),
            Quest1 = new TutorialSetType("tutorial_quest_1"),
            Quest2 = new TutorialSetType("tutorial_quest_2"),
            CardUpgrade = new TutorialSetType("card_upgrade"),
            PVPRankUp = new TutorialSetType("pvp_rank_up"),
            SwitchWeapon = new TutorialSetType("switch_weapon"),
            JoinClan = new TutorialSetType("join_clan"),
            ClanTournament = new TutorialSetType("clan_tournament");
    }
}
