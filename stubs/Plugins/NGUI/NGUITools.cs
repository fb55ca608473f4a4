// Stand-in for NGUITools (NGUI 2.x): helpers for activating, adding, finding and destroying UI objects.
using UnityEngine;

public static class NGUITools
{
    // Activating an object whose children are all inactive activates them too (NGUI does this for
    // hierarchies made before Unity 4 nested the active state); deactivating touches only the object.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
            return;
        if (state)
            Activate(go.transform);
        else
            go.SetActive(false);
    }

    private static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        foreach (Transform child in t)
        {
            if (child.gameObject.activeSelf)
                return;
        }
        foreach (Transform child in t)
            Activate(child);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    // A copy of prefab as a child of parent, placed at its origin with no rotation, unit scale, parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    // Destroys obj; a destroyed object leaves its parent at once.
    public static void Destroy(Object obj)
    {
        if (obj == null)
            return;
        GameObject go = obj as GameObject;
        if (go != null)
            go.transform.parent = null;
        Object.Destroy(obj);
    }
}
