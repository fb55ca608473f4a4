/*
 * Drives the card selection panel for a card generator building of the BuildingCardGeneratorO
 * kind. Up to six checkboxes each show an available card's icon and price, one sprite shows the
 * current card, and a row of sprites shows the queue. Activate wraps each available card in an
 * OrksMenuCard tied to its checkbox and price label, and ticks the one that matches the current
 * card. OnSelectCard1 to OnSelectCard6 pass a slot index to InternalSelectCard, which asks the
 * Gretchin tutorial gate, selects the card on the building, and queues a card when the already
 * selected slot is picked again.
 */
using UnityEngine;
using System;

public class CardsPanelOrks : CardsPanel
{
    /// <summary>
    /// Raised only while InternalSelectCard unticks a refused card, so a re-entrant call does not
    /// untick a second time.
    /// </summary>
    bool m_bRecursionCheck = false;
    private BuildingCardGeneratorO m_buildingO = null;

    public UISprite currentCard;
    public UICheckbox[] checkboxCards;
    public UISprite[] queueItems;
    public UILabel[] cardPrices;

    OrksMenuCard[] availableCards;
    /// <summary>
    /// Index into availableCards of the selected card; InternalSelectCard compares against it to
    /// tell a repeat pick from a switch.
    /// </summary>
    int currentSlot = 0;

    /// <summary>
    /// Binds one checkbox and price label to a card. The constructor enables the checkbox, sets its
    /// BackgroundImage child sprite to the card's icon and writes the card's price.
    /// </summary>
    class OrksMenuCard
    {
        public OrksMenuCard(UICheckbox _checkbox, UILabel _priceLabel, CardDefinition _card)
        {
            checkbox = _checkbox;
            checkbox.enabled = true;
            card = _card;
            priceLabel = _priceLabel; 
            sprite = checkbox.transform.Find("BackgroundImage").GetComponent<UISprite>();
            sprite.spriteName = card.upgradeIcon;
            priceLabel.text = card.price.ToString();
        }

        public void Enable()
        {
            checkbox.isChecked = true;
        }

        public void Reset()
        {
            sprite.spriteName = "Ork_card";
        }

        public UICheckbox checkbox { get; private set; }
        public UISprite sprite { get; private set; }
        public CardDefinition card { get; private set; }

        public UILabel priceLabel { get; private set; }
    }

    bool m_bIgnoreTutorials = false;
    /// <summary>
    /// Checkbox visibility is set in three passes. All checkboxes are first shown with the default
    /// back image, then those at index maxCards or above are hidden, then those past the available
    /// card count are hidden. Only indices below both limits stay visible.
    /// </summary>
    public override void Activate(BuildingCardGenerator _building)
    {
        // Raised before base.Activate, so any checkbox change during setup bypasses the tutorial
        // gate.
        m_bIgnoreTutorials = true;
        base.Activate(_building);
        m_buildingO = (BuildingCardGeneratorO)_building;

        currentCard.spriteName = m_building.m_currentCardDef.upgradeIcon;
        for (int i = 0; i < checkboxCards.Length; ++i)
        {
            checkboxCards[i].enabled = false;
            NGUITools.SetActive(checkboxCards[i].gameObject, true);
            UISprite sprite = checkboxCards[i].transform.Find("BackgroundImage").GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = "Ork_card";
            }
        }

        for (int i = m_buildingO.maxCards; i < checkboxCards.Length; ++i)
        {
            UISprite sprite = checkboxCards[i].transform.Find("BackgroundImage").GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = "Ork_card";
            }
            NGUITools.SetActive(checkboxCards[i].gameObject, false);
        }
        // The count is clamped to the range 1 to 6: eight available cards give 6 entries, and
        // three give 3.
        availableCards = new OrksMenuCard[Mathf.Clamp(m_buildingO.m_availableCards.Count, 1, 6)];
        for (int i = 0; i < availableCards.Length; ++i)
        {
            availableCards[i] = new OrksMenuCard(checkboxCards[i], cardPrices[i], m_buildingO.m_availableCards[i]);
            if (availableCards[i].card.ID == m_building.m_currentCardDef.ID)
            {
                availableCards[i].Enable();
                // If no available card matches the current card, currentSlot keeps its previous
                // value.
                currentSlot = i;
            }
        }
        for (int i = availableCards.Length; i < checkboxCards.Length; ++i)
        {
            NGUITools.SetActive(checkboxCards[i].gameObject, false);
        }

        UpdateQueue();

        m_bIgnoreTutorials = false;
    }

    void Start ()
	{
	}

    UICheckbox GetGretchinBox()
    {
        // Returns the checkbox of the first available card whose ID is CardGretchin, or null when
        // none is offered.
        foreach (OrksMenuCard card in availableCards)
        {
            if (card.card.ID == "CardGretchin")
            {
                return card.checkbox;
            }
        }
        return null;
    }

    void UpdateGretchinHighlight()
    {
        UICheckbox gretchinBox = GetGretchinBox();
        if (gretchinBox != null)
        {
            Utilities.EnableTutorialHighlight(gretchinBox.gameObject, ShouldHighlightCard("CardGretchin"));
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    public void UpdateCard()
    {
        currentCard.spriteName = m_building.m_currentCardDef.upgradeIcon;
    }

    bool ShouldHighlightCard(string cardDefID)
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_ORK_GRETCHIN }))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if ((stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_GRETCHIN) != -1) && (cardDefID == "CardGretchin"))
            {
                return true;
            }
        }
        return false;
    }

    protected override void OnTutorialUpdate()
    {
        UpdateGretchinHighlight();
    }

    /// <summary>
    /// Outside the Gretchin tutorial every pick is allowed. Inside it, any card is allowed once the
    /// capture-three-lanes or easy-battle stage is listed; at its highlight stage only the Gretchin
    /// card is allowed, and anything else is refused.
    /// </summary>
    bool AllowTickingCard(string cardDefID, bool bAdvanceTutorialIfAllowed)
    {
        if (m_bIgnoreTutorials)
        {
            return true;
        }

        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_ORK_GRETCHIN }))
        {
            TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1 ||
                stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1)
            {
                return true;
            }
            else if ((stages.IndexOf(TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_GRETCHIN) != -1) && (cardDefID == "CardGretchin"))
            {
                if (bAdvanceTutorialIfAllowed)
                {
                    TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_GRETCHIN);
                    UpdateGretchinHighlight();
                    ShowTutorialCostHighlight(true);
                }
                return true;
            }
            return false;
        }
        return true;
    }

    void InternalSelectCard(int cardNo)
    {
        // Always passes true, so picking the Gretchin at its highlight stage advances the
        // tutorial.
        if (AllowTickingCard(availableCards[cardNo].card.ID, true))
        {
            if ((bool)m_building)
            {
                m_buildingO.SelectCard(cardNo);
                UpdateCard();
            }
            // Picking the slot that was already selected queues a card through OnQueueCard, rather
            // than only switching.
            if (currentSlot == cardNo)
            {
                OnQueueCard();
            }
            currentSlot = cardNo;
        }
        else
        {
            if (!m_bRecursionCheck)
            {
                m_bRecursionCheck = true;
                // On a refused pick, untick the box with the guard raised.
                availableCards[cardNo].checkbox.isChecked = false;
                m_bRecursionCheck = false;
            }
        }
    }


    public void OnSelectCard1()
    {
        InternalSelectCard(0);
    }
    public void OnSelectCard2()
    {    
        InternalSelectCard(1);
    }
    public void OnSelectCard3()
    {    
        InternalSelectCard(2);
    }
    public void OnSelectCard4()
    {    
        InternalSelectCard(3);
    }
    public void OnSelectCard5()
    {
        InternalSelectCard(4);
    }
    public void OnSelectCard6()
    {
        InternalSelectCard(5);
    }

    protected override void UpdateQueue()
    {
        // Every queue sprite is first reset to the default back image, then the leading entries
        // take the icons of the queued cards; the queue must be no longer than queueItems.
        for (int i = 0; i < queueItems.Length; ++i)
        {
            queueItems[i].spriteName = "Ork_card";
        }
        for (int i = 0; i < m_building.m_cardQueue.Count; ++i)
        {
            queueItems[i].spriteName = m_building.m_cardQueue[i].m_cardDefinition.upgradeIcon;
        }
    }
}
