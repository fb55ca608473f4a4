/*
 * Passes achievement progress and leaderboard requests from derived classes to the AGS game
 * service client, and only logs them when that service can't be used. Every call checks
 * ServiceReady first, so when Game.Instance.AMAZON_VERSION is false nothing is sent.
 */
using UnityEngine;
using System;

/// <summary>
/// Base of SocialProfile: sends achievement progress and leaderboard scores to the platform's game service
/// (GameCircle on the Amazon version), naming them by the derived class's enums.
/// </summary>
public class SocialProfileBase : MonoBehaviour
{
    private Type m_leaderboardIDType;

    /// <summary>
    /// A derived Start that overrides this must call base.Start, or the client is never
    /// initialised.
    /// </summary>
    protected virtual void Start()
    {
        if (Game.Instance.AMAZON_VERSION)
        {
            AGSClient.Init(true, true, false);
        }
    }

    protected void SettEnumTypes(Type achievementIDType, Type leaderboardIDType)
    {
        m_leaderboardIDType = leaderboardIDType;
    }

    protected void InternalEarnedAchievementProgress(int achievementID, string achievementName, float progress)
    {
        if (ServiceReady())
        {
            AGSAchievementsClient.UpdateAchievementProgress(achievementName, progress);
        }
        else
        {
            Log("not signed in: achievement " + achievementName + " (" + achievementID + ") at " + progress + " not sent");
        }
    }

    /// <summary>
    /// The leaderboard is named after the member, in the enum type given to SettEnumTypes, whose
    /// value is leaderboardID. SettEnumTypes must therefore run before this.
    /// </summary>
    protected void InternalSubmitLeaderboardScore(int leaderboardID, int score)
    {
        string leaderboardName = Enum.GetName(m_leaderboardIDType, leaderboardID);
        if (ServiceReady())
        {
            AGSLeaderboardsClient.SubmitScore(leaderboardName, score);
        }
        else
        {
            Log("not signed in: score " + score + " for " + leaderboardName + " not sent");
        }
    }

    /// <summary>
    /// The ID only feeds the log message; the overlay call names no leaderboard.
    /// </summary>
    protected void InternalShowLeaderboard(int leaderboardID)
    {
        if (ServiceReady())
        {
            AGSLeaderboardsClient.ShowLeaderboardsOverlay();
        }
        else
        {
            Log("not signed in: can't show leaderboard " + Enum.GetName(m_leaderboardIDType, leaderboardID));
        }
    }

    private bool ServiceReady()
    {
        return Game.Instance.AMAZON_VERSION && AGSClient.IsServiceReady();
    }

    protected void Log(string message)
    {
        DebugOut.Log("SocialProfile: " + message);
    }
}
