/*
 * Building that grants command points to its player on a repeating timer. Initialise sets the
 * amount and the interval, RegularModeUpdate counts the timer down and, once it reaches zero,
 * requests AddCommand through NetworkCriticalPathStrict, and AddCommand pays out and restarts the
 * timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingCommands : Building
{
	private int commandIncome;
	private float currentTime;
	private float commandTime;

	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.commandIncome = 8;
		// Income starts at 8 and halves for each BuildingWeirdboyTower in the player's building
		// list: 8, 4, 2, 1, then 0 because 1 is not above 1.
		using (List<Building>.Enumerator enumerator = this.player.buildings.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Building current = enumerator.Current;
				if (current is BuildingWeirdboyTower)
				{
					if (this.commandIncome > 1)
					{
						this.commandIncome /= 2;
					}
					else
					{
						this.commandIncome = 0;
					}
				}
			}
		}
		// Each owned Waaagh skill cuts 0.5 s, so the interval ranges from 4 s down to 2.5 s.
		this.commandTime = 4f;
		if (this.player.GetSkillState("O_SKILL_Waaagh1"))
		{
			this.commandTime -= 0.5f;
		}
		if (this.player.GetSkillState("O_SKILL_Waaagh2"))
		{
			this.commandTime -= 0.5f;
		}
		if (this.player.GetSkillState("O_SKILL_Waaagh3"))
		{
			this.commandTime -= 0.5f;
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_bEnabled && !base.NetworkYielding && (base.currentState == Building.BuildingState.REGULAR_MODE || base.currentState == Building.BuildingState.CARD_AVAILABLE_IDLE || base.currentState == Building.BuildingState.CARD_ARRIVE || base.currentState == Building.BuildingState.CARD_COLLECTED || base.currentState == Building.BuildingState.COLLECT_RESOURCE))
		{
			this.RegularModeUpdate();
		}
	}

	protected override void RegularModeUpdate()
	{
		// currentTime starts at its default 0, so the first request is made on the first regular
		// update.
		if (this.currentTime <= 0f)
		{
			base.NetworkCriticalPathStrict("AddCommand");
		}
		this.currentTime -= Time.deltaTime;
	}

	protected override void AlternateModeUpdate()
	{
	}

	protected void AddCommand()
	{
		this.player.AddCommand(this.commandIncome);
		this.currentTime = this.commandTime;
		if (base.IsLocallyOwned())
		{
			// Floating income text is shown only on the owning client.
			this.controllerHUDText.Add(this.commandIncome, Color.green, 0f);
		}
	}
}
