using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using UnityEngine;

/// <summary>
/// The root of the running game. Lives in the boot scene scene_void for the whole run: holds the player's
/// profiles (through the FileController), knows the current scene and loads every scene through
/// ControllerLoadScreen, starting with the main menu.
/// </summary>
public class Game : MonoBehaviour
{
    // Sent as int over the network (NetworkController.LoadLevel): keep the order. The level names are
    // the names in lower case.
    public enum Scene
    {
        SCENES_NO,
        SCENE_VOID,
        SCENE_MAIN_MENU,
        SCENE_MULTIPLAYER_MENUS,
        SCENE_BATTLEFIELD,
        SCENE_CAMPAIGN,
        SCENE_SKILL_TREE,
    }

    // Height in pixels the interface is laid out for.
    private const float INTERFACE_HEIGHT = 768.0f;

    // Separators of the DLC list the server sends.
    private static readonly char[] DLC_SEPARATORS = new char[] { '|' };

    private static Game m_instance;
    private static XPBooster m_xpBooster;
    /// <summary>
    /// Empty until the server's list arrives or something is bought here.
    /// </summary>
    private static List<string> m_dlcAquired = new List<string>();

    #region Inspector variables
    public bool AMAZON_VERSION = false;
    #endregion

    private FileController m_fileController;
    private CreditsData m_credits;
    private bool m_bSinglePlayer = true;
    private bool m_bPendingReload = false;

    #region Statics
    public static Game Instance
    {
        get { return m_instance; }
    }

    public static Game JustInstance
    {
        get { return m_instance; }
    }

    public static XPBooster XPBOOSTER
    {
        get
        {
            // Searched again on each call until one is found. A destroyed booster compares equal
            // to null, so it is searched for again.
            if (m_xpBooster == null)
            {
                m_xpBooster = (XPBooster)FindObjectOfType(typeof(XPBooster));
            }
            return m_xpBooster;
        }
    }

    // The DLC the player owns: what the server says was bought, and what was bought here since.
    public static ReadOnlyCollection<string> DLC_AQUIRED
    {
        // A read-only view. The list changes only through AquireDLC.
        get { return m_dlcAquired.AsReadOnly(); }
    }

    public static bool EVERYPLAY_AVAILABLE { get; private set; }

    // bFromServer: DLC is the server's whole list of the player's DLC ('|' separated), which replaces ours.
    // Otherwise DLC is one item just bought, added here and sent to the server (unless bLocalOnly), whose
    // answer is its updated list.
    public static void AquireDLC(string DLC, bool bFromServer, bool bLocalOnly)
    {
        // A snapshot, used to tell whether the list changed.
        string before = string.Join("|", m_dlcAquired.ToArray());
        if (bFromServer)
        {
            m_dlcAquired.Clear();
            // Example: ` "a| b||c"` trims to `a| b||c`, and splitting gives "a", "b", "c". An
            // empty list clears every DLC.
            foreach (string item in DLC.Trim(' ', '"').Split(DLC_SEPARATORS, StringSplitOptions.RemoveEmptyEntries))
            {
                m_dlcAquired.Add(item.Trim());
            }
            DebugOut.Log("DLC owned: " + string.Join(", ", m_dlcAquired.ToArray()));
        }
        else
        {
            // Buying an owned item again adds no duplicate and triggers no reload.
            if (!m_dlcAquired.Contains(DLC))
            {
                m_dlcAquired.Add(DLC);
            }
            DebugOut.Log("DLC acquired: " + DLC);

            // With bLocalOnly or no ServerComms, the item is recorded only here.
            if (!bLocalOnly && NetworkController.SERVERCOMMS != null)
            {
                NetworkController.SERVERCOMMS.AddDLC(DLC);
            }
        }

        // Saves read before the list changed lack the skills of the DLC it gained (a profile finds only the skills
        // the list unlocks): read them again in the menus, as FactionManager does for a factions file that comes late.
        if (m_instance != null && string.Join("|", m_dlcAquired.ToArray()) != before)
        {
            // Update is called at once, so in a menu the reload happens now. Elsewhere it waits
            // for a later frame in a menu. The comparison depends on order, so a server list in a
            // new order also reloads.
            m_instance.m_bPendingReload = true;
            m_instance.Update();
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Names the target scene as soon as its load starts, not when the load finishes.
    /// </summary>
    public Scene currentScene { get; private set; }

    public bool RaidMode { get; private set; }

    // Whether the player is playing the single player campaign (else multiplayer or raid mode).
    public bool isSinglePlayer
    {
        get { return m_bSinglePlayer; }
    }

    public FileController fileController
    {
        get { return m_fileController; }
    }

    public PlayerData singlePlayerProfile
    {
        get { return m_fileController.currentProfile; }
    }

    public MultiplayerPlayerData multiPlayerProfile
    {
        get { return m_fileController.currentMultiplayerProfile; }
    }

    public PlayerData activePlayerProfile
    {
        get
        {
            if (isSinglePlayer)
            {
                return singlePlayerProfile;
            }
            return multiPlayerProfile;
        }
    }

    /// <summary>
    /// Loaded on first use and kept. If loading throws, it is tried again on the next use.
    /// </summary>
    public CreditsData credits
    {
        get
        {
            if (m_credits == null)
            {
                m_credits = LoadCredits();
            }
            return m_credits;
        }
    }

    public float aspectRatio
    {
        // Example: 1920 by 1080 gives about 1.78.
        get { return (float)Screen.width / Screen.height; }
    }

    // Screen pixels per interface pixel.
    public float resolutionScale
    {
        // Example: a 1536 pixel high screen gives 2.0, and a 768 pixel one gives 1.0.
        get { return Screen.height / INTERFACE_HEIGHT; }
    }
    #endregion

    #region MonoBehaviour methods
    private void Awake()
    {
        if (m_instance != null)
        {
            // Reloading the boot scene keeps the first Game, with its profiles.
            DestroyImmediate(gameObject);
            return;
        }

        m_instance = this;
        DontDestroyOnLoad(gameObject);

        currentScene = Scene.SCENE_VOID;
        m_fileController = new FileController();
        // Checked once, for the whole run.
        EVERYPLAY_AVAILABLE = Everyplay.SharedInstance.IsSupported() && Everyplay.SharedInstance.IsRecordingSupported();
    }

    private void Start()
    {
        StartCoroutine(StartGame());
    }

    private void Update()
    {
        // InitPlayerData rebuilds every profile, so the reload waits for a menu scene, where no
        // mission is using them.
        if (m_bPendingReload && (currentScene == Scene.SCENE_MAIN_MENU || currentScene == Scene.SCENE_MULTIPLAYER_MENUS))
        {
            m_fileController.InitPlayerData();
            m_bPendingReload = false;
        }
    }
    #endregion

    #region Public methods
    public void SetRaidMode(bool raidMode)
    {
        RaidMode = raidMode;
    }

    public void LoadScene(Scene scene)
    {
        // An ignored request is not queued, and currentScene stays unchanged.
        if (ControllerLoadScreen.Instance.LoadingLevel)
        {
            DebugOut.LogWarning("Asked to load " + scene + " while a level is loading - ignored");
            return;
        }

        DebugOut.Log("Loading scene " + scene);
        currentScene = scene;

        // SCENE_VOID and SCENES_NO leave the mode as it was.
        switch (scene)
        {
            case Scene.SCENE_MAIN_MENU:
            case Scene.SCENE_CAMPAIGN:
                m_bSinglePlayer = true;
                break;
            case Scene.SCENE_MULTIPLAYER_MENUS:
                m_bSinglePlayer = false;
                break;
            case Scene.SCENE_SKILL_TREE:
                m_bSinglePlayer = !ControllerSkills.MULTIPLAYER_SKILL_TREE;
                break;
            case Scene.SCENE_BATTLEFIELD:
                // The battlefield counts as single player only outside raid mode and outside a
                // network game.
                m_bSinglePlayer = !RaidMode && !NetworkController.Instance.InMultiplayerGame();
                break;
        }

        ControllerLoadScreen.Instance.ActivateLoadingProcess();
    }
    #endregion

    #region Private methods
    // Waits a frame so that every object of the boot scene has started (NetworkController makes ServerComms
    // in its Start), reads the saves, logs in with the stored account (which fetches the server's settings
    // and text versions), starts the online services (invites, the Facebook name), then opens the main menu.
    private IEnumerator StartGame()
    {
        yield return null;

        // The saves are read before Login, because reading the preferences hands ServerComms the
        // stored account.
        m_fileController.InitPlayerData();
        NetworkController.SERVERCOMMS.Login();
        OnlineServices.Instance.Init(null);
        LoadScene(Scene.SCENE_MAIN_MENU);
    }

    // The text asset Resources/Credits:
    //   <credits>
    //     <section title="Programming">
    //       <name>A. Name</name>
    //     </section>
    //   </credits>
    private CreditsData LoadCredits()
    {
        List<CreditsSection> sections = new List<CreditsSection>();

        TextAsset textAsset = Resources.Load("Credits") as TextAsset;
        if (textAsset == null)
        {
            DebugOut.LogError("Credits text asset not found");
            return new CreditsData(sections);
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        // The byte order mark is removed, since LoadXml would reject it.
        xmlDoc.LoadXml(FileTools.GetTextWithoutBOM(textAsset));

        // Only section elements directly under the root count, and only name elements directly
        // under each section. A missing title gives an empty string.
        foreach (XmlElement sectionElement in xmlDoc.DocumentElement.SelectNodes("section"))
        {
            List<string> names = new List<string>();
            foreach (XmlElement nameElement in sectionElement.SelectNodes("name"))
            {
                names.Add(nameElement.InnerText);
            }
            sections.Add(new CreditsSection(sectionElement.GetAttribute("title"), names));
        }

        return new CreditsData(sections);
    }
    #endregion
}
