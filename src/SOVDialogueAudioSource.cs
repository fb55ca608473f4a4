using UnityEngine;


public class SOVDialogueAudioSource : MonoBehaviour {

	
	public bool m_parentUnitDestroyed = false;
	
	public AudioSource m_audioSource;

	
	void OnEnable ( )
    {
        m_audioSource = gameObject.GetComponent<AudioSource>();
		
		/// Some error checking
        if ( m_audioSource == null )
        {
        	DebugOut.LogError( "AudioSource was NULL on SOVDialogueAudioSource - check this, should not be possible!" );	
        }
    }
    
    /// <summary>
    /// Destroys this object only once its owner is flagged as gone and the clip has finished, so a
    /// line is not cut off partway through.
    /// </summary>
    void Update ( )
    {
    	// We need to make sure that the game object isn't destroyed while a sound is still playing
		if ( m_parentUnitDestroyed && m_audioSource.isPlaying == false )
		{
			// destroy the game object we created in the first place
			Destroy( gameObject );
		}
    }
}
