/*
 * Dialog that animates an NPC's experience bar from its XP before a gain to its XP after it, marks
 * level-ups and plays bar sounds, then shows any loot boxes when OK is pressed. SetData derives
 * the starting XP and starts the AnimateXpBar coroutine at once if the object is active in the
 * hierarchy; otherwise it sets a flag so Start launches it. On each frame the coroutine
 * interpolates XP over xpAnimationDuration seconds of real time, looks up the level and lets
 * ProcessXP redraw the title, level, text and bar. Each level crossed fires an animator trigger
 * and pauses for hitNextLvlFxDelay. The close callback reads lootBoxes, so SetLootBoxes must have
 * been called before OK is pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TaltaTix.Utilities;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.Sound;
using TaltaTix.Utilities.Inspector;

using SoundManager = TaltaTix.Sound.SoundManager;
using HopeAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.Npc
{
	public class NpcLevelUpDialog : BaseDialog
	{
		[SerializeField, NotNull]
		private Text title;
		[SerializeField, NotNull]
		private Text receivedExperience;
		[SerializeField, NotNull]
		private Text level;
		[SerializeField, NotNull]
		private Text experience;
		[SerializeField, NotNull]
		private ProgressBar experienceBar;
		[SerializeField, NotNull]
		private GameObject levelUpMessage;
		[SerializeField, NotNull]
		private PrefabPlaceholder npcPanelPlaceholder;
		[SerializeField, NotNull]
		private HopeButton okButton;
		[SerializeField]
		private float xpAnimationDuration = 3;
		[SerializeField]
		private float hitNextLvlFxDelay = 1.5f;
		[SerializeField]
		private string hitNextLvlFxTrigger;
		[SerializeField]
		private Animator progressBarFxAnimator;
		[SerializeField]
		private Color ProgressBarGlowColor;
		[SerializeField]
		private AnimationCurve ProgressBarGlowFadeCurve;
		[SerializeField]
		private Image ProgressBarGlow;

		private PlayerLootBox[] lootBoxes;
		private NPC npcData;
		private NpcPanel npcPanel;
		private Dictionary<string, Sprite> npcImages = new Dictionary<string, Sprite>();
		/// <summary>
		/// xpAtStart is the XP before the gain and xpGained is the amount the animation adds on top
		/// of it.
		/// </summary>
		private long xpAtStart, xpGained;

		// To animate XP after the gameobject active
		private bool isWaitToPlayXpBarAnimation;
		// Set once the xp bar animation has finished
		private bool isAnimationDone;

		/// <summary>
		/// Handle to the running AnimateXpBar coroutine, kept so that a restart can stop the
		/// previous run first.
		/// </summary>
		private Coroutine animationXpBar;

		public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

		private void Awake()
		{
			okButton.ButtonClicked += OnButtonOkClick;
			// SetData writes into npcPanel, so it depends on Awake having created the panel from
			// the placeholder.
			npcPanel = npcPanelPlaceholder.Instantiate<NpcPanel>();
		}

		private void Start()
		{
			// Try to run the xp bar animation
			if (isWaitToPlayXpBarAnimation && !isAnimationDone)
			{
				if (animationXpBar != null)
				{
					StopCoroutine(animationXpBar);
				}
				// StartCoroutine needs an active object, so an animation requested by SetData
				// while the dialog was inactive is launched here.
				animationXpBar = StartCoroutine(AnimateXpBar());
			}

			if (lootBoxes != null)
			{
				foreach (var lootBox in lootBoxes)
				{
					// Logs one analytics event per loot box; with a null or empty array nothing is
					// logged.
					MonoSingleton<HopeAnalytics>.Instance.Shop.LogNPCLevelUp(npcData, lootBox.LootBoxGameDataID);
				}
			}
		}

		public void SetLootBoxes(PlayerLootBox[] lootBoxes)
		{
			this.lootBoxes = lootBoxes;
		}

		/// <summary>
		/// Sets the NPC data for the GUI to display
		/// </summary>
		/// <param name="npcData">NPC data.</param>
		/// <param name="xpCurrent">NPC's new XP value</param>
		/// <param name="xpGained">XP gain value</param>
		public void SetData(NPC npcData, long xpCurrent, long xpGained)
		{
			this.npcData = npcData;
			// Example: xpCurrent 150 and xpGained 50 give a start of 100, and the bar animates
			// from 100 to 150.
			this.xpAtStart = xpCurrent - xpGained;
			this.xpGained = xpGained;

			// With a zero gain the gain line is hidden and its text is left unchanged.
			receivedExperience.gameObject.SetActive(xpGained != 0);
			if (xpGained != 0)
			{
				SetExperienceGain(xpGained);
			}

			// false hides the panel's own level label, since this dialog shows the level in its
			// own fields.
			npcPanel.SetData(npcData.GetNPCData(), false);

			// Run the animation
			isAnimationDone = false;
			// isAnimationDone was reset just above, so a pending Start run or a new coroutine will
			// animate again.
			if (gameObject.activeInHierarchy)
			{
				isWaitToPlayXpBarAnimation = false;

				if (animationXpBar != null)
				{
					StopCoroutine(animationXpBar);
				}
				animationXpBar = StartCoroutine(AnimateXpBar());
			}
			else
			{
				isWaitToPlayXpBarAnimation = true;
			}
		}

		public void SetData(PlayerEquipment playerEquipment)
		{
			GameDataEquipmentLevel equipmentData = playerEquipment.GetEquipmentLevel();
			long xpAtStart = (long)CurrentPlayer.Profile.BlacksmithNpcXp;
		}

		private void SetLevelUp(bool isLevelUp)
		{
			levelUpMessage.SetActive(isLevelUp);
			// Picks the level-up or the xp-gain title key and formats the NPC's name into it.
			title.text = string.Format(isLevelUp ? "npc/level-up-dialog/title-level-up".Get() : "npc/level-up-dialog/title-xp-gain".Get(), npcData.GetName());
		}

		private void SetLevel(long value)
		{
			level.text = string.Format("npc/level-up-dialog/level".Get(), value);
		}

		private void SetExperienceGain(long value)
		{
			receivedExperience.text = string.Format("npc/level-up-dialog/xp-gain-message".Get(), value);
		}

		private void SetExperienceText(long current, long required)
		{
			experience.text = current.ToString() + " / " + required.ToString();
		}

		private void SetExperienceBar(long xpCurrent, long levelCurrentXpRequired, long levelNextXpRequired)
		{
			experienceBar.SetRangeValues(levelCurrentXpRequired, levelNextXpRequired);
			experienceBar.SetValue((float)xpCurrent);

			// Glow strength is the fill fraction within the current level; for example, xp 150
			// between 100 and 200 gives 0.5, which is mapped through the fade curve and used to
			// blend from black toward the glow colour.
			float numerator = xpCurrent - levelCurrentXpRequired;
			float denominator = levelNextXpRequired - levelCurrentXpRequired;
			float glowTransitionPercentage = numerator / denominator;
			ProgressBarGlow.color = Color.Lerp(Color.black, ProgressBarGlowColor, ProgressBarGlowFadeCurve.Evaluate(glowTransitionPercentage));
		}

		private void OnButtonOkClick()
		{
			// The loot box display and the sound stop run only after the dialog has closed, inside
			// this callback.
			CloseWithCallback(() =>
				{
					// Show lootbox if any
					Debug.Assert(lootBoxes != null, "Loot box data should not be null");
					// An empty array skips the loot box display.
					if (lootBoxes.Length > 0)
					{
						Singleton<LootBoxManager>.Instance.DisplayReceivedLootBox(lootBoxes);
					}

					// Stops any UI effect sound, such as the bar fill, that is still playing when
					// the dialog closes.
					Singleton<SoundManager>.Instance.Stop(TaltaTix.Sound.Enum.SoundTypeID.UIEffect);
				});
		}

		private IEnumerator AnimateXpBar()
		{
			// Level at the start XP; it is also used as the last seen level, so that each new
			// level is detected once.
			long levelBeforeLevelUp = Singleton<HopeAuthentication>.Instance.GameData.GetNpcLevelByXp(xpAtStart);
			long levelCurrent = levelBeforeLevelUp;
			float timeCurrent = 0;
			// realtimeSinceStartup is unaffected by Time.timeScale, so the fill speed does not
			// depend on game time scaling.
			float timeAtStart = Time.realtimeSinceStartup;

			Singleton<SoundManager>.Instance.Play(SoundIDs.BarFilling.Path);

			while (timeCurrent < xpAnimationDuration)
			{
				timeCurrent = Time.realtimeSinceStartup - timeAtStart;

				// Linear interpolation: with a start of 100, a gain of 50 and a duration of 3, the
				// XP after 1.5 s is 100 + 50 × 0.5 = 125.
				long xp = (long)(xpAtStart + (xpGained) * (timeCurrent / xpAnimationDuration));
				levelCurrent = Singleton<HopeAuthentication>.Instance.GameData.GetNpcLevelByXp(xp);

				ProcessXP(xp, levelCurrent);

				// A level higher than the last one seen means a threshold was crossed this frame.
				if (levelCurrent > levelBeforeLevelUp)
				{
					Singleton<SoundManager>.Instance.Play(SoundIDs.TextMaxDuplicate.Path);
					levelBeforeLevelUp = levelCurrent;

					progressBarFxAnimator.SetTrigger(hitNextLvlFxTrigger);

					// Adjust the timeAtStart value to account for the time between level ups
					timeAtStart += hitNextLvlFxDelay;
					// Because timeAtStart moved forward by the pause, the elapsed time after the
					// pause reads about the same as before it, so the fill continues from the
					// threshold instead of jumping ahead.
					yield return new WaitForSeconds(hitNextLvlFxDelay);
					// timeCurrent was measured before the pause, so the fill sound resumes only if
					// the animation had not yet reached its duration.
					if (timeCurrent < xpAnimationDuration)
					{
						Singleton<SoundManager>.Instance.Play(SoundIDs.BarFilling.Path);
					}
					
				}
				// Waits one frame between bar updates.
				yield return null;
			}

			// Marks the run as finished so that Start does not launch it again.
			isAnimationDone = true;
			// Fades the bar sound out over the default fading time instead of cutting it off.
			Singleton<SoundManager>.Instance.Stop(TaltaTix.Sound.Enum.SoundTypeID.UIEffect, true, SoundFadeVolume.DefaultConfig.FadingTime);
		}

		// Display Xp and bar for initially load
		private void ProcessXP(long xp, long levelCurrent)
		{
			// Respective level's required xp
			long nextLevel = levelCurrent + 1;
			// Thresholds for the current and the next level bound the bar; for example, at level 2
			// it spans from the XP of level 2 to the XP of level 3.
			long levelCurrentXpRequired = Singleton<HopeAuthentication>.Instance.GameData.GetNpcXpByLevel(levelCurrent);
			long levelNextXpRequired = Singleton<HopeAuthentication>.Instance.GameData.GetNpcXpByLevel(nextLevel);

			// Compares with the level at the start XP on every frame, so the level-up title
			// appears once a level is crossed and stays.
			SetLevelUp(levelCurrent > Singleton<HopeAuthentication>.Instance.GameData.GetNpcLevelByXp(xpAtStart));
			SetLevel(levelCurrent);

			// Show max level if the NPC has already maxed its level
			if (IsNpcMaxLevel(levelCurrent))
			{
				experience.text = "npc/level-up-dialog/level-max".Get();
				// The arguments 1, 0 and 1 draw a full bar and give a glow fraction of 1.
				SetExperienceBar(1, 0, 1);
			}
			else
			{
				SetExperienceText(xp, levelNextXpRequired);
				SetExperienceBar(xp, levelCurrentXpRequired, levelNextXpRequired);
			}
		}

		private bool IsNpcMaxLevel(long level)
		{
			// Checks if NPC is at its max level -- level value in data refers to the highest level index if it is at the max level
			return level == Singleton<HopeAuthentication>.Instance.GameData.NpcLevels.Length;
		}
	}
}
