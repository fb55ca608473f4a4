// Stand-in for UIRoot (NGUI 2.x): the root of a UI, sized automatically: one UI unit a screen pixel.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public float pixelSizeAdjustment
    {
        get { return 1f; }
    }
}
