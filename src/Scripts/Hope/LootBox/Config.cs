/*
 * Declares the interface for reward items: a card check, database and game-data IDs, name, rarity
 * and sprite.
 */
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.LootBox
{
    public interface IRewardable
    {
        bool IsCard();
        string GetItemDatabaseID();
        string GetItemGameDataID();
        string GetItemName();
        Rarity GetItemRarity();
        /// <summary>
        /// isLarge defaults to false, so callers get the regular sprite unless they pass true.
        /// </summary>
        Sprite GetItemSprite(bool isLarge = false);
    }
}
