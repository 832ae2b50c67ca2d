/*
 * Builds notification entries for tournament milestones: about to start, started, round about to
 * end, round ended and ended. Each subclass takes its title from the tournament's localized name,
 * formats a localized body, and sets a schedule time measured on the server clock. GetScheduleTime
 * turns that server time into device local time by adding the remaining server-side offset to
 * DateTime.Now.
 */
using System;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Clans.Tournament
{
	public class BaseTournamentNotificationEventData
	{
		/// <summary>
		/// The base setter is private, and subclasses replace the value by overriding with a fixed
		/// event kind.
		/// </summary>
		public virtual TournamentNotificationEvent Type { get; private set; }

		public string NotificationTitleMessage { get; protected set; }
		public string NotificationBodyMessage { get; protected set; }

		protected DateTime scheduleTime;

		public DateTime GetScheduleTime()
		{
			// This works by offset rather than converting time zones. If the event is 3 hours
			// after server now, the result is DateTime.Now plus 3 hours, whatever the device clock
			// says.
			return DateTime.Now + (scheduleTime - MonoSingleton<BackendService>.Instance.ServerDateTime);
		}
	}
	
	public class TournamentAboutToStart : BaseTournamentNotificationEventData
	{
		public override TournamentNotificationEvent Type => TournamentNotificationEvent.AboutToStart;

		public TournamentAboutToStart(TournamentDataLiveOps data)
		{
			var timeInHours = GameAuthentication<PlayerData,GameData>.Instance.GameData.GameConfig.TournamentAboutToStartNotificationTime;
			
			NotificationTitleMessage = data.LocalizationName.Get();
			NotificationBodyMessage = string.Format("notification/tournament/about-to-start".Get(), timeInHours);
			// With a start at 18:00 server time and a configured 2 hours, the notification is set
			// for 16:00 server time.
			scheduleTime = data.StartDate - TimeSpan.FromHours(timeInHours);
		}
	}
	
	public class TournamentEnded : BaseTournamentNotificationEventData
	{
		public override TournamentNotificationEvent Type => TournamentNotificationEvent.Ended;

		public TournamentEnded(TournamentDataLiveOps data)
		{
			NotificationTitleMessage = data.LocalizationName.Get();
			NotificationBodyMessage = "notification/tournament/ended".Get();
			scheduleTime = data.GetTournamentEndDate();
		}
	}
	
	public class TournamentRoundAboutToEnd : BaseTournamentNotificationEventData
	{
		public override TournamentNotificationEvent Type => TournamentNotificationEvent.RoundAboutToEnd;

		public TournamentRoundAboutToEnd(TournamentDataLiveOps data, int upcomingRoundNumber)
		{
			var timeInHours = GameAuthentication<PlayerData,GameData>.Instance.GameData.GameConfig.TournamentRoundAboutToEndNotificationTime;
			
			NotificationTitleMessage = data.LocalizationName.Get();
			NotificationBodyMessage = string.Format("notification/tournament/round-about-to-end".Get(), timeInHours);
			
			// Round N ends at StartDate plus N times RoundDuration hours. With RoundDuration 24,
			// round 2 ends 48 hours after start, and the notification comes that many configured
			// hours earlier.
			var roundEnd = data.StartDate.AddHours(upcomingRoundNumber * data.RoundDuration);
			scheduleTime = roundEnd - TimeSpan.FromHours(timeInHours);
		}
	}

	public class TournamentRoundEnded : BaseTournamentNotificationEventData
	{
		public override TournamentNotificationEvent Type => TournamentNotificationEvent.RoundEnded;

		public TournamentRoundEnded(TournamentDataLiveOps data, int roundNumber)
		{
			NotificationTitleMessage = data.LocalizationName.Get();
			NotificationBodyMessage = string.Format("notification/tournament/round-ended".Get(), roundNumber);

			// Uses the same round-end formula as TournamentRoundAboutToEnd, but with no lead time.
			var roundEnd = data.StartDate.AddHours(roundNumber * data.RoundDuration);
			
			scheduleTime = roundEnd;
		}
	}
	
	public class TournamentStarted : BaseTournamentNotificationEventData
	{
		public override TournamentNotificationEvent Type => TournamentNotificationEvent.Started;

		public TournamentStarted(TournamentDataLiveOps data)
		{
			NotificationTitleMessage = data.LocalizationName.Get();
			NotificationBodyMessage = "notification/tournament/started".Get();
			scheduleTime = data.StartDate;
		}
	}
}
