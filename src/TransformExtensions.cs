using UnityEngine;

/// <summary>
/// GetComponentsInChildren that also finds the components on deactivated children.
/// </summary>
public static class TransformExtensions
{
    public static T[] GetAllComponentsInChildren<T>(this GameObject gameObject) where T : Component
    {
        // Passing true makes Unity include components on inactive GameObjects.
        return gameObject.GetComponentsInChildren<T>(true);
    }

    public static T[] GetAllComponentsInChildren<T>(this Component component) where T : Component
    {
        return component.GetComponentsInChildren<T>(true);
    }
}
