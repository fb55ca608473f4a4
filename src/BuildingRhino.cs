/*
 * Building that produces "CardDevastatorMarine" cards using the four-slot upgrade scheme. Each
 * upgrade slot is filled only when its skill is unlocked, and each upgrade has a fixed slot index.
 * The build time comes from the base card. Start tags the building as DA_RHINO, and the other
 * overrides only forward to the base class.
 */
using UnityEngine;

public class BuildingRhino : BuildingCardGeneratorDA
{
	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.m_currentCardDef = this.player.faction.GetCardDefinition("CardDevastatorMarine");
		if (this.player.GetSkillState("DA_SKILL_GrenadeKrak"))
		{
			// Grenade, ability, sergeant and weapon upgrades go in slots 0 to 3, the same order
			// the drop pod and stormraven use.
			this.m_cardSlots[0] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeGrenadeKrak"));
		}
		if (this.player.GetSkillState("DA_SKILL_AbilityBeam"))
		{
			this.m_cardSlots[1] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeAbilityBeam"));
		}
		if (this.player.GetSkillState("DA_SKILL_SergeantDevastator"))
		{
			this.m_cardSlots[2] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeSergeantDevastator"));
		}
		if (this.player.GetSkillState("DA_SKILL_WeaponPlasmaCannon"))
		{
			this.m_cardSlots[3] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradePlasmaCannon"));
		}
		// Uses the base card's time only; enabled upgrades add their time later through
		// GetCurrentCardTime.
		this.buildTime = this.m_currentCardDef.time;
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.DA_RHINO;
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
