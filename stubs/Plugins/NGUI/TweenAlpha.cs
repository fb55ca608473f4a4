// Stand-in for TweenAlpha (NGUI 2.x): tweens the alpha of its object's widget (or panel) from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        float a = Mathf.Lerp(from, to, factor);
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = a;
            return;
        }
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
            panel.alpha = a;
    }
}
