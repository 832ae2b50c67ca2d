/*
 * A button that runs the base click handling, then deactivates its own GameObject.
 */
using UnityEngine;
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.UI.Tutorial
{
    public class TutorialNextButton : HopeButton
    {
        protected override void OnClicked()
        {
            base.OnClicked();
            this.gameObject.SetActive(false);
        }
    }
}
