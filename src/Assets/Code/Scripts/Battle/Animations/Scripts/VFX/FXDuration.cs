/*
 * Controls how long a spawned particle effect lives. It counts up to loopDuration, then turns off
 * looping on its child particle systems and schedules destruction after durationAfterLoop, so a
 * loopDuration of 0 ends the loop at the next physics step. With isUndergrand set before Start,
 * the object detaches from its parent and follows the parent's x and z at ground height.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TaltaTix.Hope.Battle
{
    public class FXDuration : MonoBehaviour
    {
        public float loopDuration;
        public float durationAfterLoop = 3;
        [HideInInspector] public List<ParticleSystem> FXlist;
        private float elapsed = 0;
        public bool isUndergrand = false;
        Transform parentTransform;
        bool IsEnabled = true;

        void Start()
        {
            foreach (var item in GetComponentsInChildren<ParticleSystem>())
            {
                FXlist.Add(item);
            }

            if (isUndergrand)
            {
                parentTransform = transform.parent.transform;
                transform.parent = null;
            }
        }

        void FixedUpdate()
        {
            if(isUndergrand)
                transform.position = new Vector3(parentTransform.position.x, 0, parentTransform.position.z);
            
            if(elapsed < loopDuration)
            {
                // Time.deltaTime read inside FixedUpdate returns the fixed step.
                elapsed += Time.deltaTime;
            }
            else
            {
                if (IsEnabled)
                {
                    IsEnabled = false;

                    foreach (var fx in FXlist)
                    {
                        var fxSystem = fx.main;
                        fxSystem.loop = false;
                    }
                }

                Destroy(gameObject, durationAfterLoop);
            }
        }
    }
}
