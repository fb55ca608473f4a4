// Stand-in for NGUIMath (NGUI 2.x): the bounds of the widgets under a transform, in another's space.
using UnityEngine;

public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
    {
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            Vector2 size = w.relativeSize;
            Vector2 offset = w.pivotOffset;
            float left = offset.x * size.x;
            float top = offset.y * size.y;
            // Only two opposite corners are taken, so a rotated widget can extend past these
            // bounds, unlike NGUI, which transforms all four.
            Vector3[] corners =
            {
                new Vector3(left, top, 0f),
                new Vector3(left + size.x, top - size.y, 0f),
            };
            foreach (Vector3 corner in corners)
            {
                Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(corner));
                if (!any)
                {
                    b = new Bounds(p, Vector3.zero);
                    any = true;
                }
                else
                {
                    b.Encapsulate(p);
                }
            }
        }
        return b;
    }
}
