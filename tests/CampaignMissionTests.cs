// The campaign's missions played from Player to their ends, for the Dark Angels and the Orks: the Day 1
// cutscene, and the tutorial and main missions each won through their tutorial stages.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class CampaignMissionTests
{
    // From the main menu (the Orks chosen first) to the battle of a mission on the campaign's open day.
    private static string ToMission(string faction, string day, string level)
    {
        // Only factions other than the Dark Angels go through Start.Choose. A null day clicks no
        // day button. The script ends with "; " so callers can append to it.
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

        // Everything after fast forward, so the checks cover the wave, the cutscene and the
        // return.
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
        // The Dark Angels' run needs no steps. The script ends with "; " for the commands appended
        // after it.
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

    // The numbers (NAME#N) of the player's cards on the screen, in their order: the AI's cards share the name, but
    // show no picture.
    private static List<string> OwnCards(Session session)
    {
        // Piece 0 is the text before the first card, and piece i is card #i. Numbers count all
        // cards, so a skipped AI card still takes its number.
        string[] cards = session.Run("show PanelDeck").Split("PrefabCard(Clone)\n");
        List<string> own = new List<string>();
        for (int i = 1; i < cards.Length; i++)
        {
            // Only the player's cards print a picture line straight under the card.
            if (cards[i].StartsWith("    Background <card_"))
                own.Add("PrefabCard(Clone)#" + i);
        }
        return own;
    }

    // The player's first card collected (or picked) and deployed into the lane.
    private static string Deploy(Session session, int lane)
    {
        List<string> cards = OwnCards(session);
        // With no card of the player's, nothing is run and the empty string is returned.
        if (cards.Count == 0)
            return "";
        // The click collects or picks the card, which can change the cards on screen, so the list
        // is read again before the drag.
        string output = session.Run("click " + cards[0] + "; frames 5");
        cards = OwnCards(session);
        return cards.Count == 0 ? output : output + session.Run("drag " + cards[0] + " Lane" + lane + "; frames 2");
    }

    // The battle played on to its end at the speed set: every 125 frames, the next planned building (PLOT:BUILDING:PRICE)
    // built once its gold is there (the cards wait meanwhile), else each of the player's cards deployed, into the lanes in
    // turn. Returns what the run printed.
    private static string PlayOn(Session session, string[] builds, params int[] lanes)
    {
        StringBuilder output = new StringBuilder();
        int built = 0;
        int deployed = 0;
        // At most 120 rounds of 125 frames, 15000 frames. The loop stops after the round whose
        // output holds the won or lost line.
        for (int round = 0; round < 120 && !Regex.IsMatch(output.ToString(), "(Won|Lost) Level: "); round++)
        {
            string step = session.Run("frames 125; show GoldAmount");
            output.Append(step);
            if (built < builds.Length)
            {
                string[] plan = builds[built].Split(':');
                // The step must print a GoldAmount. Without a match the group is empty and
                // int.Parse throws.
                if (int.Parse(Regex.Match(step, "GoldAmount \"(\\d+)\"").Groups[1].Value) >= int.Parse(plan[2]))
                {
                    output.Append(session.Run(Session.Build(plan[0], plan[1])));
                    built++;
                }
                // While a build is still planned, rounds deploy nothing, even the round it is
                // built in.
                continue;
            }
            // The cards are counted once per round. deployed carries on across rounds, so the
            // lanes cycle over the whole battle. lanes must not be empty, or the modulo divides by
            // zero.
            for (int cards = OwnCards(session).Count; cards > 0; cards--)
                output.Append(Deploy(session, lanes[deployed++ % lanes.Length]));
        }
        return output.ToString();
    }

    private static string Resource(string faction)
    {
        // Any faction but the Dark Angels gets the Orks' buildings; the same holds for Producer.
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
        // Tutorial1, Tutorial5 and Tutorial4 won, with the skill learnt, opens Day 4.
        string folder = Start.Won(faction, new string[] { "Tutorial1", "Tutorial5", "Tutorial4" }, skill);
        // A card dragged onto the commands button is recycled. There is one drag for each of the
        // three starting producers' cards.
        string recycle = "drag PrefabCard(Clone)#1 CommandsButtonImage; ";
        string output;
        using (Session session = Session.On(folder, Start.Server(faction)))
        {
            // 400 frames let the starting producers' cards come before they are recycled.
            output = session.Run(ToMission(faction, "Day4", "Tutorial8") + "frames 30; click TutorialContinueButton; click TutorialContinueButton; "
                + "show PanelTutorial; frames 400; " + recycle + recycle + recycle + "frames 5; show PanelTutorial");
            // Find gives the building's name as the screen prints it, for the tap.
            string producer = session.Find("PrefabBuilding" + Producer(faction));
            output += session.Run("tap " + producer + "; show PanelTutorial; click RetireButton; frames 5; click TutorialContinueButton; "
                + "show PanelTutorial; " + Session.Build("PlotLeft0", Resource(faction)) + "frames 5; show PanelTutorial; " + DeployInTurn(60));
        }
        // Run once the session is closed, so this new run of Player reads what the won battle
        // stored in the folder.
        string campaign = PlayerRun.Run(Again(faction) + "click CampaignButton; frames 40",
            folder, Start.Server(faction));

        // Piece 0 is the output before the first view. Each later piece starts with one view of
        // the tutorial panel.
        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("TutorialText \"Wait for a unit card.\"", boxes[1]);
        Assert.Contains("TutorialText \"Tap one of your buildings.\"", boxes[2]);
        Assert.Contains("TutorialText \"Tap Retire to remove the building and free its plot.\"", boxes[3]);
        Assert.Contains("TutorialText \"Build something new on the free plot.\"", boxes[4]);
        // The panel prints with nothing under it before the next prompt, so no tutorial box is
        // left.
        Assert.StartsWith("\nPanelTutorial\n>", boxes[5]);
        Assert.Contains("Won Level: Tutorial8", output);
        // Day 5 is open: it asks for the skill its Tutorial7 teaches, so the campaign sends the player to the skill tree.
        Assert.Contains("Loading scene SCENE_SKILL_TREE", campaign);
    }

    // Tutorial5, Day 2's main mission (TT_REAL_BATTLE): two resource buildings and two producers built from the
    // starting gold, each card deployed as it comes into lanes 0, 2 and 4 in turn; the win opens Day 3.
    [Theory]
    [InlineData("DarkAngels")]
    [InlineData("Orks")]
    public void TutorialFiveIsWonAndOpensDayThree(string faction)
    {
        string folder = Start.WonDay1(faction);
        string output;
        using (Session session = Session.On(folder, Start.Server(faction)))
        {
            output = session.Run(ToMission(faction, "Day2", "Tutorial5") + "frames 30; show PanelTutorial; click TutorialContinueButton; "
                + Session.Build("PlotLeft0", Resource(faction)) + Session.Build("PlotLeft1", Resource(faction))
                + Session.Build("PlotLeft2", Producer(faction)) + Session.Build("PlotLeft3", Producer(faction)) + "click CheckboxSpeed");
            // No builds are planned, so cards are deployed from the first round.
            output += PlayOn(session, new string[0], 0, 2, 4);
        }
        string campaign = PlayerRun.Run(Again(faction) + "click CampaignButton; frames 40", folder, Start.Server(faction));

        Assert.Contains("TutorialText \"No more lessons, commander. Win this battle.\"", PlayerRun.Section(output, "show PanelTutorial"));
        Assert.Contains("Won Level: Tutorial5", output);
        Assert.DoesNotContain("Exception", output);
        // Day 3 is open: it asks for the skill its Tutorial4 teaches, so the campaign sends the player to the skill tree.
        Assert.Contains("Loading scene SCENE_SKILL_TREE", campaign);
    }

    // The walls in the battle's order (the player's and the enemy's of lane 0, then of lane 1, ...).
    private static string[] Walls(Session session)
    {
        // Names carry the instance number, which can be negative, so each wall can be named in a
        // command.
        MatchCollection walls = Regex.Matches(session.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)-?\\d+)\\n");
        string[] names = new string[walls.Count];
        for (int i = 0; i < walls.Count; i++)
            names[i] = walls[i].Groups[1].Value;
        return names;
    }

    // Day 3 open (the opening profile has learnt the skill its skill tree tutorial asks for).
    private static string DayThree(string faction)
    {
        return Start.Won(faction, new string[] { "Tutorial1", "Tutorial5" }, faction == "DarkAngels" ? "DA_SKILL_GrenadeFrag" : "O_SKILL_Gretchin");
    }

    // Tutorial4 for the Dark Angels (TT_DA_GRENADE): a drop pod built and tapped, its frag grenade upgrade ticked with one
    // press (the tutorial moves on to the upgrades' cost), fast forward, the marine deployed and its grenade swiped up (to
    // the player's wall of lane 3) and thrown at the enemy's wall of lane 2, a Hyperios built; then a second Hyperios and a
    // drop pod as the gold comes, each card deployed; the win opens Day 4.
    [Fact]
    public void TutorialFourIsWonByTheDarkAngelsThroughTheirGrenadeStagesAndOpensDayFour()
    {
        string folder = DayThree("DarkAngels");
        string output;
        using (Session session = Session.On(folder, null))
        {
            output = session.Run(ToMission("DarkAngels", "Day3", "Tutorial4") + "frames 5; tap PlotLeft1; click ButtonDropPod; frames 30");
            output += session.Run("tap " + session.Find("PrefabBuildingDropPod") + "; click TutorialContinueButton; show PanelTutorial; click CheckboxGrenade; "
                + "show PanelTutorial; show UpgradesSelected; click TutorialContinueButton; click TacticsBackButton; click CheckboxSpeed; frames 300");
            output += Deploy(session, 2) + session.Run("click CheckboxSpeed; show PanelTutorial");
            string[] walls = Walls(session);
            // Wall 2k is the player's of lane k and 2k + 1 the enemy's. So walls[6] is the
            // player's of lane 3 and walls[5] the enemy's of lane 2.
            output += session.Run("drag " + session.Find("PrefabTacticalMarineUnit") + " " + walls[6] + "; show PanelTutorial; tap " + walls[5]
                + "; frames 30; tap PlotLeft0; click ButtonHyperios; frames 10; show PanelTutorial; frames 200; click CheckboxSpeed");
            // The price is the gold PlayOn waits for before it builds that plan.
            output += PlayOn(session, new string[] { "PlotLeft2:Hyperios:100", "PlotLeft3:DropPod:150" }, 0, 2, 4);
        }
        string campaign = PlayerRun.Run("click CampaignButton; frames 40; click Day4; show CampaignInterface", folder);

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("TutorialText \"Turn on the frag grenade upgrade.\"", boxes[1]);
        Assert.Contains("TutorialText \"Upgrades add to the cost and time of the card.\"", boxes[2]);
        Assert.Contains("UpgradesSelected \"1 of 1 upgrades selected\"", boxes[2]);
        Assert.Contains("TutorialText \"Swipe up on your unit to throw a grenade.\"", boxes[3]);
        Assert.Contains("TutorialText \"Tap where the grenade should land.\"", boxes[4]);
        Assert.Contains("TutorialText \"Now capture three lanes.\"", boxes[5]);
        Assert.Contains("Won Level: Tutorial4", output);
        Assert.DoesNotContain("Exception", output);
        // Clicking Day4 lists its levels; Tutorial8 among them shows the day is open.
        Assert.Contains("      Tutorial8\n", PlayerRun.After(campaign, "show CampaignInterface"));
    }

    // Tutorial4 for the Orks (TT_ORK_GRETCHIN): a hut built and tapped, the Gretchin card chosen, a camp built; then two
    // more camps as the teef come, each card deployed; the win opens Day 4.
    [Fact]
    public void TutorialFourIsWonByTheOrksThroughTheirGretchinStagesAndOpensDayFour()
    {
        string folder = DayThree("Orks");
        string output;
        using (Session session = Session.On(folder, null))
        {
            output = session.Run(ToMission("Orks", "Day3", "Tutorial4") + "frames 5; tap PlotLeft1; click ButtonWarbossHut; frames 30");
            output += session.Run("tap " + session.Find("PrefabBuildingWarbossHut") + "; click TutorialContinueButton; show PanelTutorial; "
                + "click CheckboxCard2; click TutorialContinueButton; click TacticsBackButton; tap PlotLeft0; click ButtonMoonCamp; frames 10; "
                + "show PanelTutorial; frames 200; click CheckboxSpeed");
            output += PlayOn(session, new string[] { "PlotLeft2:MoonCamp:100", "PlotLeft3:MoonCamp:100" }, 0, 2, 4);
        }
        string campaign = PlayerRun.Run(Again("Orks") + "click CampaignButton; frames 40; click Day4; show CampaignInterface", folder);

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("TutorialText \"Choose the Gretchin card.\"", boxes[1]);
        Assert.Contains("TutorialText \"Now capture three lanes.\"", boxes[2]);
        Assert.Contains("Won Level: Tutorial4", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("      Tutorial8\n", PlayerRun.After(campaign, "show CampaignInterface"));
    }

    // Day 5 open (the opening profile has learnt the skills the skill tree's tutorials ask for).
    private static string DayFive(string faction)
    {
        return Start.Won(faction, new string[] { "Tutorial1", "Tutorial5", "Tutorial4", "Tutorial8" }, faction == "DarkAngels"
            ? new string[] { "DA_SKILL_GrenadeFrag", "DA_SKILL_Ravenwing" } : new string[] { "O_SKILL_Gretchin", "O_SKILL_WeirdboyTower" });
    }

    // The tactics window of each of the level's two drop pods: resolve mode switched, the window closed some frames
    // later, as a player's hand takes (the pod changes mode once the game runs again).
    private static string SwitchPods(Session session)
    {
        // The pattern allows indentation before the name and keeps the newline out of the match.
        // At least two pods must be on screen, or pods[1] throws.
        MatchCollection pods = Regex.Matches(session.Run("show"), "\\n *(PrefabBuildingDropPod\\(Clone\\)-?\\d+)(?=\\n)");
        return session.Run("tap " + pods[0].Groups[1].Value + "; click CheckboxResourceMode; frames 5; click TacticsBackButton; tap "
            + pods[1].Groups[1].Value + "; click CheckboxResourceMode; frames 5; click TacticsBackButton");
    }

    // Tutorial7 for the Dark Angels (TT_DA_RESOLVE_BIKE), Day 5's main mission: the commands window opened and closed,
    // the level's two drop pods switched to resolve mode (the second once built), fast forward while the Ravenwing
    // charges, the bike called into lane 2; then the pods back to cards, a Hyperios built, each card deployed. Won, the
    // last day's mission leaves the campaign on Day 5 with its victory.
    [Fact]
    public void TutorialSevenIsWonByTheDarkAngelsThroughTheirResolveAndRavenwingStages()
    {
        string folder = DayFive("DarkAngels");
        string output;
        using (Session session = Session.On(folder, null))
        {
            output = session.Run(ToMission("DarkAngels", "Day5", "Tutorial7") + "frames 30; click TutorialContinueButton; click CommandsButton; "
                + "click TutorialContinueButton; click CommandsBackButton; click TutorialContinueButton; show PanelTutorial");
            output += SwitchPods(session) + session.Run("frames 30; show PanelTutorial; click CheckboxSpeed; frames 600; click CheckboxSpeed; "
                + "click CommandsButton; click DA_CMD_Ravenwing; show PanelTutorial; tap Lane2; show PanelTutorial; frames 360");
            // This second call switches both pods back out of resolve mode.
            output += SwitchPods(session) + session.Run("tap PlotLeft0; click ButtonHyperios; click CheckboxSpeed");
            output += PlayOn(session, new string[0], 0, 2, 4);
        }
        string campaign = PlayerRun.Run("click CampaignButton; frames 40; click Day5; show Tutorial7", folder);

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("TutorialText \"Tap a unit producer.\"", boxes[1]);
        Assert.Contains("TutorialText \"Tap fast forward while the command charges.\"", boxes[2]);
        Assert.Contains("TutorialText \"Tap a lane to call in the Ravenwing.\"", boxes[3]);
        Assert.Contains("Register DialogueUnitComponent: PrefabBikeUnit", boxes[3]);
        Assert.Contains("TutorialText \"Now capture three lanes.\"", boxes[4]);
        Assert.Contains("Won Level: Tutorial7", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Victory", PlayerRun.After(campaign, "show Tutorial7"));
    }

    // Tutorial7 for the Orks (TT_ORK_FRAZZLE), Day 5's main mission: two weirdboy towers built around a look at the
    // commands window, Frazzle charged and cast on an enemy marine; then a camp and two huts built, each card deployed.
    // Won, the last day's mission leaves the campaign on Day 5 with its victory.
    [Fact]
    public void TutorialSevenIsWonByTheOrksThroughTheirFrazzleStages()
    {
        string folder = DayFive("Orks");
        string output;
        using (Session session = Session.On(folder, null))
        {
            output = session.Run(ToMission("Orks", "Day5", "Tutorial7") + "frames 5; click TutorialContinueButton; tap PlotLeft0; "
                + "click ButtonWeirdboyTower; frames 5; click CommandsButton; click CommandsBackButton; show PanelTutorial; tap PlotLeft4; "
                + "click ButtonWeirdboyTower; frames 5; click CheckboxSpeed; frames 900; click CommandsButton; click O_CMD_Frazzle; show PanelTutorial");
            output += session.Run("tap " + session.Find("PrefabTacticalMarineUnit") + "; show PanelTutorial; frames 200; "
                + Session.Build("PlotLeft1", "MoonCamp") + Session.Build("PlotLeft2", "WarbossHut") + Session.Build("PlotLeft3", "WarbossHut"));
            output += PlayOn(session, new string[0], 0, 2, 4);
        }
        string campaign = PlayerRun.Run(Again("Orks") + "click CampaignButton; frames 40; click Day5; show Tutorial7", folder);

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("TutorialText \"Build a second Weirdboy Tower.\"", boxes[1]);
        Assert.Contains("TutorialText \"Tap an enemy unit to Frazzle it.\"", boxes[2]);
        Assert.Contains("TutorialText \"Now capture three lanes.\"", boxes[3]);
        Assert.Contains("Won Level: Tutorial7", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("Victory", PlayerRun.After(campaign, "show Tutorial7"));
    }

    // Tutorial10 for the Dark Angels (TT_DA_BASIC_PUZZLE), a skirmish: the Ork (lane 1) and the Gretchin (lane 3) come
    // and the tutorial holds them once the power klaw Ork is in the middle lane; a marine goes into the middle lane as
    // highlighted, the other into lane 3, then each card as it comes into lanes 1, 2 and 3 in turn, and it is won.
    [Fact]
    public void TutorialTenIsWonByTheDarkAngelsThroughTheirPuzzleStages()
    {
        string output;
        using (Session session = Session.On(DayThree("DarkAngels"), null))
        {
            output = session.Run(ToMission("DarkAngels", "Day3", "Tutorial10") + "frames 30; click TutorialContinueButton; click TutorialContinueButton; "
                + "click TutorialContinueButton; click TutorialContinueButton; click TutorialContinueButton; frames 900; show PanelTutorial; "
                + "drag PrefabCard(Clone)#2 Lane2; frames 5; show PanelTutorial") + Deploy(session, 3);
            // At most 150 rounds of 40 frames, with the lanes 1, 2 and 3 in turn.
            for (int round = 0; round < 150 && !Regex.IsMatch(output, "(Won|Lost) Level: "); round++)
                output += session.Run("frames 40") + Deploy(session, round % 3 + 1);
        }

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("HighlightMiddleLanePanel\n    TutorialText \"Deploy a unit in the highlighted lane.\"", boxes[1]);
        Assert.StartsWith("\nPanelTutorial\n>", boxes[2]);
        Assert.Contains("Won Level: Tutorial10", output);
        Assert.DoesNotContain("Exception", output);
    }

    // Tutorial10 for the Orks (TT_ORK_PUZZLE), a skirmish: while the tutorial holds the marines (lane 1, lane 3, and a
    // third with a frag grenade that came into lane 1), the hut's cards are collected as they come; two boyz go into
    // lane 3 and two into lane 1 as highlighted, the rest follow as the lanes' starts clear (two into lane 1 for each
    // into lane 3), and the skirmish is won.
    [Fact]
    public void TutorialTenIsWonByTheOrksThroughTheirPuzzleStages()
    {
        string output;
        using (Session session = Session.On(DayThree("Orks"), null))
        {
            output = session.Run(ToMission("Orks", "Day3", "Tutorial10") + "frames 30; click TutorialContinueButton; click TutorialContinueButton; "
                + "click TutorialContinueButton; click TutorialContinueButton; click TutorialContinueButton; frames 900; show PanelTutorial");
            // Six cards are collected, each time the player's last one on screen. A round with
            // none throws on index -1.
            for (int card = 0; card < 6; card++)
            {
                output += session.Run("frames 300");
                List<string> cards = OwnCards(session);
                output += session.Run("click " + cards[cards.Count - 1] + "; frames 5");
            }
            // The deploys follow the highlights: two into lane 3, then one into lane 1 for each
            // lane-1 box.
            output += Deploy(session, 3) + Deploy(session, 3) + session.Run("show PanelTutorial") + Deploy(session, 1) + session.Run("show PanelTutorial")
                + Deploy(session, 1);
            for (int round = 0; round < 120 && !Regex.IsMatch(output, "(Won|Lost) Level: "); round++)
                output += session.Run("frames 40") + Deploy(session, round % 3 == 2 ? 3 : 1);
        }

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("HighlightLane3Panel\n    TutorialText \"Deploy a unit in the highlighted lane.\"", boxes[1]);
        Assert.Contains("HighlightLane1Panel\n    TutorialText \"Deploy a unit in the highlighted lane.\"", boxes[2]);
        Assert.Contains("HighlightLane1Panel\n    TutorialText \"And one more in the highlighted lane.\"", boxes[3]);
        Assert.Contains("Won Level: Tutorial10", output);
        Assert.DoesNotContain("Exception", output);
    }

    // The Orks' Tutorial1 from a new profile registered through Player, played as the Dark Angels' is won: a camp and two
    // huts built through the tutorial's stages, then each card deployed as it comes into lanes 0, 2 and 4 in turn. Time
    // runs on to the win, which opens Day 2.
    [Fact]
    public void TutorialOneIsWonByTheOrksAsByTheDarkAngelsAndOpensDayTwo()
    {
        // A new data folder: the Orks' profile is registered during this run.
        string folder = PlayerRun.NewDataFolder();
        string output;
        using (Session session = Session.On(folder, null))
        {
            output = session.Run(Start.ToBattle("Orks", "Tutorial1") + "click SkipButton; frames 5; tap PlotLeft0; click ButtonMoonCamp; frames 5; "
                + "click TutorialContinueButton; tap PlotLeft1; click ButtonWarbossHut; frames 220; tap PlotLeft2; click ButtonWarbossHut; frames 200; "
                + "show PanelTutorial");
            output += Deploy(session, 2) + session.Run("click CheckboxSpeed");
            output += PlayOn(session, new string[0], 0, 2, 4);
        }
        // Tutorial5 in Day2's list shows Day 2 is open.
        string campaign = PlayerRun.Run(Again("Orks") + "click CampaignButton; frames 40; click Day2; show CampaignInterface", folder);

        Assert.Contains("HighlightAllLanesPanel\n    TutorialText \"Drag your card onto a lane to deploy the unit.\"", PlayerRun.Section(output, "show PanelTutorial"));
        Assert.Contains("Won Level: Tutorial1", output);
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("      Tutorial5\n", PlayerRun.After(campaign, "show CampaignInterface"));
    }

    // Tutorial2 (TT_GENERAL_DECK_AND_SPEED), on Day 1: two resource buildings and three producers built as its stages
    // ask (the third once the gold is there), fast forward, the first card collected and deployed; then each card
    // deployed as it comes, and the battle is won.
    [Theory]
    [InlineData("DarkAngels")]
    [InlineData("Orks")]
    public void TutorialTwoIsWonThroughItsDeckAndSpeedStages(string faction)
    {
        string output;
        using (Session session = Session.On(Start.WonDay1(faction), Start.Server(faction)))
        {
            // 1200 frames for the gold the third producer, on PlotLeft4, needs.
            output = session.Run(ToMission(faction, "Day1", "Tutorial2") + "frames 5; " + Session.Build("PlotLeft0", Resource(faction))
                + Session.Build("PlotLeft1", Resource(faction)) + Session.Build("PlotLeft2", Producer(faction)) + Session.Build("PlotLeft3", Producer(faction))
                + "frames 1200; " + Session.Build("PlotLeft4", Producer(faction)) + "show PanelTutorial; click CheckboxSpeed; frames 200; show PanelTutorial");
            // At least one of the player's cards must be on screen by now, or [0] throws.
            output += session.Run("click " + OwnCards(session)[0] + "; frames 10; show PanelTutorial") + Deploy(session, 2);
            output += PlayOn(session, new string[0], 0, 2, 4);
        }

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("FastForwardPanel\n    TutorialText \"Tap fast forward to speed up the battle.\"", boxes[1]);
        Assert.Contains("TutorialText \"Tap the card to collect it into your deck.\"", boxes[2]);
        Assert.Contains("TutorialText \"Cards wait in your deck until you deploy them.\"", boxes[3]);
        Assert.Contains("Won Level: Tutorial2", output);
        Assert.DoesNotContain("Exception", output);
    }
}
