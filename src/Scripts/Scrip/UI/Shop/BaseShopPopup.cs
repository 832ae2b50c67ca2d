/*
 * Base for shop popups that close only once. Close sets a flag so later calls are ignored, then a
 * coroutine plays the transition's hide animation if one is assigned, or waits one frame
 * otherwise. After that it destroys the popup and raises Closed.
 */
using System;
using System.Collections;
using TaltaTix.Dialog.Transition;
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
    public abstract class BaseShopPopup : MonoBehaviour
    {
        [SerializeField] 
        private DialogTransition transition;

        public event Action Closed;
        
        private bool closing;

        protected virtual void Close()
        {
            if (closing)
            {
                return;
            }

            closing = true;

            StartCoroutine(TransitionHide());
        }

        private IEnumerator TransitionHide()
        {
            if (transition != null)
            {
                yield return StartCoroutine(transition.Hide());
            }
            else
            {
                yield return null;
            }

            Destroy(gameObject);
            Closed?.Invoke();
        }
    }
}
