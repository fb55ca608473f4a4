// The battle's flow, played from Player as a player would: pause, speed, restart and leave; the tutorials;
// winning a skirmish, its results and the saved medals; messages, music, unit dialogue and audio settings.
// Dark Angels throughout; battles on Day 2 with a profile that has won Day 1 (as in BattlefieldTests), or on Day 3.
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class BattleFlowTests
{
    /// <summary>
    /// The card a Dark Angels drop pod makes. Counting it in a deck's output gives the number of
    /// cards there.
    /// </summary>
    private const string Card = "Background <card_da_tactical>";

    /// <summary>
    /// Runs the route to the level, then the commands. With no folder, the profile comes from
    /// Start.WonDay1.
    /// </summary>
    private static string Play(string level, string commands, string folder = null)
    {
        return PlayerRun.Run(Start.ToBattle("DarkAngels", level) + commands, folder ?? Start.WonDay1("DarkAngels"));
    }

    /// <summary>
    /// Counts whole, non-overlapping occurrences, since the split gives one more piece than there
    /// are matches. For example, "a,b,a" split on "a" gives three pieces, so the count is 2.
    /// </summary>
    private static int Count(string text, string part)
    {
        return text.Split(part).Length - 1;
    }

    [Fact]
    public void TheMenuAndThePauseButtonStopTheBattleUntilResumed()
    {
        string output = Play("Tutorial5", "tap PlotLeft0; click ButtonDropPod; click MenuButton; show PanelMenu; frames 400; "
            + "show PanelDeck; click ResumeButton; frames 210; show PanelDeck; click PrefabCard(Clone); click PauseButton; frames 400; "
            + "show PanelDeck; click PauseButton; frames 330; show PanelDeck");

        Assert.Contains("ResumeButton <button_active>\n    Label \"Resume\"", PlayerRun.After(output, "show PanelMenu"));
        // Element 0 is what came before the first show; element i is the output from the i-th show
        // on. Paused, or with the menu open, 400 frames add no card. Running, 210 frames and then
        // 330 frames each add one.
        string[] decks = output.Split("> show PanelDeck");
        Assert.Equal(0, Count(decks[1], Card));
        Assert.Equal(1, Count(decks[2], Card));
        Assert.Equal(1, Count(decks[3], Card));
        Assert.Equal(2, Count(decks[4], Card));
    }

    [Fact]
    public void FastForwardRunsTheBattleAtTwiceTheSpeed()
    {
        string output = Play("Tutorial5", "click CheckboxSpeed; tap PlotLeft0; click ButtonDropPod; frames 75; show PanelDeck; "
            + "frames 30; show PanelDeck");

        // At double speed the first card comes between frame 75 and frame 105 (75 + 30). The first
        // test waits 210 frames at normal speed for one.
        string[] decks = output.Split("> show PanelDeck");
        Assert.Equal(0, Count(decks[1], Card));
        Assert.Equal(1, Count(decks[2], Card));
    }

    [Fact]
    public void TheMenuRestartsTheBattleAndGoesBackToTheCampaign()
    {
        string output = Play("Tutorial5", "tap PlotLeft0; click ButtonDropPod; frames 10; click MenuButton; click RestartButton; "
            + "frames 30; click ContinueButton; frames 30; show Lanes; show GoldAmount; click MenuButton; click CampaignButton; "
            + "frames 40; show CampaignInterface");

        // After the restart PlotLeft0 has no child under Lane0, so the drop pod is gone, and the
        // gold is back to 500.
        string restart = PlayerRun.After(output, "click RestartButton");
        Assert.Contains("[MUSIC] - Music System Reset", restart);
        Assert.Contains("Started Level: Tutorial5", restart);
        Assert.Contains("  Lane0\n  PlotLeft0\n", PlayerRun.After(output, "show Lanes"));
        Assert.Contains("GoldAmount \"500\"", PlayerRun.After(output, "show GoldAmount"));
        string campaign = PlayerRun.After(output, "show CampaignInterface");
        Assert.Contains("Day2\n        Label \"Day 2\"", campaign);
        Assert.DoesNotContain("PanelMenu", campaign);
    }

    // Tutorial1 (a new profile's first battle) from its first stage to the deployment of the first unit, which the
    // enemy answers.
    [Fact]
    public void TutorialOneWalksItsStagesAsThePlayerBuildsAndDeploys()
    {
        string output = PlayerRun.Run(Start.ToBattle("DarkAngels", "Tutorial1") + "click SkipButton; frames 5; show PanelTutorial; tap PlotLeft0; "
            + "show PanelTutorial; click ButtonHyperios; frames 5; show PanelTutorial; click TutorialContinueButton; "
            + "show PanelTutorial; tap PlotLeft1; click ButtonDropPod; frames 60; show PanelTutorial; frames 160; "
            + "show PanelTutorial; tap PlotLeft2; click ButtonDropPod; frames 200; show PanelTutorial; click PrefabCard(Clone); "
            + "frames 10; drag PrefabCard(Clone) Lane2; frames 5; show PanelTutorial");

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("FreeBuildSlotPanel\n    TutorialText \"Tap an empty plot and build a resource building.\"", boxes[1]);
        // Right after the plot is tapped, the tutorial panel shows with no child before the next
        // prompt, so no box is up.
        Assert.StartsWith("\nPanelTutorial\n>", boxes[2]);
        Assert.Contains("PrimaryResourcePanel\n    TutorialText \"This is your main resource.", boxes[3]);
        Assert.Contains("TutorialContinueButton", boxes[3]);
        Assert.Contains("FreeBuildSlotPanel\n    TutorialText \"Now tap another empty plot and build a unit producer.\"", boxes[4]);
        Assert.Contains("BuildBarHighlightPanel\n    TutorialText \"The bar shows how long until your next card is ready.\"", boxes[5]);
        Assert.Contains("FreeBuildSlotPanel\n    TutorialText \"Build on another empty plot.\"", boxes[6]);
        Assert.Contains("HighlightAllLanesPanel\n    TutorialText \"Drag your card onto a lane to deploy the unit.\"", boxes[7]);
        Assert.Contains("Spawned Unit | CardTacticalMarine", boxes[7]);
        Assert.Contains("PlainBoxPanel\n    TutorialText \"The enemy is coming!", boxes[8]);
    }

    // Tutorial1 played on to its end at double speed: each card the producers make goes into lane 0, 2 or 4 in
    // turn; the marines walk, fight the Orks and break the walls, and taking three lanes wins the battle. The won
    // main mission opens Day 2, as a new run of the game shows.
    [Fact]
    public void TutorialOneIsWonByTakingThreeLanesAndOpensDayTwo()
    {
        StringBuilder deploys = new StringBuilder();
        // Precedence makes this "Lane" + ((i % 3) * 2), so i = 1, 2, 3 give Lane2, Lane4, Lane0.
        // Each turn is 130 frames, 10400 frames in all.
        for (int i = 1; i <= 80; i++)
            deploys.Append("frames 125; click PrefabCard(Clone); frames 5; drag PrefabCard(Clone) Lane" + i % 3 * 2 + "; ");
        string folder = PlayerRun.NewDataFolder();
        string output = PlayerRun.Run(Start.ToBattle("DarkAngels", "Tutorial1") + "click SkipButton; frames 5; tap PlotLeft0; "
            + "click ButtonHyperios; frames 5; click TutorialContinueButton; tap PlotLeft1; click ButtonDropPod; frames 220; "
            + "tap PlotLeft2; click ButtonDropPod; frames 200; click PrefabCard(Clone); frames 10; drag PrefabCard(Clone) Lane2; "
            + "click CheckboxSpeed; " + deploys + "show PanelResultsScreen", folder);
        // A second run on the same folder, without the route, so what it shows comes from the
        // saved profile.
        string campaign = PlayerRun.Run("click CampaignButton; frames 40; click Day2; show CampaignInterface", folder);

        Assert.Contains("Won Level: Tutorial1", output);
        Assert.Contains("ResultsLabel \"Victory\"", PlayerRun.After(output, "show PanelResultsScreen"));
        Assert.Contains("      Tutorial5\n", PlayerRun.After(campaign, "show CampaignInterface"));
    }

    // A battle left to the AI: its Orks break three of the player's walls, take the lanes, and the battle is lost.
    [Fact]
    public void ABattleIsLostWhenTheEnemyTakesThreeLanes()
    {
        // 7500 frames at double speed, with nothing built or deployed.
        string output = Play("Tutorial5", "click CheckboxSpeed; frames 7500; show PanelResultsScreen");

        Assert.Contains("Lost Level: Tutorial5", output);
        Assert.Contains("ResultsLabel \"Defeat\"", PlayerRun.After(output, "show PanelResultsScreen"));
    }

    // Tutorial10's puzzle tutorial to its end: the player reads on, the enemy waves come, and only a unit
    // deployed in the middle lane ends it. It is on Day 3, which asks for the Frag grenade skill when it opens.
    [Fact]
    public void TheSkirmishTutorialRunsToItsEnd()
    {
        // The profile has won Tutorial1 and Tutorial5 and has learnt DA_SKILL_GrenadeFrag, the
        // skill Day 3 asks for.
        string output = Play("Tutorial10", "show PanelTutorial; click TutorialContinueButton; show PanelTutorial; "
            + "click TutorialContinueButton; show PanelTutorial; click TutorialContinueButton; show PanelTutorial; show SkirmishPanel; "
            + "click TutorialContinueButton; click TutorialContinueButton; show PanelTutorial; frames 900; show PanelTutorial; "
            + "drag PrefabCard(Clone)#1 Lane1; show PanelTutorial; drag PrefabCard(Clone)#2 Lane2; frames 5; show PanelTutorial",
            Start.Won("DarkAngels", new string[] { "Tutorial1", "Tutorial5" }, "DA_SKILL_GrenadeFrag"));

        string[] boxes = output.Split("> show PanelTutorial");
        Assert.Contains("PlainBoxTopPanel\n    TutorialText \"In a skirmish you fight the enemy waves", boxes[1]);
        Assert.Contains("AllBuildSlotPanel\n    TutorialText \"Your buildings are fixed", boxes[2]);
        Assert.Contains("DeckHighlightPanel\n    TutorialText \"Use the cards in your deck wisely.\"", boxes[3]);
        Assert.Contains("PlainBoxPanel\n    TutorialText \"This counter shows the enemies left.\"", boxes[4]);
        // The enemy counter is still empty while its box is up.
        Assert.Contains("SkirmishPanel\n  RemainingEnemies \"\"\n  TutorialHighlight", boxes[4]);
        Assert.Contains("PlainBoxPanel\n    TutorialText \"Here they come!\"", boxes[5]);
        // The 900-frame wait brings three enemy units. None come after it, through the drag to
        // Lane1.
        Assert.Equal(3, Count(boxes[5], "Creating Unit"));
        Assert.Contains("HighlightMiddleLanePanel\n    TutorialText \"Deploy a unit in the highlighted lane.\"", boxes[6]);
        Assert.DoesNotContain("Creating Unit", boxes[6]);
        Assert.Contains("HighlightMiddleLanePanel", boxes[7]);
        // boxes[7] holds the drag to Lane2, the middle lane, and its spawn.
        Assert.Contains("Spawned Unit | CardTacticalMarine", boxes[7]);
        // After that spawn the panel has no box, so the tutorial is over.
        Assert.StartsWith("\nPanelTutorial\n>", boxes[8]);
    }

    // Skirmish2: the AI has no waves, so the battle is won once its (empty) field has stayed clear; the results
    // show the medals earned (first strike and victory, not the special one: a skirmish player holds one lane,
    // so the game counts two lanes lost), a medal's popup, the XP bar and the stats; the medals are saved and a
    // new run of the game shows them on the campaign map.
    [Fact]
    public void AWonSkirmishShowsItsResultsAndSavesItsMedals()
    {
        string folder = Start.WonDay1("DarkAngels");
        string output = Play("Skirmish2", "frames 200; show PanelResultsScreen; click FirstStrike; show ConfirmPopup; "
            + "click OkButton; frames 5; show PanelResultsScreen", folder);
        string campaign = PlayerRun.Run("click CampaignButton; frames 40; click Day2; show Skirmish2", folder);

        Assert.Contains("Won Level: Skirmish2 | Single Player - DarkAngels", output);
        Assert.Contains("EarnedXP | DarkAngels | 500", output);
        // This is the first results screen, before the popup. The last one, after OkButton, is
        // checked further down.
        string results = output.Split("> show PanelResultsScreen")[1];
        // The order is the screen's. SpecialMedal is listed but hidden, and the level on the map
        // leaves it out.
        Assert.Contains("ResultsLabel \"Victory\"\n  FirstStrike\n  Victory\n  SpecialMedal [hidden]\n", results);
        // The 500 XP earned, on a bar from 0 to 1000.
        Assert.Contains("BottomXP \"0\"\n  TopXP \"1000\"", results);
        Assert.Contains("Kills \"0\"\n  Losses \"0\"", results);
        Assert.Contains("CampaignBtn", results);
        Assert.Contains("m_title \"First Strike\"\n  m_body \"You fought this battle for the first time.\"", PlayerRun.After(output, "show ConfirmPopup"));
        Assert.Contains("ResultsLabel \"Victory\"", PlayerRun.After(output, "show PanelResultsScreen"));
        string level = PlayerRun.After(campaign, "show Skirmish2");
        Assert.Contains("Checkmark\n  FirstStrike\n  Victory\n", level);
        Assert.DoesNotContain("SpecialMedal", level);
    }

    [Fact]
    public void ARefusedBuildShowsAMessageOnTheHudThatFades()
    {
        // Tutorial5 starts at 500 and a drop pod costs 150 (its retire refunds half, 75). Three
        // pods leave 50, so the fourth lacks 100.
        string build = "click ButtonDropPod; ";
        string output = Play("Tutorial5", "tap PlotLeft0; " + build + "tap PlotLeft1; " + build + "tap PlotLeft2; " + build
            + "tap PlotLeft3; " + build + "show PanelHUDText; frames 150; show PanelHUDText");

        string message = "HUDText \"Not enough Requisition: 100 more needed\"";
        string[] screens = output.Split("> show PanelHUDText");
        Assert.Contains(message, screens[1]);
        // 150 frames later the message is gone.
        Assert.DoesNotContain(message, screens[2]);
    }

    [Fact]
    public void TheBattleMusicFollowsTheSkirmishToItsWin()
    {
        string output = Play("Skirmish2", "frames 200");

        string[] steps = { "Set Music Intensity = One", "Set Music Intensity = Two", "Set Music Intensity = Three",
            "Set Music Intensity = Win", "[MUSIC] - Music System Reset" };
        // Each step must appear after the one before it, and all of them after the level start.
        // IndexOf gives -1 for a missing step, which fails next > at.
        int at = output.IndexOf("Started Level: Skirmish2");
        foreach (string step in steps)
        {
            int next = output.IndexOf(step, at);
            Assert.True(next > at, step);
            at = next;
        }
    }

    // A unit's READY line plays when it is deployed, one of its takes; another line within 2 s of any line is
    // refused (global cooldown), the same line within 10 s too (line cooldown). The battle sorts the lines for
    // both its factions: an enemy unit's line is found too, and its unit keeps it (not the player's team).
    [Fact]
    public void DeployedUnitsSayTheirLinesWithinTheirCooldowns()
    {
        string output = Play("Skirmish1", "click SkipButton; frames 330; drag PrefabCard(Clone)#1 Lane3; frames 30; "
            + "drag PrefabCard(Clone)#1 Lane3; frames 90; click PrefabCard(Clone)#1; frames 5; drag PrefabCard(Clone)#1 Lane2");

        // deploys[i] is the output from the i-th drag on. The first drag plays the line. The
        // second, 30 frames later, meets the global cooldown. The third, 95 frames after that,
        // meets the line cooldown.
        string[] deploys = output.Split("> drag PrefabCard(Clone)#1 Lane");
        Assert.Matches("SUCESS Played: speech_tacticalmarine_ready_[12] \\(AudioClip\\)\tUnit:PrefabTacticalMarineUnit", deploys[1]);
        Assert.Contains("FAILED TriggerLine: READY\t\t|| GLOBAL cooldown failed", deploys[2]);
        Assert.Contains("FAILED TriggerLine: READY\t\t|| LINE cooldown failed", deploys[3]);
        // All three drags still deploy, because a refused line does not stop the spawn.
        Assert.Equal(3, Count(output, "Spawned Unit | CardTacticalMarine"));
        // The line is refused for its unit's team, so the battle found the enemy's line.
        Assert.Matches("FAILED TriggerLine: speech_(ork|gretchin)_ready_[12]\t\t\\|\\| UNIT is not the player's team", output);
    }

    // The audio settings, set as a settings control would and applied, are saved in the preferences; a new run
    // reads them back, so they are still there when the next change is saved.
    [Fact]
    public void TheAudioSettingsAreKeptInThePreferences()
    {
        string folder = PlayerRun.NewDataFolder();
        PlayerRun.Run("send Audio set_musicVolumeSetting 0.25; send Audio set_mute true; send Audio ApplySettingsChange", folder);
        // The preferences file is stored encrypted and is read here as text.
        string first = SimpleEncryption.DecryptFile(Path.Combine(folder, "Preferences.xml"));
        PlayerRun.Run("send Audio set_sfxVolumeSetting 0.5; send Audio ApplySettingsChange", folder);
        string second = SimpleEncryption.DecryptFile(Path.Combine(folder, "Preferences.xml"));

        Assert.Contains("<AudioPrefs MUTE=\"True\" SFX_VOL=\"1\" SPEECH_VOL=\"1\" MUSIC_VOL=\"0.25\" />", first);
        // MUTE and MUSIC_VOL from the first run survive the second run, which changed only
        // SFX_VOL. So the second run read them back before saving.
        Assert.Contains("<AudioPrefs MUTE=\"True\" SFX_VOL=\"0.5\" SPEECH_VOL=\"1\" MUSIC_VOL=\"0.25\" />", second);
    }
}
