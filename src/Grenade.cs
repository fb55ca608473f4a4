/*
 * Flies a grenade along a quadratic Bezier arc to a target point and explodes on arrival. The
 * explosion spawns a random effect and plays a sound, then damages and stuns each Unit collider in
 * its radius, checks two kill achievements and destroys the grenade. Init must set the target
 * before Start runs, because Start builds the arc from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grenade : SlowMotionObject {

	public List<GameObject> explosionPrefabs;
	float t; 
	Vector3 P1, P2, P3;
	float timeToDest, currentTime;

	float radius, armorPenetration, centerDamage, stunTime;
	string grenadeType;

	public void Init(Vector3 endPos, float _timeToDest, float _radius, float _armorPenetration, float _centerDamage, float _stunTime, string _grenadeType)
	{
		P3 = endPos;
		// With a time of 0, the first positive currentTime divided by it is infinite, so t clamps
		// to 1 and the grenade explodes on that frame.
		timeToDest = Mathf.Clamp(_timeToDest, 0, 100);
		radius = _radius;
		armorPenetration = Mathf.Clamp01(_armorPenetration);
		centerDamage = _centerDamage;
		stunTime = _stunTime;
		grenadeType = _grenadeType;
	}

	protected override void Start()
	{
		base.Start();
		P1 = transform.position;
		// The control point sits midway between start and target at a fixed height of 5, which
		// shapes the peak of the arc.
		P2 = (P1+P3) * 0.5f; P2.y = 5.0f;
		currentTime = 0.0f;
	}
	
	protected override void Update()
	{
		base.Update();
		// Progress is scaled by slowMotion, so slowed time stretches the flight.
		currentTime += Time.deltaTime*slowMotion;
		
		t = Mathf.Clamp01(currentTime/timeToDest);
		
		// At t = 0.5 the weights are 0.25, 0.5 and 0.25; with both ends at y 0, the grenade is at
		// height 2.5.
		transform.position = (1.0f - t) * (1.0f - t) * P1 + 2.0f * (1.0f - t) * t * P2 + t * t * P3;
		
		// An exact comparison works here because Clamp01 returns exactly 1 once progress passes
		// the flight time.
		if (t == 1.0f)
		{
			Trigger();
		}
	}
	
	public void Trigger()
	{
		GameObject explosion = null;
		if (explosionPrefabs.Count > 0)
		{
			explosion = explosionPrefabs[Random.Range(0, explosionPrefabs.Count)];
		}
		if (explosion != null)
		{
			ControllerBattlefield.Instance.CreateEmitter(transform.position + new Vector3(0, 1, 0), explosion);
		}
		
		AudioController.PlayEvent("WEA_SH_EXPLO_GENERIC", gameObject);

		Collider[] overlapped = Physics.OverlapSphere(transform.position, radius);
		
		foreach (Collider col in overlapped)
    	{
			if (col.gameObject.GetComponent<Unit>() != null)
			{
				Unit unit = col.gameObject.GetComponent<Unit>();
				int hp = unit.currentHealth;
				int hpLost = 0;
				// With radius 4, a unit 1.5 away takes full centerDamage, while one 3 away takes
				// half.
				if (Vector3.Distance(unit.transform.position, transform.position) < (radius * 0.5f))
				{
					hpLost = unit.DecreaseArmoredHealth(armorPenetration, centerDamage);
				}
				else
				{
					hpLost = unit.DecreaseArmoredHealth(armorPenetration, centerDamage*0.5f);
				}

				if ((grenadeType == "GrenadeMelta") &&
					(unit.m_unitDefinition.ID == "Trukk"))
				{
					// Counts a kill when the hit lowered health to 0 or below, or, if
					// currentHealth did not change, when subtracting the returned loss would.
					if ( ((hp != unit.currentHealth) && unit.currentHealth <= 0) ||
						 ((hp == unit.currentHealth) && (unit.currentHealth - hpLost) <= 0))
					{
						unit.AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e.A_DA_RAMSHACKLE, true);
					}
				}

				if ((grenadeType == "GrenadeStikkBomb") &&
					(unit.m_unitDefinition.ID == "Tower"))
				{
					if ( ((hp != unit.currentHealth) && unit.currentHealth <= 0) ||
						 ((hp == unit.currentHealth) && (unit.currentHealth - hpLost) <= 0))
					{
						unit.AwardAchievmentToUnitOwner(SocialProfile.AchievementID_e.A_ORKS_STIKBOMB_CHUKKA, true);
					}
				}

				// Every unit found in the sphere is stunned, whatever its distance.
				unit.Stun(stunTime);
			}
    	}
		
		Destroy(gameObject);
	}
}
