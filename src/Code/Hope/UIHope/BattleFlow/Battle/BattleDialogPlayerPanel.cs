/*
 * Draws one player's battle HUD from a PlayerController: the main HP bar, a second bar for HP
 * above max HP, stamina and the rounds counter. Init must run first because it stores the player
 * and maxStamina that the update methods read. UpdateHPBars re-reads current HP on each call.
 * SetStamina updates the label and the bar, plays a sound once each time stamina reaches full, and
 * plays a VFX sized by how much stamina was spent since the previous call.
 */
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class BattleDialogPlayerPanel : MonoBehaviour
	{
		[SerializeField] private Text playerName;
		[SerializeField] private HpBar hpBar;
		[SerializeField] private HpBar extraHPBar;
		[SerializeField] public ShaderProgressBar stmainaBar;
		[SerializeField] private Text staminaValue;
		[SerializeField] private BattleDialogRoundsCounter roundsCounter;
		[SerializeField] private StatusEffectIconPanel statusEffectIconPanel;
		[SerializeField] private RectTransform staminaBarVFX;

		private float maxStamina;
		private float oldStaminaValue;

		private TaltaTix.Hope.MainGameplay.Controller.PlayerController player;
		public StatusEffectIconPanel StatusEffectIconPanel => statusEffectIconPanel;
		public TaltaTix.Hope.UI.Common.HpBar HpBar => this.hpBar;
		public ShaderProgressBar StaminaBar => this.stmainaBar;

		public void Init(TaltaTix.Hope.MainGameplay.Controller.PlayerController player, string name, float maxStamina, int winCount)
		{
			this.player = player;
			this.playerName.text = name;
			this.roundsCounter.SetValue(winCount);

			float hp = GetMaxHP().AsFloat();
			hpBar.InitHPBar(hp, hp);

			extraHPBar.SetTipFXActive(false);
			extraHPBar.gameObject.SetActive(false);

			this.maxStamina = maxStamina;
			// Starting oldStaminaValue at full means the SetStamina call below sees no decrease
			// and shows no VFX.
			oldStaminaValue = maxStamina;
			this.SetStamina(maxStamina);
		}

		public void UpdateHPBars(BattleActionTransaction transaction)
		{
			hpBar.SetHpValue(player.BattleController.CurrentHP.AsFloat(), transaction);

			// HP above the base maximum goes into the extra bar: current 120 with max 100 gives
			// 20. The result is negative when the player is below max.
			float extraHp = GetExtraHP().AsFloat();
			if (extraHp > 0 || extraHPBar.gameObject.activeSelf) //Ensure that Extra Hp bar keeps being updated once shown, also when it reaches zero or below zero
			{
				if (!extraHPBar.gameObject.activeSelf)
				{
					extraHPBar.gameObject.SetActive(true);
					extraHPBar.SetTipFXActive(true);
					extraHPBar.InitHPBar(extraHp, 0f);
				}

				// The extra bar's maximum only grows. Extra 30 against a bar max of 20 raises the
				// max to 30, and a later extra of 10 keeps it at 30.
				float maxHp = Mathf.Max(extraHp, extraHPBar.MaxHp);
				if (maxHp != extraHPBar.MaxHp)
				{
					extraHPBar.SetMaxHp(maxHp);
				}
				extraHPBar.SetHpValue(extraHp, transaction);
			}

		}

		public void SetStamina(float value)
		{
			if (staminaValue != null)
				staminaValue.text = ((int)value).ToString();

			if (StaminaBar != null && StaminaBar.gameObject.activeInHierarchy)
			{
				float normalizedValue = value / maxStamina;
				StaminaBar.SetProgressBar(normalizedValue);

				// Dropping below full clears the flag, so the sound plays again the next time
				// stamina refills.
				if (value < maxStamina)
				{
					if (maxStaminaSoundTriggered)
					{
						maxStaminaSoundTriggered = false;
					}
				}
				else if (!maxStaminaSoundTriggered)
				{
					maxStaminaSoundTriggered = true;
					SoundManager.Instance.Play(Sound.SoundIDs.StaminaMax.Path);
				}
			}

			//Show VFX
			int changedStamina = (int)(oldStaminaValue - value);
			if (((oldStaminaValue - value) > 0) && staminaBarVFX != null)
			{
				staminaBarVFX.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (changedStamina + 1) * 82);
				staminaBarVFX.gameObject.SetActive(false);
				staminaBarVFX.gameObject.SetActive(true);
			}

			// Kept so the next call can measure how much stamina was spent.
			oldStaminaValue = value;
		}

		private TrueSync.FP GetMaxHP()
		{
			return player.BattleController.StatsCalculator.BaseStats.CalculatedStats.MaxHP;
		}

		private TrueSync.FP GetExtraHP()
		{
			return player.BattleController.CurrentHP - GetMaxHP();
		}

		public void OvertimeVFX(bool isOverTime)
		{
			this.hpBar.OverTimeVFX(isOverTime);
		}

		/// <summary>
		/// True while stamina sits at full and the max-stamina sound has already played for that
		/// stretch.
		/// </summary>
		private bool maxStaminaSoundTriggered = false;
	}
}
