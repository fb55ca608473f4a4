/*
 * Drives the multiplayer faction selection screen. On activation it turns each faction's server
 * score into a percentage, colours the territory map and fills the badge and campaign labels, then
 * rebuilds one button per faction template from a prefab. OnBecameActive must fill
 * m_factionPercentages before RefreshButtons reads it. Faction buttons send presses back to
 * OnFactionChangePressed or OnPressDLC, and the other handlers lead to the archive panel, the
 * skill tree scene, the main menu or the Faction Battle Screen. Online actions pass through
 * CheckInternetAndShowPopups, which shows a popup and returns false unless the device is online
 * and, when asked, the full in-game assets are available.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactionSelectScreen : BasicScreen
{
    protected override bool ActivateOnStart { get { return true; } }

    /// <summary>
    /// Share of the combined score for each faction, from 0 to 100, kept unrounded so the territory
    /// map can do its own rounding.
    /// </summary>
    private float m_darkAngelsPercent;
    private float m_orkPercent;
    private float m_imperialGuardPercent;
	
	public GameObject m_titleBar;
	
	public GameObject m_factionPanel;
	public GameObject m_mostPlayedBadge;
	public GameObject m_campaignLabel;
	public FactionAtlasLoader m_factionAtlasLoader;
	
	public GameObject m_factionButtonPrefab;
	/// <summary>
	/// Buttons created by RefreshButtons. They are destroyed and the list is cleared on each
	/// rebuild, and the archive handlers show or hide every entry.
	/// </summary>
	private List<GameObject> m_factionButtons = new List<GameObject>();
	
	/// <summary>
	/// Rounded percentage strings keyed by FactionID, filled only for DarkAngels, Orks and ImpG in
	/// OnBecameActive.
	/// </summary>
	private Dictionary<string, string> m_factionPercentages = new Dictionary<string, string>();
	
	/// <summary>
	/// Objects hidden while the archive panel is open and shown again by OnBackFromArchivePressed.
	/// </summary>
	public GameObject[] m_hideOnArchive;
	
	public GameObject m_archivePanel;
	
	public UISprite[] m_campaignBadges;
	public UILabel m_wins;
	public UILabel m_losses;
	public UILabel m_campaigns;
	public UILabel m_rankInfo;
	public UISprite m_rankBox;
	public UILabel m_factionPoints;
	
	public FactionAtlasLoader m_archiveFactionAtlasLoader;
	
	public DefaultButton m_friendButton;
	
	public GameObject m_debugMatchamkingLabel;
	
	/******************************************************************
	FactionButtons
	******************************************************************/
	private void RefreshButtons()
	{
        //sync friends button
        SyncFreindsButton();

		// Old buttons are destroyed first so repeated activations do not stack duplicate buttons
		// under the panel.
		foreach( GameObject go in m_factionButtons )
		{
			NGUITools.Destroy( go );
		}
		m_factionButtons.Clear();
		
		if( m_factionPanel != null )
		{
			UIDraggablePanel panel = m_factionPanel.GetComponent<UIDraggablePanel>();
			panel.ResetPosition();
			Vector3 scenarioButtonLocalPos;
			
			scenarioButtonLocalPos = new Vector3();
			// Every button shares x = 50 and z = -0.6; only y changes from button to button.
			scenarioButtonLocalPos.x = 50;
			scenarioButtonLocalPos.y = 0;
			scenarioButtonLocalPos.z = -0.6f;
			
			// Backwards is intentional
			for(int i=FactionManager.Instance.GetFactionNo() -1; i>=0;--i)
			{
				// Because y grows by each button's MainBG localScale.y as the index falls, faction
				// 0 gets the largest y. With three factions and backgrounds 100 tall, indices 2, 1
				// and 0 land at y 100, 200 and 300.
				Faction faction = FactionManager.Instance.GetFactionTemplate( i );
				
				GameObject scenarioButton = NGUITools.AddChild( m_factionPanel, m_factionButtonPrefab );
				scenarioButton.name = faction.FactionID + " Button";
				m_factionButtons.Add( scenarioButton );
				
				UISlicedSprite[] allSprites = scenarioButton.GetAllComponentsInChildren<UISlicedSprite>();
				UISlicedSprite backgroundSprite = null;
				foreach( UISlicedSprite mySprite in allSprites )
				{
					// If several children are named MainBG the last one found is used. With none,
					// y is not increased and the button takes the previous button's position.
					if( mySprite.name == "MainBG" )
					{
						backgroundSprite = mySprite;
					}
				}
				
				MenuButton2[] allButtons = scenarioButton.GetAllComponentsInChildren<MenuButton2>();			
				foreach( MenuButton2 mybutton in allButtons )
				{
					// Every Archive button gets sprites built from the FactionID and reports to
					// this screen. Only the DarkAngels one starts visible, and
					// OnFactionChangePressed later shows just the selected faction's.
					if( mybutton.name == "Archive" )
					{
						mybutton.normalBackdropSprite = "ARCHIVE_" + faction.FactionID + "_static";
						mybutton.lockedBackdropSprite = mybutton.normalBackdropSprite;
						mybutton.pushedBackdropSprite = mybutton.normalBackdropSprite;
						mybutton.hoverBackdropSprite = "ARCHIVE_" + faction.FactionID + "_focus";
						mybutton.target = base.gameObject;
						if( faction.FactionID != "DarkAngels" )
						{
							NGUITools.SetActive( mybutton.gameObject, false );
						}
					}	
				}
				
				
				if( backgroundSprite != null ) 
				{
					scenarioButtonLocalPos.y += backgroundSprite.transform.localScale.y;
				}
				
				scenarioButton.transform.localPosition = scenarioButtonLocalPos;
				
				MenuButton2 button = scenarioButton.GetComponentInChildren<MenuButton2>();
				
				UILabel normalLabel = null;
				UILabel dlcLabel = null;
				
				UILabel[] allLabels = scenarioButton.GetComponentsInChildren<UILabel>();
				// Every label is set to move up by 25. The label named DLCLabel is kept apart, and
				// each other label overwrites normalLabel, so the last non-DLC label found becomes
				// the faction label.
				foreach( UILabel label in allLabels )
				{
                    label.m_bMoveUp = true;
                    label.moveBy = 25;
					if( label.name == "DLCLabel" )
					{
						dlcLabel = label;
					}
					else
					{
						normalLabel = label;
					}
				}
				
				if( button != null )
				{
					// The dictionary indexer throws KeyNotFoundException if FactionID is not one
					// of the three keys filled in OnBecameActive. The text reads as the interface
					// name followed by, for example, ": 75%".
					button.labelText = faction.FactionInterfaceName + ": " + m_factionPercentages[ faction.FactionID ] + "%";
					if( normalLabel != null )
					{
						normalLabel.text = button.labelText;
						Vector3 newPosition = normalLabel.transform.localPosition;
						// Russian text is placed 20 units higher than in other languages.
						if( Application.systemLanguage == SystemLanguage.Russian )
						{
							newPosition.y = normalLabel.transform.localPosition.y + 20;
						}
						normalLabel.transform.localPosition = newPosition;
						
						// The button's normal and pushed label colours are set to the same faction
						// colour as the label.
						if( m_factionAtlasLoader != null )
						{
							normalLabel.color = m_factionAtlasLoader.GetLabelColourForFaction( faction.FactionID );
							button.normalLabelColour = normalLabel.color;
							button.pushedLabelColour = normalLabel.color;
						}
					}
					button.target = base.gameObject;
					button.functionName = "OnFactionChangePressed";
					// The press carries DerivedFactionID, not FactionID; the selection loop below
					// matches it against CurrentFaction.DerivedFactionID.
					button.SetExtraFunctionData( faction.DerivedFactionID );
					button.normalBackdropSprite = faction.FactionID + "_faction_box";
					button.pushedBackdropSprite = faction.FactionID + "_faction_box";
					button.hoverBackdropSprite = faction.FactionID + "_faction_box";
					button.lockedBackdropSprite = faction.FactionID + "_faction_box";
					// When HasDLC is true, the DLC label is hidden and presses select the faction.
					// Otherwise the DLC label stays and the press goes to OnPressDLC.
					if( faction.HasDLC() )
					{
						dlcLabel.enabled = false;
					}
	                else
	                {
	                    button.functionName = "OnPressDLC";
	                }
					
					button.SyncChildren();
				}
			}
			panel.ResetPosition();
			panel.Scroll( -0.5f );
			// Re-selects the current faction's button so its Archive child is the only one shown.
			// The loop stops at the first match; if none matches, the Archive visibility set above
			// is left as is.
			foreach( GameObject faction in m_factionButtons )
			{
				MenuButton2 button = faction.GetComponentInChildren<MenuButton2>();
				if( button != null && button.GetExtraFunctionData() == FactionManager.Instance.CurrentFaction.DerivedFactionID )
				{
					OnFactionChangePressed( faction );
					break;
				}
			}
			
		}
		
	}

    /// <summary>
    /// Swaps the friend button text depending on whether NetworkController reports pending invites.
    /// RefreshButtons calls this on every rebuild.
    /// </summary>
    public void SyncFreindsButton()
    {
        if (NetworkController.Instance.HasPendingInvites())
        {
            m_friendButton.labelText = "S_JOIN_FRIEND_GAME";
        }
        else
        {
            m_friendButton.labelText = "S_FRIENDS";
        }
        m_friendButton.SyncChildren();
    }
	/// <summary>
	/// The order matters: percentages are computed first, then RefreshButtons reads them, and
	/// OnBackFromArchivePressed runs last so the new buttons are shown and the archive panel is
	/// hidden.
	/// </summary>
	protected override void OnBecameActive()
	{
		FactionTerritoryMap map = base.gameObject.GetComponent<FactionTerritoryMap>();
		
		float numDAVictories = NetworkController.SERVERCOMMS.GetFactionScore(Game.Instance.fileController.MultiplayerProfileFromFaction("DarkAngels").faction.ServerID );
		float numOrkVictories = NetworkController.SERVERCOMMS.GetFactionScore(Game.Instance.fileController.MultiplayerProfileFromFaction("Orks").faction.ServerID );
		float numImperialVictories = NetworkController.SERVERCOMMS.GetFactionScore(Game.Instance.fileController.MultiplayerProfileFromFaction("ImpG").faction.ServerID );
		
		float totalTerritories = numDAVictories + numOrkVictories + numImperialVictories;
		
		// A zero total gives 0 for every faction instead of dividing by zero. Example: scores 3, 1
		// and 0 give a total of 4 and percentages 75, 25 and 0.
		m_darkAngelsPercent = totalTerritories > 0 ? numDAVictories / totalTerritories * 100 : 0;
		m_orkPercent = totalTerritories > 0 ? numOrkVictories / totalTerritories * 100 : 0;
		m_imperialGuardPercent = totalTerritories > 0 ? numImperialVictories / totalTerritories * 100 : 0;
		
		// Each share is rounded on its own, so the shown numbers need not add up to 100: three
		// equal scores give 33.3 each, shown as 33, 33 and 33.
		int DAInt = Mathf.RoundToInt(m_darkAngelsPercent);
		int OInt = Mathf.RoundToInt(m_orkPercent);
		int IInt = Mathf.RoundToInt( m_imperialGuardPercent );
		
		m_factionPercentages["DarkAngels"] = DAInt.ToString();
		m_factionPercentages["Orks"] = OInt.ToString();
		m_factionPercentages["ImpG"] = IInt.ToString();
		
		map.SetMapTerritoryPercentage( m_darkAngelsPercent, m_orkPercent, m_imperialGuardPercent );
		
		UISprite badgeSprite = m_mostPlayedBadge.GetComponentInChildren<UISprite>();
		if( badgeSprite != null )
		{
			badgeSprite.spriteName = NetworkController.SERVERCOMMS.GetMostPlayedFactionId() + "_mp_faction_badge";
		}
		
		UILabel campaignLabel = m_campaignLabel.GetComponentInChildren<UILabel>();
		if( campaignLabel != null )
		{
			campaignLabel.text = StringDB.Get("S_CAMPAIGN") + "\n" + NetworkController.SERVERCOMMS.GetCurrentCampaign();
		}
		
		RefreshTitleLabel();
		RefreshButtons();
		OnBackFromArchivePressed();
		
		// In non-final builds, the debug label is visible only while matchmaking is switched off.
		if(Versions.finalBuild == false)
		{
			m_debugMatchamkingLabel.SetActive(NetworkController.USE_MATCHMATKING == false);
		}
	}
	
	/// <summary>
	/// Shows the profile's current faction title, or the StringDB text for S_FACTION_SELECT when no
	/// multiplayer profile is loaded.
	/// </summary>
	private void RefreshTitleLabel()
	{
		UILabel label = m_titleBar.GetComponentInChildren<UILabel>();
		if( label != null )
		{
            if (Game.Instance.fileController.currentMultiplayerProfile != null)
            {
                label.text = Game.Instance.fileController.currentMultiplayerProfile.currentFactionTitle;
            }
            else
            {
                label.text = StringDB.Get("S_FACTION_SELECT");
            }
		}
	}
	
	/// <summary>
	/// Swaps the faction list for the archive panel and fills it from the current multiplayer
	/// profile. The profile must be non-null here because it is read without a check.
	/// </summary>
	private void OnArchivePressed()
	{
		foreach( GameObject go in m_hideOnArchive )
		{
			NGUITools.SetActive( go, false );
		}
		
		foreach( GameObject go in m_factionButtons )
		{
			NGUITools.SetActive( go, false );
		}
		
		NGUITools.SetActive( m_archivePanel, true );
		
		m_wins.text = Game.Instance.fileController.currentMultiplayerProfile.GetLifeTimeWins().ToString();
		m_campaigns.text = Game.Instance.fileController.currentMultiplayerProfile.GetNumCampaigns().ToString();
		m_losses.text = Game.Instance.fileController.currentMultiplayerProfile.GetLifeTimeLosses().ToString();
		m_rankInfo.text = Game.Instance.fileController.currentMultiplayerProfile.currentFactionTitleInfo;
		
		m_factionPoints.text = StringDB.Get("S_TOTAL_FACTION_POINTS") + " " + Game.Instance.fileController.currentMultiplayerProfile.factionPoints.ToString();
		string currentFactionID = FactionManager.Instance.CurrentFaction.FactionID;
		
		m_rankBox.spriteName = currentFactionID + "_faction_box";
		
		int badegeCount = 0;
		
		// Shows the first N badge sprites, where N is NumberCampaignBadgesEarnt, and hides the
		// rest. With five sprites and two badges earned, sprites 0 and 1 show the current
		// faction's badge and 2 to 4 are hidden; badges beyond the array length are never shown.
		foreach( UISprite sprite in m_campaignBadges )
		{
			if( Game.Instance.fileController.currentMultiplayerProfile.NumberCampaignBadgesEarnt() > badegeCount )
			{
				sprite.spriteName = currentFactionID + "_mp_faction_badge";
				NGUITools.SetActive( sprite.gameObject, true );
				badegeCount++;
			}
			else
			{
				NGUITools.SetActive( sprite.gameObject, false );
			}
		}
		
		
		m_archiveFactionAtlasLoader.OnChangeFaction();
		
	}
	
	/// <summary>
	/// Opening the skill tree needs only a connection, not the full in-game asset gate.
	/// </summary>
	private void OnSkillsPressed()
	{
		if( CheckInternetAndShowPopups(false) == true )
		{
			ControllerSkills.SetMultiplayerSkillTree( true );
			Game.Instance.LoadScene( Game.Scene.SCENE_SKILL_TREE );
		}
	}
	
	/// <summary>
	/// Reverses OnArchivePressed. OnBecameActive also calls it so each activation starts on the
	/// faction list.
	/// </summary>
	private void OnBackFromArchivePressed()
	{
		foreach( GameObject go in m_hideOnArchive )
		{
			NGUITools.SetActive( go, true );
		}
		
		foreach( GameObject go in m_factionButtons )
		{
			NGUITools.SetActive( go, true );
		}
		
		NGUITools.SetActive( m_archivePanel, false );
	}
	
	/// <summary>
	/// Hides every Archive button, asks m_frontEnd to switch to the pressed button's extra data (a
	/// DerivedFactionID), then shows only the Archive button found under the pressed MenuButton2.
	/// RefreshButtons also calls this to mark the current faction.
	/// </summary>
	private void OnFactionChangePressed( GameObject button )
	{
		foreach( GameObject faction in m_factionButtons )
		{
			MenuButton2[] allButtons = faction.GetAllComponentsInChildren<MenuButton2>();			
			foreach( MenuButton2 mybutton in allButtons )
			{
				if( mybutton.name == "Archive" )
				{
					NGUITools.SetActive( mybutton.gameObject, false );
				}
			}
		}
		
		if( button != null )
		{
			MenuButton2 targetButton = button.GetComponentInChildren<MenuButton2>();
			if( targetButton != null )
			{
				m_frontEnd.ChangeFaction( targetButton.GetExtraFunctionData() );
			}
			MenuButton2[] allButtons = targetButton.GetAllComponentsInChildren<MenuButton2>();			
			foreach( MenuButton2 mybutton in allButtons )
			{
				if( mybutton.name == "Archive" )
				{
					NGUITools.SetActive( mybutton.gameObject, true );
				}
			}
		}
	}

    /// <summary>
    /// Ignores which button was pressed. It flags the main menu to load DLC on start and then loads
    /// that scene.
    /// </summary>
    private void OnPressDLC(GameObject button)
    {
        InterfaceMainMenu.LOAD_DLC_ON_START = true;
        Game.Instance.LoadScene(Game.Scene.SCENE_MAIN_MENU);
    }
	
	/// <summary>
	/// Needs both a connection and the full asset gate before the Faction Battle Screen opens.
	/// </summary>
	private void OnFactionPressed()
	{
        if (CheckInternetAndShowPopups(true) == true)
        {
            m_frontEnd.ChangeScreen("Faction Battle Screen");
        }
	}
	
	/// <summary>
	/// Checks for invites asynchronously. InviteCheckComplete then joins a pending friend game or
	/// sends an invite, and InviteSendComplete opens the battle screen only if an invite was sent.
	/// </summary>
	private void OnSkirmishPressed()
	{
        if(CheckInternetAndShowPopups(true) == true)
        {
            OnlineServices.Instance.CheckForInvites(true, InviteCheckComplete);
        }
	}

    private void InviteCheckComplete()
    {
        if (NetworkController.Instance.HasPendingInvites())
        {
            NetworkController.Instance.SetJoiningFriendGame();

            m_frontEnd.ChangeScreen("Faction Battle Screen");
        }
        else
        {
            OnlineServices.Instance.InviteFriendToJoinMultiplayerGame(InviteSendComplete);
        }
    }

    private void InviteSendComplete(bool sent, string hostName)
    {
        // When sent is false nothing happens and the player stays on this screen; hostName is not
        // read.
        if (sent)
        {
            NetworkController.Instance.SetJoiningFriendGame();

            m_frontEnd.ChangeScreen("Faction Battle Screen");
        }
    }

	private void OnMainMenuPressed()
	{
		Game.Instance.LoadScene( Game.Scene.SCENE_MAIN_MENU );
	}
	
	/// <summary>
	/// Runs the base handling first, then refreshes the faction atlas and the title, whose text
	/// comes from the profile's current faction title.
	/// </summary>
	public override void OnFactionChange()
	{
		base.OnFactionChange();
		if( m_factionAtlasLoader != null )
		{
			m_factionAtlasLoader.OnChangeFaction();
		} 
		RefreshTitleLabel();
	}

    /// <summary>
    /// Returns true only when NetworkController reports online and either the asset gate is open or
    /// andCheckAssets is false. Otherwise it shows exactly one popup and returns false: missing
    /// assets; S_NO_INTERNET when the device is unreachable or has only carrier data; or
    /// S_NO_SERVER when a local network is reachable but the game is not online.
    /// </summary>
    private bool CheckInternetAndShowPopups(bool andCheckAssets)
    {
        if (PackMan.Instance.AssetGateIsOpen(PackMan.AssetType.AT_IN_GAME_FULL) || !andCheckAssets)
        {
            if (NetworkController.Instance.IsOnline())
            {
                return true;
            }
            else if (Application.internetReachability == NetworkReachability.NotReachable
                || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                ConfirmPopup conf = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
                conf.ShowInfoPopup("S_ATTENTION", "S_NO_INTERNET", this.gameObject, string.Empty, "S_OK");
            }
            else
            {
                ConfirmPopup conf = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
                conf.ShowInfoPopup("S_ATTENTION", "S_NO_SERVER", this.gameObject, string.Empty, "S_OK");
            }
        }
        else
        {
            AssetGatePopup assetGatePopup = (AssetGatePopup)FrontEndController.Instance.FindPopup("AssetGatePopup");
            assetGatePopup.ShowPopup("S_ATTENTION", "S_MISSING_ASSETS", PackMan.AssetType.AT_IN_GAME_FULL, this.gameObject, null);
        }

        return false;
    }

    private void OnDebugPressed()
    {

        // Acts only in non-final builds, toggling matchmaking and the label that marks it as off.
        if (Versions.finalBuild == false)
        {
            NetworkController.USE_MATCHMATKING = !NetworkController.USE_MATCHMATKING;
            m_debugMatchamkingLabel.SetActive(NetworkController.USE_MATCHMATKING == false);
        }
    }
}
