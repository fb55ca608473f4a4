// The packs the store sells, played from Player by an account that bought them all through the game's store
// with the test's own paid billing (Start.Buy): the Terminator and Dreadnought commands, their skills learnt in
// the skill tree; a learnt pack skill after a new start; the Stormboyz' rokkit pack and Warpath; the Bad Moons
// and Death Skulls. Units are named with their instance number, so a test reads the screen before it drags them.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class PacksTests
{
    /// <summary>
    /// The server and its preferences are made once and shared by every test in this class.
    /// </summary>
    private static GameServer s_server;
    private static string s_prefs;

    // The account that bought every pack, on its game server (Start.Buy).
    private static void Bought()
    {
        // The first caller makes the purchases; every later call reuses them.
        if (s_server == null)
            s_server = Start.Buy(out s_prefs, InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_TERMINATOR,
                InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED, InAppPurchaseValidator.InAppPurchaseID_e.IAP_ORKS_STORMBOYANDWARPATH,
                InAppPurchaseValidator.InAppPurchaseID_e.IAP_ORKS_BADORKS, InAppPurchaseValidator.InAppPurchaseID_e.IAP_ORKS_DEATHORKS);
    }

    private static string Server
    {
        get
        {
            // Bought runs first, so Url is never read from a null server.
            Bought();
            return s_server.Url;
        }
    }

    // The Orks chosen in the multiplayer menus (the buyer logs in), then the main menu.
    private const string Orks = "click MultiplayerButton; frames 30; click Orks Button#3; frames 5; click MainMenuButton; frames 40; ";

    // A data folder logged in to the buyer's account (its preferences), with a profile of the faction that has won
    // Day 1, has the experience (a skill point each 1000) and learnt the skills (Start.Won).
    private static string Buyer(string faction, int experience, params string[] skills)
    {
        Bought();
        string folder = Start.Won(faction, new string[] { "Tutorial1" }, experience, skills);
        // This overwrites the preferences Start.Won wrote, so the folder logs in to the buyer's
        // account.
        File.Copy(s_prefs, Path.Combine(folder, "Preferences.xml"), true);
        return folder;
    }

    private static int Amount(string screen, string label)
    {
        // A missing label leaves an empty group, and int.Parse then throws, so the test fails.
        return int.Parse(Regex.Match(screen, label + " \"(\\d+)\"").Groups[1].Value);
    }

    // Both skills learnt with the profile's two skill points; both commands on lane 1, the Terminator from the Rhino's
    // panel when ready (at 90 s), the Dreadnought from the Stormraven's 30 s later (at 120 s). The walks are read from
    // the game's own measure of a drag from the Dreadnought (a unit with an ability): to the Terminator, ahead; and to
    // lane 2's wall, first upwards, then, once it has walked on, farther and to its back, which chooses its
    // flamethrower spin.
    [Fact]
    public void TheTerminatorAndDreadnoughtCommandsArePaidForTheirUnitsWalkAndTheDreadnoughtSpinsItsFlamethrower()
    {
        // 2000 experience gives the two skill points needed for both commands.
        using (Session player = Session.On(Buyer("DarkAngels", 2000, "DA_SKILL_Stormraven", "DA_SKILL_Rhino"), Server))
        {
            string battle = player.Run("click CampaignButton; frames 40; click SkillsButton; frames 40; click HeroSkillsButton; "
                + "click SkillButtonDA_SKILL_Terminator; click LearnButton; click SkillButtonDA_SKILL_Dreadnought; click LearnButton; "
                + "click ReturnButton; frames 40; click Day2; click Tutorial5; click FightButton; frames 30; click ContinueButton; frames 30; show");
            // Index 4 is the player's wall of lane 2 (walls pair up per lane, the player's first).
            string wall = Regex.Matches(battle, "\\n(PrefabUnitWall\\(Clone\\)-?\\d+)\\n")[4].Groups[1].Value;
            player.Run(Session.Build("PlotLeft0", "Rhino") + "frames 60");
            // Command points from resolve mode while the commands get ready; the Rhino retired for a Stormraven.
            string rhino = player.Find("PrefabBuildingRhino");
            player.Run("tap " + rhino + "; click CheckboxResourceMode; click TacticsBackButton; frames 2640");
            // The two PanelResources shows bracket the command: the first section is before it,
            // the last after.
            string terminator = player.Run("tap " + rhino + "; frames 2; show DA_PanelTacticsMenu; show PanelResources; click DA_CMD_Terminator; "
                + "tap Lane1; show PanelResources; show");
            // The Stormraven goes on the slot the retired Rhino leaves.
            player.Run("tap " + rhino + "; frames 2; click RetireButton; frames 810; " + Session.Build("PrefabBuildingSlot(Clone)", "Stormraven")
                + "frames 60");
            string dreadnought = player.Run("show PanelResources; tap " + player.Find("PrefabBuildingStormraven") + "; frames 2; "
                + "show DA_PanelTacticsMenu; click DA_CMD_Dreadnought; tap Lane1; show PanelResources; frames 35");
            string dread = player.Find("PrefabDreadnoughtUnit");
            string walk = player.Run("drag " + dread + " " + wall + "; drag " + dread + " " + player.Find("PrefabTerminatorMarineUnit")
                + "; show " + dread + "; frames 150; drag " + dread + " " + wall + "; show " + dread + "; frames 40; show " + dread
                + "; show PanelResources; frames 240; show PanelHUDElements; show PanelResources");

            Assert.Contains("DA_CMD_Terminator\n    Image <command_da_terminator>\n    Time \"90s\"\n    Price \"10\"", terminator);
            Assert.Equal(Amount(PlayerRun.Section(terminator, "show PanelResources"), "CommandAmount") - 10,
                Amount(PlayerRun.After(terminator, "show PanelResources"), "CommandAmount"));
            Assert.Contains("\nPrefabTerminatorMarineUnit(Clone)", PlayerRun.After(terminator, "show\n"));
            Assert.Contains("DA_CMD_Dreadnought\n    Image <command_da_dreadnought>\n    Time \"120s\"\n    Price \"10\"", dreadnought);
            string before = PlayerRun.Section(dreadnought, "show PanelResources"), after = PlayerRun.After(dreadnought, "show PanelResources");
            // The Dreadnought costs both resources: 20 gold and 10 command points.
            Assert.Equal(Amount(before, "GoldAmount") - 20, Amount(after, "GoldAmount"));
            Assert.Equal(Amount(before, "CommandAmount") - 10, Amount(after, "CommandAmount"));

            // drags[1] is the Dreadnought to the wall at the start, drags[2] the Dreadnought to
            // the Terminator, and drags[3] the Dreadnought to the wall after 150 frames.
            string[] drags = walk.Split("> drag ");
            Assert.True(PlayerRun.Drag(drags[2]) > PlayerRun.Drag(drags[1]), "the Terminator is not ahead: " + walk);
            Assert.True(PlayerRun.Drag(drags[3]) > PlayerRun.Drag(drags[1]), "the Dreadnought has not walked: " + walk);
            // shown[1] follows the first drags, shown[2] the drag that starts the spin, and
            // shown[3] the spin's end 40 frames later.
            string[] shown = walk.Split("> show " + dread);
            Assert.Contains("PrefabAbilityAura", shown[1]);
            Assert.DoesNotContain("PrefabAbilityAura", shown[2]);
            Assert.Contains("Flamer_FX_Node\n    PrefabEffectFlamethrower(Clone)", shown[2]);
            Assert.DoesNotContain("PrefabEffectFlamethrower", shown[3]);
            Assert.Contains("PrefabDreadnoughtTimeBar(Clone)", PlayerRun.After(walk, "show PanelHUDElements"));
            // Over 240 frames the gold falls, which is the Dreadnought's upkeep.
            Assert.True(Amount(PlayerRun.After(walk, "show PanelResources"), "GoldAmount")
                < Amount(PlayerRun.Section(walk, "show PanelResources"), "GoldAmount"), "no upkeep paid: " + walk);
            Assert.DoesNotContain("Exception", battle + terminator + dreadnought + walk);
        }
    }

    // Unbought, the Rhino's and the Stormraven's panels hold no Terminator or Dreadnought button (the commands
    // window's init removes them); each panel still opens, its card ticks on once it is closed, and it retires.
    [Fact]
    public void UnboughtTheRhinosAndStormravensPanelsHoldNoPackButtonAndStillWork()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Stormraven", "DA_SKILL_Rhino"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "Rhino") + "frames 30; " + Session.Build("PlotLeft1", "Stormraven")
                + "frames 30");
            string rhino = player.Find("PrefabBuildingRhino");
            string output = player.Run("tap " + rhino + "; frames 2; show DA_PanelTacticsMenu; click TacticsBackButton; frames 30; tap "
                + player.Find("PrefabBuildingStormraven") + "; frames 2; show DA_PanelTacticsMenu; click RetireButton; frames 30; tap " + rhino
                + "; frames 2; show DA_PanelTacticsMenu; show");

            string[] panels = output.Split("> show DA_PanelTacticsMenu");
            Assert.Contains("RetireImage <rhino_button>", panels[1]);
            Assert.Contains("RetireImage <stormraven_button>", panels[2]);
            Assert.DoesNotContain("DA_CMD_", output);
            string progress = "CardProgress \\[[\\d.]+\\]";
            // The card progress seen in the first and third Rhino panels must differ, showing the
            // card ran on while the panel was closed.
            Assert.NotEqual(Regex.Match(panels[1], progress).Value, Regex.Match(panels[3], progress).Value);
            // The Stormraven was retired from its panel.
            Assert.DoesNotContain("PrefabBuildingStormraven", PlayerRun.After(output, "show\n"));
        }
    }

    // A pack skill learnt, read again at the next start on the same save and server: the saves are read before the
    // log-in brings the list of the account's packs.
    [Fact]
    public void ALearntPackSkillIsStillLearntAfterANewStartOnTheSameSaveAndServer()
    {
        // 1000 experience gives one skill point, so "0" points in the second run shows the skill
        // kept its point.
        string folder = Buyer("DarkAngels", 1000);
        string skills = "click CampaignButton; frames 40; click SkillsButton; frames 40; click HeroSkillsButton; ";
        string learnt = PlayerRun.Run(skills + "click SkillButtonDA_SKILL_Terminator; click LearnButton; show SkillsWindow", folder, Server);
        // The second start uses the same folder and server and learns nothing.
        string again = PlayerRun.Run(skills + "show SkillsWindow", folder, Server);

        Assert.Contains("Icon <skill_da_terminator_learnt>", PlayerRun.After(learnt, "show SkillsWindow"));
        string tree = PlayerRun.After(again, "show SkillsWindow");
        Assert.Contains("Icon <skill_da_terminator_learnt>", tree);
        Assert.Contains("SkillPoints \"0\"", tree);
    }

    // The Stormboyz' pack: its skill learnt, a mek shop makes the rokkit pack, which goes on a boy's card, and the
    // boy is deployed.
    [Fact]
    public void TheRokkitPackIsMadeByTheMekShopAndGoesOnABoyWhoIsDeployed()
    {
        using (Session player = Session.On(Buyer("Orks", 1000, "O_SKILL_MekShop"), Server))
        {
            // Rokkit is in the battle skills panel, which opens first, so no HeroSkillsButton
            // click is needed.
            player.Run(Orks + "click CampaignButton; frames 40; click SkillsButton; frames 40; click SkillButtonO_SKILL_Rokkit; click LearnButton; "
                + "click ReturnButton; frames 40; click Day2; click Tutorial5; click FightButton; frames 30; click ContinueButton; frames 30; "
                + Session.Build("PlotLeft0", "WarbossHut") + Session.Build("PlotLeft1", "MekShop") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingMekShop") + "; show SubPanelCards; click CheckboxCard2; click TacticsBackButton; "
                + "frames 200; click PrefabCard(Clone)#1; frames 5; click PrefabCard(Clone)#2; frames 30; drag PrefabCard(Clone)#1 PrefabCard(Clone)#2; "
                + "frames 10; show PanelDeck; show PanelResources; drag PrefabCard(Clone)#1 Lane2; frames 60; show PanelResources; show");

            Assert.Contains("CheckboxCard2\n      BackgroundImage <icon_o_rokkit>\n      Price \"50\"", output);
            Assert.Contains("Combined Cards CardRokkit | CardOrk", output);
            Assert.Contains("Background <card_o_ork>\n    CardRokkit <bubble_o_rokkit>", PlayerRun.Section(output, "show PanelDeck"));
            // The boy costs 80 and the rokkit pack 50.
            Assert.Equal(Amount(PlayerRun.Section(output, "show PanelResources"), "GoldAmount") - 80 - 50,
                Amount(PlayerRun.After(output, "show PanelResources"), "GoldAmount"));
            Assert.Contains("\nPrefabUnitOrk(Clone)", PlayerRun.After(output, "show\n"));
            Assert.DoesNotContain("Exception", output);
        }
    }

    // The Warpath command, its skill learnt: a weirdboy tower's command points pay for it, and a boy pressed goes on
    // the warpath (frenzy).
    [Fact]
    public void TheWarpathCommandSendsAPressedBoyOnTheWarpath()
    {
        using (Session player = Session.On(Buyer("Orks", 1000, "O_SKILL_WeirdboyTower"), Server))
        {
            player.Run(Orks + "click CampaignButton; frames 40; click SkillsButton; frames 40; click HeroSkillsButton; click SkillButtonO_SKILL_Warpath; "
                + "click LearnButton; click ReturnButton; frames 40; click Day2; click Tutorial5; click FightButton; frames 30; click ContinueButton; "
                + "frames 30; " + Session.Build("PlotLeft0", "WarbossHut") + Session.Build("PlotLeft1", "WeirdboyTower")
                + "frames 1800; click PrefabCard(Clone)#1; frames 30; drag PrefabCard(Clone)#1 Lane2; frames 10");
            string boy = player.Find("PrefabUnitOrk");
            string output = player.Run("click CommandsButton; show O_PanelTacticsMenuCommands; show PanelResources; click O_CMD_Warpath; tap " + boy
                + "; frames 5; show PanelResources; show " + boy);

            Assert.Contains("O_CMD_Warpath\n    Image <command_o_warpath>\n    Time \"60s\"\n    Price \"8\"", output);
            Assert.Equal(Amount(PlayerRun.Section(output, "show PanelResources"), "CommandAmount") - 8,
                Amount(PlayerRun.After(output, "show PanelResources"), "CommandAmount"));
            Assert.Contains("PrefabFrenzy", PlayerRun.After(output, "show " + boy));
            Assert.DoesNotContain("Exception", output);
        }
    }

    // The Bad Moons and the Death Skulls (the second and first Ork buttons): each chosen, its own campaign's Day 2
    // battle started (a new profile of the faction has only Day 1), and a warboss hut built.
    [Fact]
    public void TheBadMoonsAndTheDeathSkullsAreChosenAndTheirBattleStarts()
    {
        // Each pair holds the faction's profile name and the Ork button that chooses it.
        foreach (string[] faction in new string[][] { new string[] { "BadOrks", "Orks Button#2" }, new string[] { "DeathOrks", "Orks Button#1" } })
        {
            // Zero experience leaves the profile with no skills to learn.
            string output = PlayerRun.Run("click MultiplayerButton; frames 30; click " + faction[1] + "; frames 5; click MainMenuButton; frames 40; "
                + "click CampaignButton; frames 40; click Day2; click Tutorial5; click FightButton; frames 30; click ContinueButton; frames 30; "
                + Session.Build("PlotLeft0", "WarbossHut") + "frames 200; show PanelDeck", Buyer(faction[0], 0), Server);

            // The level log names the Orks for both of these factions.
            Assert.Contains("Started Level: Tutorial5 | Single Player - Orks", output);
            Assert.Contains("Background <card_o_ork>", PlayerRun.After(output, "show PanelDeck"));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
