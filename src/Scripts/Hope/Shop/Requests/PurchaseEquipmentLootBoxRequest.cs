/*
 * Equipment loot box purchase that reuses the base loot box request whole and changes only the
 * server action name.
 */
using TaltaTix.Hope.LootBox;
using UnityEngine;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.Shop
{
    public class PurchaseEquipmentLootBoxRequest : PurchaseLootBoxRequest
    {
        public PurchaseEquipmentLootBoxRequest(PurchaseLootBoxRequest.Params args) : base(args)
        {
        }

        public override string ActionName => "purchase_loot_box_blacksmith";
    }
}
