/*
 * Base class for UI dialogs run by DialogManager: it holds visibility, opened and closing flags
 * and a tag set, and raises events the manager can listen to. A show or hide goes through
 * SetVisible, then OnTransitionStart and OnTransitionEnd around the transition. The first visible
 * start calls OnCreated. When a hide ends on a closing dialog, it calls OnClosed, raises
 * DialogClosed, runs the close callback and destroys the GameObject. Close itself only flags the
 * dialog and raises DialogClosing; nothing is destroyed until a later hide transition ends.
 * Interactable is true only for the visible top dialog, and UpdateActiveState turns changes in it
 * into OnActive or OnInactive calls.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TaltaTix.Dialog.Transition;
using TaltaTix.Utilities;

namespace TaltaTix.Dialog
{
    public abstract class BaseDialog : MonoBehaviour
    {
        [SerializeField]
        bool hideOther;
        [SerializeField]
        protected DialogTransition transition;

        public event DialogManager.DialogEventHandler VisibilityChanged;
        public event DialogManager.DialogEventHandler DialogClosing;
        public event DialogManager.DialogEventHandler DialogClosed;

        HashSet<string> tags;
        Action closeCallback;

        bool isActive;

        public abstract DialogLayer GetDialogLayer { get; }
        public bool Interactable { get; protected set; }
        /// <summary>
        /// Created on first access and seeded from DefaultTags, so subclasses can override
        /// DefaultTags to supply their starting tags.
        /// </summary>
        public HashSet<string> Tags
        {
            get
            {
                if (tags == null)
                {
                    InitTags();
                }

                return tags;
            }
        }

        public bool HideOther
        {
            get => hideOther;
        }

        public DialogTransition Transition
        {
            get => transition;
        }

        public DialogTransitionState TransitionState
        {
            get;
            private set;
        }

        public bool IsOpened
        {
            get;
            private set;
        }
        public bool IsClosing
        {
            get;
            private set;
        }
        public bool IsVisible
        {
            get;
            private set;
        }

        protected virtual IEnumerable<string> DefaultTags { get => null; }

        public void AddTag(string tag)
        {
            Tags.Add(tag);
        }

        public void RemoveTag(string tag)
        {
            if (Tags.Contains(tag))
            {
                Tags.Remove(tag);
            }
        }

        public bool HasTag(string tag)
        {
            return Tags.Contains(tag);
        }

        /// <summary>
        /// Setting the same value again does nothing: Interactable is not recomputed and
        /// VisibilityChanged is not raised a second time.
        /// </summary>
        public void SetVisible(bool visible)
        {
            if (IsVisible != visible)
            {
                IsVisible = visible;
                RefreshInteractable();

                if (VisibilityChanged != null)
                {
                    VisibilityChanged(this);
                }
            }
        }

        public void Close()
        {
            CloseWithCallback(null);
        }

        /// <summary>
        /// A repeated call replaces the stored callback, so only the last one given runs when the
        /// dialog is destroyed.
        /// </summary>
        public void CloseWithCallback(Action callback)
        {
            closeCallback = callback;
            IsClosing = true;

            if (DialogClosing != null)
            {
                DialogClosing(this);
            }
        }

        public virtual void Back()
        {
            Close();
        }

        public virtual void RefreshInteractable()
        {
            // Depends on the DialogManager singleton's current top dialog, so it must be called
            // again whenever the dialog stack changes.
            Interactable = IsVisible && (TaltaTix.Utilities.MonoSingleton<DialogManager>.Instance.GetTopDialog() == this);
        }

        /// <summary>
        /// isActive holds the last reported state, so OnActive and OnInactive fire only on a change
        /// and never twice in a row.
        /// </summary>
        public void UpdateActiveState()
        {
            if (isActive != Interactable)
            {
                isActive = Interactable;

                if (isActive)
                {
                    OnActive();
                }
                else
                {
                    OnInactive();
                }
            }
        }

        /// <summary>
        /// On a hide transition IsVisible is already false, so the dialog is neither created nor
        /// activated here. The assertion checks that SetVisible ran before the transition started.
        /// </summary>
        public void OnTransitionStart(bool showing)
        {
            TransitionState = showing ? DialogTransitionState.Showing : DialogTransitionState.Closing;

            if (IsVisible)
            {
                if (!IsOpened)
                {
                    OnCreated();
                }

                // The GameObject is activated before the show transition runs so that it is
                // visible while the transition plays.
                gameObject.SetActive(true);

                UpdateActiveState();
            }

            Debug.AssertFormat(showing == IsVisible, "OnTransitionStart: Transition-Visibility not matched, dialog type: {0}", GetType().Name);
        }
        public void OnTransitionEnd()
        {
            bool show = TransitionState == DialogTransitionState.Showing;

            Debug.AssertFormat(show == IsVisible, "OnTransitionEnd: Transition-Visibility not matched, dialog type: {0}", GetType().Name);

            if (show)
            {
                IsOpened = true;
            }
            else
            {
                // Because the dialog is no longer visible, Interactable is false here, so this
                // fires OnInactive while the GameObject is still active.
                UpdateActiveState();

                gameObject.SetActive(false);

                if (IsClosing)
                {
                    OnClosed();

                    if (DialogClosed != null)
                    {
                        DialogClosed(this);
                    }

                    // The close callback runs after DialogClosed listeners and before the
                    // GameObject is destroyed.
                    closeCallback.InvokeIfNotNull();
                    Destroy(gameObject);
                }
            }

            TransitionState = DialogTransitionState.None;
        }

        protected virtual void OnCreated()
        { }

        protected virtual void OnActive()
        { }

        protected virtual void OnInactive()
        { }

        protected virtual void OnClosed()
        { }

        void InitTags()
        {
            var newTags = DefaultTags;
            if (newTags != null)
            {
                // The defaults are copied into a new set, so adding or removing tags on one dialog
                // leaves DefaultTags unchanged.
                tags = new HashSet<string>(DefaultTags);
            }
            else
            {
                tags = new HashSet<string>();
            }
        }
    }
}
