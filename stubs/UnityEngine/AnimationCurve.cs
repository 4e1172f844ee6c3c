// Stand-in for the Unity engine (written from the game's calls): AnimationCurve and Keyframe, evaluated
// as Unity does (cubic Hermite between keys using their tangents, clamped outside the keys).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Keyframe also carries tangent weights; without them, every segment here is evaluated
    /// as an unweighted Hermite curve.
    /// </summary>
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    /// <summary>Serialized as {"m_Curve":[{"m_Time":..,"m_Value":..,"m_InTangent":..,"m_OutTangent":..}, ...]} (keys sorted by time).</summary>
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve;

        public AnimationCurve() { m_Curve = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_Curve = (Keyframe[])keys.Clone(); }

        public Keyframe[] keys { get { return (Keyframe[])m_Curve.Clone(); } set { m_Curve = (Keyframe[])value.Clone(); } }
        public int length { get { return m_Curve.Length; } }
        public Keyframe this[int index] { get { return m_Curve[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Length && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Length && m_Curve[i].time == key.time) return -1;
            Keyframe[] keys = new Keyframe[m_Curve.Length + 1];
            Array.Copy(m_Curve, 0, keys, 0, i);
            keys[i] = key;
            Array.Copy(m_Curve, i, keys, i + 1, m_Curve.Length - i);
            m_Curve = keys;
            return i;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k.Length == 0) return 0f;
            // Unity lets preWrapMode and postWrapMode loop or ping-pong the curve; this stub has
            // no wrap modes and always clamps to the end keys.
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }
}
