// The Orks' whole army, played from Player on an Orks profile that has learnt the skills (Day 2's Tutorial5, as in
// BattleTacticsTests): the skill trees, the mek shop's upgrades on the boyz they make, the trukk, the hut's squigs
// and the Nobz, the passive skills, the weirdboyz' four commands, and the Ork AI's use of them.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class OrkArmyTests
{
    // The card on the screen (in the hand, or waiting on its building) with the picture (greyed while too dear) and the
    // most upgrades: its name and number.
    private static string Card(Session player, string picture)
    {
        // Splitting on the card's line leaves the text before the first card at index 0, so the
        // loop starts at 1 and the index found is the card's number on the screen.
        string[] cards = player.Run("show").Split("PrefabCard(Clone)\n");
        int found = 0;
        int upgrades = -1;
        for (int i = 1; i < cards.Length; i++)
        {
            // Counts the six-space-indented lines under the card, which include one per upgrade
            // bubble. Split leaves one extra empty entry, but every card gets it, so the order
            // holds. A tie keeps the earlier card.
            int lines = Regex.Match(cards[i], "^(      .*\n)*").Value.Split('\n').Length;
            // A "_nodeploy" picture is the greyed one, so a card the player cannot yet afford is
            // still found.
            if (Regex.IsMatch(cards[i], "^      Background <" + picture + "(_nodeploy)?>") && lines > upgrades)
            {
                found = i;
                upgrades = lines;
            }
        }
        // Zero means no card matched, because index 0 never holds a card.
        Assert.True(found > 0, picture + " not on the screen");
        return "PrefabCard(Clone)#" + found;
    }

    // The card chosen in a building's tactics window, made in the frames.
    private static void Make(Session player, string building, string choice, int frames)
    {
        player.Run("tap " + building + "; click " + choice + "; click TacticsBackButton; frames " + frames);
    }

    // The upgrade card collected and dropped on the boy's card in the hand.
    private static void Combine(Session player, string picture)
    {
        // Card reads the screen again on each call, because collecting the card moves the cards
        // and renumbers them.
        player.Run("click " + Card(player, picture) + "; frames 30");
        // "card_o_ork" picks the boy with the most upgrades, so each further upgrade stacks on the
        // same boy.
        player.Run("drag " + Card(player, picture) + " " + Card(player, "card_o_ork") + "; frames 10");
    }

    // Unbought, the Stormboyz' rokkit has no button, and the rest of the trees is built around it.
    [Fact]
    public void TheOrksSkillTreesAreBuiltWholeWithoutTheStormboyzPackAndTheirNewSkillsAreLearnt()
    {
        string output = PlayerRun.Run(Start.Register + "click " + Start.FactionButton("Orks") + "; click SkillsButton; frames 40; "
            + "show BattleSkillsPanel; click HeroSkillsButton; click SkillButtonO_SKILL_Zzap; click LearnButton; show SkillsWindow");

        Assert.DoesNotContain("Exception", output);
        string battle = PlayerRun.After(output, "show BattleSkillsPanel");
        Assert.Contains("SkillButtonO_SKILL_Trukk", battle);
        Assert.DoesNotContain("O_SKILL_Rokkit", battle);
        Assert.Contains("RootSkillLabel(Clone) \"Weirdboy Tower\"", battle);
        string hero = PlayerRun.After(output, "show SkillsWindow");
        Assert.Contains("SkillButtonO_SKILL_Ghazghkull", hero);
        Assert.Contains("SkillButtonO_SKILL_Zzap\n              Icon <skill_o_zzap_learnt>", hero);
        Assert.Contains("SkillButtonO_SKILL_SquigYa\n              Icon <skill_o_squig_ya_available>", hero);
        Assert.Contains("SkillPoints \"0\"", hero);
    }

    [Fact]
    public void AMekShopsUpgradesGoOnABoyWhoComesWithAShootaAndEavyArmourAndThrowsHisStikkBomb()
    {
        using (Session player = new Session("Orks", "O_SKILL_MekShop", "O_SKILL_Shoota", "O_SKILL_StikkBomb", "O_SKILL_EavyArmour"))
        {
            player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WarbossHut") + Session.Build("PlotLeft1", "MekShop") + "frames 30");
            string shop = player.Find("PrefabBuildingMekShop");
            Make(player, shop, "CheckboxCard2", 150);
            player.Run("click " + Card(player, "card_o_ork") + "; frames 30");
            Combine(player, "card_o_shoota");
            Make(player, shop, "CheckboxCard4", 200);
            Combine(player, "card_o_armour");
            Make(player, shop, "CheckboxCard3", 150);
            Combine(player, "card_o_stikk_bomb");
            string card = player.Run("show PanelDeck");
            // The boy dropped into lane 2 (a second's drop), then a drag from him up the screen to the player's wall of
            // lane 4 chooses his stikk bomb, and a tap on the enemy's wall of lane 2 throws it there.
            player.Run("drag " + Card(player, "card_o_ork") + " Lane2; frames 35");
            string boy = player.Find("PrefabUnitOrkShootaArmour");
            // The walls come in pairs per lane: the player's wall at 2 × lane and the enemy's at 2
            // × lane + 1. So walls[8] is the player's wall of lane 4 and walls[5] is the enemy's
            // wall of lane 2.
            MatchCollection walls = Regex.Matches(player.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)-?\\d+)\\n");
            string output = player.Run("show PanelResources; drag " + boy + " " + walls[8].Groups[1].Value + "; tap " + walls[5].Groups[1].Value
                + "; frames 30; show; frames 60; show PanelHUDText");

            Assert.Contains("CardShoota <bubble_o_shoota>\n    CardArmour <bubble_o_armour>\n    CardStikkBomb <bubble_o_stikk_bomb>", card);
            Assert.Contains("GoldAmount \"5\"", PlayerRun.Section(output, "show PanelResources"));
            // The pattern "show\n" matches only the bare show, not "show PanelResources" or "show
            // PanelHUDText".
            Assert.Contains("\nPrefabGrenadeStikkBomb(Clone)", PlayerRun.Section(output, "show\n"));
            Assert.Contains(" DMG\"", PlayerRun.After(output, "show PanelHUDText"));
        }
    }

    // A drag from the trukk, on its way down the middle lane, down the screen (to the player's wall of lane 0) chooses
    // its stop, which lasts until a drag up the screen (to the player's wall of lane 4) sends it on; the mek shop
    // retired pays for the next boy, dropped into the trukk's lane behind it, who mans it. How far the trukk is from
    // the wall up the screen is the game's own measure of the drag.
    [Fact]
    public void ATrukkStoppedByItsAbilityIsMannedByTheBoyBehindItAndSentOnByADragUp()
    {
        using (Session player = new Session("Orks", "O_SKILL_MekShop", "O_SKILL_Trukk"))
        {
            player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WarbossHut") + Session.Build("PlotLeft1", "MekShop") + "frames 30");
            string shop = player.Find("PrefabBuildingMekShop");
            Make(player, shop, "CheckboxCard2", 240);
            player.Run("click " + Card(player, "card_o_ork") + "; frames 30");
            Combine(player, "card_o_trukk");
            player.Run("drag " + Card(player, "card_o_ork") + " Lane2; frames 60");
            string trukk = player.Find("PrefabUnitTrukk1");
            MatchCollection walls = Regex.Matches(player.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)-?\\d+)\\n");
            // walls[0] is the player's wall of lane 0, the drag down the screen that stops the
            // trukk.
            string output = player.Run("drag " + trukk + " " + walls[0].Groups[1].Value + "; frames 30; tap " + shop + "; click RetireButton; "
                + "show PanelResources; frames 90");
            // The outputs are joined so the first bare show (30 frames after the drop, boy still
            // on foot) and the last (300 frames on) can both be read.
            output += player.Run("click " + Card(player, "card_o_ork") + "; frames 30");
            output += player.Run("drag " + Card(player, "card_o_ork") + " Lane2; frames 30; show; frames 300; show");
            string up = "drag " + trukk + " " + walls[8].Groups[1].Value;
            // Splitting on "> drag " leaves drags[1] as the stopped trukk's measure and drags[2]
            // as its measure after 60 frames of driving.
            string[] drags = player.Run(up + "; frames 60; " + up).Split("> drag ");

            Assert.Contains("GoldAmount \"110\"", PlayerRun.Section(output, "show PanelResources"));
            Assert.Contains("\nPrefabUnitOrk(Clone)", PlayerRun.Section(output, "show\n"));
            // The last show comes after the boy has had 300 frames to reach and man the trukk.
            string manned = PlayerRun.After(output, "show\n");
            Assert.DoesNotContain("\nPrefabUnitOrk(Clone)", manned);
            Assert.Contains("\n" + trukk + "\n", manned);
            float stopped = PlayerRun.Drag(drags[1]), sentOn = PlayerRun.Drag(drags[2]);
            Assert.True(sentOn > stopped, "the trukk has not driven on: " + stopped + ", " + sentOn);
        }
    }

    [Fact]
    public void TheHutsSquigBurstsOnTheEnemyAndABoyWithAPowerKlawAShootaAndEavyArmourComesAsANob()
    {
        using (Session player = new Session("Orks", "O_SKILL_Squig", "O_SKILL_MekShop", "O_SKILL_Shoota", "O_SKILL_EavyArmour", "O_SKILL_Nobz"))
        {
            player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WarbossHut") + Session.Build("PlotLeft1", "MekShop") + "frames 30");
            string hut = player.Find("PrefabBuildingWarbossHut");
            string shop = player.Find("PrefabBuildingMekShop");
            Make(player, hut, "CheckboxCard2", 120);
            player.Run("click " + Card(player, "card_o_squig") + "; frames 30");
            // The squig is read 5 frames after its drop, before it can reach the enemy.
            string squig = player.Run("drag " + Card(player, "card_o_squig") + " Lane0; frames 5; show");
            Make(player, hut, "CheckboxCard1", 150);
            player.Run("click " + Card(player, "card_o_ork") + "; frames 30");
            Combine(player, "card_o_power_klaw");
            Make(player, shop, "CheckboxCard2", 200);
            Combine(player, "card_o_shoota");
            Make(player, shop, "CheckboxCard3", 200);
            Combine(player, "card_o_armour");
            // The mek shop retired pays for the Nob.
            player.Run("tap " + shop + "; click RetireButton");
            string output = player.Run("drag " + Card(player, "card_o_ork") + " Lane2; frames 5; show");

            Assert.Contains("\nPrefabUnitSquig(Clone)", PlayerRun.After(squig, "show"));
            Assert.Contains("\nPrefabUnitNob(Clone)", PlayerRun.Section(output, "show\n"));
            // By this later show the squig has burst, so it is gone.
            Assert.DoesNotContain("\nPrefabUnitSquig(Clone)", PlayerRun.Section(output, "show\n"));
        }
    }

    // Two weirdboy towers gather the Waaagh! that pays for the commands, and a moon camp's teef pays for a hut and
    // its boy, dropped into lane 2. Zzap hits the boy's lane; Prophet fills the adrenaline and makes Zzap ready again;
    // Waaagh! sends a boy from the tower it doesn't fire up; Squig Ya! turns an enemy marine into a squig.
    [Fact]
    public void TheWeirdboyzFourCommandsPayTheirCostAndDoTheirWork()
    {
        using (Session player = new Session("Orks", "O_SKILL_WeirdboyTower", "O_SKILL_Zzap", "O_SKILL_SquigYa", "O_SKILL_Waaagh", "O_SKILL_Prophet"))
        {
            player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WeirdboyTower") + Session.Build("PlotLeft4", "WeirdboyTower")
                + Session.Build("PlotLeft2", "MoonCamp") + "frames 2500; " + Session.Build("PlotLeft3", "WarbossHut") + "frames 1400");
            player.Run("click " + Card(player, "card_o_ork") + "; frames 30");
            player.Run("drag " + Card(player, "card_o_ork") + " Lane2; frames 60");
            string marine = player.Find("PrefabTacticalMarineUnit");
            string output = player.Run("show PanelResources; click CommandsButton; show O_PanelTacticsMenuCommands; click O_CMD_Zzap; tap Lane2; "
                + "show PanelResources; show PanelHUDText; click CommandsButton; show O_PanelTacticsMenuCommands; click O_CMD_Prophet; "
                + "show PanelResources; show labelCriticalAmount; click CommandsButton; show O_PanelTacticsMenuCommands; "
                + "click O_CMD_Waaagh; show PanelResources; show; frames 20; show PanelResources; "
                + "click CommandsButton; click O_CMD_SquigYa; tap " + marine + "; show PanelResources; frames 90; show; show PanelHUDElements");

            // windows[1] is before Zzap, windows[2] after Zzap (cooling down), and windows[3]
            // after Prophet. No window is shown before Squig Ya!.
            string[] windows = output.Split("> show O_PanelTacticsMenuCommands");
            Assert.Contains("O_CMD_Zzap\n    Image <command_o_zzap>\n    Time \"30s\"\n    Price \"8\"", windows[1]);
            Assert.Contains("O_CMD_Zzap\n    Image <command_o_zzap_disabled>", windows[2]);
            Assert.Contains("O_CMD_Zzap\n    Image <command_o_zzap>", windows[3]);
            // The six PanelResources shows, in order, come before Zzap, after Zzap, after Prophet,
            // after Waaagh!, 20 frames later, and after Squig Ya!.
            MatchCollection waaagh = Regex.Matches(output, "> show PanelResources\nPanelResources\n  GoldAmount \"\\d+\"\n  CommandAmount \"(\\d+)\"");
            // These are pairs (0,1) Zzap, (1,2) Prophet, (2,3) Waaagh! and (4,5) Squig Ya!. The
            // gap 3→4 is skipped because the towers gather Waaagh! during those 20 frames. For
            // example, 100 then 92 gives a Zzap cost of 8.
            int[] paid = new int[] { 0, 1, 2, 4 }.Select(i => int.Parse(waaagh[i].Groups[1].Value) - int.Parse(waaagh[i + 1].Groups[1].Value)).ToArray();
            Assert.Equal(new int[] { 8, 15, 12, 10 }, paid);
            Assert.Contains("labelCriticalAmount \"50%\"", PlayerRun.Section(output, "show labelCriticalAmount"));
            Assert.Contains("HUDText \"46 DMG\"", PlayerRun.Section(output, "show PanelHUDText"));
            // The first bare show follows Waaagh!, so it holds two boys: the one dropped and the
            // one the command sent.
            string waaaghed = PlayerRun.Section(output, "show\n");
            Assert.Equal(2, Regex.Matches(waaaghed, "\\nPrefabUnitOrk\\(Clone\\)").Count);
            // The boy starts at the player's end of its tower's lane: the enemy's walls of the towers' lanes are untouched.
            float[] walls = Walls(output);
            Assert.True(walls[1] == 1f && walls[9] == 1f, "an enemy's wall of a tower's lane is hit: " + string.Join(", ", walls));
            // The last show is 90 frames after Squig Ya!, by which time the marine has been
            // replaced.
            string squigged = PlayerRun.After(output, "show\n");
            Assert.DoesNotContain(marine, squigged);
            Assert.Contains("\nPrefabUnitSquig(Clone)", squigged);
        }
    }

    // The same battle without and with the passive skills: a weirdboy tower and a hut built, the walls left to the
    // enemy's marines (nothing of the player's fights back, so both battles go alike), then a boy dropped into lane 0
    // and zzapped.
    private static string PassiveSkillsBattle(params string[] skills)
    {
        // Every run has the tower and Zzap; the skills under test are added to them.
        using (Session player = new Session("Orks", new string[] { "O_SKILL_WeirdboyTower", "O_SKILL_Zzap" }.Concat(skills).ToArray()))
        {
            // Everything read here is taken before the boy is dropped, so the two battles differ
            // only by the skills.
            string output = player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WeirdboyTower") + Session.Build("PlotLeft1", "WarbossHut")
                + "frames 2400; show PanelDeck; show PanelResources; show labelCriticalAmount; show PanelHUDElements");
            player.Run("click " + Card(player, "card_o_ork") + "; frames 30");
            player.Run("drag " + Card(player, "card_o_ork") + " Lane0; frames 40");
            return output + player.Run("click CommandsButton; click O_CMD_Zzap; tap Lane0; frames 120; show PanelHUDText");
        }
    }

    private static int Number(string output, string pattern)
    {
        // A missing match leaves an empty group, and int.Parse then throws, so a missing label
        // fails the test.
        return int.Parse(Regex.Match(output, pattern).Groups[1].Value);
    }

    // The walls' health bars (the first ten bars: the walls are there from the start), 1 when full.
    private static float[] Walls(string output)
    {
        // A bar with no bracketed value counts as full. The value is parsed with the invariant
        // culture so "0.5" reads the same on any machine.
        return Regex.Matches(PlayerRun.Section(output, "show PanelHUDElements"), "PrefabUnitHealthBar\\(Clone\\)( \\[(.*)\\])?\n").Take(10)
            .Select(m => m.Groups[2].Success ? float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) : 1f).ToArray();
    }

    [Fact]
    public void TheCardsAdrenalineWaaaghFortificationsAndResilienceSkillsGiveCardSlotsCritsWaaaghWallsAndHealing()
    {
        string without = PassiveSkillsBattle();
        string with = PassiveSkillsBattle("O_SKILL_Cards1", "O_SKILL_Cards2", "O_SKILL_Cards3", "O_SKILL_Adrenaline1", "O_SKILL_Adrenaline2",
            "O_SKILL_Adrenaline3", "O_SKILL_Waaagh1", "O_SKILL_Waaagh2", "O_SKILL_Waaagh3", "O_SKILL_Fortifications", "O_SKILL_Resilience");

        // The trailing space stops "CardSlot2" from matching a longer name such as "CardSlot20".
        Assert.Contains("CardSlot2 ", without);
        Assert.DoesNotContain("CardSlot3 ", without);
        Assert.Contains("CardSlot8 ", with);
        Assert.True(Number(with, "CommandAmount \"(\\d+)\"") > Number(without, "CommandAmount \"(\\d+)\""));
        Assert.True(Number(with, "labelCriticalAmount \"(\\d+)%\"") > Number(without, "labelCriticalAmount \"(\\d+)%\""));
        float[] walls = Walls(without);
        float[] fortified = Walls(with);
        // At least one wall must be hurt without the skills, otherwise the comparison below would
        // prove nothing.
        Assert.Contains(walls, w => w < 1f);
        // A wall that is full without the skills stays full with them; a hurt one must be
        // healthier with Fortifications.
        Assert.All(Enumerable.Range(0, 10), i => Assert.True(walls[i] == 1f ? fortified[i] == 1f : fortified[i] > walls[i]));
        // Healing text appears only with Resilience learnt.
        Assert.DoesNotContain(" HP\"", PlayerRun.After(without, "show PanelHUDText"));
        Assert.Contains(" HP\"", PlayerRun.After(with, "show PanelHUDText"));
    }

    // A Dark Angels player's search that finds no one ends in a raid against the Ork AI (MultiplayerTests); its raid
    // definition's skills include the weirdboyz' commands, and it builds their tower first. The player's marine,
    // dropped into lane 2, is zzapped.
    [Fact]
    public void TheOrkAIUsesTheCommandsItsSkillsInclude()
    {
        string output = PlayerRun.Run("click DebugButton; click ToggleMultiplayerDebug; click BackButton; " + Start.Register
            + "click FactionBattleButton; frames 905; click ConfirmButton; frames 60; click ContinueButton; " + Session.Build("PlotLeft2", "DropPod")
            + "frames 300; click PrefabCard(Clone); frames 20; drag PrefabCard(Clone) Lane2; frames 900; show");

        Assert.Contains("\nPrefabBuildingWeirdboyTower(Clone)", PlayerRun.After(output, "show"));
        // Only the log after the marine's drop counts, so the Zzap follows the marine's arrival.
        Assert.Contains("Activated command | O_CMD_Zzap", PlayerRun.After(output, "drag PrefabCard(Clone) Lane2"));
    }
}
