/*
 * Plays audio events for a unit or building on the same game object when it is enabled and
 * whenever its state changes. SpeechAudio maps a type name to a table of game event keys and audio
 * event names. OnEnable reads the type from the Unit or Building component and plays "READY".
 * Update polls the current state and plays a mapped event once per state change. A lookup that
 * misses a type or an event only logs and plays nothing.
 */
using UnityEngine;


using System.Collections.Generic;

public class SOVDialogueEventTrigger : MonoBehaviour {
    #region Fields

    public string m_unitFaction;

    /// <summary>
    /// Copied from the unit or building each time the object is enabled.
    /// </summary>
    public bool m_isLocallyOwned;
    string m_playerFaction;

    Unit m_unit;
    Building m_building;

    /// <summary>
    /// Key into SpeechAudio, taken from the unit definition on enable; it must match a key exactly,
    /// because the lookup is case-sensitive.
    /// </summary>
    public string m_unitType = string.Empty;
    /// <summary>
    /// Building type name, used as a SpeechAudio key in the same way.
    /// </summary>
    public string m_buildingType = string.Empty;

    /// <summary>
    /// String form of the last polled state; a change against m_previousState triggers at most one
    /// event.
    /// </summary>
    public string m_currentState;
    public string m_previousState;

    /// <summary>
    /// Instance table built from the static per-type tables below; static initializers run before
    /// any instance is created, so these entries are never null. Keys are unit definition names or
    /// building type names.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> SpeechAudio = new Dictionary<string, Dictionary<string, string>>{

        {"AssaultMarine", AssaultmarineSpeech},
        {"DevastatorMarine", DevastatormarineSpeech},
        {"DA_DROP_POD", DroppodSpeech},
        {"DA_HYPERIOS", HyperiosSpeech},
        {"RavenwingBike", RavenwingbikeSpeech},
        {"DA_RHINO", RhinoSpeech},
        {"DA_STORMRAVEN", StormravenSpeech},
        {"TacticalMarine", TacticalmarineSpeech},
        {"Tower", TowerSpeech}
    };


    #region SpeechData

    /// <summary>
    /// Maps each event key to an audio event name; the keys "READY" and "STATE_..." are the strings
    /// that OnEnable and Update pass in.
    /// </summary>
    public static Dictionary<string, string> AssaultmarineSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_ASSAULTMARINE_READY"},
        {"FLEE", "S_DA_ASSAULTMARINE_FLEE"},
        {"CHARGE", "S_DA_ASSAULTMARINE_CHARGE"},
        {"STATE_MELEE_ATTACK", "S_DA_ASSAULTMARINE_MELEE_ATTACK"},
        {"STATE_MELEE_TAKE_DAMAGE", "S_DA_ASSAULTMARINE_MELEE_TAKEDAMAGE"},
        {"STATE_MELEE_TAKE_RANGED_DAMAGE", "S_DA_ASSAULTMARINE_TAKE_RANGED_DAMAGE"},
        {"STATE_PATROL_RANGED_ATTACK", "S_DA_ASSAULTMARINE_RANGED_ATTACK"},
        {"STATE_PATROL_TAKE_RANGED_DAMAGE", "S_DA_ASSAULTMARINE_TAKE_RANGED_DAMAGE"},
        {"STATE_DEATH", "S_DA_ASSAULTMARINE_DEATH"}
    };

    public static Dictionary<string, string> BelialSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_BELIAL_READY"},
        {"FLEE", "S_DA_BELIAL_FLEE"},
        {"STATE_MELEE_ATTACK", "S_DA_BELIAL_MELEE_ATTACK"},
        {"STATE_MELEE_TAKE_DAMAGE", "S_DA_BELIAL_MELEE_TAKEDAMAGE"},
        {"STATE_MELEE_TAKE_RANGED_DAMAGE", "S_DA_BELIAL_RANGED_TAKEDAMAGE"},
        {"STATE_PATROL_RANGED_ATTACK", "S_DA_BELIAL_RANGED_ATTACK"},
        {"STATE_PATROL_TAKE_RANGED_DAMAGE", "S_DA_BELIAL_RANGED_TAKEDAMAGE"},
        {"STATE_DEATH", "S_DA_BELIAL_DEATH"}};

    public static Dictionary<string, string> DevastatormarineSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_DEVASTATORMARINE_READY"},
        {"FLEE", "S_DA_DEVASTATORMARINE_FLEE"},
        {"STATE_PATROL_RANGED_ATTACK", "S_DA_DEVASTATORMARINE_RANGED_ATTACK"},
        {"STATE_PATROL_TAKE_RANGED_DAMAGE", "S_DA_DEVASTATORMARINE_RANGED_TAKEDAMAGE"},
        {"STATE_DEATH", "S_DA_DEVASTATORMARINE_DEATH"}
    };

    /// <summary>
    /// Types with only READY and STATE_DEATH entries just log when any other event is requested.
    /// </summary>
    public static Dictionary<string, string> DroppodSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_DROPPOD_READY"},
        {"STATE_DEATH", "S_DA_DROPPOD_DEATH"}
    };

    public static Dictionary<string, string> HyperiosSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_HYPERIOS_READY"},
        {"STATE_DEATH", "S_DA_HYPERIOS_DEATH"}
    };

    public static Dictionary<string, string> RavenwingbikeSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_RAVENWINGBIKE_READY"},
        {"FLEE", "S_DA_RAVENWINGBIKE_FLEE"},
        {"STATE_PATROL_RANGED_ATTACK", "S_DA_RAVENWINGBIKE_RANGED_ATTACK"},
        {"STATE_PATROL_TAKE_RANGED_DAMAGE", "S_DA_RAVENWINGBIKE_RANGED_TAKEDAMAGE"},
        {"STATE_DEATH", "S_DA_RAVENWINGBIKE_DEATH"}
    };

    public static Dictionary<string, string> RhinoSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_RHINO_READY"},
        {"STATE_DEATH", "S_DA_RHINO_DEATH"}
    };

    public static Dictionary<string, string> StormravenSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_STORMRAVEN_READY"},
        {"STATE_DEATH", "S_DA_STORMRAVEN_DEATH"}
    };

    public static Dictionary<string, string> TacticalmarineSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_TACTICALMARINE_READY"},
        {"FLEE", "S_DA_TACTICALMARINE_FLEE"},
        {"CHARGE", "S_DA_TACTICALMARINE_CHARGE"},
        {"STATE_MELEE_ATTACK", "S_DA_TACTICALMARINE_MELEE_ATTACK"},
        {"STATE_MELEE_TAKE_DAMAGE", "S_DA_TACTICALMARINE_MELEE_TAKEDAMAGE"},
        {"STATE_PATROL_RANGED_ATTACK", "S_DA_TACTICALMARINE_RANGED_ATTACK"},
        {"STATE_DEATH", "S_DA_TACTICALMARINE_DEATH"}
    };

     public static Dictionary<string, string> TowerSpeech = new Dictionary<string, string>{
        
        {"READY", "S_DA_TOWER_READY"}
    };

    #endregion SpeechData
    #endregion Fields

    /// <summary>
    /// Runs on every enable, so READY plays again each time the object is re-enabled. An object
    /// with both a Unit and a Building plays both READY events, but Update then follows only the
    /// unit.
    /// </summary>
    void OnEnable () {
        m_unit = GetComponent<Unit>();
        m_building = GetComponent<Building>();

        if (m_unit != null) {
            m_unitType = m_unit.unitDefinition;
            m_isLocallyOwned = m_unit.IsLocallyOwned();
            PlayUnitSpeechEvent("READY");
        }

        if (m_building != null) {
            m_buildingType = m_building.type.ToString();
            m_isLocallyOwned = m_building.IsLocallyOwned();
            PlayBuildingSpeechEvent("READY");
        }
    }

    /// <summary>
    /// Polls every frame; the previous state is updated on any change, so leaving and re-entering a
    /// state plays its line again, while staying in a state plays nothing more.
    /// </summary>
    void Update () {
        if (m_unit != null) {
            m_currentState = m_unit.currentState.ToString();
            if (m_currentState != m_previousState) {
                // States not listed here only update m_previousState, without sound.
                switch (m_unit.currentState) {
                    case Unit.UnitState.STATE_MELEE_ATTACK:
                        PlayUnitSpeechEvent("STATE_MELEE_ATTACK");
                        break;
                    case Unit.UnitState.STATE_MELEE_TAKE_DAMAGE:
                        PlayUnitSpeechEvent("STATE_MELEE_TAKE_DAMAGE");
                        break;
                    case Unit.UnitState.STATE_MELEE_TAKE_RANGED_DAMAGE:
                        PlayUnitSpeechEvent("STATE_MELEE_TAKE_RANGED_DAMAGE");
                        break;
                    case Unit.UnitState.STATE_PATROL_RANGED_ATTACK:
                        PlayUnitSpeechEvent("STATE_PATROL_RANGED_ATTACK");
                        break;
                    case Unit.UnitState.STATE_PATROL_TAKE_RANGED_DAMAGE:
                        PlayUnitSpeechEvent("STATE_PATROL_TAKE_RANGED_DAMAGE");
                        break;
                    case Unit.UnitState.STATE_DEATH:
                        PlayUnitSpeechEvent("STATE_DEATH");
                        break;
                }
                m_previousState = m_currentState;
            }
        } else if (m_building != null) {
            m_currentState = m_building.currentState.ToString();
            if (m_currentState != m_previousState) {
                // Only the DESTROYING state produces a building event, and it is mapped to the
                // STATE_DEATH key.
                switch (m_building.currentState) {
                    case Building.BuildingState.DESTROYING:
                        PlayBuildingSpeechEvent("STATE_DEATH");
                        break;
                }
                m_previousState = m_currentState;
            }
        }

    }

    /// <summary>
    /// Two-level lookup, first the type table and then the event key; a missing type warns, a
    /// missing event only logs, and in both cases nothing plays.
    /// </summary>
    void PlayUnitSpeechEvent (string gameEvent) {
        Dictionary<string, string> unitSpeechDictionary;
        string eventName = string.Empty;
        if (SpeechAudio.TryGetValue(m_unitType, out unitSpeechDictionary)) {
            if (unitSpeechDictionary.TryGetValue(gameEvent, out eventName)) {
                // The audio event is tied to this game object.
                AudioController.PlayEvent(eventName, gameObject);
            } else {
                AudioController.Log("Failed to Play Speech Event, could not find a line for " + gameEvent + "for the " + m_unitType);
            }
        } else {
            AudioController.Warn("Failed to Play Speech Event, could not find the " + m_unitType + " unit");
        }
    }

    /// <summary>
    /// Same two-level lookup, keyed by the building type.
    /// </summary>
    void PlayBuildingSpeechEvent (string gameEvent) {
        Dictionary<string, string> buildingSpeechDictionary;
        string eventName = string.Empty;
        if (SpeechAudio.TryGetValue(m_buildingType, out buildingSpeechDictionary)) {
            if (buildingSpeechDictionary.TryGetValue(gameEvent, out eventName)) {
                AudioController.PlayEvent(eventName, gameObject);
            } else {
                AudioController.Log("Failed to Play Speech Event, could not find a line for " + gameEvent + "for the " + m_buildingType);
            }
        } else {
            AudioController.Warn("Failed to Play Speech Event, could not find the " + m_buildingType + " building");
        }
    }
}
