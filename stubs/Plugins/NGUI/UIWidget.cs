// Stand-in for UIWidget (NGUI 2.x, with the studio's theme additions): a widget's colour, depth, pivot and
// size. It holds state and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public Color color = Color.white;
    public Pivot pivot = Pivot.Center;
    public int depth;

    // The studio's additions: offsets of the widget per faction theme, from its unthemed position.
    public Dictionary<string, Vector2> m_themePositionOffsets;
    private Vector2 m_positionNoThemeOffset;
    private bool m_positionKept;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    // Offset of the widget's top-left corner from its pivot, in widget sizes (x right, y up).
    public Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2(-0.5f * (p % 3), 0.5f * (p / 3));
        }
    }

    // The widget's size before its transform's scale; NGUI 2.x sizes widgets by localScale.
    public virtual Vector2 relativeSize
    {
        get { return Vector2.one; }
    }

    // Kept at the first ask, before any theme offset has moved the widget.
    public Vector2 positionNoThemeOffset
    {
        get
        {
            if (!m_positionKept)
            {
                m_positionNoThemeOffset = transform.localPosition;
                m_positionKept = true;
            }
            return m_positionNoThemeOffset;
        }
    }

    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
    }
}
