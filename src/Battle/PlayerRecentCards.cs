/*
 * Tracks a player's card uses through the controller's start and end events. A started card opens
 * a CardUsageHistory with an FPS collector and the current stamina. Ending it closes that record,
 * queues it among the last three finished uses and returns the collector to a pool. Queries find
 * the finished record overlapping a given one the longest, and whether any use started at or after
 * a given time. OnRoundEnded closes every open use, stops further tracking and destroys the pooled
 * collectors.
 */
namespace TaltaTix.Hope.MainGameplay
{
	using System.Collections.Generic;
	using System.Linq;
	using TaltaTix.Hope.MainGameplay.Controller;
	using TaltaTix.Hope.MainGameplay.Model;
	using TaltaTix.Hope.UserAuthentication;
	using TaltaTix.Utilities.Performance;
	using TaltaTix.Hope.Analytics;
	using TrueSync;

	public class PlayerRecentCards
	{
		public int TotalCardsUsed { get; private set; }
		public int Count { get { return histories.Count; } }
		/// <summary>
		/// ElementAt walks the queue from the front, so index 0 is the oldest of at most three
		/// records.
		/// </summary>
		public CardUsageHistory this[int index] { get { return histories.ElementAt(index); } }

		private const int maxHistorySize = 3;
		private readonly PlayerController player;
		private readonly Queue<CardUsageHistory> histories = new Queue<CardUsageHistory>();
		private Dictionary<PlayerBattleCard, CardUsageHistory> currentCards = new Dictionary<PlayerBattleCard, CardUsageHistory>();
		private Queue<FPSCollector> fpsCollectors;
		private bool isRoundEnded;
		
		public PlayerRecentCards(PlayerController player)
		{
			this.player = player;
			player.CardUseStarting += OnCardUseStarting;
			player.CardUseEnded += OnCardUsageEnded;
			fpsCollectors = new Queue<FPSCollector>();
		}

		/// <summary>
		/// Returns null when no record overlaps by more than zero. A record that is itself in the
		/// history is also compared against itself.
		/// </summary>
		public CardUsageHistory GetMostOverlappedCard(CardUsageHistory sourceCard)
		{
			CardUsageHistory mostOverlappedCard = null;
			float maxOverlapTime = 0;
			for(int i = 0; i < Count; i++)
			{
				CardUsageHistory selectedCard = this[i];
				float overlappedTime = GetOverlapTime(sourceCard, selectedCard);
				if(overlappedTime > maxOverlapTime)
				{
					mostOverlappedCard = selectedCard;
					maxOverlapTime = overlappedTime;
				}
			}
			return mostOverlappedCard;
		}

		/// <summary>
		/// Scans from newest to oldest and stops at the first record that starts at or after the
		/// given time.
		/// </summary>
		public bool DidUseCardAfter(float time)
		{
			bool didUse = false;
			for(int i = Count - 1; i >= 0; i--)
			{
				CardUsageHistory card = this[i];
				if(card.StartTime >= time)
				{
					didUse = true;
					break;
				}
			}
			return didUse;
		}

		public void OnRoundEnded()
		{
			// ToArray copies the open entries because OnCardUsageEnded removes them while the loop
			// runs. They are closed as interrupted before isRoundEnded is set, since afterwards
			// OnCardUsageEnded returns early.
			foreach(KeyValuePair<PlayerBattleCard, CardUsageHistory> current in currentCards.ToArray())
			{
				OnCardUsageEnded(current.Value.Card, true, player.PlayerBattleState.DefenseState.IsDefenseSuccess);
			}
			isRoundEnded = true;

			// By this point every open use has been closed and its collector pooled, so this
			// destroys the collectors of all tracked uses.
			foreach (FPSCollector collector in fpsCollectors)
			{
				UnityEngine.Object.Destroy(collector.gameObject);
			}
		}

		private void OnCardUseStarting(PlayerBattleCard card)
		{
			if(isRoundEnded)
			{
				return;
			}
			
			// Starting a card that is already open first closes its old record as not interrupted,
			// so each card has at most one open record.
			if(currentCards.ContainsKey(card))
			{
				OnCardUsageEnded(card, false, player.PlayerBattleState.DefenseState.IsDefenseSuccess);
			}

			FPSCollector fpsCollector = GetFPSCollector();
			CardUsageHistory lastCard = histories.LastOrDefault();
			// The new record is linked to the newest finished record, or to null when the history
			// is empty.
			CardUsageHistory currentCard = new CardUsageHistory(fpsCollector, card, lastCard, player.BattleController.CurrentStamina);
			currentCards.Add(card, currentCard);
		}
		
		private void OnCardUsageEnded(PlayerBattleCard card, bool interrupted, bool isSuccessDefense)
		{
			bool hasCard = currentCards.ContainsKey(card);
			UnityEngine.Debug.Assert(hasCard, "card ending mismatch");
			// Ends arriving after the round ends, or for cards with no open record, are ignored.
			if(isRoundEnded || !hasCard)
			{
				return;
			}

			// Records pushed out of the history are logged only when player.IsMyController() is
			// true.
			bool logCard = player.IsMyController();
			CardUsageHistory currentCard = currentCards[card];
			FPSCollector fpsCollector = currentCard.FPSCollector;
			currentCard.OnCardUsageEnded(player.BattleController.AttackHitInfo, interrupted, isSuccessDefense);
			TotalCardsUsed++;
			currentCards.Remove(card);
			fpsCollectors.Enqueue(fpsCollector);
			histories.Enqueue(currentCard);

			// With a cap of three, a fourth finished use pushes out the oldest record.
			while (histories.Count > maxHistorySize)
			{
				CardUsageHistory removeCard = histories.Dequeue();
				if (logCard)
				{
					HopeAnalytics.Instance.Battle.LogCardUse(removeCard, false);
				}
			}

			// log summary
			HopeAnalytics.Instance.Battle.LogCardUse(true);
		}

		/// <summary>
		/// Reuses a pooled collector when one is free and otherwise creates one, so collectors are
		/// recycled across card uses.
		/// </summary>
		private FPSCollector GetFPSCollector()
		{
			FPSCollector fpsCollector = null;
			if (fpsCollectors.Count > 0)
			{
				fpsCollector = fpsCollectors.Dequeue();
			}
			else
			{
				fpsCollector = PerformanceStatsCollector<FPSCollector>.Create();
			}
			return fpsCollector;
		}

		/// <summary>
		/// The result is negative when the intervals do not meet; for example, A from 0 to 2 and B
		/// from 3 to 5 give -1. GetMostOverlappedCard never selects such a value because it needs
		/// more than 0.
		/// </summary>
		private float GetOverlapTime(CardUsageHistory cardA, CardUsageHistory cardB)
		{
			float startA = cardA.StartTime;
			float endA = cardA.EndTime;
			float startB = cardB.StartTime;
			float endB = cardB.EndTime;
			
			float overlapStart = UnityEngine.Mathf.Max(startA, startB);
			float overlapEnd = UnityEngine.Mathf.Min(endA, endB);
			float overlapTime = overlapEnd - overlapStart;
			return overlapTime;
		}
	}
}
