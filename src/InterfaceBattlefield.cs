/*
 * Drives the battlefield HUD. Each frame it copies the active player's gold, command, adrenaline
 * and critical-chance values into labels, and on request it opens and closes the build, tactics,
 * commands, pause, help, abilities and results panels. Start reads the player profile's faction,
 * binds the public FactionWindowDelegate fields to one of three handler sets (DA_, O_, IG_) and
 * hides the other sets' panels, so callers reach the faction panels through those delegates. Most
 * open handlers pause the game through ControllerBattlefield and most close handlers unpause it.
 * Close handlers for build, tactics and commands first ask TutorialManager whether the current
 * tutorial stage lets the window close. OpenResultsScreen derives badges and XP from the level
 * state before the match and writes them to the player profiles.
 */
using UnityEngine;

//-----------------------------------------------------------
//-----This class is the UX for the Battlefield scene
//-----It includes the deck buttons at the bottom,
//-----the Build/Tactics windows that pop up when you click on them, the 
//----------Pause menu, the gold and command amounts, etc
//-----------------------------------------------------------

public class InterfaceBattlefield : MonoBehaviour
{
	#region Private Variables
	
	//Resources in the HUD
    private UILabel LabelGoldAmount, LabelCommandAmount;

	/// <summary>
	/// ---------Public Variables----------------
	/// The Panel objects with all the elements in the HUD
	/// PanelMenuButton: Is the button that triggers the pause menu
	/// PanelPauseButton: is the object with the pause button which is enabled or not depending on actions made
	/// PanelMenu: is the Panel that shows the main menu in the pause menu
	/// PanelResouces: is the Panel that shows the resouce bar at the top
	/// PanelDeck: is the panel that shows the objects in the deck at the bottom of the screen
	/// PanelHUDElements: is the Panel with HUD text shown on the screen when things happen
	/// PanelHelpDeployable: is the Panel with the dialog for how deployables work
	/// PanelHelpText: is the panel with text that only appears if the player is on a certain level and it is a help given to the player
	/// PanelHelpBuild: is the build help tutorial
	/// PanelHelpUnitSelect: is the overlay tutorial the shows when you launch a unit or deploy something
	/// PanelResultsScreen: is the results screen display after a match ends
	/// PanelMessages: is the little popup messages that appear under the hud elements in the middle of the HUD
	/// PanelCommandButton: is the button that actives the UI for Commands
	/// Fast Forward Button: is the button that turns on/off fast forward
	/// </summary>
    public GameObject PanelMenuButton, PanelPauseButton, PanelMenu, PanelMultiplayerMenu, PanelResources, PanelDeck, 
		PanelHUDElements, PanelHUDText,  PanelHelpDeployable,  PanelHelpText, PanelHelpBuild, PanelHelpUnitSelect, 
			PanelResultsScreen,  PanelMessages, PanelCommandButton, FastForwardButton;
					
    /// <summary>
    /// Fetched from PanelMessages in Start. Both DisplayMessage overloads forward to it, so they
    /// depend on Start having reached that step.
    /// </summary>
    private ControllerMessages controllerMessages;

    #region Faction Panel Declarations
    //Dark Angels
    public GameObject DA_PanelBuildMenu, DA_PanelTacticsMenu, DA_PanelTacticsMenuCommands, DA_PanelResourceTacticsMenu, DA_PanelAbilitiesInterface;
    //Orks
    public GameObject O_PanelBuildMenu, O_PanelTacticsMenu, O_PanelTacticsMenuCommands, O_PanelResourceTacticsMenu, O_PanelAbilitiesInterface;
    //Imperial Guard
    public GameObject IG_PanelBuildMenu, IG_PanelTacticsMenu, IG_PanelTacticsMenuCommands, 
                        IG_PanelResourceTacticsMenu, IG_PanelAbilitiesInterface; 
    #endregion

    /// <summary>
    /// Set in Start to the faction's abilities panel. The default faction branch leaves it null,
    /// and in that case every abilities method below does nothing.
    /// </summary>
    GameObject PanelAbilities = null;                        
						
	/// HUD Text
    public GameObject PrefabHUDText;
	///--- Action radii from abilities, prefabs and gameobjects
    public GameObject PrefabJumpPackActionRadius, PrefabSergeantTacticalActionRadius, PrefabSergeantAssaultActionRadius,
         PrefabSergeantDevastatorActionRadius, PrefabSergeantGuardsmanActionRadius;
						
	//Health bars for buildings, prefabs and game objects
	public GameObject PrefabBuildingHealthBar, PrefabBuildingProgressBar, PrefabSmallUnitHealthBar, PrefabSmallUnitHealthBarDA, PrefabSmallUnitHealthBarOrk,
		PrefabSmallUnitHealthBarImpG, PrefabLargeUnitHealthBar, PrefabLargeUnitHealthBarDA, PrefabLargeUnitHealthBarOrk,
        PrefabLargeUnitHealthBarImpG, PrefabDreadnoughtTimeBar;
						
	///Field Slot sprite that is shown if deployable field is green, then eclipse shader is enabled
	public GameObject PrefabSpriteFieldSlot;
	///red reticule if deployable field is red
	public GameObject PrefabSpriteReticule;
						
	/// <summary>
	/// for reading the amount of money and command you have and showing it in the hud
	/// </summary>
	public GameObject ObjGoldAmount, ObjCommandAmount;
	//Script with the UX stuff for the Orks
    public UISlider adrenalineBar;
    /// <summary>
    /// Shows the active player's criticalChance as a whole-number percentage, rewritten in Update.
    /// </summary>
    public UILabel labelCriticalAmount;

    /// <summary>
    /// Hidden in Start, shown through ActivateSkirmishPanel, and given a tutorial highlight by
    /// TutorialUpdate during the BBS_HIGHLIGHT_ENEMY_COUNT stage.
    /// </summary>
    public GameObject skirmishPanel;

    public UILabel labelRemainingEnemies;

    public CreditsController creditsPanel;

    /// <summary>
    /// Shown in Start only in a multiplayer game whose opponent host name is non-empty, with
    /// labelmultiplayerName set to that name; hidden otherwise.
    /// </summary>
    public GameObject multiplayerNamePanel;
    public UILabel labelmultiplayerName;

    /// <summary>
    /// SetGamePaused does not use this. It drives the UIButton on PanelCommandButton instead, while
    /// EnableCommandsButton and DisableCommandsButton go through this object.
    /// </summary>
    public ButtonCommandsMenu commandsButton;

						
	#endregion
	
	#region Public Private Variables
	/// <summary>
	/// Function Delegates
	/// </summary>
	public FactionWindowDelegate
		OpenBuildWindow, CloseBuildWindow,
		OpenTacticsWindow, CloseTacticsWindow,
		OpenCommandsWindow, CloseCommandsWindow,
		InitCommands;//Keeps track of the commands, will update them when neccesary
    #endregion

    /// <summary>
    /// SetGamePaused sets each collider's enabled flag to the opposite of the pause flag, so these
    /// objects stop receiving clicks while the game is paused.
    /// </summary>
    public BoxCollider[] disableWhenPausedObjects;

	public CutsceneFadeController cutsceneFade;
						
    /// <summary>
    /// Backing field for bQuittingToCampaign. Only OnCampaignClick sets it, to true, and the
    /// private setter leaves other classes able to read it but not change it.
    /// </summary>
    bool m_bQuittingToCampaign;

    public bool bQuittingToCampaign
    {
        get { return m_bQuittingToCampaign; }
        private set { m_bQuittingToCampaign = value; }
    }

    #region Window Delegates
    /// <summary>
    /// Shared signature of every faction open, close and init handler. The GameObject is the
    /// clicked object: a building plot, card generator or building. For the InitCommands handlers a
    /// null trigger selects player2 instead of the active player.
    /// </summary>
    public delegate void FactionWindowDelegate( GameObject trigger );
    #endregion

    #region Methods
    // Use this for initialization
    void Start() 
	{
        // With no Game instance there is no player profile to read the faction from, so the void
        // scene is loaded and the rest of Start is skipped.
        if (Game.Instance == null)
        {
            //We were started without a Game object providing the profile for the player 
            // so just base live on the void scene
            Application.LoadLevel("scene_void");
            return;
        }
		
		//done at the start so all windows are shut down by default
        LabelGoldAmount = ObjGoldAmount.GetComponent<UILabel>();
        LabelCommandAmount = ObjCommandAmount.GetComponent<UILabel>();

        // The single-player profile is the default. A multiplayer game or raid mode switches to
        // the multiplayer profile, and the faction of whichever profile is chosen picks the panel
        // set below.
        PlayerData data = Game.Instance.singlePlayerProfile;
        if( NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode )
        {
            data = Game.Instance.multiPlayerProfile;
        }

        //No fast forward in multiplayer games
        if( NetworkController.Instance.InMultiplayerGame() && FastForwardButton )
        {
            // Fast forward is hidden only in a multiplayer game and only when the button has been
            // assigned.
            FastForwardButton.SetActive(false);
        }
		
		//Get proper panels for the faction we are running in
        switch (data.faction.FactionID)
        {
        // Binds all seven delegates and the abilities panel to the DA_ set. It hides the O_ build,
        // tactics, resource and commands panels and the IG_ build, tactics and resource panels;
        // the commands windows of every faction are closed again further down.
        case "DarkAngels":
            OpenBuildWindow = DA_OpenBuildWindow;
            CloseBuildWindow = DA_CloseBuildWindow;
            OpenTacticsWindow = DA_OpenTacticsWindow;
            CloseTacticsWindow = DA_CloseTacticsWindow;
            InitCommands = DA_InitCommands;
            OpenCommandsWindow = DA_OpenCommandsWindow;
            CloseCommandsWindow = DA_CloseCommandsWindow;

            PanelAbilities = DA_PanelAbilitiesInterface;

            NGUITools.SetActive(O_PanelBuildMenu, false);
            NGUITools.SetActive(O_PanelTacticsMenu, false);
            NGUITools.SetActive(O_PanelResourceTacticsMenu, false);
            NGUITools.SetActive(O_PanelTacticsMenuCommands, false);
            NGUITools.SetActive(IG_PanelBuildMenu, false);
            NGUITools.SetActive(IG_PanelTacticsMenu, false);
            NGUITools.SetActive(IG_PanelResourceTacticsMenu, false);
            break;
        // Same binding for the O_ set. It hides the DA_ and IG_ build, tactics and resource panels
        // but not their commands panels.
        case "Orks":
            OpenBuildWindow = O_OpenBuildWindow;
            CloseBuildWindow = O_CloseBuildWindow;
            OpenTacticsWindow = O_OpenTacticsWindow;
            CloseTacticsWindow = O_CloseTacticsWindow;
            InitCommands = O_InitCommands;
            OpenCommandsWindow = O_OpenCommandsWindow;
            CloseCommandsWindow = O_CloseCommandsWindow;

            PanelAbilities = O_PanelAbilitiesInterface;

            NGUITools.SetActive(DA_PanelBuildMenu, false);
            NGUITools.SetActive(DA_PanelTacticsMenu, false);
            NGUITools.SetActive(DA_PanelResourceTacticsMenu, false);
            NGUITools.SetActive(IG_PanelBuildMenu, false);
            NGUITools.SetActive(IG_PanelTacticsMenu, false);
            NGUITools.SetActive(IG_PanelResourceTacticsMenu, false);
            break;
        // Same binding for the IG_ set. It hides the O_ build, tactics, resource and commands
        // panels and the DA_ build, tactics and resource panels.
        case "ImpG":
            //Showing the Imperial guard Ui
            OpenBuildWindow = IG_OpenBuildWindow;
            CloseBuildWindow = IG_CloseBuildWindow;
            OpenTacticsWindow = IG_OpenTacticsWindow;
            CloseTacticsWindow = IG_CloseTacticsWindow;
            InitCommands = IG_InitCommands;
            OpenCommandsWindow = IG_OpenCommandsWindow;
            CloseCommandsWindow = IG_CloseCommandsWindow;
            PanelAbilities = IG_PanelAbilitiesInterface;

            NGUITools.SetActive(O_PanelBuildMenu, false);
            NGUITools.SetActive(O_PanelTacticsMenu, false);
            NGUITools.SetActive(O_PanelResourceTacticsMenu, false);
            NGUITools.SetActive(O_PanelTacticsMenuCommands, false);
            NGUITools.SetActive(DA_PanelBuildMenu, false);
            NGUITools.SetActive(DA_PanelTacticsMenu, false);
            NGUITools.SetActive(DA_PanelResourceTacticsMenu, false);
            break;
        // An unrecognised FactionID binds only the four DA_ build and tactics delegates.
        // OpenCommandsWindow, CloseCommandsWindow, InitCommands and PanelAbilities are not
        // assigned here, and no panels are hidden.
        default:
            OpenBuildWindow = DA_OpenBuildWindow;
            CloseBuildWindow = DA_CloseBuildWindow;
            OpenTacticsWindow = DA_OpenTacticsWindow;
            CloseTacticsWindow = DA_CloseTacticsWindow;
            break;
        }

        // The adrenaline bar follows the faction of ControllerBattlefield's active player, not the
        // profile used by the switch above. It is visible only when that FactionID is "Orks".
        if (ControllerBattlefield.Instance.activePlayer.faction.FactionID != "Orks")
        {
            NGUITools.SetActive(adrenalineBar.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(adrenalineBar.gameObject, true);
        }

        controllerMessages = PanelMessages.GetComponent<ControllerMessages>();
		
		//Remember the current pause state
		bool bPaused = ControllerBattlefield.Instance.bPauseGame;
		
		//Don't get stuck in basic building stage if we start on first level
		TutorialManager.S_Instance().CancelAllTutorials();
		
		//turn off the pause menu(s)
		DisbalePauseMenusForStartup();
		
		//Turn off faction windows if on
		CloseBuildWindow(gameObject);
        // Each close handler called in this sequence unpauses the game, which is why the pause
        // state was saved before them and is restored at the end of Start. The trigger passed here
        // is this HUD object, and the close handlers never inspect it.
        CloseTacticsWindow(gameObject);
		
		//Close all Commands Windows if they are open
		// This is a little hacky but luckily these will just be a null
		// op except for the one that is open
		O_CloseCommandsWindow(gameObject);
		// The commands windows are closed by calling all three faction handlers directly rather
		// than through the delegates, so a commands panel left active from any faction gets
		// hidden. Each call still runs the tutorial close check and makes its own unpause call.
		DA_CloseCommandsWindow(gameObject);
		IG_CloseCommandsWindow(gameObject);

		//Hide the help dialogs
		CloseHelpPanels(ControllerBattlefield.Instance.activePlayer);
		
		//Hide the reaults screen
		CloseResultsScreen();
		// CloseResultsScreen calls SetPauseGame with true as its second argument, unlike the
		// window handlers, and this call also comes before the saved pause state is restored.
		CloseAbilitiesInterface();

        DisableSkirmishPanel();

		// The opponent's host name decides whether the name panel is shown. An empty name, or a
		// game that is not multiplayer, hides the panel instead.
		if ( NetworkController.Instance.InMultiplayerGame() && NetworkController.Instance.GetTheirHostInfo().m_name  != string.Empty )
		{
			ActivateMultiplayerNamePanel( NetworkController.Instance.GetTheirHostInfo().m_name );
		}
		else
		{
			DisableMultiplayerNamePanel();
        }
		
		//set previous pause state
		ControllerBattlefield.Instance.SetPauseGame( bPaused, false );
    }

	// Update is called once per frame
	void Update () 
    {
        // The labels are polled every frame rather than updated on change, so any change to the
        // active player's gold or command shows up on the next frame.
        LabelGoldAmount.text = ControllerBattlefield.Instance.activePlayer.resource_gold.ToString();
        LabelCommandAmount.text = ControllerBattlefield.Instance.activePlayer.resource_command.ToString();


        // Adrenaline is divided by 100 to fit the slider's 0 to 1 range. For example, an
        // adrenaline of 45 gives 0.45. The slider is updated even when the bar is hidden for
        // non-Ork players.
        adrenalineBar.sliderValue = ControllerBattlefield.Instance.activePlayer.adrenaline / 100.0f;
        // criticalChance is scaled to a percentage and truncated by the int cast. For example,
        // 0.237 becomes 23.7, then 23, then "23%".
        labelCriticalAmount.text = ( (int)( ControllerBattlefield.Instance.activePlayer.criticalChance * 100.0f ) ).ToString() + "%";

        TutorialUpdate();


    }

    /// <summary>
    /// Runs from Update. Outside the two puzzle tutorials it returns without touching the skirmish
    /// panel's highlight, so whatever highlight was last set stays in place.
    /// </summary>
    void TutorialUpdate()
    {

        // The highlight is switched on while BBS_HIGHLIGHT_ENEMY_COUNT is in the current stage
        // list and off for every other stage of these tutorials. It is re-applied every frame.
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE, TutorialManager.TutorialType.TT_ORK_PUZZLE))
        {
            var basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

            if (basicBuildingStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_ENEMY_COUNT) != -1)
            {

                Utilities.EnableTutorialHighlight(skirmishPanel, true);
            }
            else
            {
                Utilities.EnableTutorialHighlight(skirmishPanel, false);

            }
            
        }
    }


    public void ActivateSkirmishPanel()
    {
        NGUITools.SetActive(skirmishPanel, true);
    }

    public void DisableSkirmishPanel()
    {
        NGUITools.SetActive(skirmishPanel, false);
    }

    /// <summary>
    /// Sets the label text before activating the panel, so the name is already in place when the
    /// panel becomes visible.
    /// </summary>
    public void ActivateMultiplayerNamePanel( string name )
    {
        labelmultiplayerName.text = name;
        NGUITools.SetActive(multiplayerNamePanel, true);
    }

    public void DisableMultiplayerNamePanel()
    {
        NGUITools.SetActive(multiplayerNamePanel, false);
    }

    /// <summary>
    /// Hides DA_PanelTacticsMenu, not the build panel. It skips the tutorial close check and does
    /// not unpause the game, unlike DA_CloseTacticsWindow.
    /// </summary>
    public void DisableDABuildWindow()
    {
        NGUITools.SetActive(DA_PanelTacticsMenu, false);
    }

    public void EnableCommandsButton()
    {
        commandsButton.EnableCommandsButton();
    }

    public void DisableCommandsButton()
    {
        commandsButton.DisableCommandsButton();
    }

    //This menu is for the level complete screen
    public void OnCampaignClick()
    {
            // Handles leaving the level-complete screen for the campaign. It loads the campaign
            // scene, stops the XP tally audio event by hand, shows the fullscreen border and sets
            // bQuittingToCampaign.
            Debug.Log("Return");
            Game.Instance.LoadScene(Game.Scene.SCENE_CAMPAIGN);
            // Manually stop the XP audio because SCENE_CAMPAIGN doesn't stop XP audio
            AudioController.StopEvent("UI_HUD_EXP_TALLY");

            FrontEndController.Instance.ActivateFullscreenBorder(true);
            // Other classes can read this flag to tell a campaign exit apart from other scene
            // changes.
            bQuittingToCampaign = true;
            //Set next the player up to play the next mission in the campaign
            Game.Instance.singlePlayerProfile.faction.SetLevelToNextBestToComplete();
        
    }

    /// <summary>
    /// With raid set, it loads the multiplayer menu scene. Otherwise it hands the exit to
    /// NetworkController.LeaveMultiplayer, and no scene is loaded here. Both paths stop the XP
    /// tally audio and show the fullscreen border.
    /// </summary>
    public void OnReturnToMultiplayerClick( bool raid )
    {
        Debug.Log("Return");
        // Manually stop the XP audio because SCENE_CAMPAIGN doesn't stop XP audio
        AudioController.StopEvent("UI_HUD_EXP_TALLY");

        if( raid )
        {
            Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
            FrontEndController.Instance.ActivateFullscreenBorder(true);
        }
        else
        {
            NetworkController.Instance.LeaveMultiplayer();

            FrontEndController.Instance.ActivateFullscreenBorder(true);
        }
    }
	
	/// <summary>
	/// Open and close menu
	/// </summary>
	public void OpenMenuWindow()
	{
        //Turn off Build/Tactics Menu if active
        if (PausePanelMenu != null)
        {
            // Every faction's build, tactics, resource and commands panels are deactivated
            // directly rather than through the close handlers. This bypasses the tutorial close
            // checks and their unpause calls, and the pause menu then pauses the game itself.
            NGUITools.SetActive(O_PanelBuildMenu, false);
            NGUITools.SetActive(O_PanelTacticsMenu, false);
            NGUITools.SetActive(O_PanelResourceTacticsMenu, false);
            NGUITools.SetActive(O_PanelTacticsMenuCommands, false);

            NGUITools.SetActive(IG_PanelBuildMenu, false);
            NGUITools.SetActive(IG_PanelTacticsMenu, false);
            NGUITools.SetActive(IG_PanelResourceTacticsMenu, false);
            NGUITools.SetActive(IG_PanelTacticsMenuCommands, false);

            NGUITools.SetActive(DA_PanelBuildMenu, false);
            NGUITools.SetActive(DA_PanelTacticsMenu, false);
            NGUITools.SetActive(DA_PanelResourceTacticsMenu, false);
            NGUITools.SetActive(DA_PanelTacticsMenuCommands, false);

            // PausePanelMenu is re-evaluated on each access, so this shows the multiplayer menu in
            // a multiplayer game and the single-player menu otherwise.
            NGUITools.SetActive(PausePanelMenu, true);
            ControllerBattlefield.Instance.SetPauseGame(true, false);
        }
	}
	
	/// <summary>
	/// reset the pause
	/// </summary>
	public void CloseMenuWindow()
	{
        // Unpauses unconditionally after hiding the menu. The faction windows hidden by
        // OpenMenuWindow are not reopened.
        if( PausePanelMenu != null )
        {
            NGUITools.SetActive(PausePanelMenu, false);
            ControllerBattlefield.Instance.SetPauseGame(false, false);
        }
	}
    
    /// <summary>
    /// Picks the pause menu for the current game mode each time it is read, so OpenMenuWindow,
    /// CloseMenuWindow and TriggerMenu always act on the same panel within a mode.
    /// </summary>
    private GameObject PausePanelMenu
    {
        get
        {
            if( NetworkController.Instance.InMultiplayerGame() )
            {
                return PanelMultiplayerMenu;
            }
            else
            {
                return PanelMenu;
            }
        }
    }
	
	/// <summary>
	/// Turn off the pause menus when the scene starts
	/// </summary>
	private void DisbalePauseMenusForStartup()
	{
        // Both menus are hidden at startup because PausePanelMenu only reports the one for the
        // current mode, and the other must not stay visible either.
        NGUITools.SetActive(PanelMenu, false);
        NGUITools.SetActive(PanelMultiplayerMenu, false);
	}
	
	/// <summary>
	/// Toggles between the open and closed states based on whether the current mode's pause menu is
	/// active.
	/// </summary>
	public void TriggerMenu()
	{
        //if the menu is opened, then close it
        if (PausePanelMenu.activeSelf == true)
        {
            CloseMenuWindow();
        }
        else
        {
            OpenMenuWindow();
        }
	}
	
	/// <summary>
	/// Get the message from the slider on the GUI or the button on the gui when pushed
	/// and calls the function triggered by both
	/// </summary>
	/// <param name="bState"></param>
	public void OnChangeGameSpeed( bool bState )
    {
        // The speed is changed first, for either value of bState. During any listed tutorial whose
        // stage list contains BBS_WAIT_FOR_FF, that stage is then advanced, so turning fast
        // forward off also advances it.
        ControllerBattlefield.Instance.SetGameSpeedFast(bState);

        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE, TutorialManager.TutorialType.TT_IG_AEGIS, TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE, TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                TutorialManager.TutorialType.TT_ORK_GRETCHIN, TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_COMBINE, TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (basicBuildingStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_FF) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_WAIT_FOR_FF);

            }
        }
    }

    /// <summary>
    /// Build windows stay open while one of the listed tutorials is at BBS_BUILD_COMMS,
    /// BBS_BUILD_UNIT_PRODUCER or BBS_BUILD_WEIRD. Every faction's close-build handler returns
    /// early when this gives false. With none of the listed tutorials active, it always returns
    /// true.
    /// </summary>
    public bool CanCloseBuildMenu()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE, TutorialManager.TutorialType.TT_IG_AEGIS, TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE, TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                TutorialManager.TutorialType.TT_ORK_GRETCHIN, TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_COMBINE, TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if( basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_BUILD_COMMS ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_BUILD_UNIT_PRODUCER ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_BUILD_WEIRD ) != -1 )
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Advances BBS_BUILD_PROMPT when a listed tutorial is at that stage. The open-build handlers
    /// call this only after the panel is shown and only when it carries a PanelBuildMenuScript.
    /// </summary>
    void TutorialOnOpenBuildMenu()
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE, TutorialManager.TutorialType.TT_IG_AEGIS, TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE, TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                TutorialManager.TutorialType.TT_ORK_GRETCHIN, TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_COMBINE, TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (basicBuildingStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_BUILD_PROMPT) != -1)
            {
                TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_BUILD_PROMPT);

            }
        }

    }

    /// <summary>
    /// Reacts only to triggers that carry a BuildingPlot. Any other trigger does nothing, not even
    /// pause. The order is pause, show the panel, advance the tutorial, then hand the plot to the
    /// panel's PanelBuildMenuScript. A missing panel is logged as an error.
    /// </summary>
    private void DA_OpenBuildWindow(GameObject trigger)
    {
        if (DA_PanelBuildMenu != null)
        {
            if (trigger.GetComponent<BuildingPlot>() != null)
            {
                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(DA_PanelBuildMenu, true);
                PanelBuildMenuScript p_bm = DA_PanelBuildMenu.GetComponent<PanelBuildMenuScript>();
                if (p_bm != null)
                {
                    TutorialOnOpenBuildMenu();

                    p_bm.Activate(trigger.GetComponent<BuildingPlot>());
                }
            }
        }
        else
        {
            DebugOut.LogError("Could not find Build Window!");
        }
    }

    /// <summary>
    /// The tutorial check comes first, so a blocked close leaves both the panel and the pause
    /// untouched.
    /// </summary>
    private void DA_CloseBuildWindow(GameObject trigger)
    {
        if (!CanCloseBuildMenu())
            return;

        if (DA_PanelBuildMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(DA_PanelBuildMenu, false);
        }
        else
        {
            DebugOut.LogError("Could not find Build Window!");
        }
    }

    /// <summary>
    /// Same steps as DA_OpenBuildWindow, applied to IG_PanelBuildMenu.
    /// </summary>
    private void IG_OpenBuildWindow(GameObject trigger)
    {
        if (IG_PanelBuildMenu != null)
        {
            if (trigger.GetComponent<BuildingPlot>() != null)
            {
                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(IG_PanelBuildMenu, true);
                PanelBuildMenuScript p_bm = IG_PanelBuildMenu.GetComponent<PanelBuildMenuScript>();
                if (p_bm != null)
                {
                    TutorialOnOpenBuildMenu();
                    p_bm.Activate(trigger.GetComponent<BuildingPlot>());
                }
            }
        }
        else
        {
            DebugOut.LogError("Could not find Build Window!");
        }
    }

    /// <summary>
    /// Same steps as DA_OpenBuildWindow, applied to O_PanelBuildMenu.
    /// </summary>
    private void O_OpenBuildWindow(GameObject trigger)
    {
        if (O_PanelBuildMenu != null)
        {
            if (trigger.GetComponent<BuildingPlot>() != null)
            {
                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(O_PanelBuildMenu, true);
                PanelBuildMenuScript p_bm = O_PanelBuildMenu.GetComponent<PanelBuildMenuScript>();
                if (p_bm != null)
                {
                    TutorialOnOpenBuildMenu();
                    p_bm.Activate(trigger.GetComponent<BuildingPlot>());
                }
            }
        }
        else
        {
            DebugOut.LogError("Could not find Build Window!");
        }
    }

    /// <summary>
    /// Same tutorial check, unpause and hide as DA_CloseBuildWindow, applied to the IG_ panel.
    /// </summary>
    private void IG_CloseBuildWindow(GameObject trigger)
    {
        if (!CanCloseBuildMenu())
            return;

        if (IG_PanelBuildMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false,false);
            NGUITools.SetActive(IG_PanelBuildMenu, false);
        }
        else
        {
            DebugOut.LogError("Could not find Build Window!");
        }
    }

    /// <summary>
    /// Same tutorial check, unpause and hide as DA_CloseBuildWindow, applied to the O_ panel.
    /// </summary>
    private void O_CloseBuildWindow(GameObject trigger)
    {
        if (!CanCloseBuildMenu())
            return;

        if (O_PanelBuildMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(O_PanelBuildMenu, false);
        }
        else
        {
            DebugOut.LogError("Could not find Build Window!");
        }
    }

    /// <summary>
    /// The trigger's components decide which panel opens. A BuildingCardGeneratorDA is tested
    /// before Building, so an object with both opens the card tactics panel. A panel that is
    /// already active returns early without pausing again. A missing panel is skipped without a
    /// log, unlike the build handlers.
    /// </summary>
    private void DA_OpenTacticsWindow(GameObject trigger)
    {
        // this detects based upon which script is attached to the object trigger.
        if (trigger.GetComponent<BuildingCardGeneratorDA>() != null)
        {
            if (DA_PanelTacticsMenu != null)
            {
                if (NGUITools.GetActive(DA_PanelTacticsMenu))
                    return;
                
                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(DA_PanelTacticsMenu, true);
                PanelTacticsScriptDA p_tm = DA_PanelTacticsMenu.GetComponent<PanelTacticsScriptDA>();
                if (p_tm != null)
                {
                    p_tm.Activate(trigger.GetComponent<BuildingCardGeneratorDA>());
                }
            }
        }
        else if (trigger.GetComponent<Building>() != null)
        {
            if (DA_PanelResourceTacticsMenu != null)
            {
                if (NGUITools.GetActive(DA_PanelResourceTacticsMenu))
                    return;
		
                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(DA_PanelResourceTacticsMenu, true);
                PanelResourceTacticsScript p_tm = DA_PanelResourceTacticsMenu.GetComponent<PanelResourceTacticsScript>();
                if (p_tm != null)
                {
                    p_tm.Activate(trigger.GetComponent<Building>());
                }
            }
        }
    }

    /// <summary>
    /// While a listed tutorial is active, closing is allowed only at BBS_HIGHLIGHT_TACTICS_CLOSE,
    /// which is advanced when the flag is set, or at one of four later stages; every other stage
    /// blocks it. The highlight stage is tested first, so it is advanced even if other stages are
    /// also listed. This list omits the two general building tutorials that the build checks
    /// include.
    /// </summary>
    private bool TutorialAllowCloseTacticsWindow(bool bProgressTutorialOnAllow)
    {
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                TutorialManager.TutorialType.TT_DA_GRENADE, TutorialManager.TutorialType.TT_IG_AEGIS, TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE, TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                TutorialManager.TutorialType.TT_ORK_GRETCHIN, TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_COMBINE, TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (basicBuildingStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE) != -1)
            {
                if( bProgressTutorialOnAllow )
                    TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE);
                return true;
            }
            else if( basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_GENERAL_INFO ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE ) != -1 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The trigger is not inspected, so one call closes both the card tactics panel and the
    /// resource tactics panel, and each assigned panel makes its own unpause call.
    /// </summary>
    private void DA_CloseTacticsWindow(GameObject trigger)
    {
        if( !TutorialAllowCloseTacticsWindow( true ) )
        	return;

        if (DA_PanelTacticsMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(DA_PanelTacticsMenu, false);
        }
        else
        {
           DebugOut.LogError("Could not find Tactics Window!");
        }

        if (DA_PanelResourceTacticsMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(DA_PanelResourceTacticsMenu, false);
        }
        else
        {
           DebugOut.LogError("Could not find Resource Tactics Window!");
        }
    }

    /// <summary>
    /// A null trigger initialises the commands panel for player2, and any non-null trigger
    /// initialises it for the active player.
    /// </summary>
    public void DA_InitCommands( GameObject trigger )
    {
        if (DA_PanelTacticsMenuCommands != null)
        {
            PanelCommandsScript pcs_da = DA_PanelTacticsMenuCommands.GetComponent<PanelCommandsScript>();
            if( trigger == null )
            {
                pcs_da.InitCommands( ControllerBattlefield.Instance.player2 );
            }
            else
            {
                pcs_da.InitCommands( ControllerBattlefield.Instance.activePlayer );
            }
        }
    }


    /// <summary>
    /// Same player choice as DA_InitCommands, applied to the IG_ commands panel, and it skips the
    /// call when the panel has no PanelCommandsScript.
    /// </summary>
    public void IG_InitCommands(GameObject trigger)
    {
        if (IG_PanelTacticsMenuCommands != null)
        {
            PanelCommandsScript pcs_ig = IG_PanelTacticsMenuCommands.GetComponent<PanelCommandsScript>();
            if (pcs_ig != null)
            {
                if (trigger == null)
                {
                    pcs_ig.InitCommands(ControllerBattlefield.Instance.player2);
                }
                else
                {
                    pcs_ig.InitCommands(ControllerBattlefield.Instance.activePlayer);
                }
            }
        }
    }

    /// <summary>
    /// Same player choice as DA_InitCommands, applied to the O_ commands panel, with the same check
    /// for a PanelCommandsScript.
    /// </summary>
    public void O_InitCommands(GameObject trigger)
    {
        if (O_PanelTacticsMenuCommands != null)
        {
            PanelCommandsScript pcs_o = O_PanelTacticsMenuCommands.GetComponent<PanelCommandsScript>();
            if (pcs_o != null)
            {
                if (trigger == null)
                {
                    pcs_o.InitCommands(ControllerBattlefield.Instance.player2);
                }
                else
                {
                    pcs_o.InitCommands(ControllerBattlefield.Instance.activePlayer);
                }
            }
        }
    }

    /// <summary>
    /// If the panel is already active it returns early, so a repeated click neither pauses again
    /// nor re-runs Activate. Otherwise it pauses, shows the panel and activates its
    /// PanelCommandsScript.
    /// </summary>
    public void DA_OpenCommandsWindow(GameObject trigger)
    {
        if (DA_PanelTacticsMenuCommands != null)
        {
            if (NGUITools.GetActive(DA_PanelTacticsMenuCommands))
                return;

            ControllerBattlefield.Instance.SetPauseGame(true, false);
            NGUITools.SetActive(DA_PanelTacticsMenuCommands, true);
            PanelCommandsScript p_cs = DA_PanelTacticsMenuCommands.GetComponent<PanelCommandsScript>();
            if (p_cs != null)
            {
                p_cs.Activate();
            }
        }
    }

    /// <summary>
    /// While a listed tutorial is active, closing is allowed at BBS_DA_HIGHLIGHT_COMMAND_CLOSE,
    /// which is advanced when bAdvanceOnAllow is set, or at BBS_DA_CALL_BIKE, BBS_ORK_CALL_FRAZZLE
    /// or BBS_CAPTURE_THREE_LANES; any other stage blocks it. Unlike the tactics check, this list
    /// includes the general building tutorials and omits TT_GENERAL_RETIRE_AND_DELETE.
    /// </summary>
    public bool TutorialAllowCloseCommandsWindow(bool bAdvanceOnAllow)
    {
        //if all tuts completed, we do not want to do any of this
        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] {
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE, TutorialManager.TutorialType.TT_IG_AEGIS, TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_ORK_GRETCHIN, TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_COMBINE, TutorialManager.TutorialType.TT_ORK_GRENADE }))
        {
            var basicBuildingStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
            if (basicBuildingStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE) != -1)
            {
                if (bAdvanceOnAllow)
                    TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_CLOSE);
                return true;
            }
            else if( basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_DA_CALL_BIKE ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_ORK_CALL_FRAZZLE ) != -1 ||
                basicBuildingStages.IndexOf( TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES ) != -1 )
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Closing stops at the tutorial check before anything else, so a blocked close also leaves the
    /// game paused.
    /// </summary>
    public void DA_CloseCommandsWindow(GameObject trigger)
    {
        if (!TutorialAllowCloseCommandsWindow(true))
            return;

        if (DA_PanelTacticsMenuCommands != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(DA_PanelTacticsMenuCommands, false);
        }
        else
        {
            DebugOut.LogError("Could not find Commands Window!");
        }
    }


    /// <summary>
    /// Follows the DA_OpenTacticsWindow flow with the IG_ panels. The card branch is selected by a
    /// BuildingCardGenerator component, and the panel's PanelTacticsScriptIG is activated with the
    /// trigger's BuildingCardGeneratorIG.
    /// </summary>
    public void IG_OpenTacticsWindow(GameObject trigger)
    {
        // this detects based upon which script is attached to the object trigger.
        if (trigger.GetComponent<BuildingCardGenerator>() != null)
        {
            if (IG_PanelTacticsMenu != null)
            {
                if (NGUITools.GetActive(IG_PanelTacticsMenu))
                    return;

                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(IG_PanelTacticsMenu, true);
                PanelTacticsScriptIG p_tm = IG_PanelTacticsMenu.GetComponent<PanelTacticsScriptIG>();
                if (p_tm != null)
                {
                    p_tm.Activate(trigger.GetComponent<BuildingCardGeneratorIG>());
                }
            }
        }
        else if (trigger.GetComponent<Building>() != null)
        {
            if (IG_PanelResourceTacticsMenu != null)
            {
                if (NGUITools.GetActive(IG_PanelResourceTacticsMenu))
                    return;

                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(IG_PanelResourceTacticsMenu, true);
                PanelResourceTacticsScript p_tm = IG_PanelResourceTacticsMenu.GetComponent<PanelResourceTacticsScript>();
                if (p_tm != null)
                {
                    p_tm.Activate(trigger.GetComponent<Building>());
                }
            }
        }
    }

    /// <summary>
    /// Follows the DA_OpenTacticsWindow flow with the O_ panels and BuildingCardGeneratorO
    /// triggers.
    /// </summary>
    public void O_OpenTacticsWindow(GameObject trigger)
    {
        // this detects based upon which script is attached to the object trigger.
        if (trigger.GetComponent<BuildingCardGeneratorO>() != null)
        {
            if (O_PanelTacticsMenu != null)
            {
                if (NGUITools.GetActive(O_PanelTacticsMenu))
                    return;

                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(O_PanelTacticsMenu, true);
                PanelTacticsScriptO p_tm = O_PanelTacticsMenu.GetComponent<PanelTacticsScriptO>();
                if (p_tm != null)
                {
                    p_tm.Activate(trigger.GetComponent<BuildingCardGeneratorO>());
                }
            }
        }
        else if (trigger.GetComponent<Building>() != null)
        {
            if (O_PanelResourceTacticsMenu != null)
            {
                if (NGUITools.GetActive(O_PanelResourceTacticsMenu))
                    return;

                ControllerBattlefield.Instance.SetPauseGame(true, false);
                NGUITools.SetActive(O_PanelResourceTacticsMenu, true);
                PanelResourceTacticsScript p_tm = O_PanelResourceTacticsMenu.GetComponent<PanelResourceTacticsScript>();
                if (p_tm != null)
                {
                    p_tm.Activate(trigger.GetComponent<Building>());
                }
            }
        }
    }

    /// <summary>
    /// Same as DA_CloseTacticsWindow for the IG_ panels: one call closes both tactics panels.
    /// </summary>
    public void IG_CloseTacticsWindow(GameObject Trigger)
    {
        if (!TutorialAllowCloseTacticsWindow( true ))
        	return;

        if(IG_PanelTacticsMenu != null)
        {
             ControllerBattlefield.Instance.SetPauseGame(false, false);
             NGUITools.SetActive(IG_PanelTacticsMenu, false);
        }
        else
        {
           DebugOut.LogError("Could not find Tactics Window!");
        }

        if (IG_PanelResourceTacticsMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(IG_PanelResourceTacticsMenu, false);
        }
        else
        {
           DebugOut.LogError("Could not find Resource Tactics Window!");
        }
    }

    /// <summary>
    /// Same as DA_CloseTacticsWindow for the O_ panels: one call closes both tactics panels.
    /// </summary>
    public void O_CloseTacticsWindow(GameObject Trigger)
    {
        if (!TutorialAllowCloseTacticsWindow( true ))
        	return;

        if(O_PanelTacticsMenu != null)
        {
             ControllerBattlefield.Instance.SetPauseGame(false, false);
             NGUITools.SetActive(O_PanelTacticsMenu, false);
        }
        else
        {
           DebugOut.LogError("Could not find Tactics Window!");
        }

        if (O_PanelResourceTacticsMenu != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(O_PanelResourceTacticsMenu, false);
        }
        else
        {
           DebugOut.LogError("Could not find Resource Tactics Window!");
        }
    }

    /// <summary>
    /// Same guard, pause and Activate steps as DA_OpenCommandsWindow, applied to
    /// IG_PanelTacticsMenuCommands.
    /// </summary>
    public void IG_OpenCommandsWindow(GameObject trigger)
    {
        if (IG_PanelTacticsMenuCommands != null)
        {
            if (NGUITools.GetActive(IG_PanelTacticsMenuCommands))
                return;

            ControllerBattlefield.Instance.SetPauseGame(true, false);
            NGUITools.SetActive(IG_PanelTacticsMenuCommands, true);
            PanelCommandsScript p_cs = IG_PanelTacticsMenuCommands.GetComponent<PanelCommandsScript>();
            if (p_cs != null)
            {
                p_cs.Activate();
            }
        }
    }

    /// <summary>
    /// Same guard, pause and Activate steps as DA_OpenCommandsWindow, applied to
    /// O_PanelTacticsMenuCommands.
    /// </summary>
    public void O_OpenCommandsWindow(GameObject trigger)
    {
        if (O_PanelTacticsMenuCommands != null)
        {
            if (NGUITools.GetActive(O_PanelTacticsMenuCommands))
                return;

            ControllerBattlefield.Instance.SetPauseGame(true, false);
            NGUITools.SetActive(O_PanelTacticsMenuCommands, true);
            PanelCommandsScript p_cs = O_PanelTacticsMenuCommands.GetComponent<PanelCommandsScript>();
            if (p_cs != null)
            {
                p_cs.Activate();
            }
        }
    }

    /// <summary>
    /// Same tutorial-gated close as DA_CloseCommandsWindow, applied to the IG_ commands panel.
    /// </summary>
    public void IG_CloseCommandsWindow(GameObject trigger)
    {
        if (!TutorialAllowCloseCommandsWindow(true))
            return;

        if (IG_PanelTacticsMenuCommands != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(IG_PanelTacticsMenuCommands, false);
        }
        else
        {
           DebugOut.LogError("Could not find Commands Window!");
        }
    }


    /// <summary>
    /// Same tutorial-gated close as DA_CloseCommandsWindow, applied to the O_ commands panel.
    /// </summary>
    public void O_CloseCommandsWindow(GameObject trigger)
    {
        if (!TutorialAllowCloseCommandsWindow(true))
            return;

        if (O_PanelTacticsMenuCommands != null)
        {
            ControllerBattlefield.Instance.SetPauseGame(false, false);
            NGUITools.SetActive(O_PanelTacticsMenuCommands, false);
        }
        else
        {
            DebugOut.LogError("Could not find Commands Window!");
        }
    }

	#region Results Screen
	/// <summary>
	/// Turn off the results window 
	/// </summary>
	public void CloseResultsScreen()
	{
		// Hides the results panel and unpauses with true as the second argument to SetPauseGame.
		// When the panel is unassigned, nothing happens, including the unpause.
		if (PanelResultsScreen != null)
		{
			NGUITools.SetActive(PanelResultsScreen, false);
			ControllerBattlefield.Instance.SetPauseGame(false, true);
		}
	}
	
	
	/// <summary>
	/// is the results screen active?
	/// </summary>
	/// <returns></returns>
	public bool ResultsActive()
	{
		// Reports whether the results panel object itself is active, using activeSelf.
		return PanelResultsScreen.activeSelf;
	}
	
	
	/// <summary>
	/// turns on the results screen
	/// </summary>
	public void OpenResultsScreen(bool bVictory, int kills, int losses, int time, int lanesLost)
	{
        // The pause and commands buttons are disabled before the panel opens so that neither can
        // be used over the results. Neither is re-enabled in this method.
        Analytics.Instance.TrackScreenView("Results screen");

		UIButton uibPause = PanelPauseButton.GetComponent<UIButton>();
        UIButton uibCommands = PanelCommandButton.GetComponent<UIButton>();

        if (uibPause != null)
        {
            uibPause.isEnabled = false;
        }

        if (uibCommands != null)
        {
            uibCommands.isEnabled = false;
        }
		
		if (PanelResultsScreen != null)
		{
			NGUITools.SetActive(PanelResultsScreen, true);
			PanelResultsMenuScript p_rm = PanelResultsScreen.GetComponent<PanelResultsMenuScript>();
			if (p_rm != null)
			{
				int totalXPToBeEarned = 0;
				int totalBadgesToBeEarned = 0;
	            // lastLevelCompleted is recorded, and the level state is captured before any
	            // SetCurrentLevelState call, so every badge check below compares against the state
	            // from before the match rather than a state upgraded earlier in this method.
	            PlayerData playerData = Game.Instance.activePlayerProfile;
	            playerData.lastLevelCompleted = playerData.currentLevel;
	            Level.LevelState preResultsLevelState = playerData.faction.CurrentLevelState();
	
	            // A special victory means winning with zero lanes lost. For example, a win with 1
	            // lane lost is a plain victory.
	            bool bSpecialVictory = ( bVictory && lanesLost == 0 ) ? true : false;
				
				// In single player, a badge counts only when the saved level state shows it has
				// not been earned yet. For example, from LEVEL_AVAILABLE a win with no lanes lost
				// gives 250 + 250 + 125 = 625 XP and 3 badges, and the state ends at LEVEL_GOLD.
				// From LEVEL_BRONZE, a win with lanes lost gives 250 XP, 1 badge and LEVEL_SILVER.
				if (Game.Instance.isSinglePlayer == true)
				{
					//First Strike is Earned if the player has not played that level before
					if (preResultsLevelState == Level.LevelState.LEVEL_AVAILABLE)
					{
						totalBadgesToBeEarned++;
						totalXPToBeEarned += 250;
	                    playerData.faction.SetCurrentLevelState(Level.LevelState.LEVEL_BRONZE);
	                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_FIRST_STRIKE, PanelResultsMenuScript.BadgeStatus.BS_JUST_EARNED);
	                }
	                else
	                {
	                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_FIRST_STRIKE, PanelResultsMenuScript.BadgeStatus.BS_ALREADY_EARNED);
	                }
					
					// bhasBeenCompleted is true when the pre-match state is LEVEL_AVAILABLE or
					// LEVEL_BRONZE, which are the states in which the victory badge can still be
					// earned here.
					bool bhasBeenCompleted =
												(preResultsLevelState == Level.LevelState.LEVEL_AVAILABLE ||
					                        	preResultsLevelState == Level.LevelState.LEVEL_BRONZE) ? true : false;
					
					//If Victory 
					if ( bVictory )
					{
						//If victory completes the mission
						if ( bhasBeenCompleted )
						{
							totalBadgesToBeEarned++;
							totalXPToBeEarned += 250;
		                    playerData.faction.SetCurrentLevelState(Level.LevelState.LEVEL_SILVER);
		                    // After a win that earns the victory badge, the faction's current
		                    // level is set to the ID of the level just played.
		                    playerData.faction.SetCurrentLevel(playerData.lastLevelCompleted.ID);
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_VICTORY, PanelResultsMenuScript.BadgeStatus.BS_JUST_EARNED);
						}
		                    else
		                    {
		                        p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_VICTORY, PanelResultsMenuScript.BadgeStatus.BS_ALREADY_EARNED);
		                    }
					}
					else
					{
						// On a defeat, the victory badge is shown as failed if it was still
						// earnable, and as already earned otherwise.
						if ( bhasBeenCompleted )
						{
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_VICTORY, PanelResultsMenuScript.BadgeStatus.BS_FAILED_TO_EARN);
		                }
		                else
		                {
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_VICTORY, PanelResultsMenuScript.BadgeStatus.BS_ALREADY_EARNED);
		                }
					}
					
					if ( bSpecialVictory )
					{
						// Any pre-match state other than LEVEL_GOLD lets the special badge be
						// earned, including a level never played before. Because this branch runs
						// last, the state ends at LEVEL_GOLD.
						if (preResultsLevelState != Level.LevelState.LEVEL_GOLD)
						{
							totalBadgesToBeEarned++;
							totalXPToBeEarned += 125;
		                    playerData.faction.SetCurrentLevelState(Level.LevelState.LEVEL_GOLD);
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_SPECIAL, PanelResultsMenuScript.BadgeStatus.BS_JUST_EARNED);
		                }
		                else
		                {
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_SPECIAL, PanelResultsMenuScript.BadgeStatus.BS_ALREADY_EARNED);
		                }
					}
					else
					{
						if (preResultsLevelState != Level.LevelState.LEVEL_GOLD)
						{
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_SPECIAL, PanelResultsMenuScript.BadgeStatus.BS_FAILED_TO_EARN);
		                }
		                else
		                {
		                    p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_SPECIAL, PanelResultsMenuScript.BadgeStatus.BS_ALREADY_EARNED);
		                }
					}
				}
				else
				{
					// In multiplayer there is no saved level state: first strike is always just
					// earned at 250 XP, victory adds 250 and a special victory adds 125. For
					// example, a win with no lanes lost gives 3 badges and 625 XP.
					totalBadgesToBeEarned++;
					totalXPToBeEarned += 250;
					p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_FIRST_STRIKE, PanelResultsMenuScript.BadgeStatus.BS_JUST_EARNED);
					
					if (bVictory)
					{
						totalBadgesToBeEarned++;
						totalXPToBeEarned += 250;
		                p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_VICTORY, PanelResultsMenuScript.BadgeStatus.BS_JUST_EARNED);
					}
					else
					{
		                p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_VICTORY, PanelResultsMenuScript.BadgeStatus.BS_FAILED_TO_EARN);
					}
					
					
					
					if (bSpecialVictory)
					{
						totalBadgesToBeEarned++;
						totalXPToBeEarned += 125;
		                p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_SPECIAL, PanelResultsMenuScript.BadgeStatus.BS_JUST_EARNED);
					}
					else 
					{
		                p_rm.SetBadgeEarned(PanelResultsMenuScript.Badge.BDG_SPECIAL, PanelResultsMenuScript.BadgeStatus.BS_FAILED_TO_EARN);
					}
				}
				
				if ( bVictory )
				{
		            p_rm.SetResultsMessage(StringDB.Get("S_VICTORY"));
		        }
		        else
		        {
		            p_rm.SetResultsMessage(StringDB.Get("S_DEFEAT"));
		        }
				
				// The booster multiplier is applied and rounded up. For example, 625 × 1.5 =
				// 937.5, which becomes 938.
				float mod = Game.XPBOOSTER.GetCurrentMultiplier();
				
				totalXPToBeEarned = (int)Mathf.Ceil( totalXPToBeEarned * mod );
				
				// The current and next level thresholds and the current XP are read before the
				// award, so the results panel receives the values from before the match.
				int currentLevel_XPTot = playerData.GetNextLevelXP( playerData.experienceLevel - 1 );
	            int nextLevel_XPTot = playerData.GetNextLevelXP(playerData.experienceLevel);
	
	            int currentCampaignXP = playerData.experience;
	            //This should always be like this since it will have been set to something else before the results screen is brought up
	            int currentLevel = playerData.experienceLevel;
				
				//Make sure we have a good amount of XP if the user is new to multiplayer and playing his first match
				
				if ( currentCampaignXP + ( totalXPToBeEarned ) < 1000 && Game.Instance.isSinglePlayer == false )
				{
					// In multiplayer, when existing XP plus this match's boosted total stays under
					// 1000, 950 more is added after the booster. For example, 0 existing XP with
					// 625 earned becomes 1575.
					totalXPToBeEarned += 950;
				}
				
				// AwardXPAndFP returns the XP actually granted. That figure is passed to the
				// results panel alongside the requested total.
				int actualXPToBeEarned = playerData.AwardXPAndFP(totalXPToBeEarned, totalBadgesToBeEarned);
				
				
				if( !Game.Instance.isSinglePlayer )
				{
					// In multiplayer, every faction template's DerivedFactionID is used to load a
					// multiplayer profile. Each loaded profile other than the current one whose
					// faction has the same FactionID receives the same XP total, including any 950
					// bonus, and the same badge count.
					for( int i = 0 ; i < FactionManager.Instance.GetFactionNo() ; ++i )
					{
						Faction newFaction = FactionManager.Instance.GetFactionTemplate(i);
						string key = newFaction.DerivedFactionID;
						
						MultiplayerPlayerData mult		= Game.Instance.fileController.MultiplayerProfileFromFaction( key );
						Faction factionFromProfile	= mult.faction;
						
						if( mult != Game.Instance.multiPlayerProfile && 
								factionFromProfile.FactionID.Equals(Game.Instance.multiPlayerProfile.faction.FactionID) )
						{
							mult.AwardXPAndFP( totalXPToBeEarned , totalBadgesToBeEarned );
						}
					}
				}
				
				// Init runs only after all the setters, so the panel has its stats, XP figures and
				// optional multiplier text before it starts.
				p_rm.SetInfo(time, kills, losses, bVictory);
				p_rm.SetXPMessage(currentLevel_XPTot, nextLevel_XPTot, currentCampaignXP, totalXPToBeEarned, actualXPToBeEarned, currentLevel);
				
				// The multiplier message appears only for a boost above 1, with the value
				// formatted without decimals. For example, 2.0 becomes "2".
				if( mod > 1.0f )
				{
					p_rm.SetXPMultiplierMsg( mod.ToString( "0" ) + StringDB.Get( "S_XP_MULTIPLIER" ) );
				}
				
					
				p_rm.Init();
				
				// The booster is told the match is complete only after its multiplier has been
				// read for this match.
				Game.XPBOOSTER.MatchCompleted();
			}
		}
	}
	
	public void RematchRequested()
	{
	    // The search includes inactive children, so the rematch state reaches the results script
	    // even while its object is disabled. The first script found is the one used.
	    PanelResultsMenuScript resultsScreen = PanelResultsScreen.GetComponentsInChildren<PanelResultsMenuScript>(true)[0];
		if (resultsScreen != null)
		{
		    resultsScreen.RematchRequested();
		}
	}
	
	public void RematchRecinded()
	{
	    // Forwards a rescinded rematch request to the same results script.
	    PanelResultsMenuScript resultsScreen = PanelResultsScreen.GetComponentsInChildren<PanelResultsMenuScript>(true)[0];
	    if (resultsScreen != null)
	    {
		    resultsScreen.RematchRecinded();
		}
	}
	
	public void RematchAccepted()
	{
	    // Forwards an accepted rematch to the same results script.
	    PanelResultsMenuScript resultsScreen = PanelResultsScreen.GetComponentsInChildren<PanelResultsMenuScript>(true)[0];
	    if (resultsScreen != null)
	    {
		    resultsScreen.RematchAccepted();
		}
	}
	
	public void RematchDeclined()
	{
	    // Forwards a declined rematch to the same results script.
	    PanelResultsMenuScript resultsScreen = PanelResultsScreen.GetComponentsInChildren<PanelResultsMenuScript>(true)[0];
	    if (resultsScreen != null)
	    {
		    resultsScreen.RematchDeclined();
		}
	}
	
	public void OpponentLeftFromResultsScreen()
	{
	    // Forwards the opponent's departure to the results script, found with the same
	    // inactive-inclusive search.
	    PanelResultsMenuScript resultsScreen = PanelResultsScreen.GetComponentsInChildren<PanelResultsMenuScript>(true)[0];
	    if (resultsScreen != null)
	    {
		    resultsScreen.OpponentLeftFromResultsScreen();
		}
	}
	
	#endregion
	
	#region Credits
	public void ActivateCredits()
	{
        // The panel is activated before Init, so the credits start on a visible object.
        NGUITools.SetActive(creditsPanel.gameObject, true);
        creditsPanel.Init();
	}
	#endregion
	
	#region Abilities
	/// <summary>
	/// Opens the faction's ability panel only for a non-null unit whose bHasAbilities is true.
	/// Units without abilities leave the panel closed.
	/// </summary>
	public void ActivateAbilitiesInterface(Unit u)
	{
	    if (PanelAbilities != null)
	    {
	        if (u != null)
	        {
				if( u.bHasAbilities == true )
				{
				    NGUITools.SetActive(PanelAbilities, true);
	            	PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
	            	if (pai != null)
	            	{
	           		    pai.Activate(u);
	            	}
            	}
            }
    	}
	}
	
	/// <summary>
	/// Acts only while the ability panel is visible. It fires the left ability, then hides the
	/// panel, so a second call before reopening does nothing.
	/// </summary>
	public void ActivateAbilityLeft()
	{
	    if (PanelAbilities != null)
	    {
	        if (PanelAbilities.activeSelf)
	        {
	            PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
	            if (pai != null)
	            {
	                pai.ActivateAbilityLeft();
	            }
	
	            NGUITools.SetActive(PanelAbilities, false);
	        }
	    }
    }
	
	
	/// <summary>
	/// Same as ActivateAbilityLeft, for the down ability.
	/// </summary>
	public void ActivateAbilityDown()
	{ 
	    if (PanelAbilities != null)
	    {
	        if (PanelAbilities.activeSelf)
	        {
	            PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
	            if (pai != null)
	            {
	                pai.ActivateAbilityDown();
	            }
	
	            NGUITools.SetActive(PanelAbilities, false);
	        }
	    }
	}
	
	/// <summary>
	/// Same as ActivateAbilityLeft, for the right ability.
	/// </summary>
	public void ActivateAbilityRight()
	{ 
	    if (PanelAbilities != null)
	    {
	        if (PanelAbilities.activeSelf)
	        {
	            PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
	            if (pai != null)
	            {
	                pai.ActivateAbilityRight();
	            }
	
	            NGUITools.SetActive(PanelAbilities, false);
	        }
	    }
	}
	
	/// <summary>
	/// Same as ActivateAbilityLeft, for the up ability.
	/// </summary>
	public void ActivateAbilityUp()
	{ 
	    if (PanelAbilities != null)
	    {
	        if (PanelAbilities.activeSelf)
	        {
	            PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
	            if (pai != null)
	            {
	                pai.ActivateAbilityUp();
	            }

	            NGUITools.SetActive(PanelAbilities, false);
	        }
	    }
	}
	
	
	/// <summary>
	/// Disables the ability buttons but leaves the panel visible, and only while it is showing.
	/// </summary>
	public void DisableAbilitiesButtons()
	{
	    if (PanelAbilities != null)
	    {
	        if (PanelAbilities.activeSelf)
	        {
	            PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
	            if (pai != null)
	            {
	                pai.DisableAbilitiesButtons();
	            }
		    }
		}
	}
	
	/// <summary>
	/// Cursor positions are forwarded only while the panel is visible, so movement while the panel
	/// is closed is dropped.
	/// </summary>
	public void UpdateAbilitiesCursor(Vector2 newPos)
	{
		if (PanelAbilities != null)
		{
			if (PanelAbilities.activeSelf)
			{
				PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
				if (pai != null)
				{
					pai.SetCursor( newPos );
				}
		    }
		}
	}
	
	public void MakeAbilitiesFullyOpaque()
	{
		if (PanelAbilities != null)
		{
			if (PanelAbilities.activeSelf)
			{
				PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
				if (pai != null)
				{
					pai.MakeAbilitiesFullyOpaque();
				}
			}
		}
	}
	
	/// <summary>
	/// Calls CheckInputType on the panel before hiding it. CloseAbilitiesInterfaceWithoutActivating
	/// hides the panel without that call.
	/// </summary>
	public void CloseAbilitiesInterface()
	{
		if (PanelAbilities != null)
		{
			if (PanelAbilities.activeSelf)
			{
				PanelAbilitiesInterface pai = PanelAbilities.GetComponent<PanelAbilitiesInterface>();
				if (pai != null)
				{
					pai.CheckInputType();
				}
				NGUITools.SetActive(PanelAbilities, false); 
		    }
		}
	}
    /// <summary>
    /// Reports false when the panel is unassigned, so callers need no null check.
    /// </summary>
    public bool IsHelpDeployableActive()
    {
        if (PanelHelpDeployable != null)
            return PanelHelpDeployable.activeSelf;
        return false;
    }

    #endregion
	
	#region Close Abilities without activating
	/// <summary>
	/// Only hides the visible panel, skipping the panel script's input check.
	/// </summary>
	public void CloseAbilitiesInterfaceWithoutActivating()
	{
	    if (PanelAbilities != null)
	    {
	        if (PanelAbilities.activeSelf)
	        {
	            NGUITools.SetActive(PanelAbilities, false);
	        }
	    }
	}
	#endregion
	
	#region Update UI stuff
	/// <summary>
	/// Help panels are never shown for AI players. Every help panel is closed first, so only one
	/// help panel is visible at a time.
	/// </summary>
	public void ActivateHelpDeployable(PlayerData player)
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
		//Turn off all Help Windows
		CloseHelpPanels(player);
		
		if (PanelHelpDeployable != null)
		{
		    NGUITools.SetActive(PanelHelpDeployable, true);
		}
		else
		{
		   DebugOut.LogError("Could not find Deployable Help Window!");
		}
	}
	
	
	/// <summary>
	/// The text goes to the panel's PanelHelpTextScript after the panel is activated.
	/// </summary>
	public void ActivateHelpText(PlayerData player, string text)
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
        //Turn off all Help Windows
        CloseHelpPanels(player);

        if (PanelHelpText != null)
        {
            NGUITools.SetActive(PanelHelpText, true);
            PanelHelpTextScript phts = PanelHelpText.GetComponent<PanelHelpTextScript>();
            phts.Activate(text);
        }
        else
        {
            DebugOut.LogError("Could not find Text Help Window!");
        }
	}
	
		public void ActivateHelpBuild(PlayerData player)
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
        //Turn off all Help Windows
        CloseHelpPanels(player);

        if (PanelHelpBuild != null)
        {
            NGUITools.SetActive(PanelHelpBuild, true);
        }
        else
        {
            DebugOut.LogError("Could not find Deployable Help Window!");
        }
	}

    /// <summary>
    /// The player argument decides whether anything happens and which help panels are cleared,
    /// while targetPlayer and the filter are what the unit-select panel is activated with.
    /// </summary>
    public void ActivateHelpUnitSelect(PlayerData player,  PlayerData targetPlayer, PanelHelpUnitSelect.UnitFilter filter)
    {
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
        //Turn off all Help Windows
        CloseHelpPanels(player);

        if (PanelHelpUnitSelect != null)
        {
            NGUITools.SetActive(PanelHelpUnitSelect, true);
            PanelHelpUnitSelect pushs = PanelHelpUnitSelect.GetComponent<PanelHelpUnitSelect>();
            if (pushs != null)
            {
                pushs.Activate(targetPlayer, filter);
            }
        }
        else
        {
            DebugOut.LogError("Could not find Deployable Help Window!");
        }
    }
	
	/// <summary>
	/// Returns immediately for AI players. Each deactivate helper also repeats that check, and each
	/// helper logs an error when its panel is unassigned.
	/// </summary>
	public void CloseHelpPanels( PlayerData player )
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
        DeactivateHelpDeployable(player);
        DeactivateHelpText(player);
        DeactivateHelpBuild(player);
		DeactivateHelpUnitSelect(player);
	}
	
	/// <summary>
	/// Hides the deployable help panel for non-AI players.
	/// </summary>
	void DeactivateHelpDeployable(PlayerData player)
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
		if (PanelHelpDeployable != null)
		{
		    NGUITools.SetActive(PanelHelpDeployable, false);
		}
		else
		{
		   DebugOut.LogError("Could not find Deployable Help Window!");
		}
	}
	/// <summary>
	/// Hides the text help panel for non-AI players.
	/// </summary>
	void DeactivateHelpText(PlayerData player)
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
		if (PanelHelpText != null)
		{
		    NGUITools.SetActive(PanelHelpText, false);
		}
		else
		{
		   DebugOut.LogError("Could not find Text Help Window!");
		}
	}
		/// <summary>
		/// Hides the build help panel for non-AI players.
		/// </summary>
		void DeactivateHelpBuild(PlayerData player)
	{
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
		if (PanelHelpBuild != null)
		{
		    NGUITools.SetActive(PanelHelpBuild, false);
		}
		else
		{
		   DebugOut.LogError("Could not find Text Help Window!");
		}
	}

    /// <summary>
    /// Hides the unit-select help panel for non-AI players.
    /// </summary>
    void DeactivateHelpUnitSelect(PlayerData player)
    {
		if( player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI )	return;
        if (PanelHelpUnitSelect != null)
        {
            NGUITools.SetActive(PanelHelpUnitSelect, false);
        }
        else
        {
            DebugOut.LogError("Could not find Text Help Window!");
        }
    }

	#endregion
	
	#region Controller Messages
	/// <summary>
	/// Forwards to the ControllerMessages component cached in Start.
	/// </summary>
	public void DisplayMessage( ControllerMessages.BattleMessageType type )
	{
		controllerMessages.DisplayMessage( type );
	}
	
	/// <summary>
	/// Same forwarding, with a value passed along to the message.
	/// </summary>
	public void DisplayMessage( ControllerMessages.BattleMessageType type , string val)
	{
		controllerMessages.DisplayMessage( type , val);
	}
	#endregion

    /// <summary>
    /// The commands button is set to a grey default color and to the opposite of the pause flag. A
    /// non-AI Ork active player who owns a BuildingWeirdboyTower gets the button enabled even while
    /// paused. For example, an Ork with a tower, paused, goes false then true. Any other active
    /// player has the component's enabled flag set to true.
    /// </summary>
    public void SetGamePaused(bool paused)
    {
        //Enable/Disable the commands button
        UIButton commands = PanelCommandButton.GetComponent<UIButton>();
        commands.defaultColor = new Color( 0.5f, 0.5f, 0.5f );
        if (commands != null)
        {
            commands.isEnabled = !paused;
			
			bool hasWeirdboyTower = false;
			if (ControllerBattlefield.Instance.activePlayer.playerType != PlayerData.PLAYER_TYPE.PLAYER_AI && ControllerBattlefield.Instance.activePlayer.faction.FactionID.Equals("Orks"))
			{
                if (ControllerBattlefield.Instance.activePlayer.buildings != null)
                {
                    foreach (Building building in ControllerBattlefield.Instance.activePlayer.buildings)
                    {
                        if (building is BuildingWeirdboyTower)
                        {
                            hasWeirdboyTower = true;
                        }
                    }
                    if (hasWeirdboyTower)
                    {
                        commands.isEnabled = true;
                    }
                }
			}
			else
			{
				commands.enabled = true;
			}
			
        }


        // Each collider listed in disableWhenPausedObjects is switched off while paused and back
        // on when unpaused.
        foreach(BoxCollider bc in disableWhenPausedObjects)
        {
            bc.enabled = !paused;
        }
        

    }

    #endregion

}
