// Stand-in for UILabel (NGUI 2.x, with the studio's additions): a text widget holding its text and line width.
// Player prints `text` to show the screen.
using UnityEngine;

public class UILabel : UIWidget
{
    public string text = "";
    public int lineWidth;

    // The studio's additions: theme colouring, and a label moved up by `moveBy`.
    public bool m_bUseThemeColouring;
    public bool m_bMoveUp;
    public int moveBy;
}
