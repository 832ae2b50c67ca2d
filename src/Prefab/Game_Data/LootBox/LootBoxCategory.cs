/*
 * Lists the loot box categories by their string values. GetName returns that raw value unchanged,
 * not a localized name.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
	public class LootBoxCategory : TAStringEnum<LootBoxCategory> 
	{
		LootBoxCategory(string value) : base(value) { }

		public static readonly LootBoxCategory BlacksmithSale = new LootBoxCategory("blacksmith_sale");
		public static readonly LootBoxCategory Blacksmith = new LootBoxCategory("blacksmith");
		public static readonly LootBoxCategory WeaponMasterSale = new LootBoxCategory("weapon_master_sale");    
		public static readonly LootBoxCategory WeaponMaster = new LootBoxCategory("weapon_master");
		public static readonly LootBoxCategory Tournament = new LootBoxCategory("tournament");

		public string GetName()
		{
			return Value;
		}
	}
}
