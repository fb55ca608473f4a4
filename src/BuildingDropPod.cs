/// <summary>
/// Building that produces "CardTacticalMarine" cards using the four-slot upgrade scheme. Initialise
/// fills each slot only when the matching skill is unlocked, so locked upgrades leave null slots
/// that price, time and AI selection skip. The build time is taken from the base card alone. Start
/// tags the building as DA_DROP_POD after the base start; the remaining overrides only forward to
/// the base class.
/// </summary>
public class BuildingDropPod : BuildingCardGeneratorDA
{
	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.m_currentCardDef = this.player.faction.GetCardDefinition("CardTacticalMarine");
		if (this.player.GetSkillState("DA_SKILL_GrenadeFrag"))
		{
			this.m_cardSlots[0] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeGrenadeFrag"));
		}
		if (this.player.GetSkillState("DA_SKILL_AbilityCharge"))
		{
			this.m_cardSlots[1] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeAbilityCharge"));
		}
		if (this.player.GetSkillState("DA_SKILL_SergeantTactical"))
		{
			this.m_cardSlots[2] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeSergeantTactical"));
		}
		if (this.player.GetSkillState("DA_SKILL_WeaponPlasmaGun"))
		{
			this.m_cardSlots[3] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradePlasmaGun"));
		}
		this.buildTime = this.m_currentCardDef.time;
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.DA_DROP_POD;
	}

	protected override void Update()
	{
		base.Update();
	}

	protected override void RegularModeUpdate()
	{
		base.RegularModeUpdate();
	}

	protected override void AlternateModeUpdate()
	{
		base.AlternateModeUpdate();
	}
}
