/*
 * Declares the first-quest tutorial set. It maps ten checkpoints, from Quest1Start to
 * Quest1ReceiveReward, to the sequence objects that play them, and passes this set to every
 * sequence as its event handler.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TaltaTix.Hope.Tutorial
{
    public class Quest1Tutorial : TutorialSet
    {
        public Quest1Tutorial(TutorialManager tutorialManager, TutorialSetType set,
           System.Collections.Generic.List<UserAuthentication.TutorialCheckpointData> checkpoints)
           : base(tutorialManager, set, checkpoints)
        {
            // The two quest-button checkpoints use distinct sequence classes, so each can supply
            // its own info text. The lootbox-receive checkpoint is played by SequenceClaimQuest
            // rather than a Quest1-named class.
            sequences = new System.Collections.Generic.Dictionary<TutorialCheckpoint, TutorialSequence>()
            {
                { TutorialCheckpoint.Quest1Start, new SequenceQuest1Start(this) },
                { TutorialCheckpoint.Quest1ButtonPress1, new SequenceQuest1QuestButtonPress1(this) },
                { TutorialCheckpoint.Quest1TextQuest, new SequenceQuest1TextQuest(this) },
                { TutorialCheckpoint.Quest1StartBattle, new SequenceQuest1Battle(this) },
                { TutorialCheckpoint.Quest1CompleteBattle, new SequenceQuest1BattleComplete(this) },
                { TutorialCheckpoint.Quest1ButtonPress2, new SequenceQuest1QuestButtonPress2(this) },
                { TutorialCheckpoint.Quest1ReceiveLootbox, new SequenceClaimQuest(this) },
                { TutorialCheckpoint.XPRewardAnimation1, new SequenceQuest1XPReward(this) },
                { TutorialCheckpoint.Quest1OpenLootbox, new SequenceQuest1OpenLootBox(this) },
                { TutorialCheckpoint.Quest1ReceiveReward, new SequenceQuest1ReceiveRewardLootBox(this) },
            };

            // Runs only once the whole checkpoint map has been built.
            ValidateSequences();
        }
    }
}
