/*
 * Render-to-texture renderer for the tournament MVP avatar. SetupBackground passes a sprite to the
 * TournamentEndedMVPResultEnvironment component, which its render environment must carry.
 */
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentEndedMVPRenderer : RenderToTextureRenderer
    {
        private Sprite backgroundSprite;

        public void SetupBackground(Sprite sprite)
        {
            backgroundSprite = sprite;
            var background = RenderEnvironment.GetComponent<TournamentEndedMVPResultEnvironment>();
            Debug.Assert(background != null, "TournamentEndedMVPResultEnvironment not found in renderer environment");
            background.SetBackground(backgroundSprite);
        }
    }
}
