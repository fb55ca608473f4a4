/*
 * Holds one player's campaign profile and per-battle state: faction, experience, skill points,
 * faction points, completed tutorials, buildings, resources and adrenaline. A profile is loaded
 * through ReadSavedData, which either sets defaults or decrypts a file and hands the XML to
 * ReadXMLFromDecryptedString; SaveData and WriteData write the same element names and then encrypt
 * the file in XMLPostWrite. For a battle, InitBattleData builds the AI, card slots and command
 * states and leaves the player paused, StartLevel unpauses it and resets counters, and
 * BattlefieldUpdate then drives commands, the AI and the adrenaline timer each frame. Subclasses
 * can add their own save data through XMLWriteExtra and XMLReadExtra.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;

public class PlayerData
{	
	public enum BATTLEFIELD_SIDE
	{
		SIDE_LEFT = 0,
		SIDE_RIGHT,
		PLAYER_SIDE_NO
	}
	
	public enum PLAYER_TYPE
	{
		PLAYER_HUMAN = 0,
		PLAYER_AI,
		PLAYER_TYPE_NO
	}
	
	/// <summary>
	/// Builds a player without touching any file; InitDefaultData then puts a human on SIDE_LEFT
	/// and anything else on SIDE_RIGHT.
	/// </summary>
	public PlayerData(PLAYER_TYPE _player, Faction _faction)
	{
		m_playerType = _player;
		m_faction = _faction;
		InitDefaultData();
	}
	
	public PlayerData(String _file, String _faction)
	{
		m_faction = FactionManager.Instance.CreateFaction(_faction);
		// With bNew true ReadSavedData skips the file and only calls InitDefaultData; m_playerType
		// is still PLAYER_TYPE_NO at that point, so it picks SIDE_RIGHT, which the next line
		// overrides.
		ReadSavedData(_file, true);
		m_battlefieldSide = BATTLEFIELD_SIDE.SIDE_LEFT;
	}
	
	/// <summary>
	/// When bNew is false the faction comes from the save file's name attribute; if the file does
	/// not exist, ReadSavedData falls back to the same default faction ID used here.
	/// </summary>
	public PlayerData(String _file, bool bNew)
	{
		if(bNew)
		{
			m_faction = FactionManager.Instance.CreateFaction("DarkAngels");
		}
		ReadSavedData(_file, bNew);
		m_battlefieldSide = BATTLEFIELD_SIDE.SIDE_LEFT;
	}
	
	/// <summary>
	/// Written into every save and compared on load; a save carrying any other value makes
	/// ReadXMLFromDecryptedString throw.
	/// </summary>
	public static int SAVE_GAME_VERSION = 1;
	
	public void InitDefaultData()
	{
		if(m_playerType == PLAYER_TYPE.PLAYER_HUMAN)
		{ m_battlefieldSide = BATTLEFIELD_SIDE.SIDE_LEFT; }
		else
		{ m_battlefieldSide = BATTLEFIELD_SIDE.SIDE_RIGHT; }
	}
	
	public void SetBattleFieldSide(BATTLEFIELD_SIDE side)
	{
		m_battlefieldSide = side;
	}
	
	public BATTLEFIELD_SIDE battlefieldSide
	{
		get { return m_battlefieldSide; }
	}
	
	public PLAYER_TYPE playerType
	{
		get { return m_playerType; }
	}
	
	public Faction faction
	{
		get { return m_faction; }
	}
	
	public int resource_gold
	{
		get { return m_resource_gold; }
	}
	
	public int resource_command
	{
		get { return m_resource_command; }
	}
	
	public int battleKills
	{
		get { return m_prevBattleKills; }
	}
	
	public int battleLosses
	{
		get { return m_prevBattleLosses; }
	}
	
	/// <summary>
	/// Both counters are reset to zero in StartLevel, so they only cover the current battle.
	/// </summary>
	public void KilledUnit() { m_prevBattleKills++; }
	public void LostUnit() { m_prevBattleLosses++; }
	
	public int factionPoints
	{
		get { return m_factionPoints; }
	}
	
	public int experienceLevel
	{
		get { return m_experienceLevel; }
	}
	
	public int experience
	{
		get { return m_experience; }
	}
	
	public int skillPoints
	{
		get { return m_skillPoints; }
	}
	
	public int remainingLanes
	{
		get { return m_remainingLanes; }
	}
	
	public List<Building> buildings
	{
		get { return m_buildings; }
	}
	
	public ControllerAI AI
	{
		get { return m_AI; }
	}
	
	//Used to check the next or current level to fight
	public TimeEntry currentTimeEntry
	{
		get
		{
			return faction.GetCurrentTimeEntry();
		}
	}
	
	public Level currentLevel
	{
		get
		{
			return faction.GetCurrentLevel();
		}
	}

	public float criticalChance
	{
		get 
		{ 
			// Adrenaline runs 0 to 100 and maps linearly onto 0 to 0.5 before the multiplier: at
			// adrenaline 50 with multiplier 1 the chance is 0.25.
			return Mathf.Lerp(0f, .5f, adrenaline/100.0f) * criticalChanceMultiplier;
		}
	}
	
	private Level m_lastLevelCompleted;
	public Level lastLevelCompleted
	{
		get { return m_lastLevelCompleted; }
		set { m_lastLevelCompleted = value; }
	}
	
	/// <summary>
	/// Returns the first unlocked entry, in list order, that lacks all victories; if every unlocked
	/// entry has them, the last unlocked one; null if none is unlocked. Example: A unlocked with
	/// all victories, B unlocked without, C locked gives B.
	/// </summary>
	public TimeEntry furthestTimeEntryNotAllVictories
	{
		get
		{
			TimeEntry find = null;
			for(int i = 0; i < faction.timeEntries.Count; i++)
			{
				if(faction.timeEntries[i].bUnlocked)
				{
					find = faction.timeEntries[i];
					if(!find.AllVictories())
						return find;
				}
			}
			
			//return the time entry with all victories
			return find;
		}
	}
	
	/// <summary>
	/// Returns the last unlocked entry in list order even if earlier entries are locked, or null
	/// when none is unlocked.
	/// </summary>
	public TimeEntry furthestTimeEntryUnlocked
	{
		get
		{
			TimeEntry find = null;
			for(int i = 0; i < faction.timeEntries.Count; i++)
			{
				if(faction.timeEntries[i].bUnlocked)
				{
					find = faction.timeEntries[i];
				}
			}
			
			//return the furthest time entry
			return find;
		}
	}

    /// <summary>
    /// Keys are the enum names, so the save file stores names; the ContainsKey branch avoids the
    /// exception Add throws on a duplicate key.
    /// </summary>
    public void CompletedTutorial(TutorialManager.TutorialType type)
    {
        if (m_completedTutorials.ContainsKey(type.ToString()))
        {
            m_completedTutorials[type.ToString()] = true;
        }
        else
        {
            m_completedTutorials.Add(type.ToString(), true);
        }
    }

    public bool HasCompletedTutorial(TutorialManager.TutorialType type)
    {
        if (m_completedTutorials.ContainsKey(type.ToString()))
        {
            return m_completedTutorials[type.ToString()];
        }
        return false;
    }
	
	public string currentFactionTitle
	{
		get 
		{
			if(m_faction != null)
			{
				string faction_title_info_text = "";
				int next_title_fp = 0;
				// The out values are discarded; only the title is returned, and the empty string
				// when there is no faction.
				return m_faction.GetFactionTitle(m_factionPoints, out faction_title_info_text, out next_title_fp);
			}
			return string.Empty;
		}
	}	

	public string currentFactionTitleInfo
	{
		get
		{
			if(m_faction != null)
			{
				return m_faction.GetFactionTitleInfo(m_factionPoints);
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Set per battle in InitBattleData from faction and skills.
	/// </summary>
	public int cardSlots{get; private set;}
	public float adrenaline{get; private set;}
	public float criticalDamageMultiplier{get; private set;}
	
	//SaveData functions
	public void ReadSavedData(String _file, bool bNew)
	{
        string strPrefPath = FileController.GetFullPath(_file);

        // A missing file is treated like a new profile rather than an error.
        if (bNew || System.IO.File.Exists(strPrefPath) == false)
        {
            DebugOut.Log("Profile file not found. Creating a new one.");
            InitDefaultData();
            if (m_faction == null)
            {
                m_faction = FactionManager.Instance.CreateFaction("DarkAngels");
            }
        }
        else
        {
            // Reverses XMLPostWrite: the file is decrypted to a string and parsed from memory.
            ReadXMLFromDecryptedString(SimpleEncryption.DecryptFile(strPrefPath));
        }
	}

    public void ReadXMLFromDecryptedString(string decryptedString)
    {
		XmlDocument xmlDoc = new XmlDocument();
		// With a null resolver no external resources referenced by the document are fetched during
		// parsing.
		xmlDoc.XmlResolver = null;

		xmlDoc.LoadXml(decryptedString);

		XmlElement root = xmlDoc.DocumentElement;
		// Int32.Parse throws if the attribute is missing or not a number, and a different version
		// throws as well, so the caller must handle failed loads.
		if(Int32.Parse(root.GetAttribute("version")) != SAVE_GAME_VERSION)
		{
			DebugOut.Log("Different file version.");
			throw new System.Exception();
		}

		string factionString = root.GetAttribute("name");
		// The faction given to the constructor is replaced by the one named in the file; a null
		// result is only logged and loading continues.
		m_faction = FactionManager.Instance.CreateFaction(factionString);
		if(m_faction == null)
		{
			DebugOut.LogError("Can't find faction definition: " + factionString);
		}

        XmlElement tutorialsElement = root.SelectSingleNode("tutorials") as XmlElement;
        if (tutorialsElement != null)
        {
            // Only entries whose val parses as true are recorded; false or unparsable values are
            // skipped, and an id that is not a TutorialType name makes Enum.Parse throw.
            foreach (XmlElement tutorialElement in tutorialsElement.SelectNodes("tutorial"))
            {
                bool keyVal = false;
                string type = tutorialElement.GetAttribute("id");
                bool.TryParse(tutorialElement.GetAttribute("val"), out keyVal);
                if (keyVal)
                {
                    TutorialManager.TutorialType tutorialType = (TutorialManager.TutorialType)Enum.Parse(typeof(TutorialManager.TutorialType), type);
                    CompletedTutorial(tutorialType);
                }
            }
        }

		XmlElement levelElement = root.SelectSingleNode("level") as XmlElement;
		// The level, experience, skillPoints and factionPoints elements must exist; a missing one
		// yields a null element and the read throws.
		m_experienceLevel = Int32.Parse(levelElement.GetAttribute("val"));

		XmlElement experienceElement = root.SelectSingleNode("experience") as XmlElement;
		m_experience = Int32.Parse(experienceElement.GetAttribute("val"));
		
		XmlElement skillPointsElement = root.SelectSingleNode("skillPoints") as XmlElement;
		m_skillPoints = Int32.Parse(skillPointsElement.GetAttribute("val"));
		
		XmlElement factionPointsElement = root.SelectSingleNode("factionPoints") as XmlElement;
		m_factionPoints = Int32.Parse(factionPointsElement.GetAttribute("val"));
				
		//read level state
		XmlElement currentTimeEntryElement = root.SelectSingleNode("currentTimeEntry") as XmlElement;
		faction.SetCurrentTimeEntry(currentTimeEntryElement.GetAttribute("ID"));		
		
		XmlElement levelsElement = root.SelectSingleNode("levels") as XmlElement;
		foreach(XmlElement timeEntryElement in levelsElement.SelectNodes("TimeEntry"))
		{
			TimeEntry timeEntry = faction.GetTimeEntry(timeEntryElement.GetAttribute("ID"));
			if(timeEntry != null)
			{
				// Every listed time entry is unlocked, since WriteData lists only unlocked ones.
				// Levels not listed keep their faction-defined state because LEVEL_AVAILABLE
				// levels are never written; unknown IDs are skipped.
				timeEntry.Unlock();

				foreach(XmlElement level in timeEntryElement.SelectNodes("level"))
				{
					Level curLevel = timeEntry.GetLevel(level.GetAttribute("ID"));
					if(curLevel != null)
					{
						curLevel.SetStateFromString(level.GetAttribute("state"));
					}
				}
			}
		}		
		
		//read skills state
		XmlElement skillsElement = root.SelectSingleNode("skills") as XmlElement;
		foreach(XmlElement skillElement in skillsElement.SelectNodes("skill"))
		{
			string skillID = skillElement.GetAttribute("ID");
			OrderedSkill skill = faction.GetSkill(skillID);
			if(skill != null)
			{
				// Every skill listed is learnt; IDs the faction does not know are ignored.
				skill.Learn(true);
			}
		}
		
		//let specific parts read
		XMLReadExtra(root);
		
		// Runs after skills are learnt so command availability follows them; it returns at once
		// when no battlefield exists.
		UpdateCommands();
    }

	public void SaveData(string _file)
	{
        string strPrefPath = FileController.GetFullPath(_file);

		// The writer is flushed and closed inside WriteData, which also receives the full path for
		// post-write encryption.
		XmlWriter xmlFile = XmlWriter.Create(strPrefPath, null);
		WriteData(strPrefPath, xmlFile);
	}
	
	public void WriteData(string fileName, XmlWriter xmlFile)
	{	
		xmlFile.WriteStartDocument();
		xmlFile.WriteStartElement("faction");
		
		// DerivedFactionID is what ReadXMLFromDecryptedString passes back to CreateFaction on
		// load.
		xmlFile.WriteAttributeString("name", faction.DerivedFactionID);
		xmlFile.WriteAttributeString("version", SAVE_GAME_VERSION.ToString());
		
		xmlFile.WriteStartElement("level");
		xmlFile.WriteAttributeString("val", m_experienceLevel.ToString());
		xmlFile.WriteEndElement();
		
		xmlFile.WriteStartElement("experience");
		xmlFile.WriteAttributeString("val", m_experience.ToString());
		xmlFile.WriteEndElement();
		
		xmlFile.WriteStartElement("skillPoints");
		xmlFile.WriteAttributeString("val", m_skillPoints.ToString());
		xmlFile.WriteEndElement();
		
		xmlFile.WriteStartElement("factionPoints");
		xmlFile.WriteAttributeString("val", m_factionPoints.ToString());
		xmlFile.WriteEndElement();

        // All tutorial entries are written with their value, but reading keeps only those marked
        // true.
        xmlFile.WriteStartElement("tutorials");
            foreach (var tutorial in m_completedTutorials)
            {
                xmlFile.WriteStartElement("tutorial");
                xmlFile.WriteAttributeString("id", tutorial.Key);
                xmlFile.WriteAttributeString("val", tutorial.Value.ToString());
                xmlFile.WriteEndElement();
            }
        xmlFile.WriteEndElement();

		//write level state		
		xmlFile.WriteStartElement("currentTimeEntry");
		xmlFile.WriteAttributeString("ID", faction.GetCurrentTimeEntry().ID);
		xmlFile.WriteEndElement();
		
		xmlFile.WriteStartElement("levels");
		for(int j = 0; j < faction.timeEntries.Count; j++)
		{
			TimeEntry timeEntry = faction.timeEntries[j];
			
			if(faction.timeEntries[j].bUnlocked)
			{
				xmlFile.WriteStartElement("TimeEntry");
				xmlFile.WriteAttributeString("ID", timeEntry.ID);
	
				for(int k = 0; k < timeEntry.levels.Count; k++)
				{
					// LEVEL_AVAILABLE levels are left out, which keeps the file short and relies
					// on that being the default state when read back.
					if(timeEntry.levels[k].currentState != Level.LevelState.LEVEL_AVAILABLE)
					{
						xmlFile.WriteStartElement("level");
						xmlFile.WriteAttributeString("ID", timeEntry.levels[k].ID);
						xmlFile.WriteAttributeString("state", timeEntry.levels[k].currentState.ToString());
						xmlFile.WriteEndElement();
					}
				}
				
				xmlFile.WriteEndElement();
			}
		}
		xmlFile.WriteEndElement();

		//write skill state
		xmlFile.WriteStartElement("skills");
		// Battlefield skill trees first, then command trees; reading does not depend on this
		// order.
		for(int k = 0; k < faction.battlefieldSkills.Count; k++)
		{
			RecursiveSkillsSave(xmlFile, faction.battlefieldSkills[k]);
		}
		for(int k = 0; k < faction.commandSkills.Count; k++)
		{
			RecursiveSkillsSave(xmlFile, faction.commandSkills[k]);
		}
		xmlFile.WriteEndElement();
		
		XMLWriteExtra(xmlFile);
		
		xmlFile.WriteEndElement(); //faction
		xmlFile.WriteEndDocument();	
		// Closing before XMLPostWrite ensures the whole document is on disk before the file is
		// encrypted.
		xmlFile.Flush();
		xmlFile.Close();
		
		XMLPostWrite(fileName);
	}
	
	/// <summary>
	/// Depth-first over the skill tree. Default skills are learnt here as a side effect of saving,
	/// so they are always written; children are visited whether or not their parent is learnt.
	/// </summary>
	public void RecursiveSkillsSave(XmlWriter xmlFile, OrderedSkill skill)
	{
		if(skill.bDefaultSkill && skill.currentState != OrderedSkill.SkillState.SKILL_LEARNT)
		{
			skill.Learn(false);
		}
		
		if(skill.currentState == OrderedSkill.SkillState.SKILL_LEARNT)
		{
			xmlFile.WriteStartElement("skill");
			xmlFile.WriteAttributeString("ID", skill.ID);
			xmlFile.WriteEndElement();		
		}

		//go trough all the children
		for(int i = 0; i < skill.children.Count; i++)
		{
			RecursiveSkillsSave(xmlFile, skill.children[i]);
		}
	}

	protected virtual void XMLWriteExtra(XmlWriter xmlFile) {}
	protected virtual void XMLReadExtra(XmlElement root) {}
	/// <summary>
	/// The base version encrypts the written file in place, which is what ReadSavedData expects to
	/// decrypt.
	/// </summary>
	protected virtual void XMLPostWrite(string fileName) {SimpleEncryption.EncryptFile(fileName);}

	/// <summary>
	/// Resets currentTime to 0 only for available commands with a non-zero baseCost; locked or free
	/// commands keep theirs.
	/// </summary>
	public void ResetCommandsTime()
	{
		for(int i = 0; i < faction.commands.Count; i++)
		{
			Command c = faction.commands[i];
			
			if(c.baseCost != 0 && c.currentState == Command.CommandState.COMMAND_AVAILABLE)
			{
				c.currentTime = 0;
			}
		}		
	}
	
	/// <summary>
	/// Locks every command first, then reopens those allowed: in skirmish levels only the level's
	/// starting commands, elsewhere those whose required skill is learnt.
	/// </summary>
	public void UpdateCommands()
	{
        if(ControllerBattlefield.Instance == null)
        {
            return;
        }
		for(int i = 0; i < faction.commands.Count; i++)
		{
			Command c = faction.commands[i];
			c.currentState = Command.CommandState.COMMAND_LOCKED;
			
			bool bIsAvailable = false;
			bool bStartingCommand = StartingCommand(c);
			if(ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
			{
				bIsAvailable = bStartingCommand;
			}
			else
			{
				bIsAvailable = GetSkillState(c.requiredSkill);
			}

			if(bIsAvailable)
			{
				c.currentState = Command.CommandState.COMMAND_AVAILABLE;

                if (bStartingCommand)
                {
                    // Starting commands begin at currentTime 0, except under that one AI
                    // definition, where they begin at half baseTime; other available commands
                    // begin at their full baseTime.
                    if (ControllerBattlefield.Instance.currentLevel.aiDefinition != "Skirmish03_Frazzle")
                    {
                        c.currentTime = 0f;
                    }
                    else
                    {
                        c.currentTime = c.baseTime * 0.5f;
                    }
                }
                else
                {
                    c.currentTime = c.baseTime;
                }
				if(c.led != null)
				{
					// The led sprite is only switched on here; locking a command does not change
					// it.
					c.led.spriteName = "command_button_led_on";
				}
			}
		}
	}

    public bool StartingCommand(Command c)
	{
		// True when the command's ID appears in the current level's startingCommands list.
		foreach(string s in ControllerBattlefield.Instance.currentLevel.startingCommands)
		{
			if(s == c.ID)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Call after InitBattleData: unpauses updates, zeroes kill and loss counts and applies the
	/// level's starting gold and command for the active player.
	/// </summary>
	public void StartLevel()
	{
		m_bPaused = false;
		
		m_prevBattleKills = 0;
		m_prevBattleLosses = 0;

		if(m_AI != null)
		{
			m_AI.FirstUpdate();
		}
		
		// The Orks faction is left out here; its commands button follows command buildings in
		// RegisterBuilding and UnregisterBuilding.
		if(ControllerBattlefield.Instance.activePlayer == this && faction.FactionID != "Orks")
		{
			ControllerBattlefield.Instance.EnableCommandsButton();
		}
		
		if(ControllerBattlefield.Instance.activePlayer == this && currentLevel.startingResources != null)
		{
			SetGold(currentLevel.startingResources.gold);
			SetCommand(currentLevel.startingResources.command);
		}
	}
	
	/// <summary>
	/// Prepares per-battle state: a fresh building list, an AI controller for AI players, card
	/// slots, adrenaline and critical values, and command states. It ends paused so
	/// BattlefieldUpdate does nothing until StartLevel.
	/// </summary>
	public void InitBattleData()
	{
		m_buildings = new List<Building>();
		
		if(m_playerType == PLAYER_TYPE.PLAYER_AI)
		{
			// Raid mode takes the battlefield's raid AI definition; otherwise the faction looks up
			// the level's one, and a missing definition falls back to the default AI.
			AIDefinition aiDef = Game.Instance.RaidMode ? ControllerBattlefield.Instance.RaidModeAiDef : faction.getAI(ControllerBattlefield.Instance.currentLevel.aiDefinition);
			if(aiDef == null)
			{
				aiDef = AIDefinition.DefaultAI();
			}
			m_AI = new ControllerAI(this, aiDef);
		}

        switch(faction.FactionID)
        {
            case "DarkAngels":
			{
				cardSlots = 5;
			}
			break;
            case "Orks": 
			{
				cardSlots = 3;
				// Base 3 plus 1, 2 and 3 for each learnt tier; skirmish counts every tier, so
				// 3+1+2+3 gives 9. Unknown factions get 9.
				if(GetSkillState("O_SKILL_Cards1") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH) 
				{cardSlots += 1;}
				if(GetSkillState("O_SKILL_Cards2") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH) 
				{cardSlots += 2;}
				if(GetSkillState("O_SKILL_Cards3") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH) 
				{cardSlots += 3;}
			}
			break;
            case "ImpG":
			{
				cardSlots = 3;
				if(GetSkillState("IG_SKILL_Adrenaline1") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH) 
				{cardSlots += 1;}
				if(GetSkillState("IG_SKILL_Adrenaline2") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH) 
				{cardSlots += 2;}
				if(GetSkillState("IG_SKILL_Adrenaline3") || ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH) 
				{cardSlots += 3;}
			}
			break;
			default:
			{
				cardSlots = 9;
			}
			break;
        }
		
		// Keeps the result within 1 to 9 whatever the branch produced.
		cardSlots = Mathf.Clamp(cardSlots, 1, 9);
		
		adrenaline = 0;
		criticalChanceMultiplier = 1;
		criticalDamageMultiplier = 2;
		
		adrenalineMultiplier = 1;
		// Each learnt tier raises the multiplier: all three give 1 + 0.15 + 0.15 + 0.2 = 1.5.
		if (GetSkillState("O_SKILL_Adrenaline1")) {adrenalineMultiplier += .15f;}
		if (GetSkillState("O_SKILL_Adrenaline2")) {adrenalineMultiplier += .15f;}
		if (GetSkillState("O_SKILL_Adrenaline3")) {adrenalineMultiplier += .2f;}
		
		UpdateCommands();
		
		m_bPaused = true;
	}
	
	public void BattlefieldUpdate()
	{
		if(m_bPaused)
		{return;}
		
		BattlefieldUpdateCommands();
		
		if(m_AI != null)
		{
			m_AI.Update();
		}
		
		// The timer only decays toward zero here, and adrenaline itself is not reduced.
		if(adrenalineTimer > 0)
		{
			adrenalineTimer -= Time.deltaTime;
			if(adrenalineTimer < 0)
			{
				adrenalineTimer = 0;
			}
		}
	}
	
	private void BattlefieldUpdateCommands()
	{
		for(int i = 0; i < m_faction.commands.Count; i++)
		{
			m_faction.commands[i].BattlefieldUpdate(this);
		}
	}
	
	public void AddAICard(Card c)
	{
		if(m_AI != null)
		{
			m_AI.AddCard(c);
		}
	}
	
	public void RemoveAICard(Card c)
	{
		if(m_AI != null)
		{
			m_AI.RemoveCard(c);
		}
	}

	//Resources
	public void SetGold(int val) {
		m_resource_gold = Mathf.Clamp(val, 0, 9999);
	}
	
	public void AddGold(int val) {
		m_resource_gold = Mathf.Clamp(m_resource_gold + val, 0, 9999);
	}
	
	public void SetCommand(int val) {
		m_resource_command = Mathf.Clamp(val, 0, 9999);
	}
	
	public void AddCommand(int val) {
		m_resource_command = Mathf.Clamp(m_resource_command + val, 0, 9999);
	}
	
	/// <summary>
	/// Only the Orks faction gains or loses adrenaline. A positive val is scaled by
	/// adrenalineMultiplier and adds 0.2 of that to the timer; once the timer passes 1, one unit is
	/// taken off and one multiplier's worth is added. Example: val 10, multiplier 1.15, timer 0
	/// gives 11.5, timer 2.3 then 1.3, total 12.65. Negative values apply unscaled; the result is
	/// clamped to 0..100.
	/// </summary>
	public void AddAdrenaline(float val) {		
		if(faction.FactionID == "Orks")
		{
			
			float _val = val ;
			
			//Add a gradual adrenaline over time.
			if(_val > 0)
			{
				_val = val  * adrenalineMultiplier; //Apply adrenaline multipliers.
				
				if(_val > 0) //Only prolong gradual adrenaline if your adrenaline isn't decreasing from damage, time etc.
				{
					adrenalineTimer += 0.2f * _val;
				}
				
				if(adrenalineTimer > 1)
				{
					
					adrenalineTimer -= 1;
				
					_val +=  1 * adrenalineMultiplier;
				}
			}
			
			adrenaline = Mathf.Clamp(adrenaline + _val, 0, 100);	
		}
	}
	
	/// <summary>
	/// Set in InitBattleData from the adrenaline skills and used only by AddAdrenaline.
	/// </summary>
	private float adrenalineMultiplier;
	/// <summary>
	/// Filled by positive AddAdrenaline calls and drained by frame time in BattlefieldUpdate.
	/// </summary>
	private float adrenalineTimer;	
	
	/// <summary>
	/// Ignored for factions other than Orks, which keep the multiplier InitBattleData set.
	/// </summary>
	public void SetCriticalMultiplier(float val) {
		
		if(faction.FactionID == "Orks")
		{
			criticalChanceMultiplier = val;
		}

	}
	
	private float criticalChanceMultiplier;
	
	public void SetRemainingLanes(int val) {
		// Clamped to 0..3 whatever val is passed.
		m_remainingLanes = Mathf.Clamp(val, 0, 3);
	}
	
	public void AddRemainingLanes(int val) {
		SetRemainingLanes(m_remainingLanes + val);
		// The other player gets the capture bonus only when exactly one lane is removed in a
		// single call.
		if(ControllerBattlefield.Instance != null && val == -1)
		{
			ControllerBattlefield.Instance.AwardCaptureBonus(ControllerBattlefield.Instance.OtherPlayer(this));
		}
		if (BattleMusicController.instance != null)
		{
			// Two remaining lanes select intensity Two and one remaining lane selects Three; other
			// counts leave the music as it is.
			if (4 - remainingLanes == 2)
			{
				BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Two); 
			}
			else if (4 - remainingLanes == 3)
			{
				BattleMusicController.instance.SetMusicIntensity(BattleMusicController.BattleMusicContainer.MUSICINTENSITY.Three); 
			}
		}
		else
		{
			DebugOut.Log("[AUDIO] - Could not find the BattleMusicController!");
		}
	}
	
	//Skills
	public bool GetSkillState(string ID)
	{
		// False both for unknown IDs and for skills not yet learnt.
		OrderedSkill os = faction.GetSkill(ID);
		if(os != null && os.currentState == OrderedSkill.SkillState.SKILL_LEARNT)
		{
			return true;
		}
		
		return false;
	}
	
	public void SetCurrentTimeEntry(string ID)
	{
		faction.SetCurrentTimeEntry(ID);
	}
	
	//Buildings
	public void RegisterBuilding(Building b)
	{
		// For an active Orks player the commands button is enabled once any BuildingCommands is
		// registered.
		m_buildings.Add(b);
		if(ControllerBattlefield.Instance.activePlayer == this && faction.FactionID == "Orks")
		{
			bool hasCommandStation = false;
			foreach(Building building in m_buildings)
			{
				if(building is BuildingCommands)
				{
					hasCommandStation = true;
				}
			}
			
			if(hasCommandStation)
			{
				ControllerBattlefield.Instance.EnableCommandsButton();
			}
		}
	}
	
	public void UnregisterBuilding(Building b)
	{
		// For an active Orks player the commands button is disabled when no BuildingCommands
		// remains after removal.
		m_buildings.Remove(b);
		if(ControllerBattlefield.Instance.activePlayer == this && faction.FactionID == "Orks")
		{
			bool hasCommandStation = false;
			foreach(Building building in m_buildings)
			{
				if(building is BuildingCommands)
				{
					hasCommandStation = true;
				}
			}
			
			if(!hasCommandStation)
			{
				ControllerBattlefield.Instance.DisableCommandsButton();
			}
		}
	}
	
	public Building GetBuildingInLane(int laneId)
	{
		// Returns the first building whose lane ID matches, or null when none does.
		foreach(Building b in buildings)
		{
			if(b.lane.ID == laneId)
			{
				return b;
			}
		}
		return null;
	}

	/// <summary>
	/// For the active player, builds each of the level's starting buildings on the BuildingPlot in
	/// its lane. In skirmish levels those buildings get their box collider disabled, and every
	/// remaining plot is then removed, for either player.
	/// </summary>
	public void RepurposeBuildings()
	{
		if(ControllerBattlefield.Instance.activePlayer == this)
		{
			List<StartingBuilding> startingBuildings = ControllerBattlefield.Instance.currentLevel.startingBuildings;
			
			for(int j = 0; j < startingBuildings.Count; j++)
			{
				for(int i = 0; i < m_buildings.Count; i++)
				{
					if(startingBuildings[j].lane == m_buildings[i].lane.ID && m_buildings[i] is BuildingPlot)
					{
						string prefabID = startingBuildings[j].prefabID;
						if(faction.FactionID != faction.DerivedFactionID)
						{
							// For a derived faction the base ID is cut out of the derived ID and
							// uppercased into a prefix: base "Foo" and derived "FooBar" turn
							// "Tower" into "BAR_Tower".
							string prefix = faction.DerivedFactionID.Replace(faction.FactionID, string.Empty).ToUpper();
							prefabID = prefix + "_" + prefabID;
						}
						GameObject building = ControllerBattlefield.Instance.Build(m_buildings[i] as BuildingPlot, NetworkSyncer.Instance.GetAssetReference(prefabID));
						
						if(ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
						{
							Collider testCollider = building.GetComponent<BoxCollider>();
							testCollider.enabled = false;
						}
					}
				}
			}
		}
		
		if(ControllerBattlefield.Instance.currentLevel.type == Level.LevelType.LEVEL_SKIRMISH)
		{
			// Iterating backward keeps the indexes valid if removing a plot also drops it from
			// m_buildings.
			for(int i = m_buildings.Count - 1; i >= 0; i--)
			{
				if(m_buildings[i] is BuildingPlot)
				{
					m_buildings[i].RemoveBuildingDirect();
				}
			}
		}
	}
	
	public bool HasBuildingOfType(Building.BuildingType buildType)
	{
		foreach(Building b in m_buildings)
		{
			if(b.type == buildType)
				return true;
		}
		
		return false;
	}

    /// <summary>
    /// Experience is cumulative and each threshold is checked against the total. Example: level 1,
    /// experience 0, XP 2500: passes 1000 and 2000, stops at 3000, giving level 3, two extra skill
    /// points and a return of 2. FP is added even when XP is zero or negative.
    /// </summary>
    public virtual int AwardXPAndFP(int XP, int FP)
    {
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GLOBAL, "EarnedXP", faction.FactionID, XP);
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GLOBAL, "EarnedFP", faction.FactionID, FP);
		
		int levelsUp = 0;
		
		if(XP > 0)
		{				
			m_experience += XP;
			
			int nextLevelXP = GetNextLevelXP(m_experienceLevel);
			
			while(m_experience >= nextLevelXP)
			{
				levelsUp++;
		        m_experienceLevel ++;
		        m_skillPoints ++;
				
				nextLevelXP = GetNextLevelXP(m_experienceLevel);
			}
		}
		m_factionPoints += FP;
		
		Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GLOBAL, "LevelsUp", faction.FactionID, levelsUp);

        return levelsUp;
    }
	
	public int GetNextLevelXP(int currentLevel)
	{
		// Total experience needed to leave currentLevel: level 3 needs 3000.
		return currentLevel * 1000;
	}
	
	public void UseSkillPoint()
	{
		m_skillPoints--;
	}

    protected int m_experienceLevel = 1; 
	private PlayerData.BATTLEFIELD_SIDE m_battlefieldSide = BATTLEFIELD_SIDE.PLAYER_SIDE_NO;
	private PlayerData.PLAYER_TYPE m_playerType = PLAYER_TYPE.PLAYER_TYPE_NO; //human or AI
    private Faction m_faction;

	private int m_resource_gold;
	private int m_resource_command;
	
	/// <summary>
	/// Starts at 4, though SetRemainingLanes clamps later values to 0..3.
	/// </summary>
	private int m_remainingLanes = 4;
	
	private int m_prevBattleKills = 0;
	private int m_prevBattleLosses = 0;
	
	protected int m_experience;
	protected int m_skillPoints;
	protected int m_factionPoints;

    /// <summary>
    /// Keyed by TutorialType names; written to and read from the save's tutorials element.
    /// </summary>
    private Dictionary<string, bool> m_completedTutorials = new Dictionary<string, bool>();
	
	/// <summary>
	/// Null until InitBattleData creates it.
	/// </summary>
	private List<Building> m_buildings;
	
	private ControllerAI m_AI;
	
	/// <summary>
	/// True from the end of InitBattleData until StartLevel.
	/// </summary>
	private bool m_bPaused;
}
