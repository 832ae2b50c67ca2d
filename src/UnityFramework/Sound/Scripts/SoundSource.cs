/*
 * A scene component that plays sounds through SoundManager, either unpositioned or at itself, and
 * remembers the play IDs it started so it can stop them. From Awake it listens to
 * SoundManager.SoundEnded to forget finished IDs, and on destroy it unsubscribes and optionally
 * stops everything it still plays. It also keeps a pool of AudioSource components on its
 * GameObject and draws its distance as a gizmo sphere.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;

#region namespace
namespace TaltaTix.Sound
{
#endregion // namespace

#region classes
public class SoundSource : MonoBehaviour
{
	/// <summary>
	/// Created on first request; returned sources are handed out again before a new component is
	/// added.
	/// </summary>
	private Queue<AudioSource> unitySourcePool;

	[SerializeField] private bool is2D;
	[SerializeField] private bool stopAllOnDestroy;
	[SerializeField] private bool isStopFading;
	[SerializeField] private float stopFadingTime;
	[SerializeField] private float distance = 1;
	private Transform selfTransform;

	private HashSet<int> playingSounds = new HashSet<int>();

	public AudioSource GetAvailableUnityAudioSource()
	{
		if (this.unitySourcePool == null)
		{
			this.unitySourcePool = new Queue<AudioSource>();
		}

		AudioSource source;
		if (this.unitySourcePool.Count > 0)
		{
			source = this.unitySourcePool.Dequeue();
		}
		else
		{
			source = this.gameObject.AddComponent<AudioSource>();
		}

		return source;
	}

	public void ReturnUnityAudioSource(AudioSource unitySource)
	{
		// Assumes GetAvailableUnityAudioSource ran first, as the queue is created there.
		this.unitySourcePool.Enqueue(unitySource);
	}

	#region OnDrawGizmosSelected

	private void OnDrawGizmos()
	{
		DrawGizmos(Color.gray);
	}

	private void OnDrawGizmosSelected()
	{
		DrawGizmos(Color.green);
	}

	private void DrawGizmos(Color color)
	{
		Gizmos.color = color;
		Gizmos.DrawWireSphere(this.transform.position, this.distance);
	}

	#endregion // OnDrawGizmosSelected

	#region properties

	public float Distance
	{
		get { return this.distance; }
	}

	public virtual Vector3 GetPosition()
	{
		// selfTransform is set in Awake, so this needs Awake to have run.
		return selfTransform.position;
	}

	#endregion // properties

	#region methods

	public int Play(SoundReference sound, bool isLoop)
	{
		int playID = int.MinValue;
		if (is2D)
		{
			playID = SoundManager.Instance.Play(sound, isLoop);
		}
		else
		{
			playID = SoundManager.Instance.PlayAt(sound, isLoop, this);
		}
		// int.MinValue marks a play SoundManager refused, so only started IDs are tracked.
		if (playID != int.MinValue)
		{
			this.playingSounds.Add(playID);
		}
		return playID;
	}

	public int Play(string soundPath, bool isLoop)
	{
		var sound = ResourceManager.Instance.LoadAsset<SoundReference>(soundPath);
		return Play(sound, isLoop);
	}

	public void Stop(int playID)
	{
		// The assertion does not block the stop, which uses this source's fade settings.
		Debug.Assert(this.playingSounds.Contains(playID), string.Format("stopping playID({0}) is not playing in this source", playID));
		SoundManager.Instance.Stop(playID, isStopFading, stopFadingTime);
	}

	public void StopAll()
	{
		// Iterates a copy, since OnSoundEnded removes entries from the set.
		foreach (var playingSound in playingSounds.ToArray())
		{
			SoundManager.Instance.Stop(playingSound, isStopFading, stopFadingTime);
		}
	}

	#endregion // methods

	#region monobehaviour

	protected virtual void Awake()
	{
		this.selfTransform = base.transform;
		SoundManager.Instance.SoundEnded += OnSoundEnded;
	}

	private void OnDestroy()
	{
		if (!SoundManager.HasInstance)
		{
			return;
		}

		SoundManager.Instance.SoundEnded -= OnSoundEnded;
		if (stopAllOnDestroy)
		{
			StopAll();
		}
	}

	#endregion // monobehaviour

	#region internal event

	private void OnSoundEnded(int playID)
	{
		// Called for every sound's end, not only this source's; removing an untracked ID has no
		// effect.
		this.playingSounds.Remove(playID);
	}

	#endregion // internal event
}
#endregion // classes
#region namespace
}
#endregion // namespace
