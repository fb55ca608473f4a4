// The Imperial Guard's army, played from Player by a profile that has bought the Guard through the game's store
// with test-paid billing (Start.Server): the Valkyrie and the Bastion with their cards and upgrades, their Scions
// and officers in battle, the command and adrenaline skills, the three commands, and a raid against a Guard
// player's uploaded save. The battle is Day 2's Tutorial5 against the Orks; units are named with their instance
// number, so a test reads the screen before it drags them. On the screen, up is a higher lane: from lane 2's
// start, the player's walls of lanes 3 and 1 lie up and down, the enemy's wall of lane 2 ahead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class GuardArmyTests
{
    private static readonly string[] Valkyrie = { "IG_SKILL_Valkyrie", "IG_SKILL_HotshotVolleyGun", "IG_SKILL_DeepStrike", "IG_SKILL_GrenadeKrak", "IG_SKILL_MoveThroughCover" };
    private static readonly string[] Bastion = { "IG_SKILL_Bastion", "IG_SKILL_PowerSword", "IG_SKILL_RefractorField", "IG_SKILL_FireOnMyTarget", "IG_SKILL_GetBackInTheFight" };
    private static readonly string[] Command = { "IG_SKILL_Command1", "IG_SKILL_Command2", "IG_SKILL_Command3" };

    private static string[] Skills(params string[][] groups)
    {
        // Joins the groups in order; a skill named twice stays twice.
        List<string> skills = new List<string>();
        foreach (string[] group in groups)
            skills.AddRange(group);
        return skills.ToArray();
    }

    // The walls on the screen, in the order the battle makes them: lane 0's (the player's, the enemy's), lane 1's...
    private static string[] Walls(Session player)
    {
        // Index by that order: lane k's player wall is 2k and its enemy wall 2k + 1. So walls[4]
        // is lane 2's player wall and walls[5] its enemy wall.
        MatchCollection found = Regex.Matches(player.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)-\\d+)\\n");
        string[] walls = new string[found.Count];
        for (int i = 0; i < walls.Length; i++)
            walls[i] = found[i].Groups[1].Value;
        return walls;
    }

    // The number (NAME#N) of a card of the picture in the deck shown: the first, or the last.
    private static int Card(string deck, string picture, bool last = false)
    {
        // Cards are numbered from 1 in the order shown, and each card's picture is on the line
        // after its header. Returns 0 when no card has the picture.
        string[] lines = deck.Split('\n');
        int n = 0, found = 0;
        // Stops one line short so lines[i + 1] exists; a card header on the last line is not
        // counted.
        for (int i = 0; i + 1 < lines.Length; i++)
        {
            if (lines[i] == "  PrefabCard(Clone)")
            {
                n++;
                if (lines[i + 1] == "    Background <" + picture + ">" && (found == 0 || last))
                    found = n;
            }
        }
        return found;
    }

    private static int CommandPoints(string output)
    {
        // [^1] takes the last CommandAmount shown, the latest reading. Output without one throws.
        return int.Parse(Regex.Matches(output, "CommandAmount \"(\\d+)\"")[^1].Groups[1].Value);
    }

    // The build menu offers both once their skills are learnt; built, they leave a hundred of the profile's gold,
    // and their cards, made with every upgrade ticked (the command skills allow four), wait in the deck too dear.
    [Fact]
    public void AValkyrieAndABastionAreBuiltAndMakeTheirCardsWithEveryUpgradeTicked()
    {
        using (Session player = new Session("ImpG", Skills(Valkyrie, Bastion, Command)))
        {
            // PlotLeft0 is tapped and the menu shown before the Valkyrie is picked, so the test
            // can check that both buildings are offered.
            string built = player.Run(Start.ToBattle("ImpG") + "tap PlotLeft0; show IG_PanelBuildMenu; click ButtonValkyrie; "
                + Session.Build("PlotLeft1", "Bastion") + "frames 30; show PanelResources");
            string output = player.Run("tap " + player.Find("PrefabBuildingValkyrie") + "; click CheckboxUpg1; click CheckboxUpg2; click CheckboxUpg3; "
                + "click CheckboxUpg4; show SubPanelCardsIG; click TacticsBackButton; tap " + player.Find("PrefabBuildingBastion") + "; click CheckboxUpg1; "
                + "click CheckboxUpg2; click CheckboxUpg3; click CheckboxUpg4; show SubPanelCardsIG; click TacticsBackButton; frames 700; show PanelDeck");

            string menu = PlayerRun.Section(built, "show IG_PanelBuildMenu");
            Assert.Contains("  ButtonValkyrie\n    Background\n  ButtonBastion\n    Background\n", menu);
            Assert.Contains("GoldAmount \"100\"", PlayerRun.After(built, "show PanelResources"));
            // panels[1] is the Valkyrie's card panel and panels[2] the Bastion's; panels[0] is
            // what came before.
            string[] panels = output.Split("> show SubPanelCardsIG");
            Assert.Contains("CardCost \"250\"", panels[1]);
            Assert.Contains("UpgradesSelected \"4 of 4 upgrades selected\"", panels[1]);
            Assert.Contains("CheckboxUpg1\n    Icon <icon_ig_krak>\n    Price \"30\"\n  CheckboxUpg2\n    Icon <icon_ig_deep_strike>", panels[1]);
            Assert.Contains("CardCost \"280\"", panels[2]);
            Assert.Contains("UpgradesSelected \"4 of 4 upgrades selected\"", panels[2]);
            string deck = PlayerRun.After(output, "show PanelDeck");
            Assert.Contains("Background <card_ig_scion_nodeploy>\n    CardUpgradeGrenadeKrak <bubble_ig_krak>\n    CardUpgradeDeepStrike <bubble_ig_deep_strike>\n"
                + "    CardUpgradeVolleyGun <bubble_ig_volley_gun>\n    CardUpgradeAbilityMoveThroughCover <bubble_ig_move_through_cover>\n", deck);
            Assert.Contains("Background <card_ig_officer_nodeploy>\n    CardUpgradeAbilityRefractor <bubble_ig_refractor_field>\n    CardUpgradeGetBackInFight <bubble_ig_get_back_in_the_fight>\n"
                + "    CardUpgradePowersword <bubble_ig_power_sword>\n    CardUpgradeAbilityFireOnMyTarget <bubble_ig_fire_on_my_target>\n", deck);
        }
    }

    // A Scion (the Valkyrie's card with every upgrade: a volley gun, deep strike) dropped at lane 2's start throws a
    // krak grenade where the player taps, runs with move through cover, and walks to the enemy's wall, fighting the
    // Orks on the way. An officer (the Bastion retired once its card is made, for the gold of a guardsman from a
    // bunker retired in turn) rallies the guardsman in the next lane with Get back in the fight, marks the enemy's
    // wall with Fire on my target, raises his refractor field for its twenty seconds and walks on to that wall.
    [Fact]
    public void TheScionsAndTheOfficersWalkFightAndUseTheirAbilities()
    {
        using (Session player = new Session("ImpG", Skills(Valkyrie, Command)))
        {
            player.Run(Start.ToBattle("ImpG") + Session.Build("PlotLeft0", "Valkyrie") + "frames 30");
            string[] walls = Walls(player);
            // 700 frames give the card time to be made. walls[4], lane 2's player wall, drops the
            // Scion at lane 2's start.
            string dropped = player.Run("tap " + player.Find("PrefabBuildingValkyrie") + "; click CheckboxUpg1; click CheckboxUpg2; click CheckboxUpg3; "
                + "click CheckboxUpg4; click TacticsBackButton; frames 700; click PrefabCard(Clone); frames 5; drag PrefabCard(Clone) " + walls[4] + "; frames 45");
            // Looked up only after the drop, since its name carries an instance number.
            string scion = player.Find("PrefabScionVolleyGunUnit");
            // The tap on Lane2 after the help text picks the krak grenade's target; walls[5] is
            // lane 2's enemy wall.
            string output = player.Run("drag " + scion + " " + walls[6] + "; show PanelHelpText; tap Lane2; frames 30; show; drag " + scion + " "
                + walls[5] + "; frames 2; show " + scion + "; click CheckboxSpeed; frames 1200; show PanelResources");

            Assert.Contains("Spawned Unit | CardScion", dropped);
            Assert.Contains("HelpText \"Tap a target\"", PlayerRun.Section(output, "show PanelHelpText"));
            Assert.Contains("\nPrefabGrenadeKrak(Clone)\n", PlayerRun.Section(output, "show\n"));
            Assert.DoesNotContain("PrefabAbilityAura", PlayerRun.Section(output, "show " + scion));
            Assert.Matches("m_type: O_\\w+ requesting from \\w+ to TAKE_DAMAGE", PlayerRun.After(output, "frames 1200"));
            Assert.NotEqual(0, CommandPoints(output));
        }
        using (Session player = new Session("ImpG", Skills(Bastion, Command)))
        {
            player.Run(Start.ToBattle("ImpG") + Session.Build("PlotLeft0", "Bastion") + "frames 30");
            string[] walls = Walls(player);
            string bastion = player.Find("PrefabBuildingBastion");
            // The Bastion is retired after 500 frames, once its card is made; the bunker built
            // next makes the guardsman card.
            string deck = player.Run("tap " + bastion + "; click CheckboxUpg1; click CheckboxUpg2; click CheckboxUpg4; click TacticsBackButton; frames 500; "
                + "click PrefabCard(Clone); tap " + bastion + "; click RetireButton; frames 60; " + Session.Build("PlotLeft1", "Bunker") + "frames 150; show PanelDeck");
            // Card numbers come from a deck shown just before, and the deck is shown again after
            // every play.
            player.Run("click PrefabCard(Clone)#" + Card(deck, "card_ig_guardsman") + "; tap " + player.Find("PrefabBuildingBunker") + "; click RetireButton; "
                + "frames 5");
            deck = player.Run("show PanelDeck");
            player.Run("click PrefabCard(Clone)#" + Card(deck, "card_ig_guardsman") + "; frames 5; drag PrefabCard(Clone)#" + Card(deck, "card_ig_guardsman")
                + " Lane3; frames 5");
            deck = player.Run("show PanelDeck");
            player.Run("click PrefabCard(Clone)#" + Card(deck, "card_ig_officer") + "; frames 5; drag PrefabCard(Clone)#" + Card(deck, "card_ig_officer")
                + " Lane2; frames 5");
            string guardsman = player.Find("PrefabGuardsmanUnit"), officer = player.Find("PrefabOfficerChainswordUnit");
            // The guardsman is shown before and after the officer moves toward walls[2], so the
            // aura's arrival can be told apart.
            string output = player.Run("show " + guardsman + "; drag " + officer + " " + walls[2] + "; frames 2; show " + guardsman + "; drag " + officer + " "
                + walls[5] + "; tap " + walls[5] + "; frames 2; show " + walls[5] + "; show " + officer + "; drag " + officer + " " + walls[6] + "; frames 2; show "
                + officer + "; frames 600; show " + officer);

            Assert.DoesNotContain("PrefabAuraSergeant", PlayerRun.Section(output, "show " + guardsman));
            Assert.Contains("PrefabAuraSergeant(Clone)", PlayerRun.Section(PlayerRun.After(output, "drag " + officer + " " + walls[2]), "show " + guardsman));
            Assert.Contains("PrefabFireOnMyTargetFX.prefab(Clone)", PlayerRun.Section(output, "show " + walls[5]));
            // shown[1] follows the tap on walls[5], lane 2's enemy wall, and shown[2] the drag
            // toward walls[6]. shown[3] comes 600 frames later, twenty seconds at thirty frames a
            // second, when the refractor field has ended.
            string[] shown = output.Split("> show " + officer);
            Assert.DoesNotContain("RefractorField", shown[1]);
            Assert.Contains("RefractorField", shown[2]);
            Assert.DoesNotContain("PrefabAbilityAura", shown[2]);
            Assert.DoesNotContain("RefractorField", shown[3]);
            Assert.Matches("m_type: O_\\w+ requesting from \\w+ to TAKE_DAMAGE", PlayerRun.After(output, "frames 600"));
        }
    }

    // With the three command skills a card takes four upgrades (one without), with the three adrenaline skills the
    // deck has nine card slots (three without): the bunker's guardsman card with its frag grenade, sergeant, Aegis
    // and look out sir upgrades, which the sergeant's unit is spawned for.
    [Fact]
    public void TheCommandSkillsAllowFourUpgradesOnACardAndTheAdrenalineSkillsNineCardSlots()
    {
        using (Session player = new Session("ImpG", Skills(Command, new string[] { "IG_SKILL_Adrenaline1", "IG_SKILL_Adrenaline2", "IG_SKILL_Adrenaline3",
            "IG_SKILL_Aegis", "IG_SKILL_GrenadeFrag", "IG_SKILL_Sergeant", "IG_SKILL_LookOutSir" })))
        {
            player.Run(Start.ToBattle("ImpG") + Session.Build("PlotLeft0", "Bunker") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingBunker") + "; show SubPanelCardsIG; click CheckboxUpg1; click CheckboxUpg2; "
                + "click CheckboxUpg3; click CheckboxUpg4; show SubPanelCardsIG; click TacticsBackButton; frames 600; show PanelDeck; click PrefabCard(Clone); "
                + "frames 5; drag PrefabCard(Clone) Lane2; frames 5; show");

            Assert.Contains("UpgradesSelected \"0 of 4 upgrades selected\"", PlayerRun.Section(output, "show SubPanelCardsIG"));
            string ticked = PlayerRun.Section(PlayerRun.After(output, "click CheckboxUpg4"), "show SubPanelCardsIG");
            Assert.Contains("UpgradesSelected \"4 of 4 upgrades selected\"", ticked);
            Assert.Contains("CardCost \"165\"", ticked);
            string deck = PlayerRun.Section(output, "show PanelDeck");
            Assert.Contains("CardSlot8 <card_slot>", deck);
            Assert.Contains("Background <card_ig_guardsman>\n    CardUpgradeGrenadeFrag <bubble_ig_frag>\n    CardUpgradeSergeant <bubble_ig_sergeant>\n"
                + "    CardUpgradeAbilityAegis <bubble_ig_aegis>\n    CardUpgradeAbilityLookOut <bubble_ig_look_out_sir>\n", deck);
            Assert.Contains("\nPrefabGuardsmanSergeantUnit(Clone)-", PlayerRun.After(output, "show"));
        }
    }

    // Runs the battle on at double speed, the guardsmen the bunker makes going into lane 2 to fight the Orks for
    // command points (eight an Ork), until the player has the points and the battle has run the seconds (a command
    // is ready its time after the start); returns the resources then.
    private static string EarnCommandPoints(Session player, int points, int seconds, ref int frames)
    {
        string output = player.Run("show PanelResources");
        // At double speed fifteen frames make a battle second, so 120 s is 1800 frames. Each pass
        // runs 155 frames, so starting from zero the first call takes at least 12 passes (1860
        // frames).
        while (frames < seconds * 15 || CommandPoints(output) < points)
        {
            // Each pass plays a card into lane 2, sending more guardsmen to fight.
            output = player.Run("frames 150; click PrefabCard(Clone); frames 5; drag PrefabCard(Clone) Lane2; show PanelResources");
            frames += 155;
            // frames carries over between calls through ref. Past 6000 frames, 400 battle seconds,
            // the test fails and shows the last resources.
            Assert.True(frames < 6000, "too few command points: " + output);
        }
        return output;
    }

    // Storm Shard strikes a strip across the lanes where the player taps, the Leman Russ comes into the lane tapped
    // (its battle cannon fires where the player taps), and the Deathstrike missile, five seconds after its launch,
    // kills all on the field but the heroes (the Leman Russ among them). Each is paid from the command points (an
    // Ork or a Gretchin the Storm Shard kills gives its 8 or 4 points back at once).
    [Fact]
    public void EachOfTheThreeCommandsPaysItsCostAndDoesItsWork()
    {
        using (Session player = new Session("ImpG", "IG_SKILL_LemanRuss", "IG_SKILL_StormShard", "IG_SKILL_DeathstrikeMissile"))
        {
            player.Run(Start.ToBattle("ImpG") + Session.Build("PlotLeft0", "Bunker") + Session.Build("PlotLeft1", "Vox") + "click CheckboxSpeed");
            int frames = 0;
            // 23 points pay the Storm Shard's 8 and the Leman Russ's 15. 120 s is the Leman Russ's
            // ready time, the later of the two.
            string before = EarnCommandPoints(player, 23, 120, ref frames);
            string shard = player.Run("click CommandsButton; show IG_PanelTacticsMenuCommands; click IG_CMD_StormShard; tap Lane4; frames 1; "
                + "show PanelResources; show");
            string russ = player.Run("click CommandsButton; click IG_CMD_LemanRuss; tap Lane0; frames 1; show PanelResources; show");
            string tank = Regex.Match(russ, "\\n(PrefabLemanRussUnit\\(Clone\\)-\\d+)\\n").Groups[1].Value;
            // Walls(player)[1] is lane 0's enemy wall, ahead of the tank brought in at Lane0; the
            // tap after the help text aims the cannon.
            string cannon = player.Run("frames 30; drag " + tank + " " + Walls(player)[1] + "; show PanelHelpText; tap Lane0; frames 10; show");
            // The Deathstrike's price and ready time. frames already stands at 1860 or more, so
            // reaching 2700 frames takes at least 6 more passes.
            string launched = EarnCommandPoints(player, 20, 180, ref frames);
            // 250 frames are well past the missile's five seconds, which are 75 frames at double
            // speed.
            string strike = player.Run("click CommandsButton; click IG_CMD_DeathstrikeMissile; frames 1; show PanelResources; show; frames 250; show");

            string window = PlayerRun.Section(shard, "show IG_PanelTacticsMenuCommands");
            // The Deathstrike shows disabled because the battle hasn't yet run its 180 s.
            Assert.Contains("IG_CMD_DeathstrikeMissile\n    Image <command_ig_deathstrike_missile_disabled>\n    Time \"180s\"\n    Price \"20\"", window);
            Assert.Contains("IG_CMD_LemanRuss\n    Image <command_ig_leman_russ>\n    Time \"120s\"\n    Price \"15\"", window);
            Assert.Contains("IG_CMD_StormShard\n    Image <command_ig_storm_shard>\n    Time \"60s\"\n    Price \"8\"", window);
            // The shard's kills return 8 an Ork and 4 a Gretchin after its 8 is paid, so the
            // refund must be a multiple of 4. From 30 points, killing one of each leaves 30 - 8 +
            // 12 = 34, a refund of 12.
            int refund = CommandPoints(shard) - (CommandPoints(before) - 8);
            Assert.True(refund >= 0 && refund % 4 == 0, "Storm Shard's price not paid: " + refund);
            Assert.Contains("\nPrefabStormShard(Clone)\n", PlayerRun.After(shard, "show"));
            Assert.Equal(CommandPoints(shard) - 15, CommandPoints(russ));
            Assert.Contains("HelpText \"Tap a target\"", PlayerRun.Section(cannon, "show PanelHelpText"));
            Assert.Contains("\nPrefabCannonShell(Clone)\n", PlayerRun.After(cannon, "show"));
            Assert.Equal(CommandPoints(launched) - 20, CommandPoints(PlayerRun.Section(strike, "show PanelResources")));
            string launch = PlayerRun.Section(strike, "show\n");
            Assert.Contains("\nPrefabDeathStrikeMissile.prefab(Clone)\n", launch);
            // The Orks and guardsmen on the field at launch must all be gone afterwards, while the
            // Leman Russ, a hero, stays.
            MatchCollection fighting = Regex.Matches(launch, "\\n((PrefabUnitOrk|PrefabGuardsmanUnit)\\(Clone\\)-\\d+)\\n");
            Assert.NotEmpty(fighting);
            string after = PlayerRun.After(strike, "show");
            foreach (Match unit in fighting)
                Assert.DoesNotContain(unit.Groups[1].Value, after);
            Assert.Contains(tank, after);
            Assert.DoesNotContain("Exception", before + shard + russ + cannon + launched + strike);
        }
    }

    // In this process, on a game server started here: a Guard player registered through the game's ServerComms
    // saves a multiplayer profile with the skills learnt, which the game uploads to the server (as it does when it
    // saves a multiplayer profile after a match or a change).
    private static GameServer ServerWithGuardSave(params string[] skills)
    {
        GameServer server = Start.StartServer();
        string folder = PlayerRun.NewDataFolder();
        // Set before Start.GameData runs and the NetworkController is added; SOV_SERVER is cleared
        // again in finally.
        System.Environment.SetEnvironmentVariable("SOV_SERVER", server.Url);
        System.Environment.SetEnvironmentVariable("SOV_DATA", folder);
        Start.GameData();
        GameObject services = new GameObject("Services");
        try
        {
            services.AddComponent<NetworkController>();
            // Frames run after each step so the controller and the registration can act before the
            // next step uses them.
            Engine.RunFrames(5);
            Game.Instance.fileController.InitPlayerData();
            NetworkController.SERVERCOMMS.Register("guard@example.com", "hash", "Guard", r => { });
            Engine.RunFrames(3);
            MultiplayerPlayerData profile = new MultiplayerPlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction("ImpG"));
            foreach (string skill in skills)
                profile.faction.GetSkill(skill).Learn(false);
            profile.SaveAndUpload();
            Engine.RunFrames(5);
        }
        finally
        {
            // The services object and the data folder go even when a step throws; the server is
            // returned still running, for the caller to stop.
            UnityEngine.Object.DestroyImmediate(services);
            System.Environment.SetEnvironmentVariable("SOV_SERVER", null);
            Directory.Delete(folder, true);
        }
        return server;
    }

    // A Dark Angels player's search times out into a raid against the Guard player's save: the Guard AI, with the
    // save's skills and its raid definition, builds its Valkyrie and Bastion and sends their Scions and officers,
    // with the upgrades the skills allow (a Scion that deep strikes among them).
    [Fact]
    public void ARaidAgainstAnUploadedGuardSaveLetsTheGuardAIBuildAndUseItsArmy()
    {
        GameServer server = ServerWithGuardSave(Skills(Valkyrie, Bastion, Command, new string[] { "IG_SKILL_Aegis", "IG_SKILL_GrenadeFrag",
            "IG_SKILL_Sergeant", "IG_SKILL_LookOutSir", "IG_SKILL_Adrenaline1", "IG_SKILL_Adrenaline2", "IG_SKILL_Adrenaline3" }));
        try
        {
            // 905 frames run the search to its timeout. 4000 frames at double speed, about 267
            // battle seconds, give the Guard AI time to build and send its units.
            string output = PlayerRun.Run("click DebugButton; click ToggleMultiplayerDebug; click BackButton; " + Start.Register
                + "click FactionBattleButton; frames 905; click ConfirmButton; frames 60; click ContinueButton; click CheckboxSpeed; frames 4000; show",
                null, server.Url);

            string raid = PlayerRun.After(output, "click ConfirmButton");
            Assert.Contains("Started Raid: ", raid);
            Assert.Contains("Generated Card | CardScion", raid);
            Assert.Contains("Generated Card | CardOfficer", raid);
            string screen = PlayerRun.After(output, "show");
            Assert.Contains("\nPrefabBuildingValkyrie(Clone)-", screen);
            Assert.Contains("\nPrefabBuildingBastion(Clone)-", screen);
            Assert.Matches("\\nPrefabScion(VolleyGun)?Unit\\(Clone\\)-", screen);
            Assert.Matches("\\nPrefabOfficer(Chainsword|Powersword)Unit\\(Clone\\)-", screen);
            Assert.DoesNotContain("Exception", output);
        }
        finally
        {
            // Stopped even when an assertion fails.
            server.Stop();
        }
    }
}
