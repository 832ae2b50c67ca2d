/*
 * JSON model of one match summary as seen from the requesting player. It holds both sides' IDs and
 * names, the trophies each side won, per-round outcomes and both card sets. It also has clan
 * badge, name, role and ID for each side, plus the player's rating, soft currency earned and
 * damage totals. Setters are private, so values come only from deserialization through the
 * JsonProperty names.
 */
namespace TaltaTix.Hope.MatchHistory {
	using System.Collections.Generic;
	using Backend;
	using Battle;
	using Clans;
	using Newtonsoft.Json;
	using UserAuthentication;

	public class MatchResult {
		[JsonProperty("player_id")]
		public string PlayerID { get; private set; }

		[JsonProperty("opponent_name")]
		public string OpponentName { get; private set; }

		[JsonProperty("opponent_id")]
		public string OpponentID { get; private set; }

		[JsonProperty("room_id")]
		public string RoomID { get; private set; }

		[JsonProperty("trophies_win_player")]
		public int TrophiesWinPlayer { get; private set; }

		[JsonProperty("trophies_win_opponent")]
		public int TrophiesWinOpponent { get; private set; }

		/// <summary>
		/// Keyed by the integer keys of round_summary, each mapped to that round's BattleWinState.
		/// </summary>
		[JsonProperty("round_summary")]
		public Dictionary<int, BattleWinState> RoundResults { get; private set; }

		[JsonProperty("card_data_opponent")]
		public PlayerCard[] CardDataOpponent { get; private set; }

		[JsonProperty("card_data_player")]
		public PlayerCard[] CardDataPlayer { get; private set; }

		[JsonProperty("opponent_clan_badge")]
		public ClanBadgeData OpponentClanBadgeData { get; private set; }

		[JsonProperty("opponent_clan_name")]
		public string OpponentClanName { get; private set; }

		/// <summary>
		/// Nullable, so an absent or null JSON value reads as null rather than 0.
		/// </summary>
		[JsonProperty("opponent_clan_role")]
		public int? OpponentClanRole { get; private set; }

		[JsonProperty("opponent_clan_id")]
		public string OpponentClanID { get; private set; }

		[JsonProperty("player_clan_badge")]
		public ClanBadgeData PlayerClanBadgeData { get; private set; }

		[JsonProperty("player_clan_name")]
		public string PlayerClanName { get; private set; }

		/// <summary>
		/// Nullable like OpponentClanRole, so a missing value stays null instead of 0.
		/// </summary>
		[JsonProperty("player_clan_role")]
		public int? PlayerClanRole { get; private set; }

		[JsonProperty("player_clan_id")]
		public string PlayerClanID { get; private set; }

		[JsonProperty("player_name")]
		public string PlayerName { get; private set; }

		[JsonProperty("player_pvp_rating")]
		public int PlayerPVPRating { get; private set; }

		[JsonProperty("player_soft_currency_earned")]
		public int PlayerSoftCurrencyEarned { get; private set; }

		[JsonProperty("player_total_damage_avoided")]
		public int PlayerDamageAvoided { get; private set; }

		[JsonProperty("player_total_damage_done")]
		public int PlayerDamageDone { get; private set; }
	}
}
