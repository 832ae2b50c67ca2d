/*
 * Builds the card-upgrade tutorial set by mapping each of its six checkpoints to the sequence that
 * runs it, then validating the map.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Tutorial
{
    public class CardUpgradeTutorial : TutorialSet
    {
        public CardUpgradeTutorial(TutorialManager tutorialManager, TutorialSetType set, List<TutorialCheckpointData> checkpoints) : base(tutorialManager, set, checkpoints)
        {
            // Each sequence gets this set as its ITutorialEventHandler; the keys are the
            // checkpoints the sequences report, e.g. UpgradeManagementPress is
            // SequenceCardUpgradeManagement.Checkpoint.
            this.sequences = new Dictionary<TutorialCheckpoint, TutorialSequence>
            {
                {TutorialCheckpoint.UpgradeStartInventory, new SequenceCardUpgradeStartInventory(this)},
                {TutorialCheckpoint.UpgradeText, new SequenceCardUpgradeText(this)},
                {TutorialCheckpoint.UpgradeManagementPress, new SequenceCardUpgradeManagement(this)},
                {TutorialCheckpoint.CardUpgradeSelection, new SequenceCardUpgradeCardSelect(this)},
                {TutorialCheckpoint.CardUpgradeButton, new SequenceCardUpgradePressUpgrade(this)},
                {TutorialCheckpoint.CardUpgradeConfirm, new SequenceCardUpgradePressConfirm(this)},
            };
            
            this.ValidateSequences();
        }
    }
}
