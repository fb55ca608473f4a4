// Stand-in for Amazon GameCircle's AGSAchievementsClient: not signed in, so progress goes nowhere.
public class AGSAchievementsClient
{
    public static void UpdateAchievementProgress(string achievementId, float progress)
    {
    }
}
