/*
 * Describes a skirmish AI opponent: the skills it uses, the buildings it wants with a priority
 * each, an effort level, a clumping value and a list of unit waves. Copy constructors deep-copy
 * the building, wave and unit lists, so a copy can have units removed without changing its
 * template. Each call to AIWaveDefinition.Update advances the wave by Time.deltaTime: a wave waits
 * for its own time, then restarts its clock and hands back due units one per call, removing each
 * from its list. SkirmishUnitDefinition turns a unit's card ID and upgrade IDs into CardData
 * through a Faction.
 */
using UnityEngine;
using System.Collections.Generic;

#region AI_DEF
//##############################################################
public class AIDefinition
{
  float m_effort;
  public string ID { get; private set; }
  public List<string> skills { get; private set; }
  public List<AIBuildingDefinition> buildings { get; private set; }
  /// <summary>
  /// The stored value is unclamped, but reads clamp it to 0.01..2, e.g. 0 reads as 0.01 and 3 as 2;
  /// the copy constructor reads through this getter, so copies store the clamped value.
  /// </summary>
  public float effort { get { return Mathf.Clamp(m_effort, 0.01f, 2.0f); } private set { m_effort = value; } } // between 0 and 2
  public List<AIWaveDefinition> unitWaves { get; private set; }
  
  public int clumping { get; private set; }
  

  public AIDefinition(AIDefinition template)
  {
    this.ID = template.ID;
    this.skills = new List<string> ();
    for(int i=0; i<template.skills.Count; i++)
      this.skills.Add(template.skills[i]);
    
    this.buildings = new List<AIBuildingDefinition>();
    for(int i=0; i<template.buildings.Count; i++)
      this.buildings.Add(new AIBuildingDefinition(template.buildings[i]));
    
    this.effort = template.effort;  
    
    this.unitWaves = new List<AIWaveDefinition>();
    for(int i=0; i<template.unitWaves.Count; i++)
      this.unitWaves.Add(new AIWaveDefinition(template.unitWaves[i]));
    
    this.clumping = template.clumping;    
  }

  public AIDefinition(string _ID, List<string> _skills, List<AIBuildingDefinition> _buildings, float _effort, List<AIWaveDefinition> _unitWaves, int _clumping)
  {
    this.ID = _ID;
    // Keeps the caller's lists as given rather than copying them.
    this.skills = _skills;
    this.buildings = _buildings;
    this.effort = _effort;
    this.unitWaves = _unitWaves;
    this.clumping = _clumping;
  }

  /// <summary>
  /// Fallback AI with one skill, two priority-0 and three priority-1 building entries, effort 0.5,
  /// no waves and clumping 0.
  /// </summary>
  public static AIDefinition DefaultAI()
  {
    string id = "DefaultAI";
    List<string> _skills = new List<string>();
    _skills.Add("O_SKILL_WarbossHut");

    List<AIBuildingDefinition> _buildings = new List<AIBuildingDefinition>();
    _buildings.Add(new AIBuildingDefinition("PrefabBuildingMoonCamp", 0));
    _buildings.Add(new AIBuildingDefinition("PrefabBuildingMoonCamp", 0));

    _buildings.Add(new AIBuildingDefinition("PrefabBuildingWarbossHut", 1));
    _buildings.Add(new AIBuildingDefinition("PrefabBuildingWarbossHut", 1));
    _buildings.Add(new AIBuildingDefinition("PrefabBuildingWarbossHut", 1));

    return new AIDefinition(id, _skills, _buildings, 0.5f, new List<AIWaveDefinition>(), 0);
  }
}


//##############################################################
public class AIBuildingDefinition
{
  public string prefabID { get; private set; }
  public int    priority { get; private set; }

  public AIBuildingDefinition(AIBuildingDefinition template)
  {
    this.prefabID = template.prefabID;
    this.priority = template.priority;
  }

  public AIBuildingDefinition(string _prefabID, int _priority)
  {
    this.prefabID = _prefabID;
    this.priority = _priority;
  }
}

//##############################################################
public class AIWaveDefinition
{
  public string ID { get; private set; }
  public enum TimeFrame { RELATIVE = 0, ABSOLUTE = 1, TIMEFRAME_NO = 2 }

  public TimeFrame timeFrame { get; private set;}

  public float time { get; private set; }
  public string dependency { get; private set; }
  public List<SkirmishUnitDefinition> units { get; private set; }
  public bool bActive { get; private set; }
  public bool bFinished { get; private set; }
  public float currentTime { get; private set; }
  
  /// <summary>
  /// Copies definition data only; bActive, bFinished and currentTime keep their defaults, so a
  /// copied wave starts inactive with a zeroed clock.
  /// </summary>
  public AIWaveDefinition(AIWaveDefinition template)
  {
    this.ID = template.ID;
    this.timeFrame = template.timeFrame;
    this.time = template.time;
    this.dependency = template.dependency;
    this.units = new List<SkirmishUnitDefinition>();
    for(int i=0; i<template.units.Count; i++)
      this.units.Add(new SkirmishUnitDefinition(template.units[i]));
  }

  public AIWaveDefinition(string _ID, TimeFrame _timeFrame, float _time, string _dependency, List<SkirmishUnitDefinition> _units)
  {
    this.ID = _ID;
    this.timeFrame = _timeFrame;
    this.time = _time;
    this.dependency = _dependency;
    this.units = _units;
    this.bActive = false;
    this.bFinished = false;
    this.currentTime = 0.0f;
  }

  public void Activate()
  {
    currentTime = 0.0f;
    bActive = true;
  }

  /// <summary>
  /// Before activation the clock runs until it reaches time; Activate then zeroes it, so each
  /// unit's spawnTime counts from activation, and that frame returns null. Example: time 5 and a
  /// unit with spawnTime 2 release the unit about 7 seconds after the first call.
  /// </summary>
  public SkirmishUnitDefinition Update()
  {
    if (!bFinished)
    {
      currentTime += Time.deltaTime;

      if (!bActive)
      {
        if(currentTime >= time)
          Activate();
      }
      else
      {
        // Returns the first due unit in list order and removes it; several units due at once come
        // out on consecutive calls, and null means none is due yet.
        for (int i = 0; i < units.Count; i++)
        {
          if (currentTime >= units[i].spawnTime)
          {
            SkirmishUnitDefinition unit = units[i]; 
            units.RemoveAt(i);
            return unit;
          }
        }
      }
    }
    return null;
  }

}


//##############################################################
public class SkirmishUnitDefinition
{
  public Card unitCard { get; private set; }
  public string cardID { get; private set; }
  public List<string> cardUpgrades { get; private set; }
  public float spawnTime { get; private set; }
  public int lane { get; private set; }

  
  public SkirmishUnitDefinition(SkirmishUnitDefinition template)
  {
    this.cardID = template.cardID;
    this.cardUpgrades = new List<string>();
    for(int i=0; i<template.cardUpgrades.Count; i++)
      this.cardUpgrades.Add(template.cardUpgrades[i]);
    this.spawnTime = template.spawnTime;
    this.lane = template.lane;
  }

  public SkirmishUnitDefinition(string _cardID, List<string> _cardUpgrades, float _spawnTime, int _lane)
  {
    cardID = _cardID;
    cardUpgrades = _cardUpgrades;
    spawnTime = _spawnTime;
    lane = _lane;
  }
  
  /// <summary>
  /// Keys the upgrade definitions by their position in cardUpgrades, from 0 up, and pairs them with
  /// the definition looked up for cardID.
  /// </summary>
  public CardData GetCard(Faction f)
  {
    Dictionary<int, CardDefinition> upgrades = new Dictionary<int, CardDefinition>();
    for (int i=0;i< cardUpgrades.Count; i++)
    {
      upgrades.Add(i, f.GetCardDefinition(cardUpgrades[i]));
    } // end upgrades loop
    
    return new CardData(f.GetCardDefinition(cardID), upgrades);
  }
}
#endregion
