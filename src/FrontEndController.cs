/*
 * Central front-end switchboard held as a singleton. Screens and popups register themselves by
 * GameObject name, and it tracks a single current screen. Changing screen deactivates the old
 * screen before activating the new one, passing each the other. A shown popup disables the current
 * screen's InterfaceCamera, and dismissing it enables the camera again. Faction changes go through
 * here so the current screen and the load screen's atlas loader are told.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndController : MonoBehaviour
{
	public GameObject m_fullscreenBorder;
	
	public static FrontEndController Instance { get; private set; }
	
	public static bool POPUP_ONSCREEN { get; private set; }
	
	private BasicScreen m_currentScreen;
	private Dictionary<string, BasicScreen> m_screens = new Dictionary<string, BasicScreen>();
	
	private Dictionary<string, BasicPopup> m_popups = new Dictionary<string, BasicPopup>();
	
	/******************************************************************
	Unity Functions : START
	******************************************************************/
	private void Awake()
	{
		// A second instance destroys its own GameObject at once, so the first one stays as
		// Instance.
		if( Instance != null )
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		Instance = this;
	}
	
	private void Start() 
	{

	}
	
	/******************************************************************
	Screens functions:
	******************************************************************/
	public void ActivateFullscreenBorder( bool activate )
	{
		m_fullscreenBorder.SetActive( activate );
	}
	
	public void RegisterScreen( BasicScreen screen )
	{
		// Names must be unique: Dictionary.Add throws ArgumentException on a repeated name. Each
		// screen starts inactive.
		m_screens.Add( screen.name, screen );
		screen.MakeActive( false, null );
	}
	
	public void UnregisterScreen( BasicScreen screen )
	{
		screen.MakeActive( false, null );
		m_screens.Remove( screen.name );
	}
	
	public BasicScreen CurrentScreen { get { return m_currentScreen; } }
	
	public BasicScreen FindScreen( string screenID )
	{
		if( m_screens.ContainsKey( screenID ) )
		{
			return m_screens[screenID];
		}
		return null;
	}
	
	private void ChangeScreenTo( BasicScreen screen )
	{
		if ( screen == null )
		{
			DebugOut.LogError( "Can't change to null screen" );
			return;
		}
		
		BasicScreen prevScreen = m_currentScreen;
		
		if( m_currentScreen != null )
		{
			m_currentScreen.MakeActive( false, screen );
		}
		
		m_currentScreen = screen;

		if( m_currentScreen != null )
		{
			m_currentScreen.MakeActive( true, prevScreen );
			
			// If a popup is already showing it keeps input, because the new screen's camera is
			// turned off at once.
			if( PopupActive() )
			{
				m_currentScreen.InterfaceCamera.enabled = false;
			}
		}

	}
	
	public BasicScreen ChangeScreen( string screenID )
	{
		BasicScreen screen = FindScreen( screenID );
		
		if ( screen != null )
		{
			Analytics.Instance.TrackScreenView( screenID );
			ChangeScreenTo( screen );
		}
		else
		{
            DebugOut.LogWarning(string.Format("Failed to find screen (\"{0}\")", screenID));
		}
		return screen;
	}
	
	public bool PopupActive()
	{
		foreach( KeyValuePair<string, BasicPopup> pair in m_popups )
		{
			if( pair.Value.gameObject.activeSelf )
			{
				return true;
			}
		}
		
		return false;
	}
	
	public void RegisterPopup( BasicPopup popup )
	{
		m_popups.Add( popup.name, popup );
		popup.MakeActive( false );
		// POPUP_ONSCREEN tracks whether any popup is registered, not whether one is visible;
		// PopupActive checks visibility.
		POPUP_ONSCREEN = true;
	}
	
	public void UnregisterPopup( BasicPopup popup )
	{
		popup.MakeActive( false );
		m_popups.Remove( popup.name );
		POPUP_ONSCREEN = m_popups.Count != 0;
	}
	
	public BasicPopup FindPopup( string popupID )
	{
		if( m_popups.ContainsKey( popupID ) )
		{
			return m_popups[popupID];
		}
		return null;
	}
	
	public void ShowPopup( BasicPopup popup )
	{
		if( popup != null )
		{
			Analytics.Instance.TrackScreenView( "PopUp" + popup.name );
		}

		if( m_currentScreen != null )
		{
			m_currentScreen.InterfaceCamera.enabled = false;
		}
		
		if( popup != null )
		{
			popup.MakeActive( true );
		}
	}
	
	public void DismissPopup( BasicPopup popup )
	{
		if( popup != null )
		{
			popup.MakeActive( false );
		}
		
		if( m_currentScreen != null )
		{
			// The camera is enabled again even if another popup is still active.
			m_currentScreen.InterfaceCamera.enabled = true;
		}
	}

	public void ChangeFaction( string factionName )
	{
		// Choosing the faction that is already current does nothing.
		if( factionName != FactionManager.Instance.CurrentFaction.DerivedFactionID )
		{
			FactionManager.Instance.ChangeFaction( factionName );
			m_currentScreen.OnFactionChange();
			ControllerLoadScreen.Instance.m_factionAtlasLoader.OnChangeFaction();
		}
	}
}
