/*
 * Runs the tactics window for a BuildingCardGeneratorIG: a cards sub-panel plus a retire button
 * whose sprite and gold value come from the bound building. Awake finds the CardsPanelIG once by
 * scene name. Activate binds the building, fills the retire display and passes the building to
 * that panel. Update drives the retire-button highlight from the tutorial stages each frame.
 * RetireBuilding asks TutorialAllowRetire, then advances the tutorial, retires the building and
 * closes the window through ControllerBattlefield.
 */
using UnityEngine;

public class PanelTacticsScriptIG : MonoBehaviour {

    private BuildingCardGeneratorIG m_activeBuilding;
    private CardsPanelIG m_panelCards;

    public GameObject m_retireBtn;
    public UILabel m_retireValue;
    public UISprite m_retireImage;

    void Awake()
    {
        // The panel is found once by name and reused by every Activate call.
        m_panelCards = GameObject.Find("SubPanelCardsIG").GetComponent<CardsPanelIG>();
    }

	// Use this for initialization
	void Start () {
	    PlayerData data = ControllerBattlefield.Instance.activePlayer;
    }
	
	// Update is called once per frame
	void Update () {
        TutorialUpdate();	
	}

    private void TutorialUpdate()
    {
        // The highlight is only touched while one of these tutorials is active; otherwise it stays
        // as last set.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
                TutorialManager.TutorialType.TT_DA_GRENADE,
                TutorialManager.TutorialType.TT_IG_AEGIS,
                TutorialManager.TutorialType.TT_IG_EMPEROR, 
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE, 
                TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // Each stage overwrites the highlight in list order, so the last stage decides. The
            // button is lit only when BBS_HIGHLIGHT_TACTICS_RETIRE is the final stage, and an
            // empty list leaves it unchanged.
            foreach (TutorialManager.BasicBuildingStages stage in tutorialStages)
            {
                switch (stage)
                {
                    case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_RETIRE:
                        Utilities.EnableTutorialHighlight(m_retireBtn, true);
                        break;
                    default:
                        Utilities.EnableTutorialHighlight(m_retireBtn, false);
                        break;
                }
            }
        }
   
    }
    private bool TutorialIsAllowedToChangeMode()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE, 
                TutorialManager.TutorialType.TT_IG_AEGIS,
                TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in tutorialStages)
            {
                switch (stage)
                {

                    case TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES:
                    case TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE:
                    case TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON:
                    case TutorialManager.BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE:
                        return true;
                    default:
                        return false;
                }
            }
        }

        return true;
    }

    public void Activate(BuildingCardGeneratorIG _activeBuilding)
    {
        m_activeBuilding = _activeBuilding;
        
        // The sprite name is the type's enum name with every IG_ removed, lowercased, plus
        // _button.
        m_retireImage.spriteName = System.Enum.GetName(typeof(Building.BuildingType), m_activeBuilding.type).Replace("IG_",string.Empty).ToLower() + "_button";

        // Shows half the gold cost, formatted from a float: a goldCost of 150 shows +75, and 25
        // shows +12.5.
        m_retireValue.text = "+" + m_activeBuilding.goldCost * 0.5f;

        // There is no mode sync here; the building is only displayed and handed to the cards
        // panel.
        m_panelCards.Activate(m_activeBuilding);
    }

    public void TutorialOnChangeMode()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
                TutorialManager.TutorialType.TT_DA_GRENADE, 
                TutorialManager.TutorialType.TT_IG_AEGIS,
                TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // The resolve-button stage is advanced only when it is among the current stages;
            // otherwise nothing happens.
            if(Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON);
            }
        }

    }

    private void TutorialOnRetireBuilding()
    {
        // Only the retire-and-delete tutorial reacts here. The retire highlight is cleared before
        // its stage is advanced.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE }))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_RETIRE) != -1)
            {
                Utilities.EnableTutorialHighlight(m_retireBtn, false);
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_RETIRE);
            }
        }
    }
    private bool TutorialAllowRetire()
    {
        // Returns true when none of these tutorials is active. Otherwise every stage is scanned:
        // any of the three allowing stages returns true, and a list without them, or an empty
        // list, returns false.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_DA_GRENADE, 
                TutorialManager.TutorialType.TT_IG_AEGIS,
                TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in tutorialStages)
            {
                switch (stage)
                {
                    case TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES:
                    case TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE:
                    case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_RETIRE:

                        return true;
                    default:
                        break;
                }
            }
            return false;
        }

        return true;
    }
    public void RetireBuilding() 
    {
        // The tutorial is checked before the null guard. The stage is advanced before the building
        // is retired and its gameObject is passed to close the window.
        if(TutorialAllowRetire() && m_activeBuilding != null)
        {
            TutorialOnRetireBuilding();
            m_activeBuilding.RetireBuilding();
            ControllerBattlefield.Instance.CloseTacticsWindow(m_activeBuilding.gameObject);
        }
    }

    public BuildingCardGeneratorIG building
    {
        get{ return m_activeBuilding;}
        set { m_activeBuilding = value;}
    }
}
