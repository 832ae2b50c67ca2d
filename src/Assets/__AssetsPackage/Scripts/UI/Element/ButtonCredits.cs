/*
 * Stops the music using the default fade time and plays the credits cutscene. The main theme
 * starts again from the completion callback handed to CutScenesPlayer.
 */
using TaltaTix.Hope.Cutscene;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using UnityEngine;

public class ButtonCredits : HopeButton
{
    protected override void OnClicked()
    {
        Singleton<SoundManager>.Instance.Stop(SoundTypeID.Music, true, SoundFadeVolume.DefaultConfig.FadingTime);
        CutScenesPlayer.Play(CutsceneIDs.Credits, OnVideoComplete);
    }

    private void OnVideoComplete()
    {
        Singleton<SoundManager>.Instance.Play(SoundIDs.MainTheme.Path, true, 1f);
    }
}
