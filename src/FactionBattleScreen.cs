/*
 * Runs the multiplayer matchmaking screen. It starts a search when shown, switches to a found-game
 * panel when NetworkController reports a match, and starts the battle when both players press
 * fight or a 45-second countdown expires. Each peer keeps its own state, kept in step by RPCs for
 * the map, each player's name, record and faction, and ready presses. Both timers use negative
 * values to mean inactive, and Update drives them. A search that runs past the timeout offers raid
 * mode or continued searching through a popup.
 */
using UnityEngine;
using System;

public class FactionBattleScreen : BasicScreen 
{
	public GameObject m_searchingForGameItemsRoot;
	public GameObject m_gameFoundItemsRoot;
	
	public UILabel m_mapNameLabel;
	public UILabel m_battleCountdownLabel;

	public GameObject m_fightButton;
    public GameObject m_cancelFightButton;
    
    public MenuButton2 m_skipButton;
    public UILabel m_skipsRemainingLabel;
	
	public UILabel m_searchingLabel;
	public MenuButton2 m_backButton;
	public UISprite m_mapSprite;
    public UIPanel m_mapPanel;
    public UISprite m_mapBorder;

	public GameObject m_myReadyLabel;
	public UILabel m_myNameLabel;
    public UILabel m_myStats;	
    public UISprite m_myStatBox;
    public UISprite m_myFlagBox;

	public GameObject m_theirReadyLabel;
	public UILabel m_theirNameLabel;		
    public UILabel m_theirStats;	
    public UISprite m_theirStatBox;
    public UISprite m_theirFlagBox;	
	
	/// <summary>
	/// Seconds from finding a game until the battle starts without both ready presses.
	/// </summary>
	readonly float BATTLE_COUNTDOWN_TIMEOUT = 45.0f;
	/// <summary>
	/// Map skips per visit to the screen; reset in OnBecameActive.
	/// </summary>
	readonly int NUM_SKIPS = 2;

    float m_gameSearchTimer = 0.0f;
    float m_battleCountdownTimer = -1.0f;
		
	int m_fightPressedCount;
    int m_skipsRemaining;

    /// <summary>
    /// Last whole second for which the countdown sound played; only seconds 11 and below play it.
    /// </summary>
    int m_previousCount = 12;

    public UIAtlas m_flagAtlas;
	
	ConfirmPopup m_timeOutPopup;
	
	public NetworkViewID networkViewID
    {
        get { return networkView.viewID; }
        set { networkView.viewID = value; }
    }
			
	protected override void OnBecameActive()
	{
		if(NetworkController.Instance.JoiningFriendGame)
		{
			m_searchingLabel.text = StringDB.Get("S_FRIEND_WAIT");
		}
		else
		{
			m_searchingLabel.text = StringDB.Get("S_GAME_SEARCH");
		}
		
		m_backButton.gameObject.SetActive(true);
		
		m_gameSearchTimer = 0.0f;
		m_battleCountdownTimer = -1.0f;
        NetworkController.Instance.SearchForGames(OnGameFound, ErrorWhileSearchingForGames);
	
        m_searchingForGameItemsRoot.SetActive(true);
        m_gameFoundItemsRoot.SetActive(false);

        m_skipsRemaining = NUM_SKIPS;

        m_skipsRemainingLabel.text = StringDB.Get("S_SKIPS_REMAINING").Replace("%X%", m_skipsRemaining.ToString());

        SeLevelDetails();
	}
	
	void Update()
	{
		// Counts only while non-negative; OnGameFound, the error handler and both popup answers
		// set it to -1 to stop it.
		if(m_gameSearchTimer >= 0.0f)
		{
            m_gameSearchTimer += Time.deltaTime;
			
			// Players joining a friend's game never get the timeout popup.
			if(m_gameSearchTimer >= NetworkController.GAME_SEARCH_TIMEOUT && NetworkController.Instance.JoiningFriendGame == false)
			{
				m_timeOutPopup = (ConfirmPopup)m_frontEnd.FindPopup("ConfirmPopup");
				m_timeOutPopup.ShowChoicePopup("S_ATTENTION", "S_GAME_SEARCH_TIMEOUT", this.gameObject, "EnterRaidMode", "KeepSearching");
				m_backButton.gameObject.SetActive(false);
			}
        }
        
		if(m_battleCountdownTimer > 0)
		{
			m_battleCountdownTimer -= Time.deltaTime;
			TimeSpan t = TimeSpan.FromSeconds(m_battleCountdownTimer);
			// Minutes and seconds are printed without padding, so 65.4 s left shows as 1:5.
			m_battleCountdownLabel.text = StringDB.Get("S_BATTLE_TIMER") + string.Format("{0}:{1}", t.Minutes.ToString(), t.Seconds.ToString());
			
			if(m_battleCountdownTimer <= 0)
			{
				EnterMultiplayerBattle();
			}


            // Plays one tick per whole second from 11 down: at 10.98 the value 10 is below the
            // stored 11, so the sound plays and 10 is stored.
            if (m_battleCountdownTimer <= 11 && (int)Mathf.Abs(m_battleCountdownTimer) < m_previousCount)
            {
                m_previousCount = (int)Mathf.Abs(m_battleCountdownTimer);
                AudioController.PlayEvent("UI_MP_COUNTDOWN");
            }
        }

        // Keeps the map panel's clip width at 90% of the border's x scale (400 gives 360), writing
        // the panel only when the width changes.
        Vector4 clipRange = m_mapPanel.clipRange;
        clipRange.z = m_mapBorder.transform.localScale.x * 0.9f;

        if (clipRange.z != m_mapPanel.clipRange.z)
        {
            m_mapPanel.clipRange =  clipRange;
        }
    }
	
	protected override void OnBecameInactive()
	{
		// Undoes the registration made in OnGameFound.
		NetworkController.Instance.UnregisterMultiplayerLeaveCallback(OtherPersonQuit);
		
		m_searchingForGameItemsRoot.SetActive(false);
		m_gameFoundItemsRoot.SetActive(false);
	}
	
	/// <summary>
	/// Called by NetworkController on a match. Only the server picks the map, and RPCMode.All also
	/// runs SetCurrentMap locally, so both peers set the same level index.
	/// </summary>
	void OnGameFound()
	{
		NetworkController.Instance.RegisterMultiplayerLeaveCallback(OtherPersonQuit);
		
		m_gameFoundItemsRoot.SetActive(true);
		m_searchingForGameItemsRoot.SetActive(false);
        m_fightPressedCount = 0;

        m_fightButton.SetActive(true);
        m_cancelFightButton.SetActive(false);
		
		m_myReadyLabel.SetActive(false);
		m_theirReadyLabel.SetActive(false);
		
		m_gameSearchTimer = -1.0f;
		// A pending timeout popup is closed because the search has succeeded.
		if(m_timeOutPopup != null)
		{
		    m_frontEnd.DismissPopup(m_timeOutPopup);
            m_backButton.gameObject.SetActive(true);
        }
		
		m_battleCountdownTimer = BATTLE_COUNTDOWN_TIMEOUT;
		
		SetMyPlayerData();
		
		//pick the level
        if (NetworkController.Instance.IsServer())
        {           
            networkView.RPC("SetCurrentMap", RPCMode.All, LevelDefinitionManager.Instance.CurrentLevelIndex());
        }
	
	}
	
	void ErrorWhileSearchingForGames()
	{
		// Stopping the timer keeps the timeout popup from appearing over the error popup, whose
		// answer leaves through ActuallyLeave.
		m_gameSearchTimer = -1.0f;
		ConfirmPopup popup = (ConfirmPopup)m_frontEnd.FindPopup("ConfirmPopup");
        popup.ShowInfoPopup("S_ATTENTION", "S_NETWORK_ERROR", this.gameObject, "ActuallyLeave", "S_OK");
		m_backButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Inside a game, leaving needs confirmation, answered by BackOutManually; otherwise leaving is
	/// immediate.
	/// </summary>
	public override void OnBackButton()
	{
		if(NetworkController.Instance.InMultiplayerGame())
		{
			ConfirmPopup popup = (ConfirmPopup)m_frontEnd.FindPopup("ConfirmPopup");
			popup.ShowChoicePopup("S_ATTENTION", "S_ABOUT_TO_LEAVE_GAME", this.gameObject, "BackOutManually", string.Empty);
		}
		else
		{
			ActuallyLeave();
		}
	}
	
    void BackOutManually()
    {
        NetworkController.Instance.UnregisterMultiplayerLeaveCallback(OtherPersonQuit);
        ActuallyLeave();
    }
	
	/// <summary>
	/// Also an RPC target: called locally during a game, it asks the other peer to run it, then
	/// leaves the session and goes back a screen.
	/// </summary>
	[RPC] void ActuallyLeave()
	{
		if(NetworkController.Instance.InMultiplayerGame())
		{
            networkView.RPC("ActuallyLeave", RPCMode.Others);
		}

        NetworkController.Instance.LeaveMultiplayer();
		
		base.OnBackButton();
	}
	
	void OtherPersonQuit()
	{
		ConfirmPopup popup = (ConfirmPopup)m_frontEnd.FindPopup("ConfirmPopup");
		popup.ShowInfoPopup("S_ATTENTION", "S_OPPONENT_LEFT_GAME", this.gameObject, "ActuallyLeave", "S_OK");
	}
	
	/// <summary>
	/// The local call passes pressedByMe true to update this player's ready marker; peers receive
	/// false and update the opponent's marker. Both sides count the press.
	/// </summary>
	void OnFightPressed()
	{
		OnFightPressedNetwork(true, true);
        networkView.RPC("OnFightPressedNetwork", RPCMode.Others, true, false);

        m_fightButton.SetActive(false);
        m_cancelFightButton.SetActive(true);
	}

    void OnCancelFightPressed()
    {
        OnFightPressedNetwork(false, true);
        networkView.RPC("OnFightPressedNetwork", RPCMode.Others, false, false);

        m_fightButton.SetActive(true);
        m_cancelFightButton.SetActive(false);
    }

    /// <summary>
    /// Either player can skip. Each skip cycles to the next level and broadcasts its index to both
    /// peers, and the button locks once none remain.
    /// </summary>
    void OnSkipPressed()
    {
        if (m_skipsRemaining > 0)
        {
            m_skipsRemaining--;
            m_skipsRemainingLabel.text = StringDB.Get("S_SKIPS_REMAINING").Replace("%X%", m_skipsRemaining.ToString());

            if (m_skipsRemaining <= 0)
            {
                m_skipButton.locked = true;
                m_skipButton.SyncChildren();
            }

            LevelDefinitionManager.Instance.CycleLevel();
            networkView.RPC("SetCurrentMap", RPCMode.All, LevelDefinitionManager.Instance.CurrentLevelIndex());
        }
    }

	/// <summary>
	/// Each peer calls this on its own when its counter or countdown completes.
	/// </summary>
	void EnterMultiplayerBattle()
	{
		AudioController.PlayEvent("UI_PLAY");
        NetworkController.Instance.LoadLevel(LevelDefinitionManager.Instance.CurrentLevel.LevelEnum);
	}
	
	/// <summary>
	/// Answer to the timeout popup, named as a string in that call; it leaves matchmaking and loads
	/// the battlefield scene in raid mode.
	/// </summary>
	void EnterRaidMode()
	{
		m_gameSearchTimer = -1.0f;
		m_timeOutPopup = null;
		Game.Instance.SetRaidMode(true);
		
		NetworkController.Instance.LeaveMultiplayer();
		
		Game.Instance.LoadScene(Game.Scene.SCENE_BATTLEFIELD);
		FrontEndController.Instance.ActivateFullscreenBorder(false);
		m_backButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The other timeout answer: it disables the timer so the popup isn't raised again, while the
	/// search itself keeps running.
	/// </summary>
	void KeepSearching()
	{
		m_gameSearchTimer = -1.0f;
		m_timeOutPopup = null;
		
		m_backButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Sprite names are built from the derived faction ID, e.g. "&lt;id&gt;_stats_box" and
	/// "&lt;id&gt;_profile_active". The same ID is sent to the opponent so their screen builds the
	/// same names.
	/// </summary>
	void SetMyPlayerData()
	{
		Vector3 namePos = m_myNameLabel.gameObject.transform.position;
		namePos.z = -1.52f;
		m_myNameLabel.gameObject.transform.position = namePos;
		
		m_myNameLabel.text = Game.Instance.multiPlayerProfile.PlayerName();

        string factionID = FactionManager.Instance.CurrentFaction.DerivedFactionID;
        m_myStatBox.spriteName = factionID + "_stats_box";
        m_myFlagBox.atlas = m_flagAtlas;
        m_myFlagBox.spriteName = factionID + "_profile_active";

		string winLossRecord = Game.Instance.fileController.currentMultiplayerProfile.GetWinLossRecord();
		
        m_myStats.text = winLossRecord;

		networkView.RPC("RecieveOtherPlayerData", RPCMode.Others, winLossRecord, m_myNameLabel.text, factionID);

    }

    void SeLevelDetails()
    {
        m_mapSprite.spriteName = LevelDefinitionManager.Instance.CurrentLevel.MapScreenTextureName;
        m_mapNameLabel.text = LevelDefinitionManager.Instance.CurrentLevel.InterfaceName;
    }

	#region networkFunctions
    /// <summary>
    /// networkView.RPC finds these methods by their string names, so renaming one breaks its calls.
    /// </summary>
    [RPC] void SetCurrentMap(int mapID)
    {
        LevelDefinitionManager.Instance.SetCurrentLevelFromID(mapID);
        SeLevelDetails();
    }

	[RPC] void RecieveOtherPlayerData(string winLossRecord, string playerName, string factionId)
	{
		Vector3 namePos = m_theirNameLabel.gameObject.transform.position;
		namePos.z = -1.52f;
		m_theirNameLabel.gameObject.transform.position = namePos;
		
		m_theirStats.text = winLossRecord;	
		m_theirNameLabel.text = playerName;

        m_theirStatBox.spriteName = factionId + "_stats_box";
        m_theirFlagBox.atlas = m_flagAtlas;
        m_theirFlagBox.spriteName = factionId + "_profile_active";
	}
	
	/// <summary>
	/// Each peer counts ready presses from both players: a press adds 1 and a cancel subtracts 1,
	/// so two presses without cancels start the battle. For the local player, readying hides the
	/// skip count and locks the skip button, and cancelling unlocks it only while skips remain.
	/// </summary>
	[RPC] void OnFightPressedNetwork(bool wasPressed, bool pressedByMe)
	{
		if(pressedByMe)
		{
			m_myReadyLabel.SetActive(wasPressed);

            m_skipsRemainingLabel.gameObject.SetActive(!wasPressed);

            if (m_skipsRemaining > 0 && !wasPressed)
            {
                m_skipButton.locked = false;
            }
            else
            {
                m_skipButton.locked = true;
            }

            m_skipButton.SyncChildren();
		}
		else
		{
			m_theirReadyLabel.SetActive(wasPressed);
		}
		
		if(wasPressed)
		{
			m_fightPressedCount++;
		}
		else
		{
			m_fightPressedCount--;
		}
		
		if(m_fightPressedCount >= 2)
		{
			EnterMultiplayerBattle();
		}
		
	}
	#endregion
}
