// The campaign's missions played from Player to their ends, for the Dark Angels and the Orks: the Day 1
// cutscene, and the tutorial and main missions each won through their tutorial stages.
using System.Text;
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

    // A new run of the game on the same data folder, back to the faction's main menu: the game server stand-in
    // forgot the account when Player stopped, so the stored log in fails and the Orks register again.
    private static string Again(string faction)
    {
        return faction == "DarkAngels" ? "" : "click MultiplayerButton; frames 10; click OkButton; " + Start.Account
            + "frames 10; click " + Start.FactionButton(faction) + "; frames 5; click MainMenuButton; frames 40; ";
    }

    // Each card the producers make deployed into lane 0, 2 or 4 in turn, at double speed, then the results.
    private static string DeployInTurn(int cards)
    {
        StringBuilder deploys = new StringBuilder("click CheckboxSpeed; ");
        for (int i = 1; i <= cards; i++)
            deploys.Append("frames 125; click PrefabCard(Clone); frames 5; drag PrefabCard(Clone) Lane" + i % 3 * 2 + "; ");
        return deploys + "show PanelResultsScreen";
    }

    private static string Resource(string faction)
    {
        return faction == "DarkAngels" ? "Hyperios" : "MoonCamp";
    }

    private static string Producer(string faction)
    {
        return faction == "DarkAngels" ? "DropPod" : "WarbossHut";
    }

    // Tutorial8 (TT_GENERAL_RETIRE_AND_DELETE) through its stages: its three starting producers' cards come and are
    // recycled, a producer is tapped and retired, a resource building is built on a free plot; then each card is
    // deployed as it comes, and the win opens Day 5.
    [Theory]
    [InlineData("DarkAngels")]
    [InlineData("Orks")]
    public void TutorialEightRecyclesRetiresBuildsAndIsWonOpeningDayFive(string faction)
    {
        string skill = faction == "DarkAngels" ? "DA_SKILL_GrenadeFrag" : "O_SKILL_Gretchin";
        string folder = Start.Won(faction, new string[] { "Tutorial1", "Tutorial5", "Tutorial4" }, skill);
        string recycle = "drag PrefabCard(Clone)#1 CommandsButtonImage; ";
        string output;
        using (Session session = Session.On(folder, Start.Server(faction)))
        {
            output = session.Run(ToMission(faction, "Day4", "Tutorial8") + "frames 30; click TutorialContinueButton; click TutorialContinueButton; "
                + "show PanelTutorial; frames 400; " + recycle + recycle + recycle + "frames 5; show PanelTutorial");
            string producer = session.Find("PrefabBuilding" + Producer(faction));
            output += session.Run("tap " + producer + "; show PanelTutorial; click RetireButton; frames 5; click TutorialContinueButton; "
                + "show PanelTutorial; " + Session.Build("PlotLeft0", Resource(faction)) + "frames 5; show PanelTutorial; " + DeployInTurn(60));
        }
        string campaign = PlayerRun.Run(Again(faction) + "click CampaignButton; frames 40",
            folder, Start.Server(faction));

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("TutorialText \"Wait for a unit card.\"", boxes[1]);
        Assert.Contains("TutorialText \"Tap one of your buildings.\"", boxes[2]);
        Assert.Contains("TutorialText \"Tap Retire to remove the building and free its plot.\"", boxes[3]);
        Assert.Contains("TutorialText \"Build something new on the free plot.\"", boxes[4]);
        Assert.StartsWith("\nPanelTutorial\n>", boxes[5]);
        Assert.Contains("Won Level: Tutorial8", output);
        // Day 5 is open: it asks for the skill its Tutorial7 teaches, so the campaign sends the player to the skill tree.
        Assert.Contains("Loading scene SCENE_SKILL_TREE", campaign);
    }
}
