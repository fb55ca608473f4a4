/*
 * Makes the BuildingCardGeneratorIG produce CardOfficer and, for each of four unlocked player
 * skills, place the matching upgrade card in slots 0 to 3. Start then marks the building as
 * IG_BASTION.
 */
using UnityEngine;

public class BuildingBastion : BuildingCardGeneratorIG
{
    public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
    {
        base.Initialise(newName, myLane, myPlayer);

        m_currentCardDef = player.faction.GetCardDefinition("CardOfficer");

        if (player.GetSkillState("IG_SKILL_RefractorField"))
        {
            m_cardSlots[0] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeAbilityRefractor"));
        }
        if (player.GetSkillState("IG_SKILL_GetBackInTheFight"))
        {
            m_cardSlots[1] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeGetBackInFight"));
        }
        if (player.GetSkillState("IG_SKILL_PowerSword"))
        {
            m_cardSlots[2] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradePowersword"));
        }
        if (player.GetSkillState("IG_SKILL_FireOnMyTarget"))
        {
            m_cardSlots[3] = new ImperialUpgradeSlot(player.faction.GetCardDefinition("CardUpgradeAbilityFireOnMyTarget"));
        }

        // Build time is read from the officer card definition, so it must follow the assignment of
        // m_currentCardDef.
        buildTime = m_currentCardDef.time;
    }
    protected override void Start()
    {
        base.Start();
        
        // Assigned after base.Start, so Building.Start still runs with the default type.
        m_type = BuildingType.IG_BASTION;
    }
}
