/*
 * Holds a unit type's combat stats, its abilities and its special-kill animation pairings. Stats
 * given as raw values are clamped into fixed ranges when the object is built. A template becomes
 * an independent instance through the copy constructor, which rebuilds both lists from copies of
 * their entries. Abilities are added afterwards, each mapped from an input string to an input
 * type. Special-kill queries scan the list by victim ID and answer from the first match.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitDefinition {
	public enum UnitSize { UNIT_SMALL, UNIT_LARGE, UNIT_SIZE_NO }
/* basic data */
	public string ID {get; private set;}
    public string name {get; private set;}
    public UnitSize unitSize {get; private set;}

    public int health { get; private set; }
    public float speed { get; private set; }

	public float meleeSkill {get; private set;}
	public float rangedSkill {get; private set;}

	public float armor {get; private set;}
	public float morale { get; private set; }
	public int deathBonus { get; private set; }

	public List<UnitAbility> abilities { get; private set; }

	public List<SpecialKillData> specialKills {get; private set;} 

	/// <summary>
	/// Stats are copied as they are, without re-clamping, and every ability and special kill gets a
	/// new object, so changes to one unit's lists don't reach the template.
	/// </summary>
	public UnitDefinition(UnitDefinition template) {
		ID = template.ID;
		name = template.name;
		unitSize = template.unitSize;

		health = template.health;
		speed = template.speed;

		meleeSkill = template.meleeSkill;
		rangedSkill = template.rangedSkill;

		armor = template.armor;

        deathBonus = template.deathBonus;
        morale = template.morale;

		specialKills = new List<SpecialKillData>();
		for(int i = 0; i < template.specialKills.Count; i++) {
			specialKills.Add(new SpecialKillData(template.specialKills[i]));
		}

		abilities = new List<UnitAbility>();
		for(int i = 0; i < template.abilities.Count; i++) {
			abilities.Add(new UnitAbility(template.abilities[i]));
		}
	}

	public UnitDefinition(string _ID, string _name, string _unitSize, int _health, float _speed, float _meleeSkill, float _rangedSkill, float _armor, List<SpecialKillData> _specialKills, float _morale, int _deathBonus) {
		ID = _ID;
		name = StringDB.Get (_name);
		// Only the exact string "large" gives a large unit; any other text, "Large" included,
		// falls back to small.
		if(_unitSize == "large") {
			unitSize = UnitSize.UNIT_LARGE ;
		}
		else { // Default to small
			unitSize = UnitSize.UNIT_SMALL;
		}

		// Out-of-range values are clamped rather than rejected, e.g. health 0 becomes 1 and armor
		// 1.5 becomes 1.
		health = Mathf.Clamp(_health, 1, 1000);
		speed = Mathf.Clamp(_speed, 0.1f, 100.0f);
		meleeSkill = Mathf.Clamp01(_meleeSkill);
		rangedSkill = Mathf.Clamp01(_rangedSkill);
		armor = Mathf.Clamp01(_armor); 
		deathBonus = Mathf.Clamp(_deathBonus, 0, 1000);
		morale = Mathf.Clamp(_morale, -1.0f, 1000.0f);
		// The caller's list is stored itself rather than copied, so later changes the caller makes
		// to it show up here.
		specialKills = _specialKills;

		abilities = new List<UnitAbility>();
	}

	public static UnitDefinition DefaultUnitDefinition() {
		return new UnitDefinition("DefaultUnitDefinition", StringDB.Get ("S_DEFAULT_UNIT_DEFINITION"), "small", 50, 1.0f, 0.5f, 0.5f, 0.5f, new List<SpecialKillData>(), -1.0f, 0);
	}

	public void AddAbility(string _ID, string _name, string _input, bool _bContinuous, float _coolDown) {
		UnitAbility.AbilityInputType inputType;
		// Only these exact strings pick a direction, and "front" maps to INPUT_FORWARD; "passive"
		// and any unknown or misspelled string become INPUT_PASSIVE.
		switch(_input) {
			case "back": inputType = UnitAbility.AbilityInputType.INPUT_BACK; break;
			case "down": inputType = UnitAbility.AbilityInputType.INPUT_DOWN; break;
			case "front": inputType = UnitAbility.AbilityInputType.INPUT_FORWARD; break;
			case "up": inputType = UnitAbility.AbilityInputType.INPUT_UP; break;
			case "passive":
			default: inputType = UnitAbility.AbilityInputType.INPUT_PASSIVE; break;
		}

		// Overwrite abilities with same input
		for(int i = 0; i < abilities.Count; i++) {
			if(abilities[i].inputType == inputType) {
				abilities.RemoveAt(i);
			}
		}

		// The new ability starts consumed, so with a positive cooldown it is not ready until
		// UnitAbility.Update has counted that cooldown down.
		abilities.Add(new UnitAbility(_ID, _name, inputType, _bContinuous, _coolDown));
	}

	public void SetWeaponSkills(float _meleeSkill, float _rangedSkill) {
		meleeSkill = Mathf.Clamp01(_meleeSkill);
		rangedSkill = Mathf.Clamp01(_rangedSkill);
	}

	public void SetArmor(float _newVal) {
		armor = Mathf.Clamp01(_newVal);
	}

	public float GetArmor() {
		return armor;
	}

	/**
	 * Returns whether we have a special kill animation against a certain victim type.
     */
	public bool ValidSpecialKillVictim(string victimID) {
		foreach (SpecialKillData data in specialKills) {
			if (victimID == data.victimID) {
				return true;
			}
		}

		return false;
	}

	/**
	 * Returns the name of an animation.
     */
	public string GetAttackerAnimation(string victimID) {
		// If several entries share a victim ID, the first one wins; string.Empty means there is no
		// pairing, which ValidSpecialKillVictim reports up front.
		foreach (SpecialKillData data in specialKills) {
			if (victimID == data.victimID) {
				return data.attackerAnimation;
			}
		}

		return string.Empty;
	}

	public string GetVictimAnimation(string victimID) {
		foreach (SpecialKillData data in specialKills) {
			if (victimID == data.victimID) {
				return data.victimAnimation;
			}
		}

		return string.Empty;
	}
}
