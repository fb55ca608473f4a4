/*
 * Keeps the player's mute flag and SFX, speech and music volume settings, and turns them into a
 * parent volume and pitch for each child audio group. OnEnable gathers the group components under
 * this object. The overridden UpdateSettings then gives each group either zero volume or the
 * master volume times its matching setting, chosen by the group's name. It also silences the
 * global AudioListener on the battlefield while play is paused or fast-forwarding outside
 * multiplayer. The settings are read from and written to attributes of an AudioPrefs XML element.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class SOVAudioController : AudioController
{
	
	// use this for SOV specific features

	
    bool m_bMute = false;
    
    float m_sfxVolumeSetting = 1.0f;
    float m_speechVolumeSetting = 1.0f;
    float m_musicVolumeSetting = 1.0f;
    
    public float m_masterVolume = 1.0f;
    public float m_masterPitch = 1.0f;


    public List<AudioGroupComponent> m_audioGroupComponents = new List<AudioGroupComponent>();



    // AUDIO SETTINGS
	public bool mute
    {
        get { return (m_bMute); }
        set { m_bMute = value; }
    }
    
    public float sfxVolumeSetting
    {
        get { return ( m_sfxVolumeSetting ); }
        set { m_sfxVolumeSetting = value; }
    }
    
    public float speechVolumeSetting
    {
        get { return ( m_speechVolumeSetting ); }
        set { m_speechVolumeSetting = value; }
    }
    
    public float musicVolumeSetting
    {
        get { return ( m_musicVolumeSetting ); }
        set { m_musicVolumeSetting = value; }
    }
    
  
    void OnEnable()
    {
    
    
    	// Add all the audio groups we need to control to our audio controller list
    
    	foreach ( Transform audioControllerTransforms in transform )
    	{
    		// Searches this child and its descendants. Only the first group component found under
    		// each immediate child is added to the list.
    		AudioGroupComponent audioGroupContoller = audioControllerTransforms.GetComponentInChildren<AudioGroupComponent>();
    		
    		if ( audioGroupContoller != null )
    		{
   				m_audioGroupComponents.Add( audioGroupContoller );
   			}
    	}
    
    	if( m_audioGroupComponents.Capacity == 0 )
    	{
    		AudioController.Error( "No Audio Group Components found for Music, Speech and SFX - AudioSettings will NOT work!!" );
    	}
    
    }
   
   	// AUDIO SYSTEM - PAUSE
   	// Call this to pause or resume the audiosystem
    public static bool SetAudioSystemPause( bool pauseState )
    {
    	if ( AudioController.instance != null )
		{
	        // Sets the static pause flag on the base controller. Returns true only when an
	        // AudioController instance exists; otherwise the flag is left unchanged.
	        AudioController.m_pauseAudioSystem = pauseState;
	        
	        return true;
		}
		
		return false;
    }
     
    	
	
	protected override void UpdateSettings()
	{
		
		// base for Masterpitch setting			
		base.UpdateSettings();	

		// for each audio group we need to make these changes	
		foreach ( AudioGroupComponent audioGroupController in m_audioGroupComponents )
		{
			// Mute is checked first and zeroes the volume but leaves pitch unchanged. Groups named
			// anything other than SFX, MUSIC or SPEECH keep their old values. For example, master
			// 0.8 and sfx setting 0.5 give the SFX group a parent volume of 0.4.
			if( m_bMute == true )
			{
				audioGroupController.m_parentGroupVolume = 0.0f;
			}
			else if( audioGroupController.m_groupName == "SFX" )
			{
				audioGroupController.m_parentGroupVolume = ( m_masterVolume * sfxVolumeSetting );
				audioGroupController.m_parentGroupPitch = m_masterPitch;
				
			}
			else if( audioGroupController.m_groupName == "MUSIC" )
			{
				audioGroupController.m_parentGroupVolume = ( m_masterVolume * musicVolumeSetting );
				audioGroupController.m_parentGroupPitch = m_masterPitch;
			}
			else if( audioGroupController.m_groupName == "SPEECH" )
			{
				audioGroupController.m_parentGroupVolume = ( m_masterVolume * speechVolumeSetting );
				audioGroupController.m_parentGroupPitch = m_masterPitch;
			
			}
		}
		
		// this would probably be better off in another script for the battlefield
		// AudioListeners and Timescale != 0, are not a good partner together
		// AS we use timescale for fast forward, want to automute the sound
		if( Game.Instance != null && Game.Instance.currentScene == Game.Scene.SCENE_BATTLEFIELD )
		{
			if( ControllerBattlefield.Instance != null )
			{
				// (bPauseGame is the god trigger / fastforward) and no multiplayer game is occuring
				if( ControllerBattlefield.Instance.bPauseGame == true || ( ControllerBattlefield.Instance.m_bIsFastForward == true && NetworkController.Instance.InMultiplayerGame() == false ) )
				{
					
					// Setting the listener volume to zero mutes everything the listener hears, not
					// just these groups. Every other branch restores it to 1.
					AudioListener.volume = 0.0f;
				}
				else
				{
					AudioListener.volume = 1.0f;
				}
			}
			else
			{
				AudioListener.volume = 1.0f;
			}
		}
		else
		{
			AudioListener.volume = 1.0f;
		}
	}
	
	
    public void ReadData(XmlDocument xmlFile)
    {
        XmlElement root = xmlFile.DocumentElement;
        XmlElement AudioPrefs = root.SelectSingleNode("AudioPrefs") as XmlElement;

        if (AudioPrefs != null)
        {
            string sValue = AudioPrefs.GetAttribute("MUTE");
            // TryParse always assigns its out argument, so a missing or unparsable attribute sets
            // the field to false or 0. A missing SFX_VOL therefore means silent effects, not the
            // 1.0 default.
            bool.TryParse(sValue, out m_bMute);

            sValue = AudioPrefs.GetAttribute("SFX_VOL");
            float.TryParse(sValue, out m_sfxVolumeSetting);

            sValue = AudioPrefs.GetAttribute("SPEECH_VOL");
            float.TryParse(sValue, out m_speechVolumeSetting);

            sValue = AudioPrefs.GetAttribute("MUSIC_VOL");
            float.TryParse(sValue, out m_musicVolumeSetting);

        }
    }


    public void WriteData(XmlWriter xmlFile)
    {
        xmlFile.WriteStartElement("AudioPrefs");

        xmlFile.WriteAttributeString("MUTE", m_bMute.ToString());
        // The floats are written and read back with the current culture's number format.
        xmlFile.WriteAttributeString("SFX_VOL", m_sfxVolumeSetting.ToString());
        xmlFile.WriteAttributeString("SPEECH_VOL", m_speechVolumeSetting.ToString());
        xmlFile.WriteAttributeString("MUSIC_VOL", m_musicVolumeSetting.ToString());

        xmlFile.WriteEndElement();
    }
    
    /// <summary>
    /// Only persists the preferences through the game's file controller; it does not call
    /// UpdateSettings itself.
    /// </summary>
    public override void ApplySettingsChange()
    {
        Game.Instance.fileController.TouchPrefs();
        Game.Instance.fileController.SaveData();
    }
	
}
