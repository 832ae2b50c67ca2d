/*
 * Dialog base that shows the current player's active preset avatar while the dialog is active. The
 * renderer is initialised once on creation, an avatar is rented each time the dialog becomes
 * active, and it is returned to the pool when the dialog goes inactive.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using UnityEngine;
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.UI.Common
{
    public class BaseProgressDialog : BaseDialog
    {
        [SerializeField] private AvatarRenderer avatarRenderer;

        protected override void OnActive()
        {
            base.OnActive();
            avatarRenderer.UpdateAvatarModel(CurrentPlayer.PresetManager.ActivePresetID);
        }

        protected override void OnCreated()
        {
            base.OnCreated();
            avatarRenderer.Init();
        }

        protected override void OnInactive()
        {
            base.OnInactive();
            avatarRenderer.ReturnAvatarToPool();
        }

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;
    }
}
