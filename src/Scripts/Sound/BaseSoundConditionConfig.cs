/*
 * Base for one sound choice: a set of sound references plus a MemberSelectionType naming how a
 * member is chosen. Subclasses decide through IsMatched whether the choice applies to a given
 * player.
 */
using System;
using UnityEngine;

using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Sound;

namespace TaltaTix.Hope.Sound
{
    public abstract class BaseSoundConditionConfig
    {
        [SerializeField]
        private SoundReference[] sounds;

        [SerializeField]
        private MemberSelectionTypes memberSelectionType;

        public SoundReference[] Sounds => this.sounds;
        public MemberSelectionTypes MemberSelectionType => this.memberSelectionType;

        public abstract bool IsMatched(PlayerController playerController);

        public enum MemberSelectionTypes
        {
            Sequential,
            Random,
            RandomExcludePrevious
        }
    }
}
