using UnityEngine.UI;

namespace TaltaTix.UI
{
    /// <summary>
    /// Button that handles its own click in <see cref="OnClicked"/> when it is logically interactable.
    /// </summary>
    public class TAButton : Button
    {
        protected override void Awake()
        {
            base.Awake();
            onClick.AddListener(RaiseOnClicked);
        }

        protected virtual void RaiseOnClicked()
        {
            if (IsLogicalInteractable())
            {
                OnClicked();
            }
        }

        protected virtual bool IsLogicalInteractable()
        {
            return IsInteractable();
        }

        protected virtual void OnClicked()
        {
        }
    }
}
