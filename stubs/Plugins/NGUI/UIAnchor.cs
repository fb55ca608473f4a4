// Stand-in for UIAnchor (NGUI 2.x): keeps its object on the centre of a widget (its z is its own).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public UIWidget widgetContainer;

    private void Update()
    {
        if (widgetContainer == null)
            return;
        Vector3 centre = widgetContainer.transform.position;
        transform.position = new Vector3(centre.x, centre.y, transform.position.z);
    }
}
