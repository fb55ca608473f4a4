/*
 * Describes one campaign level: its map data, main-mission flag, starting cards, resources,
 * commands and buildings, AI setup, conversations, and medal progress state. The loading
 * constructor resolves the name and description through StringDB and parses the type string. The
 * optional starting setup is attached afterwards through the Set* methods. Progress is a
 * LevelState, set directly or parsed from a saved string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level
{
    /// <summary>
    /// Progress runs from no medal to gold; the value of LEVEL_STATE_NO equals the number of states
    /// declared before it.
    /// </summary>
    public enum LevelState
    {
        LEVEL_AVAILABLE = 0,
        LEVEL_BRONZE,
        LEVEL_SILVER,
        LEVEL_GOLD,
        LEVEL_STATE_NO
    }

    /// <summary>
    /// The value of LEVEL_TYPE_NO equals the number of level types declared before it.
    /// </summary>
    public enum LevelType
    {
        LEVEL_BATTLE = 0,
        LEVEL_SKIRMISH = 1,
        LEVEL_TYPE_NO
    }

    /// <summary>
    /// Creates new lists and new starting-card, starting-building and starting-resources objects,
    /// so a copied level's starting setup can change on its own. The lists on the template must be
    /// non-null, and startingResources may be null.
    /// </summary>
    public Level(Level template)
    {
        ID = template.ID;
        name = template.name;
        environment = template.environment;
        type = template.type;
        pos = template.pos;
        // This reads through the bMainMission getter, so a copy made in hardcore mode stores true,
        // even for a side mission.
        bMainMission = template.bMainMission;
        currentState = template.currentState;
        mDescription = template.mDescription;
        mStartConversation = template.mStartConversation;
        mEndConversation = template.mEndConversation;
        startingCards = new List<StartingCard>();
        for(int i = 0; i < template.startingCards.Count; i++)
        {
            startingCards.Add(new StartingCard(template.startingCards[i]));
        }
        aiFaction = template.aiFaction;
        aiDefinition = template.aiDefinition;
        bCredits = template.bCredits;
        startingResources = null;
        if (template.startingResources != null)
            startingResources = new StartingResources(template.startingResources);
        startingCommands = new List<string>();
        for (int i = 0; i < template.startingCommands.Count; i++)
        {
            startingCommands.Add(template.startingCommands[i]);
        }
        startingBuildings = new List<StartingBuilding>();
        for (int i = 0; i < template.startingBuildings.Count; i++)
        {
            startingBuildings.Add(new StartingBuilding(template.startingBuildings[i]));
        }
        
    }

    /// <summary>
    /// The state starts as available. The type string is matched case-insensitively, and unknown
    /// text falls back to a battle. The startingCards list is kept as given, while resources,
    /// commands and buildings start as null or empty until the Set* calls.
    /// </summary>
    public Level(string _ID, string _name, string _environment, string _type, Vector2 _pos, bool _bMainMission, string _mDescription, string _mStartConversation, string _mEndConversation, List<StartingCard> _startingCards, string _aiFaction, string _aiDefinition, bool _bCredits)
    {
        ID = _ID;
        name = StringDB.Get(_name);
        environment = _environment;
        pos = _pos;
        bMainMission = _bMainMission;
        SetState(LevelState.LEVEL_AVAILABLE);
        switch (_type.ToLower())
        {
            case "battle":
                {
                    type = LevelType.LEVEL_BATTLE;
                } break;
            case "skirmish":
                {
                    type = LevelType.LEVEL_SKIRMISH;
                } break;
            default:
                {
                    type = LevelType.LEVEL_BATTLE;
                } break;
        }
        mDescription = StringDB.Get(_mDescription);
        mStartConversation = _mStartConversation;
        mEndConversation = _mEndConversation;
        startingCards = _startingCards;
        aiFaction = _aiFaction;
        aiDefinition = _aiDefinition;
        bCredits = _bCredits;

        startingResources = null;
        startingCommands = new List<string>();
        startingBuildings = new List<StartingBuilding>();
    }

    public void SetStartingResources(StartingResources _startingResources)
    {
        startingResources = _startingResources;
    }

    public void SetStartingCommands(List<string> _startingCommands)
    {
        startingCommands = _startingCommands;
    }

    public void SetStartingBuildings(List<StartingBuilding> _startingBuildings)
    {
        startingBuildings = _startingBuildings;
    }

    /// <summary>
    /// Enum.Parse matches member names case-sensitively and also accepts numeric text, so "2" gives
    /// LEVEL_SILVER. Text that cannot be parsed resets the level to available; a null string raises
    /// ArgumentNullException, which the catch also handles because it derives from
    /// ArgumentException.
    /// </summary>
    public void SetStateFromString(string _state)
    {
        try
        {
            currentState = (LevelState)LevelState.Parse(typeof(LevelState), _state);
        }
        catch (ArgumentException argumentException)
        {
            currentState = LevelState.LEVEL_AVAILABLE;
            DebugOut.Log("SetStateFromString in Level.cs failed to parse into enum: " + argumentException.ToString());
        }
    }

    public void SetState(LevelState newState)
    {
        currentState = newState;
    }

    public void SetLevelID(string newID)
    {
        ID = newID;
    }

    /// <summary>
    /// Stores the loaded flag; the bMainMission property may report true regardless of it.
    /// </summary>
    private bool m_bMainMission = false;

    public string ID { get; private set; }
    public string name { get; private set; }
    public string environment { get; private set; }
    public LevelType type { get; private set; }
    public Vector2 pos { get; private set; }
    /// <summary>
    /// In hardcore mode every level reports itself as a main mission, which affects time-entry
    /// completion and next-level selection in Faction. When the game instance or its preferences
    /// are not there yet, the stored flag is used.
    /// </summary>
    public bool bMainMission
    {
        get
        {
            if (Game.JustInstance != null && Game.JustInstance.fileController != null && Game.JustInstance.fileController.preferences != null)
            {
                if (Game.Instance.fileController.preferences.hardCoreModeEnabled == true)
                    return true;
                else
                    return m_bMainMission;
            }
            
            return m_bMainMission;
        }
        private set { m_bMainMission = value; }
    }

    public string mDescription { get; private set; }
    public string mStartConversation { get; private set; }
    public string mEndConversation { get; private set; }
    public string aiFaction { get; private set; }

    public List<StartingCard> startingCards { get; private set; }
    public string aiDefinition { get; private set; }
    public bool bCredits { get; private set; }
    public StartingResources startingResources { get; private set; }
    public List<string> startingCommands { get; private set; }
    public List<StartingBuilding> startingBuildings { get; private set; }
    public LevelState currentState { get; private set; }





}
