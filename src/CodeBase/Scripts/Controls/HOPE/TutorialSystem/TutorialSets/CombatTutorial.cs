/*
 * Tutorial set for the combat scene that maps the start, completion and character-creation
 * checkpoints to their sequences.
 */
namespace TaltaTix.Hope.Tutorial
{
    using global::Tutorial.Battle;
    using global::Tutorial.Sets.Combat.Sequences;
    using System.Collections.Generic;
    using TaltaTix.Hope.UserAuthentication;

    /// <summary>
    /// Plays tutorials in Combat scene.
    /// </summary>
    public class CombatTutorial : TutorialSet
    {
        public CombatTutorial(TutorialManager tutorialManager, TutorialSetType set, List<TutorialCheckpointData> checkpoints)
            : base(tutorialManager, set, checkpoints)
        {
            // Each sequence is constructed with this set as its ITutorialEventHandler, so the set
            // must implement that interface.
            sequences = new Dictionary<TutorialCheckpoint, TutorialSequence>()
            {
                { TutorialCheckpoint.CombatStart, new SequenceCombat1(this) },
                { TutorialCheckpoint.CombatComplete, new SequenceCombat2(this) },
                { TutorialCheckpoint.CombatCharacterComplete, new SequenceCharacterCreation1(this) },
            };

            // Called only after the dictionary above is assigned, so all three entries are present
            // when it runs.
            ValidateSequences();
        }
    }
}
