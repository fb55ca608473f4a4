/*
 * Holds one pending action as a name, the time it started waiting and an optional parameter, and
 * moves between empty and occupied through Set and Release. Both Set overloads assert that the
 * slot is empty, and Release asserts that it is occupied before clearing it. IsSet treats a slot
 * as occupied when the name is non-empty and the time is not negative, so a default-constructed
 * instance with a null name reports false.
 */
using UnityEngine;

public class NetworkCriticalPathAction
{
    public NetworkCriticalPathAction ()
    {

    }

    public NetworkCriticalPathAction (string actionName, float time)
    {
        Set( actionName, time );
    }

    public NetworkCriticalPathAction (string actionName, float time, object parameter)
    {
        Set( actionName, time, parameter );
    }

    public string ActionName
    {
        get; private set;
    }

    public float WaitingSince
    {
        get; private set;
    }

    public object Parameter
    {
        get; private set;
    }

    public void Set (string actionName, float time, object parameter)
    {
        DebugOut.AssertErr ( (WaitingSince <= 0) && 
                             string.IsNullOrEmpty (ActionName) &&
                             (Parameter == null), "NetworkCriticalPathAction trying to be set to " + actionName + " already set to " + ActionName);

        ActionName = actionName;
        WaitingSince = time;
        Parameter = parameter;
    }

    /// <summary>
    /// Unlike the public overload, this one never assigns Parameter, so any earlier value stays in
    /// place.
    /// </summary>
    private void Set (string actionName, float time)
    {
        DebugOut.AssertErr ((WaitingSince <= 0) &&
                             string.IsNullOrEmpty (ActionName) &&
                             (Parameter == null ), "NetworkCriticalPathAction trying to be set to " + actionName + " already set to " + ActionName);

        ActionName = actionName;
        WaitingSince = time;
    }

    public void Release ()
    {
        DebugOut.AssertErr ( (WaitingSince > 0) && !string.IsNullOrEmpty (ActionName), "NetworkCriticalPathAction being released without being set");
        ActionName = string.Empty;
        // A negative time, together with the empty name, makes IsSet return false until the next
        // Set.
        WaitingSince = -1.0f;
        Parameter = null;
    }
    
    public bool IsSet ()
    {
        return ( (WaitingSince >= 0) && !string.IsNullOrEmpty (ActionName));
    }
}
