/*
 * Holds editor-authored visual effect settings for battle characters: per-event effect parameters,
 * and aura states looked up by status effect type. AuraData owns a list of AuraState assets and
 * builds a dictionary from it on the first read of AuraStatuesLookup, which later reads reuse.
 * Each AuraState carries colour, texture and curve values plus a list of prefab spawn settings.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    /// <summary>
    /// Serializable so Unity can edit it inline inside other assets. The curve defaults are
    /// straight ramps from (0,0) to (1,1), and ShakeCurve starts at 1 and eases down to 0.
    /// </summary>
    [System.Serializable]
    public class AnimationEffectEvent
    {

        public FXType fxType;
        public float Timing = 0.0f;
        public BuffSetType buffSet;
        public Color FillColor = new Color(0, 0, 0, 0);
        public Texture2D FXTexture;
        public bool isVerticalGradient;
        public int IndexOfGrad;
        public float TimeSpeed = 0;
        public AnimationCurve RimPow = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve RimBrightness = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve driverCurve = AnimationCurve.Linear(0, 0, 1, 1);

        public GameObject effect;
        public float effectScale = 1.0f;
        public bool InstantiateByElevation = false;
        public bool InstantiateOnTheGround = false;
        public bool isLocalRotation = false;
        public Vector3 effectWorldRotation;
        public Vector3 effectLocalRotation;

        public float trailDuration = 0.0f;
        public float loopDuration = 0.0f;
        public float durationAfterLoop = 0.0f;
        public bool AsChild = false;
        public bool DestroyWithAnimation = false;
        public AnimationCurve ShakeCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
        public float Speed = 22.0f;
        public float Magnitude = 1.0f;
        public float DistanceForce = 100.0f;
        public float RotationDamper = 2.0f;

        public FXTarget[] fxTargestList;
    }

    public class AuraData : ScriptableObject
    {
        [SerializeField]
        public AnimationWeaponSet WeaponSet;

        [SerializeField]
        public List<AuraState> States;

		/// <summary>
		/// Cache built lazily by AuraStatuesLookup; it stays null until the first read.
		/// </summary>
		private Dictionary<SerializableStatusEffectType, AuraState> lookup;

		public Dictionary<SerializableStatusEffectType, AuraState> AuraStatuesLookup
		{
			get
			{
				// The dictionary is built only once, so changes made to States afterwards are not
				// reflected in later reads.
				if (lookup == null)
				{
					this.lookup = new Dictionary<SerializableStatusEffectType, AuraState>(this.States.Count);

					for(int i = 0; i < States.Count; i++)
					{
						// When two states share an auraType, the first one in the list wins and
						// later duplicates are skipped, since Add would otherwise throw. An empty
						// States list yields an empty dictionary.
						if (lookup.ContainsKey(States[i].auraType))
						{
							continue;
						}

						lookup.Add(States[i].auraType, States[i]);
					}
				}

				return lookup;
			}
		}
	}

    public class AuraState : ScriptableObject
    {
        [SerializeField]
        public SerializableStatusEffectType auraType;

        [Space(10)]
        public BuffSetType buffSet;

        public Color FillColor = new Color(0, 0, 0, 0);
        public Texture2D FXTexture;
        public bool isVerticalGradient;
        public int IndexOfGrad;
        public float TimeSpeed = 0;
        public AnimationCurve RimPow = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve RimBrightness = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve driverCurve = AnimationCurve.Linear(0, 0, 1, 1);

        [Space(10)]
        [SerializeField] public List<AuraPrefabsSetting> auraPrefabsSetting;
    }

    [System.Serializable]
    public class AuraPrefabsSetting
    {
        public GameObject effect;
        public float effectScale = 1.0f;
        public Vector3 effectRotation;
        public FXTarget[] fxTargestList;
    }
}
