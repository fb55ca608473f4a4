// Stand-in for UIStretch (NGUI 2.x, with the studio's theme name): the size to stretch to, relative to the
// screen; it stretches nothing, as with NGUI's default style (none).
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;

    // The studio's addition: the faction theme in use.
    public string currentTheme = "";
}
