/*
 * Keeps Animator states matched across TrueSync peers. OnSyncedInput samples the base layer, works
 * out when the current state began, and sends the state hash, start time and length as synced
 * inputs. OnSyncedUpdate reads those values back on every peer except the owner and hands them to
 * SyncAnimation. SyncAnimation crossfades into that state at the point it should already have
 * reached. syncedState holds the last hash applied, so each new state is crossfaded into once.
 */
using UnityEngine;
using TrueSync;

public class MecanimSync : TrueSyncBehaviour {
    /// <summary>
    /// Input keys for the three synced values; the sending and reading sides must use the same
    /// keys.
    /// </summary>
    private const byte currentStateInput = 2;
    private const byte startTimeInput = 3;
    private const byte durationInput = 4;

    private Animator anim;
    /// <summary>
    /// Starts at 0, so a state whose hash is 0 would be skipped as already applied.
    /// </summary>
    private int syncedState = 0;
	private int state;
	private FP startTime;
	private FP duration;
	/// <summary>
	/// Crossfade length in seconds; the default is one fifth.
	/// </summary>
	public FP crossfadeDuration = FP.One / 5;


	private void Awake()
	{
        anim = GetComponent<Animator>();
    }

    [System.Obsolete]
    public void Attack()
    {
        anim.SetTrigger("Trigger_Medium_Attack");
    }

	public override void OnSyncedInput()
	{
        AnimatorStateInfo info = GetAnimatorStateInfo();
        FP currentTime = TrueSyncManager.Time;
		state = info.shortNameHash;
		duration = info.length;
		// Back-dates the start from the fraction already played. For example, length 2 and
		// normalizedTime 0.5 at time 10 give a start of 9. A result below zero is clamped to 0.
		startTime = currentTime - duration * info.normalizedTime;
        if (startTime < 0)
        {
            startTime = 0;
        }

        TrueSyncInput.SetInt(currentStateInput, state);
        TrueSyncInput.SetFP(startTimeInput, startTime);
        TrueSyncInput.SetFP(durationInput, duration);
    }

    public override void OnSyncedUpdate()
    {
        // The owner already plays its own animation, so only remote copies are driven from the
        // inputs.
        if (PhotonNetwork.player.ID == owner.Id)
        {
            return;
        }

        state = TrueSyncInput.GetInt(currentStateInput);
        startTime = TrueSyncInput.GetFP(startTimeInput);
        duration = TrueSyncInput.GetFP(durationInput);

        if (SyncAnimation(state, startTime, duration, TrueSyncManager.Time.AsFloat()))
        {
            Debug.Log($"MecanimSync.OnSyncedUpdate, {owner.Id}, state: {state}, startTime: {startTime}, duration: {duration}");
        }
    }

    public AnimatorStateInfo GetAnimatorStateInfo()
    {
        return anim.GetCurrentAnimatorStateInfo(0);
    }

    public bool SyncAnimation(int stateHash, FP startTime, FP totalDuration, FP currentTime)
    {
        FP diffTime = (currentTime - startTime);

        // Skips the state when it is the last one applied, or when it would already have finished.
        // For example, start 9 and duration 2 at time 12 give diff 3 >= 2, so nothing happens.
        if (syncedState == stateHash || diffTime >= totalDuration)
        {	
            return false;
        }

        // Resumes at the elapsed fraction, so diff 1 of duration 2 starts the crossfade at 0.5.
        FP normalizeTime = diffTime / totalDuration;
        anim.CrossFade(stateHash, crossfadeDuration.AsFloat(), 0, normalizeTime.AsFloat());
        syncedState = stateHash;

        return true;
    }
}
