// Stand-in for UIButton (NGUI 2.x): a button that can be enabled (its collider takes touches) or disabled,
// and colours its widget with defaultColor or disabledColor accordingly.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Color defaultColor = Color.white;
    public Color disabledColor = Color.grey;

    public bool isEnabled
    {
        get
        {
            Collider c = collider;
            return c != null && c.enabled;
        }
        set
        {
            Collider c = collider;
            if (c != null)
                c.enabled = value;
            UpdateColor(value, false);
        }
    }

    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        UIWidget widget = GetComponentInChildren<UIWidget>();
        if (widget != null)
            widget.color = shouldBeEnabled ? defaultColor : disabledColor;
    }
}
