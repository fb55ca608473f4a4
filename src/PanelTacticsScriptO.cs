/*
 * Runs the tactics window for a BuildingCardGeneratorO: a shared cards sub-panel, a warboss-only
 * extra button, and a delete button whose art and label depend on the building type. Awake finds
 * the sub-panel once by the name SubPanelCards. Activate reuses that sub-panel for every building
 * and initialises commands on it only for O_WARBOSS_HUT. Update refreshes the retire highlight
 * from tutorial stages each frame. RetireBuilding checks TutorialAllowRetire, advances the
 * tutorial, retires the building and closes the window.
 */
using UnityEngine;

public class PanelTacticsScriptO : MonoBehaviour
{
    private BuildingCardGeneratorO m_activeBuilding;
    private GameObject m_subPanelCards;

    public MenuButton2 m_btnDelete;
    public GameObject m_ghazgkullBtn;
    public GameObject m_retireBtn;
    public UILabel m_deleteCost;

    void Awake()
    {
        m_subPanelCards = GameObject.Find("SubPanelCards");
    }

    void Start()
    {
    }

    void Update()
    {
        TutorialUpdate();
    }

    public void Activate(BuildingCardGeneratorO _activeBuilding)
    {
        m_activeBuilding = _activeBuilding;

        // Only a warboss hut initialises commands for its player, provided the sub-panel carries a
        // PanelCommandsScript, and shows m_ghazgkullBtn. Every other type hides that button.
        if (_activeBuilding.type == Building.BuildingType.O_WARBOSS_HUT)
        {
            PanelCommandsScript script = m_subPanelCards.GetComponent<PanelCommandsScript>();
            if (script != null)
            {
                script.InitCommands(_activeBuilding.player);
            }
            NGUITools.SetActive(m_ghazgkullBtn, true);
        }
        else
        {
            NGUITools.SetActive(m_ghazgkullBtn, false);
        }
        
        // The sub-panel is enabled before its CardsPanelOrks is activated with the building.
        NGUITools.SetActive(m_subPanelCards, true);
        m_subPanelCards.GetComponent<CardsPanelOrks>().Activate(m_activeBuilding);
        
	                
        // The delete button is optional. When it is set, one sprite is used for the normal, hover
        // and pushed states, and SyncChildren is called after all four properties are assigned.
        if(m_btnDelete != null)
        {
            string sprite, label;
            GetBtnInfo(out sprite, out label);
            m_btnDelete.normalBackdropSprite = sprite;
            m_btnDelete.hoverBackdropSprite = sprite;
            m_btnDelete.pushedBackdropSprite = sprite;
            m_btnDelete.labelText = label;
            m_btnDelete.SyncChildren();
        }
    }
    private void GetBtnInfo(out string spriteName, out string labelText)
    {
        // Both outputs start empty, so types other than O_MEK_SHOP and O_WARBOSS_HUT get an empty
        // sprite name and label.
        spriteName = string.Empty;
        labelText = string.Empty;
        switch(m_activeBuilding.type)
        {
            case Building.BuildingType.O_MEK_SHOP:
                spriteName = "mek_shop";
                labelText = "S_RETIRE";
                break;
            case Building.BuildingType.O_WARBOSS_HUT:
                spriteName = "warboss_hut";
                labelText = "S_RETIRE";
                break;
        }
    }
    public void RetireBuilding() 
    {
        // The tutorial is checked before the null guard. The stage is advanced before the building
        // is retired and the window is closed.
        if (TutorialAllowRetire() && m_activeBuilding != null)
        {
            TutorialOnRetireBuilding();
            m_activeBuilding.RetireBuilding();
            ControllerBattlefield.Instance.CloseTacticsWindow(m_activeBuilding.gameObject);
        }
    }

    private bool TutorialAllowRetire()
    {
        // This list also includes TT_ORK_GRENADE. Any allowing stage anywhere in the list returns
        // true, a list without one returns false, and retiring is always allowed when no listed
        // tutorial is active.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
                TutorialManager.TutorialType.TT_DA_GRENADE, 
                TutorialManager.TutorialType.TT_IG_AEGIS,
                TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, 
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED, 
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE, 
                TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_GRENADE}))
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
                TutorialManager.TutorialType.TT_ORK_FRAZZLE, 
                TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            // Each stage overwrites the highlight in list order, so the button stays lit only when
            // BBS_HIGHLIGHT_TACTICS_RETIRE is the final stage.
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

    /// <summary>
    /// Read-only, so a building can only be bound through Activate.
    /// </summary>
    public BuildingCardGeneratorO building
    {
        get { return m_activeBuilding; }
    }
}
