// Stand-in for UIDraggablePanel (NGUI 2.x): moves its panel's content; the clip range moves the other way,
// so the same part of the content stays in view.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
    // The directions the content may move in, and how far one turn of the scroll wheel moves it.
    public Vector3 scale = Vector3.one;
    public float scrollWheelFactor;

    private Vector3 m_startPosition;
    private bool m_started;

    public UIPanel panel
    {
        get
        {
            UIPanel p = GetComponent<UIPanel>();
            if (p == null)
                p = gameObject.AddComponent<UIPanel>();
            return p;
        }
    }

    // Back to where the content started.
    public void ResetPosition()
    {
        KeepStart();
        MoveRelative(m_startPosition - transform.localPosition);
    }

    // One turn of the scroll wheel: moves the content by delta times the wheel factor.
    public void Scroll(float delta)
    {
        KeepStart();
        MoveRelative(scale * (delta * scrollWheelFactor));
    }

    private void Start()
    {
        KeepStart();
    }

    private void KeepStart()
    {
        if (!m_started)
        {
            m_startPosition = transform.localPosition;
            m_started = true;
        }
    }

    private void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        Vector4 clip = p.clipRange;
        clip.x -= relative.x;
        clip.y -= relative.y;
        p.clipRange = clip;
    }
}
