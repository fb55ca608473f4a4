/*
 * Building that pays gold on a repeating timer: 5 gold every 2.5 seconds, doubled once by
 * UpgradeResourceBuilding. RegularModeUpdate counts down and, at zero, requests AddGold through
 * NetworkCriticalPathStrict; AddGold pays out and restarts the timer. Subclasses set their own
 * type tag after calling Start.
 */
using UnityEngine;

public class BuildingPrimaryResourceGen : Building
{
	private int goldIncome;
	private float currentTime;
	private float resourceTime;
	public bool hasUpgrade;

	protected override void Start()
	{
		base.Start();
		this.hasUpgrade = false;
		// Default tag; each subclass overwrites it after base.Start.
		this.m_type = Building.BuildingType.DA_HYPERIOS;
		this.m_bBuildingGeneratesResources = true;
		this.goldIncome = 5;
		this.resourceTime = 2.5f;
		// Unlike the command building, the first payout waits a full interval.
		this.currentTime = this.resourceTime;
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
		if (this.currentTime <= 0f)
		{
			base.NetworkCriticalPathStrict("AddGold");
		}
		this.currentTime -= Time.deltaTime;
	}

	protected override void AlternateModeUpdate()
	{
	}

	/// <summary>
	/// Only the first call has an effect, taking income from 5 to 10.
	/// </summary>
	public void UpgradeResourceBuilding()
	{
		if (!this.hasUpgrade)
		{
			this.hasUpgrade = true;
			this.goldIncome *= 2;
		}
	}

	protected void AddGold()
	{
		// While a conversation is being processed the payout is skipped, but the timer still
		// resets, so that tick's gold is lost.
		if (!ControllerBattlefield.Instance.IsProcessingConversation())
		{
			base.OnAddResource();
			this.player.AddGold(this.goldIncome);
			if (base.IsLocallyOwned())
			{
				this.controllerHUDText.Add(this.goldIncome, Color.white, 0f);
			}
		}
		this.currentTime = this.resourceTime;
	}
}
