// Stand-in for UnityEngine.AnimationCurve (Unity engine): keys in time order, evaluated by Hermite
// interpolation with the keys' tangents, clamped to the first and last key.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Evaluate blends the first key at or after the time with the one before; an infinite tangent,
    /// a step in Unity, enters the sum unchanged here.
    /// </summary>
    [Serializable]
    public sealed class AnimationCurve
    {
        private Keyframe[] m_keys;

        public AnimationCurve()
        {
            m_keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return (Keyframe[])m_keys.Clone(); }
            set
            {
                m_keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            if (m_keys.Length == 0)
            {
                return 0f;
            }
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            Keyframe last = m_keys[m_keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (m_keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = m_keys[i - 1];
            Keyframe k1 = m_keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            float t = (time - k0.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value
                + (t3 - 2f * t2 + t) * k0.outTangent * dt
                + (-2f * t3 + 3f * t2) * k1.value
                + (t3 - t2) * k1.inTangent * dt;
        }
    }
}
