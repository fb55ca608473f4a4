/*
 * Runs one persistent matchmaker on Unity's legacy networking: it tests NAT connectivity, then
 * finds or hosts a two-player game through the master server, and keeps the link alive with
 * heartbeats. Start launches a reachability poll and calls Initialise, which sets the endpoints
 * and starts a connection test that Update advances until the state reaches MPS_FullyInitialised.
 * SearchForGames then requests a host list, and InterrogateReceivedHostlist filters it and either
 * joins through ConnectToHost or falls back to StartHostingGame, whose OnServerInitialized
 * registers the game. Control is driven by m_multiplayerState together with Unity callbacks and
 * RPCs. Each side exchanges an XML-serialised HostInfo, and both sides derive the connection
 * password from it.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

/// <summary>
/// Singleton component: Awake keeps the first instance across scene loads, and Unity network and
/// master server messages arrive on it.
/// </summary>
public class NetworkController : MonoBehaviour
{
    /// <summary>
    /// Connection details that one peer publishes about itself. They are serialised to XML as the
    /// master server comment and sent by RPC, then read back into m_theirInfo, so the public fields
    /// must stay XML-serialisable.
    /// </summary>
    [System.Serializable]
    public class HostInfo
    {
        public string	m_proxyIP;
        public int	m_proxyPort;
        /// <summary>
        /// Holds a ConnectionTesterStatus cast to int; GetHostPassword and ConnectToHost cast it
        /// back.
        /// </summary>
        public int		m_connstatus;

        public string  m_faction; // Derived from the faction the player is playing as

        public string  m_name;
        /// <summary>
        /// ELO rating; it also goes into the hosted game name and into the host password.
        /// </summary>
        public float m_skill;
        /// <summary>
        /// When non-empty during a friend game, it replaces the hosted game's name so that invited
        /// players can match it exactly.
        /// </summary>
        public string  m_friendInviteName;

        /// <summary>
        /// Read by InterrogateReceivedHostlist for the compatibility check in both directions; an
        /// m_minVersion of 0 makes a host unjoinable.
        /// </summary>
        public int m_version;
        public int m_minVersion;
    }

    public delegate void                    GameFoundDelegate();
    public delegate void                    ErrorFindingGameDelegate();
    public delegate void                    LeaveMultiPlayerDelegate();

    public static bool                      DEBUG = false;
    public static bool                      USE_MATCHMATKING = true;

    /// <summary>
    /// Set by Awake to the first instance created.
    /// </summary>
    public static NetworkController         Instance	{ get; private set; }
    /// <summary>
    /// Added once by Initialise and kept when Initialise runs again.
    /// </summary>
    public static ServerComms				SERVERCOMMS { get; private set; }

    public static float						GAME_SEARCH_TIMEOUT { get; private set; }

    /// <summary>
    /// The numeric order matters. Ready accepts 3 to 13, InMultiplayerGame accepts 10 to 12, and
    /// LeaveMultiplayer only resets flags for 0 to 3, so any new state must be placed with these
    /// ranges in mind.
    /// </summary>
    private enum MPState : int
	{
        MPS_Uninitialised                 = 0,
        MPS_WaitingOnConnectionTest       = 1,
        MPS_WaitingOnConnectionTestNAT    = 2,
        MPS_FullyInitialised              = 3,

        MPS_HostListRequested             = 4,

        MPS_StartingHostingGame           = 5,
        MPS_ConnectingToGameHost          = 6,
        MPS_AwaitingGameHostAcceptance    = 7,

        MPS_RegisteringWithMasterServer   = 8,
        MPS_RegisteredWithMasterAwaitingClient = 9,

        MPS_Hosting                       = 10,
        MPS_Clienting                     = 11,

        MPS_LeavingGame                   = 12,
        MPS_ServerOffline                 = 13,
        MPS_FailedToHostLocally           = 14,
        MPS_ProxyFull                     = 15,
        MPS_NoInternet = 16,
    }

    private MPState m_multiplayerState;

    private readonly string                  CONNECTION_TESTER_IP = "ct1.matchmaking.example";
    private readonly int                     CONNECTION_TESTER_PORT = 1225;
    private readonly string                  MASTER_SERVER_IP = "nat2.matchmaking.example";
    private readonly int                     MASTER_SERVER_PORT = 1025;
    private readonly string                  NAT_FASCILLITATOR_IP = "nat2.matchmaking.example";
    private readonly int                     NAT_FASCILLITATOR_PORT = 1125;
    private readonly string                  PROXY_SERVER_IP = "nat2.matchmaking.example";
    private readonly int                     PROXY_SERVER_PORT = 1225;
    private readonly string					  PROXY_PASS_P1 = "PROXY_PASSWORD_PART1";
    private readonly string					  HOST_PASS_P1 = "HOST_PASSWORD_PART1";

    
    /// <summary>
    /// Seconds Update waits for the connection tester before it treats the test as Error and goes
    /// to MPS_NoInternet.
    /// </summary>
    private readonly float                  CONNECTION_TEST_TIMEOUT = 7;
    /// <summary>
    /// Largest ELO gap accepted in matchmaking. With 20 and my ELO at 1200, a host at 1215 passes
    /// and one at 1225 is skipped. SetSettinsFromServer overrides this and the heartbeat values.
    /// </summary>
    private float                           ELO_SEARCH_RANGE = 20;
    private float                           HEARTBEAT_TIME_OUT = 10;
    /// <summary>
    /// Heartbeats are sent every HEARTBEAT_REPEAT_TIME seconds, and the link counts as lost after
    /// HEARTBEAT_TIME_OUT seconds without one. With 3 and 10, about three heartbeats in a row must
    /// be missed.
    /// </summary>
    private float                           HEARTBEAT_REPEAT_TIME = 3;

    /// <summary>
    /// Latest connection tester result. It is published to peers in HostInfo and decides proxy use
    /// both when hosting and when joining.
    /// </summary>
    private ConnectionTesterStatus          m_connectionTesterStatus = ConnectionTesterStatus.Undetermined;
    private float                           m_connectionTestStartTime = -1;
    
    /// <summary>
    /// Set when SearchForGames arrives before initialisation has finished; NetworkFullyInitialised
    /// replays the search with the stored delegates.
    /// </summary>
    private bool                            m_searchForGamesRequested = false;
    private GameFoundDelegate               m_gameFoundDelegate;
    private ErrorFindingGameDelegate        m_errorFindingGameDelegate;

    /// <summary>
    /// Invite game names received by SetInvites. Names that ClearInvites moved to
    /// m_alreadyDismissedInvites are not added again.
    /// </summary>
    private List<string>                    m_inviteHostNames = new List<string>();
    private List<string>                    m_alreadyDismissedInvites = new List<string>();
    
    public bool	                        JoiningFriendGame { get; private set; }

    
    public bool								m_allowProxy = true;

    /// <summary>
    /// Seconds since the last heartbeat arrived; -1 means heartbeat monitoring is off.
    /// </summary>
    private float							m_heartbeatTimer = -1;

    /// <summary>
    /// One-shot flag that suppresses the popup for a disconnect this side started itself;
    /// OnDisconnectedFromServer resets it.
    /// </summary>
    private bool							m_dontSpawnPopupOnDisconnect = false;
    /// <summary>
    /// Armed by SearchForGames and disarmed the first time the popup appears, so the repeated
    /// timeout checks in Update show at most one popup per search.
    /// </summary>
    private bool							m_showDisconnectPopup = false;
    private List<LeaveMultiPlayerDelegate>	m_leaveMultiplayerDelegates = new List<LeaveMultiPlayerDelegate>();

    /// <summary>
    /// Own info, refreshed by ConstructHostString. m_theirInfo is replaced by every DecodeHostData
    /// call, so it holds whichever peer was decoded last.
    /// </summary>
    private HostInfo                        m_hostInfo = new HostInfo();
    private HostInfo                        m_theirInfo = new HostInfo();

    private NetworkPlayer                   m_clientPlayer;

    /// <summary>
    /// GUID of the host being joined, kept so a rejection can add it to the avoidance list.
    /// </summary>
    private string                          m_GUIDIAmConnectingTo = string.Empty;
    /// <summary>
    /// Maps a host GUID to the realtimeSinceStartup at which it was rejected. Update drops entries
    /// older than 300 seconds, and InterrogateReceivedHostlist skips the entries that remain.
    /// </summary>
    private Dictionary<string, float>       m_GUIDSIShouldAvoid = new Dictionary<string, float>();

    /// <summary>
    /// Name of the current match: name-faction-skill when hosting a public game, the invite name
    /// for a friend game, or the joined host's name. It is cleared on leaving or on rejection.
    /// </summary>
    public string                           CurrentGameName { get; private set; }

    public HostInfo GetTheirHostInfo()
    {
        return m_theirInfo;
    }

    /// <summary>
    /// True from MPS_FullyInitialised through MPS_ServerOffline, that is, once the connection test
    /// has finished, including while searching, hosting or playing. It is false during the tests
    /// and for the failure states 14 to 16.
    /// </summary>
    public bool Ready()
    { 
        // Multiplayer sub states
        if (m_multiplayerState >= MPState.MPS_FullyInitialised && m_multiplayerState <= MPState.MPS_ServerOffline)
            return true;

        return false;
    }

    /// <summary>
    /// True only while hosting, acting as client or leaving, states 10 to 12.
    /// </summary>
    public bool InMultiplayerGame()
    {
        // Multiplayer game states
        if (m_multiplayerState >= MPState.MPS_Hosting && m_multiplayerState <= MPState.MPS_LeavingGame)
            return true;

        return false;
    }
    
    public bool IsServer()
    {
        return Network.isServer;
    }

    /// <summary>
    /// Only MPS_NoInternet counts as offline; MPS_ServerOffline and the uninitialised state still
    /// report true.
    /// </summary>
    public bool IsOnline()
    {
        return m_multiplayerState != MPState.MPS_NoInternet;
    }

    public bool HasPendingInvites()
    {
        return m_inviteHostNames.Count > 0;
    }

    /// <summary>
    /// Applies tuning supplied by the server. GAME_SEARCH_TIMEOUT and USE_MATCHMATKING are static,
    /// so they are shared by every instance.
    /// </summary>
    public void SetSettinsFromServer(float eloSearchRange, float gameSearchTimeout, float sendTime, float timeOut, bool matchmakingEnabled)
    {
        ELO_SEARCH_RANGE = eloSearchRange;
        GAME_SEARCH_TIMEOUT = gameSearchTimeout;
        HEARTBEAT_REPEAT_TIME = sendTime;
        HEARTBEAT_TIME_OUT = timeOut;
        USE_MATCHMATKING = matchmakingEnabled;
    }

    void Log(string log)
    {
        if (DEBUG)
            DebugOut.Log(log);
    }

    /// <summary>
    /// A later copy destroys its whole GameObject at once, and only the first instance survives
    /// scene loads.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        // The reachability poll runs alongside initialisation and can call Initialise again
        // through ConnectionEsteblished once the internet returns.
        StartCoroutine(CheckConnection());
        Initialise();

    }

    /// <summary>
    /// Can run more than once, so ServerComms is added only when it is missing. Each run resets the
    /// endpoints and the proxy password, then restarts the connection test.
    /// </summary>
    private void Initialise()
    {
        if(SERVERCOMMS == null)
        {
            SERVERCOMMS = gameObject.AddComponent<ServerComms>();
        }

        Network.minimumAllocatableViewIDs = 1000;

        Network.connectionTesterIP = CONNECTION_TESTER_IP;
        Network.connectionTesterPort = CONNECTION_TESTER_PORT;
        MasterServer.ipAddress = MASTER_SERVER_IP;
        MasterServer.port = MASTER_SERVER_PORT;
        Network.natFacilitatorIP = NAT_FASCILLITATOR_IP;
        Network.natFacilitatorPort = NAT_FASCILLITATOR_PORT;
        Network.proxyIP = PROXY_SERVER_IP;
        Network.proxyPort = PROXY_SERVER_PORT;

        // Combines two fixed parts with this component's string form minus spaces, so the proxy
        // password depends on the object's name and type.
        Network.proxyPassword = PROXY_PASS_P1 + "PROXY_PASSWORD_PART2" + this.ToString().Replace(" ", string.Empty);

        StartConnectionTest();
    }

    private void ConnectionEsteblished()
    {
        Initialise();
    }

    /// <summary>
    /// Marks the controller offline, drops any connection at once, and reports failure to the
    /// current search's error callback if one is set.
    /// </summary>
    private void ConnectionLost(string reason)
    {
        Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Network.Disconnect", "ConnectionLost-" + reason, 0);
        Debug.Log("Network.Disconnect from: ConnectionLost-" + reason);
        m_multiplayerState = MPState.MPS_NoInternet;
        Network.Disconnect(0);

        if (m_errorFindingGameDelegate != null)
            m_errorFindingGameDelegate();
    }

    /// <summary>
    /// With no reachability the test is skipped and the state goes straight to MPS_NoInternet.
    /// Otherwise a forced test starts, and Update polls it every frame.
    /// </summary>
    private void StartConnectionTest()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            ConnectionLost("StartConnectionTest");
        else
        {
            m_connectionTestStartTime = Time.time;
            m_connectionTesterStatus = Network.TestConnection(true);
            m_multiplayerState = MPState.MPS_WaitingOnConnectionTest;
        }
    }

    void Update()
    {
        // The watchdog runs only while the timer is 0 or more. After a timeout it calls
        // SpawnDisconnectedPopup every frame, which shows the popup once because the popup disarms
        // its own flag.
        if (m_heartbeatTimer >= 0)
        {
            m_heartbeatTimer += Time.deltaTime;
            if (m_heartbeatTimer >= HEARTBEAT_TIME_OUT)
            {
                SpawnDisconnectedPopup("HeartbeatTimeout");
            }
        }

        switch (m_multiplayerState)
        {
            case MPState.MPS_WaitingOnConnectionTest:
                // Polling returns Undetermined until a result is known.
                m_connectionTesterStatus = Network.TestConnection();

                if (Time.time - m_connectionTestStartTime > CONNECTION_TEST_TIMEOUT)
                    m_connectionTesterStatus = ConnectionTesterStatus.Error;

                // A blocked public port triggers a second, NAT-specific test; any other definite
                // result ends initialisation.
                if (m_connectionTesterStatus == ConnectionTesterStatus.Error)
                    ConnectionLost("Update MPS_WaitingOnConnectionTest");
                else if (m_connectionTesterStatus == ConnectionTesterStatus.PublicIPPortBlocked)
                {
                    m_multiplayerState = MPState.MPS_WaitingOnConnectionTestNAT;
                    m_connectionTesterStatus = Network.TestConnectionNAT(true);
                }
                else if (m_connectionTesterStatus != ConnectionTesterStatus.Undetermined)
                    NetworkFullyInitialised();
                break;

            case MPState.MPS_WaitingOnConnectionTestNAT:
                m_connectionTesterStatus = Network.TestConnectionNAT();
                if (m_connectionTesterStatus == ConnectionTesterStatus.Error)
                    ConnectionLost("Update MPS_WaitingOnConnectionTestNAT");
                else if (m_connectionTesterStatus != ConnectionTesterStatus.Undetermined)
                    NetworkFullyInitialised();
                break;

            default:
                break;
        }

        // Validate the avoidance GUIDs
        List<string> expire = new List<string>();
        // Expired keys are collected first and removed afterwards, because a Dictionary can't
        // change while it is being enumerated. For example, a GUID rejected at 100 seconds is
        // dropped once realtimeSinceStartup passes 400.
        foreach (KeyValuePair<string, float> pair in m_GUIDSIShouldAvoid)
        {
            if (pair.Value < Time.realtimeSinceStartup - 300f)
            {
                expire.Add(pair.Key);
            }
        }

        foreach (string s in expire)
            m_GUIDSIShouldAvoid.Remove(s);
    }

    /// <summary>
    /// Polls a URL without end, taken from the SOV_SERVER environment variable or else a fixed
    /// fallback. It retries every 2 seconds after a failure and every 5 after a success, each time
    /// as a new coroutine.
    /// </summary>
    private IEnumerator CheckConnection()
    {
        WWW www = new WWW(System.Environment.GetEnvironmentVariable("SOV_SERVER") ?? "https://www.google.com");
        yield return www;

        if (www.error != null)
        {
            // A failure during a game doesn't mark the controller offline; in-game loss is left to
            // the heartbeat and disconnect callbacks.
            if (!InMultiplayerGame())
                ConnectionLost("CheckConnection");

            yield return new WaitForSeconds(2);
            StartCoroutine(CheckConnection());
        }
        else
        {
            // Re-initialises only when coming back from MPS_NoInternet, so a working link doesn't
            // restart the connection test every 5 seconds.
            if (!IsOnline() && !InMultiplayerGame())
                ConnectionEsteblished();

            yield return new WaitForSeconds(5);
            StartCoroutine(CheckConnection());
        }
    }

    /// <summary>
    /// Ends the connection test phase and replays any search that arrived too early, with the
    /// callbacks stored at that time.
    /// </summary>
    private void NetworkFullyInitialised()
    {
        Log("Network Fully Initialised. Connected to Master server at " + MasterServer.ipAddress + ", m_connectionTesterStatus is: " + m_connectionTesterStatus);

        m_multiplayerState = MPState.MPS_FullyInitialised;

        if (m_searchForGamesRequested)
        {
            m_searchForGamesRequested = false;
            SearchForGames(m_gameFoundDelegate, m_errorFindingGameDelegate);
        }

        Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_MULTIPLAYER, "NetworkFullyInitialised", Application.internetReachability.ToString(), 0);
    }

    /// <summary>
    /// Entry point for matchmaking. It stores the callbacks and keeps the screen awake. It then
    /// does one of four things: fails at once when offline, hosts a friend game when there are no
    /// invites, requests a host list when ready, or defers until initialised.
    /// </summary>
    public void SearchForGames(GameFoundDelegate foundDelegate, ErrorFindingGameDelegate errorFindingGameDelegate)
    {
        m_showDisconnectPopup = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        m_gameFoundDelegate = foundDelegate;
        m_errorFindingGameDelegate = errorFindingGameDelegate;

        // When offline, the callback passed in is called directly, so it must not be null here.
        if (m_multiplayerState == NetworkController.MPState.MPS_NoInternet)
        {
            errorFindingGameDelegate();
        }
        else if (JoiningFriendGame && !HasPendingInvites())
        {
            // No invites were received... host an invite game
            DebugOut.Assert(m_hostInfo.m_friendInviteName != string.Empty);
            StartHostingGame();
        } 
        else if (m_multiplayerState == MPState.MPS_FullyInitialised ||
                (m_multiplayerState == MPState.MPS_RegisteredWithMasterAwaitingClient))
        {
            // A registered host keeps its state while it also searches, so
            // InterrogateReceivedHostlist can still join another game and drop its own
            // registration. In any other state (testing, connecting, hosting) the request is only
            // recorded for NetworkFullyInitialised.
            if (m_multiplayerState != MPState.MPS_RegisteredWithMasterAwaitingClient)
                m_multiplayerState = MPState.MPS_HostListRequested;

            MasterServer.ClearHostList();

            // Built the same way in OnServerInitialized, so that searches and registrations use
            // one game type; friend games add "-F" to stay apart from public matchmaking.
            string gameName = "WH 40K: SOV" + (Versions.finalBuild ? string.Empty : " SOLROTO");
            if (JoiningFriendGame)
            {
                gameName += "-F";
            }
            MasterServer.RequestHostList(gameName);
        }
        else
            m_searchForGamesRequested = true;

    }

    public void RegisterMultiplayerLeaveCallback(LeaveMultiPlayerDelegate callback)
    {
        m_leaveMultiplayerDelegates.Add(callback);
    }
    public void UnregisterMultiplayerLeaveCallback(LeaveMultiPlayerDelegate callback)
    {
        if (m_leaveMultiplayerDelegates.Contains(callback))
            m_leaveMultiplayerDelegates.Remove(callback);
    }

    /// <summary>
    /// Tears down the session and returns to MPS_FullyInitialised, or to MPS_NoInternet if that was
    /// the state on entry. The leave callbacks run last, after the state, invites and heartbeat
    /// have been reset.
    /// </summary>
    public void LeaveMultiplayer()
    {
        bool wasInternetLost = m_multiplayerState == NetworkController.MPState.MPS_NoInternet;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        JoiningFriendGame = false;

        // Nothing is connected at or before MPS_FullyInitialised, so only the sleep setting and
        // the friend flag are reset.
        if (m_multiplayerState <= MPState.MPS_FullyInitialised)
            return;

        bool wasInGame = m_multiplayerState == MPState.MPS_Clienting || m_multiplayerState == MPState.MPS_Hosting;
        // Set before disconnecting so that OnDisconnectedFromServer shows no popup and
        // ReturnToMainMenu sees the leaving state.
        m_multiplayerState = MPState.MPS_LeavingGame;

        if (Network.isServer)
            KillGameIAmHosting();
        else
        {
            Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Network.Disconnect", "LeaveMultiplayer", 0);
            Debug.Log("Network.Disconnect from: LeaveMultiplayer");
            // A client disconnects with a 50 ms timeout; a host goes through KillGameIAmHosting,
            // which also removes its master server entry.
            Network.Disconnect(50);
        }

        m_searchForGamesRequested = false;
        ClearDelegates();

        // The scene changes only when a match was under way, not when this side was merely
        // searching or hosting without a client.
        if(wasInGame)
            ReturnToMainMenu();

        NetworkSyncer.Instance.ClearNetworkViewIds();

        if (wasInternetLost)
            m_multiplayerState = MPState.MPS_NoInternet;
        else
            m_multiplayerState = MPState.MPS_FullyInitialised;

        ClearInvites();
        EndHeartbeat();

        CurrentGameName = string.Empty;

        foreach (LeaveMultiPlayerDelegate callback in m_leaveMultiplayerDelegates)
            callback(); 
    }

    /// <summary>
    /// LeaveMultiplayer calls this, so a caller that needs the error callback afterwards must copy
    /// it first, as OnServerInitialized does.
    /// </summary>
    public void ClearDelegates()
    {
        m_gameFoundDelegate = null;
        m_errorFindingGameDelegate = null;
    }
    
    /// <summary>
    /// Only the server sends the RPC, to all peers including itself, so both sides load the same
    /// scene. On a client this only hides the border.
    /// </summary>
    public void LoadLevel(Game.Scene scene)
    {
        FrontEndController.Instance.ActivateFullscreenBorder(false);

        if (Network.isServer)
            networkView.RPC("LoadLevelInternal", RPCMode.All, (int)scene);
    }

    /// <summary>
    /// Runs when the master server delivers a host list, and ignores lists that arrive in other
    /// states. It joins the first acceptable host. Failing that, a friend search reports an error,
    /// a public search hosts its own game, and an already registered host keeps waiting.
    /// </summary>
    private void InterrogateReceivedHostlist()
    {
        if (m_multiplayerState == MPState.MPS_HostListRequested ||
            m_multiplayerState == MPState.MPS_RegisteredWithMasterAwaitingClient)
        {
            bool startedConnection = false;
            HostData[] data = MasterServer.PollHostList();

            string myFaction = FactionManager.Instance.CurrentFaction.FactionID;
            string[] splitHostName; // name, faction, elo
            string theirFaction = string.Empty;

            float myElo = Game.Instance.fileController.currentMultiplayerProfile.GetELORanking();
            float theirElo = -1f;

            foreach (HostData host in data)
            {
                // The player's own game and any host in the avoidance list are excluded before
                // other checks.
                bool isValidHost = host.guid != Network.player.guid && m_GUIDSIShouldAvoid.ContainsKey(host.guid) == false;
                // A friend game is valid only when its game name exactly equals one of the pending
                // invites.
                if (JoiningFriendGame && isValidHost)
                {
                    isValidHost = false;
                    // Search for a friend specific game
                    for (int i = m_inviteHostNames.Count - 1; i >= 0; i--)
                    {
                        if (m_inviteHostNames[i] == host.gameName)
                        {
                            isValidHost = true;
                            break;
                        }
                    }
                }
                else if(USE_MATCHMATKING && isValidHost)
                {

                    // Public game names must have the form name-faction-elo. For example,
                    // "Name-F1-1200" splits into three parts, giving faction "F1" and ELO 1200.
                    // With matchmaking off, every host that is not excluded stays valid.
                    splitHostName = string.IsNullOrEmpty(host.gameName) ? new string[0] : host.gameName.Split('-');
                    if (splitHostName.Length < 3 || !float.TryParse(splitHostName[2], out theirElo))
                    {
                        // Not a name in the name-faction-elo form
                        isValidHost = false;
                    }
                    else
                    {
                        theirFaction = splitHostName[1];
                        // Hosts with the same faction are rejected, and so are hosts whose ELO gap
                        // exceeds ELO_SEARCH_RANGE.
                        if (myFaction == theirFaction)
                        {
                            // No mirror matches
                            isValidHost = false;
                        }

                        if (Mathf.Abs(theirElo-myElo) > ELO_SEARCH_RANGE)
                        {
                            isValidHost = false;
                        }
                    }
                }

                // Only hosts reporting exactly one connected player are tried.
                if (isValidHost && host.connectedPlayers == 1)
                {
                    // Decoding replaces m_theirInfo before the version check. With BUILD_REVISION
                    // 50, a host whose m_minVersion is 60 is skipped, and so is a host whose
                    // m_version is below our LAST_COMPATABLE_BUILD_REVISION.
                    DecodeHostData(host.comment);

                    if (m_theirInfo.m_minVersion == 0 ||    // Unversioned build
                        Versions.BUILD_REVISION < m_theirInfo.m_minVersion || // Out of date client
                        m_theirInfo.m_version < Versions.LAST_COMPATABLE_BUILD_REVISION) // Out of date servers
                        continue;

                    // A waiting host that finds another game stops its own game and its
                    // registration, and returns to plain initialised before connecting.
                    if (m_multiplayerState == MPState.MPS_RegisteredWithMasterAwaitingClient)
                    {
                        KillGameIAmHosting();
                        m_multiplayerState = MPState.MPS_FullyInitialised;
                    }

                    // If the connection can't start, the loop moves on to the next host.
                    if (ConnectToHost(host))
                    {
                        m_GUIDIAmConnectingTo = host.guid;
                        startedConnection = true;
                        CurrentGameName = host.gameName;
                        break;
                    }
                }
            }

            // A registered host that found nothing stays registered and waits for a client.
            if (!startedConnection && m_multiplayerState != MPState.MPS_RegisteredWithMasterAwaitingClient)
            {
                if (JoiningFriendGame)
                    m_errorFindingGameDelegate(); // No friend game, so report an error
                else
                    StartHostingGame(); // No visible games, so we host one
            }
        }
    }

    /// <summary>
    /// Loads the menu scene only in MPS_LeavingGame, which LeaveMultiplayer sets before calling
    /// this.
    /// </summary>
    private void ReturnToMainMenu()
    {
        // We wana go back to the main menu!
        if (m_multiplayerState == MPState.MPS_LeavingGame)
        {
            FrontEndController.Instance.ActivateFullscreenBorder(true);
            Game.Instance.LoadScene(Game.Scene.SCENE_MULTIPLAYER_MENUS);
        }
    }

    /// <summary>
    /// True when both sides are port-restricted or symmetric NAT, in any of the four combinations.
    /// </summary>
    private bool NeedsProxyToConnect(ConnectionTesterStatus type1, ConnectionTesterStatus type2)
    {
        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted &&
            type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
                return true;

        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric &&
            type2 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted)
            return true;

        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric &&
            type2 == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric)
            return true;

        if (type1 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted &&
            type2 == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted)
            return true;

        return false;
    }

    /// <summary>
    /// Chooses one of three routes. If the host published a proxy address, it connects straight to
    /// that address with the proxy password and proxy mode off. If both NAT types need it and
    /// proxies are allowed, it connects to the host's IP and port through the proxy. Otherwise it
    /// connects by GUID. A started connection moves to MPS_ConnectingToGameHost with a 4-second
    /// acceptance timeout.
    /// </summary>
    private bool ConnectToHost(HostData hostData)
    {
        DecodeHostData(hostData.comment);

        bool hasProxyIP = m_theirInfo.m_proxyIP.Length != 0; 
        bool needProxy = hasProxyIP || (m_allowProxy && 
            NeedsProxyToConnect(m_connectionTesterStatus, (ConnectionTesterStatus)m_theirInfo.m_connstatus));

        NetworkConnectionError error;
        if (needProxy)
        {
            Network.useProxy = !hasProxyIP;
            if(hasProxyIP)
                error = Network.Connect(m_theirInfo.m_proxyIP, m_theirInfo.m_proxyPort, Network.proxyPassword);
            else
                error = Network.Connect(hostData.ip, hostData.port, GetHostPassword(false));
            Log("Connect using proxy");
        }
        else
        {
            Log("Connect without proxy");
            Network.useProxy = false;
            error = Network.Connect(hostData.guid, GetHostPassword(false));
        }

        if (error == NetworkConnectionError.NoError)
        {
            m_multiplayerState = MPState.MPS_ConnectingToGameHost;
            Invoke("ServerAcceptanceTimeout", 4);
            Log("Found a host, trying to connect");
            return true;
        }

        Log("Could not start connection to hosted game: " + error);
        return false;
    }

    /// <summary>
    /// The transport link is up but the host hasn't accepted yet, so the 4-second timeout restarts
    /// for the acceptance RPC.
    /// </summary>
    void OnConnectedToServer()
    {
        Log("Connected to server");
        m_multiplayerState = MPState.MPS_AwaitingGameHostAcceptance;
        CancelInvoke("ServerAcceptanceTimeout");
        Invoke("ServerAcceptanceTimeout", 4);
    }

    /// <summary>
    /// Acts only if still connecting or awaiting acceptance, and then handles the timeout as a
    /// rejection.
    /// </summary>
    void ServerAcceptanceTimeout()
    {
        if(m_multiplayerState == MPState.MPS_AwaitingGameHostAcceptance ||
            m_multiplayerState == MPState.MPS_ConnectingToGameHost)
            ServerAcceptedRejectedConnection(false, networkView.viewID, networkView.viewID);
    }

    /// <summary>
    /// Reached from the host's RPC, from the timeout, or from ConnectionFailed. Acceptance starts
    /// heartbeats, sends our HostInfo, adopts the two view IDs the host allocated and enters
    /// MPS_Clienting. Rejection avoids that host for 300 seconds, disconnects without a popup and
    /// searches again with the same callbacks.
    /// </summary>
    [RPC]
    void ServerAcceptedRejectedConnection(bool accepted, NetworkViewID syncerID, NetworkViewID battleScreenID)
    {
        CancelInvoke("ServerAcceptanceTimeout");

        if (accepted)
        {
            StartHeartbeat();
            SendMyPlayerData();

            FactionBattleScreen battleScreen = FrontEndController.Instance.FindScreen("Faction Battle Screen") as FactionBattleScreen;
            battleScreen.networkViewID = battleScreenID;

            NetworkSyncer.Instance.networkViewID = syncerID;

            m_multiplayerState = MPState.MPS_Clienting;

            if (m_gameFoundDelegate != null)
                m_gameFoundDelegate();
        }
        else
        {
            m_GUIDSIShouldAvoid.Add(m_GUIDIAmConnectingTo, Time.realtimeSinceStartup);
            CurrentGameName = string.Empty;
            // Set to leaving so the disconnect counts as intentional, then set back to initialised
            // so SearchForGames requests a fresh host list.
            m_multiplayerState = MPState.MPS_LeavingGame;
            m_dontSpawnPopupOnDisconnect = true;
            Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Network.Disconnect", "ServerAcceptedRejectedConnection", 0);
            Debug.Log("Network.Disconnect from: ServerAcceptedRejectedConnection");
            Network.Disconnect(50);
            m_multiplayerState = MPState.MPS_FullyInitialised;
            SearchForGames(m_gameFoundDelegate, m_errorFindingGameDelegate);
        }
    }

    /// <summary>
    /// Unexpected disconnects show the popup; those flagged as self-started, or that happen while
    /// leaving, don't.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Log("Have been disconnected. Info: " + info);

        if (!m_dontSpawnPopupOnDisconnect && m_multiplayerState != MPState.MPS_LeavingGame)
            SpawnDisconnectedPopup("OnDisconnectedFromServer");   

        m_dontSpawnPopupOnDisconnect = false;
    }

    public void SetShowDisconnectPopup(bool show)
    {
        m_showDisconnectPopup = show;
    }

    /// <summary>
    /// Pauses the battle if one is running and shows a popup whose OK button calls
    /// LeaveFromDisconnectedPopup on this GameObject.
    /// </summary>
    private void SpawnDisconnectedPopup(string location)
    {
        if (m_showDisconnectPopup)
        {
            m_showDisconnectPopup = false;

            if (ControllerBattlefield.Instance != null)
                ControllerBattlefield.Instance.SetPauseGame(true, true);

            Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "SpawnDisconnectedPopup", location, 0);
            Debug.Log("SpawnDisconnectedPopup from: " + location);
            ConfirmPopup popup = (ConfirmPopup)FrontEndController.Instance.FindPopup("ConfirmPopup");
            popup.ShowInfoPopup("S_ATTENTION", "S_OPPONENT_LEFT_GAME", this.gameObject, "LeaveFromDisconnectedPopup", "S_OK");
        }
    }

    void LeaveFromDisconnectedPopup()
    {
        if (ControllerBattlefield.Instance != null)
            ControllerBattlefield.Instance.SetPauseGame(false, true);
        
        LeaveMultiplayer();
    }
    
    /// <summary>
    /// Reruns the connection test, which puts the state back in MPS_WaitingOnConnectionTest until
    /// Update finishes it.
    /// </summary>
    void OnFailedToConnect(NetworkConnectionError info)
    {
        Log("Could not connect to server: " + info);
        StartConnectionTest();

        if (m_errorFindingGameDelegate != null)
            m_errorFindingGameDelegate();
    }

    /// <summary>
    /// A failed connection is handled the same way as a rejection by the host.
    /// </summary>
    void ConnectionFailed(NetworkConnectionError info)
    {
        Log("Failed to connect to server: " + info);
        ServerAcceptedRejectedConnection(false, networkView.viewID, networkView.viewID);
    }

    /// <summary>
    /// Enters MPS_ServerOffline, which Ready still counts as ready.
    /// </summary>
    void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {
        Log("Could not connect to master server: " + info);
        m_multiplayerState = MPState.MPS_ServerOffline;

        if (m_errorFindingGameDelegate != null)
            m_errorFindingGameDelegate();
    }

    void OnMasterServerEvent(MasterServerEvent msEvent)
    {
        Log("OnMasterServerEvent: " + msEvent);
        switch (msEvent)
        {
            case MasterServerEvent.RegistrationFailedGameName:
                break;
            case MasterServerEvent.RegistrationFailedGameType:
                break;
            case MasterServerEvent.RegistrationFailedNoServer:
                m_multiplayerState = MPState.MPS_ServerOffline;
                break;
            // Non-friend hosts keep searching while they wait, so two waiting hosts can still find
            // each other; friend hosts only wait for their invitee.
            case MasterServerEvent.RegistrationSucceeded:
                if (m_multiplayerState == MPState.MPS_RegisteringWithMasterServer)
                {
                    m_multiplayerState = MPState.MPS_RegisteredWithMasterAwaitingClient;
                    

                    if (!JoiningFriendGame)
                        SearchForGames(m_gameFoundDelegate, m_errorFindingGameDelegate);
                }
                break;
            case MasterServerEvent.HostListReceived:
                InterrogateReceivedHostlist();
                break;
            default:
                break;
        }
    }

    public void SetJoiningFriendGame()
    {
        JoiningFriendGame = true;
    }

    public void SetInviteNameForHostingFreindGame(string name)
    {
        m_hostInfo.m_friendInviteName = name;
    }

    /// <summary>
    /// Names already dismissed by ClearInvites are skipped; null or empty input does nothing.
    /// </summary>
    public void SetInvites(string[] inviteHostNames )
    {
        if (inviteHostNames != null && inviteHostNames.Length > 0)
        {
            foreach (string name in inviteHostNames)
            {
                if (!m_alreadyDismissedInvites.Contains(name))
                {
                    m_inviteHostNames.Add(name);
                }
            }
        }
    }

    /// <summary>
    /// Ends any friend game flow and records the current invites as dismissed, so later SetInvites
    /// calls don't bring them back.
    /// </summary>
    public void ClearInvites()
    {
        JoiningFriendGame = false;
        m_alreadyDismissedInvites.AddRange(m_inviteHostNames);
        m_inviteHostNames.Clear();
        SetInviteNameForHostingFreindGame(string.Empty);
        OnlineServices.Instance.CancelInvites();
        OnlineServices.Instance.CancelInvites();
    }

    /// <summary>
    /// Binds a UDP socket to port 0 so the system picks a free port, closes it, and hosts on that
    /// port for one client. Proxy mode is used when proxies are allowed and the tester found
    /// restrictive NAT or no result. A failure enters MPS_FailedToHostLocally and is reported
    /// through the error callback.
    /// </summary>
    private void StartHostingGame()
    {
        m_multiplayerState = MPState.MPS_StartingHostingGame;

        Network.InitializeSecurity();
        bool useNat = !Network.HavePublicAddress();

        System.Net.Sockets.UdpClient client = new System.Net.Sockets.UdpClient(0);

        int port = ((System.Net.IPEndPoint)client.Client.LocalEndPoint).Port;

        client.Close();

        Log("Starting hosting on port " + port + " useNatPunchthrough? " + useNat);

        bool useProxy = m_connectionTesterStatus == ConnectionTesterStatus.LimitedNATPunchthroughSymmetric ||
            m_connectionTesterStatus == ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted ||
            m_connectionTesterStatus == ConnectionTesterStatus.Undetermined;

        if (m_allowProxy && useProxy)
            Network.useProxy = true;
        else
            Network.useProxy = false;

        NetworkConnectionError error = Network.InitializeServer(1, port, useNat);

        if (error != NetworkConnectionError.NoError)
        {
            Log("Error starting hosting: " + error);
            m_multiplayerState = MPState.MPS_FailedToHostLocally;

            if (m_errorFindingGameDelegate != null)
                m_errorFindingGameDelegate();
        }
    }

    /// <summary>
    /// A player GUID of "0" is handled as the proxy having no room: the session is left and
    /// MPS_ProxyFull is set. Otherwise the host string is built, the incoming password is set and
    /// the game is registered with the master server.
    /// </summary>
    void OnServerInitialized(NetworkPlayer nPlayer)
    {
        if (nPlayer.guid == "0")
        {
            // Copied first because LeaveMultiplayer clears the stored delegates.
            ErrorFindingGameDelegate errorDelegate = m_errorFindingGameDelegate;
            LeaveMultiplayer();
            m_multiplayerState = MPState.MPS_ProxyFull;

            if (errorDelegate != null)
                errorDelegate();

            return;
        }

        string host = ConstructHostString(nPlayer);
        // Must come after ConstructHostString, which refreshes m_hostInfo. The password is derived
        // from those fields, and a joining client derives the same value from the published copy.
        Network.incomingPassword = GetHostPassword(true);

        // Uses the name-faction-skill form that InterrogateReceivedHostlist parses.
        CurrentGameName = Game.Instance.multiPlayerProfile.PlayerName() + "-" + FactionManager.Instance.CurrentFaction.FactionID + "-" + m_hostInfo.m_skill;

        string gameName = "WH 40K: SOV" + (Versions.finalBuild ? string.Empty : " SOLROTO");
        if (JoiningFriendGame && !string.IsNullOrEmpty(m_hostInfo.m_friendInviteName))
        {
            CurrentGameName = m_hostInfo.m_friendInviteName;
            gameName += "-F";
        }
        MasterServer.RegisterHost(gameName, CurrentGameName, host);

        m_multiplayerState = MPState.MPS_RegisteringWithMasterServer;
    }
       
    /// <summary>
    /// Accepts only the first client, and only while not already hosting; any other client gets a
    /// rejection RPC. The accepted client receives two newly allocated view IDs, for the syncer and
    /// for the battle screen. Heartbeats then start and the game leaves the master server list.
    /// </summary>
    void OnPlayerConnected(NetworkPlayer player)
    {
        Log("OnPlayerConnected");
        if (Network.connections.Length > 1 || m_multiplayerState == MPState.MPS_Hosting)
        {
            Log("Telling connection to fuck off");
            networkView.RPC("ServerAcceptedRejectedConnection", player, false, null, null);
            Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_MULTIPLAYER, "Client connected", "Rejected", 0);
        }
        else
        {
            m_clientPlayer = player;
            FactionBattleScreen battleScreen = FrontEndController.Instance.FindScreen("Faction Battle Screen") as FactionBattleScreen;

            NetworkSyncer.Instance.networkViewID = Network.AllocateViewID();
            battleScreen.networkViewID = Network.AllocateViewID();
            networkView.RPC("ServerAcceptedRejectedConnection", player, true, NetworkSyncer.Instance.networkViewID,battleScreen.networkViewID);
            StartHeartbeat();

            OnlineServices.Instance.CancelInvites();

            MasterServer.UnregisterHost();

            m_multiplayerState = MPState.MPS_Hosting;

            if (m_gameFoundDelegate != null)
                m_gameFoundDelegate();
            Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_MULTIPLAYER, "Client connected", "Accepted", 0);
        }
    }

    /// <summary>
    /// Both sides send heartbeats every HEARTBEAT_REPEAT_TIME. ReceiveHeartbeat resets the timer,
    /// and Update checks it against HEARTBEAT_TIME_OUT.
    /// </summary>
    private void StartHeartbeat()
    {
        InvokeRepeating("SendHeartbeat", HEARTBEAT_REPEAT_TIME, HEARTBEAT_REPEAT_TIME);
        m_heartbeatTimer = 0;
    }
    private void EndHeartbeat()
    {
        CancelInvoke("SendHeartbeat");
        m_heartbeatTimer = -1;
    }
    private void SendHeartbeat()
    {
        networkView.RPC("ReceiveHeartbeat", RPCMode.Others);
    }
    [RPC]
    void ReceiveHeartbeat()
    {
        m_heartbeatTimer = 0;
    }

    /// <summary>
    /// Sent by the client after acceptance; the receiver decodes it into m_theirInfo.
    /// </summary>
    private void SendMyPlayerData()
    {
        string hostInfo = ConstructHostString(Network.player);

        networkView.RPC("RecieveOtherPlayerData", RPCMode.Others, hostInfo);
    }

    [RPC]
    void RecieveOtherPlayerData(string hostInfoString)
    {
        DecodeHostData(hostInfoString);
    }

    /// <summary>
    /// Only the accepted client leaving a hosted game triggers the popup.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        Log("OnPlayerDisconnected");

        if (m_multiplayerState == MPState.MPS_Hosting && player == m_clientPlayer)
        {
            SpawnDisconnectedPopup("OnPlayerDisconnected");
        }
    }

    /// <summary>
    /// Flags the disconnect as self-started so no popup appears, then stops the server and removes
    /// its master server entry.
    /// </summary>
    private void KillGameIAmHosting()
    {
        m_dontSpawnPopupOnDisconnect = true;
        Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_GAMEPLAY_BATTLE, "Network.Disconnect", "KillGameIAmHosting", 0);
        Debug.Log("Network.Disconnect from: KillGameIAmHosting");
        Network.Disconnect(50);
        MasterServer.UnregisterHost();
    }

    /// <summary>
    /// Debug overlay shown only in non-final builds with DEBUG on; labels turn red while Ready is
    /// false.
    /// </summary>
    public void OnGUI()
    {
        if (!Versions.finalBuild && DEBUG)
        {
            GUILayout.BeginArea( new Rect(10, 10, 6000, 600));

            GUIStyle style = new GUIStyle();
            style.fontSize = 25;
            if (!Ready())
                style.normal.textColor = Color.red;
            else
                style.normal.textColor = Color.grey;

            GUILayout.Label("internetReachability: " + Application.internetReachability, style);
            GUILayout.Label("m_multiplayerState: " + m_multiplayerState, style);
            GUILayout.Label("m_connectionTesterStatus: " + m_connectionTesterStatus, style);
            GUILayout.Label("ip: " + Network.player.ipAddress, style);
            GUILayout.Label("external ip: " + Network.player.externalIP, style);
            GUILayout.Label("port: " + Network.player.port, style);
            GUILayout.Label("external port: " + Network.player.externalPort, style);
            GUILayout.Label("Network.useProxy: " + Network.useProxy, style);

            GUILayout.Label("SOLROTO UserID: " + SERVERCOMMS.m_userID, style);
            GUILayout.Label("ELO: " + Game.Instance.multiPlayerProfile.GetELORanking(), style);

            if (JoiningFriendGame)
            {
                GUILayout.Label("JoiningFriendGame: " + JoiningFriendGame, style);
                if (HasPendingInvites())
                {
                    foreach (string name in m_inviteHostNames)
                    {
                        GUILayout.Label("\tInvite: " + name, style);
                    }
                }
                else
                {
                    GUILayout.Label("m_hostInfo.m_friendInviteName: " + m_hostInfo.m_friendInviteName, style);
                }
            }

            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Refreshes m_hostInfo from the current faction, profile, tester status and build, and returns
    /// it as XML. With proxy mode on, the given player's address and port are published as the
    /// proxy endpoint that ConnectToHost uses directly; otherwise those fields are emptied.
    /// </summary>
    private string ConstructHostString(NetworkPlayer nPlayer)
    {
        if (Network.useProxy)
        {
            m_hostInfo.m_proxyIP = nPlayer.ipAddress;
            m_hostInfo.m_proxyPort = nPlayer.port;
        }
        else
        {
            m_hostInfo.m_proxyIP = string.Empty;
            m_hostInfo.m_proxyPort = 0;
        }

        m_hostInfo.m_faction = FactionManager.Instance.CurrentFaction.DerivedFactionID;
        m_hostInfo.m_connstatus = (int)m_connectionTesterStatus;
        m_hostInfo.m_skill = Game.Instance.fileController.currentMultiplayerProfile.GetELORanking();
        m_hostInfo.m_name = Game.Instance.fileController.currentMultiplayerProfile.PlayerName();
        m_hostInfo.m_version = Versions.BUILD_REVISION;
        m_hostInfo.m_minVersion = Versions.LAST_COMPATABLE_BUILD_REVISION;

        XmlSerializer xs = new XmlSerializer(typeof(HostInfo));
        StringWriter textWriter = new StringWriter();
        
        xs.Serialize(textWriter, m_hostInfo);
        string ser = textWriter.ToString();
        textWriter.Close();

        return ser;
    }

    /// <summary>
    /// Passing true uses our own info, which sets the host's incoming password; passing false uses
    /// m_theirInfo, for a connecting client. Both combine two fixed parts with the hash text of the
    /// tester status name, the hash of the proxy IP and the skill, so host and client must hold
    /// matching HostInfo.
    /// </summary>
    private string GetHostPassword(bool forMe)
    {
        HostInfo host = forMe ? m_hostInfo : m_theirInfo;
        return HOST_PASS_P1 + "HOST_PASSWORD_PART2" + ((ConnectionTesterStatus)host.m_connstatus).ToString().GetHashCode().ToString() + host.m_proxyIP.GetHashCode().ToString()
            + host.m_skill.ToString();
    }

    /// <summary>
    /// Replaces m_theirInfo with the parsed XML; the null resolver stops external references from
    /// being resolved.
    /// </summary>
    private void DecodeHostData(string data)
    {
        StringReader textReader = new StringReader(data);
        XmlSerializer xs = new XmlSerializer(typeof(HostInfo));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        XmlReader xmlReader = XmlReader.Create(textReader, settings);
        m_theirInfo = (HostInfo)xs.Deserialize(xmlReader);

        xmlReader.Close();
        textReader.Close();
    }
    
    /// <summary>
    /// The scene arrives as an int and is cast back to Game.Scene.
    /// </summary>
    [RPC]
    void LoadLevelInternal(int level)
    {
        Game.Instance.LoadScene((Game.Scene)level);
    }

    /// <summary>
    /// Tells the other peer that this side's battlefield has finished loading; the receiver passes
    /// this to its load screen.
    /// </summary>
    public void BattlefieldLoadFinished()
    {
        networkView.RPC("OtherBattlefieldLoadFinished", RPCMode.Others);
    }

    [RPC]
    void OtherBattlefieldLoadFinished()
    {
        ControllerLoadScreen.Instance.RemoteLoadFinished();
    }
}
