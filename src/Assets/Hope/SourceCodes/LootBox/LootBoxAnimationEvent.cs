/*
 * Passes the Animator's finish event to the LootBoxItem given in Init, which runs its stored
 * opening callback.
 */
using UnityEngine;

namespace TaltaTix.Hope.LootBox
{
    public class LootBoxAnimationEvent : MonoBehaviour
    {
        LootBoxItem lootBoxItem;
        public void Init(LootBoxItem lootBoxItem)
        {
            this.lootBoxItem = lootBoxItem;
        }

        public void OnAnimationFinished()
        {
            lootBoxItem.OnOpeningAnimationFinished();
        }
    }
}
