/*
 * Relays named events from an animated object to a SpawnableObject: each method hands its
 * argument, if it has one, unchanged to the method of the same name on m_routeTo. Every method
 * except DestroyObjectsBeneathDummy is private, so outside code reaches them only by name, as
 * Unity's animation events and SendMessage do. When m_routeTo is unset, every handler returns
 * without doing anything, so a missing target stays silent instead of throwing.
 */
using UnityEngine;

public class AnimationEventRouter : MonoBehaviour
{
	/// <summary>
	/// Target of every relayed call; it can be set in the Inspector, and leaving it null mutes
	/// every handler below.
	/// </summary>
	public SpawnableObject m_routeTo;
	
	void AttachRandEffectAtDummy(string effectPrefabsAndDummy)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.AttachRandEffectAtDummy(effectPrefabsAndDummy);
		}
	}
	
	void SpawnRandEffectAtDummy(string effectPrefabsAndDummy)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.SpawnRandEffectAtDummy(effectPrefabsAndDummy);
		}
	}
	
	void SpawnEffectAtDummy(string effectPrefabAndDummy)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.SpawnEffectAtDummy(effectPrefabAndDummy);
		}
	}
	
	void AttachEffectAtDummy(string effectPrefabAndDummy)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.AttachEffectAtDummy(effectPrefabAndDummy);
		}
	}
	
	void TriggerCameraShake()
	{
		if(m_routeTo!=null)
		{
			m_routeTo.TriggerCameraShake();
		}
	}

	void KillEffectAtDummy(string dummyNames)  // matches with AttachEffectAtDummy
	{
		if(m_routeTo!=null)
		{
			m_routeTo.KillEffectAtDummy(dummyNames);
		}
	}
	
	/// <summary>
	/// Public, unlike the other handlers, so other classes can call it directly as well as by name.
	/// </summary>
	public void DestroyObjectsBeneathDummy(string dummyName)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.DestroyObjectsBeneathDummy(dummyName);
		}
	}
	
	void ShowSpriteAtDummy(string dummyNames)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.ShowSpriteAtDummy(dummyNames);
		}
	}
	
	void HideSpriteAtDummy(string dummyNames)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.HideSpriteAtDummy(dummyNames);
		}
	}
	


	/// <summary>
	/// The string goes through untouched; any interpretation of it happens inside SpawnableObject.
	/// </summary>
	void PlaySound(string sound)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlaySound(sound);
		}
	}
	
	void PlaySoundSideSpecific(string sound)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlaySoundSideSpecific(sound);
		}
	}
	
	void StopSoundSideSpecific(string sound)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.StopSoundSideSpecific(sound);
		}
	}
	
	void PlayLoopingSound(string sound)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlayLoopingSound(sound);
		}
	}
	
	void StopSound(string sound)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.StopSound(sound);
		}
	}
	
	/// <summary>
	/// The bodyfall, footstep and bullet-impact handlers take no argument, so an event that calls
	/// them needs no string parameter.
	/// </summary>
	void PlayBodyfallGround()
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlayBodyfallGround();
		}
	}
	
	void PlayBodyfallKnees()
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlayBodyfallKnees();
		}
	}
	
	void PlayBodyfallStumble()
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlayBodyfallStumble();
		}
	}
	
	void PlayFootstep()
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlayFootstep();
		}
	}

	void PlayBulletImpact()
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlayBulletImpact();
		}
	}
	
	void PlaySpeech(string lineId)
	{
		if(m_routeTo!=null)
		{
			m_routeTo.PlaySpeech(lineId);
		}
	}
}
