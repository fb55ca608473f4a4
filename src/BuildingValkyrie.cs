/// <summary>
/// Building that produces "CardScion" cards with up to four skill-gated upgrades in fixed slots,
/// using the four-slot upgrade scheme. Locked upgrades leave their slot null. The build time comes
/// from the base card, and Start tags the building as IG_VALKYRIE.
/// </summary>
public class BuildingValkyrie : BuildingCardGeneratorIG
{
	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		// The base card must be set before the slots, since buildTime below reads it.
		this.m_currentCardDef = this.player.faction.GetCardDefinition("CardScion");
		if (this.player.GetSkillState("IG_SKILL_GrenadeKrak"))
		{
			this.m_cardSlots[0] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeGrenadeKrak"));
		}
		if (this.player.GetSkillState("IG_SKILL_DeepStrike"))
		{
			this.m_cardSlots[1] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeDeepStrike"));
		}
		if (this.player.GetSkillState("IG_SKILL_HotshotVolleyGun"))
		{
			this.m_cardSlots[2] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeVolleyGun"));
		}
		if (this.player.GetSkillState("IG_SKILL_MoveThroughCover"))
		{
			this.m_cardSlots[3] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeAbilityMoveThroughCover"));
		}
		// Excludes upgrade times; those are added per card by GetCurrentCardTime.
		this.buildTime = this.m_currentCardDef.time;
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.IG_VALKYRIE;
	}
}
