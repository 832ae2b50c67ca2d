/*
 * Matchmaking dialog on the normal layer. It starts the looping time-device rotating sound when it
 * becomes active, and when it closes it stops the ambience sound type with the default fading
 * time.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.BattleFlow
{
    public class MatchmakingDialog : BaseDialog
    {
        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        protected override void OnActive()
        {
            Singleton<TaltaTix.Sound.SoundManager>.Instance.Play(SoundIDs.TimeDeviceRotating.Path, isLoop: true);
        }

        protected override void OnClosed()
        {
            Singleton<TaltaTix.Sound.SoundManager>.Instance.Stop(SoundTypeID.Ambience, true, SoundFadeVolume.DefaultConfig.FadingTime);
        }
    }
}
