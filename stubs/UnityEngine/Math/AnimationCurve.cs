// Stand-in for Unity's AnimationCurve and Keyframe: real Hermite evaluation between keys, clamped outside them.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, this stub has no inWeight, outWeight or weightedMode, so Evaluate
    /// treats every segment as an unweighted Hermite curve.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        [SerializeField]
        private float m_Time;
        [SerializeField]
        private float m_Value;
        [SerializeField]
        private float m_InTangent;
        [SerializeField]
        private float m_OutTangent;
        [SerializeField]
        private int m_TangentMode;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
            m_TangentMode = 0;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_TangentMode = 0;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
        public int tangentMode { get { return m_TangentMode; } set { m_TangentMode = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Curve.Clone(); }
            set { m_Curve = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        }

        public int length
        {
            get { return m_Curve.Length; }
        }

        public Keyframe this[int index]
        {
            get { return m_Curve[index]; }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>
        /// Before the first key and after the last, this stub always holds the end key's value.
        /// Unity instead follows the curve's preWrapMode and postWrapMode, which this stub lacks;
        /// their clamping default behaves as here.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0)
            {
                return 0f;
            }
            if (time <= m_Curve[0].time)
            {
                return m_Curve[0].value;
            }
            Keyframe last = m_Curve[m_Curve.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 0;
            while (m_Curve[i + 1].time < time)
            {
                i++;
            }
            Keyframe a = m_Curve[i];
            Keyframe b = m_Curve[i + 1];
            float dt = b.time - a.time;
            float t = (time - a.time) / dt;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float t2 = t * t;
            float t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
