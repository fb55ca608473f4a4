// The battle, played from Player as a player would, for each base faction: chosen in the multiplayer menus,
// then the campaign's Day 2 battle (Tutorial5, against the AI definition Raid01 of the level's AI faction).
// The profile has won Day 1's main mission, which opens Day 2: Day 1's battles run the scripted tutorials.
using UnityEngine;
using Xunit;

public class BattlefieldTests
{
    /// <summary>
    /// Each run uses the data folder and server that Start gives for a faction that has won Day 1.
    /// It takes the battle route before the given commands.
    /// </summary>
    private static string Play(string faction, string commands)
    {
        return PlayerRun.Run(Start.ToBattle(faction) + commands, Start.WonDay1(faction), Start.Server(faction));
    }

    // Each faction's card building, the card it makes, its price, and the unit it spawns.
    private static string[] Producer(string faction)
    {
        // The array order is building, card, card price, unit. Any faction other than the two
        // named gets the Bunker row.
        switch (faction)
        {
            case "DarkAngels":
                return new string[] { "DropPod", "CardTacticalMarine", "100", "PrefabTacticalMarineUnit" };
            case "Orks":
                return new string[] { "WarbossHut", "CardOrk", "80", "PrefabUnitOrk" };
            default:
                return new string[] { "Bunker", "CardGuardsman", "60", "PrefabGuardsmanUnit" };
        }
    }

    /// <summary>
    /// Split yields one more piece than there are matches. For example, "xAyAz" split on "A" gives
    /// three pieces, so two; text without the part gives one piece, so zero.
    /// </summary>
    private static int Count(string text, string part)
    {
        return text.Split(part).Length - 1;
    }

    [Theory]
    [InlineData("DarkAngels", 5, "PrefabBuildingMoonCamp")]
    [InlineData("Orks", 3, "PrefabBuildingHyperios")]
    [InlineData("ImpG", 3, "PrefabBuildingMoonCamp")]
    public void ABattleStartsWithGoldLanesCardSlotsAndTheLevelsAI(string faction, int slots, string aiFirstBuilding)
    {
        string output = Play(faction, "show PanelResources; show Lanes; show PanelDeck; show");

        Assert.Contains("Started Level: Tutorial5 | Single Player - " + faction, output);
        Assert.Contains("GoldAmount \"500\"", PlayerRun.After(output, "show PanelResources"));
        string lanes = PlayerRun.After(output, "show Lanes");
        // Each of the five lanes is listed directly followed by its left plot.
        for (int i = 0; i < 5; i++)
            Assert.Contains("  Lane" + i + "\n  PlotLeft" + i + "\n", lanes);
        string deck = PlayerRun.After(output, "show PanelDeck");
        // Slots number from zero, so with 3 slots CardSlot2 is shown and CardSlot3 is not. The
        // trailing space keeps CardSlot1 from matching CardSlot10.
        Assert.Contains("CardSlot" + (slots - 1) + " ", deck);
        Assert.DoesNotContain("CardSlot" + slots + " ", deck);
        // The "\n" picks the bare show rather than the named ones.
        string screen = PlayerRun.After(output, "show\n");
        // There are ten walls, two for each of the five lanes.
        Assert.Equal(10, Count(screen, "\nPrefabUnitWall(Clone)"));
        Assert.Contains("\n" + aiFirstBuilding + "(Clone)", screen);
    }

    [Theory]
    [InlineData("DarkAngels", "DA", "Requisition")]
    [InlineData("Orks", "O", "Teef")]
    [InlineData("ImpG", "IG", "Requisition")]
    public void ATapOnAPlotOpensTheBuildMenuAndABuildSpendsGoldUntilThereIsTooLittle(string faction, string menu, string gold)
    {
        string build = "click Button" + Producer(faction)[0] + "; ";
        string output = Play(faction, "tap PlotLeft0; show InterfaceBattlefield; " + build + "frames 40; show; "
            + "tap PlotLeft1; " + build + "tap PlotLeft2; " + build + "tap PlotLeft3; " + build + "show InterfaceBattlefield; show Lanes");

        string opened = PlayerRun.After(output, "tap PlotLeft0");
        Assert.Contains(menu + "_PanelBuildMenu\n    Button", opened);
        Assert.Contains("GoldAmount \"500\"", opened);
        string built = PlayerRun.After(output, "show\n");
        Assert.DoesNotContain("PlotLeft0", built);
        Assert.Contains("\nPrefabBuilding" + Producer(faction)[0] + "(Clone)", built);
        Assert.Contains("PrefabBuildingProgressBar(Clone)", built);
        string refused = PlayerRun.After(output, "tap PlotLeft3");
        // Three producers at 150 each take 500 down to 50, so the fourth is short by 150 - 50 =
        // 100. The build menu stays open and the plot stays free.
        Assert.Contains("HUDText \"Not enough " + gold + ": 100 more needed\"", refused);
        Assert.Contains("GoldAmount \"50\"", refused);
        Assert.Contains(menu + "_PanelBuildMenu", refused);
        Assert.Contains("PlotLeft3", PlayerRun.After(output, "show Lanes"));
    }

    [Theory]
    [InlineData("DarkAngels", 180, 300, "card_da_tactical")]
    [InlineData("Orks", 150, 240, "card_o_ork")]
    [InlineData("ImpG", 120, 180, "card_ig_guardsman")]
    public void ABuildingMakesCardsOnItsTimerAndATapCollectsTheReadyOne(string faction, int first, int next, string picture)
    {
        string card = "PrefabCard(Clone)\n    Background <" + picture + ">";
        // Each show is made 30 frames before and 30 after the timer, e.g. at 150 and 210 frames
        // for the Dark Angels' 180-frame first card.
        string output = Play(faction, "tap PlotLeft0; click Button" + Producer(faction)[0] + "; frames " + (first - 30)
            + "; show PanelDeck; frames 60; show PanelDeck; click PrefabCard(Clone); frames " + (next - 30)
            + "; show PanelDeck; frames 60; show PanelDeck");

        // Index 0 is the text before the first show, and 1 to 4 are the four decks in order.
        string[] decks = output.Split("> show PanelDeck");
        Assert.Equal(0, Count(decks[1], card));
        Assert.Equal(1, Count(decks[2], card));
        Assert.Equal(1, Count(decks[3], card));
        Assert.Equal(2, Count(decks[4], card));
    }

    [Theory]
    [InlineData("DarkAngels")]
    [InlineData("Orks")]
    [InlineData("ImpG")]
    public void ACardDraggedIntoALaneSpawnsItsUnitAndOneDroppedElsewhereGoesBack(string faction)
    {
        string[] producer = Producer(faction);
        string output = Play(faction, "tap PlotLeft0; click Button" + producer[0] + "; frames 300; click PrefabCard(Clone); frames 30; "
            + "drag PrefabCard(Clone) PlotLeft1; frames 30; show PanelResources; drag PrefabCard(Clone) Lane2; frames 5; "
            + "show PanelResources; show");

        string deployed = PlayerRun.After(output, "drag PrefabCard(Clone) Lane2");
        string dropped = PlayerRun.After(output, "drag PrefabCard(Clone) PlotLeft1");
        // The text after the PlotLeft1 drag also holds the Lane2 part, so cutting deployed's
        // length from its end leaves only what happened between the two drags.
        dropped = dropped.Substring(0, dropped.Length - deployed.Length);
        Assert.DoesNotContain("Creating Unit", dropped);
        // The producer takes 500 down to 350, and the card dropped on a plot leaves that
        // unchanged. Deploying then takes the card's price, e.g. 350 - 100 = 250 for the Dark
        // Angels' marine.
        Assert.Contains("GoldAmount \"350\"", dropped);
        Assert.Contains("Spawned Unit | " + producer[1], deployed);
        Assert.Contains("GoldAmount \"" + (350 - int.Parse(producer[2])) + "\"", deployed);
        Assert.Contains("\n" + producer[3] + "(Clone)", deployed);
        Assert.DoesNotContain("Unit definition not found", output);
        // The pattern only fails the test when a non-space character follows the colon.
        Assert.DoesNotMatch("Weapon definition not found: \\S", output);
    }

    // Each of the AI definition's buildings (the campaign's Battle01: one and one; the Guard's level keeps Raid01: two and two).
    [Theory]
    [InlineData("DarkAngels", "PrefabBuildingMoonCamp", "PrefabBuildingWarbossHut", "PrefabUnitOrk", 1)]
    [InlineData("Orks", "PrefabBuildingHyperios", "PrefabBuildingDropPod", "PrefabTacticalMarineUnit", 1)]
    [InlineData("ImpG", "PrefabBuildingMoonCamp", "PrefabBuildingWarbossHut", "PrefabUnitOrk", 2)]
    public void TheAIBuildsOnItsPlotsAndDeploysTheCardsItCollects(string faction, string aiResource, string aiProducer, string aiUnit, int each)
    {
        string output = Play(faction, "frames 1500; show Lanes; show");

        string lanes = PlayerRun.After(output, "show Lanes");
        // Only the Lanes listing, up to the bare show, is counted. Each AI building takes a right
        // plot, so each = 1 leaves 5 - 2 = 3 free and each = 2 leaves 1.
        Assert.Equal(5 - 2 * each, Count(lanes.Substring(0, lanes.IndexOf("> show\n")), "PlotRight"));
        string screen = PlayerRun.After(output, "show\n");
        Assert.Equal(each, Count(screen, "\n" + aiResource + "(Clone)"));
        Assert.Equal(each, Count(screen, "\n" + aiProducer + "(Clone)"));
        Assert.Contains("\n" + aiUnit + "(Clone)", screen);
        Assert.Contains("Creating Unit", output);
    }
}
