/*
 * Defines tutorial checkpoints as a string-backed enum: each value carries a fixed string
 * identifier, and a few are flagged as sub-checkpoints.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Tutorial
{
    public class TutorialCheckpoint : TAStringEnum<TutorialCheckpoint>
    {
        /// <summary>
        /// The constructor is private, so instances can only be made inside this class, here as the
        /// static fields below; subCheckpoint defaults to false.
        /// </summary>
        private TutorialCheckpoint(string value, bool subCheckpoint = false) : base(value)
        {
            IsSubCheckpoint = subCheckpoint;
        }

        /// <summary>
        /// Set once in the constructor; true only for XPRewardAnimation1 and Quest1ReceiveReward.
        /// </summary>
        public bool IsSubCheckpoint { get; private set; }
        /// <summary>
        /// The comments group checkpoints by tutorial; the card-upgrade group holds Quest2Start
        /// plus the six checkpoints CardUpgradeTutorial maps to sequences. None is a named value
        /// with the string "none", not a null reference.
        /// </summary>
        public static readonly TutorialCheckpoint
            // First Quest
            CombatStart = new TutorialCheckpoint("start_combatTutorial"),
            CombatComplete = new TutorialCheckpoint("complete_combatTutorial"),
            CombatCharacterComplete = new TutorialCheckpoint("complete_characterCreation"),

            // Second Quest
            Quest1Start = new TutorialCheckpoint("start_tutorialText_mainmenu"),

            Quest1ButtonPress1 = new TutorialCheckpoint("action_questButtonPress1"),
            Quest1TextQuest = new TutorialCheckpoint("start_tutorialText_quest"),

            Quest1StartBattle = new TutorialCheckpoint("start_tq-00_battle"),
            Quest1CompleteBattle = new TutorialCheckpoint("complete_tq-00_objective"),
            Quest1ButtonPress2 = new TutorialCheckpoint("action_questButtonPress2"),

            Quest1ReceiveLootbox = new TutorialCheckpoint("receive_TQ-LB-00"),
            XPRewardAnimation1 = new TutorialCheckpoint("xpRewardAnimation1", true),
            Quest1OpenLootbox = new TutorialCheckpoint("openLootBox_TQ-LB-00"),
            Quest1ReceiveReward = new TutorialCheckpoint("receiveReward_TQ-LB-00", true),

            // Card Upgrade
            Quest2Start = new TutorialCheckpoint("start_tutorialText_findingQuest"),
            UpgradeStartInventory = new TutorialCheckpoint("action_inventoryButtonPress1"),
            UpgradeText = new TutorialCheckpoint("start_tutorialText_cardUpgrade"),
            UpgradeManagementPress = new TutorialCheckpoint("action_cardManagementPress"),
            CardUpgradeSelection = new TutorialCheckpoint("action_cardSelect"),
            CardUpgradeButton = new TutorialCheckpoint("action_upgradeButton"),
            CardUpgradeConfirm = new TutorialCheckpoint("action_cardUpgradeConfirm"),

            // Rank up
            RankUpDialog = new TutorialCheckpoint("start_rankUpDialog"),

            // Switch weapon
            NewWeaponTapAnywhere = new TutorialCheckpoint("action_tapAnywhere2"),

            // Clan tutorial
            ClanTapAnywhere = new TutorialCheckpoint("action_tapAnywhere3"),

            // Tournament tutorial
            TournamentTapAnywhere = new TutorialCheckpoint("action_tapAnywhere4"),

            // None
            None = new TutorialCheckpoint("none");
    }
}
