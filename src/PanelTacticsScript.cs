/*
 * Drives a tactics window for a BuildingCardGeneratorDA that has two tab sub-panels and a
 * resource-mode checkbox. Awake finds the checkboxes and sub-panels by scene name once. Activate
 * must then be given a building before the mode and retire handlers have any effect. Activate
 * picks the tab and mode from the building's current state, SetCurrentPanel shows one sub-panel at
 * a time, and setBuildingMode pushes the mode into the building and mirrors it on the checkbox.
 */
using UnityEngine;

public class PanelTacticsScript : MonoBehaviour {

    public enum BuildingMode
    {
        MODE_STANDARD,
        MODE_ALTERNATE,

        BUILDING_MODE_NO
    };

    public enum TacticsPanel
    {
        PANEL_CARDS,
        PANEL_COMMANDS,

        PANELS_NO
    }

    private BuildingCardGeneratorDA m_activeBuilding;
    private TacticsPanel            m_currentPanelType;
    private GameObject              m_currentPanel;
	
	private UICheckbox 				m_checkboxCardsPanel;
	private UICheckbox 				m_checkboxCommandsPanel;
	private UICheckbox 				m_checkboxResourceMode;
	
	private GameObject 				m_subPanelCards;
	private GameObject 				m_subPanelCommands;

    void Awake()
    {
        
        // Each lookup is by GameObject name, and the field stays null when the scene has no object
        // of that name.
        GameObject obj = GameObject.Find("CheckboxCardsPanel");
        if(obj != null)
        {
            m_checkboxCardsPanel = obj.GetComponent<UICheckbox>();
        }

        obj = GameObject.Find("CheckboxCommandsPanel");
        if(obj != null)
        {
            m_checkboxCommandsPanel = obj.GetComponent<UICheckbox>();
        }
		
		obj = GameObject.Find("CheckboxResourceMode");
        if(obj != null)
        {
            m_checkboxResourceMode = obj.GetComponent<UICheckbox>();
        }
		
		
		m_subPanelCards 	= GameObject.Find("SubPanelCards");
		m_subPanelCommands	= GameObject.Find("SubPanelCommands");
			
    }

	// Use this for initialization
	void Start () {
	    PlayerData data = ControllerBattlefield.Instance.activePlayer;
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Activate(BuildingCardGeneratorDA _activeBuilding)
    {
        m_activeBuilding = _activeBuilding;
        // A building already in ALTERNATE_MODE opens on the commands tab with the checkbox ticked.
        // Any other state opens on the cards tab and also switches the building itself into
        // REGULAR_MODE.
        if(m_activeBuilding.currentState == Building.BuildingState.ALTERNATE_MODE)
        {
			m_checkboxCommandsPanel.isChecked = true;
            SetCurrentPanel(TacticsPanel.PANEL_COMMANDS);
            setBuildingMode(BuildingMode.MODE_ALTERNATE);
        }
        else
        {
			m_checkboxCardsPanel.isChecked = true;
            SetCurrentPanel(TacticsPanel.PANEL_CARDS);
            setBuildingMode(BuildingMode.MODE_STANDARD);
        }
    }

    private void SetCurrentPanel(TacticsPanel panelType)
    {
        m_currentPanelType = panelType;

		// Both sub-panels are hidden first so that only the one picked below ends up active. For
		// PANELS_NO the switch leaves m_currentPanel as it was, so the previously shown panel is
		// re-enabled.
		NGUITools.SetActive(m_subPanelCards, false);	
        NGUITools.SetActive(m_subPanelCommands, false);
		 switch(m_currentPanelType)
        {
            case TacticsPanel.PANEL_CARDS:
				m_currentPanel = m_subPanelCards;
				// The cards panel is handed the bound building every time it is shown.
				m_currentPanel.GetComponent<CardsPanelMarines>().Activate(m_activeBuilding);
                break;
            case TacticsPanel.PANEL_COMMANDS:
				m_currentPanel = m_subPanelCommands;
                break;
            default:
                break;
        }
		
        NGUITools.SetActive(m_currentPanel, true);
    }

    public void setBuildingMode(BuildingMode newMode)
    {
        // Without a building nothing changes, not even the checkbox. BUILDING_MODE_NO also has no
        // effect.
        if(m_activeBuilding == null)
            return;

        switch(newMode)
        {
            case BuildingMode.MODE_STANDARD:
                m_activeBuilding.SwitchMode(Building.BuildingState.REGULAR_MODE);
				m_checkboxResourceMode.isChecked = false;
                break;
            case BuildingMode.MODE_ALTERNATE:
                m_activeBuilding.SwitchMode(Building.BuildingState.ALTERNATE_MODE);
				m_checkboxResourceMode.isChecked = true;
                break;
            default:
                break;
        }
    }

    public void CardsTab(bool bState)
    {
        // A false state is ignored, so only the tab being turned on switches the panel.
        if(bState)
        {
            SetCurrentPanel(TacticsPanel.PANEL_CARDS);
        }
    }

    public void CommandsTab(bool bState)
    {
        if(bState)
        {
            SetCurrentPanel(TacticsPanel.PANEL_COMMANDS);
        }
    }

    public void OnResourceModeChange(bool bState)
    {
        if(bState)
        {
            setBuildingMode(BuildingMode.MODE_ALTERNATE);
        }
        else
        {
            setBuildingMode(BuildingMode.MODE_STANDARD);
        }
    }

    public void RetireBuilding() 
    {
        // The building is retired first, and then its gameObject is passed to
        // ControllerBattlefield to close the window.
        if(m_activeBuilding != null)
        {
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
