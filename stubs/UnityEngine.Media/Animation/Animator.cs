// Stand-in for Unity's Animator and AnimatorStateInfo: headless, one layer, no state graph and no poses. It keeps
// the parameters it is given, the state last played (Play / CrossFade) and that state's normalized time, which
// advances with Update(dt), or each frame by Time.deltaTime * speed while enabled and active. A state lasts as
// long as its clip in the controller (a blank clip lasts 0 s, so it ends at the first step of time).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Headless;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int shortHash;
        internal int fullHash;
        internal float normalized;
        internal float lengthValue;

        public int shortNameHash
        {
            get { return shortHash; }
        }

        public int fullPathHash
        {
            get { return fullHash; }
        }

        public float normalizedTime
        {
            get { return normalized; }
        }

        public float length
        {
            get { return lengthValue; }
        }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortHash || hash == fullHash;
        }
    }

    public class Animator : Behaviour, IEngineBehaviour
    {
        private const string BaseLayer = "Base Layer.";
        private static readonly Dictionary<int, string> knownNames = new Dictionary<int, string>();
        private static readonly uint[] crcTable = BuildCrcTable();

        [SerializeField] private RuntimeAnimatorController controller;
        [SerializeField] private Avatar avatarValue;
        [SerializeField] private bool rootMotion;
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private AnimatorStateInfo state;
        private bool hasState;
        private float transitionLeft;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                hasState = false;
                transitionLeft = 0f;
            }
        }

        public Avatar avatar
        {
            get { return avatarValue; }
        }

        public bool applyRootMotion
        {
            get { return rootMotion; }
            set { rootMotion = value; }
        }

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            name = name ?? string.Empty;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)~crc;
            lock (knownNames)
            {
                // Unlike Unity, which only hashes the name, this stub also records each name under
                // its hash, so that EnterState can turn a hash back into a state name and find
                // that state's clip. A hash that never came from here gives a state with no clip
                // and a length of 0.
                knownNames[hash] = name;
            }
            return hash;
        }

        private static uint[] BuildCrcTable()
        {
            uint[] table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            // A trigger stays set until ResetTrigger, because with no state graph nothing consumes
            // it; in Unity, a transition that uses a trigger resets it.
            bools[id] = true;
        }

        public void ResetTrigger(int id)
        {
            bools[id] = false;
        }

        public void SetBool(string name, bool value)
        {
            bools[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(StringToHash(name), out bool value) && value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer is ignored and the state changes at once. In Unity,
            // GetCurrentAnimatorStateInfo still reports the old state until the Animator next
            // updates.
            EnterState(stateNameHash, normalizedTime, 0f);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset)
        {
            EnterState(stateHashName, normalizedTimeOffset, 0f);
            transitionLeft = Math.Max(0f, normalizedTransitionDuration) * state.lengthValue;
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
        {
            EnterState(StringToHash(stateName), 0f, Math.Max(0f, fixedTransitionDuration));
        }

        public bool IsInTransition(int layerIndex)
        {
            return transitionLeft > 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return state;
        }

        public void Update(float deltaTime)
        {
            EnsureState();
            float step = deltaTime * speed;
            if (step <= 0f)
            {
                return;
            }
            transitionLeft = Math.Max(0f, transitionLeft - step);
            state.normalized = state.lengthValue > 0f
                ? state.normalized + step / state.lengthValue
                : Math.Max(state.normalized, 1f);
        }

        void IEngineBehaviour.OnEngineUpdate()
        {
            Update(Time.deltaTime);
        }

        private void EnsureState()
        {
            if (!hasState)
            {
                EnterState(StringToHash(BaseLayer + (controller == null ? string.Empty : controller.DefaultStateName)), 0f, 0f);
            }
        }

        private void EnterState(int hash, float normalizedTime, float transition)
        {
            string name;
            lock (knownNames)
            {
                knownNames.TryGetValue(hash, out name);
            }
            string shortName = name;
            if (name != null && name.StartsWith(BaseLayer, StringComparison.Ordinal))
            {
                shortName = name.Substring(BaseLayer.Length);
            }
            bool same = hasState && (hash == state.shortHash || hash == state.fullHash);
            AnimationClip clip = controller == null || shortName == null ? null : controller.ClipForState(shortName);
            state.shortHash = shortName == null ? hash : StringToHash(shortName);
            state.fullHash = shortName == null ? hash : StringToHash(BaseLayer + shortName);
            state.lengthValue = clip == null ? 0f : clip.length;
            if (!float.IsNegativeInfinity(normalizedTime))
            {
                state.normalized = normalizedTime;
            }
            else if (!same)
            {
                state.normalized = 0f;
            }
            hasState = true;
            transitionLeft = transition;
        }
    }
}
