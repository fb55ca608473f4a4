// Stand-in for UITweener (NGUI 2.x): the base of the tweens. Runs its factor from 0 to 1 over `duration`
// seconds of real time (Once, Loop or PingPong); a Once tween then stops and sends callWhenFinished to
// eventReceiver.
using UnityEngine;

public abstract class UITweener : IgnoreTimeScale
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    private float m_factor;
    private float m_direction = 1f;

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.style = Style.Once;
        comp.m_factor = 0f;
        comp.m_direction = 1f;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }

    protected virtual void Update()
    {
        float delta = UpdateRealTimeDelta();
        m_factor += m_direction * (duration > 0f ? delta / duration : 1f);
        bool finished = false;
        if (style == Style.Loop)
        {
            if (m_factor > 1f)
                m_factor -= Mathf.Floor(m_factor);
        }
        else if (style == Style.PingPong)
        {
            if (m_factor > 1f)
            {
                m_factor = 2f - m_factor;
                m_direction = -1f;
            }
            else if (m_factor < 0f)
            {
                m_factor = -m_factor;
                m_direction = 1f;
            }
        }
        else if (m_factor >= 1f)
        {
            m_factor = 1f;
            finished = true;
        }
        // The raw linear factor goes straight to OnUpdate. NGUI's UITweener first shapes it
        // through its method and animationCurve, which this stub lacks.
        OnUpdate(m_factor);
        if (finished)
        {
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected abstract void OnUpdate(float factor);
}
