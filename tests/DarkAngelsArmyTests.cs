// The Dark Angels' army, played from Player as a player would, on a profile that has won Day 1 and learnt the
// skills (the battle is Day 2's Tutorial5, as in BattleTacticsTests): the Stormraven's and the Rhino's cards with
// their upgrades and their marines' abilities, the drop pod's sergeant and plasma gun, the resolve skills, and the
// five commands (For the Emperor, Librarian, stasis grenade, teleport, tower), each paid for with the command
// points a drop pod in resolve mode earns.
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
        Assert.Fail(picture + " not in the deck");
        return null;
    }

    // The walls, in the order the battle puts them (the player's and the enemy's of lane 0, then of lane 1, ...).
    private static string Wall(Session player, int index)
    {
        return Regex.Matches(player.Run("show"), "\\n(PrefabUnitWall\\(Clone\\)\\d+)\\n")[index].Groups[1].Value;
    }

    // Deploys the player's card with the picture into the lane.
    private static void Deploy(Session player, string picture, string lane)
    {
        player.Run("click " + Card(player, picture) + "; frames 30");
        player.Run("drag " + Card(player, picture) + " " + lane + "; frames 2");
    }

    [Fact]
    public void AStormravenMakesAssaultMarinesWithEveryUpgradeTickedAndItsMarineLeapsOnItsJumpPack()
    {
        using (Session player = new Session("DarkAngels", "DA_SKILL_Stormraven", "DA_SKILL_GrenadeMelta", "DA_SKILL_AbilityJetpack",
            "DA_SKILL_SergeantAssault", "DA_SKILL_WeaponPlasmaPistol", "DA_SKILL_Command1", "DA_SKILL_Command2", "DA_SKILL_Command3"))
        {
            player.Run(Start.ToBattle("DarkAngels") + Session.Build("PlotLeft0", "Stormraven") + "frames 30");
            string output = player.Run("tap " + player.Find("PrefabBuildingStormraven") + "; show SubPanelCardsDA; click CheckboxGrenade; "
                + "click CheckboxAbility; click CheckboxSergeant; click CheckboxWeapon; show SubPanelCardsDA; click TacticsBackButton; frames 600; "
                + "show PanelDeck");
            Deploy(player, "card_da_assault", "Lane2");
            // A drag from the marine to the right (the enemy's wall of lane 2), then a tap on the player's wall of lane 3:
            // he leaps onto it and his landing hurts what is there.
            string marine = player.Find("PrefabAssaultMarineUnitPlasma");
            string leap = player.Run("drag " + marine + " " + Wall(player, 5) + "; show PanelHelpText; tap " + Wall(player, 6)
                + "; frames 120; show PanelHUDText");

            string opened = PlayerRun.Section(output, "show SubPanelCardsDA");
            Assert.Contains("CardIcon <icon_da_assault>", opened);
            Assert.Contains("UpgradesSelected \"0 of 4 upgrades selected\"", opened);
            string ticked = PlayerRun.After(output, "show SubPanelCardsDA");
            Assert.Contains("CardCost \"Price: 230\"", ticked);
            Assert.Contains("UpgradesSelected \"4 of 4 upgrades selected\"", ticked);
            Assert.Contains("Background <card_da_assault>\n    CardUpgradeGrenadeMelta <bubble_da_melta>\n    CardUpgradeAbilityJetpack <bubble_da_jetpack>\n"
                + "    CardUpgradeSergeantAssault <bubble_da_sergeant_assault>\n    CardUpgradePlasmaPistol <bubble_da_plasma_pistol>", PlayerRun.After(output, "show PanelDeck"));
            Assert.Contains("HelpText \"Tap a target\"", PlayerRun.Section(leap, "show PanelHelpText"));
            Assert.Contains("HUDText \"15 DMG\"", PlayerRun.After(leap, "show PanelHUDText"));
        }
    }
}
