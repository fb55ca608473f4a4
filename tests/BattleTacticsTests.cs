// The battle's tactics, played from Player as a player would: a building's tactics window (cards, upgrades,
// the Ork card choice, Dark Angels resolve mode, retire), a resource building's upgrade and retire, combining
// and recycling cards, the commands window, a unit's ability and a status effect. The route to the battle is
// BattlefieldTests' (Day 2's Tutorial5, from a profile that has won Day 1), with skills the profile has learnt.
// Buildings and units are named with their instance number, so a test reads the screen before it taps them.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class BattleTacticsTests
{
    /// <summary>
    /// Each row gives the faction, the skill its profile learns, the producer built on PlotLeft0,
    /// the tactics sub-panel shown, the upgrade checkbox, the price text that appears only once the
    /// upgrade is ticked, and the queue and deck texts that mark an upgraded card.
    /// </summary>
    [Theory]
    [InlineData("DarkAngels", "DA_SKILL_GrenadeFrag", "DropPod", "SubPanelCardsDA", "CheckboxGrenade", "Price: 125", "upgrade1 <bubble_da_frag>", "CardUpgradeGrenadeFrag <bubble_da_frag>")]
    [InlineData("ImpG", "IG_SKILL_Aegis", "Bunker", "SubPanelCardsIG", "CheckboxUpg3", "CardCost \"80\"", "upgrade3 <bubble_ig_aegis>", "CardUpgradeAbilityAegis <bubble_ig_aegis>")]
    public void AProducersTacticsWindowSwitchesAnUpgradeAndQueuesAndClearsCards(string faction, string skill, string producer,
        string panel, string upgrade, string upgradedPrice, string queuedUpgrade, string cardUpgrade)
    {
        using (Session player = new Session(faction, skill))
        {
            player.Run(Start.ToBattle(faction) + Session.Build("PlotLeft0", producer) + "frames 30");
            // In one run the upgrade is ticked and two cards are queued. It is then unticked and a
            // third is queued, the queue is cleared, and the upgrade is ticked again before the
            // window closes, so the card made in the next 300 frames should carry it.
            string output = player.Run("tap " + player.Find("PrefabBuilding" + producer) + "; show " + panel + "; click " + upgrade
                + "; show " + panel + "; click QueueButton; click QueueButton; click " + upgrade + "; click QueueButton; show Queue; "
                + "click ClearQueueButton; show Queue; click " + upgrade + "; click TacticsBackButton; frames 300; show PanelDeck");

            // The panel as first opened, before any tick: no upgrade is selected and the upgraded
            // price is absent.
            string opened = PlayerRun.Section(output, "show " + panel);
            Assert.Contains("UpgradesSelected \"0 of 1 upgrades selected\"", opened);
            Assert.DoesNotContain(upgradedPrice, opened);
            // The later showing of the same panel, after the tick, where the price text changes
            // and the count reads one of one.
            string ticked = PlayerRun.After(output, "show " + panel);
            Assert.Contains(upgradedPrice, ticked);
            Assert.Contains("UpgradesSelected \"1 of 1 upgrades selected\"", ticked);
            // Split leaves the text before the first item at index 0, so queue[1] is the first
            // queued item. It shows no upgrade bubble, while the second and third items do.
            string[] queue = PlayerRun.Section(output, "show Queue").Split("QueueItem");
            Assert.DoesNotContain(queuedUpgrade, queue[1]);
            Assert.Contains(queuedUpgrade, queue[2]);
            Assert.Contains(queuedUpgrade, queue[3]);
            // Once cleared, the queue lists no item at all.
            Assert.DoesNotContain("queue_item <", PlayerRun.Section(PlayerRun.After(output, "click ClearQueueButton"), "show Queue"));
            // The tick left on when the window closed decides the card that reaches the deck.
            Assert.Contains(cardUpgrade, PlayerRun.After(output, "show PanelDeck"));
        }
    }

    [Fact]
    public void AnOrkHutsTacticsWindowChoosesItsCardAndAPressOnTheChosenCardQueuesIt()
    {
        using (Session player = new Session("Orks", "O_SKILL_Gretchin"))
        {
            player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WarbossHut") + "frames 30");
            // CheckboxCard2 is pressed once to choose the Gretchin and again while chosen, and
            // CheckboxCard1 likewise for the Ork. Then the queue is cleared, the Gretchin is
            // chosen again and the window is closed for 240 frames.
            string output = player.Run("tap " + player.Find("PrefabBuildingWarbossHut") + "; show SubPanelCards; click CheckboxCard2; "
                + "show SubPanelCards; click CheckboxCard2; click CheckboxCard1; click CheckboxCard1; show Queue; click ClearQueueButton; "
                + "show Queue; click CheckboxCard2; click TacticsBackButton; frames 240; show PanelDeck");

            string opened = PlayerRun.Section(output, "show SubPanelCards");
            Assert.Contains("CardIcon <icon_o_ork>", opened);
            // The two choices with their prices are the Ork card at 80 and the Gretchin at 40. The
            // card shown at first is the Ork.
            Assert.Contains("CheckboxCard1\n      BackgroundImage <icon_o_ork>\n      Price \"80\"", opened);
            Assert.Contains("CheckboxCard2\n      BackgroundImage <icon_o_gretchin>\n      Price \"40\"", opened);
            // After the choice the card cost reads 40 and its icon is the Gretchin.
            string chosen = PlayerRun.After(output, "show SubPanelCards");
            Assert.Contains("CardCost \"Price: 40\"", chosen);
            Assert.Contains("CardIcon <icon_o_gretchin>", chosen);
            string queue = PlayerRun.Section(output, "show Queue");
            // The three queue items appear in the order listed. After clearing, only the Ork_card
            // item remains, at index 0.
            Assert.Contains("QueueItem0 <icon_o_ork>\n  QueueItem1 <icon_o_gretchin>\n  QueueItem2 <Ork_card>", queue);
            Assert.Contains("QueueItem0 <Ork_card>", PlayerRun.Section(PlayerRun.After(output, "click ClearQueueButton"), "show Queue"));
            // Only the Gretchin card, chosen last, is made in the 240 frames.
            string deck = PlayerRun.After(output, "show PanelDeck");
            Assert.Contains("Background <card_o_gretchin>", deck);
            Assert.DoesNotContain("Background <card_o_ork>", deck);
        }
    }

    [Fact]
    public void ADarkAngelsProducerInResolveModeEarnsCommandPointsInsteadOfCards()
    {
        using (Session player = new Session("DarkAngels"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames 30");
            string pod = player.Find("PrefabBuildingDropPod");
            // Resolve mode is switched on for 280 frames, then off again for 300 frames, with the
            // resources and deck shown after each wait.
            string output = player.Run("tap " + pod + "; click CheckboxResourceMode; click TacticsBackButton; frames 280; show PanelResources; "
                + "show PanelDeck; tap " + pod + "; click CheckboxResourceMode; click TacticsBackButton; frames 300; show PanelResources; show PanelDeck");

            // The first showings are made while in resolve mode: ten command points and no
            // tactical card.
            string resolve = PlayerRun.Section(output, "show PanelResources") + PlayerRun.Section(output, "show PanelDeck");
            Assert.Contains("CommandAmount \"10\"", resolve);
            Assert.DoesNotContain("card_da_tactical", resolve);
            // After the second showing of resources the points still read ten and a tactical card
            // has been made.
            string regular = PlayerRun.After(output, "show PanelResources");
            Assert.Contains("CommandAmount \"10\"", regular);
            Assert.Contains("Background <card_da_tactical>", regular);
        }
    }

    [Fact]
    public void AResourceBuildingIsUpgradedForTwiceItsPriceAndThenRetiredForAllOfIt()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_UpgradeResource"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "Hyperios") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingHyperios") + "; show PanelResources; "
                + "show DA_PanelResourceTacticsMenu; click UpgradeButton; show PanelResources; show DA_PanelResourceTacticsMenu; "
                + "click RetireButton; show PanelResources; show InterfaceBattlefield");

            // This is the gold after the Hyperios is built, before the upgrade.
            Assert.Contains("GoldAmount \"400\"", PlayerRun.Section(output, "show PanelResources"));
            string window = PlayerRun.Section(output, "show DA_PanelResourceTacticsMenu");
            // The window offers the upgrade for 200 and the retire for +50.
            Assert.Contains("UpgradePrice \"200\"", window);
            Assert.Contains("RetirePrice \"+50\"", window);
            // The upgrade takes the gold from 400 to 400 - 200 = 200, and the retire value rises
            // to +100.
            Assert.Contains("GoldAmount \"200\"", PlayerRun.Section(PlayerRun.After(output, "click UpgradeButton"), "show PanelResources"));
            Assert.Contains("RetirePrice \"+100\"", PlayerRun.After(output, "show DA_PanelResourceTacticsMenu"));
            string retired = PlayerRun.After(output, "click RetireButton");
            // Retiring brings the gold to 200 + 100 = 300, and the building's window closes with
            // it.
            Assert.Contains("GoldAmount \"300\"", retired);
            Assert.DoesNotContain("DA_PanelResourceTacticsMenu", retired);
        }
    }

    [Fact]
    public void RetiringAProducerRefundsHalfItsPriceAndGivesItsPlotBack()
    {
        using (Session player = new Session("DarkAngels"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingDropPod") + "; show RetireButton; click RetireButton; "
                + "show PanelResources; frames 60; show");
            // The freed plot shows up as a slot building, whose instance name is read before
            // building on it.
            string plot = player.Find("PrefabBuildingSlot");
            string rebuilt = player.Run(Session.Build(plot, "Hyperios") + "frames 30; show PanelResources; show");

            // The refund offered is +75, and with the gold at 425 right after, the pod's retire
            // took 350 up to 425.
            Assert.Contains("RetireValue \"+75\"", PlayerRun.Section(output, "show RetireButton"));
            Assert.Contains("GoldAmount \"425\"", PlayerRun.Section(output, "show PanelResources"));
            // The final screen listing no longer holds the drop pod.
            Assert.DoesNotContain("PrefabBuildingDropPod", PlayerRun.After(output, "show"));
            // Building the Hyperios on the freed plot takes the gold to 425 - 100 = 325.
            Assert.Contains("GoldAmount \"325\"", PlayerRun.Section(rebuilt, "show PanelResources"));
            Assert.Contains("\nPrefabBuildingHyperios(Clone)", PlayerRun.After(rebuilt, "show"));
        }
    }

    [Fact]
    public void AnUpgradeCardCombinesWithAUnitCardAndACardDroppedOnTheCommandsButtonIsRecycledForHalfItsPrice()
    {
        using (Session player = new Session("Orks", "O_SKILL_MekShop"))
        {
            // Both buildings' first cards are collected after 200 frames. #1 and #2 are the two
            // cards' instance numbers in the deck, and after the combine #1 names the remaining
            // card.
            string output = player.Run(Start.ToBattle("Orks") + Session.Build("PlotLeft0", "WarbossHut") + Session.Build("PlotLeft1", "MekShop")
                + "frames 200; click PrefabCard(Clone)#1; frames 5; click PrefabCard(Clone)#2; frames 30; show PanelDeck; "
                + "drag PrefabCard(Clone)#1 PrefabCard(Clone)#2; frames 10; show PanelDeck; show PanelResources; "
                + "drag PrefabCard(Clone)#1 CommandsButtonImage; frames 5; show PanelResources; show PanelDeck");

            string two = PlayerRun.Section(output, "show PanelDeck");
            // Before combining, the power klaw card comes first and the Ork card second, so the
            // drag from #1 onto #2 drops the upgrade on the unit.
            Assert.Contains("PrefabCard(Clone)\n    Background <card_o_power_klaw>\n  PrefabCard(Clone)\n    Background <card_o_ork>\n", two);
            string combined = PlayerRun.Section(PlayerRun.After(output, "drag PrefabCard(Clone)#1 PrefabCard(Clone)#2"), "show PanelDeck");
            // Once combined, one Ork card carries the power klaw bubble and no separate power klaw
            // card remains.
            Assert.Contains("PrefabCard(Clone)\n    Background <card_o_ork>\n    CardPowerKlaw <bubble_o_power_klaw>\n", combined);
            Assert.DoesNotContain("card_o_power_klaw", combined);
            // This is the gold before recycling; 150 + 60 = 210 once the combined card is dropped
            // on the commands button, and the card leaves the deck.
            Assert.Contains("GoldAmount \"150\"", PlayerRun.Section(output, "show PanelResources"));
            string recycled = PlayerRun.After(output, "drag PrefabCard(Clone)#1 CommandsButtonImage");
            Assert.Contains("GoldAmount \"210\"", recycled);
            Assert.DoesNotContain("card_o_ork", recycled);
        }
    }

    [Fact]
    public void ACommandThePlayerCanPayForIsUsedOnItsLaneOneTooDearIsRefusedAndOneNotBoughtIsAbsent()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Ravenwing", "DA_SKILL_Belial"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames 30");
            string pod = player.Find("PrefabBuildingDropPod");
            // Ten command points from resolve mode, then the wait until both commands are ready (Belial's 120 s).
            string output = player.Run("tap " + pod + "; click CheckboxResourceMode; click TacticsBackButton; frames 280; "
                + "tap " + pod + "; click CheckboxResourceMode; click TacticsBackButton; frames 3300; click CommandsButton; "
                + "show DA_PanelTacticsMenuCommands; click DA_CMD_Belial; show InterfaceBattlefield; click DA_CMD_Ravenwing; "
                + "show InterfaceBattlefield; tap Lane2; frames 5; show PanelResources; show");

            string window = PlayerRun.Section(output, "show DA_PanelTacticsMenuCommands");
            // Ravenwing costs 8 points against the 10 held and shows its normal image. Belial
            // costs 15, more than 10, and shows its disabled image.
            Assert.Contains("DA_CMD_Ravenwing\n    Image <command_da_ravenwing>\n    Time \"90s\"\n    Price \"8\"", window);
            Assert.Contains("DA_CMD_Belial\n    Image <command_da_belial_disabled>\n    Time \"120s\"\n    Price \"15\"", window);
            // The Terminator command, not among this profile's skills, is not offered.
            Assert.DoesNotContain("Terminator", window);
            // Pressing Belial spends nothing and leaves the window open.
            string refused = PlayerRun.Section(PlayerRun.After(output, "click DA_CMD_Belial"), "show InterfaceBattlefield");
            Assert.Contains("CommandAmount \"10\"", refused);
            Assert.Contains("DA_PanelTacticsMenuCommands", refused);
            // Pressing Ravenwing closes the window but spawns no bike until a lane is tapped.
            string chosen = PlayerRun.Section(PlayerRun.After(output, "click DA_CMD_Ravenwing"), "show InterfaceBattlefield");
            Assert.DoesNotContain("DA_PanelTacticsMenuCommands", chosen);
            Assert.DoesNotContain("PrefabBikeUnit", PlayerRun.Section(output, "show InterfaceBattlefield") + chosen);
            // Tapping Lane2 leaves 10 - 8 = 2 points, and the bike appears.
            Assert.Contains("CommandAmount \"2\"", PlayerRun.Section(output, "show PanelResources"));
            Assert.Contains("\nPrefabBikeUnit(Clone)", PlayerRun.After(output, "show"));
        }
    }

    [Fact]
    public void AUnitsGrenadeIsChosenOnTheAbilitiesInterfaceAndThrownWhereThePlayerTaps()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_GrenadeFrag"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "DropPod") + "frames 30");
            // With the grenade upgrade ticked, the card made after 300 frames is collected and
            // deployed into lane 2.
            player.Run("tap " + player.Find("PrefabBuildingDropPod") + "; click CheckboxGrenade; click TacticsBackButton; frames 300; "
                + "click PrefabCard(Clone); frames 30; drag PrefabCard(Clone) Lane2; frames 2");
            // A drag from the marine (just deployed at lane 2's start) upwards on the screen, to the player's wall of
            // lane 3; a tap on the enemy's wall of lane 2, where the grenade lands and hurts.
            string marine = player.Find("PrefabTacticalMarineUnit");
            // Wall instance names are captured one per line from the screen listing, and the
            // optional minus sign admits negative instance numbers.
            MatchCollection walls = Regex.Matches(player.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)-?\\d+)\\n");
            // With two walls per lane, the index is twice the lane plus one for the enemy's. So 6
            // = 2 × 3 is the player's wall of lane 3, and 5 = 2 × 2 + 1 is the enemy's wall of
            // lane 2.
            string wall = walls[6].Groups[1].Value;
            // The drag is made a second time after the throw, to check that it starts nothing.
            string output = player.Run("drag " + marine + " " + wall + "; show PanelHelpText; tap " + walls[5].Groups[1].Value + "; frames 5; "
                + "show InterfaceBattlefield; drag " + marine + " " + wall + "; show InterfaceBattlefield; frames 90; show PanelHUDText");

            // The first drag updates the abilities cursor and starts the throw, which then asks
            // for a target.
            string chosen = PlayerRun.Section(output, "drag " + marine);
            Assert.Contains("UpdateAbilitiesCursor", chosen);
            Assert.Contains("Starting grenade throw", chosen);
            Assert.Contains("HelpText \"Tap a target\"", PlayerRun.Section(output, "show PanelHelpText"));
            // Right after the tap the help text is gone and no damage text has shown yet. Ninety
            // frames later the HUD shows damage.
            Assert.DoesNotContain("HelpText", PlayerRun.Section(output, "show InterfaceBattlefield"));
            Assert.DoesNotContain(" DMG\"", PlayerRun.Section(output, "show InterfaceBattlefield"));
            Assert.Contains(" DMG\"", PlayerRun.Section(output, "show PanelHUDText"));
            // The later drag, made after the grenade is thrown, starts no second throw.
            Assert.DoesNotContain("Starting grenade throw", PlayerRun.After(output, "drag " + marine));
        }
    }

    [Fact]
    public void SignOfTheEmperorPutsAStatusEffectOnTheGuardsmenThatEndsWhenItsTimeIsUp()
    {
        using (Session player = new Session("ImpG"))
        {
            // Skirmish1 gives Sign of the Emperor ready to use, 12 command points and a guardsman card.
            player.Run(Start.ToBattle("ImpG", "Skirmish1") + "click PrefabCard(Clone)#1; frames 30; drag PrefabCard(Clone)#1 Lane2; frames 10");
            string guardsman = player.Find("PrefabGuardsmanUnit");
            // The guardsman is shown before the command, 2 frames after it, 540 frames later, and
            // 60 frames after that.
            string output = player.Run("show " + guardsman + "; click CommandsButton; click IG_CMD_SignOfTheEmperor; frames 2; "
                + "show PanelResources; show " + guardsman + "; frames 540; show " + guardsman + "; frames 60; show " + guardsman);

            // Before the command the guardsman has no aura.
            Assert.DoesNotContain("PrefabAuraSergeant", PlayerRun.Section(output, "show " + guardsman));
            // The command costs 10 of the 12 points.
            Assert.Contains("CommandAmount \"2\"", PlayerRun.Section(output, "show PanelResources"));
            // Splitting on the show command leaves the text before the first show at index 0, so
            // shown[1] to shown[4] are the four showings in order. The aura is present 2 and 542
            // frames after the command and gone at 602.
            string[] shown = output.Split("> show " + guardsman);
            Assert.Contains("PrefabAuraSergeant(Clone)", shown[2]);
            Assert.Contains("PrefabAuraSergeant(Clone)", shown[3]);
            Assert.DoesNotContain("PrefabAuraSergeant", shown[4]);
        }
    }
}
