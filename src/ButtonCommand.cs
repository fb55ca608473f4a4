/*
 * Drives one in-battle command button. It binds to a Command from the owner's faction, shows its
 * time and cost, enables itself only while the command is ready and affordable, and carries out
 * the command when used. Init runs first and registers the button in a static list, which
 * GetBtnCommand searches by command ID. A press goes through OnSelectCommand, which checks
 * tutorial stages and then either runs an untargeted command at once or makes this button the
 * battlefield's active command. Activate, given a lane or unit, runs a targeted command and
 * deducts its cost. The player property is set during selection and is read by Activate,
 * GetOrientation and GetSection.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonCommand : MonoBehaviour 
{
	
	//------
	// Static
	private static List<ButtonCommand> s_btnCommands = new List<ButtonCommand>();
	
	//------
	// Public
	public string CommandID;
	public UILabel m_timeLabel;
	public UILabel m_priceLabel;
	public UILabel m_priceLabelPrimaryResource;
	public UISprite m_led;
	public UISprite m_ledOn;
	
	//------
	// Private		
	private Command commandRef;
	private UIButton m_button;
	private UISlider m_progressBar;
	private UISlicedSprite m_buttonImage;
	public GameObject windowToClose;

	/// <summary>
	/// Base sprite name captured in Awake; the disabled look is this name plus "_disabled".
	/// </summary>
	private string m_textureName;

	public PlayerData player { get; private set; } 
    

	//------
	public void Awake()
	{
		m_button = GetComponent<UIButton>();
		m_progressBar = GetComponentInChildren<UISlider>();
		m_buttonImage = GetComponentInChildren<UISlicedSprite>();

		// Awake requires a UISlicedSprite child, since its sprite name is read without a null
		// check.
		m_textureName = m_buttonImage.spriteName;
	}


	//------
	private void RegisterButtonCommand()
	{
		// Init can run more than once on the same button; this keeps the button listed only once.
		if(s_btnCommands.Exists(btnCmd => btnCmd == this))
			return;

		s_btnCommands.Add(this);
	}

	//------
	private void UnregisterButtonCommand()
	{
		s_btnCommands.Remove(this);	
	}

	//------
	private void OnDestroy()
	{
		// Removing the button here keeps GetBtnCommand from returning destroyed buttons.
		UnregisterButtonCommand();	
	}

	//------
	//------
	public void Init(PlayerData owner)
	{
		// A button whose command is missing from the faction, or fails HasDLC for the owner, is
		// destroyed below instead of registered.
		commandRef = owner.faction.GetCommand(CommandID);
		
		// check if the command exits
		if(commandRef != null && commandRef.HasDLC(owner))
		{
			RegisterButtonCommand();

			//link the led if any
			if(m_led != null && owner.playerType != PlayerData.PLAYER_TYPE.PLAYER_AI){
				// Buttons owned by the AI never link the LED.
				commandRef.LinkLed(m_led, m_ledOn);
			}


			// if applicable disable the button
			if(m_button != null)
				m_button.enabled = false;

			// The button starts disabled and shows its disabled sprite; Update switches both once
			// the command becomes usable.
			if(m_buttonImage != null)
				m_buttonImage.spriteName = m_textureName + "_disabled";

			//update the command's UI texts
			if(m_timeLabel != null)
				m_timeLabel.text = commandRef.baseTime.ToString()+StringDB.Get("S_TIME_SHORT_SECONDS");
			
			if(m_priceLabel != null)
				m_priceLabel.text = commandRef.baseCost.ToString();

			// Only two commands fill this label, matching the gold that Activate charges.
			// Ghazghkull shows baseCost, and Dreadnought shows twice baseCost, so a baseCost of 50
			// shows 100.
			if(m_priceLabelPrimaryResource != null)
		    {
                if (CommandID == "O_CMD_Ghazghkull")
                {
                    m_priceLabelPrimaryResource.text = commandRef.baseCost.ToString();
                }
                if (CommandID == "DA_CMD_Dreadnought")
                {
                    m_priceLabelPrimaryResource.text = (2 * commandRef.baseCost).ToString();
                }
		    }
		}
		else
		{
			// if the commands wasn't found, delete this gameobject
			Destroy(gameObject);
		}
	}


	//------
	private void Start()
	{
	}

    //------
    public void SynchCommandRefForAI()
    {
        commandRef = ControllerBattlefield.Instance.GetAI().faction.GetCommand(CommandID);
    }

	//------
	private void Update()
	{
		// Until the command is in the available state, this returns before touching the button, so
		// the button and sprite keep whatever state they last had.
		if(commandRef == null)
			return;
		
		if(commandRef.currentState != Command.CommandState.COMMAND_AVAILABLE)
			return;
		
		m_button.enabled = false;
			
		// The button is enabled only when the cooldown is exactly zero and the active player can
		// pay. These checks mirror the charges in Activate. Ghazghkull and Librarian need gold.
		// Dreadnought needs twice baseCost in gold plus baseCost in command resource. All others
		// need command resource.
		if(commandRef.currentTime == 0.0f)
		{
			if (CommandID == "O_CMD_Ghazghkull")
			{
				if (ControllerBattlefield.Instance.activePlayer.resource_gold >= commandRef.baseCost)
					m_button.enabled = true;
			}
            else if (CommandID == "DA_CMD_Dreadnought")
            {
                if (ControllerBattlefield.Instance.activePlayer.resource_gold >= 2 * commandRef.baseCost &&
                    ControllerBattlefield.Instance.activePlayer.resource_command >= commandRef.baseCost)
                    m_button.enabled = true;
            }
            else if (CommandID == "DA_CMD_Librarian")
            {
                if (ControllerBattlefield.Instance.activePlayer.resource_gold >= commandRef.baseCost)
                    m_button.enabled = true;
            }
			else
			{
				if (ControllerBattlefield.Instance.activePlayer.resource_command >= commandRef.baseCost)
					m_button.enabled = true;
			}
		}
		
		// The bar fills as the cooldown runs down. With baseTime 30 and currentTime 10 it shows 1
		// - 10/30, about 0.67.
		if(m_progressBar != null)
			m_progressBar.sliderValue = 1.0f - commandRef.currentTime / commandRef.baseTime;
	
		if(m_button.enabled)
			m_buttonImage.spriteName = m_textureName;
		else
			m_buttonImage.spriteName = m_textureName + "_disabled";

	}

	//------
	public void SelectCommandAsAI()
	{
		SelectCommandInternal(true);
	}


	//------
	private void SelectCommandInternal(bool bAsAI)
	{
        // The DA build window is closed on every selection, even when no command is bound.
        ControllerBattlefield.Instance.interfaceController.DisableDABuildWindow();
		
		if(commandRef == null)
			return;

		// Sets player, which Activate, GetOrientation and GetSection read later; an AI selection
		// uses the AI player instead of the active one.
		if(bAsAI)
			player = ControllerBattlefield.Instance.GetAI();
		else
			player = ControllerBattlefield.Instance.activePlayer;

		switch(CommandID)
		{
		// These five commands take effect at once with no target, and they pay their cost from the
		// command resource here.
		case "O_CMD_Waaagh":
			ControllerCommand.Instance.Waaagh(player);
			commandRef.Use();
			ControllerBattlefield.Instance.DeselectActiveCommand();
            player.AddCommand( -commandRef.baseCost);
			break;
		case "O_CMD_Prophet":
			ControllerCommand.Instance.Prophet(player);
			commandRef.Use();
			ControllerBattlefield.Instance.DeselectActiveCommand();
            player.AddCommand( -commandRef.baseCost);
            AudioController.PlayEvent("WEA_ORK_WAAAGH_SMALL");
			break;
		case "IG_CMD_HumanWave":
			ControllerCommand.Instance.HumanWave(player);
			commandRef.Use();
			ControllerBattlefield.Instance.DeselectActiveCommand();
            player.AddCommand(-commandRef.baseCost);
			break;
		case "IG_CMD_DeathstrikeMissile":
			ControllerCommand.Instance.DeathstrikeMissile(player);
			commandRef.Use();
			ControllerBattlefield.Instance.DeselectActiveCommand();
            player.AddCommand(-commandRef.baseCost);
			break;
		case "IG_CMD_SignOfTheEmperor":
			ControllerCommand.Instance.SignOfTheEmperor(player);
			commandRef.Use();
			ControllerBattlefield.Instance.DeselectActiveCommand();
            player.AddCommand(-commandRef.baseCost);
            AudioController.PlayEvent("WEA_IG_SIGNOFTHEEMPEROR");
			break;
		default:
			// Every other command needs a target. A human selection makes this button the
			// battlefield's active command; an AI selection does nothing here.
			if(!bAsAI)
				ControllerBattlefield.Instance.ActivateCommand(this);
			break;
		}

		// Ghazghkull closes the tactics window and all other commands close the commands window;
		// AI selection closes neither.
		if(!bAsAI)
		{
			if(commandRef.ID == "O_CMD_Ghazghkull")
			{
				ControllerBattlefield.Instance.CloseTacticsWindow(gameObject);
			}
			else
			{
				ControllerBattlefield.Instance.CloseCommandsWindow(gameObject);
			}
		}
	}


	//------
	private bool TutorialAllowCommands(bool bAdvanceOnAllow)
	{
		// When a listed tutorial is active, the first stage check below that matches decides the
		// result. The highlighted command is allowed, and its stage optionally advanced, while any
		// other command is refused. The capture-three-lanes stage allows every command. An active
		// tutorial with none of these stages refuses all commands. With no listed tutorial active,
		// every command is allowed.
		if(TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[] { 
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
			                                     						TutorialManager.TutorialType.TT_ORK_GRENADE})) {

			TutorialManager.BasicBuildingStages[] activeTutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			if(Radical.IndexOf(activeTutorialStages,
			                   TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BIKE) != -1) {
				
				if(commandRef.ID == "DA_CMD_Ravenwing")
				{
					if(bAdvanceOnAllow)
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_DA_HIGHLIGHT_COMMAND_BIKE);

					return true;
				}
			}
			else if(Radical.IndexOf(activeTutorialStages,
				                   TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE) != -1 ||
			        Radical.IndexOf(activeTutorialStages,
			        	TutorialManager.BasicBuildingStages.BBS_ORK_CALL_FRAZZLE) != -1) {
				
				// Either Frazzle stage allows Frazzle, but the stage advanced is always
				// BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE.
				if(commandRef.ID == "O_CMD_Frazzle")
				{
					if(bAdvanceOnAllow)
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_ORK_HIGHLIGHT_COMMAND_FRAZZLE);
					
					return true;
				}
			}
			else if(Radical.IndexOf(activeTutorialStages,
			                   TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_COMMAND_EMPEROR) != -1) {
				
				if(commandRef.ID == "IG_CMD_SignOfTheEmperor")
				{
					if(bAdvanceOnAllow)
						TutorialManager.S_Instance().AdvanceTutorialStage(TutorialManager.BasicBuildingStages.BBS_IG_HIGHLIGHT_COMMAND_EMPEROR);

					return true;
				}
			}
			else if(Radical.IndexOf(activeTutorialStages,
			                   TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1) {

				return true;
			}

			return false;
		}

		return true;
	}
	
	//------
	public void OnSelectCommand()
	{
		// Human press path: the button must have been enabled by Update and the tutorial must
		// allow it; allowing it may advance the tutorial stage.
		if(m_button.enabled && TutorialAllowCommands(true))
			SelectCommandInternal(false);
	}
	

	//------
    public void Activate<T>(T param)
    {
		// The type tests compare exact runtime types, so param must be non-null, and a subclass of
		// LaneScript or Unit matches neither branch. An ID not listed in the matching switch still
		// reaches the use and cost steps below.
		Analytics.Instance.TrackEvent(
			Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
			"Activated command",
			CommandID,
			0);

		if(param.GetType() == typeof(LaneScript))
		{
			switch(CommandID)
			{
			case "O_CMD_Ghazghkull":
				ControllerCommand.Instance.CallGhazghkull(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "DA_CMD_Belial":
				ControllerCommand.Instance.CallBelial(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "DA_CMD_Librarian":
				ControllerCommand.Instance.CallLibrarian(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "DA_CMD_Ravenwing":
				ControllerCommand.Instance.CallRavenwing(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "DA_CMD_Terminator":
				ControllerCommand.Instance.CallTerminator(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "DA_CMD_Dreadnought":
				ControllerCommand.Instance.CallDreadnought(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "DA_CMD_Tower":
				ControllerCommand.Instance.Tower(param as LaneScript, GetOrientation(), player);
				break;
			case "DA_CMD_StasisGrenade":
				ControllerCommand.Instance.StasisGrenade(param as LaneScript  , player);
				break;
			case "O_CMD_Zzap":
				ControllerCommand.Instance.Zzap(param as LaneScript, GetOrientation(), player);
				break;
			case "IG_CMD_LemanRuss":
				ControllerCommand.Instance.CallLemanRuss(param as LaneScript, GetSection(), commandRef.baseCost, GetOrientation(), player);
				break;
			case "IG_CMD_StormShard":
				ControllerCommand.Instance.CallStormShard(param as LaneScript, player);
				break;
			default:
				break;
			}
		}
		
		if(param.GetType() == typeof(Unit))
		{
			switch(CommandID)
			{
			case "DA_CMD_Teleport":
				ControllerCommand.Instance.Teleport(param as Unit);
				break;
			case "DA_CMD_ForTheEmperor":
				// The 1 per player requirement is handled in ControllerCommand
				// However, need to ensure this player doesn't already have a selected Unit
				if(ControllerBattlefield.Instance.m_target != null)
				{
					// Refusing here returns before Use and before the cost deduction, so the
					// player is not charged.
					ControllerBattlefield.Instance.DisplayMessage(ControllerMessages.BattleMessageType.BATTLE_MESSAGE_GENERIC, "S_TWO_FTLs");
					ControllerBattlefield.Instance.DeselectActiveCommand();
					return;
				}
				else				
					ControllerCommand.Instance.ForTheEmperor(param as Unit);
				break;
			case "O_CMD_Frazzle":
				ControllerCommand.Instance.Frazzle(param as Unit, player);
				break;
			case "O_CMD_SquigYa":
				ControllerCommand.Instance.SquigYa(param as Unit, GetOrientation(), player);
				break;
			case "O_CMD_Warpath":
				ControllerCommand.Instance.Warpath(param as Unit, player);
				break;
			default:
				break;
			}
		}		

		// A human use always consumes the command; an AI use consumes it only when the two
		// players' factions differ.
		if(player.playerType != PlayerData.PLAYER_TYPE.PLAYER_AI)
			commandRef.Use();

        else if (ControllerBattlefield.Instance.player1.faction.FactionID != ControllerBattlefield.Instance.player2.faction.FactionID)
            commandRef.Use();

		ControllerBattlefield.Instance.DeselectActiveCommand();
		
		// Ghazghkull and Librarian cost gold. Dreadnought costs baseCost in command resource and
		// twice baseCost in gold, so baseCost 50 takes 50 and 100. All others cost command
		// resource.
		if (commandRef.ID == "O_CMD_Ghazghkull" || commandRef.ID == "DA_CMD_Librarian") {
			player.AddGold(-commandRef.baseCost);
		} else if (commandRef.ID == "DA_CMD_Dreadnought") {
			player.AddCommand(-commandRef.baseCost);
			player.AddGold( -commandRef.baseCost * 2);
		} else {
			player.AddCommand (-commandRef.baseCost);
		}
    }



	//------
	public float GetOrientation()
	{
		// The left side gives +1 and the right side -1.
		return (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) ? 1.0f : -1.0f;
	}

	//------
	public int GetSection()
	{
		// The left side uses section 0 and the right side section 7.
		return (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT) ? 0 : 7;
	}




	//------
	public static void s_ResetButtonCommands()
	{
		// Clears the static registry; GetBtnCommand then finds no button until Init registers one
		// again.
		s_btnCommands.Clear();	
	}

	//------
	public static ButtonCommand GetBtnCommand(Command cmd)
	{		
		// Returns the first registered button with a matching ID, or null when none is registered.
		return s_btnCommands.Find(btnCmd => btnCmd.CommandID == cmd.ID);	
	}
}
