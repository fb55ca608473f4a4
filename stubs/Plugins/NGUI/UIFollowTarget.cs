// Stand-in for UIFollowTarget (NGUI 2.x): keeps a UI object over a target in the game world: the target's
// point on the game camera's screen, in the UI's pixels from the screen centre.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;

    private void Update()
    {
        if (target == null || gameCamera == null)
            return;
        Vector3 p = gameCamera.WorldToScreenPoint(target.position);
        transform.localPosition = new Vector3(p.x - Screen.width * 0.5f, p.y - Screen.height * 0.5f, 0f);
    }
}
