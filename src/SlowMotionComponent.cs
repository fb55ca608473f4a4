/*
 * Slows the units, animations, particles, animated textures, rigidbody spin and SlowMotionObject
 * on its GameObject. Start sets speed 0.01 and a one-second countdown. ResetTime restarts that
 * countdown. When it runs out, RemoveComponent restores speed 1 and destroys this component.
 */
using UnityEngine;

public class SlowMotionComponent : MonoBehaviour {

	private float m_currentTime;
	private float m_maxTime;

	// Use this for initialization
	void Start () {
		m_maxTime = 1.0f;
		ResetTime();
		ApplySlowMotion(0.01f);
	}
	
	// Update is called once per frame
	void Update () {
		if(m_currentTime > 0.0f)
		{
			// Scaled time, so at heavy slow motion the second can last much longer in real time.
			m_currentTime -= Time.deltaTime;
		}
		else
		{
			RemoveComponent();
		}
	}
	
	private void ApplySlowMotion(float val)
	{
		// Values are clamped to 0 through 1.
		val = Mathf.Clamp01(val);
		
		Unit unit = gameObject.GetComponent<Unit>();
		if(unit != null && unit.animController != null)
		{
			unit.animController.speed = val;
			if(unit.m_weaponAnimation != null)
				unit.m_weaponAnimation.speed = val;
		}
		
		ParticleSystem[] ps = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem p in ps)
			p.playbackSpeed = val;
		
		AnimatedTextureExtendedUV[] animTex = gameObject.GetComponentsInChildren<AnimatedTextureExtendedUV>();
		foreach(AnimatedTextureExtendedUV tex in animTex)
			tex.SetSlowMotion(val);
		
		//Effects
		Rigidbody[] rb = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody r in rb){
			// Drag scales inversely with speed. At 0.01 it becomes 5, and at 1 it returns to 0.05.
			r.angularDrag = 0.05f * (1.0f/val);
		}
		Unit[] units = gameObject.GetComponentsInChildren<Unit>();
		foreach(Unit u in units){
			u.SetSlowMotion(val);
		}
		SlowMotionObject som = gameObject.GetComponent<SlowMotionObject>();
		if(som != null){
			som.SetSlowMotion(val);
		}
	}
	
	public void RemoveComponent()
	{
		ApplySlowMotion(1.0f);
		Destroy(this);	
	}
	
	public void ResetTime()
	{
		m_currentTime = m_maxTime;
	}
	
}
