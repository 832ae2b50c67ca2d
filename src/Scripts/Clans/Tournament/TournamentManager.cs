/*
 * Wraps server-driven clan tournament data. Two liveops records fill placeholder tokens in
 * localized rule and special-mode descriptions, leaderboard types number their ranks after
 * deserialization, and a manager picks the current tournament and sends backend requests.
 * Descriptions are built by scanning tokens such as {value0} or {value1,weaponType}, looking up
 * the matching field, formatting it by the optional type and replacing the token in the text. The
 * manager sorts every tournament record by registration start when constructed, and
 * GetCurrentTournamentData depends on that order; Init must follow construction so the
 * notification manager gets its owner.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using TaltaTix.Backend;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;

using TaltaTix.Utilities;

using UnityEngine;

namespace TaltaTix.Hope.Clans.Tournament
{
	public class TournamentRuleLiveops
	{
		private const string ruleValue0Str = "value0";
		private const string ruleValue1Str = "value1";

		private const string variableNameCaptureGroup = "name";
		private const string variableTypeCaptureGroup = "type";
		/// <summary>
		/// Matches a brace, a name made of "value" plus exactly one digit, an optional comma with a
		/// letters-only type, then a closing brace. For example "{value1,weaponType}" gives name
		/// "value1" and type "weaponType", while "{value0}" leaves the type group empty.
		/// </summary>
		private const string variableTokenPattern = @"\{(?<name>value[\d])(,(?<type>[a-zA-Z]+))?\}";

		/// <summary>
		/// Filled on the first successful lookup; if the lookup yields null, the field stays null
		/// and the next call looks it up again.
		/// </summary>
		private TournamentRuleData gameData;

		[JsonProperty("liveops_id")]
		public string LiveOpsID { get; private set; }
		
		[JsonProperty("rule_id")]
		public string RuleID { get; private set; }

		[JsonProperty("score_given")]
		public int ScoreGiven { get; private set; }
		
		[JsonProperty("param1")]
		public string Param1 { get; private set; }
		
		public TournamentRuleData GetGameData()
		{
			if (gameData == null)
			{
				gameData = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetTournamentRuleDataByID(RuleID);
			}

			return gameData;
		}

		public string GetDescription()
		{
			var description = GetGameData()?.LocalizationDesc.Get(null, true);

			MatchCollection matchCollection = Regex.Matches(description, variableTokenPattern);
			// Select is lazy, so tokens are built during the loop. The matches come from the text
			// as it was before any replacement, so replacements made in the loop do not change
			// which tokens are visited.
			var variableTokens = matchCollection.Cast<Match>().Select(match => new VariableToken(match));

			foreach (var token in variableTokens)
			{
				var variableType = token.VariableType;
				var variableValue = GetParamValueByTokenName(token.VariableName);
				
				var replacedValue = variableValue;
				if (variableType == VariableType.Normal)
				{
					replacedValue = variableValue;
				}
				else if (variableType == VariableType.WeaponType)
				{
					// The parameter string is turned into a WeaponType, and its display name goes
					// into the text.
					var weaponType = TAStringEnum<WeaponType>.FromString(variableValue);
					Debug.Assert(weaponType != null, "WeaponType incorrect");
					
					replacedValue = weaponType.GetName();
				}

				// string.Replace swaps every occurrence. In "{value0} and {value0}", both are
				// replaced on the first visit, and the second visit finds nothing left to replace.
				description = description.Replace(token.TokenString, replacedValue);
			}

			return description;
		}
		
		private string GetParamValueByTokenName(string variableName)
		{
			if (variableName == ruleValue0Str)
			{
				// "N0" adds group separators and drops decimals using the current culture; 12500
				// becomes "12,500" under an English culture.
				return ScoreGiven.ToString("N0");
			}
			
			if (variableName == ruleValue1Str)
			{
				return Param1;
			}

			// Any other name, such as value2, ends up here. Under the Normal type the null result
			// makes Replace remove the token from the text.
			Debug.LogAssertion($"Not found match with token : {variableName}");
			
			return null;
		}
		
		/// <summary>
		/// The string values must equal the text captured by the type group of the token pattern.
		/// </summary>
		private class VariableType : TAStringEnum<VariableType>
		{
			protected VariableType(string value) : base(value) { }

			public static readonly VariableType Normal = new VariableType("normal");
			public static readonly VariableType WeaponType = new VariableType("weaponType");
		}

		private class VariableToken
		{
			public readonly string TokenString;
			public readonly string VariableName;
			public readonly VariableType VariableType;
			
			public VariableToken(Match match)
			{
				TokenString = match.Value;
				VariableName = match.Groups[variableNameCaptureGroup].Value;
				// When FromString yields null, the token is treated as Normal, so its parameter is
				// inserted unformatted.
				VariableType = TAStringEnum<VariableType>.FromString(match.Groups[variableTypeCaptureGroup].Value);
				if (VariableType == null)
				{
					VariableType = VariableType.Normal;
				}
			}
		}
	}

	public class TournamentSpecialModeLiveops
	{
		private const string specialValue1Str = "value1";
		private const string specialValue2Str = "value2";

		private const string variableNameCaptureGroup = "name";
		private const string variableTypeCaptureGroup = "type";
		/// <summary>
		/// The same pattern as the rule class, but only value1 and value2 map to fields here;
		/// value0 reaches the assertion in GetParamValueByTokenName.
		/// </summary>
		private const string variableTokenPattern = @"\{(?<name>value[\d])(,(?<type>[a-zA-Z]+))?\}";

		private TournamentSpecialModeData gameData;

		[JsonProperty("liveops_id")]
		public string LiveOpsID { get; private set; }

		[JsonProperty("special_mode_id")]
		public string SpecialModeID { get; private set; }

		[JsonProperty("special_value1")]
		public string SpecialValue1 { get; private set; }
		
		[JsonProperty("special_value2")]
		public string SpecialValue2 { get; private set; }
		
		public TournamentSpecialModeData GetGameData()
		{
			if (gameData == null)
			{
				gameData = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetTournamentSpecialModeDataByID(SpecialModeID);
			}

			return gameData;
		}

		public string GetDescription()
		{
			var description = GetGameData()?.LocalizationDesc.Get(null, true);

			MatchCollection matchCollection = Regex.Matches(description, variableTokenPattern);
			var variableTokens = matchCollection.Cast<Match>().Select(match => new VariableToken(match));

			foreach (var token in variableTokens)
			{
				var variableType = token.VariableType;
				var variableValue = GetParamValueByTokenName(token.VariableName);
				
				var replacedValue = variableValue;
				if (variableType == VariableType.Normal)
				{
					replacedValue = variableValue;
				}
				else if (variableType == VariableType.Percent)
				{
					// The value is parsed with the invariant culture so "0.25" always reads as a
					// fraction. It is multiplied by 100 and printed without decimals, so "0.25"
					// becomes "25".
					replacedValue = (float.Parse(variableValue, CultureInfo.InvariantCulture) * 100f).ToString("N0");
				}
				else if (variableType == VariableType.CardType)
				{
					// The parameter string is turned into a CardType, and its display name goes
					// into the text.
					var cardType = TAStringEnum<CardType>.FromString(variableValue);
					Debug.Assert(cardType != null, "CardType incorrect");
					
					replacedValue = cardType.GetName();
				}

				description = description.Replace(token.TokenString, replacedValue);
			}

			return description;
		}
		
		private string GetParamValueByTokenName(string variableName)
		{
			if (variableName == specialValue1Str)
			{
				return SpecialValue1;
			}
			
			if (variableName == specialValue2Str)
			{
				return SpecialValue2;
			}
			
			Debug.LogAssertion($"Not found match with token : {variableName}");
			
			return null;
		}
		
		private class VariableType : TAStringEnum<VariableType>
		{
			protected VariableType(string value) : base(value) { }

			public static readonly VariableType Normal = new VariableType("normal");
			public static readonly VariableType CardType = new VariableType("cardType");
			public static readonly VariableType Percent = new VariableType("percent");
		}

		private class VariableToken
		{
			public readonly string TokenString;
			public readonly string VariableName;
			public readonly VariableType VariableType;
			
			public VariableToken(Match match)
			{
				TokenString = match.Value;
				VariableName = match.Groups[variableNameCaptureGroup].Value;
				VariableType = TAStringEnum<VariableType>.FromString(match.Groups[variableTypeCaptureGroup].Value);
				if (VariableType == null)
				{
					VariableType = VariableType.Normal;
				}
			}
		}
	}

	public class TournamentLeaderboardData : ResponseData
	{
		[JsonProperty("current_tournament_score_leaderboard")]
		public TournamentLeaderboardItem[] Leaderboard { get; private set; }

		/// <summary>
		/// Runs after Json.NET fills Leaderboard. Rank is rewritten from each item's array position
		/// and replaces any "rank" sent in the JSON: index 0 becomes rank 1 and index 2 becomes
		/// rank 3. The server's ordering therefore defines the ranks.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			for (int i = 0; i < Leaderboard.Length; i++)
			{
				Leaderboard[i].Rank = i + 1;
			}
		}
	}
	
	public class TournamentLeaderboardItem
	{
		[JsonProperty("clan_id")]
		public string ClanID { get; private set; }
		
		[JsonProperty("clan_name")]
		public string ClanName { get; private set; }
		
		[JsonProperty("clan_badge")]
		public ClanBadgeData ClanBadge { get; private set; }
		
		[JsonProperty("rank")]
		public int Rank { get; set; }
		
		/// <summary>
		/// This has no JsonProperty, so it is never filled from the response; only callers set it.
		/// </summary>
		public int PreviousRank { get; set; }
		
		[JsonProperty("win_matches")]
		public int TotalWin { get; private set; }
		
		[JsonProperty("draw_matches")]
		public int TotalDraw { get; private set; }
		
		[JsonProperty("lose_matches")]
		public int TotalLose { get; private set; }
		
		/// <summary>
		/// Nullable, so a missing or null score in the JSON stays null rather than becoming 0.
		/// </summary>
		[JsonProperty("current_total_score_for_current_tournament")]
		public int? TotalScore { get; private set; }
	}
	
	/// <summary>
	/// Holds the sorted tournament schedule and the last fetched clan tournament info. Every server
	/// call goes through BackendService with a callback that shows an error dialog on failure.
	/// </summary>
	public class TournamentManager
	{
		public const bool IsAccessible = true;

		public event Action<ClanTournamentInfo> CurrentTournamentInfoChanged;

		public ClanTournamentInfo CurrentTournamentInfo { get; private set; }

		public TournamentNotificationManager NotificationManager { get; private set; }
		/// <summary>
		/// Only SetRewardCheckingFlow changes this flag; nothing in this class reads it.
		/// </summary>
		public bool RewardCheckingFlow { get; private set; }
		public bool IsAutoOpenDialog => isAutoOpenDialog;
		
		private bool isAutoOpenDialog = false;

		private TournamentDataLiveOps[] allTournamentData;

		public TournamentManager()
		{
			// Sorting ascending by registration start is what lets GetCurrentTournamentData treat
			// the next entry's start as the end of the current window.
			allTournamentData = GameAuthentication<PlayerData, GameData>.Instance.GameData.TournamentDataLiveOps
				.OrderBy(data => data.RegistrationStartDate)
				.ToArray();
			
			NotificationManager = new TournamentNotificationManager();
		}

		public void Init()
		{
			// This is kept apart from the constructor because the notification manager receives
			// the fully built manager here.
			NotificationManager.Init(this);
		}

		public void SetRewardCheckingFlow(bool inProcess)
		{
			RewardCheckingFlow = inProcess;
		}

		public TournamentDataLiveOps  GetTournamentDataByTournamentID(string id)
		{
			// Array.Find returns the first match or null. The assertion only logs, so a missing ID
			// still returns null.
			var data = Array.Find(allTournamentData, x =>  x.TournamentID == id);
			Debug.AssertFormat(data != null, "Tournament data not found [{0}]", id);
			return data;
		}

		public TournamentDataLiveOps GetCurrentTournamentData()
		{
			// Uses server time rather than the device clock, so local clock changes do not shift
			// the chosen tournament.
			var today = MonoSingleton<BackendService>.Instance.ServerDateTime;

			for(int i=0; i<allTournamentData.Length; i++)
			{
				var startDate = allTournamentData[i].RegistrationStartDate;
				var endDate = DateTime.MaxValue;

				// Each window runs from its own registration start up to the next entry's start,
				// and the last one never closes. With starts at T1 < T2, a time between them
				// selects the first entry, and T2 itself selects the second.
				if(i < allTournamentData.Length - 1)
				{
					endDate = allTournamentData[i+1].RegistrationStartDate;
				}

				if(startDate <= today && endDate > today)
				{
					return allTournamentData[i];
				}
			}

			// Reached when server time is before the first registration start or when there are no
			// tournaments.
			return null;
		}

		public void RegisterTournament(string tournamentID, Action<bool, RegisterTournamentData> callback)
		{
			// Reads the player's clan directly, so the player must already be in a clan.
			var parameters = new RequestRegisterTournament.Params
			{
				PlayerID = CurrentPlayer.Profile.PlayerId,
				ClanID = Singleton<ClanSystem>.Instance.PlayerClan.Data.ID,
				TournamentID = tournamentID
			};

			var request = new RequestRegisterTournament(parameters, response =>
			{
				if (!response.IsSuccess)
				{
					//Display Error here
					HopeDialogHelper.ShowResponseError(response);
					callback?.Invoke(false, null);
					
					return;
				}

				var responseSuccess = (ResponseSuccess)response;
				var modelData = (RegisterTournamentData)responseSuccess.ModelData;
				
				// Clan info is refreshed before the callback so callers see the registered state.
				// Analytics is logged only after the callback returns.
				Singleton<ClanSystem>.Instance.PlayerClan.Data.UpdateInfo(modelData.ClanData);

				callback?.Invoke(true, modelData);

				MonoSingleton<HopeAnalytics>.Instance.Tournament.LogTournamentRegisteration(Singleton<ClanSystem>.Instance.PlayerClan.Data.ID, tournamentID);
			});
			
			MonoSingleton<BackendService>.Instance.SendRequest(request);
		}

		public void ClaimTournamentReward(string tournamentID, Action<bool, TournamentRewardResponse> callback)
		{
			var parameters = new RequestTournamentReward.Params
			{
				TournamentID = tournamentID
			};

			var request = new RequestTournamentReward(parameters, response =>
			{
				if (!response.IsSuccess)
				{
					//Display Error here
					HopeDialogHelper.ShowResponseError(response);
					callback?.Invoke(false, null);

					return;
				}

				var responseSuccess = (ResponseSuccess)response;
				var modelData = responseSuccess.ModelData as TournamentRewardResponse;

				// The end and round reward sections are handled separately, and a response may
				// carry either, both or neither. The analytics calls log whatever
				// CurrentTournamentInfo holds at that moment.
				if (modelData.EndReward != null)
				{
					UpdatePlayerDataFromRewards(modelData.EndReward.Cards, modelData.EndReward.Equipments, modelData.EndReward.LootBoxes);
					
					MonoSingleton<HopeAnalytics>.Instance.Tournament.LogTournamentEnded(Singleton<ClanSystem>.Instance.PlayerClan.Data.ID, tournamentID, CurrentTournamentInfo);
					MonoSingleton<HopeAnalytics>.Instance.Tournament.LogClaimTournamentEndedReward(Singleton<ClanSystem>.Instance.PlayerClan.Data.ID, tournamentID, modelData.EndReward);
				}

				if (modelData.RoundReward != null)
				{
					UpdatePlayerDataFromRewards(modelData.RoundReward.Cards, modelData.RoundReward.Equipments, modelData.RoundReward.LootBoxes);
					
					MonoSingleton<HopeAnalytics>.Instance.Tournament.LogTournamentRoundEnded(Singleton<ClanSystem>.Instance.PlayerClan.Data.ID, tournamentID, CurrentTournamentInfo);
					MonoSingleton<HopeAnalytics>.Instance.Tournament.LogClaimTournamentRoundReward(Singleton<ClanSystem>.Instance.PlayerClan.Data.ID, tournamentID, modelData.RoundReward);
				}

				if (modelData.User != null)
				{
					// The profile is updated last, after the rewards are applied and before the
					// caller is told of success.
					CurrentPlayer.UpdatePlayerProfile(modelData.User, true);
				}
				
				callback?.Invoke(true, modelData);
			});
			
			MonoSingleton<BackendService>.Instance.SendRequest(request);
		}

		public void GetTournamentLeaderboard(Action<bool, TournamentLeaderboardData> callback)
		{
			// Requests leaderboard entries from position 0 up to the amount set in the game
			// config.
			var parameters = new RequestTournamentLeaderboard.Params
			{
				InitialPosition = 0,
				LastPosition = GameAuthentication<PlayerData,GameData>.Instance.GameData.GameConfig.TournamentLeaderboardAmount
			};

			var request = new RequestTournamentLeaderboard(parameters, response => {

				if (!response.IsSuccess)
				{
					HopeDialogHelper.ShowResponseError(response);
					callback?.Invoke(false, null);

					return;
				}

				var responseSuccess = (ResponseSuccess)response;
				var modelData = (TournamentLeaderboardData)responseSuccess.ModelData;
				
				callback?.Invoke(true, modelData);
			});

			MonoSingleton<BackendService>.Instance.SendRequest(request);
		}

		/// <summary>
		/// There is no callback: on success the result is stored and announced through
		/// CurrentTournamentInfoChanged. On failure only an error dialog appears, and the previous
		/// info stays in place. A current tournament must exist, because its TournamentID is read
		/// without a check.
		/// </summary>
		public void RequestCurrentTournamanetInfo()
		{
			var clan = Singleton<ClanSystem>.Instance.PlayerClan.Data;

			var parameters = new RequestClanTournamentInfo.Params
			{
				ClanID = clan.ID,
				TournamentID = GetCurrentTournamentData().TournamentID,
				PlayerID = Singleton<PlayerManager>.Instance.CurrentPlayer.Profile.PlayerId
			};

			var request = new RequestClanTournamentInfo(parameters, response =>
			{
				if (!response.IsSuccess)
				{
					//Display Error here
					HopeDialogHelper.ShowResponseError(response);

					return;
				}

				var responseSuccess = (ResponseSuccess)response;
				var modelData = (ClanTournamentInfo)responseSuccess.ModelData;

				UpdateCurrentTournamentInfo(modelData);
			});

			MonoSingleton<BackendService>.Instance.SendRequest(request);
		}

		public void SetIsAutoOpenDialog(bool status)
		{
			isAutoOpenDialog = status;
		}

		/// <summary>
		/// The value is stored before the event is raised, so handlers reading
		/// CurrentTournamentInfo see the new data.
		/// </summary>
		private void UpdateCurrentTournamentInfo(ClanTournamentInfo data)
		{
			Debug.Assert(data != null, "Tournament info incorrect");
			CurrentTournamentInfo = data;
			CurrentTournamentInfoChanged?.Invoke(CurrentTournamentInfo);
		}

		/// <summary>
		/// Each array is applied only when it is present; null ones are skipped, so partial rewards
		/// are fine.
		/// </summary>
		private void UpdatePlayerDataFromRewards(PlayerCard[] cards, PlayerEquipment[] equipments, PlayerLootBox[] lootBoxes)
		{
			if (cards != null)
			{
				GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdatePlayerCardData(cards);
			}

			if (equipments != null)
			{
				GameAuthentication<PlayerData, GameData>.Instance.PlayerData.UpdatePlayerEquipmentData(equipments);
			}

			if (lootBoxes != null)
			{
				Singleton<LootBox.LootBoxManager>.Instance.AddMultipleLootBoxes(lootBoxes);
			}
		}
	}
}
