/*
 * Runs the loading screen between scenes. It shows a panel and rotating tips, loads the target
 * scene (and, for the battlefield, its environment first), and swaps the audio banks.
 * ActivateLoadingProcess starts a panel coroutine, which sets m_bLoading and marks the level as
 * loaded. CheckAllLoadsComplete then waits until that flag is set, the pending asset count reaches
 * zero and the level is loaded. In multiplayer it also waits for the remote side; in single player
 * it shows a continue button instead. OpenNewScene hides the panel and clears the flags, and
 * ActivateLevel clears LoadingLevel so a new load can start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ControllerLoadScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds of real time each tip stays on screen.
    /// </summary>
    private const float hintTime = 6.0f;

    private static ControllerLoadScreen m_instance;

    public UILabel hintTextbox;
    /// <summary>
    /// Remembers the last environment loaded, so its pack is unloaded only when a different
    /// environment is needed.
    /// </summary>
    private string m_previousEnvironmentName = string.Empty;

    public UILabel hintTextboxFast;

    public GameObject fastLoadPanelRef;

    public GameObject inputLoadPanelRef;
    public GameObject continueButton;
    public GameObject loadingLabel;
    
    private GameObject m_currentPanel;

    private bool m_bTransitioning;
    private bool m_bLoading = false;

    /// <summary>
    /// Starts true so no load counts as pending before the first ActivateLoadingProcess call.
    /// </summary>
    private bool m_levelLoadFinished = true;

    private string m_levelName;

    private AsyncOperation m_asyncLoadContent;
    private AsyncOperation m_asyncLoadEnvironment;

    /// <summary>
    /// Set to 3 per load and decremented by RemovePendingAssetRefAsyncLoad. Completion needs all
    /// three decrements.
    /// </summary>
    private int m_assetRefAsyncLoadsPending = 0;
    private bool m_remoteLoadFinished = false;
    private bool m_waitingOnRaidSave = false;

    /// <summary>
    /// Counts down real seconds until the next tip. It starts at 0, so the first Update shows a tip
    /// at once and resets the countdown to 6.
    /// </summary>
    private float m_timeToHint;
    private float m_lastRealtime;

    /// <summary>
    /// Returns null and logs an error when no loading screen has registered yet.
    /// </summary>
    public static ControllerLoadScreen Instance
    {
        get
        {
            if (m_instance != null)
            {
                return m_instance; 
            }
            else
            {
                DebugOut.LogError("ControllerLoadScreen could not be found!");
                return null;
            }                
        }
    }

    public bool LoadingLevel
    {
        get;
        private set;
    }

    public FactionAtlasLoader m_factionAtlasLoader;

    private void Awake( )
    {
        // A second copy only logs an error; the first one stays the Instance.
        if (m_instance != null) 
        {
            DebugOut.LogError("Duplicating ControllerLoadScreen!");
            return;
        }
        
        m_instance = this;

        
    }

    // Use this for initialization
    void Start()
    {
        NGUITools.SetActive(fastLoadPanelRef, false);
        NGUITools.SetActive(inputLoadPanelRef, false);
    }
    
    // Update is called once per frame
    void Update()
    {
        // This lets us count down the time to the next hint even when the game is paused.
        float t = Time.realtimeSinceStartup;
        // Uses realtimeSinceStartup rather than scaled time, so tips keep changing while timeScale
        // is 0. For example, frames at 10.0s and 10.5s subtract 0.5 from the countdown.
        m_timeToHint -= t - m_lastRealtime;
        m_lastRealtime = t;

        if (m_timeToHint <= 0f)
        {
            m_timeToHint = hintTime;
            string tip = TipManager.RandomTip;
            // Both labels get the same tip, so whichever panel is showing stays current.
            hintTextbox.text = hintTextboxFast.text = tip;
        }
    }

    /// <summary>
    /// Entry point for a scene change, reading Game.Instance.currentScene. LoadingLevel blocks
    /// overlapping calls until ActivateLevel clears it.
    /// </summary>
    public void ActivateLoadingProcess()
    {
        // Ignore repeated loading requests while the level is loading.
        if (LoadingLevel)
        {
            DebugOut.LogWarning("Trying to load a level while already loding a level - returning");
            return;
        }

        LoadingLevel = true;

        // Reset here rather than in the coroutines, so decrements that arrive while the panel
        // animates are still counted.
        m_assetRefAsyncLoadsPending = 3;

        m_levelLoadFinished = false;

        // The remote flag is only reset for multiplayer games, because only the multiplayer branch
        // of CheckAllLoadsComplete reads it.
        if (NetworkController.Instance.InMultiplayerGame( ))
        {
            m_remoteLoadFinished = false;
        }

        // Find out which scene needs loading
        m_levelName = Game.Instance.currentScene.ToString().ToLower();

        // The scene name is the lower-cased enum name of Game.Instance.currentScene, and the same
        // string is passed to PackMan and to the scene loader.
        PackMan.Instance.PreloadLevel(m_levelName);

        bool fastLoad = false;

        if (m_factionAtlasLoader != null)
        {
            m_factionAtlasLoader.OnChangeFaction();
        }

        // The battlefield uses the input-based panel, which also loads the environment and waits
        // for the continue button or the remote side. Every other scene uses the fast panel, which
        // opens the new scene as soon as it has loaded.
        switch (Game.Instance.currentScene)
        {
            case Game.Scene.SCENE_BATTLEFIELD:
                if (fastLoad)
                {
                    StartCoroutine(InputLoadPanel(m_levelName));
                }
                else
                {
                    StartCoroutine(InputLoadPanelDirect(m_levelName));
                }
                break;
            default:
                if (fastLoad)
                {
                    StartCoroutine(FastLoadPanel(m_levelName));
                }
                else
                {
                    StartCoroutine(FastLoadPanelDirect(m_levelName));
                }
                break;
        }


        // The panel coroutine has already yielded in PanelStartAnimation when StartCoroutine
        // returns, so the audio banks change before the scene load call runs.
        LoadSounds();

    }

    /// <summary>
    /// Loads the audio banks the target scene needs and unloads the others. The main and
    /// multiplayer menus share one set, as do the campaign and skill tree. The battlefield only
    /// unloads menu and UI banks and leaves the battle banks as they are. SCENES_NO, SCENE_VOID and
    /// unlisted scenes change nothing.
    /// </summary>
    private void LoadSounds()
    {
        switch (Game.Instance.currentScene)
        {
            case Game.Scene.SCENES_NO:
                break;
            case Game.Scene.SCENE_VOID:
                break;
            case Game.Scene.SCENE_MAIN_MENU:
                AudioController.LoadAsset("MUSIC_MAIN");
                AudioController.UnLoadAsset("MUSIC_CAMPAIGN");
                AudioController.UnLoadAsset("MUSIC_BATTLE");
                AudioController.UnLoadAsset("SFX_AMBIENT");
                AudioController.UnLoadAsset("SFX_BUILDINGS");
                AudioController.UnLoadAsset("SFX_UNITS");
                AudioController.UnLoadAsset("SFX_VEHICLES");
                AudioController.UnLoadAsset("SFX_WEAPONS");
                AudioController.UnLoadAsset("SPEECH");
                AudioController.UnLoadAsset("SFX_UI");
                break;
            case Game.Scene.SCENE_MULTIPLAYER_MENUS:
                AudioController.LoadAsset("MUSIC_MAIN");
                AudioController.UnLoadAsset("MUSIC_CAMPAIGN");
                AudioController.UnLoadAsset("MUSIC_BATTLE");
                AudioController.UnLoadAsset("SFX_AMBIENT");
                AudioController.UnLoadAsset("SFX_BUILDINGS");
                AudioController.UnLoadAsset("SFX_UNITS");
                AudioController.UnLoadAsset("SFX_VEHICLES");
                AudioController.UnLoadAsset("SFX_WEAPONS");
                AudioController.UnLoadAsset("SPEECH");
                AudioController.UnLoadAsset("SFX_UI");
                break;
            case Game.Scene.SCENE_BATTLEFIELD:
                AudioController.UnLoadAsset("MUSIC_CAMPAIGN");
                AudioController.UnLoadAsset("MUSIC_MAIN");
                AudioController.UnLoadAsset("SFX_UI");
                break;
            // Campaign music is loaded only once PackMan reports every pack downloaded. A missing
            // PackMan logs an error, and the UI and unload steps still run.
            case Game.Scene.SCENE_CAMPAIGN:
                if (PackMan.Instance != null)
                {
                    if (PackMan.Instance.AllPacksDownloaded())
                    {
                        AudioController.LoadAsset("MUSIC_CAMPAIGN");
                        AudioController.UnLoadAsset("MUSIC_MAIN");
                    }
                }
                else
                {
                    DebugOut.LogError("Could not find PackMan.Instance when loading Campaign Music!");
                }

                AudioController.LoadAsset("SFX_UI");
                AudioController.UnLoadAsset("MUSIC_BATTLE");
                AudioController.UnLoadAsset("SFX_AMBIENT");
                AudioController.UnLoadAsset("SFX_BUILDINGS");
                AudioController.UnLoadAsset("SFX_UNITS");
                AudioController.UnLoadAsset("SFX_VEHICLES");
                AudioController.UnLoadAsset("SFX_WEAPONS");
                AudioController.UnLoadAsset("SPEECH");
                break;
            case Game.Scene.SCENE_SKILL_TREE:
                if ( PackMan.Instance != null )
                {
                    if ( PackMan.Instance.AllPacksDownloaded( ) )
                    {
                        AudioController.LoadAsset( "MUSIC_CAMPAIGN" );
                        AudioController.UnLoadAsset( "MUSIC_MAIN" );
                    }
                }
                else
                {
                    DebugOut.LogError( "Could not find PackMan.Instance when loading Campaign Music!" );
                }

                AudioController.LoadAsset( "SFX_UI" );
                AudioController.UnLoadAsset( "MUSIC_BATTLE" );
                AudioController.UnLoadAsset( "SFX_AMBIENT" );
                AudioController.UnLoadAsset( "SFX_BUILDINGS" );
                AudioController.UnLoadAsset( "SFX_UNITS" );
                AudioController.UnLoadAsset( "SFX_VEHICLES" );
                AudioController.UnLoadAsset( "SFX_WEAPONS" );
                AudioController.UnLoadAsset( "SPEECH" );
                break;
        }
    }

    private IEnumerator FastLoadPanel(string levelName)
    {
        yield return StartCoroutine(PanelStartAnimation());
        m_bLoading = true;
        m_currentPanel = fastLoadPanelRef;
        NGUITools.SetActive(m_currentPanel, true);
        DebugOut.Log("Fast - Loading level " + levelName);

        m_asyncLoadContent = Application.LoadLevelAsync(levelName);

        m_asyncLoadContent.allowSceneActivation = true;

        // Waits for the async load to finish before unused assets are released, so the previous
        // scene's assets are no longer referenced when they are unloaded.
        yield return m_asyncLoadContent;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        DebugOut.Log("Level " + levelName + " loaded.");
        
        // Start level.
        yield return StartCoroutine(OpenNewScene());
    }

    /// <summary>
    /// Fast path without async loading. It goes straight to OpenNewScene and does not wait on
    /// CheckAllLoadsComplete or the pending asset count.
    /// </summary>
    private IEnumerator FastLoadPanelDirect(string levelName)
    {
        yield return StartCoroutine(PanelStartAnimation());
        m_bLoading = true;
        m_currentPanel = fastLoadPanelRef;
        NGUITools.SetActive(m_currentPanel, true);
        DebugOut.Log("Fast - Loading level " + levelName);

        Application.LoadLevel(levelName);
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        DebugOut.Log("Level " + levelName + " loaded.");
        
        // Start level.
        yield return StartCoroutine(OpenNewScene());
    }

    private IEnumerator InputLoadPanel(string levelName)
    {
        yield return StartCoroutine(PanelStartAnimation());
        m_bLoading = true;
        m_currentPanel = inputLoadPanelRef;
        NGUITools.SetActive(m_currentPanel, true);
        NGUITools.SetActive(continueButton, false);
        NGUITools.SetActive(loadingLabel, true);
        DebugOut.Log("Input Based Loading...");

        // Loads XML and Raid Mode data before we do any asset bundle loading so that we don't tax the
        // resources too much.
        yield return StartCoroutine(CheckXMLAndRaidModeDataIfNeeded());
        
        // The environment is loaded first with a replacing load, and the level content is then
        // added on top of it. In the reverse order, the environment load would replace the
        // content.
        if (Game.Instance.currentScene == Game.Scene.SCENE_BATTLEFIELD)
        { 
            // Load the faction.
            yield return StartCoroutine(LoadEnvironment());

            // Load the content for this level.
            m_asyncLoadContent = Application.LoadLevelAdditiveAsync(levelName);
            m_asyncLoadContent.allowSceneActivation = true;
            yield return m_asyncLoadContent;
        }
        else
        {
            m_asyncLoadContent = Application.LoadLevelAsync(levelName);
            m_asyncLoadContent.allowSceneActivation = true;
            yield return m_asyncLoadContent;
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        DebugOut.Log("Level " + levelName + " loaded.");
        
        m_levelLoadFinished = true;
        
        CheckAllLoadsComplete();
    }

    /// <summary>
    /// Called by the input panel coroutines, RemoteLoadFinished and RemovePendingAssetRefAsyncLoad,
    /// so whichever finishes last triggers the next step. m_bLoading keeps it idle before a panel
    /// is up and after OpenNewScene.
    /// </summary>
    private void CheckAllLoadsComplete()
    {
        if ((m_bLoading) && ( m_assetRefAsyncLoadsPending == 0 ) && (m_levelLoadFinished) )
        {
            if (NetworkController.Instance.InMultiplayerGame())
            {
                // Reports the local load to the network controller each time this branch runs,
                // including before the remote side has finished.
                NetworkController.Instance.BattlefieldLoadFinished();

                // If the remote side is not done yet, RemoteLoadFinished re-runs this check later
                // and activates the scene.
                if (m_remoteLoadFinished)
                {
                    Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_MULTIPLAYER, "Game started", string.Empty, 0);

                    ActivateNewScene();
                }
                
            }
            else
            {
                // In single player the scene stays behind the panel until something calls
                // ActivateNewScene.
                NGUITools.SetActive(continueButton, true);
                NGUITools.SetActive(loadingLabel, false);
                DebugOut.Log("Waiting for input.");
            }
        }
    }

    public void RemoteLoadFinished()
    {
        m_remoteLoadFinished = true;
        CheckAllLoadsComplete();
    }

    public void RemovePendingAssetRefAsyncLoad()
    {
        // The assertion flags more decrements than the three set by ActivateLoadingProcess.
        m_assetRefAsyncLoadsPending--;
        DebugOut.AssertErr(m_assetRefAsyncLoadsPending >= 0, "m_assetRefAsyncLoadsPending is < 0 have you forgotten to increment it?");

        CheckAllLoadsComplete();
    }

    private IEnumerator InputLoadPanelDirect(string levelName)
    {
        yield return StartCoroutine(PanelStartAnimation());
        m_bLoading = true;
        m_currentPanel = inputLoadPanelRef;
        NGUITools.SetActive(m_currentPanel, true);
        NGUITools.SetActive(continueButton, false);
        NGUITools.SetActive(loadingLabel, true);
        DebugOut.Log("Input Based Loading...");

        // Loads XML and Raid Mode data before we do any asset bundle loading so that we don't tax the
        // resources too much.
        yield return StartCoroutine(CheckXMLAndRaidModeDataIfNeeded());

        // Same environment-then-additive order as InputLoadPanel, using the direct loading calls.
        if (Game.Instance.currentScene == Game.Scene.SCENE_BATTLEFIELD)
        {
            // Load the faction.
            LoadEnvironmentDirect();

            // Load the content for this level.
            Application.LoadLevelAdditive(levelName);
        }
        else
        {
            Application.LoadLevel(levelName);
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        DebugOut.Log("Level " + levelName + " loaded.");
        m_levelLoadFinished = true;

        // This will pass if this is a single player game or that the remote all clients have finished loading.
        CheckAllLoadsComplete();
    }

    /// <summary>
    /// Battlefield environment loader. Multiplayer and raid games take the environment from
    /// LevelDefinitionManager, and other games take it from the single-player faction's current
    /// level. Names are lower-cased so they compare with m_previousEnvironmentName. If the same
    /// environment is needed again, the pack is left loaded, but the scene is still reloaded below.
    /// </summary>
    private IEnumerator LoadEnvironment()
    {
        string environmentName;
        if (NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode)
        {
            environmentName = LevelDefinitionManager.Instance.CurrentLevel.Environment.ToLower();
        }
        else
        {
            environmentName = Game.Instance.singlePlayerProfile.faction.GetCurrentLevel().environment.ToLower();
        }

        // Don't reload the environment if the level definition hasn't changed
        if (environmentName != m_previousEnvironmentName)
        {
            // Unload the previous environment if there was one.
            if (!string.IsNullOrEmpty(m_previousEnvironmentName))
            {
                // The previous pack is only unloaded when a different environment is needed. The
                // empty check skips the unload on the first load.
                PackMan.Instance.UnloadLevel(m_previousEnvironmentName);
            }
            PackMan.Instance.PreloadLevel(environmentName);
            m_previousEnvironmentName = environmentName;
        }

        DebugOut.Log("Loading environment: " + environmentName);

        // Restarts the tip timer and shows a fresh tip, so the environment load begins with a new
        // hint.
        m_timeToHint = hintTime;
        m_lastRealtime = Time.realtimeSinceStartup;
        hintTextbox.text = hintTextboxFast.text = TipManager.RandomTip;

        m_asyncLoadEnvironment = Application.LoadLevelAsync(environmentName);
        m_asyncLoadEnvironment.allowSceneActivation = true;
        
        yield return m_asyncLoadEnvironment;
        
        DebugOut.Log("Environment " + environmentName + " loaded.");
    }

    /// <summary>
    /// Synchronous version of LoadEnvironment with the same name choice and pack swap.
    /// </summary>
    private void LoadEnvironmentDirect()
    {
        string environmentName;

        if (NetworkController.Instance.InMultiplayerGame() || Game.Instance.RaidMode)
        {
            environmentName = LevelDefinitionManager.Instance.CurrentLevel.Environment.ToLower();
        }
        else
        {
            environmentName = Game.Instance.singlePlayerProfile.faction.GetCurrentLevel().environment.ToLower();
        }

        // Don't reload the environment if the level definition hasn't changed
        if (environmentName != m_previousEnvironmentName)
        {
            // Unload the previous environment if there was one.
            if (!string.IsNullOrEmpty(m_previousEnvironmentName))
            {
                PackMan.Instance.UnloadLevel(m_previousEnvironmentName);
            }
            PackMan.Instance.PreloadLevel(environmentName);
            m_previousEnvironmentName = environmentName;
        }

        DebugOut.Log("Loading environment: " + environmentName);
        
        Application.LoadLevel(environmentName);

        DebugOut.Log("Environment " + environmentName + " loaded.");     
    }

    /// <summary>
    /// Sets the transition flag and clears it inside the loop, so the wait lasts exactly one frame
    /// before the audio controller is told the loading screen is active.
    /// </summary>
    private IEnumerator PanelStartAnimation()
    {
        DebugOut.Log("Starting screen transition animation...");
        m_bTransitioning = true;
        while (m_bTransitioning)
        {
            // This is not going to happen just yet
            m_bTransitioning = false;
            yield return null;
        }

        AudioController.m_loadingScreenActive = true;
        DebugOut.Log("Screen transition animation complete.");
    }

    private IEnumerator PanelCloseAnimation()
    {
        DebugOut.Log("Starting screen transition animation...");
        m_bTransitioning = true;
        while (m_bTransitioning)
        {
            // This is not going to happen just yet
            m_bTransitioning = false;
            yield return null;
        }
        // Clears the loading-screen flag before starting ambient audio for the new scene.
        AudioController.m_loadingScreenActive = false;
        AudioController.PlayEvent("SFX_AMBIENT");

        DebugOut.Log("Screen transition animation complete.");
    }

    /// <summary>
    /// Multiplayer games request the settings versions and then poll once per frame until
    /// FactionManager reports it is up to date. Raid games request raid data and poll until
    /// RaidModeDataCallback clears the wait flag. Any other game returns at once.
    /// </summary>
    private IEnumerator CheckXMLAndRaidModeDataIfNeeded()
    {
        if (NetworkController.Instance.InMultiplayerGame())
        {
            NetworkController.SERVERCOMMS.GetSettingsVersions();
            while (!FactionManager.Instance.UpToDate)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else if (Game.Instance.RaidMode)
        {
            m_waitingOnRaidSave = true;
            NetworkController.SERVERCOMMS.GetRaidModeData(RaidModeDataCallback, Game.Instance.fileController.currentMultiplayerProfile.faction.FactionID, Game.Instance.fileController.currentMultiplayerProfile.GetELORanking() );
            while (m_waitingOnRaidSave)
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    private void RaidModeDataCallback(bool success, string data)
    {
        // Clears the wait whether or not the request succeeded, so the load continues either way.
        m_waitingOnRaidSave = false;
    }

    public void ActivateNewScene()
    {
        StartCoroutine(OpenNewScene());
    }

    /// <summary>
    /// Hides the current panel and clears m_bLoading before the close animation, so
    /// CheckAllLoadsComplete cannot trigger a second activation.
    /// </summary>
    public IEnumerator OpenNewScene()
    {
        if (m_currentPanel != null)
        { 
            NGUITools.SetActive(m_currentPanel, false);
        }

        m_currentPanel = null;

        m_bLoading = false;
        yield return StartCoroutine(PanelCloseAnimation());
        
        ActivateLevel();
        DebugOut.Log("Activating level.");
    }

    public void ActivateLevel()
    {

        // Clearing LoadingLevel here is what lets ActivateLoadingProcess accept the next request.
        LoadingLevel = false;

        if (Game.Instance.currentScene == Game.Scene.SCENE_BATTLEFIELD)
        {
            ControllerBattlefield.Instance.StartLevel();
        }
    }
}
