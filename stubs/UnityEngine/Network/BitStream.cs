// Stand-in for UnityEngine.BitStream (Unity 4 legacy networking): the values a script's
// OnSerializeNetworkView writes, in order, and reads back in the same order. With no peers, no state is
// ever synchronised, so nothing here makes one.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class BitStream
    {
        private readonly List<object> m_values;
        private readonly bool m_isWriting;
        private int m_next;

        internal BitStream(List<object> values, bool isWriting)
        {
            m_values = values;
            m_isWriting = isWriting;
        }

        public bool isWriting
        {
            get { return m_isWriting; }
        }

        public bool isReading
        {
            get { return !m_isWriting; }
        }

        public void Serialize(ref bool value)
        {
            Pass(ref value);
        }

        public void Serialize(ref float value)
        {
            Pass(ref value);
        }

        public void Serialize(ref Vector3 value)
        {
            Pass(ref value);
        }

        private void Pass<T>(ref T value)
        {
            if (m_isWriting)
                m_values.Add(value);
            else
                value = (T)m_values[m_next++];
        }
    }
}
