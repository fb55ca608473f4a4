/*
 * Dark Angels version of the Imperial card generator. Upgrade slots are toggled by name and state
 * through the network, and the enabled slots become the upgrade map of each generated card. After
 * each card, the slots are reloaded from the queue and, for AI players, re-rolled. A locally owned
 * building listens for a rightward swipe that switches between regular and alternate mode. In
 * alternate mode, a countdown pays the player commandIncome each commandTime seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BuildingCardGeneratorDA : BuildingCardGeneratorImperial
{
    /// <summary>
    /// These values are both indices into m_cardSlots and the names sent by ToggleUpgrade.
    /// </summary>
    public enum CardUpgrades
    {
        UPGRADE_GRENADE,
        UPGRADE_ABILITY,
        UPGRADE_SERGEANT,
        UPGRADE_WEAPON,
        CARD_UPGRADES_NO
    };

    private CardGeneratorInputListenerDA generatorInputListenerDA;

    /// <summary>
    /// Seconds left until the next command payout; AddCommand resets it to commandTime.
    /// </summary>
    protected float currentCommandTime;

    protected float commandTime;

    protected int commandIncome;

    protected BuildingCardGeneratorDA() { }

    /// <summary>
    /// Starts at 1 and adds one for each Command skill the player has, giving 1 to 4 upgrades.
    /// </summary>
    protected override void CalcMaxUpgrades()
    {
        maxUpgrades = 1;
        if (player.GetSkillState("DA_SKILL_Command1"))
        {
            maxUpgrades++;
        }
        if (player.GetSkillState("DA_SKILL_Command2"))
        {
            maxUpgrades++;
        }
        if (player.GetSkillState("DA_SKILL_Command3"))
        {
            maxUpgrades++;
        }
    }

    protected override void InitCardPrefabAssset()
    {
        cardPrefabAsset = ControllerBattlefield.Instance.BattlefieldPrefabsDarkAngels(player).PrefabCardRef.m_asset;
    }

    protected override void InitInputListener()
    {
        if (IsLocallyOwned())
        {
            generatorInputListenerDA = new CardGeneratorInputListenerDA(this);
        }
    }

    public override void Initialise(string newName, LaneScript myLane, PlayerData myPlayer)
    {
        base.Initialise(newName, myLane, myPlayer);
        // Pays 5 command every 4 seconds, and each Resolve skill cuts 0.75 s, so with both skills
        // the interval is 2.5 s.
        commandIncome = 5;
        commandTime = 4.0f;
        if(player.GetSkillState("DA_SKILL_Resolve1"))
        {
            commandTime -= 0.75f;
        }
        if (player.GetSkillState("DA_SKILL_Resolve2"))
        {
            commandTime -= 0.75f;
        }
    }

    protected override void Start()
    {
        base.Start();

        // The first payout comes a full commandTime after Start, using the value set in
        // Initialise.
        currentCommandTime = commandTime;
    }

    protected override void DestroyInputListener()
    {
        if (generatorInputListenerDA != null)
            generatorInputListenerDA.Detach();
    }

    /// <summary>
    /// Sends text such as "UPGRADE_GRENADE;True" for ToggleUpgradeInternal to split and parse back.
    /// </summary>
    public void ToggleUpgrade(CardUpgrades upgrade, bool bState)
    {
        NetworkFunction("ToggleUpgradeInternal", upgrade.ToString() + ";" + bState.ToString());
    }

    protected void ToggleUpgradeInternal(string paramsString)
    {
        string[] paramsArray = paramsString.Split(';');
        CardUpgrades upgrade = (CardUpgrades)Enum.Parse(typeof(CardUpgrades), paramsArray[0]);
        bool bState = Convert.ToBoolean(paramsArray[1]);
        // Slots with no upgrade are null and ignored. A real toggle re-reads the card time, so
        // buildTime follows the new slot setup.
        if (m_cardSlots[(int)upgrade] != null)
        {
            m_cardSlots[(int)upgrade].bEnabled = bState;
            UpdateCardTime();
        }
    }

    /// <summary>
    /// Maps slot index to definition for enabled slots only; this map is given to InitData and
    /// stored in queued CardData.
    /// </summary>
    protected override Dictionary<int, CardDefinition> GetUpgradesList()
    {
        Dictionary<int, CardDefinition> upgrades = new Dictionary<int, CardDefinition>();
        for (int i = 0; i < m_cardSlots.Length; i++)
        {
            if (m_cardSlots[i] != null && m_cardSlots[i].bEnabled)
            {
                upgrades.Add(i, m_cardSlots[i].cardDefinition);
            }
        }
        return upgrades;
    }

    /// <summary>
    /// Clears all slots, then makes repeated passes over the filled, disabled, non-sergeant slots.
    /// Each slot is enabled when a random value is at least the chance, and each miss lowers the
    /// chance by 0.05 toward 0. For example, with chance 0.25, a roll of 0.3 enables the slot and a
    /// roll of 0.1 lowers the chance to 0.20. The loop ends when maxUpgrades slots are on or no
    /// candidate is left.
    /// </summary>
    protected override void AICardGeneration()
    {
        for (int i = 0; i < m_cardSlots.Length; i++)
        {
            if (m_cardSlots[i] != null)
            {
                m_cardSlots[i].bEnabled = false;
            }
        }
        int numUpgrades = 0;
        float augmentSelectionChance = 0.25f;
        bool bCanAllocMoreUpgrades = true;

        while (numUpgrades < maxUpgrades && bCanAllocMoreUpgrades)
        {
            bCanAllocMoreUpgrades = false;
            for (int i = 0; i < m_cardSlots.Length; i++)
            {
                if (m_cardSlots[i] != null && i != (int)CardUpgrades.UPGRADE_SERGEANT && !m_cardSlots[i].bEnabled)
                {
                    bCanAllocMoreUpgrades = true;
                    if (UnityEngine.Random.value >= augmentSelectionChance && numUpgrades < maxUpgrades)
                    {
                        m_cardSlots[i].bEnabled = true;
                        numUpgrades++;
                    }
                    else
                    {
                        augmentSelectionChance = Mathf.Clamp(augmentSelectionChance - 0.05f, 0.0f, 0.5f);
                    }
                }
            }
        }

        // The sergeant slot is considered last, and only if an upgrade place is still free and the
        // player has fewer than three units with ASergeant.
        if (m_cardSlots[(int)CardUpgrades.UPGRADE_SERGEANT] != null && !m_cardSlots[(int)CardUpgrades.UPGRADE_SERGEANT].bEnabled &&
            SergeantCount() < 3 && numUpgrades < maxUpgrades)
        {
            m_cardSlots[(int)CardUpgrades.UPGRADE_SERGEANT].bEnabled = true;
            numUpgrades++;            
        }
    }

    /// <summary>
    /// Fills the spawned card with the slots enabled now. If a card is queued, the slots are then
    /// set to the upgrades of index 0, the most recently queued entry, for the next card, and that
    /// entry is dropped. An AI player's slots are then overwritten by a fresh roll.
    /// </summary>
    protected override void GenerateCard()
    {
        Dictionary<int, CardDefinition> upgrades = GetUpgradesList();
        spawnedCard = currentCard.GetComponent<Card>();
        spawnedCard.player = player;
        spawnedCard.InitData(m_currentCardDef, upgrades);
        Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Generated Card", spawnedCard.m_cardData.m_cardDefinition.ID);

        if (m_cardQueue.Count > 0)
        {
            CardData queuedCardData = m_cardQueue[0];
            for (int i = 0; i < m_cardSlots.Length; i++)
            {
                if (m_cardSlots[i] != null)
                {
                    m_cardSlots[i].bEnabled = false;
                }
            }
            foreach (int key in queuedCardData.m_cardUpgrades.Keys)
            {
                // Queued keys are slot indices produced by GetUpgradesList.
                if (m_cardSlots[key] != null)
                {
                    m_cardSlots[key].bEnabled = true;
                }
            }
            m_cardQueue.RemoveAt(0);
        }

        if (player.AI != null)
        {
            AICardGeneration();
        }
    }

    /// <summary>
    /// Counts this player's non-null units that have the ASergeant ability.
    /// </summary>
    private int SergeantCount()
    {
        int numSergeants = 0;
        List<Unit> playerUnits = ControllerBattlefield.Instance.GetPlayerUnits(player);
        foreach (Unit u in playerUnits)
        {
            if (u != null && u.GetAbility("ASergeant") != null)
            {
                numSergeants++;
            }
        }
        return numSergeants;
    }

    /// <summary>
    /// A payout is requested when the countdown reaches 0. The timer keeps falling, so it may dip
    /// below zero, until AddCommand resets it.
    /// </summary>
    protected override void AlternateModeUpdate()
    {
        base.AlternateModeUpdate();
        if (currentCommandTime <= 0f)
        {
            NetworkCriticalPathStrict("AddCommand");
        }
        currentCommandTime -= Time.deltaTime;
    }

    private void AddCommand()
    {
        player.AddCommand(commandIncome);
        currentCommandTime = commandTime;
        if (IsLocallyOwned())
        {
            // The floating blue income text is shown only to the local owner.
            controllerHUDText.Add(commandIncome, Color.blue, 0);
        }
    }

    private class CardGeneratorInputListenerDA : InputHandlers.InputListener
    {
        BuildingCardGeneratorDA building;

        /// <summary>
        /// Allows one mode switch per press: a qualifying drag clears it, and a release sets it
        /// again unless the game is paused.
        /// </summary>
        bool bChangeModeOK;

        public CardGeneratorInputListenerDA(BuildingCardGeneratorDA _building)
        {
            building = _building;

            bChangeModeOK = true;
        }

        public override void ReleaseProperHandler(object sender, InputHandlers.InputData data)
        {
            if (ControllerBattlefield.Instance.bPauseGame)
            {
                return;
            }

            bChangeModeOK = true;
        }

        public override void DragHandler(object sender, InputHandlers.InputData data)
        {
            // A qualifying swipe is on this building with no card waiting, moves right, has an
            // absolute dragDir.y of 0.3 or less, has dragDir.z above 150 times the resolution
            // scale, and is flagged as a recent click.
            if (building != null && data.selectedObject == building.gameObject && bChangeModeOK && !building.bCardReady &&
                Mathf.Sign(data.dragDir.x) == 1f && Mathf.Abs(data.dragDir.y) <= 0.3f && data.dragDir.z > 150f * Game.Instance.resolutionScale && data.m_bRecentClick)
            {
                bChangeModeOK = false;
                building.CreateEmitter((GameObject)ControllerBattlefield.Instance.battlefieldPrefabsShared.PrefabConstructionDustRef.m_asset);
                if (building.currentState == Building.BuildingState.REGULAR_MODE)
                {
                    building.SwitchMode(BuildingState.ALTERNATE_MODE);
                }
                else if (building.currentState == Building.BuildingState.ALTERNATE_MODE)
                {
                    building.SwitchMode(BuildingState.REGULAR_MODE);
                }
            }
        }
    }
}
