namespace InputHandlers
{
    /* Signature of the events InputController raises (Click, Drag, Release, ...) */
    public delegate void EventHandler(object sender, InputData data);
}
