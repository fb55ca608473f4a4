using UnityEngine;

public class UnitAbility {
	public enum AbilityInputType {
		INPUT_BACK,
		INPUT_DOWN,
		INPUT_FORWARD,
		INPUT_UP,
		INPUT_PASSIVE,
		INPUT_TYPE_NO
	}

/* Basic Data */
	public string ID { get; private set; }
	public string name { get; private set; }

	public AbilityInputType inputType { get; private set; }
	public bool bContinuous;

	public bool bConsumed {
		get { return m_bInternalConsumed; }
		set { 
			m_bInternalConsumed = value;
			if(m_bInternalConsumed && coolDown > 0.0f) {
				// Start cool down
				activeCoolDown = coolDown;
			}
		}
	}
	private bool m_bInternalConsumed;

	public float coolDown { get; private set; } // total cooldown when activated

/* Game State */
	public float activeCoolDown; // remaining cool down; ability is ready again once it drops below 0

	public UnitAbility(UnitAbility template) {
		ID = template.ID;
		name = template.name;
		inputType = template.inputType;
		bContinuous = template.bContinuous;
		bConsumed = template.bConsumed;

		coolDown = template.coolDown;
		activeCoolDown = coolDown;
	}

	public UnitAbility(string _ID, string _name, AbilityInputType _inputType, bool _bContinuous, float _coolDown) {
		ID = _ID;
		name = _name;
		inputType = _inputType;
		bContinuous = _bContinuous;

		coolDown = _coolDown;
		activeCoolDown = coolDown;
		// New abilities start consumed, so one with a cooldown must cool down once before first
		// use. With coolDown 0 this stays true, because Update skips zero-cooldown abilities.
		bConsumed = true;
	}

	public void Update() {
		// Ignore if we have no cool-down
		if(coolDown > 0.0f && bConsumed) {
			// E.g. coolDown 2: after about 2 seconds of frames activeCoolDown goes below 0 and the
			// ability is freed.
			activeCoolDown -= Time.deltaTime;

			// Cooled off, ability is ready 
			if(activeCoolDown < 0.0f) {
				bConsumed = false;
			}
		}
	}
}
