// Stand-in for Amazon GameCircle's AGSClient: no GameCircle service here, so Init starts nothing and it is
// never ready (not signed in).
public class AGSClient
{
    public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
    {
    }

    public static bool IsServiceReady()
    {
        return false;
    }
}
