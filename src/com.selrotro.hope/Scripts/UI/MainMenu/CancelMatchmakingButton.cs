/*
 * Button that aborts the battle flow through the BattleController singleton when clicked.
 */
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class CancelMatchmakingButton : HopeButton
    {
        protected override void PlaySound()
        {
            // The cancel sound is set as the target right before every play, overriding any sound
            // set earlier.
            SetTargetSound(SoundIDs.CancelButton);
            base.PlaySound();
        }

        protected override void OnClicked()
        {
            MonoSingleton<BattleController>.Instance.AbortBattleFlow();
        }
    }
}
