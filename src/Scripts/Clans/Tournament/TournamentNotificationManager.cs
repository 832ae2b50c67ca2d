// Schedules the notifications of the tournament the player's clan is registered in: about to start, started,
// each round about to end and ended, tournament ended; each as a local notification and as an in-game toast.
using System;
using System.Collections.Generic;
using TaltaTix.Backend;
using TaltaTix.Hope.NotificationManagement;
using TaltaTix.Notification.Local;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Clans.Tournament
{
	/// <summary>
	/// Tracks the local notifications it scheduled so it can cancel them one by one; the in-game
	/// ones are cancelled by their type instead.
	/// </summary>
	public class TournamentNotificationManager
	{
		private TournamentManager tournamentManager;
		/// <summary>
		/// Filled by Schedule and emptied by CancelAllNotification.
		/// </summary>
		private readonly List<LocalNotificationData> localNotifications = new List<LocalNotificationData>();

		public void Init(TournamentManager tournamentManager)
		{
			this.tournamentManager = tournamentManager;
			UpdateTournamentNotification();
		}

		public void UpdateTournamentNotification()
		{
			// Cancelling first makes repeated calls replace the schedule instead of adding
			// duplicates, and leaves nothing scheduled when the clan has no tournament.
			CancelAllNotification();

			Clan clan = Singleton<ClanSystem>.Instance.PlayerClan;
			if (clan == null || string.IsNullOrEmpty(clan.Data.TournamentID))
			{
				return;
			}

			TournamentDataLiveOps data = tournamentManager.GetTournamentDataByTournamentID(clan.Data.TournamentID);
			if (data == null)
			{
				return;
			}

			foreach (BaseTournamentNotificationEventData notification in CreateNotifications(data))
			{
				Schedule(notification);
			}
		}

		public void CancelAllNotification()
		{
			foreach (LocalNotificationData notification in localNotifications)
			{
				MonoSingleton<LocalNotificationService>.Instance.CancelLocalNotification(notification);
			}
			localNotifications.Clear();

			MonoSingleton<InGameNotificationManager>.Instance.CancelScheduleNotificationByType(InGameNotificationType.Tournament);
		}

		/// <summary>
		/// For 3 rounds this yields about to start, started, round 1 about to end, round 1 ended,
		/// round 2 about to end, round 2 ended, round 3 about to end and tournament ended: eight in
		/// all; with zero rounds only the three tournament-level ones.
		/// </summary>
		private static IEnumerable<BaseTournamentNotificationEventData> CreateNotifications(TournamentDataLiveOps data)
		{
			yield return new TournamentAboutToStart(data);
			yield return new TournamentStarted(data);

			for (int round = 1; round <= data.RoundAmount; round++)
			{
				yield return new TournamentRoundAboutToEnd(data, round);

				// The last round's end is the tournament's end.
				if (round < data.RoundAmount)
				{
					yield return new TournamentRoundEnded(data, round);
				}
			}

			yield return new TournamentEnded(data);
		}

		private void Schedule(BaseTournamentNotificationEventData notification)
		{
			DateTime localTime = notification.GetScheduleTime();
			TimeSpan delay = localTime - DateTime.Now;
			// Moments already past are skipped, so neither kind of notification is made for them.
			if (delay <= TimeSpan.Zero)
			{
				return;
			}

			var localNotification = new LocalNotificationData(notification.NotificationTitleMessage, notification.NotificationBodyMessage, localTime);
			MonoSingleton<LocalNotificationService>.Instance.ScheduleByData(localNotification);
			localNotifications.Add(localNotification);

			// In-game notifications are scheduled in server time.
			DateTime serverTime = MonoSingleton<BackendService>.Instance.ServerDateTime + delay;
			// Adding the same delay to the server clock makes both notifications fire after the
			// same wait, whatever the offset of the device clock.
			MonoSingleton<InGameNotificationManager>.Instance.ScheduleNotification(
				new TournamentInGameNotificationData(notification.NotificationTitleMessage, notification.NotificationBodyMessage, serverTime));
		}
	}
}
