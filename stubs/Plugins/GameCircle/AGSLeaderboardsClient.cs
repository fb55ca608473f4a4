// Stand-in for Amazon GameCircle's AGSLeaderboardsClient: not signed in, so a submitted score fails with
// SubmitScoreFailedEvent.
using System;

public class AGSLeaderboardsClient
{
    public static event Action<string, string> SubmitScoreFailedEvent;

    public static void SubmitScore(string leaderboardId, long score)
    {
        if (SubmitScoreFailedEvent != null)
        {
            SubmitScoreFailedEvent(leaderboardId, "GameCircle service is not ready: player not signed in");
        }
    }

    /// <summary>
    /// Shows no overlay, unlike GameCircle.
    /// </summary>
    public static void ShowLeaderboardsOverlay()
    {
    }
}
