/*
 * Runs one battle scene from a single instance reached through Instance. Awake builds the two
 * PlayerData sides through multiplayer, raid or single-player setup, caches the interface and
 * prefab components, and prepares per-player and per-lane unit lists. StartLevel then spawns walls
 * and starting cards and starts both players. Update waits until m_numPlayerReady is 2, holds play
 * while a conversation runs, drives tutorials and both players' BattlefieldUpdate, and settles the
 * result once, the first time either side has no lanes left. Pausing and fast play work through
 * Time.timeScale, and RPCs carry profile data and rematch messages to the other peer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using InputHandlers;

public class ControllerBattlefield : MonoBehaviour
{
	/// <summary>
	/// Optional scene reference: single-player setup starts the level's opening conversation
	/// through it, and Update watches its bConversationInProgress to decide when to resume play.
	/// </summary>
	public ConversationDialog m_conversationDialog;
	/// <summary>
	/// Set by the first Awake that finds Game.Instance present; any later controller destroys its
	/// own GameObject so that Instance stays the first one.
	/// </summary>
	private static ControllerBattlefield m_instance = null;
	
	/// <summary>
	/// Time.time at Start; Update subtracts it when the battle ends and truncates the difference to
	/// whole seconds for the results screen.
	/// </summary>
	private float m_startTime = 0.0f;
	/// <summary>
	/// Play is gated on this reaching 2. Single-player and raid setup set it to 2 directly. In
	/// multiplayer the local init adds one and the remote profile RPC adds the other.
	/// </summary>
	private int m_numPlayerReady = 0;
	/// <summary>
	/// Stops TutorialUpdate from triggering a level's main tutorial on every frame. StartLevel
	/// resets it so the tutorial can trigger again.
	/// </summary>
	private bool m_bMainTutorialActivated = false;
	/// <summary>
	/// Makes ProcessCutscene call ProcessVictory at most once, even though it is polled every
	/// frame.
	/// </summary>
	private bool m_bProcessCutSceneVictory = false;
	/// <summary>
	/// Set the first time a side runs out of lanes, so results, ratings and saves are processed
	/// only once per battle.
	/// </summary>
	private bool m_bProcessedResults = false;
	
	private BattlefieldPrefabsImpG[] m_ImpGPrefabs = null;
	private BattlefieldPrefabsDarkAngels[] m_darkAngelsPrefabs = null;
	private BattlefieldPrefabsOrks[] m_orksPrefabs = null;

	/// <summary>
	/// Level ID or level name used in analytics event labels. In multiplayer it holds the temporary
	/// ID written into the profile's current level.
	/// </summary>
	private string m_levelName = null;
	/// <summary>
	/// Only multiplayer init sets this, to the profile level's ID before it is overwritten.
	/// OnDestroy writes it back when it is not empty.
	/// </summary>
	private string m_orriginalLevelID;
	
	private InterfaceBattlefield m_interfaceController = null;
	private Camera m_HUDTextCamera = null;
	
	private PlayerData m_player1 = null;
	private PlayerData m_player2 = null;
	
	/// <summary>
	/// True while the conversation dialog is showing. Update uses the moment it goes from
	/// in-progress to finished to unpause once.
	/// </summary>
	private bool m_bProcessingConversation = false;

	// Cached data
	private PlayerData m_activePlayer = null;
	private GameObject m_selectedObject = null;
	private Card m_selectedCard = null;
	private Building m_selectedBuilding = null;
	private ButtonCommand m_activeCommand = null;
	/// <summary>
	/// Reset to true in Start. Update calls FirstUpdate while it is set, and FirstUpdate clears it.
	/// </summary>
	private bool m_bFirstUpdate = true;

	public GameObject[] leftBuildings;
	public GameObject[] rightBuildings;
	/// <summary>
	/// Indexed by LaneScript.ID, which Awake sets to the array index. Code across this class
	/// assumes exactly five lanes (IDs 0 to 4).
	/// </summary>
	public LaneScript[] lanes;
	public GameObject[] cardSlots;
	public GameObject endCardBar;
	public bool bAI;
	public Unit m_target;

	/// <summary>
	/// Keyed by the unit's GameObject name, so RegisterUnit needs names that are unique among
	/// living units.
	/// </summary>
	private Dictionary<string, Unit> m_allUnits = new Dictionary<string, Unit>();

	public static ControllerBattlefield Instance
	{
			get { return m_instance; }
	}

	private class BattlefieldInputListener : InputListener
	{
		public BattlefieldInputListener()
		{
		}
		
		public override void ClickHandler(object sender, InputData data)
		{
		}
		
		public override void DragHandler(object sender, InputData data)
		{
		}
		
		public override void DragLayerHandler(object sender, InputData data)
		{
		}
	};
	
	/// <summary>
	/// Order matters: the players must exist before InitBattleData, the active player must exist
	/// before UpdateCardSlots, and emitters must exist before Update runs UpdateEmitters.
	/// </summary>
	private void Awake()
	{
		// Without a Game instance nothing is set up, and m_instance stays unset.
		if(Game.Instance == null) {return;}

		// A second controller in the scene removes itself and keeps the first as Instance.
		if(ControllerBattlefield.m_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		// Clears ButtonCommand's static state before this battle's commands are set up.
		ButtonCommand.s_ResetButtonCommands();

		ControllerBattlefield.m_instance = this;

		// Find interface object
		GameObject interfaceObject = GameObject.Find("InterfaceBattlefield");
		if(interfaceObject != null)
		{
			m_interfaceController = interfaceObject.GetComponent<InterfaceBattlefield>();
			Camera[] cameras = interfaceObject.GetComponentsInChildren<Camera>();
			foreach(Camera cam in cameras)
			{
				// When several child cameras share this name, the last one found is kept.
				if(cam.gameObject.name == "CameraHUDText")
				{
					m_HUDTextCamera = cam;
				}
			}
		}
		else
		{
			Debug.LogError("Interface object could not be found!");
		}
		
		// Find Battlefield Prefabs object
		GameObject prefabsObject = GameObject.Find("BattlefieldPrefabs");
		if(prefabsObject != null)
		{
			battlefieldPrefabsShared = prefabsObject.GetComponent<BattlefieldPrefabsShared>();
			m_darkAngelsPrefabs = prefabsObject.GetComponents<BattlefieldPrefabsDarkAngels>();
			m_orksPrefabs = prefabsObject.GetComponents<BattlefieldPrefabsOrks>();
			m_ImpGPrefabs = prefabsObject.GetComponents<BattlefieldPrefabsImpG>();
		}
		else
		{
			Debug.LogError("Battlefield Prefabs object could not be found!");
		}
		
		// Gives each lane its index as ID and asserts that lanes are ordered by non-decreasing z.
		// GetLaneFromPosSafe relies on that ordering when it maps z to an index.
		float lastZ = 0;
		for(int i = 0; i < lanes.Length; i ++ )
		{
			lanes[i].ID = i;

			if(i > 0)
			{
				if(lanes[i].transform.position.z < lastZ)
				{
					DebugOut.Assert(false);
				}
			}

			lastZ = lanes[i].transform.position.z;
		}
		
		// Exactly one setup path runs. Each one sets m_player1, m_player2 and m_activePlayer,
		// which the lines below dereference.
		if (NetworkController.Instance.InMultiplayerGame())
		{
			MultiplayerInitLocalPlayer();
		}
		else if (Game.Instance.RaidMode)
		{
			RaidModeInit();
		}
		else
		{
			SingleplayerInit();
		}
		
		// Initialize battle data for the players
		m_player1.InitBattleData();
		m_player2.InitBattleData();
		
		// Lane sorting in Update runs only when bAI is true. It stays true if it was already set
		// in the scene.
		if (m_player1.AI != null || m_player2.AI != null)
		{
			bAI = true;
		}
		
		// The prefab lookups match players on DerivedFactionID, so when both players share one
		// they resolve to the same prefab component, and the load screen is told to drop one
		// pending async asset load.
		if (m_player1.faction.DerivedFactionID == m_player2.faction.DerivedFactionID)
		{
			ControllerLoadScreen.Instance.RemovePendingAssetRefAsyncLoad();
		}

		// These lists are filled by RegisterUnit and emptied by UnregisterUnit, which assign each
		// unit by whether its player is player1.
		player1Units = new List<Unit>();
		player2Units = new List<Unit>();

		// One list per lane ID from 0 to 4. Walls never enter these lists, and SortLaneUnits keeps
		// each list ordered by distance from the lane origin.
		laneUnits = new List<Unit>[5];
		for (int i = 0; i < 5; i++)
		{
			laneUnits[i] = new List<Unit>();
		}

		// Needs activePlayer, so it has to follow the init calls above.
		UpdateCardSlots();

		emitters = new List<ParticleSystem>();

		// Starts the battle at time scale 1. The call is ignored if a conversation has already
		// paused the game.
		SetGameSpeedFast(false);
		
		// Queues the audio banks this scene plays from: battle music, ambience, buildings, units,
		// vehicles, weapons and speech.
		AudioController.LoadAsset("MUSIC_BATTLE");
		AudioController.LoadAsset("SFX_AMBIENT");
		AudioController.LoadAsset("SFX_BUILDINGS");
		AudioController.LoadAsset("SFX_UNITS");
		AudioController.LoadAsset("SFX_VEHICLES");
		AudioController.LoadAsset("SFX_WEAPONS");
		AudioController.LoadAsset("SPEECH");
	}

	/// <summary>
	/// Spawns one wall per lane for each side. Player 1's wall sits a quarter section behind
	/// section 0, and player 2's a quarter section beyond section 7. The wall prefab comes from the
	/// faction-specific prefab set. A faction ID outside the three handled leaves that side's
	/// prefab null, so no wall is spawned for it.
	/// </summary>
	private void CreateWalls()
	{
		AssetReference wallPrefabP1 = null;
		AssetReference wallPrefabP2 = null;
	
		switch(player1.faction.FactionID)
		{
		case "DarkAngels": 
			wallPrefabP1 = BattlefieldPrefabsDarkAngels(player1).PrefabUnitWallRef;
			break;
		case "Orks":
			wallPrefabP1 = BattlefieldPrefabsOrks(player1).PrefabUnitWallRef;		
			break;
		case "ImpG":
			wallPrefabP1 = BattlefieldPrefabsImpG(player1).PrefabUnitWallRef;
			break;
		}

		switch(player2.faction.FactionID)
		{
		case "DarkAngels": 
			wallPrefabP2 = BattlefieldPrefabsDarkAngels(player2).PrefabUnitWallRef;
			break;
		case "Orks":
			wallPrefabP2 = BattlefieldPrefabsOrks(player2).PrefabUnitWallRef;		
			break;
		case "ImpG":
			wallPrefabP2 = BattlefieldPrefabsImpG(player2).PrefabUnitWallRef;
			break;
		}

		// In multiplayer each peer keeps only the wall prefab of its own active player and nulls
		// the other. Player 1 on the server and player 2 on the client each spawn their own walls.
		if (NetworkController.Instance.InMultiplayerGame())
		{
			// Only need to make the enemy wall in multiplayer as is already made by server in other orientation
			if(player1 == activePlayer) 
			{
				wallPrefabP2 = null;
			}
			else
			{
				wallPrefabP1 = null;
			}
		}

		// Loops a fixed five lanes, so lanes must hold at least five entries.
		for(int i = 0; i < 5; i ++ )
		{
			if(wallPrefabP1 != null)
			{
				// Facing comes from GetOrientation: +x for the left side, -x for the right.
				NetworkSyncer.SpawnUnit(wallPrefabP1, lanes[i].sections[0] - new Vector3(lanes[i].sectionSize * 0.25f, 0.0f, 0.0f), 
				                Quaternion.LookRotation(new Vector3(GetOrientation(player1), 0.0f, 0.0f)), lanes[i], player1, null);
			}

			if(wallPrefabP2 != null)
			{
				GameObject aiWall = NetworkSyncer.SpawnUnit(wallPrefabP2, lanes[i].sections[7] + new Vector3(lanes[i].sectionSize * 0.25f, 0.0f, 0.0f), 
				                Quaternion.LookRotation(new Vector3(GetOrientation(player2), 0.0f, 0.0f)), lanes[i], player2, null);

				// Only the campaign's first tutorial level starts the second player's walls at
				// 0.75 of full health.
				bool notInCampaign = NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode;

				if (currentLevel.ID == "Tutorial1" && !notInCampaign)
				{
					Unit unit = aiWall.GetComponent<Unit>();
					if (unit != null)
					{
						unit.SetTutorialHealth(0.75f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps the left side to +1 and any other side to -1. Used as the x of the look direction, so
	/// units and walls face toward the opposing side.
	/// </summary>
	public float GetOrientation(PlayerData player)
	{
		return player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ? 1.0f : -1.0f;
	}

	public void EnableCommandsButton()
	{
		interfaceController.EnableCommandsButton();
	}
	
	public void DisableCommandsButton()
	{
		interfaceController.DisableCommandsButton();
	}

	/// <summary>
	/// Trims the scene's slot array to the active player's slot count and destroys the surplus
	/// objects. Assumes that count is between 1 and cardSlots.Length. Example: 8 scene slots and a
	/// count of 6 keeps slots 0 to 5 and destroys 6 and 7.
	/// </summary>
	private void UpdateCardSlots()
	{
		GameObject[] newCardSlots = new GameObject[activePlayer.cardSlots];

		for (int i = 0; i < newCardSlots.Length; i ++) { newCardSlots[i] = cardSlots[i]; }
		for (int i = activePlayer.cardSlots; i < cardSlots.Length; i ++) { Destroy(cardSlots[i]); }

		cardSlots = newCardSlots;

		// Mathf.Lerp clamps t to 0..1, so the x scale runs from 1.0 at an aspect ratio of 1.25 or
		// less up to 1.4 at about 1.777 or more. Example: aspect 1.5 gives t = 0.25 / 0.527 ≈ 0.47
		// and a scale of about 1.19.
		float aspectRatioScale = Mathf.Lerp(1.0f, 1.4f, (Game.Instance.aspectRatio - 1.25f) / 0.527f);

		for(int i = 0; i < cardSlots.Length; i ++)
		{
			Vector3 scaleFactor = cardSlots[i].transform.localScale;
			scaleFactor.x *= aspectRatioScale;
			cardSlots[i].transform.localScale = scaleFactor;
		}

		// Marks the first and last slots for CardSlot. The last slot's UIAnchor is disabled so
		// FixUpEndCardBarPos can place it by hand.
		CardSlot firstCardSlot = cardSlots[0].GetComponentInChildren<CardSlot>();
		if(firstCardSlot != null)
		{
			firstCardSlot.SetFirstSlot(true);
		}

		GameObject endCardSlot = cardSlots[cardSlots.Length - 1];
		UIAnchor uiAnchor = endCardSlot.GetComponent<UIAnchor>();
		uiAnchor.enabled = false;

		CardSlot lastCardSlot = endCardSlot.GetComponentInChildren<CardSlot>();
		if(lastCardSlot != null)
		{
			lastCardSlot.SetEndSlot(true);
		}
	}

	/// <summary>
	/// Places the last slot directly to the right of the one before it and the end bar 11 units
	/// left of that. Example: previous slot at x 300 with x scale 80 and last slot scale 60 gives
	/// 300 + 80 + 60 - 22 = 418, and the bar sits at 407. Needs at least two slots.
	/// </summary>
	private void FixUpEndCardBarPos()
	{
		GameObject lastButtonSlot = cardSlots[cardSlots.Length - 2];
		GameObject lastCardSlot   = cardSlots[cardSlots.Length - 1];
		
		Quaternion rot = lastCardSlot.transform.localRotation;
		rot.x = 0;
		rot.z = 0;
		rot.y = 180;
		lastCardSlot.transform.localRotation = rot;
		
		Vector3 lastCardSlotPos = lastButtonSlot.transform.localPosition;
		lastCardSlotPos.x += lastButtonSlot.transform.localScale.x;
		lastCardSlotPos.x += lastCardSlot.transform.localScale.x - 22.0f;
		
		lastCardSlot.transform.localPosition = lastCardSlotPos;

		Vector3 endBarPos = lastCardSlot.transform.localPosition;
		endBarPos.x -= 11.0f;
		
		this.endCardBar.transform.localPosition = endBarPos;
	}

	/// <summary>
	/// Runs on both peers. The server becomes player 1 on the left and the client player 2 on the
	/// right. The opponent gets a fresh MultiplayerPlayerData whose faction comes from the host
	/// info, and its full data arrives later through MultiplayerInitRemotePlayer.
	/// </summary>
	private void MultiplayerInitLocalPlayer()
	{
		// The two callbacks run in order: NetworkViewAllocated attaches the view, then
		// EveryoneRetrievedNetworkView sends this peer's profile over it. The rematch RPC methods
		// need that view.
		NetworkSyncer.Instance.RequestNetworkViewIDForObject(this.name, NetworkViewAllocated, EveryoneRetrievedNetworkView, false, false);

		Faction factionLocalPlayer = FactionManager.Instance.CreateFaction(NetworkController.Instance.GetTheirHostInfo().m_faction);

		if (NetworkController.Instance.IsServer())
		{
			m_player1 = Game.Instance.multiPlayerProfile;
			m_activePlayer = m_player1;

			m_player2 = new MultiplayerPlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, factionLocalPlayer);
			m_remotePlayer = m_player2;
		}
		else
		{
			m_player2 = Game.Instance.multiPlayerProfile;
			m_activePlayer = m_player2;

			m_player1 = new MultiplayerPlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, factionLocalPlayer);
			m_remotePlayer = m_player1;
		}

		// Sides are fixed by role, so both peers agree that the server is on the left.
		m_player1.SetBattleFieldSide(PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT);
		m_player2.SetBattleFieldSide(PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT);
		
		// Only the local player's starting resources are set here: 500 gold, 0 command and 3
		// lanes. The remote player gets the same values when its data arrives.
		m_activePlayer.SetGold(500);		
		m_activePlayer.SetCommand (0);		
		m_activePlayer.SetRemainingLanes(3);
		
		// The profile's current level is renamed for the match. The real ID is kept here so
		// OnDestroy can put it back.
		m_orriginalLevelID = Game.Instance.multiPlayerProfile.faction.GetCurrentLevel().ID;

		Game.Instance.multiPlayerProfile.faction.GetCurrentLevel().SetLevelID("Multiplayer");

		m_levelName = Game.Instance.multiPlayerProfile.faction.GetCurrentLevel().ID;
		currentLevel = Game.Instance.multiPlayerProfile.faction.GetCurrentLevel();

		string currentFaction = Game.Instance.multiPlayerProfile.faction.FactionID;
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, 
		                              "Started Level: " + m_levelName, 
		                              "Multiplayer - " + currentFaction, 
		                              (int)currentLevel.currentState);
		
		// First of the two increments needed before Update starts play.
		m_numPlayerReady ++;
	}

	/// <summary>
	/// Attaches a NetworkView carrying the allocated ID so RPCs on this object reach the matching
	/// controller on the other peer.
	/// </summary>
	private void NetworkViewAllocated(NetworkViewID retrievedNetworkViewID)
	{
		NetworkView networkView = gameObject.AddComponent<NetworkView>();
		networkView.viewID = retrievedNetworkViewID;
	}

	/// <summary>
	/// Sends the local multiplayer profile, as loaded by the file controller, to every other peer.
	/// It arrives in their MultiplayerInitRemotePlayer.
	/// </summary>
	private void EveryoneRetrievedNetworkView()
	{
		networkView.RPC("MultiplayerInitRemotePlayer", RPCMode.Others, Game.Instance.fileController.LoadDecryptedDataForCurrentMultiplayerProfile());
	}
	
	/// <summary>
	/// Receiver side of the profile exchange. It fills the placeholder remote PlayerData,
	/// re-applies the fixed sides and starting resources, and counts the second ready player.
	/// </summary>
	[RPC]
	private void MultiplayerInitRemotePlayer(string encryptedPlayerData)
	{
		// Loading the profile can overwrite the side and resources, so they are set again below.
		Game.Instance.fileController.InitPlayerDataFromDecryptedData(m_remotePlayer, encryptedPlayerData);

		m_player1.SetBattleFieldSide(PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT);
		m_player2.SetBattleFieldSide(PlayerData.BATTLEFIELD_SIDE.SIDE_RIGHT);

		m_remotePlayer.SetGold(500);		
		m_remotePlayer.SetCommand (0);		
		m_remotePlayer.SetRemainingLanes(3);

		m_numPlayerReady ++;
	}

	/// <summary>
	/// The rematch and leave methods follow one pattern: a public method sends an RPC to the other
	/// peer, and its private [RPC] handler there forwards to the matching InterfaceBattlefield
	/// method.
	/// </summary>
	public void RequestRematch()
	{
		networkView.RPC("RematchRequested", RPCMode.Others);
	}
	
	[RPC]
	private void RematchRequested()
	{
		m_interfaceController.RematchRequested();
	}

	public void RecindRematch()
	{
		networkView.RPC("RematchRecinded", RPCMode.Others);
	}
	
	[RPC]
	private void RematchRecinded()
	{
		m_interfaceController.RematchRecinded();
	}

	public void AcceptRematch()
	{
		networkView.RPC("RematchAccepted", RPCMode.Others);

	}
	
	[RPC]
	private void RematchAccepted()
	{
		m_interfaceController.RematchAccepted();
	}

	public void DeclineRematch()
	{
		networkView.RPC("RematchDeclined", RPCMode.Others);
	}
	
	[RPC]
	private void RematchDeclined()
	{
		m_interfaceController.RematchDeclined();
	}

	public void LeaveMultiplayerFromResultsScreen()
	{
		networkView.RPC("OpponentLeftFromResultsScreen", RPCMode.Others);
	}
	
	[RPC]
	private void OpponentLeftFromResultsScreen()
	{
		m_interfaceController.OpponentLeftFromResultsScreen();
	}

	/// <summary>
	/// Uses the single-player profile as player 1 and the active player, or a new human player when
	/// no profile exists. It creates the AI opponent from the level definition, sets starting
	/// resources, and can open the level's start conversation, which pauses the game until Update
	/// sees it finish.
	/// </summary>
	private void SingleplayerInit()
	{
		m_player1 = Game.Instance.singlePlayerProfile;
		if (m_player1 == null)
		{
			m_player1 = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_HUMAN, FactionManager.Instance.CreateFaction("DarkAngels"));
		}
		
		m_activePlayer = m_player1;
		
		// m_levelName comes from PlayerData.currentLevel while currentLevel comes from the
		// faction's GetCurrentLevel. The two are read separately.
		m_levelName = m_player1.currentLevel.ID;
		currentLevel = m_player1.faction.GetCurrentLevel();

		string currentFaction = m_activePlayer.faction.FactionID;
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, 
		                              "Started Level: " + m_levelName,
		                              "Single Player - " + currentFaction,
		                              (int)currentLevel.currentState);

		// CreateAIPlayer reads currentLevel, so currentLevel must be assigned before this call.
		CreateAIPlayer();

		player1.SetGold(500);		
		player1.SetCommand (0);		

		player2.SetGold(500);		
		player2.SetCommand (0);		
		
		// Battle levels give the human 3 lanes to lose, and any other level type gives 1. The AI
		// always gets 3.
		if (currentLevel.type == Level.LevelType.LEVEL_BATTLE)
		{
			player1.SetRemainingLanes(3);
		}
		else
		{
			player1.SetRemainingLanes(1);
		}
		player2.SetRemainingLanes(3);
		// Both players are local, so play can start without waiting on a network.
		m_numPlayerReady = 2;

		// Must follow CreateAIPlayer because it reads player2's faction.
		InitAICommands();
		
		m_bProcessingConversation = false;
		// The pause here is undone in Update once the dialog reports that it is no longer in
		// progress. If the conversation or dialog is missing, no pause happens.
		if (!String.IsNullOrEmpty(currentLevel.mStartConversation))
		{
			Conversation conv = m_player1.faction.GetConversation(currentLevel.mStartConversation);
			if (conv != null && m_conversationDialog != null)
			{
				m_conversationDialog.TriggerConversation(conv);
				// The first call pauses even in multiplayer modes, because SetPauseGame only skips
				// time scaling when a networked game is running and no force is given.
				SetPauseGame(true);
			}
		}
	}

	/// <summary>
	/// Raid battles put the multiplayer profile against an AI opponent. The opponent's faction is
	/// picked by comparing interface names, so any faction whose interface name differs from that
	/// one string gets the same opponent.
	/// </summary>
	private void RaidModeInit()
	{
		m_player1 = Game.Instance.multiPlayerProfile;
		DebugOut.Assert(m_player1 != null);
		m_activePlayer = m_player1;
		
		// Create the AI by getting a random raid
		PlayerData aiPlayer = null;
		if (Game.Instance.multiPlayerProfile.faction.FactionInterfaceName == "Dark Angels")
		{
			aiPlayer = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_AI, FactionManager.Instance.CreateFaction("Orks"));
		}
		else 
		{
			aiPlayer = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_AI, FactionManager.Instance.CreateFaction("DarkAngels"));
		}

		// The level and its name come from the opponent faction's current level, not from the
		// human's.
		currentLevel = aiPlayer.faction.GetCurrentLevel();
		m_levelName = currentLevel.name;
		// Cached raid data, when present, is loaded into this temporary PlayerData. Only its
		// faction is passed on to CreateRaidAIPlayer, which builds the real player 2.
		if (!string.IsNullOrEmpty(NetworkController.SERVERCOMMS.CachedRaidData))
			Game.Instance.fileController.InitPlayerDataFromDecryptedData(aiPlayer, NetworkController.SERVERCOMMS.CachedRaidData);
		
		string currentFaction = Game.Instance.multiPlayerProfile.faction.FactionID;
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, 
		                              "Started Raid: " + m_levelName,
		                              "RaidMode - " + currentFaction,
		                              (int)currentLevel.currentState);
		CreateRaidAIPlayer(aiPlayer.faction);
		
		player1.SetGold(500);		
		player1.SetCommand (0);		
		
		player2.SetGold(500);		
		player2.SetCommand (0);		
		
		player1.SetRemainingLanes(3);
		player2.SetRemainingLanes(3);
		m_numPlayerReady = 2;

		InitAICommands();
	}

	// The AI's commands window, from which its AI takes the commands it uses.
	private void InitAICommands()
	{
		// Nothing is set up when player 2's faction ID matches none of the three branches.
		if (player2.faction.FactionID == "Orks")
		{
			interfaceController.O_InitCommands(null);
		}
		else if (player2.faction.FactionID == "DarkAngels")
		{
			interfaceController.DA_InitCommands(null);
		}
		else if (player2.faction.FactionID == "ImpG")
		{
			interfaceController.IG_InitCommands(null);
		}
	}

	/// <summary>
	/// Builds player 2 as an AI on the given faction, with the faction's raid AI definition. If the
	/// faction is null or has no raid AI, a hard-coded fallback faction is used and no skills are
	/// learned. RaidModeAiDef keeps the looked-up definition, which may be null.
	/// </summary>
	private void CreateRaidAIPlayer(Faction aiFaction)
	{
		AIDefinition aiDefinition = null;
		bool successfulAIAssignment = true;
		if (aiFaction != null)
		{
			aiDefinition = aiFaction.getRaidModeAI();
			RaidModeAiDef = aiDefinition;
			if (aiDefinition == null)
			{
				successfulAIAssignment = false;
			}
		}
		else
		{
			successfulAIAssignment = false;
		}
		
		// If we could not find a raid opponent and skills, fall-back to previous behaviour
		if (!successfulAIAssignment)
		{
			aiFaction = FactionManager.Instance.CreateFaction("Orks");
		}
		
		// Set opponent
		m_player2 = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_AI, aiFaction);
		
		// Each skill ID in the definition is looked up on player 2's faction and learned. GetSkill
		// must find every listed ID.
		if (aiDefinition != null)
		{
			// Give AI the abilities for this level
			foreach(string skill in aiDefinition.skills)
			{
				m_player2.faction.GetSkill(skill).Learn(false);
			}
		}
	}

	/// <summary>
	/// Same pattern as CreateRaidAIPlayer, but the faction ID and AI definition name come from
	/// currentLevel. A missing faction or definition falls back to the hard-coded faction with no
	/// learned skills.
	/// </summary>
	private void CreateAIPlayer()
	{
		string skill = currentLevel.aiFaction;
		Faction faction = FactionManager.Instance.CreateFaction(skill);

		AIDefinition aiDefinition = null;

		bool successfulAIAssignment = true;
		if(faction != null)
		{
			aiDefinition = faction.getAI(currentLevel.aiDefinition);
			if(aiDefinition == null)
			{
				successfulAIAssignment = false;
			}
		}
		else
		{
			successfulAIAssignment = false;
		}

		// If we could not find an AI and skills, fall-back to previous behaviour
		if(!successfulAIAssignment)
		{
			faction = FactionManager.Instance.CreateFaction("Orks");
		}
		
		// Set opponent
		m_player2 = new PlayerData(PlayerData.PLAYER_TYPE.PLAYER_AI, faction);

		if(aiDefinition != null)
		{
			// Give AI the abilities for this level
			foreach(string aiSkill in aiDefinition.skills)
			{
				m_player2.faction.GetSkill(aiSkill).Learn(false);
			}
		}
	}

	/// <summary>
	/// Runs after Awake. It resets the battle clock and the one-shot flags that Update relies on.
	/// </summary>
	void Start()
	{
		m_startTime = Time.time;
		m_bProcessedResults = false;
		m_bFirstUpdate = true;
	}

	private void FirstUpdate()
	{
		m_bFirstUpdate = false;
	}

	/// <summary>
	/// Counts Update frames up to 10. UIUpdate runs exactly once, on the tenth frame, and the
	/// counter stops there.
	/// </summary>
	private int m_iteration = 0;
	/// <summary>
	/// Turns off every slot's UIAnchor, so anchors stop moving the slots, then places the end slot
	/// and bar by hand and realigns the commands button.
	/// </summary>
	void UIUpdate()
	{
		for(int i = 0; i < cardSlots.Length; i++)
		{
			cardSlots[i].GetComponent<UIAnchor>().enabled = false;			
		}
		
		FixUpEndCardBarPos();
		
		interfaceController.commandsButton.SetAlignment();
	}
	
	/// <summary>
	/// Runs every frame of play. It starts the level's main tutorial once, keyed on the level ID
	/// and the active profile's faction. For two levels it then keeps polling stage logic. On other
	/// levels it starts follow-up tutorials for one faction.
	/// </summary>
	private void TutorialUpdate()
	{
		// Tutorials are campaign-only, and they stop while quitting to the campaign or while
		// results are shown.
		bool notInCampaign = NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode;
		if(notInCampaign || interfaceController.bQuittingToCampaign || interfaceController.ResultsActive())
			return;

		// Once the opponent has no lanes, tutorials stop, except on the cutscene level, whose flow
		// ends through ProcessCutscene.
		if(OtherPlayer(activePlayer).remainingLanes == 0 && currentLevel.ID != "Cutscene1")
			return;

		if (currentLevel.ID == "Tutorial1")
		{
			// Each main-tutorial branch triggers only when its tutorial is not already active and
			// no main tutorial has fired yet in this level.
			if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING) && !m_bMainTutorialActivated)
			{
				m_bMainTutorialActivated = true;
				TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING);
			}
		}
		else if (currentLevel.ID == "Tutorial2")
		{
			if(Game.Instance.activePlayerProfile.faction.FactionID != "ImpG" &&
			   !TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED) && !m_bMainTutorialActivated)
			{
				m_bMainTutorialActivated = true;
				TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED);
			}
		}
		else if (currentLevel.ID == "Tutorial4")
		{
			if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_DA_GRENADE) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_DA_GRENADE);
				}
			}
			else if (Game.Instance.activePlayerProfile.faction.FactionID == "ImpG")
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_IG_AEGIS) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_IG_AEGIS);
				}
			}
			else
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_ORK_GRETCHIN) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_ORK_GRETCHIN);
				}
			}
		}
		else if (currentLevel.ID == "Tutorial5")
		{
			if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_REAL_BATTLE) && !m_bMainTutorialActivated)
			{
				m_bMainTutorialActivated = true;
				TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_REAL_BATTLE);
			}
		}
		else if (currentLevel.ID == "Tutorial7")
		{
			if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE);
				}
				else 
				{
					// After the main tutorial has fired, or while it is active, the stage checks
					// in ResolveTutorialUpdate run every frame.
					ResolveTutorialUpdate();
				}
			}
			else if (Game.Instance.activePlayerProfile.faction.FactionID == "ImpG")
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_IG_EMPEROR) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_IG_EMPEROR);
				}
			}
			else
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_ORK_FRAZZLE) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_ORK_FRAZZLE);
				}
			}
		}
		else if (currentLevel.ID == "Tutorial8")
		{
			if(Game.Instance.activePlayerProfile.faction.FactionID != "ImpG" &&
			   !TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE) && !m_bMainTutorialActivated)
			{
				m_bMainTutorialActivated = true;
				TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE);
			}
		}
		else if (currentLevel.ID == "Tutorial10")
		{
			if (Game.Instance.activePlayerProfile.faction.FactionID == "DarkAngels")
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_DA_BASIC_PUZZLE);
				}
			}
			else 
			{
				if (Game.Instance.activePlayerProfile.faction.FactionID != "ImpG" &&
				    !TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_ORK_PUZZLE) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_ORK_PUZZLE);
				}
			}
		}
		else if (currentLevel.ID == "Cutscene1")
		{
			if (Game.Instance.activePlayerProfile.faction.FactionID != "ImpG")
			{
				if (!TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_CUTSCENE_01) && !m_bMainTutorialActivated)
				{
					m_bMainTutorialActivated = true;
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_CUTSCENE_01);
				}
				else 
				{
					// After the cutscene tutorial fires, this is polled every frame so it can end
					// the level at the right stage.
					ProcessCutscene();
				}
			}
		}
		else if (!m_bMainTutorialActivated && Game.Instance.activePlayerProfile.faction.FactionID == "Orks")
		{
			// Levels without a main tutorial: the combine tutorial is offered until completed and
			// fires once any listed card ID is in a slot or waiting in a left-side building. After
			// that, the grenade tutorial fires once player 1 has an unconsumed stikk bomb unit,
			// but not while the combine tutorial is active.
			if (!Game.Instance.activePlayerProfile.HasCompletedTutorial(TutorialManager.TutorialType.TT_ORK_COMBINE))
			{
				bool combineReady = AnyCardsOnScreen("CardPowerKlaw") ||
					AnyCardsOnScreen("CardShoota") ||
					AnyCardsOnScreen("CardStikkBomb") ||
					AnyCardsOnScreen("CardArmour") ||
					AnyCardsOnScreen("CardRokkit") ||
					AnyCardsOnScreen("CardTrukk");

				if (combineReady && !TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_ORK_COMBINE))
				{
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_ORK_COMBINE);
				}
			}
			else if (!Game.Instance.activePlayerProfile.HasCompletedTutorial(TutorialManager.TutorialType.TT_ORK_GRENADE))
			{
				if (PlayerStikkBombUnitSpawned() &&
				    !TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_ORK_GRENADE) &&
				    !TutorialManager.S_Instance().IsTutorialActive(TutorialManager.TutorialType.TT_ORK_COMBINE))
				{
					TutorialManager.S_Instance().TriggerTutorial(TutorialManager.TutorialType.TT_ORK_GRENADE);
				}
			}
		}
	}

	/// <summary>
	/// When the cutscene tutorial reaches its jump-to-campaign stage, a zero-stat victory is
	/// processed once. ProcessVictory then recognises the cutscene, unpauses and fades to the
	/// campaign.
	/// </summary>
	private void ProcessCutscene()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_CUTSCENE_01)) 
		{
			if (TutorialManager.S_Instance().GetTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.TutorialType.TT_CUTSCENE_01) == TutorialManager.BasicBuildingStages.BBS_JUMP_TO_CAMPAIGN)
			{
				if(!m_bProcessCutSceneVictory)
				{
					m_bProcessCutSceneVictory = true;
					ProcessVictory (0,0,0,0);
				}
			}
		}
	}

	/// <summary>
	/// Advances the wait-for-resolve stage once none of the left side's three producer building
	/// types is outside ALTERNATE_MODE. With no such buildings, found stays true and the stage
	/// advances at once.
	/// </summary>
	private void ResolveTutorialUpdate()
	{
		TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

		foreach (TutorialManager.BasicBuildingStages stage in stages)
		{
			switch(stage)
			{
				case TutorialManager.BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE:
				{
					bool found = true;
					
					// Each element must be non-null, since GetComponentInChildren is called on it
					// unchecked.
					foreach(GameObject gLeftBuilding in leftBuildings)
					{
						Building b = gLeftBuilding.GetComponentInChildren<Building>();
						if (b != null)
						{
							switch(b.type)
							{
								case Building.BuildingType.DA_DROP_POD:
								case Building.BuildingType.DA_STORMRAVEN:
								case Building.BuildingType.DA_RHINO:
								{
									if (b.currentState != Building.BuildingState.ALTERNATE_MODE)
									{
										found = false;
									}
									break;
								}
							}
						}
					}
					if (found)
					{
						TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(stage);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Per-frame order: first-update flag, the one-time UI fix, lane sorting and emitter cleanup
	/// run whether or not both players are ready. Conversation, tutorial, player updates and
	/// results run only once both players are ready.
	/// </summary>
	void Update ()
	{
		// Should be called first
		if(this.m_bFirstUpdate)
		{
			FirstUpdate();
		}

		if(m_iteration < 10) 
		{
			m_iteration++; 
			if(m_iteration == 10)
			{
				UIUpdate();
			}
		}
		
		// Each call lowers a timer, and a lane is re-sorted once a second of scaled time has
		// passed.
		if(bAI) UpdateLaneUnits();
		UpdateEmitters();
		
		// Until both players are ready, which in multiplayer means the remote profile has arrived,
		// no player logic or result check runs.
		if (m_numPlayerReady == 2)
		{
			if (m_conversationDialog != null)
			{
				// While the dialog is up, the flag stays set. On the first frame after it closes,
				// the game is unpaused once and play continues.
				if (m_conversationDialog.bConversationInProgress)
				{
					m_bProcessingConversation = true;
				}
				else if (m_bProcessingConversation)
				{
					SetPauseGame(false);
					m_bProcessingConversation = false;
				}
			}
			
			// TutorialUpdate and both players' BattlefieldUpdate are skipped while the
			// conversation flag is set.
			if(!m_bProcessingConversation)
			{
				TutorialUpdate();
		
				m_player1.BattlefieldUpdate();
				m_player2.BattlefieldUpdate();
			
				//results
				if(m_player1.remainingLanes <= 0 || m_player2.remainingLanes <= 0)
				{
					// Both sides can reach zero on the same frame. The result is then judged from
					// the active player's lane count alone.
					if(!m_bProcessedResults)
					{
						m_bProcessedResults = true;
					
						// Measured in scaled game time from Start and truncated. Example: Start at
						// 2.4 s and end at 95.9 s give 93.
						int time = (int)(Time.time - m_startTime);
						// Assumes a starting total of 3 lanes. Example: 1 lane left gives 2 lost.
						// A single-player non-battle level starts with 1 lane, so a win there
						// still reports 2.
						int lanesLost = ( 3 - activePlayer.remainingLanes );
						int kills = activePlayer.battleKills;
						int losses = activePlayer.battleLosses;
						// A win for the local player means it still holds at least one lane when
						// the check fires.
						bool won = activePlayer.remainingLanes > 0;

						if (Game.EVERYPLAY_AVAILABLE)
						{
							Everyplay.SharedInstance.SetMetadata("level_name", LevelDefinitionManager.Instance.CurrentLevel.InterfaceName);
							Everyplay.SharedInstance.StopRecording();
						}

						// Disconnect popups are switched off once the result is known.
						NetworkController.Instance.SetShowDisconnectPopup(false);

						if (won)
						{
							ProcessVictory(kills, losses, lanesLost, time);
						}
						else
						{
							ProcessDefeat(kills, losses, lanesLost, time);
						}

						CheckForEndOfMatchAchivements(won);

						// Multiplayer and raid battles update the multiplayer profile through
						// FinishMultiplayerGame. Campaign battles only save data.
						if (NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode)
						{
							float playerELORating = Game.Instance.multiPlayerProfile.GetELORanking();
							if(NetworkController.Instance.InMultiplayerGame())
							{
								MultiplayerPlayerData otherPlayer = (MultiplayerPlayerData)m_remotePlayer;
								float theirELORating = otherPlayer.GetELORanking(); 

								MPELOMatchPlayer ourLastMatch = new MPELOMatchPlayer("me",   playerELORating, won);
								MPELOMatchPlayer theirLastMatch = new MPELOMatchPlayer("them", theirELORating, !won);

								// A two-player match is built with both current ratings and
								// outcomes, and the rating of each entry is recalculated. Only the
								// local entry's new rating is kept and passed to
								// FinishMultiplayerGame. In raid mode the rating passes through
								// unchanged.
								MPELORating mpELORating = new MPELORating(2);

								// The Provisional flag is set to true when a player has 5 or more
								// lifetime wins plus losses combined.
								ourLastMatch.Provisional = Game.Instance.multiPlayerProfile.GetLifeTimeWins() + Game.Instance.multiPlayerProfile.GetLifeTimeLosses() >= 5;
								theirLastMatch.Provisional = otherPlayer.GetLifeTimeWins() + otherPlayer.GetLifeTimeLosses() >= 5;

								mpELORating.Matchup.Add(ourLastMatch);
								mpELORating.Matchup.Add(theirLastMatch);
					
								mpELORating.CalculateNewRatingForPlayer(ourLastMatch);
								mpELORating.CalculateNewRatingForPlayer(theirLastMatch);

								playerELORating = ourLastMatch.Rating;
							}

							Game.Instance.multiPlayerProfile.FinishMultiplayerGame(playerELORating, activePlayer.remainingLanes > 0, Game.Instance.RaidMode);
						}
						else
						{
							Game.Instance.fileController.SaveData();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Awards achievements from this battle's tracked spawn types, units still alive on the active
	/// side, the last campaign level, and multiplayer wins. It is called once per battle from
	/// Update, after the victory or defeat handling.
	/// </summary>
	private void CheckForEndOfMatchAchivements(bool won)
	{
		// Needs at least three distinct unit types spawned with plasma, as recorded by
		// AddUnitTypeSpawned.
		if (m_typeOfUnitsSpawnedWithPlasma.Count >= 3)
		{
			OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_GETS_HOT, 100.0f);
		}
		// Needs exactly one distinct unit type spawned in the battle, with a name containing the
		// given text.
		if (m_typeOfUnitsSpawned.Count == 1 && m_typeOfUnitsSpawned[0].Contains("Assault"))
		{
			OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_ANGELS_OF_DEATH, 100.0f);
		}
		if (m_typeOfUnitsSpawned.Count == 1 && m_typeOfUnitsSpawned[0].Contains("Gretchin"))
		{
			OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_RUNTHERDA, 100.0f);
		}

		List<Unit> units;
		if(activePlayer == Instance.player1)
		{
			units = ControllerBattlefield.Instance.player1Units;
		}
		else
		{
			units = ControllerBattlefield.Instance.player2Units;
		}

		// Stops at the first living unit that is the m_target unit. Until that point, every unit
		// whose definition ID matches the named character awards its achievement, each time one is
		// seen.
		foreach(Unit unit in units)
		{
			if (ControllerBattlefield.Instance.m_target == unit)
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_FOR_THE_EMPORER, 100.0f);
				break;
			}
			else if( unit.m_unitDefinition.ID == "Ghazghkull")
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_FURIOUS_CHARGE, 100.0f);
			}
		}

		if (Game.Instance.isSinglePlayer)
		{
			// The last campaign level is the first level of the faction's last time entry. Only
			// that level earns the faction's campaign-end achievement. It is awarded whether the
			// battle was won or lost.
			Level level = Game.Instance.singlePlayerProfile.faction.timeEntries[Game.Instance.singlePlayerProfile.faction.timeEntries.Count - 1].levels[0];
			if (level == currentLevel)
			{
				if (Game.Instance.singlePlayerProfile.faction.FactionID == "DarkAngels")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_NEVER_FORGET, 100.0f);
				}
				else if (Game.Instance.singlePlayerProfile.faction.FactionID == "Orks")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_PROPHET_OF_THE_WAAAGH, 100.0f);
				}
			}
		}

		if(NetworkController.Instance.InMultiplayerGame())
		{
			if (won && Game.Instance.multiPlayerProfile.faction.FactionID == "DarkAngels")
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_PURITY_SEAL, 100.0f);
			}
			else if (won && Game.Instance.multiPlayerProfile.faction.FactionID == "Orks")
			{
				OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_ERE_WE_GO, 100.0f);
			}

			// Winning a multiplayer match with exactly one lane left earns the faction's close-win
			// achievement.
			if (activePlayer.remainingLanes == 1 && won)
			{
				if (Game.Instance.multiPlayerProfile.faction.FactionID == "DarkAngels")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_DA_XENOS_PURGATION, 100.0f);
				}
				else if (Game.Instance.multiPlayerProfile.faction.FactionID == "Orks")
				{
					OnlineServices.Instance.EarnedAchievementProgress(SocialProfile.AchievementID_e.A_ORKS_MOB_RULE, 100.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps both lists free of duplicate type names, so their Count values are numbers of distinct
	/// types. Every call adds to the full list. The plasma list only grows when withPlasma is set.
	/// </summary>
	public void AddUnitTypeSpawned(string unitType, bool withPlasma)
	{
		if (withPlasma)
		{
			// Check if we already have an entry for this type or not
			if(!m_typeOfUnitsSpawnedWithPlasma.Contains(unitType))
			{
				m_typeOfUnitsSpawnedWithPlasma.Add(unitType);
			}
		}

		// Check if we already have an entry for this type or not
		if(!m_typeOfUnitsSpawned.Contains(unitType))
		{
			m_typeOfUnitsSpawned.Add(unitType);
		}
	}

	/// <summary>
	/// Pauses with force so time stops even in multiplayer. Then there are three cases: the
	/// cutscene level fades to the campaign, a credits level shows the credits, and any other level
	/// opens the results screen, logs analytics, posts a faction score for raid and multiplayer,
	/// and switches the music to the win intensity.
	/// </summary>
	public void ProcessVictory(int kills, int losses, int lanesLost, int time)
	{
		SetPauseGame(true, true);

		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_CUTSCENE_01))
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

			// The cutscene exits only at the jump-to-campaign stage. At any other stage of an
			// active cutscene nothing happens here and the game stays paused.
			if (Radical.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_JUMP_TO_CAMPAIGN) != -1)
			{
				SetPauseGame(false);
				SetGameSpeedFast(false);
				activePlayer.lastLevelCompleted = activePlayer.currentLevel;
				activePlayer.faction.SetCurrentLevelState(Level.LevelState.LEVEL_SILVER);
				interfaceController.cutsceneFade.FadeToBlackAndLoadCampaign();
			}
		}
		else if (currentLevel.bCredits)
		{
			SetPauseGame(false);
			SetGameSpeedFast(false);
			activePlayer.faction.SetCurrentLevelState(Level.LevelState.LEVEL_BRONZE);
			interfaceController.ActivateCredits();
		}
		else
		{
			// Called through Instance rather than this, which is the same object as long as this
			// controller is the singleton.
			Instance.interfaceController.OpenResultsScreen(true, kills, losses, time, lanesLost);

			//Record the win

			if (Game.Instance.RaidMode)
			{
				string currentFaction = Game.Instance.multiPlayerProfile.faction.FactionID;
				Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
				                              "Won Level: " + m_levelName,
				                              "RaidMode - " + currentFaction,
				                              (int)currentLevel.currentState);

				// A raid win posts 25 points for the player's faction and then requests updated
				// scores.
				NetworkController.SERVERCOMMS.PostFactionWin(Game.Instance.multiPlayerProfile.faction.ServerID, 25);
				NetworkController.SERVERCOMMS.GetLatestFactionScores();
			}
			else if(NetworkController.Instance.InMultiplayerGame())
			{
				string currentFaction = Game.Instance.multiPlayerProfile.faction.FactionID;
				Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
				                              "Won Level: " + m_levelName,
				                              "Multiplayer - " + currentFaction,
				                              (int)currentLevel.currentState);

				// A multiplayer win over the same or an allied faction posts 0 points. A win over
				// any other faction posts 100.
				if (currentFaction == m_remotePlayer.faction.FactionID || FactionManager.Instance.AreFactionsAllies(Game.Instance.multiPlayerProfile.faction, m_remotePlayer.faction))
				{
					NetworkController.SERVERCOMMS.PostFactionWin(Game.Instance.multiPlayerProfile.faction.ServerID, 0);
				}
				else
				{
					NetworkController.SERVERCOMMS.PostFactionWin(Game.Instance.multiPlayerProfile.faction.ServerID, 100);
				}
				NetworkController.SERVERCOMMS.GetLatestFactionScores();
			}
			else
			{
				string currentFaction = Game.Instance.activePlayerProfile.faction.FactionID;
				Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
				                              "Won Level: " + m_levelName,
				                              "Single Player - " + currentFaction,
				                              (int)currentLevel.currentState);
			}

			if (BattleMusicController.instance != null)
			{
				BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Win);
			}
			else
			{
				AudioController.Log("Could not find the BattleMusicController!");
			}

		}
	}
	
	/// <summary>
	/// Logs the loss under the current mode, pauses with force, opens the results screen as a loss
	/// and switches the music to the lose intensity.
	/// </summary>
	public void ProcessDefeat(int kills, int losses, int lanesLost, int time)
	{
		if (Game.Instance.RaidMode)
		{
			string currentFaction = Game.Instance.multiPlayerProfile.faction.FactionID;
			Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
			                              "Lost Level: " + m_levelName,
			                              "RaidMode - " + currentFaction,
			                              (int)currentLevel.currentState);
		}
		else if(NetworkController.Instance.InMultiplayerGame())
		{
			string currentFaction = Game.Instance.multiPlayerProfile.faction.FactionID;
			Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
			                              "Lost Level: " + m_levelName,
			                              "Multiplayer - " + currentFaction,
			                              (int)currentLevel.currentState);
		}
		else
		{
			string currentFaction = Game.Instance.activePlayerProfile.faction.FactionID;
			Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE,
			                              "Lost Level: " + m_levelName,
			                              "Single Player - " + currentFaction,
			                              (int)currentLevel.currentState);
		}
		
		SetPauseGame(true, true);
		Instance.interfaceController.OpenResultsScreen(false, kills, losses, time, lanesLost);
		if (BattleMusicController.instance != null)
		{
			BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Lose);
		}
		else
		{
			AudioController.Log("Could not find the BattleMusicController!");
		}
	}
	
	/// <summary>
	/// Puts the level ID saved at multiplayer init back into the profile's current level. In the
	/// other modes m_orriginalLevelID is never set, so nothing happens.
	/// </summary>
	void OnDestroy()
	{
		if (!String.IsNullOrEmpty(m_orriginalLevelID))
		{
			Game.Instance.multiPlayerProfile.faction.GetCurrentLevel().SetLevelID(m_orriginalLevelID);
		}
	}
	
	/// <summary>
	/// Ignored while a card is selected. Otherwise the object becomes the selection even when it is
	/// not a unit with abilities, in which case no interface opens.
	/// </summary>
	public void ActivateAbilitiesInterface(GameObject unitObject)
	{
		if(selectedCard != null) { return; }
		
		m_selectedObject = unitObject;
		Unit unit = unitObject.GetComponent<Unit>();
		if (unit != null && unit.bHasAbilities)
		{
			interfaceController.ActivateAbilitiesInterface(unit);
		}
	}
	
	public void DisableAbilitiesButtons()
	{
		interfaceController.DisableAbilitiesButtons();
	}
	
	public void UpdateAbilitiesCursor(Vector2 newPos)
	{
		interfaceController.UpdateAbilitiesCursor(newPos);
	}
	
	private void AbilitiesDown()
	{
		interfaceController.ActivateAbilityDown();
	}
	
	private void AbilitiesLeft()
	{
		interfaceController.ActivateAbilityLeft();
	}
	
	private void AbilitiesRight()
	{
		interfaceController.ActivateAbilityRight();
	}
	
	private void AbilitiesUp()
	{
		interfaceController.ActivateAbilityUp();
	}
	
	public void MakeAbilitiesFullyOpaque()
	{
		interfaceController.MakeAbilitiesFullyOpaque();
	}
	
	public void CloseAbilitiesInterface()
	{		
		m_selectedObject = null;
		interfaceController.CloseAbilitiesInterface();
	}
	
	public void CloseAbilitiesInterfaceWithoutActivating()
	{
		m_selectedObject = null;
		interfaceController.CloseAbilitiesInterfaceWithoutActivating();
	}
	
	/// <summary>
	/// The previously selected card, if any, is put back into STATE_IN_DECK before the new one
	/// replaces it. A null argument just clears the selection.
	/// </summary>
	public void SelectCard(Card card)
	{
		if(m_selectedCard != null)
		{
			m_selectedCard.setState(Card.CardState.STATE_IN_DECK);	
		}
		m_selectedCard = card;
	}
	
	// Deselect the card (from commands)
	public void DeselectCard()
	{
		m_selectedCard = null;
		interfaceController.CloseHelpPanels(activePlayer);
	}
	
	/// <summary>
	/// Refunds half the card's price, truncated to an int (a price of 35 refunds 17), to the card's
	/// owner, then destroys the card. The delete option is disabled even when no card was selected.
	/// </summary>
	public void DeleteSelectedCard()
	{
		if(m_selectedCard != null)
		{
			m_selectedCard.player.AddGold((int)(m_selectedCard.price * 0.5f));
			Destroy(m_selectedCard.gameObject);			
			interfaceController.CloseHelpPanels(activePlayer);
		}
		
		interfaceController.commandsButton.DisableDeleteOption();
	}
	
	public void DeselectActiveCommand()
	{
		m_activeCommand = null;
		interfaceController.CloseHelpPanels(activePlayer);
	}
	
	/// <summary>
	/// Returns the first left-side building object that has a BuildingPlot component, or null.
	/// Right-side buildings are not searched.
	/// </summary>
	public Building AvailablePlot
	{
		get
		{
			foreach(GameObject obj in leftBuildings)
			{
				BuildingPlot plot = obj.GetComponent<BuildingPlot>();
				if(plot != null)
				{
					return plot;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// Returns the index of the building's GameObject in leftBuildings, which matches the lane ID
	/// that SetBuilding stores it under, or -1 if it is not on the left side.
	/// </summary>
	public int BuildingSlotNum(Building buildingScr)
	{
		int count = 0;
				
		foreach(GameObject obj in leftBuildings)
		{
			if(obj == buildingScr.gameObject)
			{
				return count;
			}
			count += 1;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Collects left-side buildings of the four producer types. It uses GetComponent, so a Building
	/// on a child object is missed. It also assumes no element is null.
	/// </summary>
	public List<Building> unitProducers
	{
		get
		{
			List<Building> producers = new List<Building>();
			
			foreach(GameObject obj in leftBuildings)
			{
				Building building = obj.GetComponent<Building>();
				if(building != null)
				{
					switch(building.type)
					{
					case Building.BuildingType.DA_DROP_POD:
					case Building.BuildingType.DA_STORMRAVEN:
					case Building.BuildingType.DA_RHINO:
					case Building.BuildingType.O_WARBOSS_HUT:
						producers.Add(building);
						break;
					}
				}
			}
			
			return producers;
		}
	}
	
	/// <summary>
	/// Null-safe counterpart of AvailablePlot: every left-side object with a BuildingPlot, in lane
	/// order.
	/// </summary>
	public List<Building> AvailablePlots
	{
		get
		{			
			List<Building> plots = new List<Building>();

			foreach(GameObject obj in leftBuildings)
			{
				if(obj != null)
				{
					BuildingPlot plot = obj.GetComponent<BuildingPlot>();
					if(plot != null)
					{
						plots.Add((Building)plot);
					}
				}
			}
			
			return plots;
		}
	}

	// Gets all build generator progress bars for the given side
	public List<UISlider> GetBuildBars(PlayerData.BATTLEFIELD_SIDE side)
	{
		GameObject[] buildings;
		if(side == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
		{
			buildings = leftBuildings;
		}
		else
		{
			buildings = rightBuildings;
		}

		// One progress bar per building on the chosen side that has a BuildingCardGenerator on
		// itself or a child. Null buildings are skipped.
		List<UISlider> bars = new List<UISlider>();
		
		foreach(GameObject b in buildings)
		{
			if(b != null)
			{
				BuildingCardGenerator gen = b.GetComponentInChildren<BuildingCardGenerator>();
				if(gen != null)
				{
					bars.Add(gen.progressBar);
				}
			}
		}

		return bars;
	}

	/// <summary>
	/// Capture reward depends on faction ID: 20 command, 25 command, or 20 adrenaline for the three
	/// handled factions, and 20 gold for any other. A null player gets nothing.
	/// </summary>
	public void AwardCaptureBonus(PlayerData awardTo)
	{
		if (awardTo != null)
		{
			switch (awardTo.faction.FactionID)
			{
				case "DarkAngels":
				awardTo.AddCommand(20);
				break;
				case "ImpG":
				awardTo.AddCommand(25);
				break;
				case "Orks":
				awardTo.AddAdrenaline(20.0f);
				break;
				default:
				awardTo.AddGold(20);
				break;
			}
		}
	}


	/// <summary>
	/// Returns null, spawning nothing, when the asset is not a GameObject with a Building, when the
	/// plot is null, or when the plot owner cannot afford the gold cost.
	/// </summary>
	public GameObject Build(BuildingPlot plot, AssetReference buildingRef)
	{
		GameObject newBuilding = null;
		GameObject goBuilding = (GameObject)buildingRef.m_asset;

		if(goBuilding != null && goBuilding.GetComponent<Building>() != null && plot != null)
		{
			Building b = goBuilding.GetComponent<Building>();
			// The warning goes only to the local player and shows the shortfall. Example: a cost
			// of 150 with 100 gold shows "50".
			if(plot.player.resource_gold < b.goldCost)
			{
				if (plot.player == activePlayer)
				{
					Instance.DisplayMessage(ControllerMessages.BattleMessageType.BATTLE_MESSAGE_GOLD_WARNING, 
						(b.goldCost - plot.player.resource_gold).ToString());
				}
				return null;
			}
			
			// Buildings face +x on the left side and -x on the right, matching GetOrientation.
			Quaternion buildingRotation = (plot.player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ?
								 		  Quaternion.LookRotation(new Vector3(1.0f, 0.0f, 0.0f)) :
								 		  Quaternion.LookRotation(new Vector3(-1.0f, 0.0f, 0.0f)));	

			newBuilding = NetworkSyncer.Spawn(buildingRef, plot.transform.position, buildingRotation, plot.lane, plot.player);

			// Close the build window for the local player as they may still have it open
			if (plot.player == activePlayer)
			{
				// Closing the window clears selectedObject and m_selectedBuilding.
				Instance.CloseBuildWindow(newBuilding);
			}

			// Called after the spawn, so the plot's lane and player have already been read.
			plot.RemoveBuilding();
		}

		return newBuilding;
	}

	public void DisplayMessage(ControllerMessages.BattleMessageType type)
	{
		m_interfaceController.DisplayMessage(type);
	}
	
	public void DisplayMessage(ControllerMessages.BattleMessageType type, string val)
	{
		m_interfaceController.DisplayMessage(type, val);
	}

	/// <summary>
	/// currentLevel is assigned by each init path. RaidModeAiDef is set only in raid mode.
	/// m_remotePlayer is set only in multiplayer.
	/// </summary>
	public Level currentLevel { get; private set; }
	public AIDefinition RaidModeAiDef { get; private set; }
	public PlayerData m_remotePlayer { get; private set; }

	public bool IsProcessingConversation()
	{
		return m_bProcessingConversation;
	}
	
	/// <summary>
	/// Starts a level after init: recording, tutorial reset, walls on battle levels, starting cards
	/// for the active player, a cleared card selection, both players' StartLevel, then music
	/// intensity One.
	/// </summary>
	public void StartLevel()
	{
		Analytics.Instance.TrackScreenView("Battle");

		if (Game.EVERYPLAY_AVAILABLE)
		{
			Everyplay.SharedInstance.StartRecording();
		}

		// Cancelling tutorials and clearing m_bMainTutorialActivated together let TutorialUpdate
		// fire the level's main tutorial again.
		TutorialManager.S_Instance().CancelAllTutorials();
		m_bMainTutorialActivated = false;
		
		if (currentLevel.type == Level.LevelType.LEVEL_BATTLE)
		{
			CreateWalls();
		}
		
		// Every starting card is created at one fixed world point and then handed to Reattach. A
		// null card is skipped.
		foreach (StartingCard startingCard in currentLevel.startingCards)
		{
			Card card = Instance.CreateCardAtWorldLocation(activePlayer, new Vector3(-25.0f,1.0f,-8.0f), startingCard.GetCard(activePlayer.faction));
			if (card != null)
			{
				card.Reattach();
			}
		}
		
		DeselectCard();
		
		if(m_player1 != null)
		{
			m_player1.StartLevel();
		} 
		else 
		{
			DebugOut.LogError("Player 1 not found!");
		}

		if(m_player2 != null)
		{
			m_player2.StartLevel();
		} 
		else 
		{
			DebugOut.LogError("Player 2 not found!");
		}

		if (BattleMusicController.instance != null)
		{
			BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.One);
		}
		else
		{
			AudioController.Log("Could not find the BattleMusicController!");
		}
	}

	public void OpenMenu()
	{

	}

	public bool TutorialAllowOpenBuildWindow()
	{
		return true;
	}
	
	/// <summary>
	/// TutorialAllowOpenBuildWindow always returns true, so the window always opens. The tactics
	/// window is closed first and the trigger becomes selectedObject.
	/// </summary>
	public void OpenBuildWindow(GameObject trigger)
	{
		if(TutorialAllowOpenBuildWindow())
		{
			if(trigger != null)
			{
				m_selectedBuilding = trigger.GetComponent<Building>();
			}
			CloseTacticsWindow(trigger);
			selectedObject = trigger;
			m_interfaceController.OpenBuildWindow.Invoke(trigger);
		}
	}
	
	public void CloseBuildWindow(GameObject trigger)
	{
		m_selectedBuilding = null;
		selectedObject = null;
		m_interfaceController.CloseBuildWindow.Invoke(trigger);
	}
	
	/// <summary>
	/// Blocks tactics windows during the basic-building and deck tutorials. During the listed
	/// feature tutorials only the first stage in the returned array decides. An empty stage array,
	/// or no such tutorial, allows the window.
	/// </summary>
	public bool TutorialAllowOpenTacticsWindow(GameObject trigger)
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED))
		{
			return false;
		}
		else if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]
		                                                                  {
			TutorialManager.TutorialType.TT_DA_GRENADE, 
			TutorialManager.TutorialType.TT_IG_AEGIS, 
			TutorialManager.TutorialType.TT_IG_EMPEROR,
			TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
			TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
			TutorialManager.TutorialType.TT_ORK_GRETCHIN,
			TutorialManager.TutorialType.TT_ORK_FRAZZLE,
			TutorialManager.TutorialType.TT_ORK_GRENADE
		})) 
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			foreach (TutorialManager.BasicBuildingStages s in stages)
			{
				// Example: at BBS_DA_CLICK_TACTICS only a trigger with a BuildingCardGenerator may
				// open the window. At BBS_EASY_BATTLE any trigger may. At an unlisted stage none
				// may. Those first two stages read trigger without a null check.
				switch(s)
				{
				case TutorialManager.BasicBuildingStages.BBS_DA_CLICK_TACTICS:
				case TutorialManager.BasicBuildingStages.BSS_WAIT_ALL_PRODUCERS_RESOLVE:
					if (trigger.GetComponent<BuildingCardGenerator>() != null)
					{
						return true;
					}
					else
					{
						return false;
					}
				case TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES:
				case TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE:
					return true;
				default:
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Moves the feature tutorials past their click-tactics stage when the tactics window is opened
	/// at that stage.
	/// </summary>
	private void TutorialOnOpenTacticsWindow()
	{
		if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]
		                                                                  {
			TutorialManager.TutorialType.TT_DA_GRENADE, 
			TutorialManager.TutorialType.TT_IG_AEGIS, 
			TutorialManager.TutorialType.TT_IG_EMPEROR,
			TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
			TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
			TutorialManager.TutorialType.TT_ORK_GRETCHIN,
			TutorialManager.TutorialType.TT_ORK_FRAZZLE,
			TutorialManager.TutorialType.TT_ORK_GRENADE
		})) 
		{
			TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
			
			if (Radical.IndexOf(stages, TutorialManager.BasicBuildingStages.BBS_DA_CLICK_TACTICS) != -1)
			{
				TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_DA_CLICK_TACTICS);
			}
		}
	}
	
	/// <summary>
	/// Allowed opens advance the tutorial, close the build window, then set the selection.
	/// CloseBuildWindow clears m_selectedBuilding and selectedObject, so setting them afterwards is
	/// what keeps them.
	/// </summary>
	public void OpenTacticsWindow(GameObject trigger)
	{
		if(TutorialAllowOpenTacticsWindow(trigger))
		{
			TutorialOnOpenTacticsWindow();
			CloseBuildWindow(trigger);
			if(trigger != null)
			{
				m_selectedBuilding = trigger.GetComponent<Building>();
			}
			selectedObject = trigger;
			m_interfaceController.OpenTacticsWindow.Invoke(trigger);
		}
	}
	
	public void CloseTacticsWindow(GameObject trigger)
	{
		m_selectedBuilding = null;
		selectedObject = null;
		m_interfaceController.CloseTacticsWindow.Invoke(trigger);
	}
	
	public void CloseCommandsWindow(GameObject trigger)
	{
		m_interfaceController.CloseCommandsWindow.Invoke(trigger);
	}
	
	/// <summary>
	/// Screen position of a slot from its index. Example: slot 2 on a 1000 x 600 screen gives x =
	/// (0.05 + 0.2) × 1000 = 250 and y = 120.
	/// </summary>
	public Vector3 CardSlotPos(int cardSlot)
	{
		return new Vector3 {x = (0.05f + (0.1f * cardSlot)) * Screen.width, y = 0.2f * Screen.height};
	}
	
	/// <summary>
	/// Linear search for the slot whose attachPosition is nearest the location. -1 marks that no
	/// distance has been stored yet. With no slots it returns null. Every slot object must carry a
	/// CardSlot.
	/// </summary>
	public CardSlot GetClosestSlot(Vector3 location)
	{
		float distance = 0.0f;
		float oldDistance = -1.0f;
		CardSlot oldSlot = null;
		
		//note that this may return null, but that's okay because Card.NoSlot represents null anyway
		foreach(GameObject obj in ControllerBattlefield.Instance.cardSlots)
		{
			CardSlot slot = obj.GetComponent<CardSlot>();
			distance = (slot.attachPosition - location).magnitude;
			
			if(distance < oldDistance || oldDistance == -1.0f)
			{
				oldDistance = distance;
				oldSlot = slot;
			}
		}
		
		return oldSlot;
	}
	
	/// <summary>
	/// Unit-select filter for the teleport command: it accepts every unit except the two listed
	/// definition IDs.
	/// </summary>
	public static bool TeleportFilter(Unit u)
	{
		if(u.m_unitDefinition.ID != "TerminatorMarine" && u.m_unitDefinition.ID != "Belial")
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Unit-select filter for the enemy-targeted commands: it rejects units that recently touched
	/// an aegis.
	/// </summary>
	public static bool PsychicFilter(Unit u)
	{
		if (u.RecentlyTouchedAegis())
		{
			return false;
		}
		
		return true;
	}	
	
	/// <summary>
	/// The card selection is cleared first, so a card and a command are never both active. The
	/// command is then stored and its ID picks a help panel: deployable, build, unit select (own or
	/// opposing units, optionally filtered) or plain text. An unknown ID is only stored.
	/// </summary>
	public void ActivateCommand(ButtonCommand command)
	{
		DeselectCard();
		
		m_activeCommand = command;
		switch(m_activeCommand.CommandID)
		{
		/// Orks
				
		case "O_CMD_Ghazghkull":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;
					
		/// Dark Angels

		case "DA_CMD_Belial":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;
			
		case "DA_CMD_Ravenwing":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;
		case "IG_CMD_LemanRuss":			
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;
		case "IG_CMD_StormShard":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;
		case "DA_CMD_Terminator":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;

		case "DA_CMD_Dreadnought":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;
			
		case "DA_CMD_Librarian":
			m_interfaceController.ActivateHelpDeployable(activePlayer);
			break;

		case "DA_CMD_Tower":
			m_interfaceController.ActivateHelpBuild(activePlayer);
			break;
			
		case "DA_CMD_Teleport":
			m_interfaceController.ActivateHelpUnitSelect(
				activePlayer, 
				activePlayer,
				new PanelHelpUnitSelect.UnitFilter(TeleportFilter));
			break;
			
		case "DA_CMD_StasisGrenade":
			m_interfaceController.ActivateHelpText(activePlayer, StringDB.Get("S_HELP_STASIS_GRENADE"));
			break;

		case "DA_CMD_ForTheEmperor":
			m_interfaceController.ActivateHelpUnitSelect(activePlayer, activePlayer, null);
			break;

		/// Orks
		case "O_CMD_Frazzle":
			m_interfaceController.ActivateHelpUnitSelect(activePlayer, OtherPlayer(activePlayer), 
			                                             new PanelHelpUnitSelect.UnitFilter(PsychicFilter));
			break;

		case "O_CMD_Zzap":
			m_interfaceController.ActivateHelpText(activePlayer, StringDB.Get("S_HELP_ZZAP"));
			break;

		case "O_CMD_SquigYa":
			m_interfaceController.ActivateHelpUnitSelect(activePlayer, OtherPlayer(activePlayer),
			                                             new PanelHelpUnitSelect.UnitFilter(PsychicFilter));
			break;
			
		case "O_CMD_Warpath":
			m_interfaceController.ActivateHelpUnitSelect(activePlayer, activePlayer, null);
			break;
		}
	}
	
	/// <summary>
	/// The text prefab is placed under the HUD text panel at scale 2 and, when it has
	/// UIFollowTarget, follows the source from the main camera into the HUD text camera.
	/// </summary>
	public HUDText CreateHUDText(GameObject source)
	{
		GameObject textObject = (GameObject)GameObject.Instantiate(interfaceController.PrefabHUDText);
		
		UIFollowTarget followScript = textObject.GetComponent<UIFollowTarget>();
		
		if(followScript != null)
		{
			followScript.target = source.transform;
			followScript.gameCamera = Camera.main;
			followScript.uiCamera = Instance.HUDTextCamera;
		}
		
		textObject.transform.parent = interfaceController.PanelHUDText.transform;
		textObject.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
		
		return textObject.GetComponent<HUDText>();
	}


	/// <summary>
	/// m_prevTimeScale holds the time scale from just before a real pause, so unpausing restores
	/// normal or fast speed.
	/// </summary>
	bool m_bPauseGame = false;
	float m_prevTimeScale = 0.0f;
	public bool m_bIsFastForward = false;

	/// <summary>
	/// bPauseGame is the logical pause. bReallyPausedGame is true only while time is actually
	/// stopped, which multiplayer skips unless forced.
	/// </summary>
	public bool bPauseGame { get { return m_bPauseGame; } }
	public bool bReallyPausedGame { get; private set; }

	public void TriggerPauseGame()
	{
		SetPauseGame(!m_bPauseGame);
	}

	/// <summary>
	/// Does nothing when the state is already bValue, so the saved time scale is never overwritten
	/// by a second pause. Pausing disables the colliders of slotted cards and of cards waiting on
	/// the active side's generator buildings so they cannot be touched. Unpausing re-enables them.
	/// </summary>
	public void SetPauseGame(bool bValue, bool forcePauseInMultiplayer = false)
	{		
		if(m_bPauseGame == bValue) { return; }
		
		// Reset cardslots
		foreach(GameObject go in cardSlots)
		{
			// Each element of cardSlots is read without a null check, so every element must be a
			// live object.
			CardSlot slot = go.GetComponent<CardSlot>();
			if(slot != null)
			{
				Card card = slot.card;
				if(card != null)
				{
					BoxCollider box = card.GetComponent<BoxCollider>();
					if(box != null)
					{
						box.enabled = !bValue;
					}
				}
			}
		}

		// Reset buildings
		GameObject [] activeBuildings = m_activePlayer.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ? leftBuildings : rightBuildings;
		if(activeBuildings != null)
		{
			foreach(GameObject go in activeBuildings)
			{
				if(go != null)
				{
					Building b = go.GetComponentInChildren<Building>();
					if(b != null)
					{
						if( b is BuildingCardGenerator)
						{
							BuildingCardGenerator buildingGenerator = b as BuildingCardGenerator;
							Card cardFromBuilding = null;
							if (buildingGenerator != null && buildingGenerator.spawnedCard != null)
							{
								cardFromBuilding = buildingGenerator.spawnedCard;
							}
							if (cardFromBuilding != null)
							{
								BoxCollider boxCard = cardFromBuilding.GetComponent<BoxCollider>();
								if(boxCard != null)
								{
									boxCard.enabled = !bValue;
								}
							}
						}
					}
				}
			}
		}
		
		m_bPauseGame = bValue;
		// In a networked game time keeps running unless forced. The flag still changes, so
		// bPauseGame is true while bReallyPausedGame stays false.
		if(!NetworkController.Instance.InMultiplayerGame() || forcePauseInMultiplayer)
		{
			if(m_bPauseGame)
			{
				m_prevTimeScale = Time.timeScale;
				Time.timeScale = 0.0f;
				bReallyPausedGame = true;
			}
			else
			{
				Time.timeScale = m_prevTimeScale;
				bReallyPausedGame = false;
			}
		}

		// The pause interface is also left alone in that unforced multiplayer case.
		if(!NetworkController.Instance.InMultiplayerGame() || forcePauseInMultiplayer)
		{
			m_interfaceController.SetGamePaused(m_bPauseGame);
		}
	}
	
	/// <summary>
	/// Ignored while logically paused, so changing speed cannot restart time during a pause.
	/// Otherwise it sets time scale 2 for fast play or 1 for normal play.
	/// </summary>
	public void SetGameSpeedFast(bool bValue)
	{
		if(bPauseGame) { return; }
		
		if(bValue)
		{
			m_bIsFastForward = true;
			Time.timeScale = 2.0f;
		}
		else
		{
			m_bIsFastForward = false;
			Time.timeScale = 1.0f;
		}
	}

	public PlayerData player1 { get { return m_player1; } }
	public PlayerData player2 { get { return m_player2; } }
	/// <summary>
	/// Whichever player is not active: player 1 unless player 1 is active.
	/// </summary>
	public PlayerData notActivePlayer { get { return this.activePlayer == this.player1 ? this.player2 : this.player1; } }
	public PlayerData activePlayer { get { return m_activePlayer; } }
	
	public GameObject selectedObject { get { return m_selectedObject; } set { m_selectedObject = value; } }
	public Card selectedCard { get { return m_selectedCard; } }
	public Building selectedBuilding { get { return m_selectedBuilding; } }
	public ButtonCommand activeCommand { get { return m_activeCommand; } }
		
	public InterfaceBattlefield interfaceController { get { return m_interfaceController; } }
	public Camera HUDTextCamera { get { return m_HUDTextCamera; } }
	
	/////////////////////////////////////////////////////////////////////////////////////////
	
	public BattlefieldPrefabsShared battlefieldPrefabsShared { get; private set; }
	/// <summary>
	/// The three prefab lookups share a rule. With a null player, the first set whose Loaded is
	/// true is returned. Otherwise the first set whose m_factionID equals the player's
	/// DerivedFactionID is returned. When nothing matches, the result is null.
	/// </summary>
	public BattlefieldPrefabsImpG BattlefieldPrefabsImpG(PlayerData forPlayer) 
	{ 
		foreach (BattlefieldPrefabsImpG prefabs in m_ImpGPrefabs)
		{
			if ((forPlayer == null && prefabs.Loaded) || 
			    (forPlayer != null && forPlayer.faction.DerivedFactionID == prefabs.m_factionID)) { return prefabs; }
		}
		return null;
	}
	
	public BattlefieldPrefabsDarkAngels BattlefieldPrefabsDarkAngels(PlayerData forPlayer) 
	{ 
		foreach (BattlefieldPrefabsDarkAngels prefabs in m_darkAngelsPrefabs)
		{
			if ((forPlayer == null && prefabs.Loaded) || 
			    (forPlayer != null && forPlayer.faction.DerivedFactionID == prefabs.m_factionID)) { return prefabs; }
		}
		return null;
	}
	
	public BattlefieldPrefabsOrks BattlefieldPrefabsOrks(PlayerData forPlayer) 
	{ 
		foreach (BattlefieldPrefabsOrks prefabs in m_orksPrefabs)
		{
			if ((forPlayer == null && prefabs.Loaded) || 
			    (forPlayer != null && forPlayer.faction.DerivedFactionID == prefabs.m_factionID)) { return prefabs; }
		}
		return null;
	}
	
	/// <summary>
	/// Applies armour-piercing damage, and a stun when stunTime is above zero, to every collider in
	/// the sphere that carries a Unit, regardless of owner. It can optionally play the shared
	/// explosion effect and sound.
	/// </summary>
	public void ExplosionAt(Vector3 pos, float radius, float damage, float armorPenetration, float stunTime, bool bCreateEffect)
	{
		Collider[] colliders = Physics.OverlapSphere(pos, radius);
		foreach (Collider collider in colliders)
		{
			if(collider.gameObject.GetComponent<Unit>() != null)
			{
				Unit unit = collider.gameObject.GetComponent<Unit>();
				unit.DecreaseArmoredHealth(armorPenetration, damage);
				if(stunTime > 0.0f)
				{
					unit.Stun(stunTime);
				}
			}
		}

		if(bCreateEffect)
		{
			CreateEmitter(pos, (GameObject)Instance.battlefieldPrefabsShared.PrefabExplosionRef.m_asset);

			AudioController.PlayEvent("WEA_SH_EXPLO_GENERIC");
		}
	}
	
	/// <summary>
	/// Live particle effects spawned by CreateEmitter. UpdateEmitters destroys each one once
	/// IsAlive turns false.
	/// </summary>
	private List<ParticleSystem> emitters;
	
	/// <summary>
	/// The instance is parented to this controller and keeps the prefab's rotation. Only instances
	/// with a ParticleSystem at their root are tracked and played. Others stay until something else
	/// destroys them.
	/// </summary>
	public GameObject CreateEmitter(Vector3 pos, GameObject emitterPrefab)
	{
		GameObject explosion = (GameObject)GameObject.Instantiate(emitterPrefab, pos, emitterPrefab.transform.rotation);		
		explosion.transform.parent = gameObject.transform;
		
		ParticleSystem system = explosion.GetComponent<ParticleSystem>();
		if(system != null)
		{
			emitters.Add(system);
			system.Play();
		}
		
		return explosion;
	}
	
	private void UpdateEmitters()
	{
		// The index only advances when the entry is kept, because RemoveAt shifts the next entry
		// into slot i.
		for(int i = 0; i < emitters.Count;)
		{
			if(!emitters[i].IsAlive())
			{
				GameObject go = emitters[i].gameObject;
				emitters.RemoveAt(i);
				Destroy(go);
			}
			else
			{
				i += 1;
			}
		}
	}
	
	/// <summary>
	/// Spawns at section 0 on the left side or section 7 on the right, facing the other side.
	/// Returns the Unit component, or null if the spawned object has none.
	/// </summary>
	public Unit CreateUnitOnLane(PlayerData player, LaneScript lane, AssetReference unitPrefab, 
	                             UnitAbility.AbilityInputType abilityToActivate, float abilityTriggerDelay)
	{
		Unit resultUnit = null;
		
		// Determine spawn position for the unit
		int sectionPosIndex = (player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ? 0 : 7);
		
		Vector3 spawnPos = lane.sections[sectionPosIndex];
		float orientation = player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ? 1.0f : -1.0f;
		GameObject unit = NetworkSyncer.SpawnUnit(unitPrefab, spawnPos, 
		                                          Quaternion.LookRotation(new Vector3(orientation, 0.0f, 0.0f)), 
		                                          lane, player, null);
		resultUnit = unit.GetComponent<Unit>();
		
		if(resultUnit != null)
		{
			// During the early tutorials, AI units spawned at the listed stages start at 0.025 of
			// full health.
			if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING, TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED))
			{
				TutorialManager.BasicBuildingStages[] stages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
				foreach (TutorialManager.BasicBuildingStages s in stages)
				{
					switch(s)
					{
					case TutorialManager.BasicBuildingStages.BBS_ENEMY_UNIT_DEPLOY:
					case TutorialManager.BasicBuildingStages.BBS_WARN_ENEMY_APPROACH:
					case TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE:
						if (player.playerType == PlayerData.PLAYER_TYPE.PLAYER_AI)
						{
							resultUnit.SetTutorialHealth(0.025f);
						}
						break;
					}
				}
			}


			// Passive abilities are never triggered here. Any other input type is triggered after
			// abilityTriggerDelay.
			if(abilityToActivate != UnitAbility.AbilityInputType.INPUT_PASSIVE)
			{
				resultUnit.DelayedTriggerAbility(abilityToActivate, abilityTriggerDelay);
			}
		}
		
		return resultUnit;
	}
	
	/// <summary>
	/// Creates a card for the player at the screen point matching the world position, under the
	/// deck panel. It picks the card prefab by faction ID: one ID, another ID, and everything else.
	/// It sets scale, layer and release message, then initialises the Card from cardData.
	/// </summary>
	public Card CreateCardAtWorldLocation(PlayerData player, Vector3 pos, CardData cardData)
	{
		// We do not know the screen position, but the world position, so we need to convert to screen position and convert back to world position for the card
		Vector3 posScreen = Camera.main.WorldToScreenPoint(pos);
		posScreen.z = 0.0f;

		GameObject cardPrefab; 
		if (player.faction.FactionID == "DarkAngels")
		{
			cardPrefab = (GameObject)BattlefieldPrefabsDarkAngels(player).PrefabCardRef.m_asset;
		}
		else if (player.faction.FactionID == "Orks")
		{
			cardPrefab = (GameObject)BattlefieldPrefabsOrks(player).PrefabCardRef.m_asset;
		}
		else
		{
			cardPrefab = (GameObject)BattlefieldPrefabsImpG(player).PrefabCardRef.m_asset;
		}

		GameObject cardObject = (GameObject)GameObject.Instantiate(cardPrefab, Vector3.zero, Quaternion.identity);
		cardObject.transform.parent = Instance.interfaceController.PanelDeck.transform;
		// Local position is the screen position divided by Game.Instance.resolutionScale. Example:
		// a screen x of 640 with a scale of 2 gives a local x of 320.
		cardObject.transform.localPosition = posScreen * 1.0f / Game.Instance.resolutionScale;
		cardObject.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);

		// Same aspect mapping as UpdateCardSlots but from 0.7 to 1.0. Example: aspect 1.5 gives t
		// ≈ 0.47 and a background scale of about 0.84.
		float aspectRatioScale = Mathf.Lerp(0.7f, 1.0f, (Game.Instance.aspectRatio - 1.25f) / 0.527f);

		Transform cardBackgroundTransform = cardObject.transform.Find("Background");
		if(cardBackgroundTransform != null)
		{
			cardBackgroundTransform.localScale = cardBackgroundTransform.localScale * aspectRatioScale;
		}

		// Cards owned by the non-active player are moved to layer 10.
		if(player != activePlayer)
		{
			cardObject.layer = 10;
		}
		
		// The card prefab must carry UIButtonMessage and Card, since both are used without null
		// checks. Releasing the card calls OnRelease on the card object itself.
		UIButtonMessage msgScript = cardObject.GetComponent<UIButtonMessage>();
		msgScript.target = cardObject;
		msgScript.functionName = "OnRelease";
		
		Card realCard = cardObject.GetComponent<Card>();
		realCard.player = player;
		realCard.InitData(cardData.m_cardDefinition, cardData.m_cardUpgrades);
		return realCard;		
	}
	
	/// <summary>
	/// Returns the first slotted card in deck state whose local position is within 100 units of the
	/// given point, or null. Each slot object must have a CardSlot.
	/// </summary>
	public Card GetCardFromPos(Vector3 screenPos)
	{
		foreach(GameObject slotObj in cardSlots)
		{
			CardSlot slot = slotObj.GetComponent<CardSlot>();
			if(slot.card != null)
			{
				if(Vector3.Distance(screenPos, slot.card.transform.localPosition) < 100.0f &&
					slot.card.state == Card.CardState.STATE_IN_DECK)
				{
					return slot.card;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Sum of the x scales of all card slots, which UpdateCardSlots has already widened by the
	/// aspect factor.
	/// </summary>
	public float deckWidth
	{
		get
		{
			float deckWidth = 0.0f;
			foreach(GameObject slotObject in cardSlots)
			{
				CardSlot slot = slotObject.GetComponent<CardSlot>();
				if(slot != null)
				{
					deckWidth += slot.transform.localScale.x;					
				}
			}
			return deckWidth;
		}
	}

	/// <summary>
	/// A null or empty type matches any card. Slots are checked first, then each left-side
	/// building's HasCardToCollect, so a card waiting in a building also counts. Right-side
	/// buildings are not checked.
	/// </summary>
	public bool AnyCardsOnScreen(string ofType)
	{
		foreach (GameObject go in cardSlots)
		{
			if (go != null)
			{
				CardSlot slot = go.GetComponent<CardSlot>();
				if (slot != null && slot.card != null)
				{
					if (String.IsNullOrEmpty(ofType))
					{
						return true;
					}
					else
					{
						if (slot.card.m_cardData != null && slot.card.m_cardData.m_cardDefinition != null && ofType == slot.card.m_cardData.m_cardDefinition.ID)
						{
							return true;
						}
					}
				}
			}
		}

		foreach (GameObject bgo in leftBuildings)
		{
			if (bgo != null)
			{
				Building b = bgo.GetComponentInChildren<Building>();
				if (b != null && b.HasCardToCollect(ofType))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// usedCardSlot returns the first slot holding a card, and availableCardSlot the first empty
	/// one. Both return null when none qualify.
	/// </summary>
	public GameObject usedCardSlot
	{
		get
		{
			foreach(GameObject slotObject in cardSlots)
			{
				CardSlot slot = slotObject.GetComponent<CardSlot>();
				if(slot != null && slot.card != null)
				{				
					return slotObject;
				}
			}
			return null;
		}
	}
	
	public GameObject availableCardSlot
	{
		get
		{
			foreach(GameObject slotObject in cardSlots)
			{
				CardSlot slot = slotObject.GetComponent<CardSlot>();
				if(slot != null && slot.card == null)
				{
					return slotObject;
				}
			}
			return null;
		}
	}
	
	/// <summary>
	/// Stores the building under the lane's ID on the chosen side, replacing whatever object was
	/// there.
	/// </summary>
	public void SetBuilding(PlayerData.BATTLEFIELD_SIDE side, LaneScript lane, GameObject building)
	{
		if(side == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT)
		{
			leftBuildings[lane.ID] = building;
		}
		else
		{
			rightBuildings[lane.ID] = building;
		}
	}
	
	/// <summary>
	/// Units are split by owner: anything not owned by player 1 goes to player 2's list.
	/// </summary>
	public void RegisterUnit(Unit u)
	{
		// Dictionary.Add throws on a repeated key, so two living units with the same name cannot
		// both register.
		m_allUnits.Add(u.name, u);
		
		if(u.player == player1)
		{
			player1Units.Add(u);	
		}
		else
		{
			player2Units.Add(u);
		}

		// Walls and units with a lane ID outside 0 to 4 are left out of the lane lists. The lane
		// is re-sorted right after the add.
		if (u.lane.ID >= 0 && u.lane.ID <= 4)
		{
			if (u.m_unitDefinition.ID != "Wall")
			{
				laneUnits[u.lane.ID].Add(u);
				SortLaneUnits(u.lane.ID);
			}
		}
	}
	
	/// <summary>
	/// Mirrors RegisterUnit. Removing a name or unit that is not present is ignored by Remove.
	/// </summary>
	public void UnregisterUnit(Unit u)
	{
		m_allUnits.Remove(u.name);
		
		if(u.player == player1)
		{
			player1Units.Remove(u);	
		}
		else
		{
			player2Units.Remove(u);
		}

		if (u.lane.ID >= 0 && u.lane.ID <= 4)
		{
			if (u.m_unitDefinition.ID != "Wall")
			{
				laneUnits[u.lane.ID].Remove(u);
				SortLaneUnits(u.lane.ID);
			}
		}
	}

	/// <summary>
	/// Moves the unit between lane lists without a range or wall check. Only the destination lane
	/// is re-sorted, because removing an entry keeps the order of the others.
	/// </summary>
	public void UnitChangeLane(Unit u, int fromLane, int toLane)
	{
		laneUnits[fromLane].Remove(u);
		laneUnits[toLane].Add(u);

		SortLaneUnits(toLane);
	}

	/// <summary>
	/// Round-robin state for UpdateLaneUnits. The timer counts down scaled seconds, so each of the
	/// five lanes is re-sorted every five seconds of game time and no lane is re-sorted while time
	/// is stopped.
	/// </summary>
	int m_currentSortingLane = 0;
	float m_laneSortTimer = 1.0f;
	void UpdateLaneUnits()
	{
		if(m_laneSortTimer <= 0.0f)
		{
			SortLaneUnits(m_currentSortingLane);
			m_currentSortingLane = (m_currentSortingLane+1)%5;
			m_laneSortTimer = 1.0f;
		}
		else
		{
			m_laneSortTimer -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Sorts the lane's units in ascending distance from the lane origin. IDs outside 0 to 4 are
	/// ignored.
	/// </summary>
	public void SortLaneUnits(int laneID)
	{
		if (laneID >= 0 && laneID <= 4)
		{
			Vector3 laneOrigin = lanes[laneID].origin;

			laneUnits[laneID].Sort(delegate(Unit unit1, Unit unit2) 
			                       { 
				return Vector3.Distance(laneOrigin, unit1.transform.position).CompareTo(Vector3.Distance(laneOrigin, unit2.transform.position)); 
			});
		}
	}

	/// <summary>
	/// Looks up a registered unit by its GameObject name, or returns null.
	/// </summary>
	public Unit GetUnit(string unitName)
	{
		if(m_allUnits.ContainsKey(unitName))
		{
			return m_allUnits[unitName];
		}
		
		return null;
	}

	/// <summary>
	/// Clamps z to -10..10, shifts it to 0..20, and maps each 4-unit band to a lane, clamped to
	/// 0..4. Example: z = -3 gives 7 / 4 = 1.75, so lane 1. z = 10 gives 20 / 4 = 5, clamped to
	/// lane 4.
	/// </summary>
	public LaneScript GetLaneFromPosSafe(Vector3 pos)
	{
		float ypos = Mathf.Clamp(pos.z, -10.0f, 10.0f) + 10.0f;
		return lanes[Mathf.Clamp((int)(ypos / 4.0f), 0, 4)];
	}

	/// <summary>
	/// Returns null outside |z| ≤ 10 and |x| ≤ 16. Otherwise it uses the same banding as
	/// GetLaneFromPosSafe.
	/// </summary>
	public LaneScript GetLaneFromPos(Vector3 pos)
	{
		if(Mathf.Abs(pos.z) > 10.0f || Mathf.Abs(pos.x) > 16.0f)
		{
			return null;
		}

		return GetLaneFromPosSafe(pos);
	}
	
	
	/// <summary>
	/// Returns player 2 whatever its type.
	/// </summary>
	public PlayerData GetAI()
	{
		return m_player2;
	}
	
	/// <summary>
	/// Any argument that is not player 1, including null, yields player 1.
	/// </summary>
	public PlayerData OtherPlayer(PlayerData player)
	{
		return (player == m_player1 ? m_player2 : m_player1);
	}
	
	/// <summary>
	/// Returns null for a player that is neither of the two sides.
	/// </summary>
	public List<Unit> GetPlayerUnits(PlayerData player)
	{
		if(player == player1)
		{
			return player1Units;
		}
		else if(player == player2)
		{
			return player2Units;
		}
		
		return null;
	}

	/// <summary>
	/// Player 1 is checked first, so if both sides have an AI, player 1's units are returned. Null
	/// when neither has one.
	/// </summary>
	public List<Unit> GetAIUnits()
	{
		if(player1.AI != null)
		{
			return player1Units;
		}
		else if(player2.AI != null)
		{
			return player2Units;
		}
		
		return null;
	}	
	
	/// <summary>
	/// Each element of the side's building array must be non-null, because GetComponentInChildren
	/// is called on it unchecked.
	/// </summary>
	public List<Building> GetPlayerBuildings(PlayerData player)
	{	
		List<Building> bldgList = new List<Building>();
		
		GameObject[] activeBuildings = player.battlefieldSide == PlayerData.BATTLEFIELD_SIDE.SIDE_LEFT ? leftBuildings : rightBuildings;
		
		foreach(GameObject go in activeBuildings)
		{
			Building building = go.GetComponentInChildren<Building>();
			if(building != null)
			{
				bldgList.Add(building);
			}
		}
		
		return bldgList;		
	}
	
	public List<Unit> player1Units { get; private set; }
	public List<Unit> player2Units { get; private set; }
	/// <summary>
	/// Created in Awake with five entries, one per lane ID.
	/// </summary>
	public List<Unit>[] laneUnits { get; private set; }

	/// <summary>
	/// Filled by AddUnitTypeSpawned and read by CheckForEndOfMatchAchivements. Both lists are
	/// public, so other code can change them directly.
	/// </summary>
	public List<string> m_typeOfUnitsSpawnedWithPlasma = new List<string>();
	public List<string> m_typeOfUnitsSpawned = new List<string>();

	/// <summary>
	/// True when any of player 1's units with the matching definition ID has the stikk bomb ability
	/// and its bConsumed is false. Player 1 is checked whether or not it is the active player.
	/// </summary>
	public bool PlayerStikkBombUnitSpawned()
	{
		foreach (Unit unit in player1Units)
		{
			if (unit.m_unitDefinition.ID == "Ork")
			{
				if (unit.m_unitDefinition.abilities.Find(delegate(UnitAbility n) { return n.ID == "AThrowGrenadeStikkBomb"; }) != null)
				{
					if (unit.m_unitDefinition.abilities.Find(delegate(UnitAbility n) { return n.ID == "AThrowGrenadeStikkBomb"; }).bConsumed == false)
					{
						return true;
					}
				}
			}
		}

		return false;
	}
}
