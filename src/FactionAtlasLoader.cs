/*
 * Swaps NGUI atlases, label colours, label and sprite offsets and faction-only objects to match
 * the current faction, read from FactionManager or the single-player profile. OnChangeFaction
 * drives each pass: it first loads the textures of atlases for this faction or for no faction and
 * unloads other factions' textures. It then groups the configured atlases by the name they replace
 * and retargets each sprite whose atlas belongs to a group. m_atlasReplacements is rebuilt on
 * every faction change and read only by CheckCandidateAtlasAndReplace.
 */
using UnityEngine;
using System.Collections.Generic;

public class FactionAtlasLoader : MonoBehaviour
{
	/// <summary>
	/// Each entry pairs an atlas prefab with the faction it serves; an empty faction ID marks an
	/// atlas shared by every faction.
	/// </summary>
	public FactionAtlasLoader.FactionAtlas[] m_atlantes;
	public FactionAtlasLoader.FactionLabels[] m_labelColours;
    public GameObject[] m_factionSpecificObjects;
	public GameObject m_rootNGUIObj;

    /// <summary>
    /// One entry per distinct m_atlasNameToReplace, rebuilt by BuildAtlasReplacementList.
    /// </summary>
    List<FactionAtlasReplacement> m_atlasReplacements = new List<FactionAtlasReplacement>();

    /// <summary>
    /// When true, texture loading and unloading are skipped, and only sprites under m_rootNGUIObj
    /// are retargeted instead of every loaded UISprite.
    /// </summary>
    static bool DO_EDITOR_LOADING = false;

    void Start()
    {
        OnChangeFaction();
    }

    /// <summary>
    /// Groups m_atlantes by m_atlasNameToReplace, scanning the whole array once per new name. Every
    /// prefab name in a group becomes a potential name, so a sprite already on any variant can be
    /// switched again later. The target is the last entry in array order that matches the faction
    /// or has no faction ID. For entries A (faction X), B (faction Y) and C (empty) with faction X,
    /// the target is C. A group with no match keeps a null target and is ignored when replacing.
    /// </summary>
    void BuildAtlasReplacementList(string factionID)
    {
        m_atlasReplacements.Clear();

        List<string> replacedNames = new List<string>();
        for(int i = 0; i < m_atlantes.Length; i++)
        {
            if (!replacedNames.Contains(m_atlantes[i].m_atlasNameToReplace))
            {
                FactionAtlasReplacement replacement = new FactionAtlasReplacement();
                replacedNames.Add(m_atlantes[i].m_atlasNameToReplace);

                for (int j = 0; j < m_atlantes.Length; j++)
                {
                    if (m_atlantes[j].m_atlasNameToReplace == m_atlantes[i].m_atlasNameToReplace)
                    {
                        replacement.m_potentialAtlasNames.Add(m_atlantes[j].m_atlasPrefab.name);
                        if (m_atlantes[j].m_forFactionID == factionID || string.IsNullOrEmpty(m_atlantes[j].m_forFactionID))
                        {
                            replacement.m_atlasToReplaceWith = m_atlantes[j].m_atlasPrefab;
                        }
                    }
                }

                m_atlasReplacements.Add(replacement);
            }
        }
    }

    /// <summary>
    /// Prefers the FactionManager's current faction, then the single-player profile's faction. If
    /// there is no FactionManager, or neither source applies, the fixed default ID is returned.
    /// </summary>
    string GetCurrentFactionID()
    {
        string factionID = "DarkAngels";

        if (FactionManager.Instance == null)
            return factionID;

        if (FactionManager.Instance.CurrentFaction != null)
        {
            factionID = FactionManager.Instance.CurrentFaction.FactionID;
        }
        else if (Game.Instance.singlePlayerProfile != null)
        {
            factionID = Game.Instance.singlePlayerProfile.faction.FactionID;
        }

        return factionID;
    }

    /// <summary>
    /// Releases every atlas texture except those flagged never to unload, whatever faction they
    /// serve.
    /// </summary>
    public void UnloadAll()
    {
        if (m_atlantes != null)
        {
            foreach (FactionAtlasLoader.FactionAtlas atlas in m_atlantes)
            {
                if (!atlas.m_bNeverUnloadThisAtlas)
                {
                    UnloadPerScreenAtlas(atlas);
                }
            }
        }
    }

    /// <summary>
    /// An atlas for another faction is unloaded, and one for this faction or for no faction is
    /// loaded. A never-unload atlas for another faction falls through both branches and is left as
    /// it is.
    /// </summary>
    public void UnloadOldAndLoadNewAtlases(string factionID)
    {
        if (m_atlantes != null)
        {
            foreach (FactionAtlasLoader.FactionAtlas atlas in m_atlantes)
            {
                if (!atlas.m_bNeverUnloadThisAtlas && factionID != atlas.m_forFactionID && !string.IsNullOrEmpty(atlas.m_forFactionID))
                {
                    UnloadPerScreenAtlas(atlas);
                }
                else if (factionID == atlas.m_forFactionID || string.IsNullOrEmpty(atlas.m_forFactionID))
                {
                    LoadPerScreenAtlas(atlas);
                }
            }
        }
    }

    /// <summary>
    /// Returns white when no entry matches; if several entries share the ID, the last one wins.
    /// </summary>
    public Color GetLabelColourForFaction(string factionId)
    {
        Color colourToReturn = Color.white;
        foreach (FactionAtlasLoader.FactionLabels label in m_labelColours)
        {
            if (label.m_forFactionID == factionId)
            {
                colourToReturn = label.m_labelColour;
            }
        }
        return colourToReturn;
    }
	
	public void OnChangeFaction()
    {
        string factionID = GetCurrentFactionID(); 

        // Textures are loaded before any sprite is retargeted, so the chosen atlases already have
        // their textures when sprites switch to them.
        UnloadOldAndLoadNewAtlases(factionID);
        BuildAtlasReplacementList(factionID);

        if (m_atlantes != null && m_rootNGUIObj != null)
        {
            UISprite[] sprites;

            if (DO_EDITOR_LOADING)
            {
                sprites = m_rootNGUIObj.GetComponentsInChildren<UISprite>(true);
            }
            else
            {
                // FindObjectsOfTypeAll also returns inactive sprites and ones outside
                // m_rootNGUIObj, so screens not under the root are themed too.
                sprites = Resources.FindObjectsOfTypeAll(typeof(UISprite)) as UISprite[];
            }
                     


            foreach (UISprite candidate in sprites)
            {
                CheckCandidateAtlasAndReplace(candidate, factionID);
            }

            Color labelColour = GetLabelColourForFaction(factionID);
            UILabel[] labels = m_rootNGUIObj.GetComponentsInChildren<UILabel>(true);
            foreach (UILabel label in labels)
            {
                if (label.m_bUseThemeColouring)
                {
                    label.color = labelColour;
                }

                // Offsets are added to positionNoThemeOffset rather than the current position, so
                // repeated faction changes don't accumulate. Base (10, 20) with offset (0, -5)
                // gives (10, 15), and a faction with no entry restores (10, 20); z is kept.
                if (label.m_themePositionOffsets != null)
                {
                    if (label.m_themePositionOffsets.ContainsKey(factionID))
                    {
                        Vector2 themeOffset = label.m_themePositionOffsets[factionID];
                        Vector2 origPos = label.positionNoThemeOffset;

                        label.transform.localPosition = new Vector3(origPos.x + themeOffset.x,
                                                                    origPos.y + themeOffset.y,
                                                                    label.transform.localPosition.z);
                    }
                    else
                    {
                        Vector2 origPos = label.positionNoThemeOffset;
                        label.transform.localPosition = new Vector3(origPos.x,
                                                                    origPos.y,
                                                                    label.transform.localPosition.z);
                    }
                }
            }

            MenuButton2[] menuButtons = m_rootNGUIObj.GetComponentsInChildren<MenuButton2>(true);
            foreach (MenuButton2 but in menuButtons)
            {
                // A button takes the theme colour unless its child label opts out, and a button
                // with no label found is themed.
                bool usesThemeColouring = true;
                UILabel label = but.GetComponentInChildren<UILabel>();
                if (label != null)
                {
                    usesThemeColouring = label.m_bUseThemeColouring;
                }

                if (usesThemeColouring)
                {
                    but.normalLabelColour = labelColour;
                    but.SyncChildren();
                }
            }

            UIStretch[] stretches = m_rootNGUIObj.GetComponentsInChildren<UIStretch>(true);
            foreach (UIStretch stretch in stretches)
            {
                stretch.currentTheme = factionID;
            }
        }

        if (m_factionSpecificObjects != null)
        {
            foreach (GameObject gO in m_factionSpecificObjects)
            {
                // Matching is by substring of the object name, so an object is shown for every
                // faction ID its name contains.
                if(gO.name.Contains(factionID))
                {
                    gO.SetActive(true);
                }
                else
                {
                    gO.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Uses the first group whose potential names include the sprite's current atlas name and that
    /// has a target, then returns, so at most one replacement applies. Sprites with no atlas, or
    /// whose atlas is in no group, are untouched. Offsets follow the same base-plus-offset rule as
    /// labels.
    /// </summary>
    void CheckCandidateAtlasAndReplace(UISprite candidate, string factionId)
    {
        if (candidate.atlas == null)
            return;

        foreach (FactionAtlasReplacement replacement in m_atlasReplacements)
        {
            if (replacement.m_potentialAtlasNames.Contains(candidate.atlas.name) && replacement.m_atlasToReplaceWith != null)
            {
                candidate.atlas = replacement.m_atlasToReplaceWith;

                if (candidate.m_themePositionOffsets != null)
                {
                    if (candidate.m_themePositionOffsets.ContainsKey(factionId))
                    {
                        Vector2 themeOffset = candidate.m_themePositionOffsets[factionId];
                        Vector2 origPos = candidate.positionNoThemeOffset;

                        candidate.transform.localPosition = new Vector3(origPos.x + themeOffset.x,
                                                                        origPos.y + themeOffset.y,
                                                                        candidate.transform.localPosition.z);
                    }
                    else
                    {
                        Vector2 origPos = candidate.positionNoThemeOffset;
                        candidate.transform.localPosition = new Vector3(origPos.x,
                                                                        origPos.y,
                                                                        candidate.transform.localPosition.z);
                    }
                }

                if (candidate.m_pixelPerfectReTheme)
                {
                    candidate.MakePixelPerfect();
                }

                return;
            }
        }
    }

    /// <summary>
    /// Does nothing if the prefab's material already has a texture. A shared atlas loads from
    /// Atlases/&lt;texture name&gt;; if that fails, it tries Atlases/&lt;derived faction
    /// ID&gt;/&lt;texture name&gt; for each faction template in order and keeps the first hit. A
    /// faction atlas loads from Atlases/&lt;faction ID&gt;/&lt;texture name&gt;. The texture is set
    /// on the prefab's material, so every sprite using that atlas sees it.
    /// </summary>
    void LoadPerScreenAtlas(FactionAtlas master)
    {
        if (master.m_atlasPrefab.name.Contains("AtlasSkill"))
        {
            DebugOut.Log("");
        }

        if (DO_EDITOR_LOADING)
        {
            return;
        }

        if (master.m_atlasPrefab.spriteMaterial.mainTexture == null)
        {
            string resourcePath = "Atlases/";
            if (string.IsNullOrEmpty(master.m_forFactionID))
            {
                resourcePath += master.m_atlasTextureName;
                master.m_atlasTexture = Resources.Load(resourcePath, typeof(Texture)) as Texture;

                // Sometimes we have to use the factions derived faction 
                if (master.m_atlasTexture == null && FactionManager.Instance != null)
                {
                    for (int i = 0; i < FactionManager.Instance.GetFactionNo(); i++)
                    {
                        Faction candidate = FactionManager.Instance.GetFactionTemplate(i);

                        resourcePath = "Atlases/" + candidate.DerivedFactionID + "/" + master.m_atlasTextureName;
                        master.m_atlasTexture = Resources.Load(resourcePath, typeof(Texture)) as Texture;

                        if (master.m_atlasTexture != null)
                            break;
                    }
                }
            }
            else
            {
                resourcePath += (master.m_forFactionID + "/" + master.m_atlasTextureName);
                master.m_atlasTexture = Resources.Load(resourcePath, typeof(Texture)) as Texture;
            }

            if (master.m_atlasTexture != null)
            {
                DebugOut.Log(string.Format("Loading {0} for {1}", master.m_atlasTextureName, master.m_atlasPrefab.name));
                master.m_atlasPrefab.spriteMaterial.mainTexture = master.m_atlasTexture;
            }
        }
    }

    void UnloadPerScreenAtlas(FactionAtlas master)
    {
        if (master.m_atlasPrefab.name.Contains("AtlasSkill"))
        {
            DebugOut.Log("");
        }

        if (DO_EDITOR_LOADING)
        {
            return;
        }

        // Clearing both the material texture and the cached reference lets the next
        // LoadPerScreenAtlas call pass its null-texture check and load the texture again.
        if (master != null && master.m_atlasPrefab.spriteMaterial.mainTexture != null)
        {
            Resources.UnloadAsset(master.m_atlasPrefab.spriteMaterial.mainTexture);

            master.m_atlasPrefab.spriteMaterial.mainTexture = null;
            master.m_atlasTexture = null;

            DebugOut.Log(string.Format("Disconnecting texture for {0}", master.m_atlasPrefab.name));
        }
    }

	[System.Serializable]
    public class FactionAtlas
    {
		public UIAtlas m_atlasPrefab;

        /// <summary>
        /// Filled at runtime by LoadPerScreenAtlas and cleared on unload.
        /// </summary>
        [HideInInspector]
		public Texture m_atlasTexture;

		public string m_forFactionID;
		
		public string m_atlasTextureName;
		/// <summary>
		/// Key that groups alternative atlases; entries with equal values are variants of one slot.
		/// </summary>
		public string m_atlasNameToReplace;
		
		/// <summary>
		/// Exempts the atlas from UnloadAll and from unloading in UnloadOldAndLoadNewAtlases.
		/// </summary>
		public bool m_bNeverUnloadThisAtlas;
    }
	
	[System.Serializable]
	public class FactionLabels
	{
		public Color m_labelColour;
		public string m_forFactionID;
	}

    /// <summary>
    /// Runtime group of interchangeable atlases: the names a sprite's atlas may currently have, and
    /// the atlas to switch it to.
    /// </summary>
    class FactionAtlasReplacement
    {
        public UIAtlas m_atlasToReplaceWith;
        public List<string> m_potentialAtlasNames = new List<string>();
    }
}
