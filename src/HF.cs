using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Utilities class. dont like it, cant do nothing about it! could easily be member functions on a better class no doubt. maybe.. probably. but wont.
/// </summary>
public class Utilities {
    /// <summary>
    /// Empties the caller's list: each pick is removed from it, so the list passed in is always
    /// left with zero items. An empty list gives an empty result. The int Random.Range excludes its
    /// max, so every index up to Count - 1 can be picked.
    /// </summary>
    public static List<T> Shuffle<T>(List<T> list)
    {
        List<T> returnList = new List<T>();
        
        int anIndex = 0;
        while (list.Count > 0)
        {
            anIndex = UnityEngine.Random.Range(0, list.Count);

            returnList.Add(list[anIndex]);
            list.RemoveAt(anIndex);
        }

        return returnList;
    }

    /// <summary>
    /// get the angle of the destination from the source rotation
    /// </summary>
    /// <param name="source">source game object</param>
    /// <param name="destination">destination game object being pointed towards</param>
    /// <returns></returns>
    public static float GetAngleTo(GameObject source, GameObject destination)
    {
        return GetAngleTo(source, destination.transform.position);
    }

    /// <summary>
    /// get the angle of the destination from the source rotation
    /// </summary>
    /// <param name="source">source game object</param>
    /// <param name="destination">destination being pointed towards</param>
    /// <returns></returns>
    public static float GetAngleTo(GameObject source, Vector3 destination)
    {
        // This is just forward. The angle uses full 3D vectors, so any height difference to the
        // destination is counted in it as well as the turn.
        Vector3 sourceDirection = (source.transform.position + source.transform.forward) - source.transform.position;
        Vector3 destinationDirection = destination - source.transform.position;

        // The sign comes from the world-up part of the cross product. For forward (0,0,1) and a
        // target at (1,0,0) this gives +90, and a target at (-1,0,0) gives -90. Mathf.Sign(0) is
        // 1, so a target dead ahead or behind counts as positive.
        float angle = Vector3.Angle(sourceDirection, destinationDirection) * Mathf.Sign(Vector3.Cross(sourceDirection, destinationDirection).y);

        return angle;
    }

    /// <summary>
    /// get the angle between 2 vectors given a reference axis
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    public static float SignedAngleBetween(Vector3 a, Vector3 b, Vector3 n)
    {
        // angle in [0,180]
        float angle = Vector3.Angle(a, b);
        // Mathf.Sign returns 1 for zero, so parallel, opposite or zero vectors take the positive
        // branch.
        float sign = Mathf.Sign(Vector3.Dot(n, Vector3.Cross(a, b)));

        // angle in [-179,180]
        float signed_angle = angle * sign;

        // angle in [0,360]
        float angle360 = (signed_angle + 360) % 360;

        // For example, a signed -90 becomes 270, and 180 becomes 540 % 360 = 180.
        return angle360;
    }

    /// <summary>
    /// rotate the source game object towards the destination game object.
    /// this updates instanty, if you want to rotate over time - iterate it.
    /// </summary>
    /// <param name="source">source</param>
    /// <param name="destination">destination</param>
    public static void RotateTowards(GameObject source, GameObject destination)
    {
        // Rotate works in local space by default, so this turns about the object's own up axis by
        // the whole angle in one call.
        source.transform.Rotate(new Vector3(0, GetAngleTo(source, destination), 0));
    }

    /// <summary>
    /// rotate the source game object towards the destination game object.
    /// this updates instanty, if you want to rotate over time - iterate it.
    /// </summary>
    /// <param name="source">source</param>
    /// <param name="destination">destination</param>
    public static void RotateTowards(GameObject source, Vector3 destination)
    {
        source.transform.Rotate(new Vector3(0, GetAngleTo(source, destination), 0));
    }

    /// <summary>
    /// get a screen point from a world point
    /// </summary>
    /// <param name="worldPoint">the world point that you want converted</param>
    /// <returns></returns>
    public static Vector3 GetScreenPoint(Vector3 worldPoint)
    {
        // Camera.main needs a camera tagged MainCamera. Depth is dropped, so the point cannot be
        // turned back into a world point directly.
        Vector3 screenPoint = UnityEngine.Camera.main.WorldToScreenPoint(worldPoint);
        screenPoint.z = 0;

        // The result is in scaled UI units. GetWorldPointFromScreenPoint and
        // GetLaneFromScreenPoint multiply by the same scale to undo this.
        screenPoint /= Game.Instance.resolutionScale;

        return screenPoint;
    }

    /// <summary>
    /// get a world point from a screen point 
    /// </summary>
    /// <param name="screenPoint">screen point</param>
    /// <returns>world point</returns>
    public static Vector3 GetWorldPointFromScreenPoint(Vector3 screenPoint)
    {
        Vector3 newScreenPoint = screenPoint * Game.Instance.resolutionScale;

        Ray screenRay = UnityEngine.Camera.main.ScreenPointToRay(newScreenPoint);
        RaycastHit hitInfo;

        // Only the first collider hit counts, whatever it belongs to.
        if (Physics.Raycast(screenRay, out hitInfo))
        {
            return hitInfo.point;
        }
        
        // A miss returns the origin, which cannot be told apart from a real hit at the origin.
        return Vector3.zero;
    }

    /// <summary>
    /// get a lane from a screen point 
    /// </summary>
    /// <param name="screenPoint">screen point</param>
    /// <returns>lane under the screen point</returns>
    public static LaneScript GetLaneFromScreenPoint(Vector3 screenPoint)
    {
        Vector3 newScreenPoint = screenPoint * Game.Instance.resolutionScale;

        Ray screenRay = UnityEngine.Camera.main.ScreenPointToRay(newScreenPoint);

        // RaycastAll does not return hits sorted by distance, so the lane returned is the first
        // one in the array and not always the nearest. Null means no lane was hit.
        RaycastHit[] hits = Physics.RaycastAll(screenRay);
        foreach (RaycastHit hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<LaneScript>() != null)
            {
                return hit.collider.gameObject.GetComponent<LaneScript>();
            }
        }

        return null;
    }

    /// <summary>
    /// A null button does nothing. Only child sprites named exactly "TutorialHighlight" are
    /// switched.
    /// </summary>
    public static void EnableTutorialHighlight(GameObject btn, bool bEnable)
    {
        if (btn != null)
        {
            UISprite[] sprites = btn.GetAllComponentsInChildren<UISprite>();
            foreach (var sprite in sprites)
            {
                if (sprite.name == "TutorialHighlight")
                {
                    // SetActive is only called when the state would change.
                    if (sprite.gameObject.activeSelf != bEnable)
                    {
                        NGUITools.SetActive(sprite.gameObject, bEnable);
                    }
                }
            }
        }
    }
}
