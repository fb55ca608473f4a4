// The Dark Angels' army, played from Player as a player would, on a profile that has won Day 1 and learnt the
// skills (the battle is Day 2's Tutorial5, as in BattleTacticsTests): the Stormraven's and the Rhino's cards with
// their upgrades and their marines' abilities, the drop pod's sergeant and plasma gun, the resolve skills, and the
// five commands (For the Emperor, Librarian, stasis grenade, teleport, tower), each paid for with the command
// points a drop pod in resolve mode earns (the Librarian with requisition).
using System.Text.RegularExpressions;
using Xunit;

public class DarkAngelsArmyTests
{
    // The number (NAME#N) of the player's card in the deck with the picture: the AI's cards share the deck's name.
    private static string Card(Session player, string picture)
    {
        for (int i = 1; i <= 12; i++)
        {
            if (player.Run("show PrefabCard(Clone)#" + i).Contains("Background <" + picture + ">"))
                return "PrefabCard(Clone)#" + i;
        }
        // Assert.Fail throws, so the return below is never reached.
        Assert.Fail(picture + " not in the deck");
        return null;
    }

    // The walls, in the order the battle puts them (the player's and the enemy's of lane 0, then of lane 1, ...).
    private static string Wall(Session player, int index)
    {
        // The pattern takes only lines that hold nothing but a wall's name, with an optional
        // negative number.
        return Regex.Matches(player.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)-?\\d+)\\n")[index].Groups[1].Value;
    }

    // Deploys the player's card with the picture into the lane; returns what the drag printed.
    private static string Deploy(Session player, string picture, string lane)
    {
        player.Run("click " + Card(player, picture) + "; frames 30");
        return player.Run("drag " + Card(player, picture) + " " + lane + "; frames 2");
    }

    // The command points on the screen.
    private static int Points(string screen)
    {
        return int.Parse(Regex.Match(screen, "CommandAmount \"(\\d+)\"").Groups[1].Value);
    }

    private static int Gold(string screen)
    {
        return int.Parse(Regex.Match(screen, "GoldAmount \"(\\d+)\"").Groups[1].Value);
    }

    // A battle with a drop pod on PlotLeft0 (whose first card the player collects, when a marine is wanted) that
    // stays in resolve mode for the frames (the wait for a command, counted from the battle's start, and its points),
    // then makes cards again; the commands window opened. Returns the screen with the window.
    private static string ReadyCommands(Session player, int frames, bool collectCard)
    {
        // When the card is collected, the 300 frames give the pod time to make its first card
        // first.
        player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames " + (collectCard ? 300 : 30));
        if (collectCard)
            player.Run("click " + Card(player, "card_da_tactical") + "; frames 30");
        string pod = player.Find("PrefabBuildingDropPod");
        // The first tap switches resolve mode on and the second switches it off, so the pod earns
        // points only for the frames in between.
        return player.Run("tap " + pod + "; click CheckboxResourceMode; click TacticsBackButton; frames " + frames + "; tap " + pod
            + "; click CheckboxResourceMode; click TacticsBackButton; click CommandsButton; show InterfaceBattlefield");
    }

    [Fact]
    public void AStormravenMakesAssaultMarinesWithEveryUpgradeTickedAndItsMarineLeapsOnItsJumpPack()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Stormraven", "DA_SKILL_GrenadeMelta", "DA_SKILL_AbilityJetpack",
            "DA_SKILL_SergeantAssault", "DA_SKILL_WeaponPlasmaPistol", "DA_SKILL_Command1", "DA_SKILL_Command2", "DA_SKILL_Command3"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "Stormraven") + "frames 30");
            // The cards panel is shown once before the upgrades are ticked and once after.
            string output = player.Run("tap " + player.Find("PrefabBuildingStormraven") + "; show SubPanelCardsDA; click CheckboxGrenade; "
                + "click CheckboxAbility; click CheckboxSergeant; click CheckboxWeapon; show SubPanelCardsDA; click TacticsBackButton; frames 660; "
                + "show PanelDeck");
            Deploy(player, "card_da_assault", "Lane2");
            // A drag from the marine to the right (the enemy's wall of lane 2), then a tap on the player's wall of lane 3:
            // he leaps onto it and his landing hurts what is there.
            string marine = player.Find("PrefabAssaultMarineUnitPlasma");
            // Wall 5 is the enemy's wall of lane 2 and wall 6 is the player's wall of lane 3.
            string leap = player.Run("drag " + marine + " " + Wall(player, 5) + "; show PanelHelpText; tap " + Wall(player, 6)
                + "; frames 120; show PanelHUDText");

            // Section reads the first show, the one before the ticks. After reads the last show,
            // the one after them.
            string opened = PlayerRun.Section(output, "show SubPanelCardsDA");
            Assert.Contains("CardIcon <icon_da_assault>", opened);
            Assert.Contains("UpgradesSelected \"0 of 4 upgrades selected\"", opened);
            string ticked = PlayerRun.After(output, "show SubPanelCardsDA");
            // With all four upgrades ticked, the assault card costs 230.
            Assert.Contains("CardCost \"Price: 230\"", ticked);
            Assert.Contains("UpgradesSelected \"4 of 4 upgrades selected\"", ticked);
            Assert.Contains("Background <card_da_assault>\n    CardUpgradeGrenadeMelta <bubble_da_melta>\n    CardUpgradeAbilityJetpack <bubble_da_jetpack>\n"
                + "    CardUpgradeSergeantAssault <bubble_da_sergeant_assault>\n    CardUpgradePlasmaPistol <bubble_da_plasma_pistol>", PlayerRun.After(output, "show PanelDeck"));
            Assert.Contains("HelpText \"Tap a target\"", PlayerRun.Section(leap, "show PanelHelpText"));
            Assert.Contains("HUDText \"15 DMG\"", PlayerRun.After(leap, "show PanelHUDText"));
        }
    }

    [Fact]
    public void ARhinosDevastatorRakesTheLaneWithASignumStrike()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Stormraven", "DA_SKILL_Rhino", "DA_SKILL_AbilityBeam"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "Rhino") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingRhino") + "; click CheckboxAbility; show SubPanelCardsDA; "
                + "click TacticsBackButton; frames 500; show PanelDeck");
            Deploy(player, "card_da_devastator", "Lane2");
            string devastator = player.Find("PrefabDevastatorMarineUnit");
            // The drag and the tap both go to wall 5, the enemy's wall of lane 2.
            string strike = player.Run("drag " + devastator + " " + Wall(player, 5) + "; show PanelHelpText; tap " + Wall(player, 5)
                + "; frames 40; show");

            string ticked = PlayerRun.Section(output, "show SubPanelCardsDA");
            // The price includes the 25 that Signum Strike adds.
            Assert.Contains("CardCost \"Price: 155\"", ticked);
            Assert.Contains("CheckboxAbility\n    Icon <icon_da_signum_strike>\n    Price \"25\"", ticked);
            Assert.Contains("Background <card_da_devastator>\n    CardUpgradeAbilityBeam <bubble_da_signum_strike>\n", PlayerRun.After(output, "show PanelDeck"));
            Assert.Contains("HelpText \"Tap a target\"", PlayerRun.Section(strike, "show PanelHelpText"));
            // More than five bolts in the scene is what shows that the strike rakes the lane and
            // is not a single shot.
            Assert.True(Regex.Matches(PlayerRun.After(strike, "show"), "\\nPrefabSignumBolter\\(Clone\\)\\n").Count > 5);
        }
    }

    [Fact]
    public void ADropPodsSergeantLeadsTheMarinesAroundHimAndItsPlasmaGunCardBringsAPlasmaMarine()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_SergeantTactical", "DA_SKILL_WeaponPlasmaGun", "DA_SKILL_Command1"))
        {
            // The first card carries a sergeant and a plasma gun, the queued second one nothing.
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames 30");
            // The checkboxes are ticked after QueueButton, and the test expects them to apply to
            // the first card.
            player.Run("tap " + player.Find("PrefabBuildingDropPod") + "; click QueueButton; click CheckboxSergeant; click CheckboxWeapon; "
                + "click TacticsBackButton; frames 420");
            Deploy(player, "card_da_tactical", "Lane4");
            // A drag from the sergeant down on the screen (to the player's wall of lane 3) sets him leading.
            string sergeant = player.Find("PrefabTacticalMarineUnitPlasma");
            // The 330 frames let the queued second card be made before it is deployed.
            player.Run("drag " + sergeant + " " + Wall(player, 6) + "; frames 330");
            Assert.Contains("Spawned Unit | CardTacticalMarine", Deploy(player, "card_da_tactical", "Lane4"));
            string output = player.Run("frames 30; show");

            // The match is the first plain tactical marine's line together with its indented child
            // lines. The sergeant's name goes on with "Plasma", so he never matches.
            Match marine = Regex.Match(output, "\\nPrefabTacticalMarineUnit\\(Clone\\)-?\\d+\\n(  .*\\n)*");
            Assert.Contains("PrefabAuraTactical", marine.Value);
            // The aura is on the marine being led, not on the sergeant who leads him.
            Assert.DoesNotContain("PrefabAuraTactical", Regex.Match(output, "\\n" + Regex.Escape(sergeant) + "\\n(  .*\\n)*").Value);
        }
    }

    [Fact]
    public void TheResolveSkillsQuickenTheCommandPointsAProducerEarnsInResolveMode()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Resolve1", "DA_SKILL_Resolve2"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingDropPod") + "; click CheckboxResourceMode; click TacticsBackButton; "
                + "frames 280; show PanelResources");

            // Five points every 2.5 s instead of every 4 s (BattleTacticsTests: 10 in this time).
            Assert.Contains("CommandAmount \"15\"", PlayerRun.After(output, "show PanelResources"));
        }
    }

    [Fact]
    public void ForTheEmperorFillsTheTappedMarineWithTheEmperorsFury()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_ForTheEmperor"))
        {
            // The 1500 frames in resolve mode earn at least the 10 points the command costs.
            string window = ReadyCommands(player, 1500, true);
            player.Run("click CommandsBackButton");
            Deploy(player, "card_da_tactical", "Lane1");
            string marine = player.Find("PrefabTacticalMarineUnit");
            string output = player.Run("click CommandsButton; click DA_CMD_ForTheEmperor; show " + marine + "; tap " + marine + "; frames 5; "
                + "show PanelResources; show " + marine + "; frames 450; show " + marine);

            Assert.Contains("DA_CMD_ForTheEmperor\n      Image <command_da_for_the_emperor>\n      Time \"60s\"\n      Price \"10\"", window);
            Assert.Equal(Points(window) - 10, Points(PlayerRun.Section(output, "show PanelResources")));
            // shown[0] is the output before the first show. shown[1] is the marine before the tap,
            // shown[2] just after it, and shown[3] 450 frames later, when the fury has ended.
            string[] shown = output.Split("> show " + marine);
            Assert.DoesNotContain("PrefabFTEWave", shown[1]);
            Assert.Contains("PrefabFTEWave", shown[2]);
            Assert.DoesNotContain("PrefabFTEWave", shown[3]);
        }
    }

    [Fact]
    public void TheLibrarianCommandCallsALibrarianIntoTheTappedLaneWhoCastsHisInferno()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Librarian"))
        {
            string window = ReadyCommands(player, 3600, false);
            string output = player.Run("click DA_CMD_Librarian; tap Lane1; frames 5; show PanelResources");
            // His Inferno (a drag up on the screen, to the player's wall of lane 2) is cast on an ork: it burns when the 3 s
            // cast is over.
            string inferno = player.Run("drag " + player.Find("PrefabLibrarianUnit") + " " + Wall(player, 4) + "; tap "
                + player.Find("PrefabUnitOrk") + "; frames 120; show");

            Assert.Contains("DA_CMD_Librarian\n      Image <command_da_librarian>\n      Time \"120s\"\n      Price \"15\"", window);
            // The Librarian is paid with requisition, so the 15 comes off the gold and the command
            // points stay the same.
            Assert.Equal(Points(window), Points(PlayerRun.Section(output, "show PanelResources")));
            Assert.Equal(Gold(window) - 15, Gold(PlayerRun.Section(output, "show PanelResources")));
            Assert.Contains("\nPrefabInferno.prefab(Clone)", PlayerRun.After(inferno, "show"));
        }
    }

    [Fact]
    public void AStasisGrenadeIsThrownIntoTheTappedLane()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_StasisGrenade"))
        {
            string window = ReadyCommands(player, 1800, false);
            string output = player.Run("click DA_CMD_StasisGrenade; show PanelHelpText; tap Lane3; frames 5; show PanelResources; show");

            Assert.Contains("DA_CMD_StasisGrenade\n      Image <command_da_stasis_grenade>\n      Time \"60s\"\n      Price \"8\"", window);
            Assert.Contains("HelpText \"Tap a lane to throw the stasis grenade\"", PlayerRun.Section(output, "show PanelHelpText"));
            Assert.Equal(Points(window) - 8, Points(PlayerRun.Section(output, "show PanelResources")));
            Assert.Contains("\nPrefabGrenadeStasis(Clone)", PlayerRun.After(output, "show"));
        }
    }

    [Fact]
    public void TeleportTakesTheTappedMarineOffTheFieldAndHisCardBackIntoTheDeck()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Teleport"))
        {
            string window = ReadyCommands(player, 600, true);
            player.Run("click CommandsBackButton");
            Deploy(player, "card_da_tactical", "Lane1");
            string marine = player.Find("PrefabTacticalMarineUnit");
            string output = player.Run("show PanelDeck; click CommandsButton; click DA_CMD_Teleport; tap " + marine + "; frames 5; "
                + "show PanelResources; show PanelDeck; show");

            Assert.Contains("DA_CMD_Teleport\n      Image <command_da_teleport>\n      Time \"30s\"\n      Price \"5\"", window);
            Assert.Equal(Points(window) - 5, Points(PlayerRun.Section(output, "show PanelResources")));
            // The deck shown first no longer has the tactical card, because that card was
            // deployed.
            Assert.DoesNotContain("card_da_tactical", PlayerRun.Section(output, "show PanelDeck"));
            // This reads the deck shown after the resources, that is, after the teleport.
            Assert.Contains("Background <card_da_tactical>", PlayerRun.Section(PlayerRun.After(output, "show PanelResources"), "show PanelDeck"));
            // Splitting on the bare "show" command with its newline skips the panel shows.
            Assert.DoesNotContain(marine, PlayerRun.After(output, "show\n"));
        }
    }

    [Fact]
    public void ATowerIsRaisedOnTheLaneSectionTappedAmongThoseTheCommandMarks()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Tower"))
        {
            string window = ReadyCommands(player, 1800, false);
            // The marks: lane 0's sections 1 to 3, then lane 1's, ...; the eighth is lane 2's section 2.
            string output = player.Run("click DA_CMD_Tower; show PanelHelpBuild; tap PrefabSpriteFieldSlot(Clone)#8; frames 5; "
                + "show PanelResources; show");

            Assert.Contains("DA_CMD_Tower\n      Image <command_da_tower>\n      Time \"60s\"\n      Price \"10\"", window);
            // The marked sections are drawn with a full circular bar.
            Assert.Contains("PrefabSpriteFieldSlot(Clone) <circular_bar_full>", PlayerRun.Section(output, "show PanelHelpBuild"));
            Assert.Equal(Points(window) - 10, Points(PlayerRun.Section(output, "show PanelResources")));
            Assert.Contains("\nPrefabUnitTower(Clone)", PlayerRun.After(output, "show\n"));
        }
    }
}
