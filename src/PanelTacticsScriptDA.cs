/*
 * Runs the tactics window for a BuildingCardGeneratorDA: a cards sub-panel, a resource-mode
 * checkbox, a retire display and per-type command buttons, all gated by tutorials. Activate binds
 * the building, syncs its mode, fills the retire sprite and gold label, activates the cards panel
 * and shows the command buttons that match the building type. Every frame TutorialUpdate sets
 * highlights from the current tutorial stages. OnResourceModeChange and RetireBuilding first ask
 * the tutorial checks whether the action is allowed, and when it goes through they advance the
 * matching stage. All tutorial queries go through the TutorialManager singleton.
 */
using UnityEngine;

public class PanelTacticsScriptDA : MonoBehaviour {

    public enum BuildingMode
    {
        MODE_STANDARD,
        MODE_ALTERNATE,

        BUILDING_MODE_NO
    };

    private BuildingCardGeneratorDA m_activeBuilding;
	
	private UICheckbox 				m_checkboxResourceMode;
	private CardsPanelMarines		m_panelCards;

    public GameObject m_retireBtn;
    public UILabel m_retireValue;
    public UISprite m_retireImage;

    public ButtonCommand dreadnoughtButton;
    public ButtonCommand terminatorButton;
	public ButtonCommand librarianButton;
	
    void Awake()
    {
        GameObject obj = GameObject.Find("CheckboxResourceMode");
        if (obj != null)
        {
            m_checkboxResourceMode = obj.GetComponent<UICheckbox>();
        }

        // The cards panel is found once here by name and reused by every Activate call.
        m_panelCards = GameObject.Find("SubPanelCardsDA").GetComponent<CardsPanelMarines>();

    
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
        // Highlights are only touched while one of these tutorials is active; otherwise they stay
        // as last set.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
                TutorialManager.TutorialType.TT_DA_GRENADE, 
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE, 
                TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // Each stage sets or clears highlights in list order, so a later stage overrides an
            // earlier one. With stages [BBS_HIGHLIGHT_TACTICS_RETIRE, some other stage], the
            // retire button is highlighted and then cleared again in the same frame.
            foreach (TutorialManager.BasicBuildingStages stage in tutorialStages)
            {
                switch (stage)
                {
                    case TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON:
                        Utilities.EnableTutorialHighlight(m_checkboxResourceMode.gameObject, true);
                        break;
                    case TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_RETIRE:
                        Utilities.EnableTutorialHighlight(m_retireBtn, true);
                        break;
                    default:
                        Utilities.EnableTutorialHighlight(m_checkboxResourceMode.gameObject, false);
                        Utilities.EnableTutorialHighlight(m_retireBtn, false);
                        break;
                }
            }
        }
   
    }
    /// <summary>
    /// Returns true when none of the listed tutorials is active or the stage list is empty.
    /// Otherwise only the first stage in the list decides, because both switch branches return on
    /// the first pass of the loop.
    /// </summary>
    private bool TutorialIsAllowedToChangeMode()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            foreach (TutorialManager.BasicBuildingStages stage in tutorialStages)
            {
                switch (stage)
                {

                    // These four stages permit a mode change; any other first stage blocks it.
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

    public void Activate(BuildingCardGeneratorDA _activeBuilding)
    {
        m_activeBuilding = _activeBuilding;
        // Syncing through setBuildingMode also calls SwitchMode with the building's own current
        // state. For ALTERNATE_MODE it also runs TutorialOnChangeMode, so merely opening the
        // window can advance the resolve-button stage.
        if(m_activeBuilding.currentState == Building.BuildingState.ALTERNATE_MODE)
        {
            setBuildingMode(BuildingMode.MODE_ALTERNATE);
        }
        else
        {
            setBuildingMode(BuildingMode.MODE_STANDARD);
        }
        // The sprite name is the type's enum name with every DA_ removed, lowercased, plus
        // _button. For example, DA_RHINO becomes rhino_button.
        m_retireImage.spriteName = System.Enum.GetName(typeof(Building.BuildingType), m_activeBuilding.type).Replace("DA_",string.Empty).ToLower() + "_button";

        // Shows half the gold cost, formatted from a float: a goldCost of 150 shows +75, and 25
        // shows +12.5.
        m_retireValue.text = "+" + m_activeBuilding.goldCost * 0.5f;

        m_panelCards.Activate(m_activeBuilding);

        // Types other than these three leave both buttons as an earlier activation set them, and
        // librarianButton is never changed here.
        switch (m_activeBuilding.type)
        {
            case Building.BuildingType.DA_DROP_POD:
                dreadnoughtButton.gameObject.SetActive(false);
                terminatorButton.gameObject.SetActive(false);
                break;
            case Building.BuildingType.DA_RHINO:
                dreadnoughtButton.gameObject.SetActive(false);
                terminatorButton.gameObject.SetActive(true);
                break;
            case Building.BuildingType.DA_STORMRAVEN:
                dreadnoughtButton.gameObject.SetActive(true);
                terminatorButton.gameObject.SetActive(false);
                break;
        }
    }

    public void TutorialOnChangeMode()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
                TutorialManager.TutorialType.TT_DA_GRENADE,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE}))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // The stage is advanced only if it is among the current stages; otherwise nothing
            // happens.
            if(Radical.IndexOf(tutorialStages, TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_RESOLVE_BUTTON);
            }
        }

    }
    public void setBuildingMode(BuildingMode newMode)
    {
        if (m_activeBuilding == null)
            return;

        switch (newMode)
        {
            case BuildingMode.MODE_STANDARD:
                m_activeBuilding.SwitchMode(Building.BuildingState.REGULAR_MODE);
                m_checkboxResourceMode.isChecked = false;
                break;
            case BuildingMode.MODE_ALTERNATE:
                
                // The building switches first, then the tutorial may advance, and the checkbox is
                // ticked last.
                m_activeBuilding.SwitchMode(Building.BuildingState.ALTERNATE_MODE);
                TutorialOnChangeMode();
                m_checkboxResourceMode.isChecked = true;
                break;
            default:
                break;
        }
    }

    public void OnResourceModeChange(bool bState)
    {
        // When the tutorial blocks the change, the building keeps its mode and a ticked checkbox
        // is reset to unchecked, so the toggle snaps back.
        if(TutorialIsAllowedToChangeMode())
        {
            if (bState)
            {
                setBuildingMode(BuildingMode.MODE_ALTERNATE);
            }
            else
            {
                setBuildingMode(BuildingMode.MODE_STANDARD);
            }
        }
        else
        {
            if(m_checkboxResourceMode.isChecked)
            {
                m_checkboxResourceMode.isChecked = false;
            }
        }
    }
    private void TutorialOnRetireBuilding()
    {
        // Only the retire-and-delete tutorial reacts here. The retire highlight is cleared before
        // the stage moves on.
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
    /// <summary>
    /// Unlike TutorialIsAllowedToChangeMode, this scans every stage. Any of the three allowing
    /// stages anywhere in the list returns true, and a list with none of them, or an empty list,
    /// returns false. When no listed tutorial is active, retiring is always allowed.
    /// </summary>
    private bool TutorialAllowRetire()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_DA_GRENADE, 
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
        // The tutorial check runs before the null check. The tutorial stage is advanced before the
        // building is retired and the window is closed.
        if(TutorialAllowRetire() && m_activeBuilding != null)
        {
            TutorialOnRetireBuilding();
            m_activeBuilding.RetireBuilding();
            ControllerBattlefield.Instance.CloseTacticsWindow(m_activeBuilding.gameObject);
        }
    }

    public BuildingCardGeneratorDA building
    {
        get{ return m_activeBuilding;}
        set { m_activeBuilding = value;}
    }
	
	
}
