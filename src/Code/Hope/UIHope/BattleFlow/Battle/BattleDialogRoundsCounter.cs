/*
 * Shows round wins as a row of images. SetValue gives the win sprite to the first `value` images
 * and the normal sprite to the rest, so a value of 2 across three images marks the first two.
 */
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class BattleDialogRoundsCounter : MonoBehaviour
	{
		[SerializeField] private Sprite normalSprite;
		[SerializeField] private Sprite winSprite;
		[SerializeField] private Image[] images;

		public void SetValue(int value)
		{
			for (int i = 0; i < images.Length; i++)
			{
				images[i].sprite = GetSprite(value > i);
			}
		}

		private Sprite GetSprite(bool win) => win ? winSprite : normalSprite;
	}
}
