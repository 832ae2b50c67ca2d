/*
 * Shows a pooled avatar model through the render-to-texture base and places it so it appears
 * behind a UI aim point. UpdateAvatarModel runs the usual cycle: any held avatar goes back to the
 * AvatarHolder pool, a new one is rented for the preset and registered as a render target, it is
 * reset for UI display, and then it is positioned. Avatar and Animation are the shared state. Both
 * are cleared on return, and renting asserts they are already null, so returning must come before
 * renting.
 */
using TaltaTix.Utilities;
using UnityEngine;
using TaltaTix.UI;
using TaltaTix.Hope.Avatar;
using UnityEngine.UI;
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.UI.Common
{
    public class AvatarRenderer : RenderToTextureRenderer
    {
        [SerializeField]
        private TextureRendererRotator textureRendererRotatable;
        [SerializeField, Tooltip("World Position Offset, zero value is at center of avatar feet")]
        private Vector3 avatarPivotOffset;
        public RectTransform AvatarAim; //Public so that it can be set and adjusted in the Editor
        /// <summary>
        /// Used as the depth of the viewport point, so the avatar is placed this many world units
        /// in front of environmentCamera.
        /// </summary>
        [SerializeField] private float CamDistance = 4.5f;
        
        public AvatarController Avatar { get; private set; } = null;
        public AnimationController Animation { get; private set; } = null;

        public void UpdateAvatarModel(int presetID)
        {
            // Runs first so the assert in RentAvatar holds and the old model stops being a render
            // target.
            ReturnAvatarToPool();
            RentAvatar(presetID);
            SetAvatarPosition();
        }


 
        public override void Init()
        {
            base.Init();
            // Has no effect until an avatar is held, because SetAvatarPosition returns early while
            // Avatar is null.
            SetAvatarPosition();
        }

        public void SetAvatar(AvatarController avatar)
        {
            // Sets only the reference: Animation is left as it is, and the model is not added as a
            // render target.
            Avatar = avatar;
        }

        [ContextMenu("SetAvatarPosition")]
        public void SetAvatarPosition()
        {
            if (AvatarAim == null || Avatar == null || environmentCamera == null)
            {
                return;
            }

            //Place the Avatar behind the Aim point
            Vector3 aim = Camera.main.ScreenToViewportPoint(new Vector3(AvatarAim.position.x, AvatarAim.position.y, CamDistance));
            /// Camera space -> World space
            Vector3 worldPos = environmentCamera.ViewportToWorldPoint(aim);
            // The aim's x and y are read as screen pixels. An aim at the screen centre gives
            // viewport (0.5, 0.5, CamDistance), which lands CamDistance units straight ahead of
            // environmentCamera before the pivot offset is added.
            Avatar.transform.position = worldPos + this.avatarPivotOffset;
        }
        public void ReturnAvatarToPool()
        {
            if (Avatar != null)
            {
                SetRender(false);
                RemoveTargetModel(Avatar.gameObject);
                // If no AvatarHolder instance exists the avatar is not handed back, but the
                // references below are still cleared.
                if (MonoSingleton<AvatarHolder>.HasInstance)
                {
                    MonoSingleton<AvatarHolder>.Instance.ReturnAvatar(Avatar);
                }
                Avatar = null;
                Animation = null;
            }
        }

        public override void AddTargetModel(GameObject gameObject)
        {
            base.AddTargetModel(gameObject);
            if (textureRendererRotatable != null)
            {
                textureRendererRotatable.Init(gameObject);
            }
        }

        #region Internal Utility
        private void RentAvatar(int presetID)
        {
            Debug.Assert(Avatar == null && Animation == null, "Renting while having unreturned avatar should not happen");
            SetRender(true);
            Avatar = MonoSingleton<AvatarHolder>.Instance.RentAvatarByPreset(presetID);
            // Can be null if the model has no AnimationController; ResetAvatar checks for that
            // before using it.
            Animation = Avatar.GetComponent<AnimationController>();
            AddTargetModel(Avatar.gameObject);
            ResetAvatar();
        }

        private void ResetAvatar()
        {
            if(Avatar != null)
            {
                Avatar.ShowWeapons(true);
            }
            if (Animation != null)
            {
                Animation.InitializeForUI();
            }
        }
        #endregion

        protected override void OnDestroy() {
            // Runs before the base teardown so the rented avatar is handed back to the pool.
            ReturnAvatarToPool();
            base.OnDestroy();
        }
    }
}
