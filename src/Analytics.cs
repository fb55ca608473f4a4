/// <summary>
/// Game analytics: events and screen views are written to the log; nothing is sent anywhere.
/// </summary>
public class Analytics
{
    public enum TrackingEventCategories_e
    {
        TEC_GLOBAL,
        TEC_GAMEPLAY_BATTLE,
        TEC_GAMEPLAY_OTHER,
        TEC_MULTIPLAYER,
        TEC_PURCHASE,
    }

    private static Analytics m_instance;

    /// <summary>
    /// Created on first access and kept for the rest of the run.
    /// </summary>
    public static Analytics Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Analytics();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Only logs. The category prints as its enum name, and value is 0 unless given.
    /// </summary>
    public void TrackEvent(TrackingEventCategories_e category, string action, string label, int value = 0)
    {
        DebugOut.Log("[Analytics] Event " + category + ": " + action + " | " + label + " | " + value);
    }

    public void TrackScreenView(string screenName)
    {
        DebugOut.Log("[Analytics] Screen: " + screenName);
    }
}
