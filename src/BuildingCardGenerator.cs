/*
 * Produces cards from a building on a timer. In regular mode, currentBuildTime grows by frame time
 * toward buildTime, and the locally owned progress bar shows the ratio. At the target, SpawnCard
 * is requested by name through the network layer. It instantiates the card prefab on the deck
 * panel and lets the subclass fill it through GenerateCard. When that card is collected or gone,
 * CollectCard is requested the same way, which resets the timer for the next build. Tutorial
 * stages can freeze the timer and are advanced by state changes and spawns. A capped CardData
 * queue stores card and upgrade snapshots for subclasses to consume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BuildingCardGenerator : Building
{
    /// <summary>
    /// Created in Start only for locally owned buildings, and detached in OnDestroy.
    /// </summary>
    private CardGeneratorInputListener generatorInputListener;

    protected UISlider m_progressBar;
    
    public Card spawnedCard;

    /// <summary>
    /// Set when the spawn request is sent and cleared when SpawnCard runs, so RegularModeUpdate
    /// does not send a second request in the frames between.
    /// </summary>
    private bool m_bPendingCardSpawn = false;

    /// <summary>
    /// Instantiated by SpawnCard for each new card; the DA and IG subclasses assign it in
    /// InitCardPrefabAssset.
    /// </summary>
    protected UnityEngine.Object cardPrefabAsset;
    /// <summary>
    /// The card object most recently instantiated by SpawnCard; subclasses read its Card component
    /// in GenerateCard.
    /// </summary>
    protected GameObject currentCard;

    /// <summary>
    /// Called by SpawnCard after currentCard exists, to set spawnedCard and its data.
    /// UpdateCardTime runs straight after, so any slot changes made here affect the next build
    /// time.
    /// </summary>
    protected abstract void GenerateCard();

    public abstract int GetCurrentCardPrice();

    public abstract float GetCurrentCardTime();

    protected BuildingCardGenerator() { }
    /// <summary>
    /// Only locally owned buildings get a progress bar. Remote ones keep m_progressBar null, which
    /// makes StateChange return early and RegularModeUpdate skip the bar.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        if (IsLocallyOwned())
        {
            generatorInputListener = new CardGeneratorInputListener(this);
            // The bar is rotated 90 degrees about z.
            GameObject progressBarGo = (GameObject)Instantiate(ControllerBattlefield.Instance.interfaceController.PrefabBuildingProgressBar, Vector3.zero, Quaternion.Euler(new Vector3(0f, 0f, 90f)));
            progressBarGo.transform.parent = ControllerBattlefield.Instance.interfaceController.PanelHUDElements.transform;
            // The bar is offset 3.1 units along x against the building's facing, taken from the
            // sign of forward.x, so buildings facing either way get it on their rear side. It is
            // also moved 1.1 units down, and the world point is converted to a screen point for
            // the HUD panel.
            progressBarGo.transform.localPosition = Utilities.GetScreenPoint(transform.position - new Vector3(3.1f * Mathf.Sign(transform.forward.x), 1.1f, 0f));
            progressBarGo.transform.localScale = new Vector3(.61f, 0.6f, 1f);
            m_progressBar = progressBarGo.GetComponent<UISlider>();
            if (m_progressBar != null)
            {
                UIFilledSprite foreground = m_progressBar.GetComponentInChildren<UIFilledSprite>();
                // The foreground sprite is resized to 150 by 18 and then moved 4 units left and 1
                // unit down inside the bar.
                m_progressBar.GetComponentInChildren<UIFilledSprite>().transform.localScale = new Vector3(150, 18, 1.0f);
                Vector3 tmpPos = m_progressBar.GetComponentInChildren<UIFilledSprite>().transform.localPosition;
                tmpPos.y = tmpPos.y - 1;
                tmpPos.x = tmpPos.x - 4;
                m_progressBar.GetComponentInChildren<UIFilledSprite>().transform.localPosition = tmpPos;
            }
            // The bar starts hidden; StateChange shows it for the states that need it.
            NGUITools.SetActive(m_progressBar.gameObject, false);
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// Checks only when one of the listed tutorial types is active. It advances the build-bar stage
    /// once the building is in regular mode, and the basic-unit stage once a card has arrived.
    /// </summary>
    private void TutorialUpdate()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
           TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
           TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
           TutorialManager.TutorialType.TT_DA_GRENADE,
           TutorialManager.TutorialType.TT_IG_AEGIS,
           TutorialManager.TutorialType.TT_IG_EMPEROR,
           TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
           TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
           TutorialManager.TutorialType.TT_ORK_GRETCHIN,
           TutorialManager.TutorialType.TT_ORK_FRAZZLE,
           TutorialManager.TutorialType.TT_ORK_COMBINE,
           TutorialManager.TutorialType.TT_ORK_GRENADE,
        }))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in stages)
            {
                switch (stage)
                {
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_BUILD_BAR:
                        if (m_currentState == BuildingState.REGULAR_MODE)
                        {
                            TutorialManager.S_Instance().AdvanceTutorialStage(stage);
                        }
                        break;
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT:
                        if (m_currentState == BuildingState.CARD_ARRIVE)
                        {
                            TutorialManager.S_Instance().AdvanceTutorialStage(stage);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The base transition runs first, so m_currentState already holds the new state. Buildings
    /// without a bar skip both the tutorial advance and the bar toggling.
    /// </summary>
    public override void StateChange(string states)
    {
        base.StateChange(states);
        if (m_progressBar == null)
        {
            return;
        }
        TutorialUpdate();

        switch (m_currentState)
        {
            case BuildingState.CARD_COLLECTED:
            case BuildingState.CARD_ARRIVE:
            case BuildingState.CARD_AVAILABLE_IDLE:
                NGUITools.SetActive(m_progressBar.gameObject, true);
                break;
            // A white foreground marks regular building progress; alternate mode below tints it
            // blue.
            case BuildingState.REGULAR_MODE:
                NGUITools.SetActive(m_progressBar.gameObject, true);
                Transform foreground = m_progressBar.gameObject.transform.Find("Foreground");
                if (foreground != null)
                {
                    foreground.gameObject.GetComponent<UIFilledSprite>().color = Color.white;
                }
                break;
            case BuildingState.ALTERNATE_MODE:
                NGUITools.SetActive(m_progressBar.gameObject, true);
                Transform foreground2 = m_progressBar.gameObject.transform.Find("Foreground");
                if (foreground2 != null)
                {
                    foreground2.GetComponent<UIFilledSprite>().color = Color.blue;
                }
                break;
            case BuildingState.TAKE_DAMAGE:
                NGUITools.SetActive(m_progressBar.gameObject, true);
                break;
            // Every state not listed above hides the bar.
            default:
                NGUITools.SetActive(m_progressBar.gameObject, false);
                break;
        }
    }

    /// <summary>
    /// Re-reads the subclass's current card time. It is called after each spawn and after an
    /// upgrade toggle, so buildTime follows the slot setup.
    /// </summary>
    public void UpdateCardTime()
    {
        buildTime = GetCurrentCardTime();
    }

    /// <summary>
    /// Returns false when a listed tutorial type is active and any of its current stages is in the
    /// blocking list below. That freezes the build timer and refuses spawns. With no such tutorial
    /// active, it returns true.
    /// </summary>
    private bool TutorialAllowBuildProgress()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
           TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
           TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
           TutorialManager.TutorialType.TT_DA_GRENADE,
           TutorialManager.TutorialType.TT_IG_AEGIS,
           TutorialManager.TutorialType.TT_IG_EMPEROR,
           TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
           TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
           TutorialManager.TutorialType.TT_ORK_GRETCHIN,
           TutorialManager.TutorialType.TT_ORK_FRAZZLE,
           TutorialManager.TutorialType.TT_ORK_COMBINE,
           TutorialManager.TutorialType.TT_ORK_GRENADE,
        }))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in stages)
            {
                switch (stage)
                {
                    case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_CARD:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_FF:
                    case TutorialManager.BasicBuildingStages.BBS_DA_CLICK_TACTICS:
                    case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_SWIPE:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_AEGIS_SWIPE:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_GRENADE_THROW:
                    case TutorialManager.BasicBuildingStages.BBS_RESOLVE_MODE_DESC:
                    case TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON:
                    case TutorialManager.BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_RAVENWING_READY:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_EMPEROR_READY:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FRAZZLE_READY:
                    case TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN:
                    case TutorialManager.BasicBuildingStages.BBS_DA_COMMAND_DESC:
                    case TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE:
                    case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_RESOLVE:
                    case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE:
                    case TutorialManager.BasicBuildingStages.BBS_BUILD_PROMPT:
                        return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The bar shows currentBuildTime divided by buildTime, clamped to 0..1; for example, 3 s of a
    /// 4 s build gives 0.75.
    /// </summary>
    protected override void RegularModeUpdate()
    {
        base.RegularModeUpdate();
        if (m_progressBar != null)
        {
            m_progressBar.sliderValue = Mathf.Clamp01(currentBuildTime / buildTime);
        }
        if (!bCardReady)
        {
            if (!m_bPendingCardSpawn)
            {
                // Once the target is reached, the timer stops growing, so it stays at or just over
                // buildTime until CollectCard sets it back to 0. The request is held while the
                // game is really paused or a tutorial blocks it.
                if (currentBuildTime >= buildTime)
                {
                    if (!ControllerBattlefield.Instance.bReallyPausedGame && TutorialAllowBuildProgress())
                    {
                        m_bPendingCardSpawn = true;
                        // SpawnCard is reached through NetworkCriticalPathStrict by name, not
                        // called directly; the pending flag blocks repeat requests until it runs.
                        NetworkCriticalPathStrict("SpawnCard");
                    }
                }
                else
                {
                    if (TutorialAllowBuildProgress())
                    {
                        currentBuildTime += Time.deltaTime;
                    }
                }
            }
        }
        else if (spawnedCard == null || spawnedCard.bCollected)
        {
            NetworkFunction("CollectCard");
        }
    }

    /// <summary>
    /// The pending flag is cleared first, so if a tutorial refuses here, RegularModeUpdate can
    /// request again on a later frame.
    /// </summary>
    protected virtual void SpawnCard()
    {
        m_bPendingCardSpawn = false;
        if (!TutorialAllowBuildProgress())
        {
            return;
        }
        RequestChangeState(BuildingState.CARD_ARRIVE);
        // bCardReady moves RegularModeUpdate from timing the build to watching for collection.
        bCardReady = true;
        Vector3 screenPos = Camera.main.WorldToScreenPoint(this.transform.position);
        screenPos.z = 0;
        currentCard = (GameObject)Instantiate(cardPrefabAsset, Vector3.zero, Quaternion.identity);
        currentCard.transform.parent = ControllerBattlefield.Instance.interfaceController.PanelDeck.transform;
        // The card is placed over the building: the building's screen position, with z flattened
        // to 0, divided by the resolution scale to give deck-panel local units.
        currentCard.transform.localPosition = (screenPos * 1.0f) / Game.Instance.resolutionScale;
        currentCard.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
        // The background is scaled from 0.7 at aspect 1.25 up to 1.0 at aspect 1.777, clamped
        // outside that range. For example, aspect 1.5 gives t of about 0.47 and a factor of about
        // 0.84.
        float adjustmentCardScalar = Mathf.Lerp(0.7f, 1.0f, (Game.Instance.aspectRatio - 1.25f) / (1.777f - 1.25f));
        Transform background = currentCard.transform.Find("Background");
        if (background != null)
        {
            background.localScale = background.localScale * adjustmentCardScalar;
        }
        if (!IsLocallyOwned())
        {
            // Cards from buildings not owned locally are put on layer 10 instead of the prefab's
            // layer.
            currentCard.layer = 10;
        }

        GenerateCard();

        // GenerateCard can change which upgrade slots are enabled, so buildTime is refreshed only
        // after it.
        UpdateCardTime();

        // For a human player in the deck-and-speed or combine tutorial, a spawn advances the
        // basic-unit stage. Only deck-and-speed also lights the card's highlight.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
            TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
            TutorialManager.TutorialType.TT_ORK_COMBINE,
        }) && player.playerType == PlayerData.PLAYER_TYPE.PLAYER_HUMAN)
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in stages)
            {
                if (stage == TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_BASIC_UNIT)
                {
                    if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                        TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                    }))
                    {
                        EnableTutorialHighlight(true);
                    }
                    TutorialManager.S_Instance().AdvanceTutorialStage(stage);
                }
            }
        }
    }

    /// <summary>
    /// Toggles every child sprite named TutorialHighlight on the spawned card, including inactive
    /// ones; it does nothing when no card is out.
    /// </summary>
    public void EnableTutorialHighlight(bool bEnable)
    {
        if (spawnedCard != null)
        {
            UISprite[] sprites = spawnedCard.GetComponentsInChildren<UISprite>(true);
            foreach (UISprite sprite in sprites)
            {
                if (sprite.name == "TutorialHighlight")
                {
                    NGUITools.SetActive(sprite.gameObject, bEnable);
                }
            }
        }
    }

    /// <summary>
    /// AI cards are released through OnRelease, and the cards of non-AI buildings not owned locally
    /// are destroyed. A card on a locally owned non-AI building is left as it is here.
    /// </summary>
    public void CollectCard()
    {
        if (player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI)
        {
            if (spawnedCard != null) spawnedCard.OnRelease();
        }
        else if (!IsLocallyOwned())
        {
            if (spawnedCard != null) Destroy(spawnedCard.gameObject);
        }

        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
            TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
            TutorialManager.TutorialType.TT_ORK_PUZZLE,
        }) && player.playerType == PlayerData.PLAYER_TYPE.PLAYER_HUMAN)
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in stages)
            {
                if (stage == TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_CARD)
                {
                    EnableTutorialHighlight(false);
                    TutorialManager.S_Instance().AdvanceTutorialStage(stage);
                }
            }
        }

        // Only the network authority broadcasts CARD_COLLECTED. Every caller then clears the card
        // and resets the timer and ready flag, so the next build starts from 0.
        if (IsNetworkAuthority())
        {
            NetworkFunction("RequestChangeStateInternal", BuildingState.CARD_COLLECTED);
        }
        spawnedCard = null;
        currentBuildTime = 0;
        bCardReady = false;
    }

    public UISlider progressBar
    {
        get { return m_progressBar; }
    }

    public float currentBuildTime
    {
        get;
        protected set;
    }

    public float buildTime
    {
        get;
        protected set;
    }

    public bool bCardReady
    {
        get;
        protected set;
    }

    public CardDefinition m_currentCardDef
    {
        get;
        protected set;
    }   

    /// <summary>
    /// The newest entry sits at index 0, and the Imperial subclasses' GenerateCard also takes index
    /// 0.
    /// </summary>
    public List<CardData> m_cardQueue
    {
        get;
        protected set;
    }

    /// <summary>
    /// The default has no upgrades; subclasses return the enabled slots keyed by slot index.
    /// </summary>
    protected virtual Dictionary<int, CardDefinition> GetUpgradesList()
    {
        Dictionary<int, CardDefinition> upgrades = new Dictionary<int, CardDefinition>();
        return upgrades;
    }

    /// <summary>
    /// Snapshots the current card definition and upgrade set, and puts the snapshot at the front.
    /// The list is then trimmed from the tail to 3 entries for faction DarkAngels and 4 otherwise.
    /// For example, a fifth insert with a cap of 4 drops the oldest entry at index 4.
    /// </summary>
    public void QueueCard()
    {
        Dictionary<int, CardDefinition> upgrades = GetUpgradesList();
        CardData cardData = new CardData(m_currentCardDef, upgrades);
        m_cardQueue.Insert(0, cardData);
        int maxQueueSize = player.faction.FactionID == "DarkAngels" ? 3 : 4;
        while (m_cardQueue.Count > maxQueueSize)
        {
            m_cardQueue.RemoveAt(maxQueueSize);
        }
    }

    public void ClearQueue()
    {
        m_cardQueue.Clear();
    }

    /// <summary>
    /// The bar is parented to the HUD panel, not to the building, so it has to be destroyed
    /// separately.
    /// </summary>
    protected override void RemoveBuildingInternal()
    {
        if (m_progressBar != null)
        {
            Destroy(m_progressBar.gameObject);
        }
        base.RemoveBuildingInternal();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (generatorInputListener != null)
            generatorInputListener.Detach();
    }

    /// <summary>
    /// Returns true when a card is out and ofType is null or empty, or equals the card definition's
    /// ID. It returns false when no card is out or the card data or definition is missing.
    /// </summary>
    public override bool HasCardToCollect(string ofType)
    {
        if (spawnedCard != null)
        {
            if (String.IsNullOrEmpty(ofType))
            {
                return true;
            }
            if (spawnedCard.m_cardData != null && spawnedCard.m_cardData.m_cardDefinition != null)
            {
                if (ofType == spawnedCard.m_cardData.m_cardDefinition.ID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps a reference to its building but overrides no handlers here.
    /// </summary>
    private class CardGeneratorInputListener : InputHandlers.InputListener
    {
        BuildingCardGenerator building;

        public CardGeneratorInputListener(BuildingCardGenerator _building)
        {
            building = _building;
        }
    }
}
