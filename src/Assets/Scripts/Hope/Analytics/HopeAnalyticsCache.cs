/*
 * Keeps a small per-player analytics record (player ID, level, two NPC XP values and per-emote
 * preview counts) as JSON in a local file under a fixed name. The constructor loads that file, or
 * starts an empty record when it does not exist. Callers compare it to the signed-in player with
 * IsCacheValid and call NewCache on a mismatch, which snapshots the current player data. Every
 * change to the emote counts writes the file again.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.IO;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics
{
	/// <summary>
	/// Cache for analytics, use for storing info that is not given by server.
	/// You can extends/add more
	/// </summary>
	public class HopeAnalyticsCache
	{
		//const string variables
		private const string cacheFile = "analytic_cache";

		//Classes
		public class CacheData
		{
			//Variables
			public string PlayerID;
			public int Level;
			public int NPCWeaponMasterXP;
			public int NPCBlacksmithXP;
			public Dictionary<string, int> EmotePreviewCountDict;

			public CacheData()
			{

			}
		}

		//Properties
		public CacheData Data { get; private set;}

		public HopeAnalyticsCache()
		{
			// Load assigns Data here, so the other members can read it straight after
			// construction.
			Load();
		}

		public bool IsCacheValid()
		{
			// A record created without a file has a null PlayerID, so it only matches a player
			// whose ID is also null.
			return Data.PlayerID == Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData.User.PlayerId;
		}

		public void NewCache()
		{
			PlayerData data = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.PlayerData;
			
			Data = new CacheData
			{
				PlayerID = data.User.PlayerId,
				Level = data.User.Level,
				NPCWeaponMasterXP = data.User.WeaponMasterNpcXp,
				NPCBlacksmithXP = data.User.BlacksmithNpcXp,
				EmotePreviewCountDict = new Dictionary<string, int>()
			};

			Save();
		}

		public void IncreaseEmotePreviewCount(string emoteID)
		{
			// A missing key reads as 0, so the first preview of an emote stores 1. The file is
			// rewritten on every call.
			Data.EmotePreviewCountDict[emoteID] = GetEmotePreviewCount(emoteID) + 1 ;
			Save();
		}

		public int GetEmotePreviewCount(string emoteID)
		{
			int count;

			if(!Data.EmotePreviewCountDict.TryGetValue(emoteID, out count)) {
				count = 0;
			}

			return count;
		}

		public void Save()
		{
			string cacheString = JsonConvert.SerializeObject(Data);
			FileWrapper.Save(cacheFile, cacheString);
		}

		private void Load()
		{
			if(FileWrapper.IsExist(cacheFile)) {
				string cache = FileWrapper.LoadAsString(cacheFile);
				Data = JsonConvert.DeserializeObject<CacheData>(cache);
			} else {
				Data = new CacheData();
			}

			// The record may have been made by the parameterless constructor or read from JSON
			// without the dictionary. Creating it here keeps the emote count methods from failing
			// on a null dictionary.
			if(Data.EmotePreviewCountDict == null) {
				Data.EmotePreviewCountDict = new Dictionary<string, int>();
			}
		}
	}
}
