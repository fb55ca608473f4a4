// Stand-in for UIDragObject (NGUI 2.x): moves its target with the drags it is sent (the interface is laid out
// in screen pixels, so a drag's delta moves the target by as many pixels); a press stops the target's spring.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;

    private void OnPress(bool pressed)
    {
        if (enabled && pressed && target != null)
        {
            SpringPosition sp = target.GetComponent<SpringPosition>();
            if (sp != null)
                sp.enabled = false;
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (enabled && target != null)
            target.localPosition += new Vector3(delta.x, delta.y, 0f);
    }
}
