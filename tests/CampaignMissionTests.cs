// The campaign's missions played from Player to their ends, for the Dark Angels and the Orks: the Day 1
// cutscene, and the tutorial and main missions each won through their tutorial stages.
using Xunit;

public class CampaignMissionTests
{
    // From the main menu (the Orks chosen first) to the battle of a mission on the campaign's open day.
    private static string ToMission(string faction, string day, string level)
    {
        return (faction == "DarkAngels" ? "" : Start.Choose(faction)) + "click CampaignButton; frames 40; "
            + (day == null ? "" : "click " + day + "; ") + "click " + level + "; click FightButton; frames 30; click ContinueButton; ";
    }

    // Cutscene1: the player's starting cards beat the AI's Cutscene01 wave (the Dark Angels' marines hold lanes 1
    // and 3 against two Orks; the Orks' three power klaw Orks meet the one marine in the middle lane), then
    // Ghazghkull and Belial are spawned, Belial falls and the game returns to the campaign.
    [Theory]
    [InlineData("DarkAngels", "frames 30; drag PrefabCard(Clone)#1 Lane1; drag PrefabCard(Clone)#1 Lane3")]
    [InlineData("Orks", "frames 150; drag PrefabCard(Clone)#1 Lane2; drag PrefabCard(Clone)#1 Lane2; drag PrefabCard(Clone)#1 Lane2")]
    public void CutsceneOneBeatsItsWavePlaysTheCutsceneAndReturnsToTheCampaign(string faction, string deploy)
    {
        string output = PlayerRun.Run(ToMission(faction, null, "Cutscene1") + deploy + "; click CheckboxSpeed; frames 2000; show CampaignInterface",
            Start.DataFolder(faction), Start.Server(faction));

        string cutscene = PlayerRun.After(output, "click CheckboxSpeed");
        Assert.DoesNotContain("Lost Level", cutscene);
        Assert.DoesNotContain("Exception", output);
        Assert.True(cutscene.IndexOf("Register DialogueUnitComponent: PrefabGhazghkullUnit") >= 0, "Ghazghkull not spawned");
        Assert.True(cutscene.IndexOf("Register DialogueUnitComponent: PrefabBelialUnit") >= 0, "Belial not spawned");
        Assert.Contains("Loading scene SCENE_CAMPAIGN", cutscene);
        Assert.Contains("CampaignInterface\n", PlayerRun.After(output, "show CampaignInterface"));
    }
}
