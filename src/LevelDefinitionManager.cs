/*
 * Loads level definitions from XML text assets into an ordered list and keeps one of them as the
 * current level. A single instance survives scene loads; any later copy destroys its own
 * GameObject in Awake. Start clears the list and parses each asset in array order, appending one
 * LevelDefinition per level element. The first definition parsed becomes current. Callers then
 * move through the list by index or by cycling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class LevelDefinition
{
	public LevelDefinition(string interfaceName, string mapTextureName, string levelEnumString, string environment )
	{
		// Stores the translated text from StringDB, not the key, so InterfaceName is already
		// localised when it is read.
		InterfaceName = StringDB.Get ( interfaceName );
		MapScreenTextureName = mapTextureName;
		// Case-insensitive parse; a levelName that matches no Game.Scene name makes Enum.Parse
		// throw, so the whole asset stops loading there.
		LevelEnum = (Game.Scene) Enum.Parse ( typeof ( Game.Scene ), levelEnumString, true );
		Environment = environment;
	}
	
	public string 		InterfaceName { get; private set; }
	public string 		MapScreenTextureName { get; private set; }
	public Game.Scene 	LevelEnum { get; private set; }
	public string 		Environment { get; private set; }
}

public class LevelDefinitionManager : MonoBehaviour 
{
	public TextAsset[] 	textFiles;
	
    // singleton
	public static LevelDefinitionManager Instance { get; private set; }

	public LevelDefinition CurrentLevel { get; private set; }

	private List<LevelDefinition> m_levels = new List<LevelDefinition>();
	
	private void Awake ()
	{
        // singleton
        if (Instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        DontDestroyOnLoad(this);
        Instance = this;
        // singleton
    }
    
	private void Start()
	{
		m_levels.Clear();
		foreach (var file in textFiles)
		{
			ParseFromTextAsset ( file );	
		}
		
	}
	
	/// <summary>
	/// Advances to the next definition and wraps at the end. Example: with 3 levels and the current
	/// one at index 2, the result is index 0. Matching is by reference, so null is returned when
	/// CurrentLevel is not in the list, such as before any level has loaded.
	/// </summary>
	public LevelDefinition CycleLevel()
	{
		for ( int i = 0; i < m_levels.Count; ++i )
		{
			if ( m_levels[i] == CurrentLevel )
			{
				CurrentLevel = m_levels[(i+1) % m_levels.Count];
				return CurrentLevel;
			}
		}		
		return null;
	}
	
	public int CurrentLevelIndex()
	{
		for ( int i = 0; i < m_levels.Count; ++i )
		{
			if ( m_levels[i] == CurrentLevel )
			{
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// ID must be a valid list index from 0 to Count - 1.
	/// </summary>
	public void SetCurrentLevelFromID ( int ID )
	{
		DebugOut.Assert ( ID < m_levels.Count   );
		CurrentLevel = m_levels[ID];
	}
	
	
	private void ParseFromTextAsset ( TextAsset asset )
	{
		int addedLevelDefinitions = 0;
		XmlDocument xml = new XmlDocument();
		xml.LoadXml(FileTools.GetTextWithoutBOM(asset));
        XmlElement levelsConfigFile = xml.DocumentElement;

        // Expects a root element whose level children each have a levelDetails child; absent
        // attributes come back from GetAttribute as empty strings.
        foreach (XmlElement loadoutElement in levelsConfigFile.SelectNodes("level"))
		{
            XmlElement loadouts = loadoutElement.SelectSingleNode("levelDetails") as XmlElement;
            string interfaceName = loadouts.GetAttribute("interfaceName");
            string textureName = loadouts.GetAttribute("textureName");
            string levelName = loadouts.GetAttribute("levelName");
			string environment = loadouts.GetAttribute("environment");
			
			LevelDefinition def = new LevelDefinition ( interfaceName, textureName, levelName, environment );
			m_levels.Add ( def );	
			// Only the first definition across all assets becomes current, because later ones find
			// CurrentLevel already set.
			if ( CurrentLevel == null )
			{
				CurrentLevel = def;
			}
			DebugOut.Log ( "Loaded level definition " + def.InterfaceName );
			++addedLevelDefinitions;
			
		}
		
		DebugOut.Log ( string.Format ( "{0} level definitions loaded from {1}", addedLevelDefinitions, asset.name ) );
	}
}
