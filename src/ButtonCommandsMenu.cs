/*
 * Controls the button that opens the battle commands window, along with its tutorial highlight.
 * Start leaves the button disabled. EnableCommandsButton turns it on and, on its first call after
 * Start only, fires InitCommands for this object. Update refreshes the tutorial highlight every
 * frame. OpenCommandsWindow checks the enabled state and the tutorial rules, clears any selected
 * card and active command, and then fires the OpenCommandsWindow event. The delete-option methods
 * swap the button sprite between the recycle and command looks.
 */
using UnityEngine;

public class ButtonCommandsMenu : MonoBehaviour 
{
	//------
	// Public
 	public UISlicedSprite buttonImage;
 	public UISprite led01;
 	public UISprite led02;
 	public UISprite led03;
 	public UISprite led04;

	public bool m_bFirstInit { get; private set; }
    public bool m_bDeleteOption { get; private set; }

	//------
	// Private
    private int iteration;

	//------
	//------
	private void Start()
	{
		m_bFirstInit = true;
        m_bDeleteOption = false;
		DisableCommandsButton();
	}
	
	//------
	private void Update()
	{
		TutorialUpdate();

		//This code fixes only one of the commands sometimes being completely greyed out when playing one after the other
		if (iteration < 15){
			iteration++;
			if (iteration == 15){
				gameObject.GetComponent<UIAnchor>().enabled = false;
			}
		}
	}

	//------
	public void SetAlignment()
	{
		UIAnchor anchor = gameObject.GetComponent<UIAnchor>();

		anchor.widgetContainer = ControllerBattlefield.Instance.endCardBar.GetComponent<UISprite>();
	}

	//------
	private void TutorialUpdate()
	{
		// Each active stage sets the highlight in turn, so the last stage in the array wins. For
		// example, a highlight stage followed by any other stage leaves the highlight hidden.
		if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
			                                                            TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
			                                                            TutorialManager.TutorialType.TT_IG_EMPEROR,
			                                                            TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
			                                                            TutorialManager.TutorialType.TT_ORK_FRAZZLE})) {
			
			TutorialManager.BasicBuildingStages[] activeTutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			
			foreach(TutorialManager.BasicBuildingStages tutorialStage in activeTutorialStages)
			{
				switch(tutorialStage)
				{
				case TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN:
				case TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_CARD_RECYCLE:
					EnableTutorialHighlight(true);
					break;
				default:
					EnableTutorialHighlight(false);
					break;
				}
			}
		}
	}
	
	//------
	private void EnableTutorialHighlight(bool bEnable)
	{
		// Only child sprites named TutorialHighlight are toggled, and only when their active state
		// differs from the requested one.
		UISprite[] sprites = gameObject.GetAllComponentsInChildren<UISprite>();
		foreach(UISprite sprite in sprites)
		{
			if(sprite.name == "TutorialHighlight" && sprite.gameObject.activeSelf != bEnable) {
				NGUITools.SetActive(sprite.gameObject, bEnable);
			}
		}
	}

	//------
	private bool TutorialAllowCommands(bool bAdvanceTutorialOnAllow)
	{
		// While any of these tutorials is active, the commands menu cannot be opened at all.
		if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
			                                                            TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
			                                                            TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
			                                                            TutorialManager.TutorialType.TT_DA_GRENADE,
			                                                            TutorialManager.TutorialType.TT_IG_AEGIS,
			                                                            TutorialManager.TutorialType.TT_ORK_GRETCHIN,
			                                                            TutorialManager.TutorialType.TT_ORK_COMBINE,
			                                     						TutorialManager.TutorialType.TT_ORK_GRENADE})) {
			return false;
		}

		if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
			TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
			TutorialManager.TutorialType.TT_IG_EMPEROR,
			TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
			TutorialManager.TutorialType.TT_ORK_FRAZZLE})) {
			
			TutorialManager.BasicBuildingStages[] activeTutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			
			// Either highlight stage allows opening, and both advance
			// BBS_DA_HIGHLIGHT_COMMAND_BTN, even during the Ork Frazzle stage.
			if(Radical.IndexOf(activeTutorialStages,
			                   TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN) != -1 ||
			   Radical.IndexOf(activeTutorialStages,
			                   TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE) != -1) {
				if(bAdvanceTutorialOnAllow)
					TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BTN);
				
				return true;
			}
			else if(Radical.IndexOf(activeTutorialStages,
			                        TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1) {
				
				return true;
			}
			
			// Any other stage of these tutorials keeps the menu closed; with no listed tutorial
			// active, opening is allowed.
			return false;
		}

		return true;
	}

	//------
	public void OpenCommandsWindow()
	{
		// Any selected card and any active command are cleared before the window opens.
		if(bEnabled && TutorialAllowCommands(true))
		{
			// if was a card selected, close it
			if(ControllerBattlefield.Instance.selectedCard != null)
				ControllerBattlefield.Instance.DeselectCard();
			
			if(ControllerBattlefield.Instance.activeCommand != null)
				ControllerBattlefield.Instance.DeselectActiveCommand();
			
			ControllerBattlefield.Instance.interfaceController.OpenCommandsWindow.Invoke(gameObject);
		}
	}

	//------
	//------
	public void EnableCommandsButton()
	{
		// if there weren't active commands before, init this gameObject
		gameObject.GetComponent<UIButton>().enabled = true;
		buttonImage.spriteName = "command_button";

		// m_bFirstInit is set only in Start, so InitCommands fires once per menu object no matter
		// how often the button is re-enabled.
		if(m_bFirstInit)
		{
			m_bFirstInit = false;
			ControllerBattlefield.Instance.interfaceController.InitCommands.Invoke(gameObject);
		}
	}

	//------
	public void DisableCommandsButton()
	{
		gameObject.GetComponent<UIButton>().enabled = false;
		buttonImage.spriteName = "command_button";
	}

    //------
    public void EnableDeleteOption()
    {
		if(!m_bDeleteOption)
		{
			m_bDeleteOption = true;
			buttonImage.spriteName = "recycle_button";
		}
    }

    //------
    public void DisableDeleteOption()
    {
		if(m_bDeleteOption)
		{
			m_bDeleteOption = false;

			if(gameObject.activeSelf)
			{
				buttonImage.spriteName = "command_button";
			}
			else
			{
				buttonImage.spriteName = "command_button";
			}
		}
    }

	//------
	public bool bEnabled { get { return gameObject.GetComponent<UIButton>().enabled; } }
}
