// Stand-in for IgnoreTimeScale (NGUI 2.x): a behaviour that measures real (unscaled) time between its updates.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    private float m_lastTime = -1f;
    private float m_delta;

    public float realTimeDelta
    {
        get { return m_delta; }
    }

    protected virtual void OnEnable()
    {
        m_lastTime = Time.realtimeSinceStartup;
        m_delta = 0f;
    }

    // Real time since the last call (or since enabled), and keeps it as realTimeDelta.
    protected float UpdateRealTimeDelta()
    {
        float now = Time.realtimeSinceStartup;
        m_delta = m_lastTime < 0f ? 0f : Mathf.Max(0f, now - m_lastTime);
        m_lastTime = now;
        return m_delta;
    }
}
