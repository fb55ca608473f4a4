/*
 * Loads faction definitions from XML into a dictionary keyed by faction ID, held by one persistent
 * instance. Awake compares the version element of the bundled text asset with that of a saved copy
 * in the persistent data path, and parses whichever is strictly newer. A later server check can
 * report a higher version; the new XML is then fetched, written to the saved path, passed to
 * SimpleEncryption.EncryptFile and reparsed. Player data is reinitialised at once in a menu scene,
 * or later from Update. Parsing hands each section of a faction to its own reader, and factions
 * marked basedOn copy an earlier one and patch it.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;

/// <summary>
/// Singleton MonoBehaviour that owns every loaded Faction; other code reaches it through Instance
/// and gets factions by ID, server ID or position.
/// </summary>
public class FactionManager : MonoBehaviour 
{
	#region INSPECTOR_VARIABLE
	/// <summary>
	/// Bundled faction XML. Awake reads it on every start without a null check, so it must be
	/// assigned in the inspector even when a newer saved copy exists.
	/// </summary>
	public TextAsset textFile = null;
	#endregion
	
	#region MEMBER_VARIABLE
	/// <summary>
	/// Set by XMLRetrieved when new XML arrives outside the menu scenes; Update polls it and clears
	/// it once player data has been reinitialised.
	/// </summary>
	private bool m_pendingReload = false;
	/// <summary>
	/// Set by the first instance to run Awake; any later instance destroys its own GameObject
	/// before touching this.
	/// </summary>
	public static FactionManager Instance { get; private set; }
	/// <summary>
	/// Set to the first faction added during a parse if it is still null, or replaced by
	/// ChangeFaction. m_factions.Clear does not reset it, so after a reload it keeps pointing at
	/// the object from the earlier parse until ChangeFaction is called.
	/// </summary>
	public Faction CurrentFaction { get; private set; }
	/// <summary>
	/// Version of the XML currently parsed; XMLVersionRetrievendFromServer compares it with the
	/// server value, and it can be -1 or 0 when the version element is missing or unreadable.
	/// </summary>
	public int XML_VERSION { get; private set; }
	/// <summary>
	/// False from StartGettingSettings until the server check finishes. A failed download leaves it
	/// false, because XMLRetrieved only sets it on success.
	/// </summary>
	public bool UpToDate { get; private set; }
	/// <summary>
	/// Keyed by each faction's ID attribute. Dictionary.Add throws on a duplicate ID, and the catch
	/// in ParseFromBOMRemovedString then stops reading the remaining factions.
	/// </summary>
	private Dictionary<string, Faction> m_factions = new Dictionary<string, Faction>();
	#endregion
	
	#region MONOBEHAVIOUR_METHODS
	void Awake()
	{
		// A duplicate instance removes its whole GameObject immediately and returns, so it never
		// overwrites Instance or reparses the XML.
		if (Instance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}

		// Keeps the manager alive across scene loads, so the parsed factions and the pending
		// reload flag survive scene changes.
		DontDestroyOnLoad(this);
		Instance = this;
		
		UpToDate = true;
		
		// The dictionary is emptied before parsing so the parse below can Add every ID without a
		// duplicate-key exception.
		m_factions.Clear();
		
		bool useDefaultXML = true;
		
		// The bundled version is always read first, because the saved copy is only used when it
		// beats this number.
		string BOMRemovedString = FileTools.GetTextWithoutBOM(textFile);
		int defaultVersion = GetVersionFromBOMRemovedString(BOMRemovedString);
		// Same path that XMLRetrieved writes to, so a file downloaded in one session is found here
		// on the next start.
		string savedFilename = Application.persistentDataPath + "/InitialFactions.xml";
		if ( System.IO.File.Exists( savedFilename ) )
		{
			string savedBOMRemovedString = SimpleEncryption.DecryptFile(savedFilename);
			int savedVersion = GetVersionFromBOMRemovedString(savedBOMRemovedString);
			// Only a strictly newer saved copy wins. For example, bundled 3 and saved 5 parse the
			// saved XML with XML_VERSION 5; saved 3 or an unparsable saved file (-1) fall through
			// to the bundled XML.
			if ( savedVersion > defaultVersion )
			{
				XML_VERSION = savedVersion;
				useDefaultXML = false;
				ParseFromBOMRemovedString( savedBOMRemovedString );
			}
		}
		
		if ( useDefaultXML )
		{
			XML_VERSION = defaultVersion;
			ParseFromBOMRemovedString( BOMRemovedString );
		}
		
	}
	#endregion
	
	#region PUBLIC_MEMBER_METHODS
	/// <summary>
	/// Marks a server version check as in progress; callers are expected to call this before
	/// XMLVersionRetrievendFromServer, which sets UpToDate back to true.
	/// </summary>
	public void StartGettingSettings()
	{
		UpToDate = false;
	}
	
	public void XMLVersionRetrievendFromServer( int version )
	{
		// Only a strictly higher server version triggers a download. For example, local 4 and
		// server 4 marks the data up to date; server 5 requests the XML, and UpToDate stays false
		// until XMLRetrieved succeeds.
		if( version > XML_VERSION )
		{
			NetworkController.SERVERCOMMS.GetInitialFactionsXML(new ServerComms.GetInitialFactionsXMLFinished(XMLRetrieved));
		}
		else
		{
			UpToDate = true;
		}
		
	}
	
	/// <summary>
	/// Callback for the server download. With success false it does nothing, so the old factions,
	/// version and UpToDate false all remain.
	/// </summary>
	private void XMLRetrieved(bool success, string data)
	{
		if (success)
		{
			string savedFilename = Application.persistentDataPath + "/InitialFactions.xml";
			// The received text is written plainly and then the path is passed to
			// SimpleEncryption.EncryptFile, the counterpart of the DecryptFile call that Awake
			// uses to read this file back.
			System.IO.File.WriteAllText( savedFilename, data );
			SimpleEncryption.EncryptFile( savedFilename );
			// Old factions are dropped before reparsing; without this, every reused ID would make
			// Dictionary.Add throw and the new data would not load.
			m_factions.Clear();
			ParseFromBOMRemovedString( data );

			// Player data is rebuilt from the new factions only in the main menu or multiplayer
			// menus; in any other scene the rebuild is deferred to Update through m_pendingReload.
			if ( Game.Instance.fileController != null && ( Game.Instance.currentScene == Game.Scene.SCENE_MAIN_MENU || Game.Instance.currentScene == Game.Scene.SCENE_MULTIPLAYER_MENUS ) )
			{
				Game.Instance.fileController.InitPlayerData();
			}
			else
			{
				m_pendingReload = true;
			}

			// XML_VERSION is updated after InitPlayerData has run, so that call still sees the
			// previous version number.
			XML_VERSION = GetVersionFromBOMRemovedString( data );

			// The prefs are touched and saved only when a fileController exists; otherwise this
			// step is skipped without retry.
			if ( Game.Instance.fileController != null )
			{
				Game.Instance.fileController.TouchPrefs();
				Game.Instance.fileController.SavePrefs();
			}
			
			UpToDate = true;
		}
	}

	/// <summary>
	/// Polls each frame while a reload is pending, and runs InitPlayerData once as soon as a
	/// fileController exists and a menu scene is active.
	/// </summary>
	void Update()
	{
		if ( m_pendingReload )
		{
			if ( Game.Instance.fileController != null )
			{
				if ( Game.Instance.currentScene == Game.Scene.SCENE_MAIN_MENU || Game.Instance.currentScene == Game.Scene.SCENE_MULTIPLAYER_MENUS )
				{
					Game.Instance.fileController.InitPlayerData();
					m_pendingReload = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true only when both factions have an ID of "DarkAngels" or "ImpG", including the
	/// same faction passed twice. Any other pair, or a null argument, gives false.
	/// </summary>
	public bool AreFactionsAllies( Faction faction1, Faction faction2 )
	{
		if ( faction1 != null && faction2 != null )
		{
			if ( faction1.FactionID == "DarkAngels" || faction1.FactionID == "ImpG")
			{
				if ( faction2.FactionID == "DarkAngels" || faction2.FactionID == "ImpG")
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Looks up the template by ID and returns a new Faction built from it with the
	/// Faction(Faction) constructor, or null for an unknown ID. AddDerrivedFaction relies on this
	/// for base factions, so the base must already be in m_factions.
	/// </summary>
	public Faction CreateFaction( string ID )
	{
		Faction factionTemplate = null;
		m_factions.TryGetValue( ID, out factionTemplate );
		if ( factionTemplate != null )
		{
			return new Faction(factionTemplate);
		}
		return null;
	}
	
	/// <summary>
	/// Unlike CreateFaction, this returns the stored instance itself. An unknown name logs an
	/// error, returns null and leaves CurrentFaction unchanged.
	/// </summary>
	public Faction ChangeFaction( string factionName )
	{
		if( m_factions.ContainsKey( factionName ) )
		{
			CurrentFaction = m_factions[factionName];
			return CurrentFaction;
		}
		else
		{
			DebugOut.LogError( "Tried to change to non existent faction: " + factionName );
		}
		
		return null;
	}
	#endregion
	
	#region PRIVATE_MEMBER_METHODS
	/// <summary>
	/// Returns -1 when the text is not well-formed XML (including an empty string) or the root has
	/// no direct "version" child. An ID attribute that is present but not an integer gives 0,
	/// because int.TryParse writes 0 on failure.
	/// </summary>
	int GetVersionFromBOMRemovedString(string BOMRemovedString)
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, external DTDs and entities referenced by the XML are not fetched.
		xmlDoc.XmlResolver = null;
		try
		{
			xmlDoc.LoadXml(BOMRemovedString);
		}
		catch (XmlException e)
		{
			DebugOut.LogError(e.Message);
			return -1;
		}
		XmlElement root = xmlDoc.DocumentElement;
		XmlElement version = root.SelectSingleNode("version") as XmlElement;
		int ver = -1;
		if ( version != null )
		{
			int.TryParse(version.GetAttribute( "ID" ), out ver );
		}
		
		return ver;
	}
	/// <summary>
	/// Adds a Faction to m_factions for each usable faction element under the root, in document
	/// order. The first exception, such as a missing section, a bad number or a duplicate ID, ends
	/// the loop. Factions added before it stay loaded, and the count is only used for the log line.
	/// </summary>
	private void ParseFromBOMRemovedString(string BOMRemovedString)
	{
		int count = 0;
		try
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			try
			{
				xmlDoc.LoadXml(BOMRemovedString);
				XmlElement root = xmlDoc.DocumentElement;
				// Document order matters: a faction marked basedOn must appear after its base,
				// since its template is looked up in m_factions while this loop runs.
				foreach (XmlElement factionRoot in root.SelectNodes("faction") )
				{
					string factionID = factionRoot.GetAttribute( "ID" );
					
					// The factionDetails element is required; without it the GetAttribute call
					// below throws and ends the parse.
					XmlElement factionDetails = factionRoot.SelectSingleNode("factionDetails") as XmlElement;
					
					string DLC = factionDetails.GetAttribute("DLC");
					// A faction whose DLC attribute is not a member name of
					// InAppPurchaseValidator.InAppPurchaseID_e is skipped entirely and does not
					// count as loaded.
					if ( !string.IsNullOrEmpty(DLC) )
					{
						if ( !CheckDLCExists( DLC ) )
						{
							continue;
						}
					}
					
					string basedOn = factionDetails.GetAttribute( "basedOn" );
					// Derived factions take a separate path that copies their base and patches
					// only skills and cards, so none of the section readers below run for them.
					if ( !string.IsNullOrEmpty( basedOn ) )
					{
						AddDerrivedFaction( factionRoot );
						DebugOut.Log( "Loaded faction " + factionID );
						count++;
						continue;
					}
					
					string interfaceName = factionDetails.GetAttribute( "interfaceName" );
					// serverID is required; int.Parse throws on an empty or non-numeric value and
					// aborts the rest of the parse.
					int serverID = int.Parse(factionDetails.GetAttribute( "serverID" ));
					Faction newFaction = new Faction( factionID, interfaceName, serverID );
					newFaction.SetDLC( DLC );
					newFaction.AddResources( factionDetails.GetAttribute( "primaryResource" ), factionDetails.GetAttribute( "secondaryResource" ) );
					
					
					
					// Every section element from here on is required. Each reader uses the element
					// without a null check, so a missing section throws and stops loading this and
					// all later factions.
					XmlElement skillsRoot = factionRoot.SelectSingleNode( "skills" ) as XmlElement;
	
					ReadFactionSkills( skillsRoot, newFaction );
					
					XmlElement commandsRoot = factionRoot.SelectSingleNode( "commands" ) as XmlElement;
					
					ReadFactionCommands( commandsRoot, newFaction );
					
					XmlElement campaignLevelsRoot = factionRoot.SelectSingleNode( "levels" ) as XmlElement;
					
					ReadCampaignLevels( campaignLevelsRoot, newFaction );
					
					XmlElement textDataRoot = factionRoot.SelectSingleNode( "textData" ) as XmlElement;
					
					ReadTextData( textDataRoot, newFaction );
					
					XmlElement unitsRoot = factionRoot.SelectSingleNode( "units" ) as XmlElement;
					
					ReadUnits( unitsRoot, newFaction );
					
					XmlElement weaponsRoot = factionRoot.SelectSingleNode( "weapons" ) as XmlElement;
					
					ReadWeapons( weaponsRoot, newFaction );
					
					XmlElement cardsRoot = factionRoot.SelectSingleNode( "cards" ) as XmlElement;
					
					ReadCards( cardsRoot, newFaction );
					
					XmlElement aiDefinitionsRoot = factionRoot.SelectSingleNode( "AI" ) as XmlElement;
					
					ReadAIDefinitions( aiDefinitionsRoot, newFaction );
					
					XmlElement MPTitleDataRoot = factionRoot.SelectSingleNode( "MultiplayerTitles" ) as XmlElement;
					
					ReadMPTitleDefinitions( MPTitleDataRoot, newFaction );
					
					// The faction is added only after all sections have been read, so a faction
					// that fails partway through is never stored.
					m_factions.Add( factionID, newFaction );
					//set the current faction to the first loaded
					if ( CurrentFaction == null )
					{
						CurrentFaction = newFaction;
					}
					DebugOut.Log( "Loaded faction " + factionID );
					count++;

				}
			}
			catch (Exception e)
			{
				DebugOut.LogError(e.Message);
			}
		}
		catch (Exception e)
		{
			DebugOut.Log(e.Message);
		}
		DebugOut.Log(String.Format("{0} factions loaded", count));
	}


	/// <summary>
	/// Checks whether the text is the exact, case-sensitive name of a member of
	/// InAppPurchaseValidator.InAppPurchaseID_e, scanning the enum values in order.
	/// </summary>
	private bool CheckDLCExists(string DLCID)
	{
		foreach ( InAppPurchaseValidator.InAppPurchaseID_e purchase in Enum.GetValues(typeof(InAppPurchaseValidator.InAppPurchaseID_e)) )
		{
			if ( purchase.ToString() == DLCID )
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Builds a faction from an already-loaded base named by basedOn, gives it the new ID and
	/// interface name, then overrides battlefield skill preview models and card spawnables from
	/// this element's skills and cards sections. Everything else is taken from the base.
	/// </summary>
	private void AddDerrivedFaction( XmlElement factionRoot )
	{
		string ID = factionRoot.GetAttribute( "ID" );
		
		XmlElement factionDetails = factionRoot.SelectSingleNode("factionDetails") as XmlElement;
					
		string DLC = factionDetails.GetAttribute("DLC");
		if ( !string.IsNullOrEmpty(DLC) )
		{
			if ( !CheckDLCExists( DLC ) )
			{
				return;
			}
		}
		
		string basedOn = factionDetails.GetAttribute( "basedOn" );
		// If the base ID is not loaded yet, CreateFaction returns null and the next call throws,
		// ending the parse.
		Faction derrivedFaction = CreateFaction( basedOn );
		
		string interfaceName = factionDetails.GetAttribute( "interfaceName" );
		
		derrivedFaction.UpdateDerrivedFactionDetails( ID, interfaceName );
		derrivedFaction.SetDLC( DLC );
		
		XmlElement skillsRoot = factionRoot.SelectSingleNode( "skills" ) as XmlElement;
	
		UpdatedDerrivedFactionSkills( skillsRoot, derrivedFaction );
		
		XmlElement cardsRoot = factionRoot.SelectSingleNode( "cards" ) as XmlElement;
		
		UpdatedDerrivedFactionCards( cardsRoot, derrivedFaction );
		
		// Registered under its own ID, so Add throws if the derived ID repeats an existing one.
		m_factions.Add( ID, derrivedFaction );
		
		if ( CurrentFaction == null )
		{
			CurrentFaction = derrivedFaction;
		}
	}
	
	/// <summary>
	/// Reads the required battlefield and command skill trees. Each top-level skill needs integer
	/// posX and posY attributes and is marked available. Missing or invalid bDefaultSkill and
	/// multiplayer values read as false, because bool.TryParse yields false on failure.
	/// </summary>
	private void ReadFactionSkills(XmlElement skills, Faction faction)
	{
		#region PARSE_BATTLEFIELD_SKILLS
		XmlElement battlefieldRoot = skills.SelectSingleNode( "battlefield" ) as XmlElement;
		List<OrderedSkill> battlefieldSkills = new List<OrderedSkill>();
		//the top level of the skill diagram
		//ie. not prerequisite
		foreach (XmlElement node in battlefieldRoot.SelectNodes("skill") )
		{
			string skillID = node.GetAttribute("skillID");
			string skillName = node.GetAttribute("skillName");
			string skillImageName = node.GetAttribute("skillImg");
			string skillDesc = node.GetAttribute("skillDesc");
			string previewImgL = node.GetAttribute( "hintImageL" );
			string previewImgR = node.GetAttribute( "hintImageR" );
			string skillDLC = node.GetAttribute("DLC");
			string previewMdl = node.GetAttribute("previewMdl");
			
			bool defaultSkill = false;
			bool.TryParse( node.GetAttribute( "bDefaultSkill" ), out defaultSkill );
			
			bool multiplayer = false;
			bool.TryParse( node.GetAttribute( "multiplayer" ), out multiplayer );

			int xPos = int.Parse( node.GetAttribute("posX") );
			int yPos = int.Parse( node.GetAttribute("posY") );

			Vector2 skillPosition = new Vector2(xPos, yPos);
			
			
			OrderedSkill os = new OrderedSkill(skillID, skillName, skillPosition, skillImageName, skillDesc, previewImgL, previewImgR, defaultSkill, multiplayer, skillDLC, previewMdl);
			// Only the top-level skills are marked available here; their nested children are
			// created by RecursiveSkillSearch without this call.
			os.SetAvailable();
			RecursiveSkillSearch( node, ref os );
			battlefieldSkills.Add(os);
		}
		#endregion
		
		#region PARSE_COMMAND_SKILLS
		XmlElement commandRoot = skills.SelectSingleNode( "command" ) as XmlElement;
		List<OrderedSkill> commandSkills = new List<OrderedSkill>();
		foreach(XmlElement node in commandRoot.SelectNodes("skill"))
		{
			string skillID = node.GetAttribute("skillID");
			string skillName = node.GetAttribute("skillName");
			string skillImageName = node.GetAttribute("skillImg");
			string skillDesc = node.GetAttribute("skillDesc");
			string previewImgL = node.GetAttribute( "hintImageL" );
			string previewImgR = node.GetAttribute( "hintImageR" );
			string skillDLC = node.GetAttribute("DLC");
			string previewMdl = node.GetAttribute("previewMdl");
			
			bool defaultSkill = false;
			bool.TryParse( node.GetAttribute( "bDefaultSkill" ), out defaultSkill );
			
			bool multiplayer = false;
			bool.TryParse( node.GetAttribute( "multiplayer" ), out multiplayer );

			int xPos = int.Parse( node.GetAttribute("posX") );
			int yPos = int.Parse( node.GetAttribute("posY") );

			Vector2 skillPosition = new Vector2(xPos, yPos);
			
			OrderedSkill os = new OrderedSkill(skillID, skillName, skillPosition, skillImageName, skillDesc, previewImgL, previewImgR, defaultSkill, multiplayer, skillDLC, previewMdl);
			os.SetAvailable();
			RecursiveSkillSearch( node, ref os );
			commandSkills.Add(os);
		}
		#endregion
		
		faction.AddBattlefieldSkills( battlefieldSkills );
		faction.AddCommandSkills( commandSkills );
	}
	
	/// <summary>
	/// Used for derived factions. Each battlefield skill listed under the derived faction is looked
	/// up by ID in the copied faction and given the listed previewMdl. An absent attribute becomes
	/// an empty string, because GetAttribute returns "" when the attribute is missing.
	/// </summary>
	private void UpdatedDerrivedFactionSkills(XmlElement skills, Faction faction)
	{
		XmlElement battlefieldRoot = skills.SelectSingleNode( "battlefield" ) as XmlElement;
		
		foreach (XmlElement node in battlefieldRoot.SelectNodes("skill") )
		{
			string skillID = node.GetAttribute("skillID");
			string previewMdl = node.GetAttribute("previewMdl");
			
			OrderedSkill os = faction.GetBattlefieldSkill( skillID, false );
			os.SetPreviewMdl( previewMdl );
			RecursiveSkillSetPreviewMdl( node, ref os, faction );
		}
	}
	
	/// <summary>
	/// Reads every command element. baseTime is parsed with the invariant culture so "1.5" reads
	/// the same on any device locale, and both baseTime and baseCost are required.
	/// </summary>
	private void ReadFactionCommands(XmlElement commands, Faction faction)
	{
		List<Command> newCommands = new List<Command>();
		
		foreach ( XmlElement node in commands.SelectNodes("command") )
		{
			string commandID = node.GetAttribute("commandID");
			string commandName 	= node.GetAttribute("commandName");
			string spriteName 	= node.GetAttribute("spriteName");
			string requiredSkill = node.GetAttribute("requiredSkill");
			float baseTime = float.Parse(node.GetAttribute("baseTime"), CultureInfo.InvariantCulture);
			int baseCost = int.Parse(node.GetAttribute("baseCost"));
			
			Command command = new Command(commandID, commandName, spriteName, requiredSkill, baseTime, baseCost);
			newCommands.Add(command);
		}
		
		faction.AddCommands(newCommands);
	}
	
	/// <summary>
	/// Builds one TimeEntry per TimeEntry element, each with its Level list. Every level needs
	/// mainMission, a position child with x and y, and an AI child. Credits, text data, starting
	/// cards, resources, commands and buildings are optional; when a section is absent, its setter
	/// is not called.
	/// </summary>
	private void ReadCampaignLevels(XmlElement levels, Faction faction)
	{
		List<TimeEntry> timeEntries = new List<TimeEntry>();
		
		foreach ( XmlElement timeNode in levels.SelectNodes("TimeEntry") )
		{
			string timeID = timeNode.GetAttribute("ID");
			string name   = timeNode.GetAttribute("name");
			string image  = timeNode.GetAttribute("image");
			
			List<Level> levelsTemp = new List<Level>();
			
			foreach (XmlElement levelNode in timeNode.SelectNodes("level"))
			{
				string levelID     	= levelNode.GetAttribute("ID");
				string levelName   	= levelNode.GetAttribute("name");
				string environment 	= levelNode.GetAttribute("environment");
				string levelType   	= levelNode.GetAttribute("type");
				// bool.Parse accepts only "true" or "false" (case-insensitive, surrounding spaces
				// ignored); an empty or other value throws.
				bool mainMission   	= bool.Parse(levelNode.GetAttribute("mainMission"));
				
				bool hasCredits = false;
				string haveCreditsStr = levelNode.GetAttribute("credits");
				if ( !string.IsNullOrEmpty( haveCreditsStr ) )
				{
					hasCredits = bool.Parse( haveCreditsStr );
				}
				
				XmlElement uiPositionNode = levelNode.SelectSingleNode("position") as XmlElement;
				Vector2 uiPosition = new Vector2(float.Parse(uiPositionNode.GetAttribute("x"), CultureInfo.InvariantCulture), float.Parse(uiPositionNode.GetAttribute("y"), CultureInfo.InvariantCulture));

				string missionDescription = string.Empty;
				string missionStartConversation = string.Empty;
				string missionEndConversation = string.Empty;

				XmlElement textDataNode = levelNode.SelectSingleNode("textData") as XmlElement;
				if ( textDataNode != null )
				{
					XmlElement missionDescriptionNode = textDataNode.SelectSingleNode("missionDescription") as XmlElement;
					if ( missionDescriptionNode != null )
					{
						missionDescription = missionDescriptionNode.GetAttribute("val");
					}

					XmlElement missionStartConversationNode = textDataNode.SelectSingleNode("missionStartConversation") as XmlElement;
					if ( missionStartConversationNode != null )
					{
						missionStartConversation = missionStartConversationNode.GetAttribute("val");
					}

					XmlElement missionEndConversationNode = textDataNode.SelectSingleNode("missionEndConversation") as XmlElement;
					if ( missionEndConversationNode != null )
					{
						missionEndConversation = missionEndConversationNode.GetAttribute("val");
					}
				}
				
				List<StartingCard> startingCards = new List<StartingCard>();
				
				XmlElement cardsNode = levelNode.SelectSingleNode("StartingCards") as XmlElement;
				if ( cardsNode != null )
				{
					foreach (XmlElement cardNode in cardsNode.SelectNodes("card"))
					{
						string cardID = cardNode.GetAttribute( "ID" );
						
						List<string> upgradeIDs = new List<string>();
						
						foreach ( XmlElement upgradeNode in cardNode.SelectNodes( "cardUpgrade" ) )
						{
							upgradeIDs.Add(upgradeNode.GetAttribute ( "ID" ));
						}
						
						startingCards.Add( new StartingCard(cardID, upgradeIDs) );
					}
				}

				XmlElement AINode = levelNode.SelectSingleNode("AI") as XmlElement;
				string AIFaction = AINode.GetAttribute("faction");
				string AIDefinition = AINode.GetAttribute("ID");

				Level aLevel = new Level(levelID, levelName, environment, levelType, uiPosition, mainMission, missionDescription, missionStartConversation, missionEndConversation, startingCards, AIFaction, AIDefinition, hasCredits);
				
				XmlElement resourcesNode = levelNode.SelectSingleNode("StartingResources") as XmlElement;
				if ( resourcesNode != null )
				{
					int gold = int.Parse(resourcesNode.GetAttribute("gold"));
					int command = int.Parse( resourcesNode.GetAttribute("command"));
					aLevel.SetStartingResources(new StartingResources(gold, command));
				}
				
				List<string> startingCommands = new List<string>();
				
				XmlElement commandsNode = levelNode.SelectSingleNode("StartingCommands") as XmlElement;
				if ( commandsNode != null )
				{
					
					foreach ( XmlElement commandNode in commandsNode.SelectNodes("Command") )
					{
						startingCommands.Add(commandNode.GetAttribute("ID"));
					}
					
					aLevel.SetStartingCommands(startingCommands);
				}
				
				List<StartingBuilding> startingBuildings = new List<StartingBuilding>();
				
				XmlElement buildingsNode = levelNode.SelectSingleNode("StartingBuildings") as XmlElement;
				if ( buildingsNode != null )
				{
					
					foreach ( XmlElement buildingNode in buildingsNode.SelectNodes("building") )
					{
						string prefabID = buildingNode.GetAttribute("PrefabID");
						int lane = int.Parse(buildingNode.GetAttribute("lane"));
						startingBuildings.Add(new StartingBuilding(prefabID, lane));
					}
					
					aLevel.SetStartingBuildings(startingBuildings);
				}
				
				levelsTemp.Add(aLevel);
			}
			
			timeEntries.Add(new TimeEntry(timeID, name, image, levelsTemp));
			// Count is 1 only right after the first Add, so only the first time entry in document
			// order is unlocked.
			if ( timeEntries.Count == 1 )
			{
				timeEntries[0].Unlock();
			}
		}
		
		faction.AddTimeEntries( timeEntries );
	}
	
	/// <summary>
	/// Reads mptitle elements in document order. A missing or non-integer fp attribute gives 0
	/// required faction points, because int.TryParse writes 0 on failure.
	/// </summary>
	private void ReadMPTitleDefinitions(XmlElement titleData, Faction faction)
	{
		List<Faction.FactionTitle> loadedTitles = new List<Faction.FactionTitle>();
		
		foreach ( XmlElement title in titleData.SelectNodes("mptitle") )
		{
			string titleName = title.GetAttribute( "title" );
			int fp = 0;
			int.TryParse( title.GetAttribute( "fp" ), out fp );
			
			Faction.FactionTitle factionTitle = new Faction.FactionTitle();
			
			factionTitle.m_requiredFactionPoints = fp;
			factionTitle.title = titleName;
			
			loadedTitles.Add(factionTitle);
		}
		
		faction.AddFactionTitles(loadedTitles);
	}
	
	/// <summary>
	/// Reads each Conversation with its Line elements, keeping document order, which is presumably
	/// the order the lines are shown in.
	/// </summary>
	private void ReadTextData(XmlElement textData, Faction faction)
	{
		List<Conversation> conversations = new List<Conversation>();
		
		foreach ( XmlElement node in textData.SelectNodes("Conversation") )
		{
			string conversationID = node.GetAttribute("ID");
			
			List<TextLine> lines = new List<TextLine>();
			
			foreach ( XmlElement lineNode in node.SelectNodes("Line") )
			{
				string portrait = lineNode.GetAttribute("portraitSprite");
				string text = lineNode.GetAttribute("text");
				
				lines.Add(new TextLine(portrait, text));
			}
			
			conversations.Add(new Conversation(conversationID, lines));
		}
		
		faction.AddConversations(conversations);
	}
	
	/// <summary>
	/// Adds each nested skill element as a child of o and recurses into it, so the OrderedSkill
	/// tree mirrors the XML nesting to any depth. Children get position (0,0), and their
	/// multiplayer flag is read from the parent element e.
	/// </summary>
	private void RecursiveSkillSearch( XmlElement e, ref OrderedSkill o)
	{
		foreach (XmlElement node in e.SelectNodes("skill") )
		{
			string skillID = node.GetAttribute("skillID");
			string skillImageName = node.GetAttribute("skillImg");
			string skillName = node.GetAttribute("skillName");
			string skillDesc = node.GetAttribute("skillDesc");
			string previewImgL = node.GetAttribute( "hintImageL" );
			string previewImgR = node.GetAttribute( "hintImageR" );
			string skillDLC = node.GetAttribute("DLC");
			string previewMdl = node.GetAttribute("previewMdl");
			
			bool defaultSkill = false;
			bool.TryParse( node.GetAttribute( "bDefaultSkill" ), out defaultSkill );
			
			bool multiplayer = false;
			bool.TryParse( e.GetAttribute( "multiplayer" ), out multiplayer );

			Vector2 skillPosition = new Vector2(0, 0);
			
			OrderedSkill os = new OrderedSkill(skillID, skillName, skillPosition, skillImageName, skillDesc, previewImgL, previewImgR, defaultSkill, multiplayer, skillDLC, previewMdl);
			o.AddChild(os);
			RecursiveSkillSearch(node, ref os);
		}
	}
	
	/// <summary>
	/// Walks the same nested skill elements as RecursiveSkillSearch, looking up each skill ID on
	/// the faction and setting its preview model at every depth.
	/// </summary>
	private void RecursiveSkillSetPreviewMdl( XmlElement e, ref OrderedSkill o, Faction faction )
	{
		foreach (XmlElement node in e.SelectNodes("skill") )
		{
			string skillID = node.GetAttribute("skillID");
			string previewMdl = node.GetAttribute("previewMdl");
			
			OrderedSkill os = faction.GetBattlefieldSkill( skillID, false );
			os.SetPreviewMdl( previewMdl );
			RecursiveSkillSetPreviewMdl(node, ref os, faction);
		}
	}
	
	/// <summary>
	/// Reads each unit element. size, health, speed, meleeSkill, rangedSkill and armor are
	/// required. morale, specialKills, deathBonus and abilities are optional, with deathBonus
	/// falling back to 0. Floats use the invariant culture.
	/// </summary>
	private void ReadUnits(XmlElement units, Faction faction)
	{
		List<UnitDefinition> unitDefinitions = new List<UnitDefinition>();
		//get all units
		foreach ( XmlElement unitNode in units.SelectNodes("unit") )
		{
			string ID = unitNode.GetAttribute("ID");
			string prefabName = unitNode.GetAttribute("name");
			
			XmlElement unitSizeNode = unitNode.SelectSingleNode("size") as XmlElement;
			string size = unitSizeNode.GetAttribute("val");
			
			
			XmlElement unitHealthNode = unitNode.SelectSingleNode("health") as XmlElement;
			int health = int.Parse(unitHealthNode.GetAttribute("val"));
			
			XmlElement unitSpeedNode = unitNode.SelectSingleNode("speed") as XmlElement;
			float speed = float.Parse(unitSpeedNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement unitMeleeSkillNode = unitNode.SelectSingleNode("meleeSkill") as XmlElement;
			float meleeSkill = float.Parse(unitMeleeSkillNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement unitMoraleNode = unitNode.SelectSingleNode("morale") as XmlElement;
			float morale = -1.0f;//negative value will default to max health
			if ( unitMoraleNode != null )
			{
				morale = float.Parse(unitMoraleNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			}

			List<SpecialKillData> specialKillVictims = new List<SpecialKillData>();
			
			XmlElement unitSpecialKillVitcitms = unitNode.SelectSingleNode("specialKills") as XmlElement;
			if ( unitSpecialKillVitcitms != null )
			{
				foreach ( XmlElement specialKill in unitSpecialKillVitcitms.SelectNodes("specialKillVictim") )
				{
					string victimID = specialKill.GetAttribute("ID");
					string attackerAnim = specialKill.GetAttribute("attackerAnimation");
					string victimAnim = specialKill.GetAttribute("victimAnimation");
					specialKillVictims.Add(new SpecialKillData(victimID, attackerAnim, victimAnim));
				}
			}
			
			XmlElement unitRangedSkillNode = unitNode.SelectSingleNode("rangedSkill") as XmlElement;
			float rangedSkill = float.Parse(unitRangedSkillNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement unitArmorNode = unitNode.SelectSingleNode("armor") as XmlElement;
			float armor = float.Parse(unitArmorNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement unitDeathBonusNode = unitNode.SelectSingleNode("deathBonus") as XmlElement;
			int deathBonus = 0;
			if ( unitDeathBonusNode != null )
			{
				deathBonus = int.Parse(unitDeathBonusNode.GetAttribute("val"));
			}
			
			UnitDefinition definiton = new UnitDefinition( ID, prefabName, size, health, speed, meleeSkill, rangedSkill, armor, specialKillVictims, morale, deathBonus );
			
			XmlElement unitAbilitiesNode = unitNode.SelectSingleNode("abilities") as XmlElement;
			
			if ( unitAbilitiesNode != null )
			{
				foreach ( XmlElement abilityNode in unitAbilitiesNode.SelectNodes("ability"))
				{
					string abilityID = abilityNode.GetAttribute("ID");
					string abilityName = abilityNode.GetAttribute("name");
					string abilityInput = abilityNode.GetAttribute("input");
					// single tap or continuous hold for input?
					string continuous = abilityNode.GetAttribute("continuous");
					bool isContinuous = false;
					if (!string.IsNullOrEmpty(continuous))
						isContinuous = bool.Parse(continuous);
					
					//override the cooldown from the ability
					float coolDown = -1f;
					string coolDownStr = abilityNode.GetAttribute("coolDown");
					if ( !string.IsNullOrEmpty( coolDownStr ) )
					{
						coolDown = float.Parse(coolDownStr, CultureInfo.InvariantCulture);
					}
					
					definiton.AddAbility( abilityID, abilityName, abilityInput, isContinuous, coolDown );
				}
			}
			
			unitDefinitions.Add(definiton);
		}
		
		faction.AddUnitDefinitions(unitDefinitions);
	}
	
	/// <summary>
	/// Reads each weapon element; range, laneRange, damage, attackRate and armorPenetration are all
	/// required.
	/// </summary>
	private void ReadWeapons(XmlElement weapons, Faction faction)
	{
		List<Weapon> newWeapons = new List<Weapon>();
		
		foreach (XmlElement weaponNode in weapons.SelectNodes( "weapon" ))
		{
			string weaponID = weaponNode.GetAttribute("ID");
			string weaponName = weaponNode.GetAttribute("name");
			
			XmlElement weaponRangeNode = weaponNode.SelectSingleNode("range") as XmlElement;
			
			//how far the weapon can attack
			float weaponRange = float.Parse(weaponRangeNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement weaponLaneRangeNode = weaponNode.SelectSingleNode("laneRange") as XmlElement;
			
			//how many lanes the weapon can attack
			int weaponLaneRange = int.Parse(weaponLaneRangeNode.GetAttribute("val"));
			
			XmlElement weaponDamageNode = weaponNode.SelectSingleNode("damage") as XmlElement;
			
			//the damage the weapon does to the hp
			float weaponDamage = float.Parse(weaponDamageNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement weaponAttackRateNode = weaponNode.SelectSingleNode("attackRate") as XmlElement;
			
			//how fast the weapon fires
			float weaponAttackRate = float.Parse(weaponAttackRateNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement weaponAPNode = weaponNode.SelectSingleNode("armorPenetration") as XmlElement;
			
			//how good the weapon is at penetrating the enemy armor
			float weaponAP = float.Parse(weaponAPNode.GetAttribute("val"), CultureInfo.InvariantCulture);
			
			XmlElement weaponLFPNode = weaponNode.SelectSingleNode("limitedFirePath") as XmlElement;
			
			// Without a limitedFirePath element the weapon uses LFP_NONE. When present, the value
			// is matched case-insensitively, so "lfp_none" also works, and an unknown name throws
			// ArgumentException.
			Weapon.LimitedFirePath newLFP = Weapon.LimitedFirePath.LFP_NONE;
			if ( weaponLFPNode != null )
			{
				newLFP = ((Weapon.LimitedFirePath)Enum.Parse(typeof(Weapon.LimitedFirePath), weaponLFPNode.GetAttribute("val"), true));
			}
			
			Weapon newWeapon = new Weapon(weaponID, weaponName, weaponRange, weaponLaneRange, weaponDamage, weaponAttackRate, weaponAP, newLFP);
			
			newWeapons.Add(newWeapon);
		}
		
		faction.AddWeapons(newWeapons);
	}
	
	/// <summary>
	/// Reads each card element; price and time are required. Combinations are added in document
	/// order, and spawnable objects with their required upgrades are read only for cards whose
	/// actionType is "laneUnit".
	/// </summary>
	public void ReadCards(XmlElement cards, Faction faction)
	{
		List<CardDefinition> cardDefinitions = new List<CardDefinition>();
		#region CARD_DEFINITIONS
		//get all cards
		foreach (XmlElement cardNode in cards.SelectNodes( "card" ))
		{
			string cardID			= cardNode.GetAttribute("ID");
			string cardName			= cardNode.GetAttribute("name");
			string battleBubbleGFX	= cardNode.GetAttribute("bubbleGfx");
			string upgradeIcon		= cardNode.GetAttribute("upgradeIcon");
			string cardImage		= cardNode.GetAttribute("cardGfx");
			int price				= int.Parse(cardNode.GetAttribute("price"));
			float time				= float.Parse(cardNode.GetAttribute("time"), CultureInfo.InvariantCulture);
			
			string actionType		= cardNode.GetAttribute("actionType");
			
			string orderStr			= cardNode.GetAttribute("combinationPriority");
			
			int priority = 0;
			// Without a combinationPriority, upgrade cards get 0 and every other action type gets
			// 1. For example, actionType "laneUnit" with no attribute gives priority 1, while an
			// explicit "5" gives 5 whatever the type.
			if ( string.IsNullOrEmpty(orderStr) )
			{
				priority = (actionType == "upgradeCard")? 0 : 1;
			}
			else
			{
				priority = int.Parse( orderStr );
			}

			CardDefinition newCardDef =  new CardDefinition(cardID, cardName, battleBubbleGFX, cardImage, price, time, actionType, upgradeIcon, priority);
			
			string abilityID = cardNode.GetAttribute("abilityID");
			if ( !string.IsNullOrEmpty( abilityID ) )
			{
				newCardDef.LinkAbility( abilityID );
			}
			
			
			foreach ( XmlElement combNode in cardNode.SelectNodes( "combination" ) )
			{
				string CardID = combNode.GetAttribute( "CardID" );
				
				newCardDef.AddCombination( CardID );
			}
			
			//the card has multiple units, this gets all the possible units
			if ( actionType == "laneUnit" )
			{
				foreach ( XmlElement prefabNode in cardNode.SelectNodes( "spawnableObject" ) )
				{
					string prefabID = prefabNode.GetAttribute( "prefabID" );
					
					List<string> upgradeReqs = new List<string>();
					
					foreach ( XmlElement upgradeNode in prefabNode.SelectNodes( "reqUpgrade" ) )
					{
						upgradeReqs.Add(upgradeNode.GetAttribute( "ID" ));
					}
					
					newCardDef.AddSpawnableObject(prefabID, upgradeReqs);
				}
			}
			
			cardDefinitions.Add( newCardDef );
		}
		
		#endregion
		
		faction.AddCardDefinitions( cardDefinitions );
	}

	/// <summary>
	/// Used for derived factions. For every listed card ID, the copied card definition's spawnable
	/// objects are cleared and replaced by this element's spawnableObject list, whatever the card's
	/// actionType. Other card data stays as in the base.
	/// </summary>
	private void UpdatedDerrivedFactionCards( XmlElement cards, Faction faction)
	{
		List<CardDefinition> cardDefinitions = new List<CardDefinition>();
		#region CARD_DEFINITIONS
		//get all cards
		foreach (XmlElement cardNode in cards.SelectNodes( "card" ))
		{
			string cardID			= cardNode.GetAttribute("ID");
			
			CardDefinition cardDef = faction.GetCardDefinition( cardID );
			
			cardDef.ClearSpawnableObjects();
			
			//the card has multiple units, this gets all the possible units
			foreach ( XmlElement prefabNode in cardNode.SelectNodes( "spawnableObject" ) )
			{
				string prefabID = prefabNode.GetAttribute( "prefabID" );
				
				List<string> upgradeReqs = new List<string>();
				
				foreach ( XmlElement upgradeNode in prefabNode.SelectNodes( "reqUpgrade" ) )
				{
					upgradeReqs.Add(upgradeNode.GetAttribute( "ID" ));
				}

				cardDef.AddSpawnableObject(prefabID, upgradeReqs);
			}
		}
		
		#endregion
	}
	
	public void ReadAIDefinitions(XmlElement aiDefinitions, Faction faction)
	{
		List<AIDefinition> newDefinitions = new List<AIDefinition>();
		
		foreach ( XmlElement definitionNode in aiDefinitions.SelectNodes("AIDefinition") )
		{
			string definitionID = definitionNode.GetAttribute("ID");
			
			float effort = 1.0f;
			// The explicit reset is needed because a failed float.TryParse writes 0 into effort;
			// without it, a missing or malformed attribute would give an effort of 0 instead of 1.
			if ( !float.TryParse(definitionNode.GetAttribute("effort"), NumberStyles.Float, CultureInfo.InvariantCulture, out effort) ) effort = 1.0f;
			
			List<string> skills = new List<string>();
			
			XmlElement skillsNode = definitionNode.SelectSingleNode("skills") as XmlElement;
			
			if ( skillsNode != null )
			{
				foreach ( XmlElement skillNode in skillsNode.SelectNodes("skill") )
				{
					string skillID = skillNode.GetAttribute("skillID");
					
					skills.Add(skillID);
				}
			}
			
			List<AIBuildingDefinition> buildings = new List<AIBuildingDefinition>();
			XmlElement buildingsNode = definitionNode.SelectSingleNode("buildings") as XmlElement;
			
			if ( buildingsNode != null )
			{
				foreach ( XmlElement buildingNode in buildingsNode.SelectNodes("building") )
				{
					string prefabID = buildingNode.GetAttribute("PrefabID");
					
					int priority = int.Parse(buildingNode.GetAttribute("priority"));
					int number = int.Parse(buildingNode.GetAttribute("number"));
					
					// Each building element expands into number identical entries. For example,
					// number 3 gives three entries with the same prefab and priority, and 0 or a
					// negative number gives none.
					for ( int i = 0; i < number; i++ )
					{
						buildings.Add(new AIBuildingDefinition(prefabID, priority));
					}
				}
			}

			// Defaults to 1 when the clump element is absent.
			int clump = 1;
			XmlElement clumpNode = definitionNode.SelectSingleNode("clump") as XmlElement;
			if ( clumpNode != null )
			{
				clump = int.Parse( clumpNode.GetAttribute("val") );
			}

			List<AIWaveDefinition> waves = new List<AIWaveDefinition>();
			XmlElement wavesNode = definitionNode.SelectSingleNode("waves") as XmlElement;
			if ( wavesNode != null )
			{
				foreach ( XmlElement waveNode in wavesNode.SelectNodes("wave") )
				{
					string waveID = waveNode.GetAttribute("ID");
					
					// Unlike the weapon parse, this Enum.Parse is case-sensitive, so the timeFrame
					// text must match a TimeFrame member name exactly.
					AIWaveDefinition.TimeFrame timeFrame = (AIWaveDefinition.TimeFrame)Enum.Parse(typeof(AIWaveDefinition.TimeFrame), waveNode.GetAttribute("timeFrame") );
					
					float time = float.Parse( waveNode.GetAttribute("time"), CultureInfo.InvariantCulture );

					// Only RELATIVE waves read a dependency attribute; every other time frame gets
					// the literal "none".
					string dependency = "none";
					if ( timeFrame == AIWaveDefinition.TimeFrame.RELATIVE )
					{
						dependency = waveNode.GetAttribute("dependency");
					}

					List<SkirmishUnitDefinition> units = new List<SkirmishUnitDefinition>();

					foreach ( XmlElement unitNode in waveNode.SelectNodes("unit") )
					{
						string cardID = unitNode.GetAttribute("card");
						bool intervalSpawn = bool.Parse( unitNode.GetAttribute("intervalSpawnTime") );
						bool randomLane = bool.Parse( unitNode.GetAttribute("randomLane") );
						float spawnTime = float.Parse( unitNode.GetAttribute("spawnTime"), CultureInfo.InvariantCulture );

						// The random spawn time is chosen once at parse time, uniformly between 0
						// and the given spawnTime. For example, spawnTime 10 could become 3.7, and
						// that value stays fixed until the XML is parsed again.
						if ( intervalSpawn )
						{
							spawnTime = UnityEngine.Random.Range(0.0f, spawnTime);
						}

						int lane = 0;
						if ( randomLane )
						{
							// The integer overload of Random.Range excludes the upper bound, so a
							// random lane is 0 to 4; this is also fixed at parse time.
							lane = UnityEngine.Random.Range(0, 5);
						}
						else
						{
							lane = int.Parse( unitNode.GetAttribute("lane") );
						}

						List<string> upgradeIDs = new List<string>();
						foreach ( XmlElement upgradeNode in unitNode.SelectNodes("cardUpgrade") )
						{
							upgradeIDs.Add(upgradeNode.GetAttribute("ID"));
						}

						units.Add(new SkirmishUnitDefinition(cardID, upgradeIDs, spawnTime, lane));
					}

					waves.Add(new AIWaveDefinition(waveID, timeFrame, time, dependency, units));
				}
			}
			
			AIDefinition newDefinition = new AIDefinition(definitionID, skills, buildings, effort, waves, clump);
			newDefinitions.Add(newDefinition);
		}
		
		faction.AddAIDefinitions( newDefinitions );
	}

	/// <summary>
	/// Scans the loaded factions and returns the first whose ServerID matches, in dictionary
	/// enumeration order, or null when none match.
	/// </summary>
	public Faction GetFavtionFromServerID( int serverID )
	{
		foreach ( Faction faction in m_factions.Values )
		{
			if ( faction.ServerID == serverID )
			{
				return faction;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Counts every stored faction, derived ones included; GetFactionTemplate accepts positions
	/// from 0 up to one less than this.
	/// </summary>
	public int GetFactionNo(){
		return m_factions.Count;
	}

	/// <summary>
	/// Returns the stored faction at position pos in Dictionary enumeration order, or null when pos
	/// is negative or not less than the count. The .NET contract leaves that order unspecified, and
	/// the returned object is the stored instance, not a copy.
	/// </summary>
	public Faction GetFactionTemplate(int pos){
		int addCheck = 0;
		foreach ( Faction faction in m_factions.Values )
		{
			if (pos == addCheck)
			{
				return faction;
			}
			addCheck ++;
		}
		return null;
	}
	#endregion
}
