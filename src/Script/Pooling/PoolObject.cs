/*
 * Base component for pooled instances: Pool flags it active or inactive through SetActive, and
 * subclasses hook OnRented and OnReturned. Activation takes effect immediately, but deactivation
 * waits for the next Update, where a cleared flag switches the GameObject off.
 */
using System;
using UnityEngine;
using TaltaTix.Utilities;

namespace TaltaTix.Pooling
{
    public class PoolObject : MonoBehaviour
    {
        [SerializeField, ReadOnly]
        public String PoolName;

        public float ExpirationTimestamp { get; set; }

        private bool isPoolObjectActive;

        public void SetActive(bool active)
        {
            this.isPoolObjectActive = active;

            if (isPoolObjectActive && !this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }
        }

        public virtual void OnRented() { }
        public virtual void OnReturned() { }

        private void Awake()
        {
            this.isPoolObjectActive = this.gameObject.activeSelf;
        }

        protected virtual void Update()
        {
            if (!this.isPoolObjectActive)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
