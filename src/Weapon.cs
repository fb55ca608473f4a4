/*
 * Describes a weapon's reach, damage, attack rate and armor penetration, and decides whether one
 * unit can hit another with it. The constructor clamps the stats and classifies the weapon as
 * melee or ranged from its range. CanFireAt combines world distance, lane distance and an optional
 * one-way lane restriction.
 */
using System;
using UnityEngine;

public class Weapon {
	public enum LimitedFirePath { LFP_NONE, LFP_HIGHER_LANES, LFP_LOWER_LANES }
	public enum WeaponType { WEAPON_MELEE, WEAPON_RANGED, WEAPON_TYPE_NO }

	public LimitedFirePath firePath {get; private set;}

/* Basic Data*/
	public string ID {get; private set;}
	public string name {get; private set;}
	public WeaponType type {get; private set;}
	public float range {get; private set;}
	public int laneRange {get; private set;}
	public float damage {get; private set;}
	public float attackRate {get; private set;}
	public float armorPenetration {get; private set;}

	public Weapon(Weapon template) {
		ID = template.ID;
		name = template.name;
		range = template.range;
		laneRange = template.laneRange;
		type = template.type;
		damage = template.damage;
		attackRate = template.attackRate;
		armorPenetration = template.armorPenetration;

		firePath = template.firePath;
	}

	public Weapon(string _ID, string _name, float _range, int _laneRange, float _damage, float _attackRate, float _armorPenetration, LimitedFirePath _firePath) {
		ID = _ID;
		name = StringDB.Get(_name);
		range = _range;
		laneRange = Mathf.Clamp(_laneRange, 0, 4);

		// A range below 3 gives a melee weapon, so the default melee weapon (range 1) is melee and
		// the default ranged one (range 15) is ranged; range itself is not clamped.
		if(range < 3.0f) {
			type = WeaponType.WEAPON_MELEE;
		}
		else {
			type = WeaponType.WEAPON_RANGED;
		}

		damage = Mathf.Clamp(_damage, 0.1f, 1000.0f);
		attackRate = Mathf.Clamp(_attackRate, 0.1f, 100.0f);
		armorPenetration = Mathf.Clamp01(_armorPenetration);

		firePath = _firePath;
	}

	public static Weapon DefaultMeleeWeapon() {
		return new Weapon("DefaultMeleeWeapon", StringDB.Get ("S_DEFAULT_MELEE_WEAPON"), 1.0f, 0, 10.0f, 1.0f, 0.5f, LimitedFirePath.LFP_NONE);
	}

	public static Weapon DefaultRangedWeapon() {
		return new Weapon("DefaultRangedWeapon", StringDB.Get ("S_DEFAULT_RANGED_WEAPON"), 15.0f, 0, 10.0f, 1.0f, 0.5f, LimitedFirePath.LFP_NONE);
	}

	public void SetRange(float _range, int _laneRange) {
		range = _range;
		laneRange = Mathf.Clamp(_laneRange, 0, 4);
	}

	public void SetDamage(float _damage) {
		damage = Mathf.Clamp(_damage, 0.1f, 1000.0f);
	}

	public void SetAttackRate(float _attackRate) {
		attackRate = Mathf.Clamp(_attackRate, 0.1f, 100.0f);
	}

	public void SetFirePath(LimitedFirePath _firePath) {
		firePath = _firePath;
	}

	public bool CanFireAt(Unit src, Unit target) {
		// Comparing squared distances avoids a square root. Range 15 gives 225, so a target 10
		// away (100) is in reach, while one at exactly the range is not, because the test is
		// strict.
		float dSqr = (src.transform.position - target.transform.position).sqrMagnitude;
		float rangeSqr = range * range;

		if(dSqr < rangeSqr) {
			// Lanes 1 and 3 give laneDif 2, which passes when laneRange is 2 or more.
			int laneDif = Math.Abs(src.lane.ID - target.lane.ID);
			if(laneDif <= laneRange) {
				switch(firePath) {
					case LimitedFirePath.LFP_NONE: 
						return true; 

					case LimitedFirePath.LFP_HIGHER_LANES: 
						// Only a strictly higher lane ID qualifies, so a target in the same lane
						// is refused under either restricted path.
						return (src.lane.ID < target.lane.ID);

					case LimitedFirePath.LFP_LOWER_LANES: 
						return (src.lane.ID > target.lane.ID);
				}  
			}

            return false;
        }

        return false;
	}
}
