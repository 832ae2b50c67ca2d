/*
 * Button whose click opens the tournament dialog through the shared dialog helper; it keeps no
 * state.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Battle;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentButton : HopeButton
    {
        protected override void OnClicked()
        {
            HopeDialogHelper.ShowTournamentDialog();
        }
    }
}
