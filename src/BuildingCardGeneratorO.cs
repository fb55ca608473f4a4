/*
 * Card generator base that lets the player choose which card to produce from a list, rather than
 * adding upgrades to one card. Initialise creates an empty choice list and queue and sets the cap
 * to 3; subclasses fill m_availableCards after calling it and make the first entry current. Update
 * runs RegularModeUpdate only while enabled, not network-yielding and in one of five listed
 * states. SelectCard sends the choice through NetworkFunction to SelectCardInternal. GenerateCard
 * builds a card from the current definition, then moves on to the head of the queue, and for AI
 * players picks a random choice instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BuildingCardGeneratorO : BuildingCardGenerator
{
	public List<CardDefinition> m_availableCards { get; private set; }
	public int maxCards { get; protected set; }
	/// <summary>
	/// Holds a reference to its building but overrides no input handlers here; it exists so
	/// OnDestroy has a listener to detach.
	/// </summary>
	private class CardGeneratorInputListenerO : InputHandlers.InputListener
	{
		private BuildingCardGeneratorO building;

		public CardGeneratorInputListenerO(BuildingCardGeneratorO _building)
		{
			this.building = _building;
		}
	}
	/// <summary>
	/// Created only on locally owned instances, so it stays null elsewhere and OnDestroy checks it
	/// before detaching.
	/// </summary>
	private BuildingCardGeneratorO.CardGeneratorInputListenerO generatorInputListenerO;

	protected BuildingCardGeneratorO()
	{
	}

	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		this.m_availableCards = new List<CardDefinition>();
		this.m_cardQueue = new List<CardData>();
		this.maxCards = 3;
		// The prefab comes from the battlefield's per-player prefab set, so each player's
		// generator spawns that player's card visual.
		this.cardPrefabAsset = ControllerBattlefield.Instance.BattlefieldPrefabsOrks(this.player).PrefabCardRef.m_asset;
	}

	protected override void Start()
	{
		base.Start();
		if (base.IsLocallyOwned())
		{
			this.generatorInputListenerO = new BuildingCardGeneratorO.CardGeneratorInputListenerO(this);
		}
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_bEnabled && !base.NetworkYielding && (base.currentState == Building.BuildingState.REGULAR_MODE || base.currentState == Building.BuildingState.CARD_AVAILABLE_IDLE || base.currentState == Building.BuildingState.CARD_ARRIVE || base.currentState == Building.BuildingState.CARD_COLLECTED || base.currentState == Building.BuildingState.COLLECT_RESOURCE))
		{
			this.RegularModeUpdate();
		}
	}

	public void SelectCard(int cardIndex)
	{
		// Skips the network call when the index is past the end of the list or that card is
		// already current; with 3 choices, index 3 does nothing.
		if (this.m_availableCards.Count > cardIndex && this.m_currentCardDef != this.m_availableCards[cardIndex])
		{
			this.NetworkFunction("SelectCardInternal", new object[]
			{
				cardIndex
			});
		}
	}

	/// <summary>
	/// Invoked by name through NetworkFunction from SelectCard, so the string there must match this
	/// method name; UpdateCardTime follows because the new card can have a different time.
	/// </summary>
	protected void SelectCardInternal(int cardIndex)
	{
		this.m_currentCardDef = this.m_availableCards[cardIndex];
		this.UpdateCardTime();
	}

	protected override void GenerateCard()
	{
		Dictionary<int, CardDefinition> upgradesList = this.GetUpgradesList();
		this.spawnedCard = this.currentCard.GetComponent<Card>();
		this.spawnedCard.player = this.player;
		this.spawnedCard.InitData(this.m_currentCardDef, upgradesList);
		// The queue head becomes the next current card and is removed, so queued cards are
		// produced in order.
		if (this.m_cardQueue.Count > 0)
		{
			this.m_currentCardDef = this.m_cardQueue[0].m_cardDefinition;
			this.m_cardQueue.RemoveAt(0);
		}
		if (this.player.AI != null)
		{
			// Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
			// Count - 1; this overrides any card just taken from the queue.
			this.m_currentCardDef = this.m_availableCards[UnityEngine.Random.Range(0, this.m_availableCards.Count)];
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.generatorInputListenerO != null)
		{
			this.generatorInputListenerO.Detach();
		}
	}

	protected override void AlternateModeUpdate()
	{
		base.AlternateModeUpdate();
	}

	public override int GetCurrentCardPrice()
	{
		return this.m_currentCardDef.price;
	}

	public override float GetCurrentCardTime()
	{
		float num = this.m_currentCardDef.time;
		// When the player owns an O_MEK_SHOP building, "CardOrk" is 4 seconds faster, clamped to
		// 0..600: time 10 gives 6, time 3 gives 0.
		if (this.player.HasBuildingOfType(Building.BuildingType.O_MEK_SHOP) && this.m_currentCardDef.ID == "CardOrk")
		{
			num = Mathf.Clamp(num - 4f, 0f, 600f);
		}
		return num;
	}
}
