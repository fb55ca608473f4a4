/*
 * Holds the data definitions for cards, battlefield commands and conversations. Each type has a
 * copy constructor that builds a new instance from a template, and a field constructor that
 * resolves display text through StringDB. CardDefinition records a card's art, price, spawn time
 * and action type, decides which pairs of cards may merge using combinationPriority, and collects
 * spawnable prefabs only for lane-unit cards. Command holds runtime state: Use starts a cooldown,
 * and BattlefieldUpdate, called with the owning player, counts it down, fades the linked LED
 * sprites and pulses them once the command is available and affordable, stepping active tutorials
 * along the way. LinkLed must run first for any of the LED work or the pulse to happen.
 */
using UnityEngine;
using System.Collections.Generic;

// THIS FILE CONTAINS THE DEFINITIONS OF CARDS, COMMANDS AND CONVERSATIONS

#region CARDS

//##############################################################
[SerializeAll]
public class CardDefinition
{
  public string ID { get; private set; }                       // unique id of the card
  public string name { get; private set; }                     // display name of the card
  public string bubbleGfx { get; private set; }                // launch bubble art
  public string upgradeIcon { get; private set; }              // icon to show to player during merge.
  public string cardGfx { get; private set; }                  // card art reference
  public int price { get; private set; }                       // cost to play the card
  
  private float m_time;        
  public float time
  {                        // time to spawn it from card
    get { return m_time; }
    private set { m_time = value; }
  }
  
  public string abilityID { get; private set; }                // related passive ability
  public List<string> combinations { get; private set; }       // which cards it can merge with
  public int combinationPriority { get; private set; }         // when combining cards - which card takes priority?
  /// <summary>
  /// Maps a prefab ID to the reqUpgrades list given for it; only AddSpawnableObject fills it, so it
  /// stays empty unless the card is a LANE_UNIT.
  /// </summary>
  public Dictionary<string, List<string>> spawnableObjects { get; private set; }

  public enum CardActionType { LANE_UNIT, UPGRADE_CARD, CARD_ACTION_TYPE_NO }
  public CardActionType actionType { get; private set;}
  
  public CardDefinition(){}

  public CardDefinition(CardDefinition template)
  {
    this.ID = template.ID;
    this.name = template.name;
    this.bubbleGfx = template.bubbleGfx;
    this.upgradeIcon = template.upgradeIcon;
    this.cardGfx = template.cardGfx;
    this.price = template.price;
    this.time = template.time;
    this.abilityID = template.abilityID;
    this.combinationPriority = template.combinationPriority;
    this.actionType = template.actionType;

    this.combinations = new List<string>();
    for(int i=0; i<template.combinations.Count; i++)
      this.combinations.Add(template.combinations[i]);

    this.spawnableObjects = new Dictionary<string, List<string>>();
    // combinations gets a new list, but the spawnableObjects values are the template's own list
    // instances, so changing one of those lists shows in both definitions.
    foreach( KeyValuePair<string, List<string>> stepUp in template.spawnableObjects ) {
      this.spawnableObjects.Add(stepUp.Key, stepUp.Value);
    }
    
  } // end copy constructor


  /// <summary>
  /// name holds the StringDB.Get result for the given key, abilityID is "none" until LinkAbility
  /// runs, and both collections start empty.
  /// </summary>
  public CardDefinition(
    string _ID,
    string _name,
    string _bubbgleGfx,
    string _cardGfx,
    int _price,
    float _time,
    string _actionType,
    string _upgradeIcon,
    int    _combinationPriority)
  {
    this.ID = _ID;
    this.name = StringDB.Get(_name);
    this.bubbleGfx     = _bubbgleGfx;
    this.upgradeIcon = _upgradeIcon;
    this.cardGfx       = _cardGfx;
    this.price         = _price;
    this.time          = _time;
    this.abilityID     = "none";
    this.combinationPriority = _combinationPriority;
    this.combinations  = new List<string>();
    // Only "laneUnit" gives LANE_UNIT; "upgradeCard" and any other value, including null, fall to
    // UPGRADE_CARD.
    switch( _actionType ) {
      case "laneUnit":
        this.actionType    = CardActionType.LANE_UNIT;
        break;
      case "upgradeCard":
        this.actionType    = CardActionType.UPGRADE_CARD;
        break;
      default:
        this.actionType    = CardActionType.UPGRADE_CARD;
        break;
    }
    this.spawnableObjects = new Dictionary<string, List<string>>();
  } // end constructor

  
  public void LinkAbility( string _abilityID )
  {
    abilityID = _abilityID;
  }
  
  public void AddCombination(string cardID)
  {
      // Duplicates are not checked, so the same ID can appear twice; RemoveCombination removes
      // only the first match.
      combinations.Add(cardID);
  }
  
  public void RemoveCombination(string cardID)
  {
      combinations.Remove(cardID);
  }
  
  /// <summary>
  /// The card with the higher combinationPriority decides through its own combinations list; on a
  /// tie the argument's list is checked for this card's ID. Example: with A at priority 2 and B at
  /// 1, both A.CanCombine(B) and B.CanCombine(A) look in A's list, but at equal priorities
  /// A.CanCombine(B) looks in B's list and B.CanCombine(A) in A's, so the answer can depend on
  /// direction.
  /// </summary>
  public bool CanCombine(CardDefinition c) {
      if( combinationPriority > c.combinationPriority ) {
          if( combinations.Contains( c.ID ) ) {
              return true;
          }
      } else {
          if( c.combinations.Contains( this.ID ) ) {
              return true;
          }
      }
      return false;
  }
  
  public void ClearSpawnableObjects() {
    spawnableObjects.Clear();
  }
  public void AddSpawnableObject(string prefabID, List<string> reqUpgrades )  {
    // Accepted only for lane-unit cards and only for a prefabID not yet present, so a repeated
    // prefabID keeps its first reqUpgrades list.
    if( (int)this.actionType == (int)CardActionType.LANE_UNIT && !spawnableObjects.ContainsKey( prefabID ) ) {
      spawnableObjects.Add(prefabID, reqUpgrades);
    }
  }
  
}
#endregion

#region COMMANDS

//##############################################################
public class Command
{
  public string ID { get; private set; }               // unique identifier
  public string name { get; private set; }             // name of the command
  public string spriteName { get; private set; }       // name of the battlefield button sprite
  public string requiredSkill { get; private set; }    // the per-player skill required to unlock this command
  public UISprite led { get; private set; }     // battlefield button sprite component
  public UISprite ledOn { get; private set; }   // blinking hint for when the command is available
  public  float baseTime        { get; private set; }    // reference time for activation
  public  int   baseCost        { get; private set; }    // cost in command resource units

  /// <summary>
  /// Remaining cooldown in seconds: positive while counting down, 0 once finished, and -1 after Use
  /// on a command whose baseTime is 0.
  /// </summary>
  public float currentTime;

  public enum CommandState { COMMAND_LOCKED, COMMAND_AVAILABLE, COMMAND_STATE_NO }
  public CommandState currentState;
  
  /// <summary>
  /// Pulse phase of the ready glow; pulseDir is +1 or -1 after LinkLed and 0 before it, in which
  /// case the phase does not move.
  /// </summary>
  float pulseTime;
  int pulseDir;

  /// <summary>
  /// Copies definition fields and state only; currentTime, the LED sprites and the pulse values
  /// start at their defaults, so LinkLed has to be called on the copy.
  /// </summary>
  public Command(Command template)
  {
    this.ID = template.ID;
    this.name = template.name;
    this.spriteName = template.spriteName;
    this.requiredSkill = template.requiredSkill;
    this.baseTime = template.baseTime;
    this.baseCost = template.baseCost;
    this.currentState = template.currentState;
  }

  /// <summary>
  /// Commands built from data start locked, and name holds the StringDB.Get result for the given
  /// key.
  /// </summary>
  public Command(string _ID, string _name, string _spriteName, string _requiredSkill, float _baseTime, int _baseCost )
  {
    this.ID = _ID;
    this.name = StringDB.Get(_name);
    this.spriteName = _spriteName;
    this.requiredSkill = _requiredSkill;
    this.baseTime = _baseTime;
    this.baseCost = _baseCost;
    this.currentState = CommandState.COMMAND_LOCKED;
  }

  /// <summary>
  /// Runs only from the countdown branch of BattlefieldUpdate, draining extra time from one
  /// specific command during the listed tutorial stages.
  /// </summary>
  public void TutorialUpdate()
  {
      if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
          TutorialManager.TutorialType.TT_IG_EMPEROR))
      {
          TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
          if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_RAVENWING_READY) != -1)
          {
              // doing Da tutorial, Ravenwing support is available at stage, 
              // reduce rebuild rate of the command so that the tutorial pops every 30seconds while costing 8 resources.
              if (ID == "DA_CMD_Ravenwing" )
                  currentTime -= Time.deltaTime * 2.0f;
          }
          else if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_EMPEROR_READY) != -1)
          {
              // Together with the normal decrement, this makes the Emperor timer drain at six
              // times real time; the Ravenwing case above gives three times.
              if (ID == "IG_CMD_SignOfTheEmperor")
                  currentTime -= Time.deltaTime * 5.0f;
          }
      }
  }

  /// <summary>
  /// Reached when the command is available but the owner cannot pay; during the Emperor wait stage
  /// it passes baseCost to owner.AddCommand on every frame this holds.
  /// </summary>
  public void TutorialEnsureIGCommand(PlayerData owner)
  {
      if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(TutorialManager.TutorialType.TT_IG_EMPEROR))
      {
          TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
          if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_EMPEROR_READY) != -1)
          {
              if (ID == "IG_CMD_SignOfTheEmperor")
                owner.AddCommand(baseCost);
          }
      }
  }

  /// <summary>
  /// Two phases: while currentTime is positive it counts down and cross-fades led and ledOn; after
  /// that, if the command is available, it either pulses ledOn and reports readiness to the
  /// tutorials or, when resource_command is short of baseCost, calls TutorialEnsureIGCommand.
  /// </summary>
  public void BattlefieldUpdate( PlayerData owner )
  {
    if (currentTime > 0 )
    {
      currentTime -= Time.deltaTime;
      TutorialUpdate();
      
      // Overshoot below zero is clamped, and on that frame the fade is skipped, leaving the
      // previous frame's alphas.
      if (currentTime < 0)
      {
          currentTime = 0;
      }
      else if (led != null && ledOn != null)
      {
        ledOn.color = Color.white;
        // The fade follows the fraction of cooldown elapsed: baseTime 10 and currentTime 4 give 1
        // - 0.4 = 0.6, so ledOn alpha 0.6 and led alpha 0.4.
        ledOn.alpha = Mathf.Lerp(0, 1, Mathf.Clamp01(1.0f - currentTime / baseTime));
        led.alpha = Mathf.Lerp(1, 0, Mathf.Clamp01(1.0f - currentTime / baseTime));
      }
    }
    else if (currentState == CommandState.COMMAND_AVAILABLE && ledOn != null && owner != null)
    {

      // Checked every frame, so the pulse halts as soon as resource_command drops below baseCost.
      if ( baseCost <= ((PlayerData)owner).resource_command )
      {
          TutorialOnCommandAvailable();

          pulseTime += Time.deltaTime * pulseDir;

          // Direction flips once pulseTime leaves 0.25..1, overshooting by at most one frame's
          // step; starting from LinkLed's value of 1, the first frame pushes it past 1 and turns
          // it downward.
          if( pulseTime > 1 || pulseTime < 0.25f ) 
              pulseDir *= -1;

          ledOn.alpha = 1;
          ledOn.color = Color.Lerp( Color.gray, Color.white, Mathf.Clamp01( pulseTime ) );
      } 
      else
      {
          TutorialEnsureIGCommand(owner);
      }
    }
  }

  /// <summary>
  /// Called every frame while the command is ready and affordable; only the first wait stage found,
  /// in the order checked, is considered, and it advances only when this command's ID matches that
  /// stage.
  /// </summary>
  private void TutorialOnCommandAvailable()
  {
    
      if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(
          TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
          TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
          TutorialManager.TutorialType.TT_DA_GRENADE,
          TutorialManager.TutorialType.TT_IG_AEGIS,
          TutorialManager.TutorialType.TT_IG_EMPEROR,
          TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
            TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
          TutorialManager.TutorialType.TT_ORK_GRETCHIN,
          TutorialManager.TutorialType.TT_ORK_FRAZZLE,
          TutorialManager.TutorialType.TT_ORK_GRENADE))
      {
          TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
          if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_RAVENWING_READY) != -1)
          {
              if (ID == "DA_CMD_Ravenwing" )
                  TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_RAVENWING_READY);
          }
          else if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_FRAZZLE_READY) != -1)
          {
              if (ID == "O_CMD_Frazzle")
                  TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_FRAZZLE_READY);
          }
          else if (tutorialStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_WAIT_EMPEROR_READY) != -1)
          {
              if (ID == "IG_CMD_SignOfTheEmperor" )
                  TutorialManager.S_Instance().AdvanceTutorialStage<TutorialManager.BasicBuildingStages>(TutorialManager.BasicBuildingStages.BBS_WAIT_EMPEROR_READY);
          }
      }
  }

  /// <summary>
  /// A zero baseTime sets -1 instead, so BattlefieldUpdate never enters the countdown branch, which
  /// divides by baseTime.
  /// </summary>
  public void Use()
  {
    if(baseTime == 0)
      currentTime = -1;
    else
      currentTime = baseTime;

    if(led!= null)
    {
      led.spriteName = "command_button_led_off";
    }
  }

  /// <summary>
  /// Seeds the pulse at the top of its range; until this runs led and ledOn are null and
  /// BattlefieldUpdate skips all sprite work.
  /// </summary>
  public void LinkLed(UISprite _led, UISprite _ledOn)
  {
    led = _led;
    ledOn = _ledOn;

    pulseDir = 1;
    pulseTime = 1;
  }
  
  /// <summary>
  /// Looks up requiredSkill in the owner's faction and returns that skill's HasDLC result; an
  /// unknown skill gives false.
  /// </summary>
  public bool HasDLC( PlayerData owner ) {
    OrderedSkill skill = owner.faction.GetSkill( requiredSkill );
    if( skill != null ) {
      return skill.HasDLC();
    }
    return false;
  }
}
#endregion

#region CONVERSATIONS
//##############################################################
public class Conversation
{
  public string ID { get; private set; }
  public List<TextLine> lines { get; private set; }
  
  /// <summary>
  /// Deep-copies each line through TextLine's copy constructor, whereas the field constructor keeps
  /// the caller's list itself.
  /// </summary>
  public Conversation(Conversation template)
  {
    this.ID = template.ID;

    this.lines = new List<TextLine>();
    for(int i=0; i<template.lines.Count; i++)
      this.lines.Add(new TextLine(template.lines[i]));
  }

  public Conversation(string _ID, List<TextLine> _lines)
  {
    this.ID = _ID;
    this.lines = _lines;
  }
}

//##############################################################
public class TextLine
{
  public string portraitSpriteID { get; private set; }
  public string textID  { get; private set; }
  
  public TextLine(TextLine template)
  {
    this.portraitSpriteID = template.portraitSpriteID;
    this.textID = template.textID;
  }

  /// <summary>
  /// textID holds the StringDB.Get result for _text, and the copy constructor copies that value
  /// without a second lookup.
  /// </summary>
  public TextLine(string _portrait, string _text)
  {
    portraitSpriteID = _portrait;
    textID = StringDB.Get(_text);
  }
} 

#endregion
