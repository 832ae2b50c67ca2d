/*
 * Sets up the main menu scene on Awake. It initializes the tutorial and, unless the initial battle
 * tutorial is running, shows the main menu dialog and at most one automatic follow-up dialog. It
 * then starts the tutorial. It also plays a page-forward sound whenever a dialog opens, except for
 * the types in ignorePageForwardDialogs. That handler is subscribed on Awake and removed on
 * OnDestroy.
 */
namespace TaltaTix.Hope.MainMenu {
	using System;
	using System.Linq;
	using Clans;
	using Clans.Tournament;
	using Dialog;
	using PlayerManagement;
	using QuestManagement;
	using Sound;
	using TaltaTix.Sound;
	using Tutorial;
	using UI.BattleFlow;
	using UI.Clans;
	using UI.Common;
	using UI.LootBox;
	using UI.MainMenu;
	using UI.MatchHistory;
	using UI.News;
	using UI.QuestManagement;
	using UI.Rank;
	using UI.Shop;
	using UnityEngine;
	using TaltaTix.Utilities;

	public class MainMenu : MonoBehaviour {
		/// <summary>
		/// Matched against the exact runtime type, so subclasses of these dialogs still play the
		/// sound.
		/// </summary>
		private readonly Type[] ignorePageForwardDialogs = {
			typeof(CommonModalDialog),
			typeof(MainMenuDialog),
            typeof(MatchmakingDialog),
            typeof(LootBoxOpeningDialog),
            typeof(IAPResponseDialog),
        };

		private void Awake() {
			MonoSingleton<TutorialManager>.Instance.InitTutorial();

			// During the initial battle tutorial, neither the main menu dialog nor any automatic
			// dialog is opened.
			if (!MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial()) {
				this.OpenMainMenuDialog();

				// Auto Open Dialog
				this.AutoOpenDialogs();
			}

			MonoSingleton<TutorialManager>.Instance.StartTutorial();

			this.RegisterPageForwardSoundEvent();
		}

		private void OnDestroy() {
			this.UnregisterPageForwardSoundEvent();
		}

		private void OpenMainMenuDialog() {
			MainMenuDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<MainMenuDialog>();
			MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
		}

		/// <summary>
		/// The checks run in priority order and only the first match opens a dialog. For example, a
		/// pending quest dialog holds back the clan, history, news, tournament and rank-up dialogs.
		/// The quest and match history flags are cleared after showing, so those dialogs open once;
		/// the other conditions are not reset here.
		/// </summary>
		private void AutoOpenDialogs() {
			if (MonoSingleton<QuestManager>.Instance.ShouldShowQuestDialog) {
				QuestDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<QuestDialog>();
				MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
				MonoSingleton<QuestManager>.Instance.SetShouldShowQuestDialog(false);
			} else if (Singleton<ClanSystem>.Instance.PlayerClan != null
					&& Singleton<ClanSystem>.Instance.PlayerClan.FriendlyMatch.PlayedFriendlyMatch) {
				ClanDialog.Show();
			} else if (Singleton<Battle.ReplayManager>.Instance.AutoOpenDialog) {
				MatchHistoryDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<MatchHistoryDialog>();
				MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
				Singleton<Battle.ReplayManager>.Instance.SetAutoOpenDialog(false);
			} else if (NewsPopup.ShouldDisplay()) {
				NewsPopup dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<NewsPopup>();
				MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
			} else if (Singleton<ClanSystem>.Instance.PlayerClan?.TournamentManager?.IsAutoOpenDialog == true) {
				HopeDialogHelper.ShowTournamentDialog();
			} else if (Singleton<PlayerManager>.Instance.CurrentPlayer.RankUpData != null) {
				PVPRankInfoDialog dialog = MonoSingleton<DialogManager>.Instance.Factory.Create<PVPRankInfoDialog>();
				MonoSingleton<DialogManager>.Instance.ShowDialog(dialog);
			}
		}


		private void RegisterPageForwardSoundEvent() {
			MonoSingleton<DialogManager>.Instance.DialogOpened += this.PlayPageForwardSound;
		}

		private void UnregisterPageForwardSoundEvent() {
			// HasInstance skips unsubscribing when no DialogManager exists at this point.
			if (MonoSingleton<DialogManager>.HasInstance) {
				MonoSingleton<DialogManager>.Instance.DialogOpened -= this.PlayPageForwardSound;
			}
		}

		private void PlayPageForwardSound(BaseDialog dialog) {
			// Compares the dialog's exact type against the ignore list before playing the sound.
			if (this.ignorePageForwardDialogs.Contains(dialog.GetType()) == false) {
				Singleton<SoundManager>.Instance.Play(SoundIDs.PageForward.Path);
			}
		}
	}
}
