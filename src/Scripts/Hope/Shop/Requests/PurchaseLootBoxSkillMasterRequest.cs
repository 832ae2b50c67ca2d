/*
 * Loot box purchase that keeps every base behavior and swaps in the
 * purchase_loot_box_weapon_master action name.
 */
using TaltaTix.Hope.LootBox;
using UnityEngine;

namespace TaltaTix.Hope.Shop.Requests
{
    public class PurchaseLootBoxSkillShopRequest : PurchaseLootBoxRequest
    {
        public PurchaseLootBoxSkillShopRequest (PurchaseLootBoxRequest.Params args) : base(args) {}

        public override string ActionName => "purchase_loot_box_weapon_master";
    }
}
