// Stand-in for UIDragObject (NGUI 2.x): moves its target with the drags it is sent (the interface is laid out
// in screen pixels, so a drag's delta moves the target by as many pixels).
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
    public Transform target;

    private void OnDrag(Vector2 delta)
    {
        if (enabled && target != null)
            target.localPosition += new Vector3(delta.x, delta.y, 0f);
    }
}
