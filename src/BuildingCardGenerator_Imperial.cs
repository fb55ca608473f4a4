/*
 * Card generator base that produces one fixed card plus optional upgrades held in four slots. A
 * slot is null when its skill is not unlocked, otherwise an ImperialUpgradeSlot that is switched
 * on or off by bEnabled. Price and build time are the base card's values plus those of every
 * enabled slot, and GetUpgradesList passes the enabled slots, keyed by slot index, to each spawned
 * card. Initialise allocates the slots and queue and then calls the virtual hooks; subclasses fill
 * slots after base.Initialise returns. For AI players, AICardGeneration picks a fresh random set
 * of upgrades after each card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BuildingCardGeneratorImperial : BuildingCardGenerator
{
	public ImperialUpgradeSlot[] m_cardSlots { get; protected set; }
	public int maxUpgrades { get; protected set; }

	protected BuildingCardGeneratorImperial()
	{
	}

	/// <summary>
	/// Default cap on how many slots AICardGeneration may enable; subclasses can override.
	/// </summary>
	protected virtual void CalcMaxUpgrades()
	{
		this.maxUpgrades = 1;
	}

	protected virtual void InitCardPrefabAssset()
	{
	}

	protected virtual void InitInputListener()
	{
	}

	public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
	{
		base.Initialise(newName, myLane, myPlayer);
		// Always four slots; subclasses put each upgrade at a fixed index from 0 to 3.
		this.m_cardSlots = new ImperialUpgradeSlot[4];
		this.m_cardQueue = new List<CardData>();
		this.CalcMaxUpgrades();
		this.InitCardPrefabAssset();
	}

	protected override void Start()
	{
		base.Start();
		this.InitInputListener();
		// Starts the first build already half done: a build time of 20 begins at 10.
		base.currentBuildTime = base.buildTime * 0.5f;
	}

	protected override void Update()
	{
		base.Update();
		if (this.m_bEnabled && !base.NetworkYielding)
		{
			if (base.currentState == Building.BuildingState.REGULAR_MODE || base.currentState == Building.BuildingState.CARD_AVAILABLE_IDLE || base.currentState == Building.BuildingState.CARD_ARRIVE || base.currentState == Building.BuildingState.CARD_COLLECTED || base.currentState == Building.BuildingState.COLLECT_RESOURCE)
			{
				this.RegularModeUpdate();
			}
			else if (base.currentState == Building.BuildingState.ALTERNATE_MODE)
			{
				this.AlternateModeUpdate();
			}
		}
	}

	protected virtual void DestroyInputListener()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.DestroyInputListener();
	}

	/// <summary>
	/// Keys are slot indices, so a card knows which slot each upgrade came from; null and disabled
	/// slots are left out.
	/// </summary>
	protected override Dictionary<int, CardDefinition> GetUpgradesList()
	{
		Dictionary<int, CardDefinition> dictionary = new Dictionary<int, CardDefinition>();
		for (int i = 0; i < this.m_cardSlots.Length; i++)
		{
			if (this.m_cardSlots[i] != null && this.m_cardSlots[i].bEnabled)
			{
				dictionary.Add(i, this.m_cardSlots[i].cardDefinition);
			}
		}
		return dictionary;
	}

	/// <summary>
	/// Clears every slot, then makes repeated passes over disabled, unlocked slots, enabling each
	/// with chance 1 - num2 while under the cap; every refusal lowers num2 by 0.05, down to 0, so
	/// enabling gets likelier each pass. The loop stops when the cap is reached or no disabled
	/// unlocked slot remains. Example with cap 1 and two slots: first roll 0.1 is below 0.25 so
	/// num2 becomes 0.2; second roll 0.5 enables that slot and the loop ends.
	/// </summary>
	protected virtual void AICardGeneration()
	{
		for (int i = 0; i < this.m_cardSlots.Length; i++)
		{
			if (this.m_cardSlots[i] != null)
			{
				this.m_cardSlots[i].bEnabled = false;
			}
		}
		int num = 0;
		float num2 = 0.25f;
		bool flag = true;
		while (num < this.maxUpgrades && flag)
		{
			flag = false;
			for (int j = 0; j < this.m_cardSlots.Length; j++)
			{
				if (this.m_cardSlots[j] != null && !this.m_cardSlots[j].bEnabled)
				{
					flag = true;
					if (UnityEngine.Random.value >= num2 && num < this.maxUpgrades)
					{
						this.m_cardSlots[j].bEnabled = true;
						num++;
					}
					else
					{
						num2 = Mathf.Clamp(num2 - 0.05f, 0f, 0.5f);
					}
				}
			}
		}
	}

	protected override void GenerateCard()
	{
		Dictionary<int, CardDefinition> upgradesList = this.GetUpgradesList();
		this.spawnedCard = this.currentCard.GetComponent<Card>();
		this.spawnedCard.player = this.player;
		this.spawnedCard.InitData(this.m_currentCardDef, upgradesList);
		// Reports the generated card's ID to analytics after the card is initialised.
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Generated Card", this.spawnedCard.m_cardData.m_cardDefinition.ID, 0);
		if (this.m_cardQueue.Count > 0)
		{
			// The queued card's upgrade keys decide which slots are enabled for the next card, so
			// its price and time match the queued configuration.
			CardData cardData = this.m_cardQueue[0];
			for (int i = 0; i < this.m_cardSlots.Length; i++)
			{
				if (this.m_cardSlots[i] != null)
				{
					this.m_cardSlots[i].bEnabled = false;
				}
			}
			foreach (int current in cardData.m_cardUpgrades.Keys)
			{
				if (this.m_cardSlots[current] != null)
				{
					this.m_cardSlots[current].bEnabled = true;
				}
			}
			this.m_cardQueue.RemoveAt(0);
		}
		if (this.player.AI != null)
		{
			this.AICardGeneration();
		}
	}

	/// <summary>
	/// Counts this player's living units that carry the "ASergeant" ability; null entries in the
	/// unit list are skipped.
	/// </summary>
	private int SergeantCount()
	{
		int num = 0;
		List<Unit> playerUnits = ControllerBattlefield.Instance.GetPlayerUnits(this.player);
		foreach (Unit current in playerUnits)
		{
			if (current != null && current.GetAbility("ASergeant") != null)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Example: base price 100 with two enabled slots costing 25 and 15 gives 140; disabled or null
	/// slots add nothing.
	/// </summary>
	public override int GetCurrentCardPrice()
	{
		int num = this.m_currentCardDef.price;
		for (int i = 0; i < this.m_cardSlots.Length; i++)
		{
			if (this.m_cardSlots[i] != null && this.m_cardSlots[i].bEnabled)
			{
				num += this.m_cardSlots[i].cardDefinition.price;
			}
		}
		return num;
	}

	/// <summary>
	/// Summed like the price, so each enabled upgrade lengthens the build.
	/// </summary>
	public override float GetCurrentCardTime()
	{
		float num = this.m_currentCardDef.time;
		for (int i = 0; i < this.m_cardSlots.Length; i++)
		{
			if (this.m_cardSlots[i] != null && this.m_cardSlots[i].bEnabled)
			{
				num += this.m_cardSlots[i].cardDefinition.time;
			}
		}
		return num;
	}
}

/// <summary>
/// One upgrade slot; the definition is fixed at construction and only bEnabled changes, starting
/// false.
/// </summary>
public class ImperialUpgradeSlot
{
	public bool bEnabled;

	public CardDefinition cardDefinition { get; private set; }

	public ImperialUpgradeSlot(CardDefinition _cardDefinition)
	{
		this.cardDefinition = _cardDefinition;
		this.bEnabled = false;
	}
}
