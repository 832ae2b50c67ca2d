/*
 * Fills one row's two labels with a rarity's name and its chance, both passed in as ready-made
 * strings.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using UnityEngine;
	using UnityEngine.UI;
	
	public class LootBoxRandomChanceItem : MonoBehaviour
	{
		[SerializeField]
		private Text rarityName = null;
		[SerializeField]
		private Text rarityChance = null;

		public LootBoxRandomChanceItem() : base()
		{
		}

		public void Init(string rarityName, string rarityChance)
		{
			this.rarityName.text = rarityName;
			this.rarityChance.text = rarityChance;
		}
	}
}
