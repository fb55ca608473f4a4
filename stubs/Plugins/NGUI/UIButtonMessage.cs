// Stand-in for UIButtonMessage (NGUI 2.x): on its trigger, sends functionName to target (or to its own
// object when target is null, and to all their children when includeChildren), with its object as argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    // A property, not NGUI's field, so that a scene left without a target keeps null (its own object) rather
    // than the engine stand-in's placeholder for a missing reference.
    public GameObject target { get; set; }
    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    private void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut)))
            Send();
    }

    private void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
            Send();
    }

    private void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
            Send();
    }

    private void OnDoubleClick()
    {
        if (enabled && trigger == Trigger.OnDoubleClick)
            Send();
    }

    private void Send()
    {
        if (string.IsNullOrEmpty(functionName))
            return;
        GameObject to = target != null ? target : gameObject;
        if (includeChildren)
        {
            foreach (Transform t in to.GetComponentsInChildren<Transform>())
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
