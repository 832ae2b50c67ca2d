/*
 * Shows a card's animation on a rendered avatar. Init chooses which preset and weapon to show for
 * the card's weapon type, builds the avatar through HideAvatar(false), looks up the card's
 * animation state, and wires the preview button to play it. HideAvatar either builds the avatar
 * for the chosen preset holding the preview weapon, or restores the preset's own weapon and
 * returns the avatar to the pool. Both paths end by resetting the animation speed and returning
 * the state to idle.
 */
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.PresetManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UI;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using AnimationState = TaltaTix.Hope.Battle.AnimationState;

namespace TaltaTix.Hope.UI.CardManagement
{
    public class CardAvatarAnimationContainer : MonoBehaviour
    {
        [SerializeField, NotNull] private AvatarRenderer avatarRenderer;
        [SerializeField, NotNull] private HopeButton playPreviewButton;

        public int AvatarPresetID { get; private set; }

        private GameDataCard gameDataCard;
        private AnimationState cardAnimationState;
        private WeaponType weaponType;
        private GameDataEquipmentWeapon previewWeapon;

        public void Init(GameDataCard gameDataCard)
        {
            avatarRenderer.Init();
            this.gameDataCard = gameDataCard;
            weaponType = gameDataCard.WeaponType;
            // If a valid preset exists for the weapon type, the avatar and weapon come from that
            // preset's active sequence. Otherwise the active preset is shown holding the game
            // config's default weapon for that type.
            if (CurrentPlayer.PresetManager.IsPresetValidByWeaponType(weaponType))
            {
                AvatarPresetID = CurrentPlayer.PresetManager.GetActiveSequenceByWeaponType(weaponType).ID;
                PresetInfo preset = CurrentPlayer.PresetManager.GetActiveSequenceByWeaponType(weaponType);
                previewWeapon = CurrentPlayer.EquipmentManager.GetEquipmentPreset(preset.ID).GetEquipmentBySlot(EquipmentSlotType.Weapon).GetGameData<GameDataEquipmentWeapon>();
            }
            else
            {
                AvatarPresetID = CurrentPlayer.PresetManager.ActivePresetID;
                previewWeapon = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetEquipmentWeaponById(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.GetDefaultWeaponIDByWeaponType(weaponType));
            }
            HideAvatar(false);
            // PlayAnimation uses Animation without a check, so it must exist once the avatar has
            // been built.
            Debug.Assert(avatarRenderer.Animation != null);

            cardAnimationState = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetAnimationState(gameDataCard);
            playPreviewButton.ButtonClicked += OnPlayButtonClicked;
        }

        /// <summary>
        /// Speed and speed multiplier go back to 1 and the state returns to idle, which undoes any
        /// preview playback; the reset is skipped when there is no animation component.
        /// </summary>
        public void ResetAnimationState()
        {
            if (avatarRenderer.Animation)
            {
                avatarRenderer.Animation.ApplyAnimatorSpeed(1);
                avatarRenderer.Animation.ApplySpeedMultiplier(1);
                avatarRenderer.Animation.GoToState(AnimationState.Idle, AnimStateParams.Default);
            }
        }

        public void HideAvatar(bool hide = false)
        {
            if(hide)
            {
                // Before the avatar is pooled, it gets back the weapon from its preset's
                // equipment, replacing the preview weapon it was showing.
                var spear = CurrentPlayer.EquipmentManager.GetEquipmentPreset(AvatarPresetID).GetEquipmentBySlot(EquipmentSlotType.Weapon).GetGameData<GameDataEquipmentWeapon>();
                Singleton<AvatarManager>.Instance.UpdateWeapon(avatarRenderer.Avatar, spear);
                avatarRenderer.ReturnAvatarToPool();
            }
            else
            {
                avatarRenderer.UpdateAvatarModel(AvatarPresetID);
                Singleton<AvatarManager>.Instance.UpdateWeapon(avatarRenderer.Avatar, previewWeapon);
                avatarRenderer.SetAvatarPosition();
            }

            ResetAnimationState();
        }

        public HopeButton GetPreviewButton()
        {
            return playPreviewButton;
        }

        public RenderToTextureRenderer GetRenderToTextureRenderer()
        {
            return avatarRenderer;
        }

        public void PlayAnimation()
        {
            avatarRenderer.Animation.PlayPreviewAnimation(cardAnimationState);
        }

        private void OnPlayButtonClicked()
        {
            PlayAnimation();
        }
    }
}
