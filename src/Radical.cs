using System;
using UnityEngine;

/// <summary>
/// Small helpers shared across the game.
/// </summary>
public static class Radical
{
    // Index of value in array, -1 when it isn't there. Also usable as array.IndexOf<T>(value).
    public static int IndexOf<T>(this T[] array, T value)
    {
        return Array.IndexOf(array, value);
    }

    // Finds a scene object by name, deactivated ones too (as long as their root is active).
    public static GameObject FindGameObject(string name)
    {
        GameObject found = GameObject.Find(name);
        if (found != null)
        {
            return found;
        }

        foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
        {
            if (t.parent == null)
            {
                Transform child = FindChildIncludingDeactivated(t, name);
                if (child != null)
                {
                    return child.gameObject;
                }
            }
        }
        return null;
    }

    // Depth first search of everything below parent, deactivated children included.
    public static Transform FindChildIncludingDeactivated(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }

            Transform found = FindChildIncludingDeactivated(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void DestroyChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
    }
}
