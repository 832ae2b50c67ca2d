/*
 * Fills an NPC portrait panel with its sprite, name and title, and optionally a level readout with
 * an experience bar; a null NPC hides the whole panel. At max level the panel shows a localized
 * max label and a full bar. Below max level the bar runs from the NPC's MaxExp to the XP needed
 * for the next level. EnableLevel and DisableLevel afterwards toggle only the level label, leaving
 * the text and bar as they were.
 */
using TaltaTix.Utilities;
using TaltaTix.Localization;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

using HopeAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Common
{
	public class NpcPanel : MonoBehaviour
	{
		[SerializeField, NotNull]
		private Image npcImage;
		[SerializeField, NotNull]
		private Text levelText;
		[SerializeField, NotNull]
		private ProgressBar expBar;
		[SerializeField, NotNull]
		private GameObject levelLabel;
		[SerializeField, NotNull]
		private Text nameText;
		[SerializeField, NotNull]
		private Text titleText;

		public void SetData(NPCData npcData, bool showLevel = true)
		{
			if (npcData == null)
			{
				gameObject.SetActive(false);
				return;
			}

			gameObject.SetActive(true);

			npcImage.sprite = npcData.NPC.GetSprite();
			nameText.text = npcData.NPC.GetName();
			titleText.text = npcData.NPC.GetTitle();

			levelLabel.SetActive(showLevel);

			if (showLevel)
			{
				// Max level is the number of entries in NpcLevels, so with 10 entries a Level of
				// 10 counts as maxed.
				int maxLevel = Singleton<HopeAuthentication>.Instance.GameData.NpcLevels.Length;
				bool npcIsMaxLevel = (npcData.Level == maxLevel);

				if (npcIsMaxLevel)
				{
					levelText.text = "npc/level-up-dialog/level-max".Get();
					// A 0..1 range with the value 1 draws the bar full whatever the NPC's real XP
					// is.
					expBar.SetRangeValues(0, 1);
					expBar.SetValue(1);
				}
				else
				{
					levelText.text = string.Format("npc/panel/level".Get(), npcData.Level);
					long nextLevel = npcData.Level + 1;
					long levelNextXpRequired = Singleton<HopeAuthentication>.Instance.GameData.GetNpcXpByLevel(nextLevel);
					// Lower bound is npcData.MaxExp and upper bound is the threshold for Level +
					// 1; for example, a level 3 NPC reads the XP required for level 4.
					expBar.SetRangeValues(npcData.MaxExp, levelNextXpRequired);
					expBar.SetValue(npcData.Exp);
				}
			}
		}

		public Rect GetNPCImageRect()
		{
			return npcImage.rectTransform.rect;
		}

		public void EnableLevel()
		{
			levelLabel.SetActive(true);
		}

		public void DisableLevel()
		{
			levelLabel.SetActive(false);
		}
	}
}
