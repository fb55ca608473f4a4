/*
 * Debug screen whose handlers flip global debug and cheat flags, toggle the FPS counter and final
 * assets, turn on profiling to a log file, and show or post to the main multiplayer leaderboard.
 * BackButton returns to the main menu screen.
 */
using UnityEngine;

public class DebugMenu : BasicScreen
{
    protected override void Start()
    {
        // Without a running game, the base screen setup is skipped.
        if ( Game.Instance == null )
            return;
        
        base.Start();
    }
    
    void BackButton()
    {
        m_frontEnd.ChangeScreen( "InterfaceMainMenu" );
    }
    
    void ToggleMultiplayerDebug()
    {
        NetworkController.DEBUG = !NetworkController.DEBUG;
    }

    void TogglePackManDebug()
    {
        PackMan.DEBUG = !PackMan.DEBUG;
    }

    void ToggleFPSCounter()
    {
        FPSHelper.Instance.SetEnabled( !FPSHelper.Instance.enabled );
    }

    void ToggleFinalAssets()
    {
        PackMan.Instance.ToggleUseFinalAssets();
    }

    void ShowLeaderboard()
    {
        OnlineServices.Instance.ShowLeaderBoard( SocialProfile.LeaderboardID_e.L_MULTIPLAYER_MAIN );
    }
    
    /// <summary>
    /// Shared across all instances of this menu; each submission posts one more than the last, so
    /// the posts go 1, 2, 3.
    /// </summary>
    static int score = 0;
    void SubmitToLeaderboard()
    {
        ++score;
        OnlineServices.Instance.PostToLeaderBoard( SocialProfile.LeaderboardID_e.L_MULTIPLAYER_MAIN, score );
    }

    void EnableProfiling()
    {
        Profiler.logFile = "SoV_FX_Profling.log";
        Profiler.enabled = true;
    }

    void ToggleAlwaysSpecialKills()
    {
        Unit.SpecialKillManager.FOREVER_SPECIAL = !Unit.SpecialKillManager.FOREVER_SPECIAL;
    }

    void UnlockAllMissions()
    {
        ControllerCampaign.UNLOCK_ALL_MISSIONS = !ControllerCampaign.UNLOCK_ALL_MISSIONS;
    }

	void UnlimitedSkill()
	{
		InterfaceSkillTree.UNLIMITED_SKILL = !InterfaceSkillTree.UNLIMITED_SKILL;
	}
}
