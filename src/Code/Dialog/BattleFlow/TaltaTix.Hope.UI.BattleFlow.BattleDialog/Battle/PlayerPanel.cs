/*
 * Shows one player's name, level, PVP rating, win icons and HP and stamina bars. Init stores the
 * HP and stamina maxima that UpdateHPBar and UpdateStaminaBar later divide by, so Init has to run
 * before either update. Init then draws both bars full.
 */
using System;
using TaltaTix.Hope.MainGameplay.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	[Serializable]
	public class PlayerPanel
	{
		[SerializeField] private Text NameLabel;
		[SerializeField] private Image ProgressHP;
		[SerializeField] private Text StaminaLabel;
		[SerializeField] private Image ProgressStamina;
		[SerializeField] private Text LevelLabel;
		[SerializeField] private Text PVPRatingLabel;
		[SerializeField] private Toggle[] WinIcons;

		private float hpMax;
		private float staminaMax;

		public void Init(string name, float hpMax, float staminaMax, int level, long pvpRating, int winCount)
		{
			NameLabel.text = name.ToUpper();
			this.hpMax = hpMax;
			this.staminaMax = staminaMax;
			LevelLabel.text = level.ToString();
			PVPRatingLabel.text = pvpRating.ToString();
			UpdateWinCounter(winCount);

			UpdateHPBar(this.hpMax);
			UpdateStaminaBar(this.staminaMax);
		}

		public void UpdateHPBar(float value)
		{
			// Out-of-range input is clamped before dividing, so the fill stays within 0..1: with
			// hpMax 100, a value of 130 fills 1 and a value of -5 fills 0.
			value = Mathf.Clamp(value, 0, hpMax);
			ProgressHP.fillAmount = value / hpMax;
		}

		public void UpdateStaminaBar(float value)
		{
			value = Mathf.Clamp(value, 0, staminaMax);
			ProgressStamina.fillAmount = value / staminaMax;
			// The current value is truncated but the maximum is not: 7.6 of 10 reads "7/10".
			StaminaLabel.text = $"{(int)value}/{staminaMax}";
		}

		private void UpdateWinCounter(int winCount)
		{
			for (int i = 0; i < WinIcons.Length; i++)
			{
				// Every icon whose index is below winCount is switched on. With winCount 2 and
				// three icons, the first two are on.
				WinIcons[i].isOn = i < winCount;
			}
		}
	}
}
