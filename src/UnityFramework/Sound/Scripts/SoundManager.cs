/*
 * Plays sounds through a SoundPlayer backend and tracks the active play IDs of each sound type, so
 * per-type clip limits and type or group stops work. Init must run first: it stores the config,
 * builds the lookups and creates a UnitySoundPlayer whose end reports reach OnSoundEnded. Every
 * public play path ends in the private Play, which applies the type's MaxClipMode, passes a new
 * play ID to the player and records it; OnSoundEnded removes it again. Group volumes read as 1
 * until set, and each change raises VolumeChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Sound.Config;
using TaltaTix.Sound.Players;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;

#region namespace
namespace TaltaTix.Sound
{
#endregion //namespace

#region TaltaTix.Sound classes

public class SoundManager : Singleton<SoundManager>
{
	private const float defaultVolume = 1;
	public event Action VolumeChanged;
	public event Action<int> SoundEnded;

	#region properties
	public SoundConfig Config {
		get;
		private set;
	}

	public IEnumerable<SoundTypeID> SoundTypeIDs {
		get { return this.typeLookup.Keys; }
	}
	#endregion //properties

	private SoundPlayer player;

	#region private variables
	private Dictionary<SoundGroupID, float> groupVolumeDict;

	private Dictionary<SoundGroupID, SoundGroup> groupLookup;
	private Dictionary<SoundTypeID, SoundType> typeLookup;
	private Dictionary<SoundTypeID, SoundGroup> typeGroupLookup;

	/// <summary>
	/// Play IDs still playing per type, oldest first since IDs are appended in increasing order;
	/// each configured type starts with a null list.
	/// </summary>
	private Dictionary<SoundTypeID, List<int>> typePlayingLookup;
	/// <summary>
	/// Maps each issued play ID to its type; entries are only ever added, so an ended sound's ID
	/// still resolves.
	/// </summary>
	private Dictionary<int, SoundTypeID> playingTypeLookup;

	private int nextPlayID;
	#endregion //private variables

	public void Init(SoundConfig config)
	{
		Config = config;
		groupVolumeDict = new Dictionary<SoundGroupID, float>();

		InitLookup();

		player = new UnitySoundPlayer(this);
		player.SoundEnded += OnSoundEnded;
	}

	public void SetVolume(SoundGroupID groupID, float volume)
	{
		// Only a real change is stored and announced; setting an unset group to 1 does nothing,
		// because it already reads as 1.
		if (GetVolume(groupID) != volume)
		{
			groupVolumeDict[groupID] = volume;
			if (VolumeChanged != null)
			{
				VolumeChanged();
			}
		}
	}

	public float GetVolume(SoundGroupID groupID)
	{
		float volume;
		if (!groupVolumeDict.TryGetValue(groupID, out volume))
		{
			volume = defaultVolume;
		}
		return volume;
	}

	public float GetVolume(SoundTypeID typeID)
	{
		var groupID = GetSoundGroupID(typeID);
		return GetVolume(groupID);
	}

	public SoundType GetSoundType(SoundTypeID typeID)
	{
		SoundType type;
		if (!typeLookup.TryGetValue(typeID, out type))
		{
			// Logs instead of throwing, so a type missing from the config yields null.
			Debug.LogAssertionFormat("SoundType not included in config: {0}", typeID.ID);
		}
		return type;
	}

	public SoundGroup GetSoundGroup(SoundTypeID typeID)
	{
		SoundGroup group;
		if (!typeGroupLookup.TryGetValue(typeID, out group))
		{
			Debug.LogAssertionFormat("SoundType not included in config: {0}", typeID.ID);
		}
		return group;
	}

	/// <summary>
	/// The public overloads differ only in how the sound is obtained and whether a source is
	/// passed; each runs the private Play inside SafeInvoke with 0 as the second argument.
	/// </summary>
	public int Play(SoundReference sound, bool isLoop = false, float volumeMultiplier = 1)
	{
		return SafeInvoke.InvokeWithResult(
			() => Play(sound, isLoop, volumeMultiplier, null), 0);
	}

	public int Play(string soundPath, bool isLoop = false, float volumeMultiplier = 1)
	{
		return SafeInvoke.InvokeWithResult(() =>
		{
			var sound = ResourceManager.Instance.LoadAsset<SoundReference>(soundPath);
			return Play(sound, isLoop, volumeMultiplier, null);
		}, 0);
	}

	public int PlayAt(SoundReference sound, bool isLoop, SoundSource source, float volumeMultiplier = 1)
	{
		return SafeInvoke.InvokeWithResult(
			() => Play(sound, isLoop, volumeMultiplier, source), 0);
	}

	public void StopAll()
	{
		foreach (var typeID in SoundTypeIDs)
		{
			this.Stop(typeID);
		}
	}

	public void Stop(SoundGroupID groupID, bool isFadeOut = false, float fadingTime = 0)
	{
		var group = GetSoundGroup(groupID);
		if (group != null)
		{
			foreach (var type in group.Types)
			{
				this.Stop(type.TypeID, isFadeOut, fadingTime);
			}
		}
	}

	public void Stop(SoundTypeID typeID, bool isFadeOut = false, float fadingTime = 0)
	{
		List<int> playIDs;
		if (typePlayingLookup.TryGetValue(typeID, out playIDs) && playIDs != null)
		{
			// Iterates a copy so that removals made while stopping, for example by OnSoundEnded,
			// cannot break the enumeration.
			foreach (int playID in playIDs.ToArray())
			{
				this.Stop(playID, isFadeOut, fadingTime);
			}
		}
	}

	public void Stop(int playID, bool isFadeOut = false, float fadingTime = 0)
	{
		// Leaves the playing lists alone; an ID is removed only when the player reports that the
		// sound ended.
		SafeInvoke.Invoke(() => player.Stop(playID, isFadeOut, fadingTime));
	}

	public void FadeVolume(int playID, float volumeMultiplier, float time, Action callback = null)
	{
		player.FadeVolume(playID, volumeMultiplier, time, callback);
	}

	public SoundTypeID GetSoundTypeIDByPlayID(int playID)
	{
		if (!this.playingTypeLookup.ContainsKey(playID))
		{
			return null;
		}
		return this.playingTypeLookup[playID];
	}

	private int Play(
		SoundReference sound,
		bool isLoop,
		float volumeMultiplier,
		SoundSource source)
	{
		// The type must be in the config, or the indexer throws KeyNotFoundException; the null
		// placeholder from InitLookup is swapped for a real list here.
		if (this.typePlayingLookup[sound.SoundTypeID] == null)
		{
			this.typePlayingLookup[sound.SoundTypeID] = new List<int>();
		}
		var playingList = this.typePlayingLookup[sound.SoundTypeID];

		var type = this.GetSoundType(sound.SoundTypeID);

		var canPlay = true;
		// At the type's limit, StopOldest stops the first listed ID and StopLatest the last, then
		// the new sound still plays; DontPlay refuses it. Example: MaxClips 2 with [4, 7] playing,
		// StopOldest stops 4. The stopped ID stays listed until its end is reported.
		if (playingList.Count >= type.MaxClips)
		{
			switch (type.MaxClipMode)
			{
				case MaxClipMode.StopOldest:
					player.Stop(playingList[0], false, 0);
					break;
				case MaxClipMode.StopLatest:
					player.Stop(playingList[playingList.Count - 1], false, 0);
					break;
				case MaxClipMode.DontPlay:
					canPlay = false;
					break;
			}
		}

		// int.MinValue is returned when the play is refused; SoundSource checks for it.
		var playID = int.MinValue;
		if (canPlay)
		{
			playID = this.nextPlayID;

			// The call's multiplier is scaled by the asset's own: 0.5 times 0.8 plays at 0.4.
			volumeMultiplier *= sound.VolumeMultiplier;

			if (source != null)
			{
				player.PlayAt(sound, isLoop, volumeMultiplier, playID, source);
			}
			else
			{
				player.Play(sound, isLoop, volumeMultiplier, playID);
			}

			playingList.Add(playID);
			this.playingTypeLookup[playID] = type.TypeID;

			nextPlayID++;
		}
		return playID;
	}

	private void InitLookup()
	{
		groupLookup = new Dictionary<SoundGroupID, SoundGroup>();
		typeLookup = new Dictionary<SoundTypeID, SoundType>();
		typeGroupLookup = new Dictionary<SoundTypeID, SoundGroup>();
		typePlayingLookup = new Dictionary<SoundTypeID, List<int>>();
		playingTypeLookup = new Dictionary<int, SoundTypeID>();

		// Groups and types with a null ID are skipped; a repeated ID overwrites the earlier entry
		// in each lookup.
		foreach (var group in Config.Groups)
		{
			if (group.GroupID == null)
			{
				continue;
			}
			groupLookup[group.GroupID] = group;

			foreach (var type in group.Types)
			{
				if (type.TypeID == null)
				{
					continue;
				}
				typeLookup[type.TypeID] = type;
				typeGroupLookup[type.TypeID] = group;
				typePlayingLookup[type.TypeID] = null;
			}
		}
	}

	private SoundGroupID GetSoundGroupID(SoundTypeID typeID)
	{
		var group = GetSoundGroup(typeID);
		return group == null ? null : group.GroupID;
	}

	private SoundGroup GetSoundGroup(SoundGroupID groupID)
	{
		SoundGroup group;
		if (!groupLookup.TryGetValue(groupID, out group))
		{
			Debug.LogAssertionFormat("SoundGroup not included in config: {0}", groupID.ID);
		}
		return group;
	}

	#region internal events

	private void OnSoundEnded(int playID)
	{
		SoundTypeID typeID;
		if (playingTypeLookup.TryGetValue(playID, out typeID))
		{
			var playingList = this.typePlayingLookup[typeID];

			var removed = playingList.Remove(playID);
			Debug.Assert(removed, "OnSoundEnded, invalid playing state");

			if (SoundEnded != null)
			{
				SoundEnded(playID);
			}
		}
		else
		{
			Debug.LogAssertion(string.Format("OnSoundEnded, invalid playID: {0}", playID));
		}
	}

	#endregion //internal events

}

#endregion //TaltaTix.Sound classes

/// <summary>
/// Base for the backend that plays audio; the manager chooses each play ID, and the backend reports
/// a finished sound through RaiseSoundEnded with that ID, which reaches the manager's OnSoundEnded.
/// </summary>
public abstract class SoundPlayer
{
	protected SoundManager Manager;

	public SoundPlayer(SoundManager manager)
	{
		Manager = manager;
		Manager.VolumeChanged += this.OnVolumeChanged;
	}

	public abstract void Play(SoundReference sound, bool isLoop, float volumeMultiplier, int playID);

	public abstract void PlayAt(SoundReference sound, bool isLoop, float volumeMultiplier, int playID, SoundSource source);

	public abstract void Stop(int playID, bool isFadeOut, float fadingTime);

	public abstract void FadeVolume(int playID, float volumeMultiplier, float time, Action callback);

	protected abstract void OnVolumeChanged();

	public event Action<int> SoundEnded;
	protected void RaiseSoundEnded(int playID)
	{
		if (SoundEnded == null)
		{
			return;
		}
		SoundEnded(playID);
	}
}


#region namespace
}
#endregion //namespace
