/*
 * Base game button that plays a click sound on each click and records the clicked button's
 * hierarchy path for error tracking. When it starts in play mode, it attaches itself to the dialog
 * that is on top at that moment. It stays non-interactive while the loading overlay is shown.
 */
using System.GameObjectExtensions;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.UI;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class HopeButton : TAButtonWithEvent
    {
        [SerializeField]
        [Tooltip("Add general click sound in case using this button before downloaded asset bundle")]
        private SoundReference generalClickSound;

        private SoundIDs targetSound;
    
        protected override void Awake()
        {
            base.Awake();

            // Keeps a sound set before Awake and otherwise falls back to the general click.
            if (targetSound == null)
            {
                targetSound = SoundIDs.GeneralClick;
            }

            onClick.AddListener(PlaySound);
        }

        protected override void Start()
        {
            base.Start();

            if (Application.isPlaying)
            {
                SetContainerDialog(MonoSingleton<Dialog.DialogManager>.Instance.GetTopDialog());
            }
        }
      
        /// <summary>
        /// A sound assigned in the inspector takes priority over targetSound.
        /// </summary>
        protected virtual void PlaySound()
        {
            if (generalClickSound != null)
            {
                Singleton<SoundManager>.Instance.Play(generalClickSound);
            }
            else
            {
                if (targetSound == null)
                {
                    return;
                }
                Singleton<SoundManager>.Instance.Play(targetSound.Path);
            }
        }

        protected override void RaiseOnClicked()
        {
            // Recorded before the base raises the click, so the path is already stored when the
            // click handlers run.
            HopeErrorTrackerHelper.SetLastButton(gameObject.GetHierarchyPath());
            base.RaiseOnClicked();
        }

        public void SetTargetSound(SoundIDs soundId)
        {
            targetSound = soundId;
        }

        protected override bool IsLogicalInteractable()
        {
            return base.IsLogicalInteractable() && !LoadingOverlay.IsShowing;
        }
    }
}
