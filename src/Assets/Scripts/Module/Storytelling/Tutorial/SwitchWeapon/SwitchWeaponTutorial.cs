/*
 * Builds the switch-weapon tutorial set with one sequence, mapping NewWeaponTapAnywhere to
 * SequenceSwitchWeaponStart with the set itself as event handler, then validates the map.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Tutorial
{
    public class SwitchWeaponTutorial : TutorialSet
    {
        public SwitchWeaponTutorial(TutorialManager tutorialManager, TutorialSetType set, List<TutorialCheckpointData> checkpoints) : base(tutorialManager, set, checkpoints)
        {
            sequences = new Dictionary<TutorialCheckpoint, TutorialSequence>
            {
                {TutorialCheckpoint.NewWeaponTapAnywhere, new SequenceSwitchWeaponStart(this)},
            };
            ValidateSequences();
        }
    }
}
