/*
 * Holds the Image behind the MVP avatar render and replaces its sprite when the renderer sets one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentEndedMVPResultEnvironment : MonoBehaviour
    {
        [SerializeField] private Image background;

        public void SetBackground(Sprite sprite)
        {
            background.sprite = sprite;
        }
    }
}
