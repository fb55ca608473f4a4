using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleMusicController : MonoBehaviour {

	
	// audio parameters
	public float m_volume = 0.0f;
	public float m_parentGroupVolume = 0.0f;	

	private float m_realVolume = 0.0f;
	
	public float m_pitch = 0.0f; 							
	public float m_parentGroupPitch = 0.0f;				// this should be overwriteable by the mixer
	private float m_realPitch = 0.0f;
	
	
	public double m_initAudioTime; 						// the time the battlefield system was initialised
	public double m_currentAudioTime;					// the current audio time
	public double m_tempo;								// beats per minute of the current music
	public double m_barLength;							// battle music bars are 4 beats
	public double m_beatIntervalTime;					// each beat is a time value
	
	public GameObject m_currentlyPlayingLoop = null;	// music currently playing - used for syncing next tracks to play after.
	public double m_clipLength;							// length of the music playing so that we can match the next loop
	public double m_clipTimeElapsed;					// current position in the music playing - used for syncing next loop
	public double m_clipTimeRemaining;					// time left in the music playing - used for syncing next loop
	public double m_timeNextPlayScheduled;				// time when next loop is playing
	public double m_timeUntilNextPlayScheduled;			// time until next loop is playing
	
	private double m_remainderUntilSyncPoint;			// to determine when to sync between music
	private double m_barSync;							// to keep track of what bar we are on for syncing the loops together
	private double m_barLengthSync;						// to keep track of what bar we are on for syncing the loops together
	private double m_barLead;							// to keep track of what bar we should trigger the next loop on - e.g. this would be '2' for active music, versus '3' for battle intensity music
	
	public BattleMusicContainer.MUSICINTENSITY m_musicIntensity;		// current music state - State Machine!!

	/// <summary>
	/// Win and Lose share this flag, so only one ending plays until ResetMusicSystem clears it.
	/// </summary>
	public bool m_triggeredIntensity01 = false;	// to say whether we have already triggered this state, or we need to
	public bool m_triggeredIntensity02 = false;
	public bool m_triggeredIntensity03 = false;
	public bool m_triggeredIntensity04 = false;
	
	public AudioGroupComponent audioGroupComponent;


	public float m_timingAccuracy = 0.05f;		// note, this is a float but will get cast to a double when used in the script

	
	public List<BattleMusicContainer> m_battleMusicContainers = new List<BattleMusicContainer>();
	private List<GameObject> m_battleMusicSources = new List<GameObject>();


	[System.Serializable]
	public class BattleMusicContainer
	{
		[HideInInspector]
		public string name = "";
		[HideInInspector]
		public GameObject m_audioGameObject;
		
		
		public AudioClip m_audioClip;
		
		public enum MUSICINTENSITY {Stop,Win, Lose, One, Two, Three}
		public MUSICINTENSITY m_musicIntensity = MUSICINTENSITY.Stop;
		
		public bool m_loop = false;
		
		public double m_tempo = 0.0f;			
		public double m_barSync = 0.0f;				// what bar do we look out for to sync to?
		public double m_barLead = 0.0f;				// how many bars from when the music intensity is triggered until it plays? e.g. leadIn '2' plays two bars after it is called, orchestral hits are usually sync'd directly so leadIn is '0'
		
		
		public bool m_isEnding = false;

		public bool m_isEnvironment = false;	// this is to determine how we look for the current play positions - for example, we need to discard fights, so that we don't get confused in looking for music values.
		
	}
	
	public static BattleMusicController instance { get; private set; }

	void Awake ( )
	{
		// Any later controller destroys its GameObject, so a single music controller survives
		// scene loads.
		if( instance != null )
		{
			DestroyImmediate( this.gameObject );
			return;
		}
				
		instance = this;
		DontDestroyOnLoad( this );
		
	}

	// Use this for initialization
	void Start () {

		AudioController.Log( "[MUSIC] - BattleMusicController Init " + gameObject.name );
	
		m_initAudioTime = AudioSettings.dspTime;
		
		m_musicIntensity = BattleMusicContainer.MUSICINTENSITY.Stop;
		
		CreateAudioSources();
		
	}


	
	
	void CreateAudioSources ( )
	{
		
		audioGroupComponent = transform.gameObject.GetComponent<AudioGroupComponent>();
		
		// Own volume times the group's, e.g. 0.8 × 0.5 = 0.4. Both start at 0, so music is silent
		// until the group hands its value down.
		m_realVolume = ( m_volume * m_parentGroupVolume );
		
		foreach( BattleMusicContainer musicContainer in m_battleMusicContainers )
		{
				
			if( musicContainer.m_audioClip != null )
			{
				
				// Create audio source
				musicContainer.m_audioGameObject = new GameObject ( "[MusicBattlefield] " + musicContainer.m_audioClip.name );
				musicContainer.name = musicContainer.m_audioGameObject.name;
				
				musicContainer.m_audioGameObject.AddComponent<AudioSource>(); 
				
				musicContainer.m_audioGameObject.audio.playOnAwake = false;
				// Only this controller's volume governs these sources, and they keep playing while
				// the listener is paused.
				musicContainer.m_audioGameObject.audio.ignoreListenerVolume = true;
				musicContainer.m_audioGameObject.audio.ignoreListenerPause = true;
				musicContainer.m_audioGameObject.audio.bypassListenerEffects = true;


				musicContainer.m_audioGameObject.audio.clip = musicContainer.m_audioClip;
			    musicContainer.m_audioGameObject.audio.loop = musicContainer.m_loop;
				
				// As children of this object they persist with it across scene loads and are
				// destroyed with it.
				musicContainer.m_audioGameObject.transform.parent = this.transform;
				
				musicContainer.m_audioGameObject.audio.volume = m_realVolume;
				
				m_battleMusicSources.Add( musicContainer.m_audioGameObject );

				// The base tempo comes from the looping intensity One container; all loops need
				// the same tempo for the bar maths to line up.
				if( musicContainer.m_loop && musicContainer.m_musicIntensity == BattleMusicController.BattleMusicContainer.MUSICINTENSITY.One )
				{
					// Set the BPM property for the intensity state - note that the BPMs should be the same in each state otherwise there will be funkiness!					
					m_tempo = musicContainer.m_tempo;
				}
				
			}
			
		}

		
		/// Determine Audiogroup settings
		        		
		if( audioGroupComponent != null )
		{
			audioGroupComponent.RegisterWithGroup();
			
		}
		else
		{
			AudioController.Warn( "BattleMusicController could not find parent group. Audio settings will not work!" );	
		}
			
		
		
		AudioController.Log( "[MUSIC] - Created AudioSources" );
				

	}
		

	void OnDestroy ( )
	{
		// Only drops references; the source objects are children and go with this object.
		m_battleMusicSources.Clear();
	}


	// Update is called once per frame
	void Update ()
	{

		m_realVolume = ( m_volume * m_parentGroupVolume );
		
		// do this as a 'group'
		
		// need to do this so that we're not calling the MasterAudioGroup every single frame.	
		// i.e. volume slider will now affect ALL sounds....
		foreach( GameObject gameObject in m_battleMusicSources )
		{
						
			gameObject.audio.volume = m_realVolume;
			
		}
		
		
		m_currentAudioTime = AudioSettings.dspTime;
		m_timeUntilNextPlayScheduled = m_timeNextPlayScheduled - m_currentAudioTime;
		
		// Stays 0 once the scheduled time has passed.
		if( m_timeUntilNextPlayScheduled < 0 )
			m_timeUntilNextPlayScheduled = 0;
		
		// The last playing non-environment loop in list order sets tempo and sync bar. E.g. 120
		// BPM gives 0.5 s beats and 2 s bars, and with m_barSync 2 a sync every 4 s. A tempo of 0
		// makes these infinite, and an m_barSync of 0 makes the remainder NaN, so nothing
		// switches.
		foreach( BattleMusicContainer musicContainer in m_battleMusicContainers )
		{
				
			if( musicContainer.m_audioGameObject != null && 
				musicContainer.m_audioGameObject.audio.isPlaying && 
				musicContainer.m_isEnvironment == false && 
				musicContainer.m_audioGameObject.audio.loop == true )
			{
				
				m_currentlyPlayingLoop = musicContainer.m_audioGameObject;
				m_barSync = musicContainer.m_barSync;	
				m_tempo = musicContainer.m_tempo;	
			}
			
		}
		
		// each time we need to update the BPMs as this could have changed
		m_beatIntervalTime = 60.0f / m_tempo;		
		// bar is always four beats
		m_barLength = m_beatIntervalTime * 4.0f;			
		// bar we sync to from how the track is structured - note that the same BPM is needed between tracks
		m_barLengthSync = m_barLength * m_barSync;
		
		/// startup if we are on intensity one
		if( m_musicIntensity == BattleMusicContainer.MUSICINTENSITY.One && m_triggeredIntensity01 == false )	//current and needed state is 1
		{
						
			m_triggeredIntensity01 = true;
			TriggerBattleMusic ( BattleMusicContainer.MUSICINTENSITY.One );
		}
		/// reset if we changed our minds on intensity one
		else if( m_musicIntensity == BattleMusicContainer.MUSICINTENSITY.One && m_triggeredIntensity04 == true )	//current and needed state is 1
		{
			// Going back to One after an ending was triggered resets everything, which also sets
			// the intensity to Stop.
			ResetMusicSystem();
		}
		
		
		/// update the playback positions to monitor for syncing later
		if( m_currentlyPlayingLoop != null )
		{
			// the clip length and time for the loop are used to schedule the new audioclips - the idea is that this'll work for any other track
			m_clipLength = m_currentlyPlayingLoop.audio.clip.length;
			
			if( m_currentlyPlayingLoop.audio.isPlaying )
			{
		       m_clipTimeRemaining = m_clipLength - m_currentlyPlayingLoop.audio.time;
		       m_clipTimeElapsed = m_currentlyPlayingLoop.audio.time;			
			 
		       // used for syncing the next audioclips 
		       m_remainderUntilSyncPoint = m_clipTimeElapsed % m_barLengthSync;
		       
				// A switch fires only in a frame whose loop position lies within m_timingAccuracy
				// after a sync point; e.g. elapsed 8.03 s with a 4 s sync gives 0.03 < 0.05. If a
				// frame is longer than that window, the sync point can be missed and the switch
				// waits for the next one.
				if( m_remainderUntilSyncPoint < m_timingAccuracy )
				{
					if( m_musicIntensity == BattleMusicContainer.MUSICINTENSITY.Two ) 
					{
						// switchup to intensity 2
						if( m_triggeredIntensity02 == false )
						{
							m_triggeredIntensity02 = true;
							TriggerBattleMusic ( BattleMusicContainer.MUSICINTENSITY.Two );
						}
					}
					
					else if( m_musicIntensity == BattleMusicContainer.MUSICINTENSITY.Three ) 
					{
						// switchup to intensity 3
						if( m_triggeredIntensity03 == false )
						{
							m_triggeredIntensity03 = true;
							TriggerBattleMusic ( BattleMusicContainer.MUSICINTENSITY.Three );
						}
					}
							
					else if( m_musicIntensity == BattleMusicContainer.MUSICINTENSITY.Win )
					{
						if( m_triggeredIntensity04 == false )
						{				
							m_triggeredIntensity04 = true;
							TriggerBattleMusic ( BattleMusicContainer.MUSICINTENSITY.Win );
						}
					}
					
					else if( m_musicIntensity == BattleMusicContainer.MUSICINTENSITY.Lose )
					{
						if( m_triggeredIntensity04 == false )
						{
							m_triggeredIntensity04 = true;
							TriggerBattleMusic ( BattleMusicContainer.MUSICINTENSITY.Lose );
						}
					}
				
				
				}
			
			}
		
		}
		

		/// Check whether we've played out either of the ending states and stop - this turns off the battle player system
		if( m_triggeredIntensity04 == true )
		{
			foreach( BattleMusicContainer musicContainer in m_battleMusicContainers )
			{
				
				if( musicContainer.m_audioGameObject != null && musicContainer.m_musicIntensity == m_musicIntensity && musicContainer.m_isEnding == true && musicContainer.m_audioGameObject.audio.isPlaying == false )
				{
					// Resets once the ending of the current intensity has stopped playing. This
					// sets the intensity to Stop, so later entries do not match.
					ResetMusicSystem();					
				}
			}
		}
		

	}
	

    public void Exit( )
    {
    	// de-activate the battle music system
    	
    	// attempts to scheduleEndTime crashed the whole audio engine, will have to fade though!!
    	foreach( GameObject musicSource in m_battleMusicSources )
		{
			if( musicSource.audio != null && musicSource.audio.volume > 0.0f )
				FadeOut( musicSource );
		}
		
		ResetMusicSystem();
    	
    }
    
    
    void FadeIn( GameObject _audioToFade )
    {
    	if ( _audioToFade.audio != null )
    	{
			// Moves volume 0.5 per second, so a fade completes only if this is called every frame;
			// a full fade takes about 2 s.
			if( _audioToFade.audio.volume < m_realVolume )
				 _audioToFade.audio.volume += 0.5f * Time.deltaTime;
			else
				return;
    	}
    }
    

    void FadeOut( GameObject _audioToFade )
    {
        if ( _audioToFade.audio != null )
    	{
			
			if( _audioToFade.audio.volume > 0.0f )
				 _audioToFade.audio.volume -= 0.5f * Time.deltaTime;
			else
				return;
    	}
    }
	
	void TriggerBattleMusic ( BattleMusicContainer.MUSICINTENSITY _musicIntensity )
	{
		
		
		// schedule one shots
		// here we need to filter anything that isn't in the state we want, just in case
		// find the one shots and trigger these using PLAYSCHEDULED
		foreach( BattleMusicContainer musicContainer in m_battleMusicContainers )
		{
			if( musicContainer.m_loop == false && musicContainer.m_audioGameObject != null )
			{
				if( musicContainer.m_musicIntensity == _musicIntensity && musicContainer.m_isEnding == false )
				{
					// The ending one-shot takes m_barLead as it stands when reached, so a lead set
					// by a one-shot listed after it does not apply to it. The loops below use the
					// last value set.
					m_barLead = musicContainer.m_barLead;
					musicContainer.m_audioGameObject.audio.PlayScheduled( AudioSettings.dspTime ); 
				}
				else if( musicContainer.m_musicIntensity == _musicIntensity && musicContainer.m_isEnding == true ) //endings have a delay on them
				{
					musicContainer.m_audioGameObject.audio.PlayScheduled( AudioSettings.dspTime + m_barLength * m_barLead );
				}
			}		
		}
		
		// then schedule the new loops to start
		// set all other state loops to stop on the lead bar using SETSCHEDULEDENDTIME
		foreach( BattleMusicContainer musicContainer in m_battleMusicContainers )
		{
			if( musicContainer.m_loop == true && musicContainer.m_audioGameObject != null )
			{
				if( musicContainer.m_musicIntensity == _musicIntensity)
				{
					// The new loop starts m_barLead bars from now, and every other loop ends at
					// that moment; e.g. 2 s bars with lead 2 hand over 4 s later. Since triggers
					// come at sync points, this lands on a bar line.
					musicContainer.m_audioGameObject.audio.PlayScheduled( AudioSettings.dspTime + m_barLength * m_barLead );
					m_timeNextPlayScheduled = AudioSettings.dspTime + m_barLength * m_barLead;
				}
				else
				{
					musicContainer.m_audioGameObject.audio.SetScheduledEndTime( AudioSettings.dspTime + m_barLength * m_barLead );	
				}
			}		
		}



	}
	
	
	public void ResetMusicSystem ( )
	{
		
		if ( m_battleMusicContainers != null )
		{
			foreach( BattleMusicContainer musicContainer in m_battleMusicContainers )
			{
				if( musicContainer.m_audioGameObject != null && musicContainer.m_audioGameObject.audio != null )
				{
					musicContainer.m_audioGameObject.audio.Stop();
				}
			}
		}


    	m_musicIntensity = BattleMusicContainer.MUSICINTENSITY.Stop;
    	// Clearing every flag lets each intensity trigger again.
    	m_triggeredIntensity01 = false;
    	m_triggeredIntensity02 = false;
    	m_triggeredIntensity03 = false;
    	m_triggeredIntensity04 = false;
	
    	AudioController.Log( "[MUSIC] - Music System Reset" );
	}
	

	public void SetMusicIntensity ( BattleMusicContainer.MUSICINTENSITY _musicIntensity )
	{
		// Only records the intensity. Update switches at the next sync point, or at once for One.
		m_musicIntensity = _musicIntensity;
		
		AudioController.Log( "[MUSIC] Set Music Intensity = " + m_musicIntensity );
	}
	
	
	public BattleMusicContainer.MUSICINTENSITY GetMusicIntensity ( )
	{
		return m_musicIntensity;		
	}

}
