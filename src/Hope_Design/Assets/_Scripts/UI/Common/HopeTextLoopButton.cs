/*
 * Text loop button that plays a sound through the sound manager on each click, using the general
 * click by default.
 */
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.UI;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class HopeTextLoopButton : TextLoopButton
    {
        private SoundIDs targetSound;

        protected override void Awake()
        {
            base.Awake();

            // Assigned unconditionally, so SetTargetSound only takes effect when called after
            // Awake.
            targetSound = SoundIDs.GeneralClick;
            onClick.AddListener(() =>
            {
                PlaySound();
            });
        }

        protected virtual void PlaySound()
        {
            // A null sound skips playback.
            if (targetSound != null)
            {
                Singleton<SoundManager>.Instance.Play(targetSound.Path);
            }
        }

        public void SetTargetSound(SoundIDs soundId)
        {
            targetSound = soundId;
        }
    }
}
