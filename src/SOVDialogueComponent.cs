using UnityEngine;

public class SOVDialogueComponent : MonoBehaviour
{

	public Unit m_unit;							// the unit game object	
	public Building m_building;					// the building game object
		
	public string m_unitType;					// the type
	
	public float m_unitCoolDown;				// how often the lines can trigger
	protected float m_unitCoolDownTimer;
	
	public AudioSource m_audioSource;			// the audiosource


	void Start()
	{
		if ( SOVDialogueController.instance != null )
		{
			
			m_unit = gameObject.GetComponent<Unit>();
			m_building = gameObject.GetComponent<Building>();
			
			
			if ( m_audioSource == null )
			{
	            // Creates a separate root object, not a child, so the speech can keep playing
	            // after the unit or building is destroyed.
	            GameObject audioSourceObject = new GameObject( "[Dialogue AudioSource] " + m_unit ); // name 
	        
	            audioSourceObject.AddComponent<AudioSource>();
				audioSourceObject.AddComponent<SOVDialogueAudioSource>();
                                
                m_audioSource = audioSourceObject.audio;
                
                m_audioSource.playOnAwake = false;
                
				audioSourceObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 0.0f );
				audioSourceObject.transform.localRotation = new Quaternion( 0.0f, 0.0f, 0.0f, 0.0f );
				audioSourceObject.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );

				// define specific audio source features
                
	            // bit confusing as the volume in the scriptable object is not actually the volume we apply to the actual audioSource
	            // - this results in when you change the audio in the Unity Inspector - this will not affect the volume of the actual audio source, 
	            // - - this is desirable for dev features, but not when we press play!
	            
	                m_audioSource.pitch = 1.0f;
	            
					/// determine volume
						
						if( m_unit != null )
						{
	            			// The controller returns the volume to use, so the source's volume
	            			// comes from registration and not from the Inspector.
	            			m_audioSource.volume = SOVDialogueController.instance.RegisterDialogueComponent( this, m_unit );
						}
						else if( m_building != null )
						{
	            			m_audioSource.volume = SOVDialogueController.instance.RegisterDialogueComponent( this, m_building );
						}
						else
						{
							AudioController.Warn( "Could not find either a Unit or Building script for this " + this + " dialogue component." );
						}



			}
			
				
			// The timer starts full, so the READY line below passes the cooldown check right away.
			m_unitCoolDownTimer = m_unitCoolDown;

			// announce that this unit is ready
			if( m_unit != null )
			{
				SOVDialogueController.instance.TriggerLine( m_unit, "READY" );
            }
            else if( m_building != null )
            {
            	SOVDialogueController.instance.TriggerLine( m_building, "READY" );
            }
        }
        else
        {
        	AudioController.Error( "SOV DialogueController instance was null!!" );
        }
            
	}

	void OnDestroy ( )
	{
		
		/// DESTROY AUDIO SOURCE SAFELY
		// must do this in both cases, besides - clutter		
		if ( SOVDialogueController.instance != null )
		{
			/// We are going to be deleting the game object - we want to make sure any audio is completed first so need to get rid of the audio source 
			/// on its own game object
			
			/// which calls some game logic in SOVDialogueAudioSource, so we can safely remove as when we're finished 
			if ( m_audioSource != null )
			{
				// Flags the helper so that it destroys the audio object after the current clip
				// finishes, not when this object goes.
				SOVDialogueAudioSource sovDialogueAudioSource = m_audioSource.transform.GetComponent<SOVDialogueAudioSource>();
				
				if( sovDialogueAudioSource != null )
				{
					sovDialogueAudioSource.m_parentUnitDestroyed = true;
				}
				else
				{
					DebugOut.LogError( "DialogueAudioSource not found on Dialogue Audio Source, this should not happen!" );
				}
			}
			
			
			// we need to unregister this unit from the DialogueController
			if( m_unit != null )
			{
				SOVDialogueController.instance.UnRegisterDialogueComponent( this, m_unit );
            }
            else if( m_building != null )
            {
            	SOVDialogueController.instance.UnRegisterDialogueComponent( this, m_building );
            }
		}
		
	}

	
	// send the clip over to the AudioSource
	// timeDelay is for if we want to wait a fraction for a cinematic event sort of thing.
	public bool PlaySpeechEvent( AudioClip audioClip, float timeDelay )
	{
		/// some checking
		if( m_unit != null )
		{
			// No line plays for these two unit IDs on this level, whatever the cooldown or
			// ownership.
			if( ControllerBattlefield.Instance.currentLevel.ID == "Cutscene1" && ( m_unit.m_unitDefinition.ID == "Belial" || m_unit.m_unitDefinition.ID == "Ghazghkull" ) )
			{
				AudioController.LogDialogue( "<color=red>No Dialogue Triggered from the DialogueController during Cutscenes for Belial and Ghaz</color>" );
				return false;
			}
		}
		
		if( m_building != null )
		{
			// Only locally owned buildings and units speak. Lines for other teams are rejected
			// before the cooldown is checked.
			if ( !m_building.IsLocallyOwned() )
			{
				AudioController.LogDialogue( "<color=red>FAILED TriggerLine: " + audioClip.name + "\t\t|| BUILDING is not the player's team </color>" );
				return false;
			}
		}
		
		
		if( m_unit != null )
		{
			if ( !m_unit.IsLocallyOwned() )
			{
				AudioController.LogDialogue( "<color=red>FAILED TriggerLine: " + audioClip.name + "\t\t|| UNIT is not the player's team </color>" );
				return false;
			}
		}

		
		
		/// This needs to be the last call in this function, this just for cooldown
		if( audioClip != null )
		{
			// A clip is accepted only when at least m_unitCoolDown seconds have passed since the
			// last clip that played.
			if( m_unitCoolDownTimer >= m_unitCoolDown )
			{
				if ( m_audioSource != null )
				{
					m_audioSource.clip = audioClip;
					// The start is scheduled on the DSP clock, so timeDelay is in seconds from
					// now.
					m_audioSource.PlayScheduled( AudioSettings.dspTime + timeDelay );
	                
	                // The cooldown restarts only when a clip actually plays. Rejected lines do not
	                // delay the next one.
	                m_unitCoolDownTimer = 0.0f;
	                return true;
				}
				
				return false;
			}
			else
			{
				AudioController.LogDialogue( "<color=red>FAILED TriggerLine: " + audioClip.name + "\t\t|| UNIT cooldown failed:  " + m_unit + "</color>" );
				return false;
			}

		}
		else
		{
			return false;	
		}
	}
	
	
	void Update ( )
	{
		// update the cooldown times
		m_unitCoolDownTimer += Time.deltaTime;
	}
	
}
