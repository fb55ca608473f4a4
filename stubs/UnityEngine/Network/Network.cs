// Stand-in for UnityEngine.Network (Unity 4 legacy networking): one process and no peers. This process can
// become a server; a connection to anyone else fails. The network messages (OnServerInitialized, ...) reach
// every active script a frame later, as Unity sends them.
using System.Collections;

namespace UnityEngine
{
    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
    }

    public sealed class Network
    {
        private const string ProcessGuid = "1";
        private const string LoopbackIP = "127.0.0.1";

        private static NetworkPeerType s_peerType = NetworkPeerType.Disconnected;
        private static int s_listenPort;
        private static int s_lastViewID;
        internal static int s_maxConnections;

        /// <summary>
        /// These settings are only stored; no connection uses them.
        /// </summary>
        public static string connectionTesterIP { get; set; }
        public static int connectionTesterPort { get; set; }
        public static string natFacilitatorIP { get; set; }
        public static int natFacilitatorPort { get; set; }
        public static string proxyIP { get; set; }
        public static int proxyPort { get; set; }
        public static string proxyPassword { get; set; }
        public static bool useProxy { get; set; }
        public static string incomingPassword { get; set; }
        public static int minimumAllocatableViewIDs { get; set; }

        public static bool isServer
        {
            get { return s_peerType == NetworkPeerType.Server; }
        }

        public static NetworkPlayer player
        {
            get { return isServer ? new NetworkPlayer(0, LoopbackIP, s_listenPort, ProcessGuid) : new NetworkPlayer(-1, LoopbackIP, 0, ProcessGuid); }
        }

        // No peer ever connects.
        public static NetworkPlayer[] connections
        {
            get { return new NetworkPlayer[0]; }
        }

        /// <summary>
        /// useNat is ignored and no socket is opened.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            s_peerType = NetworkPeerType.Server;
            s_listenPort = listenPort;
            s_maxConnections = connections;
            SendToAll("OnServerInitialized", player);
            return NetworkConnectionError.NoError;
        }

        // Nothing to secure: there are no peers.
        public static void InitializeSecurity()
        {
        }

        public static NetworkConnectionError Connect(string IP, int remotePort, string password)
        {
            return FailConnection();
        }

        public static NetworkConnectionError Connect(string[] IPs, int remotePort, string password)
        {
            return FailConnection();
        }

        public static NetworkConnectionError Connect(string GUID, string password)
        {
            return FailConnection();
        }

        /// <summary>
        /// The timeout is ignored; the stop takes effect at once.
        /// </summary>
        public static void Disconnect(int timeout)
        {
            if (s_peerType == NetworkPeerType.Disconnected)
                return;
            s_peerType = NetworkPeerType.Disconnected;
            s_listenPort = 0;
            s_maxConnections = 0;
            SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        public static NetworkViewID AllocateViewID()
        {
            return new NetworkViewID(++s_lastViewID);
        }

        // One process on this machine: nothing stands between it and itself, so no NAT.
        public static bool HavePublicAddress()
        {
            return true;
        }

        /// <summary>
        /// Answers at once, where Unity first gives Undetermined while its test runs.
        /// </summary>
        public static ConnectionTesterStatus TestConnection(bool forceTest = false)
        {
            return ConnectionTesterStatus.PublicIPIsConnectable;
        }

        public static ConnectionTesterStatus TestConnectionNAT(bool forceTest = false)
        {
            return ConnectionTesterStatus.PublicIPIsConnectable;
        }

        // The attempt starts, then fails: there is nobody to connect to.
        private static NetworkConnectionError FailConnection()
        {
            SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            return NetworkConnectionError.NoError;
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (Object found in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                MonoBehaviour target = (MonoBehaviour)found;
                target.StartCoroutine(SendNextFrame(target, message, arg));
            }
        }

        private static IEnumerator SendNextFrame(MonoBehaviour target, string message, object arg)
        {
            yield return null;
            Engine.Invoke(target, message, new object[] { arg });
        }
    }
}
