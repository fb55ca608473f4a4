/*
 * Generator offering a choice of cards: "CardPowerKlaw" always, plus one card for each unlocked
 * skill, so there are between 1 and 6 choices. The first choice becomes current and sets the build
 * time. Owning this building also makes "CardOrk" 4 seconds faster in the choice-based card
 * generator's time calculation.
 */
using UnityEngine;

public class BuildingMekShop : BuildingCardGeneratorO
{
	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardPowerKlaw"));
		if (this.player.GetSkillState("O_SKILL_Shoota"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardShoota"));
		}
		if (this.player.GetSkillState("O_SKILL_StikkBomb"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardStikkBomb"));
		}
		if (this.player.GetSkillState("O_SKILL_EavyArmour"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardArmour"));
		}
		if (this.player.GetSkillState("O_SKILL_Trukk"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardTrukk"));
		}
		if (this.player.GetSkillState("O_SKILL_Rokkit"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardRokkit"));
		}
		// Raises the cap from the base value of 3 to 6, matching the most choices this building
		// can list.
		this.maxCards = 6;
		this.m_currentCardDef = this.m_availableCards[0];
		this.buildTime = this.m_currentCardDef.time;
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.O_MEK_SHOP;
		// Starts the first build half done.
		base.currentBuildTime = base.buildTime * 0.5f;
	}
}
