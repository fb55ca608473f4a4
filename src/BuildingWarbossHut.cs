/*
 * Generator offering "CardOrk" always, plus "CardGretchin" and "CardSquig" when their skills are
 * unlocked. The build time is computed through GetCurrentCardTime, so an owned mek shop shortens
 * it. The first build starts half done.
 */
using UnityEngine;

public class BuildingWarbossHut : BuildingCardGeneratorO
{
	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardOrk"));
		if (this.player.GetSkillState("O_SKILL_Gretchin"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardGretchin"));
		}
		if (this.player.GetSkillState("O_SKILL_Squig"))
		{
			this.m_availableCards.Add(this.player.faction.GetCardDefinition("CardSquig"));
		}
		this.m_currentCardDef = this.m_availableCards[0];
		// Read before the AI switch below, so the build time always reflects the first card.
		this.buildTime = this.GetCurrentCardTime();
		// For an AI owner, while the tutorial type equal to the enum's default value is active and
		// a second choice exists, the hut starts on the second choice.
		if (this.player.AI != null && TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]
		{
			default(TutorialManager.TutorialType)
		}) && this.m_availableCards.Count > 1)
		{
			this.m_currentCardDef = this.m_availableCards[1];
		}
	}

	protected override void Start()
	{
		base.Start();
		this.m_type = Building.BuildingType.O_WARBOSS_HUT;
		base.currentBuildTime = base.buildTime * 0.5f;
	}
}
