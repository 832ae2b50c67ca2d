/*
 * Wraps an emote icon for pooling and clears its buy-click subscribers when the icon is returned
 * for reuse.
 */
using TaltaTix.Pooling;
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
    public class EmoteIconUIPoolObject : PoolObject
    {
        [SerializeField] EmoteIconUI emoteIconUI;
        public EmoteIconUI EmoteIconUI => emoteIconUI;

        public override void OnReturned()
        {
            emoteIconUI.ClearListeners();
        }
    }
}
