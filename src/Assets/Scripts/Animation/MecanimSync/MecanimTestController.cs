/*
 * Runs a test in which modelA attacks every three seconds. About 0.3 s and one frame after each
 * attack, modelB is told to copy modelA's current Animator state through SyncAnimation.
 */
using System.Collections;
using UnityEngine;

public class MecanimTestController : MonoBehaviour
{
	public MecanimSync modelA;
	public MecanimSync modelB;

	private void Start ()
    {
        StartCoroutine(AutoAttack());
    }

    private IEnumerator AutoAttack()
    {
        modelA.Attack();
        while (true)
        {
            yield return new WaitForSeconds(3f);
            StartCoroutine(AttackRoutine());
        }
    }

    private IEnumerator AttackRoutine()
    {
        // Taken before the waits, so modelB begins roughly 0.3 s into the state instead of at its
        // start.
        float startTime = Time.time;
        modelA.Attack();
        yield return new WaitForSeconds(0.3f);
        yield return null;
        AnimatorStateInfo info = modelA.GetAnimatorStateInfo();
        modelB.SyncAnimation(info.shortNameHash, startTime, info.length, Time.time);
    }
}
