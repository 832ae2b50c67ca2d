/*
 * A toggle tied to one weapon type: it starts unlocked, raises ToggleSelected with that type when
 * switched on, and calls visual hooks that subclasses fill in. IsNew asks the current player's
 * preset manager whether that type's preset is new.
 */
using System;
using UnityEngine;
using TaltaTix.UI;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;

namespace TaltaTix.Hope.UI.Common
{
    public class PresetWeaponTypeToggle : TAToggle
    {
        #region Serialized Field
        [SerializeField]
        private SerializableWeaponType weaponType;
        #endregion

        #region Event
        public event Action<WeaponType> ToggleSelected;
        #endregion

        #region Property
        public SerializableWeaponType WeaponType => weaponType;
        #endregion

        #region Unity
        protected override void Awake()
        {
            base.Awake();
            // Unlocking in Awake means a subclass that locks the toggle has to do so after this
            // runs.
            SetToggleLocked(false);
            onValueChanged.AddListener(OnToggleSelected);
        }
        #endregion

        #region Public Functions
        public virtual void SetToggleLocked(bool isLock)
        {
            interactable = !isLock;
        }

        public bool IsNew()
        {
            // The serialized value is cast to WeaponType both here and when the event is raised.
            return CurrentPlayer.PresetManager.IsNewWeaponPreset((WeaponType)WeaponType);
        }
        #endregion

        #region Protected Functions
        protected virtual void OnToggleSelected(bool isOn)
        {
            if (isOn)
            {
                // The event fires before ShowVisualActive, so listeners run before the active
                // visuals are applied.
                ToggleSelected?.Invoke((WeaponType)WeaponType);
                ShowVisualActive();
                return;
            }

            ShowVisualInactive();
        }

        protected virtual void ShowVisualActive()
        {
            // Per project implementation.
        }

        protected virtual void ShowVisualInactive()
        {
            // Per project implementation.
        }
        #endregion
    }
}
