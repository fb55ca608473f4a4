// Stand-in for Unity's yield instructions (Unity engine): Coroutine, WaitForSeconds (game time),
// WaitForEndOfFrame, WaitForFixedUpdate and AsyncOperation, all stepped by the frame loop (Engine).
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_waitingOn;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_isDone;

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            // This is only 0 or 1 here; Unity reports the fraction loaded while the load runs.
            get { return m_isDone ? 1f : 0f; }
        }

        public bool allowSceneActivation = true;
    }
}
