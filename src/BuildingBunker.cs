/*
 * Sets up an Imperial Guard building that produces the "CardGuardsman" card. During Initialise it
 * fills upgrade slots 0 to 3 with upgrade cards for each skill the player has unlocked, and Start
 * tags the building as IG_BUNKER.
 */
using UnityEngine;

public class BuildingBunker : BuildingCardGeneratorIG
{
	public BuildingBunker()
	{
    }

    public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
    {
        base.Initialise(newName, myLane, myPlayer);
        m_currentCardDef = player.faction.GetCardDefinition("CardGuardsman");
        if (player.GetSkillState("IG_SKILL_GrenadeFrag"))
        {
            m_cardSlots[0] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeGrenadeFrag"));
        }
        if (player.GetSkillState("IG_SKILL_Sergeant"))
        {
            // Slot 1 is UPGRADE_UPG2, which the base AI holds back and enables only while fewer
            // than three of the player's units have the ASergeant ability.
            m_cardSlots[1] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeSergeant"));
        }
        if (player.GetSkillState("IG_SKILL_Aegis"))
        {
            m_cardSlots[2] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeAbilityAegis"));
        }
        if (player.GetSkillState("IG_SKILL_LookOutSir"))
        {
            m_cardSlots[3] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeAbilityLookOut"));
        }
        // This must come after m_currentCardDef is set, because RegularModeUpdate divides elapsed
        // time by buildTime.
        buildTime = m_currentCardDef.time;
    }

    protected override void Start()
    {
        base.Start();
        m_type = BuildingType.IG_BUNKER;
    }
}
