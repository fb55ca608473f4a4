// The campaign, the skill tree and the saved profile, played from Player as a player would.
using System.IO;
using System.Text;
using Xunit;

public class CampaignTests
{
    /// <summary>
    /// The 40 frames are a wait for the campaign screen to open before anything on it is shown or
    /// clicked.
    /// </summary>
    private const string ToCampaign = "click CampaignButton; frames 40; ";

    // The multiplayer skill tree: a new multiplayer profile has one skill point (MultiplayerPlayerData), a new single
    // player one none.
    private const string ToMultiplayerSkills = Start.Register
        + "click SkillsButton; frames 40; click HeroSkillsButton; ";

    [Fact]
    public void CampaignListsTheUnlockedDaysAndMissionsAndShowsTheChosenMission()
    {
        // Day2 is clicked last, after the mission panel is shown, so the missing-object message
        // belongs to it alone.
        string output = PlayerRun.Run(ToCampaign + "show CampaignInterface; click Tutorial2; show MissionPanel; click Day2");

        // This text must not turn up anywhere in the output of the run.
        Assert.DoesNotContain("more than 3 missions", output);
        string map = PlayerRun.After(output, "show CampaignInterface");
        // On a new profile Day 1 is the only day, and it reads 0% done.
        Assert.Contains("Day1\n        Label \"Day 1\"\n        CompletionLabel \"0%\"", map);
        foreach (string mission in new string[] { "Tutorial1", "Cutscene1", "Tutorial2" })
            Assert.Contains("      " + mission + "\n", map);
        // Missions of later days, such as Day 2's Tutorial5, must not be on the map yet.
        Assert.DoesNotContain("FirstStrike", map);
        Assert.DoesNotContain("Tutorial5", map);

        string text = PlayerRun.After(output, "show MissionPanel");
        Assert.Contains("LevelHeader \"Reinforcements\"", text);
        Assert.Contains("MissionType \"Optional Battle\"", text);
        Assert.Contains("MissionDescription \"Collect your cards and send them into battle.\"", text);
        // Day 2 is still locked, so it has no button that can be clicked.
        Assert.Contains("no active object named Day2", PlayerRun.After(output, "click Day2"));
    }

    [Fact]
    public void StartingTheChosenMissionLoadsItsBattle()
    {
        string output = PlayerRun.Run(ToCampaign + "click Tutorial2; click FightButton; frames 30");

        Assert.DoesNotContain("no active object", output);
        string start = PlayerRun.After(output, "click FightButton");
        Assert.Contains("Loading scene SCENE_BATTLEFIELD", start);
        Assert.Contains("Loading environment: scene_urban_environment", start);
    }

    [Fact]
    public void TheChosenFactionsSkillTreeRefusesToLearnWithoutASkillPointAndReturnsToTheCampaign()
    {
        string output = PlayerRun.Run(Start.Choose("ImpG") + ToCampaign
            + "click SkillsButton; frames 40; show SkillsWindow; "
            + "click SkillButtonIG_SKILL_Aegis; show SkillDescriptionCamera; click LearnButton; show BattleSkillsPanel; "
            + "click ReturnButton; frames 40; show CampaignInterface", Start.DataFolder("ImpG"), Start.Server("ImpG"));

        string tree = PlayerRun.After(output, "show SkillsWindow");
        // The chosen faction's profile has no skill point, so Aegis can be shown but not learnt.
        Assert.Contains("SkillPoints \"0\"", tree);
        Assert.Contains("Icon <skill_ig_martyrs_learnt>", tree);
        Assert.Contains("Icon <skill_ig_aegis_available>", tree);
        string window = PlayerRun.After(output, "show SkillDescriptionCamera");
        Assert.Contains("SkillHeader \"Aegis Defence Line\"", window);
        Assert.Contains("LearnButton <button_inactive> [locked]", window);
        // After the refused Learn, Aegis is still only available and not learnt.
        Assert.Contains("Icon <skill_ig_aegis_available>", PlayerRun.After(output, "show BattleSkillsPanel"));
        Assert.Contains("Label \"Day 1\"", PlayerRun.After(output, "show CampaignInterface"));
    }

    [Fact]
    public void LearningASkillSpendsAPointMakesItsChildAvailableAndIsSavedEncrypted()
    {
        string data = PlayerRun.NewDataFolder();
        string output = PlayerRun.Run(ToMultiplayerSkills + "show SkillPoints; click SkillButtonDA_SKILL_Ravenwing; "
            + "click LearnButton; show SkillsWindow", data);

        // A new multiplayer profile starts with the one point that Ravenwing costs.
        Assert.Contains("SkillPoints \"1\"", PlayerRun.After(output, "show SkillPoints"));
        string learnt = PlayerRun.After(output, "show SkillsWindow");
        Assert.Contains("SkillPoints \"0\"", learnt);
        Assert.Contains("Icon <skill_da_ravenwing_learnt>", learnt);
        Assert.Contains("Icon <skill_da_belial_available>", learnt);

        // The save holds encrypted data, so the learnt skill's name must not be readable in it as
        // UTF-8 text.
        string save = Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(data, "DarkAngels_MP.xml")));
        Assert.DoesNotContain("DA_SKILL_Ravenwing", save);
    }

    [Fact]
    public void TheProfileIsFoundAgainWhenThePlayerStartsAnew()
    {
        string data = PlayerRun.NewDataFolder();
        // This first run only writes the profile into the data folder that the second run reads.
        PlayerRun.Run(ToMultiplayerSkills + "click SkillButtonDA_SKILL_Ravenwing; click LearnButton", data);

        // The game server stand-in forgets its accounts when Player stops: the stored log in fails, register again.
        string output = PlayerRun.Run("click MultiplayerButton; frames 10; click OkButton; " + Start.Account
            + "click SkillsButton; frames 40; click HeroSkillsButton; show SkillsWindow", data);

        string tree = PlayerRun.After(output, "show SkillsWindow");
        // The point that was spent and the learnt skill come back from the saved profile.
        Assert.Contains("SkillPoints \"0\"", tree);
        Assert.Contains("Icon <skill_da_ravenwing_learnt>", tree);
        Assert.Contains("Icon <skill_da_belial_available>", tree);
    }

    [Fact]
    public void TheMissionsConversationIsShownAndSkipped()
    {
        // This runs on a data folder whose profile has already won Day 1.
        string output = PlayerRun.Run(Start.ToBattle("DarkAngels", "Skirmish1") + "show ConversationDialog; click SkipButton; frames 5; show ConversationDialog",
            Start.WonDay1("DarkAngels"));
        Assert.Contains("DialogueText \"We are cut off. Hold until the last of them falls.\"", output);
        Assert.Contains("no active object named ConversationDialog", PlayerRun.After(output, "click SkipButton"));
    }
}
