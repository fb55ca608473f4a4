/*
 * Drives the campaign screen, building a button per unlocked time entry and per level of the
 * selected time entry through InterfaceCampaign, and keeping the single-player profile's current
 * time entry and level in step with the selection. Awake registers the singleton and finds the
 * interface object. Start then builds the time entry buttons and checks the profile's current one.
 * SelectTimeEntry rebuilds the level buttons and checks the current level, and SelectLevel records
 * a level and shows its description. Both button dictionaries are keyed by entry or level ID and
 * are rebuilt from scratch, destroying the old button objects, each time they are recreated.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerCampaign : MonoBehaviour
{
    private CampaignInputListener listener;

    #region Ditionaries

    /// <summary>
    /// Null until CreateTimeEntries runs in Start, so ClickTimeEntry must not be called before
    /// then.
    /// </summary>
    Dictionary<string, TimeEntryButton> m_timeEntryButtons; // Holds all the time entries
    /// <summary>
    /// Null until the first SelectTimeEntry call; that null state also forces the first
    /// SelectTimeEntry to build the levels.
    /// </summary>
    Dictionary<string, LevelButton> m_levelButtons; // Holds all the level buttons

    #endregion

    #region Vars

    // Camera
    public CameraMap cameraCampaign;

    #endregion

    #region Accessors

    // Access to interfaceController
    public InterfaceCampaign interfaceCampaign
    {
        get;
        private set;
    }

    /// <summary>
    /// Only takes effect when Versions.finalBuild is false; it then shows locked time entries as
    /// well.
    /// </summary>
    public static bool UNLOCK_ALL_MISSIONS = false;

    #endregion

    #region Singleton
    private static ControllerCampaign m_instance = null;
    public static ControllerCampaign Instance
    {
        get { return m_instance; }
    }
    #endregion

    private void Awake()
    {
        // Without a Game instance the controller stays unregistered, and Start would then fail on
        // Game.Instance.
        if (Game.Instance == null)
            return;

        // A second copy destroys its whole GameObject, so the first registered controller stays
        // the Instance.
        if (m_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        // Find the interface controller
        GameObject temp = GameObject.Find("CampaignInterface");
        if (temp != null)
            interfaceCampaign = temp.GetComponent<InterfaceCampaign>();
        else
            Debug.LogError("Could not locate campaign interface!");

        m_instance = this;
    }

    /// <summary>
    /// Start runs after every Awake, so interfaceCampaign is already set when the buttons are
    /// built. Checking the profile's current time entry warns instead of failing if that entry was
    /// locked and got no button.
    /// </summary>
    private void Start ()
	{
        // Create the listener
        listener = new CampaignInputListener();

        // Create Time Entries
        CreateTimeEntries();

        // Start with the current time entry
        ClickTimeEntry(Game.Instance.singlePlayerProfile.currentTimeEntry.ID);
    }

    void CreateTimeEntries()
    {
        // Old buttons are destroyed before the dictionary is replaced, so repeated calls leave no
        // orphaned button objects behind.
        if (m_timeEntryButtons != null)
        {
            foreach (var t in m_timeEntryButtons.Values)
            {
                GameObject.Destroy(t.gameObject);
            }
        }
        
        // Create a new dictionary
        m_timeEntryButtons = new Dictionary<string, TimeEntryButton>();

        List<TimeEntry> timeEntries = Game.Instance.singlePlayerProfile.faction.timeEntries;
        for (int i = 0; i < timeEntries.Count; i++)
        {
            // The index i counts positions in the full list, so skipped locked entries leave gaps
            // in the indices passed to the interface. Repeated IDs would make Dictionary.Add
            // throw.
            if (timeEntries[i].bUnlocked || (!Versions.finalBuild && UNLOCK_ALL_MISSIONS) )
            {
                m_timeEntryButtons.Add(timeEntries[i].ID, interfaceCampaign.AddButtonTimeEntry(timeEntries[i],i));
            }
        }

        if (interfaceCampaign.atlasLoader != null)
        {
            interfaceCampaign.atlasLoader.OnChangeFaction();
        }
    }

    void CreateLevels()
    {
        if (m_levelButtons != null)
        {
            foreach (var t in m_levelButtons.Values)
            {
                GameObject.Destroy(t.gameObject);
            }
        }
        
        // Create a new dictionary
        m_levelButtons = new Dictionary<string, LevelButton>();

        List<Level> levels = Game.Instance.singlePlayerProfile.faction.GetCurrentTimeEntry().levels;
        for (int i = 0; i < levels.Count; i++)
        {
            // The level position is scaled by the map size and shifted by half of it, so 0 maps to
            // one edge of the map and 1 to the other. For example, with a scale of 1000, pos.x
            // 0.25 gives 250 - 500 = -250. z is -1 for every level button.
            m_levelButtons.Add(levels[i].ID, interfaceCampaign.AddButtonLevel(levels[i], new Vector3(levels[i].pos.x * interfaceCampaign.map.transform.localScale.x - interfaceCampaign.map.transform.localScale.x * 0.5f, levels[i].pos.y * interfaceCampaign.map.transform.localScale.y - interfaceCampaign.map.transform.localScale.y * 0.5f, -1f) ) );
        }

        if ( interfaceCampaign.atlasLoader != null )
        {
            interfaceCampaign.atlasLoader.OnChangeFaction( );
        }
    }
	
	private void Update ()
	{
	
	}

    /// <summary>
    /// Clears the static instance only if this object owns it, so a destroyed duplicate cannot
    /// unregister the live controller.
    /// </summary>
    private void OnDestroy()
    {
        if (listener != null)
            listener.Detach();

        if (m_instance == this)
            m_instance = null;
    }

    public void LoadLevel()
    {

    }

    public void UpdateLevelButtons()
    {
        
    }

    /// <summary>
    /// Marks the button's UICheckbox as checked. An ID that has no button, such as a locked entry,
    /// only logs a warning.
    /// </summary>
    public void ClickTimeEntry(string t)
    {
        if (m_timeEntryButtons.ContainsKey(t))
        {
            UICheckbox c = m_timeEntryButtons[t].gameObject.GetComponent<UICheckbox>();
            c.isChecked = true;
        }
        else
        {
            DebugOut.LogWarning("Time Entry " + t + " not found");
        }
    }

    /// <summary>
    /// Same lookup as ClickTimeEntry, but on the level buttons. It throws if called before
    /// CreateLevels has built the dictionary.
    /// </summary>
    public void ClickLevelButton(string l)
    {
        if (m_levelButtons.ContainsKey(l))
        {
            UICheckbox c = m_levelButtons[l].gameObject.GetComponent<UICheckbox>();
            c.isChecked = true;
        }
        else
        {
            DebugOut.LogWarning("Level " + l + " not found");
        }
    }

    /// <summary>
    /// Called when a time entry buttons is click
    /// </summary>
    public void SelectTimeEntry(TimeEntry t)
    {
		// Only do this if we are changing time entries
        if (Game.Instance.singlePlayerProfile.currentTimeEntry != t || m_levelButtons == null)
        {
            // Reselecting the current entry is ignored once the levels exist. Otherwise the
            // profile's entry is set before CreateLevels, because CreateLevels reads the levels
            // from the faction's current time entry.
            Game.Instance.singlePlayerProfile.faction.SetCurrentTimeEntry(t.ID);

            CreateLevels();

            // The camera only moves when the profile already has a current level.
            if (Game.Instance.singlePlayerProfile.currentLevel != null)
            {
                ClickLevelButton(Game.Instance.singlePlayerProfile.currentLevel.ID);

                // Move the map camera
                interfaceCampaign.MoveMapCameraTo(t);
            }
        }
    }

    /// <summary>
    /// Called when a new level is selected
    /// </summary>
    public void SelectLevel(Level l)
    {
		// Sets the current level on the faction's current time entry, so the level is expected to
		// belong to the entry selected last.
		Game.Instance.singlePlayerProfile.faction.GetCurrentTimeEntry().SetCurrentLevel(l.ID);

        // Display the level details
        interfaceCampaign.SetMissionDescription(l);
    }


    #region Input Handlers
    /// <summary>
    /// Implementation of the input handler for the campaign screen.
    /// </summary>
    private class CampaignInputListener : InputHandlers.InputListener
    {
        public override void ClickHandler(object sender, InputHandlers.InputData data)
        {

        }

        public override void DragHandler(object sender, InputHandlers.InputData data)
        {

        }

        public override void DragLayerHandler(object sender, InputHandlers.InputData data)
        {
        }
    }
    #endregion
}
