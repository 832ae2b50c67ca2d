/*
 * Fills one inventory row with emote icons rented from a shared pool and gives them back when the
 * row itself is returned. SetEmotes rents, sets up and parents one icon per emote and records it
 * in itemList. OnReturned walks that list to return each icon, so the list is the row's only
 * record of what it holds.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Inventory
{
    public class EmoteInventoryRow : PoolObject
    {
        [SerializeField] EmoteIconUIPoolObject emotePrefab;
        [SerializeField] PoolOptions poolOptions;
        List<EmoteIconUIPoolObject> itemList = new List<EmoteIconUIPoolObject>();

        const string poolName = "emote_shop_curve_item";

        public void SetEmotes(List<PlayerEmote> playerEmotes)
        {
            // The pool is keyed by name and created on first use, so SetEmotes needs no prior
            // setup.
            PoolManager.Instance.CreatePoolIfNotExists(poolName, emotePrefab, poolOptions);
            foreach (var playerEmote in playerEmotes)
            {
                var emoteIconUIPoolObject =
                    PoolManager.Instance.RentObject(poolName, null) as EmoteIconUIPoolObject;
                var emoteIconUI = emoteIconUIPoolObject.EmoteIconUI;
                emoteIconUI.Init(playerEmote);
                emoteIconUI.transform.SetParent(gameObject.transform, false);
                itemList.Add(emoteIconUIPoolObject);
            }
        }

        public override void OnReturned()
        {
            base.OnReturned();
            foreach (var emoteIcon in itemList)
            {
                PoolManager.Instance.ReturnObject(emoteIcon);
            }

            itemList.Clear();
        }
    }
}
