/*
 * Pool entry that, when returned, clears its CardHolder's click handlers and stops its shaking.
 */
using TaltaTix.Pooling;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class CardHolderPoolObject : PoolObject
    {
        [SerializeField]
        private CardHolder cardHolder;

        public CardHolder CardHolder
        {
            get { return cardHolder; }
        }

        public override void OnReturned()
        {
            cardHolder.ClearListeners();
        }
    }
}
