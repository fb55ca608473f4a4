// Stand-in for UIPanel (NGUI 2.x): the panel's clip range and alpha; it draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    // Centre (x, y) and size (z, w) of the clipped area, in the panel's space.
    public Vector4 clipRange;
    public float alpha = 1f;
}
