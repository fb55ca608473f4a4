/*
 * Holds one faction's game data and answers lookups by ID into it. That data covers skill trees,
 * commands, campaign time entries with their levels, unit, weapon, card and AI definitions,
 * conversations and rank titles. The lists are filled either by the Add* methods, which store the
 * caller's list as it is, or by the copy constructor, which builds new lists of copied entries.
 * Some getters hand back a fresh copy (AI, unit, weapon), while others return the stored entry
 * itself (command, card, conversation, time entry, skill). Campaign progress runs through a
 * private current time entry, which is chosen lazily and which level-state changes use to unlock
 * the following entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Information for the specific faction.
/// </summary>
public class Faction
{

    /// <summary>
    /// The time entry the campaign is on; it stays null until SetCurrentTimeEntry, SetCurrentLevel
    /// or GetCurrentTimeEntry assigns one, so other methods read it only after calling
    /// GetCurrentTimeEntry.
    /// </summary>
    private TimeEntry currentTimeEntry;

    /// <summary>
    /// Sets only the identifiers; DerivedFactionID starts equal to ID, and the interface name is
    /// resolved through StringDB once here rather than on each read. Every list property stays null
    /// until its Add* method is called, so lookups before loading would fail.
    /// </summary>
    public Faction(string ID, string interfaceName, int serverID)
    {
        FactionID = ID;
        DerivedFactionID = ID;
        FactionInterfaceName = StringDB.Get(interfaceName);
        ServerID = serverID;
    }
    /// <summary>
    /// Builds new lists whose entries come from each type's copy constructor (or DeepCopySkills for
    /// skill trees), so the copy's lists are separate list objects from the template's. Every list
    /// on the template must be non-null here, because each loop reads its Count. The private
    /// current time entry is not carried over, so the copy's GetCurrentTimeEntry falls back to its
    /// first entry.
    /// </summary>
    public Faction(Faction templateFaction)
    {
        FactionID = templateFaction.FactionID;
        DLC = templateFaction.DLC;

        DerivedFactionID = templateFaction.DerivedFactionID;
        ServerID = templateFaction.ServerID;
        FactionInterfaceName = templateFaction.FactionInterfaceName;
        goldName = templateFaction.goldName;
        commandName = templateFaction.commandName;

        // Each root is rebuilt by DeepCopySkills, which also recreates the root's whole child tree
        // together with the learnt/available states.
        battlefieldSkills = new List<OrderedSkill>();
        for (int i=0; i<templateFaction.battlefieldSkills.Count; i++)
        {
            OrderedSkill newSkill = new OrderedSkill();
            OrderedSkill.DeepCopySkills(ref newSkill, templateFaction.battlefieldSkills[i]);

            battlefieldSkills.Add(newSkill);
        }

        commandSkills = new List<OrderedSkill>();
        for (int i=0; i<templateFaction.commandSkills.Count; i++)
        {
            OrderedSkill newSkill = new OrderedSkill();
            OrderedSkill.DeepCopySkills(ref newSkill, templateFaction.commandSkills[i]);

            commandSkills.Add(newSkill);
        }

        commands = new List<Command>();
        for (int i=0; i<templateFaction.commands.Count; i++)
        {
            commands.Add(new Command(templateFaction.commands[i]));
        }

        timeEntries = new List<TimeEntry>();
        for (int i = 0; i < templateFaction.timeEntries.Count; i++)
        {
            timeEntries.Add(new TimeEntry(templateFaction.timeEntries[i]));
        }

        unitDefinitions = new List<UnitDefinition>();
        for (int i=0; i<templateFaction.unitDefinitions.Count; i++)
        {
            unitDefinitions.Add(new UnitDefinition(templateFaction.unitDefinitions[i]));
        }

        weapons = new List<Weapon>();
        for (int i=0; i<templateFaction.weapons.Count; i++)
        {
            weapons.Add(new Weapon(templateFaction.weapons[i]));
        }

        cardDefinitions = new List<CardDefinition>();
        for (int i=0; i<templateFaction.cardDefinitions.Count; i++)
        {
            cardDefinitions.Add(new CardDefinition(templateFaction.cardDefinitions[i]));
        }

        aiDefinitions = new List<AIDefinition>();
        for (int i=0; i<templateFaction.aiDefinitions.Count; i++)
        {
            aiDefinitions.Add(new AIDefinition(templateFaction.aiDefinitions[i]));
        }

        conversations = new List<Conversation>();
        for(int i = 0; i < templateFaction.conversations.Count; i++)
        {
            conversations.Add(new Conversation(templateFaction.conversations[i]));
        }

        factionTitles = new List<FactionTitle>();
        for (int i = 0; i < templateFaction.factionTitles.Count; i++)
            factionTitles.Add(new FactionTitle(templateFaction.factionTitles[i]));
    }

    /// <summary>
    /// Collects AI definitions whose ID contains "Raid" or "raid" and picks one at random. The int
    /// overload of Random.Range excludes its upper bound, so three matches give an index of 0, 1 or
    /// 2. The stored definition is returned rather than a copy, unlike getAI, and null is returned
    /// when nothing matches.
    /// </summary>
    public AIDefinition getRaidModeAI()
    {
        List<AIDefinition> raidAIs = new List<AIDefinition>();
        for (int i=0; i<aiDefinitions.Count; i++)
        {
            if(aiDefinitions[i].ID.Contains("Raid") || aiDefinitions[i].ID.Contains("raid"))
            {
                raidAIs.Add(aiDefinitions[i]);
            }
        }
        if(raidAIs.Count > 0)
            return raidAIs[UnityEngine.Random.Range(0, raidAIs.Count)];
        return null;
    }

    /// <summary>
    /// Returns a copy of the first definition with an exactly equal ID, so callers can change it
    /// without touching the faction's list.
    /// </summary>
    public AIDefinition getAI(string ID)
    {
        for(int i = 0; i < aiDefinitions.Count; i++)
        {
            if(aiDefinitions[i].ID == ID)
            {
                return new AIDefinition(aiDefinitions[i]);
            }
            // This runs for every definition checked before the match, so a hit on the fifth entry
            // first logs four lines.
            DebugOut.Log("AI id " + ID + " did not match definition " + aiDefinitions[i].ID);
        }
        DebugOut.LogWarning("AI definition not found: " + ID);
        return null;
    }

    public void SetDLC(string DLCString)
    {
        DLC = DLCString;
    }

    /// <summary>
    /// True when the faction has no DLC tag, when the global OrderedSkill.DLC_ENABLED switch is on,
    /// or when the tag is listed in Game.DLC_AQUIRED; this is the same rule OrderedSkill.HasDLC
    /// applies to single skills.
    /// </summary>
    public bool HasDLC()
    {
        if (String.IsNullOrEmpty(DLC) || OrderedSkill.DLC_ENABLED)
                return true;

        if (Game.DLC_AQUIRED.Contains(DLC))
            return true;

        return false;
    }

    /// <summary>
    /// Battlefield trees are searched first with the DLC check, so an ID found in both kinds of
    /// tree yields the battlefield skill. A battlefield skill whose DLC is not owned falls through
    /// to the command-tree search.
    /// </summary>
    public OrderedSkill GetSkill(string ID)
    {
        OrderedSkill skill = GetBattlefieldSkill(ID, true);
        if (skill != null)
            return skill;

        return GetCommandSkill(ID);
    }

    /// <summary>
    /// Each root tree is searched depth-first in list order, and the first match wins; with
    /// careAboutDLC false, skills from DLC that is not owned are found as well.
    /// </summary>
    public OrderedSkill GetBattlefieldSkill(string ID, bool careAboutDLC = true)
    {
        foreach (OrderedSkill skill in battlefieldSkills)
        {
            OrderedSkill returnedSkill = skill.FindID(ID, careAboutDLC);
            if (returnedSkill != null)
                return returnedSkill;
        }
        return null;
    }

    /// <summary>
    /// FindID is called with its default DLC check, so command skills from DLC that is not owned
    /// are never returned here.
    /// </summary>
    public OrderedSkill GetCommandSkill(string ID)
    {
        foreach (OrderedSkill skill in commandSkills)
        {
            OrderedSkill returnedSkill = skill.FindID(ID);
            if (returnedSkill != null)
                return returnedSkill;
        }
        return null;
    }

    /// <summary>
    /// Marks every node of both kinds of tree as learnt through DebugLearnRecursive, which, unlike
    /// Learn, triggers no save.
    /// </summary>
    public void DebugUnlockAllSkills()
    {
        for (int i = 0; i < commandSkills.Count; i++)
            commandSkills[i].DebugLearnRecursive();

        for (int i = 0; i < battlefieldSkills.Count; i++)
            battlefieldSkills[i].DebugLearnRecursive();
    }

    public string FactionID { get; private set; }
    public string DerivedFactionID { get; private set; }
    public string FactionInterfaceName { get; private set; }
    public int ServerID { get; private set; }
    public string DLC { get; private set; }

    public string goldName { get; private set; }
    public string commandName { get; private set; }
    public List<OrderedSkill> battlefieldSkills { get; private set; }
    public List<OrderedSkill> commandSkills { get; private set; }
    public List<Command> commands { get; private set; }

    public List<Conversation> conversations { get; private set; }
    public List<FactionTitle> factionTitles { get; private set; }

    /// <summary>
    /// A rank name paired with the faction points needed to reach it; the title getter runs the
    /// stored key through StringDB on every read, while the setter stores the raw key.
    /// </summary>
    public class FactionTitle
    {
        public FactionTitle() { }
        public FactionTitle(FactionTitle copyFrom)
        {
            m_requiredFactionPoints = copyFrom.m_requiredFactionPoints;
            m_title = copyFrom.m_title;
        }

        public string title
        {
            get { return StringDB.Get(m_title); }
            set { m_title = value; }
        }

        public int m_requiredFactionPoints;
        string m_title;
    }

    public List<UnitDefinition> unitDefinitions { get; private set; }
    public List<Weapon>         weapons { get; private set; }
    public List<CardDefinition> cardDefinitions { get; private set; }
    public List<AIDefinition>   aiDefinitions { get; private set; }

    public List<TimeEntry> timeEntries { get; private set; }

    /// <summary>
    /// Calling GetCurrentTimeEntry first makes the first time entry current when none is set yet;
    /// null comes back only when the faction has no time entries.
    /// </summary>
    public Level GetCurrentLevel()
    {
        if (GetCurrentTimeEntry() == null)
        {
            return null;
        }

        return currentTimeEntry.currentLevel;
    }

    /// <summary>
    /// With no time entry at all, the level is reported as LEVEL_AVAILABLE.
    /// </summary>
    public Level.LevelState CurrentLevelState()
    {
        if (GetCurrentTimeEntry() == null)
        {
            return Level.LevelState.LEVEL_AVAILABLE;
        }

        return currentTimeEntry.currentLevel.currentState;
    }

    /// <summary>
    /// Records the current level's new state, then checks whether the current time entry is
    /// complete, and if so unlocks the next entry in list order. A request for LEVEL_AVAILABLE is
    /// ignored, so this path never resets a level. Because bMainMission reports true for every
    /// level in hardcore mode, all levels of the entry then count toward completion.
    /// </summary>
    public void SetCurrentLevelState(Level.LevelState state)
    {
        if (state == Level.LevelState.LEVEL_AVAILABLE || GetCurrentTimeEntry() == null)
        {
            return;
        }

	    currentTimeEntry.currentLevel.SetState(state);

	    bool timeEntryCompleted = true;

        foreach (Level level in currentTimeEntry.levels)
        {
            // Any main mission still available or only at bronze blocks completion; for example,
            // main missions at GOLD, SILVER and BRONZE leave the entry incomplete.
            if (level.bMainMission && (level.currentState == Level.LevelState.LEVEL_AVAILABLE || level.currentState == Level.LevelState.LEVEL_BRONZE))
            {
                timeEntryCompleted = false;
                break;
            }
        }

        if (timeEntryCompleted)
        {
            // The current entry is located by ID; the last entry has no successor, so finishing it
            // unlocks nothing. Unlock runs again on every later state change inside an already
            // completed entry.
            for (int i = 0; i < timeEntries.Count; i++)
            {
                if (timeEntries[i].ID == currentTimeEntry.ID && i + 1 < timeEntries.Count)
                {
                    timeEntries[i + 1].Unlock();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the stored entry itself, so changes made through it show up in this faction's list;
    /// an unknown ID gives null with a warning.
    /// </summary>
    public TimeEntry GetTimeEntry(string ID)
    {
        for(int i = 0; i < timeEntries.Count; i++)
        {
            if(timeEntries[i].ID == ID)
            {
                return timeEntries[i];
            }
        }

        DebugOut.LogWarning("Level not found: " + ID);

        return null;
    }

    /// <summary>
    /// Counts commands that are not in the COMMAND_AVAILABLE state and whose base cost is strictly
    /// below the player's command resource. For example, a resource of 5 and a cost of 5 is not
    /// counted.
    /// </summary>
    public int GetNumCommandsWithResourceButNotCharge(PlayerData player)
    {
        int numAvailableCommands = 0;
        for(int i = 0; i < commands.Count; i++)
        {
            if(commands[i].currentState != Command.CommandState.COMMAND_AVAILABLE && player.resource_command > commands[i].baseCost)
            {
                numAvailableCommands += 1;
            }
        }

        return numAvailableCommands;
    }

    /// <summary>
    /// Returns commands in the COMMAND_AVAILABLE state. For the faction ID "Orks", the command
    /// "O_CMD_Ghazghkull" also needs an O_WARBOSS_HUT and every other command needs an
    /// O_WEIRDBOY_TOWER; every other faction gets all of its available commands.
    /// </summary>
    public List<Command> GetAvailableCommands(PlayerData player)
    {
        List<Command> availableCommands = new List<Command>();

        for(int i = 0; i < commands.Count; i++)
        {
            if(commands[i].currentState == Command.CommandState.COMMAND_AVAILABLE)
            {
                if (FactionID == "Orks")
                {
                    if (commands[i].ID != "O_CMD_Ghazghkull")
                    {
                        if (player.HasBuildingOfType(Building.BuildingType.O_WEIRDBOY_TOWER))
                            availableCommands.Add(commands[i]);
                    }
                    else if (player.HasBuildingOfType(Building.BuildingType.O_WARBOSS_HUT))
                        availableCommands.Add(commands[i]);
                }
                else
                {
                    availableCommands.Add(commands[i]);
                }
            }
        }

        return availableCommands;
    }

    /// <summary>
    /// Returns the stored command itself, so state changes made by the caller persist on the
    /// faction.
    /// </summary>
    public Command GetCommand(string ID)
    {
        for(int i = 0; i < commands.Count; i++)
        {
            if(commands[i].ID == ID)
            {
                return commands[i];
            }
        }

        DebugOut.LogWarning("Command definition not found: " + ID);
        return null;
    }

    /// <summary>
    /// Returns a copy, so per-unit changes do not alter the faction's definition.
    /// </summary>
    public UnitDefinition GetUnitDefinition(string ID)
    {
        for(int i =0; i < unitDefinitions.Count; i++)
        {
            if(unitDefinitions[i].ID == ID)
            {
                return new UnitDefinition(unitDefinitions[i]);
            }
        }

        DebugOut.LogWarning("Unit definition not found: " + ID);

        return null;
    }

    /// <summary>
    /// Returns a copy of the matching weapon, so the caller's changes stay off the stored
    /// definition.
    /// </summary>
    public Weapon GetWeapon(string ID)
    {
        for(int i = 0; i < weapons.Count; i++)
        {
            if(weapons[i].ID == ID)
            {
                return new Weapon(weapons[i]);
            }
        }

        DebugOut.LogWarning("Weapon definition not found: " + ID);

        return null;
    }

    /// <summary>
    /// Returns the stored definition, not a copy; a miss gives null, which StartingCard.GetCard
    /// passes on into CardData.
    /// </summary>
    public CardDefinition GetCardDefinition(string ID)
    {
        for(int i = 0; i < cardDefinitions.Count; i++)
        {
            if(cardDefinitions[i].ID == ID)
            {
                return cardDefinitions[i];
            }
        }

        DebugOut.LogWarning("Card fefinition not found: " + ID);

        return null;
    }

    /// <summary>
    /// Builds the S_RANK text plus the current title, then appends the S_NEXT_RANK text with %X%
    /// replaced by the points still needed. For example, 120 points with the next rank at 200 gives
    /// 80. At the top rank nextPoints is -1, so nothing is appended.
    /// </summary>
    public string GetFactionTitleInfo(int factionPoints)
    {
        // get current title and rank
        string nextTitle;
        int nextPoints;
        string currentTitle = GetFactionTitle(factionPoints, out nextTitle, out nextPoints);

        // add current title
        string factionTitle = StringDB.Get("S_RANK") + ' ' + currentTitle;

        // add next title stuff
        if (nextPoints > factionPoints)
        {
            int pointDiff = nextPoints - factionPoints;
            factionTitle += ' ' + StringDB.Get("S_NEXT_RANK").Replace("%X%", pointDiff.ToString());
        }
        return factionTitle;
    }

    /// <summary>
    /// Sorts the stored title list in place by ascending threshold, then takes the last title whose
    /// threshold the points meet, and reports the title after it as the next one. For example,
    /// thresholds of 0, 100 and 250 with 150 points give the 100 title, with 250 as the next
    /// threshold. An empty list gives "" and nextPoints of -1.
    /// </summary>
    public string GetFactionTitle(int factionPoints, out string nextTitle, out int nextPoints)
    {
        // Sorting in place reorders the factionTitles list itself, so every reader of that
        // property sees the ascending order afterwards.
        factionTitles.Sort(delegate(FactionTitle a, FactionTitle b) {

            if (a.m_requiredFactionPoints > b.m_requiredFactionPoints)
                return 1;
            else if (b.m_requiredFactionPoints > a.m_requiredFactionPoints)
                return -1;

            return 0;
        });

        // this will hold the current title
        string currentTitle = "";

        // will hold in which rank we are
        int rank = 0;

        // Because the list is ascending, the last qualifying title is the highest one reached.
        for (int i = 0; i < factionTitles.Count; ++i)
        {
            FactionTitle t = factionTitles[i];
            
            // check if we reached enough to get this title
            if (factionPoints >= t.m_requiredFactionPoints)
            {
                currentTitle = t.title;
                rank = i;
            }
        }

        // get next rank if there is one
        if (rank + 1 < factionTitles.Count)
        {
            nextTitle = factionTitles[rank + 1].title;
            nextPoints = factionTitles[rank + 1].m_requiredFactionPoints;
        }
        else
        {
            nextTitle = "";
            nextPoints = -1;
        }

        return currentTitle;
    }

    /// <summary>
    /// Applies the same in-place sort and scan as the string overload but returns the title object;
    /// the result is null when the list is empty or the points are below every threshold.
    /// </summary>
    public FactionTitle GetFactionTitle(int factionPoints)
    {
        factionTitles.Sort(delegate(FactionTitle a, FactionTitle b)
        {

            if (a.m_requiredFactionPoints > b.m_requiredFactionPoints)
                return 1;
            else if (b.m_requiredFactionPoints > a.m_requiredFactionPoints)
                return -1;

            return 0;
        });

        FactionTitle currentTitle = null;

        for (int i = 0; i < factionTitles.Count; ++i)
        {
            FactionTitle t = factionTitles[i];

            // check if we reached enough to get this title
            if (factionPoints >= t.m_requiredFactionPoints)
            {
                currentTitle = t;
            }
        }

        return currentTitle;
    }

    /// <summary>
    /// Replaces both skill lists with new deep copies of the other faction's trees, leaving all
    /// other data alone. The self check matters: without it, the new empty list would become the
    /// source it reads from, and the trees would be lost.
    /// </summary>
    public void DeepCopySkillsFrom(Faction otherFaction)
    {
        if (this == otherFaction)
        {
            return;
        }

        battlefieldSkills = new List<OrderedSkill>();
        for (int i = 0; i < otherFaction.battlefieldSkills.Count; i++)
        {
            OrderedSkill newSkill = new OrderedSkill();
            OrderedSkill.DeepCopySkills(ref newSkill, otherFaction.battlefieldSkills[i]);

            battlefieldSkills.Add(newSkill);
        }

        commandSkills = new List<OrderedSkill>();
        for (int i = 0; i < otherFaction.commandSkills.Count; i++)
        {
            OrderedSkill newSkill = new OrderedSkill();
            OrderedSkill.DeepCopySkills(ref newSkill, otherFaction.commandSkills[i]);

            commandSkills.Add(newSkill);
        }
    }


    /// <summary>
    /// Changes only the derived ID and the displayed name; FactionID stays the same, so lookups by
    /// the base ID still match.
    /// </summary>
    public void UpdateDerrivedFactionDetails(string ID, string interfaceName)
    {
        DerivedFactionID = ID;
        FactionInterfaceName = StringDB.Get(interfaceName);
    }

    /// <summary>
    /// Both resource names are stored already resolved through StringDB.
    /// </summary>
    public void AddResources(string _gold, string _command)
    {
        goldName = StringDB.Get(_gold);
        commandName = StringDB.Get(_command);
    }

    /// <summary>
    /// This and the other Add* methods replace the list rather than append to it, and they keep the
    /// caller's list object, so later changes to that list show up here.
    /// </summary>
    public void AddBattlefieldSkills(List<OrderedSkill> _skills)
    {
        battlefieldSkills = _skills;
    }

    public void AddCommandSkills(List<OrderedSkill> _skills)
    {
        commandSkills = _skills;
    }

    public void AddCommands(List<Command> _commands)
    {
        commands = _commands;
    }

    public void AddTimeEntries(List<TimeEntry> _timeEntries)
    {
        timeEntries = _timeEntries;
    }

    /// <summary>
    /// Guards against a null list because conversations may never have been added; a miss logs a
    /// warning and returns null.
    /// </summary>
    public Conversation GetConversation(string ID)
    {
        if(conversations != null)
        {
            for(int i = 0; i < conversations.Count; i++)
            {
                if(conversations[i].ID == ID)
                {
                    return conversations[i];
                }
            }
        }

        DebugOut.LogWarning("Conversation not found: " + ID);

        return null;

    }

    public void AddConversations(List<Conversation> _conversations)
    {
        conversations = _conversations;
    }

    public void AddFactionTitles(List<FactionTitle> _factionTitles)
    {
        factionTitles = _factionTitles;
    }

    //SINGLEPLAYER:
    public void SetCurrentTimeEntry(string ID)
    {
        // The loop does not stop early, so if IDs repeat, the last matching entry wins; an unknown
        // ID leaves the current entry unchanged.
        for(int i = 0; i < timeEntries.Count; i++)
        {
            if(timeEntries[i].ID == ID)
            {
                currentTimeEntry = timeEntries[i];
            }
        }
    }
    
    /// <summary>
    /// Moves to the profile's furthest time entry that lacks victories on all levels, then selects
    /// a level still available or at bronze, preferring the first main mission. For example, levels
    /// [side A available, main B gold, main C bronze] select A and then C, and the loop stops at C.
    /// If only side missions qualify, the last of them stays selected.
    /// </summary>
    public void SetLevelToNextBestToComplete()
    {
        TimeEntry nextBestTimeEntryToComplete = Game.Instance.activePlayerProfile.furthestTimeEntryNotAllVictories;
        if (nextBestTimeEntryToComplete != null)
        {
            SetCurrentTimeEntry(nextBestTimeEntryToComplete.ID);
            // If that ID is not in this faction's entries, the previous current entry is kept and
            // searched instead.
            if (currentTimeEntry != null)
            {
                foreach (Level level in currentTimeEntry.levels)
                {
                    if (level.currentState == Level.LevelState.LEVEL_AVAILABLE ||
                        level.currentState == Level.LevelState.LEVEL_BRONZE)
                    {
                        currentTimeEntry.SetCurrentLevel(level.ID);
                        if(level.bMainMission)
                            break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Makes the first time entry that contains the level current and selects the level in it; an
    /// unknown level ID changes nothing.
    /// </summary>
    public void SetCurrentLevel(string ID)
    {
        for(int i = 0; i < timeEntries.Count; i++)
        {
            Level level = timeEntries[i].GetLevel(ID);
            if (level != null)
            {
                currentTimeEntry = timeEntries[i];
                currentTimeEntry.SetCurrentLevel(ID);
                return;
            }
        }
    }

    /// <summary>
    /// Chooses the first entry lazily, so every state query has a default; an empty list keeps
    /// returning null.
    /// </summary>
    public TimeEntry GetCurrentTimeEntry()
    {
        if (currentTimeEntry == null && timeEntries.Count > 0)
        {
            SetCurrentTimeEntry(timeEntries[0].ID);
        }
        return currentTimeEntry;
    }

    public void AddUnitDefinitions(List<UnitDefinition> _unitDefinitions)
    {
        unitDefinitions = _unitDefinitions;
    }

    public void AddWeapons(List<Weapon> _weapons)
    {
        weapons = _weapons;
    }

    public void AddCardDefinitions(List<CardDefinition> _cardDefinitions)
    {
        cardDefinitions = _cardDefinitions;
    }

    public void AddAIDefinitions(List<AIDefinition> _aiDefinitions)
    {
        aiDefinitions = _aiDefinitions;
    }
}
