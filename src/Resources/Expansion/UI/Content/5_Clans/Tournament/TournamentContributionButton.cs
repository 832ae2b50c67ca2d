/*
 * Button with separate enabled and disabled visuals; SetActiveStatus switches both objects and
 * clickability together so the look always matches.
 */
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
    public class TournamentContributionButton : HopeButton
    {
        [SerializeField] private GameObject buttonEnable;
        [SerializeField] private GameObject buttonDisable;

        public void SetActiveStatus(bool status)
        {
            buttonEnable.gameObject.SetActive(status);
            buttonDisable.gameObject.SetActive(!status);
            interactable = status;
        }
    }
}
