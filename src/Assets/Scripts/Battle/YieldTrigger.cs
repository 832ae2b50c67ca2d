/*
 * Coroutine wait object that stays pending until Finish or FinishWithPayload is called or its
 * deadline passes, in which case Timeouted is set. Reset must run before each wait: it clears the
 * flags and payload and sets the deadline in unscaled time, so Time.timeScale changes do not
 * stretch it.
 */
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class YieldTrigger : CustomYieldInstruction
    {
        public bool Timeouted { get; private set; }
        public object Payload => payload;

        private float waitUntilTime;
        private bool done;
        private object payload;

        public YieldTrigger()
        {
        }
        
        public void Reset(float timeout = float.MaxValue)
        {
            Timeouted = false;
            waitUntilTime = Time.unscaledTime + timeout;
            done = false;
            payload = null;
        }

        public void Finish()
        {
            done = true;
        }

        public void FinishWithPayload(object data)
        {
            payload = data;
            Finish();
        }

        public override bool keepWaiting
        {
            get
            {
                // The deadline is checked first, so a trigger finished after its deadline still
                // reports a timeout; with the default float.MaxValue the deadline is never passed.
                if (Time.unscaledTime > waitUntilTime)
                {
                    Timeouted = true;
                    return false;
                }
                return !done;
            }
        }
    }
}
