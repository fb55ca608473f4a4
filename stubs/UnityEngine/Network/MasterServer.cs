// Stand-in for UnityEngine.MasterServer and UnityEngine.HostData (Unity 4 legacy networking): the master
// server's host list lives in this process. Its answers come as OnMasterServerEvent a frame later.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class HostData
    {
        public string gameType;
        public string gameName;
        public string comment;
        public int connectedPlayers;
        public int playerLimit;
        public string[] ip;
        public int port;
        public string guid;
    }

    public sealed class MasterServer
    {
        private static readonly List<HostData> s_registered = new List<HostData>();
        private static HostData[] s_hostList = new HostData[0];

        /// <summary>
        /// Only stored: no master server is contacted at this address or port.
        /// </summary>
        public static string ipAddress { get; set; }
        public static int port { get; set; }

        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            MasterServerEvent result;
            if (!Network.isServer)
                result = MasterServerEvent.RegistrationFailedNoServer;
            else if (string.IsNullOrEmpty(gameTypeName))
                result = MasterServerEvent.RegistrationFailedGameType;
            else if (string.IsNullOrEmpty(gameName))
                result = MasterServerEvent.RegistrationFailedGameName;
            else
            {
                UnregisterHost();
                NetworkPlayer me = Network.player;
                HostData host = new HostData();
                host.gameType = gameTypeName;
                host.gameName = gameName;
                host.comment = comment;
                host.connectedPlayers = 1 + Network.connections.Length;
                host.playerLimit = 1 + Network.s_maxConnections;
                host.ip = new string[] { me.ipAddress };
                host.port = me.port;
                host.guid = me.guid;
                s_registered.Add(host);
                result = MasterServerEvent.RegistrationSucceeded;
            }
            Network.SendToAll("OnMasterServerEvent", result);
        }

        public static void UnregisterHost()
        {
            string guid = Network.player.guid;
            s_registered.RemoveAll(h => h.guid == guid);
        }

        public static void RequestHostList(string gameTypeName)
        {
            // The list is filled at once, before HostListReceived arrives, whereas Unity's poll
            // gives the new list only after the master server answers.
            s_hostList = s_registered.FindAll(h => h.gameType == gameTypeName).ToArray();
            Network.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived);
        }

        public static HostData[] PollHostList()
        {
            return (HostData[])s_hostList.Clone();
        }

        public static void ClearHostList()
        {
            s_hostList = new HostData[0];
        }
    }
}
