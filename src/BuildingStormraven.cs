/*
 * Building that produces "CardAssaultMarine" cards using the four-slot upgrade scheme. Each
 * upgrade slot is filled only when its skill is unlocked, and locked upgrades leave null slots
 * that every slot loop skips. The build time comes from the base card. Start tags the building as
 * DA_STORMRAVEN, and the other overrides forward to the base class.
 */
using UnityEngine;

public class BuildingStormraven : BuildingCardGeneratorDA
{
	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.m_currentCardDef = this.player.faction.GetCardDefinition("CardAssaultMarine");
		if (this.player.GetSkillState("DA_SKILL_GrenadeMelta"))
		{
			// Grenade, ability, sergeant and weapon upgrades occupy slots 0 to 3, so queued
			// upgrade keys refer to these indices.
			this.m_cardSlots[0] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeGrenadeMelta"));
		}
		if (this.player.GetSkillState("DA_SKILL_AbilityJetpack"))
		{
			this.m_cardSlots[1] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeAbilityJetpack"));
		}
		if (this.player.GetSkillState("DA_SKILL_SergeantAssault"))
		{
			this.m_cardSlots[2] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradeSergeantAssault"));
		}
		if (this.player.GetSkillState("DA_SKILL_WeaponPlasmaPistol"))
		{
			this.m_cardSlots[3] = new ImperialUpgradeSlot(this.player.faction.GetCardDefinition("CardUpgradePlasmaPistol"));
		}
		// Set after the slots are filled but taken from the base card alone.
		this.buildTime = this.m_currentCardDef.time;
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.DA_STORMRAVEN;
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
