// Stand-in for UICamera (NGUI 2.x): the UI's event camera; which layers take its events, and the object
// under the pointer (set by whatever feeds it touches; null when the pointer is over no UI).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;

    public LayerMask eventReceiverMask = -1;
}
