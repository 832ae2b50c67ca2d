/*
 * Shows the sprite of a given loot box's game data in a serialized Image, once Init is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.LootBox
{
    public class LootBoxHolder : MonoBehaviour
    {
        [SerializeField]
        Image icon;

        public void Init(GameDataLootbox lootbox)
        {
            icon.sprite = lootbox.GetItemSprite();
        }
    }
}
