/*
 * Moves a projectile in a straight line from its spawn point to an end point and resolves the shot
 * on arrival. Init must run first, because it fixes the start point, end point, direction and
 * environment name. Update moves the bullet each frame, scaled by slowMotion, and fades any trail.
 * Once the end point is passed, Update calls DealDamage. DealDamage applies the hit or plays an
 * environment-specific miss effect, sets bEnd, and destroys the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : SlowMotionObject
{
	// Internal
	private Vector3 startPos;
	private Vector3 endPos;
	private Vector3 m_dirToTarget;
	private Vector3 dir;
	private Weapon sourceWeapon;
	public string bulletFireType;
	private Unit targetUnit;
	private bool bFlankAttack;
	private bool bHit;
	private bool bEnd;
	private TrailRenderer m_trailRenderer;
	private float m_trailAlpha = 1.0f;

	// Public
	public float bulletSpeed;
	public float stunDuration;
	public GameObject hitEffectPrefab;
	public string hitAudioEvent;
	protected string currentEnvironment;

	[Serializable]
	public class BulletImpactEnvironment{
		public string m_name;
		public GameObject missEffectPrefab;
		public string missAudioEvent;
	}
	public List<BulletImpactEnvironment> m_bulletMissEnvironments;

	public GameObject defaultMissEffectPrefab;
	public string defaultMissAudioEvent;
	public float fireDelay;
	
	//------
	public void Init(Weapon _sourceWeapon, Unit _targetUnit, bool _bFlankAttack, bool _bHit)
	{
		sourceWeapon = _sourceWeapon;
		targetUnit = _targetUnit;
		bFlankAttack = _bFlankAttack;
		bHit = _bHit;

		startPos = transform.position;

		// Without a target the shot is forced to a miss and lands near its own spawn point
		// instead.
		if(targetUnit == null)
			bHit = false;

		if(bHit) {
			endPos = targetUnit.transform.position + new Vector3(0.0f, 1.0f, 0.0f);
		}
		else if(targetUnit != null) {
			// Vector3.Scale multiplies per axis, so each random factor only moves the point along
			// axes where forward is non-zero. With forward (1,0,0) the miss lands between 1 unit
			// behind and 2 units beyond the target along x, with no vertical or sideways scatter.
			endPos = targetUnit.transform.position + 
			         Vector3.Scale(transform.forward, new Vector3( UnityEngine.Random.Range(-1.0f,2.0f), UnityEngine.Random.Range(0.0f,2.0f), UnityEngine.Random.Range(-1.0f,1.0f)));
		}
		else {
			endPos = startPos + Vector3.Scale(transform.forward, new Vector3( UnityEngine.Random.Range(-1.0f,2.0f), UnityEngine.Random.Range(0.0f,2.0f), UnityEngine.Random.Range(-1.0f,1.0f)));
		}

		dir = (endPos-startPos).normalized;
		transform.forward = dir;

		bEnd = false;

		// In multiplayer this name is replaced by the level definition's environment. DealDamage
		// compares it with m_name to pick a miss effect.
		currentEnvironment = ControllerBattlefield.Instance.currentLevel.environment;
		if (!Game.Instance.isSinglePlayer) {
			currentEnvironment = LevelDefinitionManager.Instance.CurrentLevel.Environment;
		}

		m_dirToTarget = (endPos - startPos).normalized;
	}
	
	//------
	protected override void Start()
	{
		m_trailRenderer = gameObject.GetComponent<TrailRenderer>();

        base.Start();
	}

	//------
	protected override void Update()
	{
       	base.Update();

		if(m_trailRenderer != null)
		{
			m_trailRenderer.material.SetColor("_Color", new Color(1, 1, 1, m_trailAlpha));
			// At slowMotion 1 the alpha falls by 3 per second, so it goes from 1 to 0 in about a
			// third of a second. This runs before the bEnd check, so the trail keeps fading during
			// the delayed destroy.
			m_trailAlpha -= 3.0f*Time.deltaTime * slowMotion;
		}

		// When a trail is present, DealDamage keeps the object alive for 3 more seconds; this
		// stops it moving or dealing damage again.
		if(bEnd)
			return;

		transform.position += dir*bulletSpeed * Time.deltaTime* slowMotion;

		Vector3 vCurrentToEndPos = (endPos - transform.position).normalized;

		// While the bullet is short of endPos, the direction to it equals the original direction
		// and the angle is zero. One step past it, that direction flips, the angle becomes
		// non-zero, and the bullet snaps to endPos and resolves.
		float fAngle = Utilities.SignedAngleBetween(vCurrentToEndPos, m_dirToTarget, new Vector3(0.0f, 1.0f, 0.0f));
		if(Mathf.Abs(fAngle) > 0.0f)
		{
			// can't update pos past the target 
			transform.position = endPos;

			DealDamage();
		}
	}

	//------
	private void DealDamage()
	{
		bEnd = true;

		MeshRenderer m = gameObject.GetComponent<MeshRenderer>();
		if(m != null) {
			m.enabled = false;
		}

		// A hit can still be cancelled by the target's precognition or by gear checked against the
		// firing position; then no damage, stun, effect or sound happens.
		if(bHit && targetUnit != null) {

			// see if blocked...
			if(!targetUnit.IsPrecognitionActive() && !targetUnit.GearOrAbilityDenyHit(startPos)) {

				targetUnit.ProcessRangedDamage(sourceWeapon, bulletFireType, bFlankAttack, bHit);

				if(stunDuration > 0.0f)
					targetUnit.Stun(stunDuration);
	
				if(hitEffectPrefab!=null)
					ControllerBattlefield.Instance.CreateEmitter(transform.position, hitEffectPrefab);
	
				if(hitAudioEvent != string.Empty)
					AudioController.PlayEvent(hitAudioEvent, gameObject );
			}

		}else if(m_bulletMissEnvironments.Capacity!=0){
			// Only entries whose name equals the current environment play anything, with the
			// defaults filling a missing prefab or sound. If no entry matches, no miss effect
			// plays; each duplicate name plays again.
			foreach(BulletImpactEnvironment bie in m_bulletMissEnvironments){
				if(bie.m_name == currentEnvironment){
					if(bie.missEffectPrefab!=null){
						ControllerBattlefield.Instance.CreateEmitter(transform.position, bie.missEffectPrefab);
					}
					else if(defaultMissEffectPrefab!=null){
						ControllerBattlefield.Instance.CreateEmitter(transform.position, defaultMissEffectPrefab);
					}
					
				
					if(bie.missAudioEvent != string.Empty)
						AudioController.PlayEvent(bie.missAudioEvent, gameObject );
					else if(defaultMissAudioEvent != string.Empty)
						AudioController.PlayEvent(defaultMissAudioEvent, gameObject );
				}
			}

		}else{

			if(defaultMissEffectPrefab!=null)
				ControllerBattlefield.Instance.CreateEmitter(transform.position, defaultMissEffectPrefab);

			if(defaultMissAudioEvent != string.Empty)
				AudioController.PlayEvent(defaultMissAudioEvent, gameObject );
		}

		if(gameObject.GetComponent<TrailRenderer>() != null) {
			// delay until trail is faded out
			Destroy(gameObject, 3);
		} else {
			Destroy(gameObject);
		}
	}

}
