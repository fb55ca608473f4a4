// Stand-in for the value types of Unity 4 legacy networking (Unity engine): NetworkViewID, NetworkPlayer,
// NetworkMessageInfo, the [RPC] attribute and the enums the game switches on.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }

    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6,
    }

    public enum NetworkConnectionError
    {
        NoError = 0,
        ConnectionFailed = 15,
    }

    /// <summary>
    /// Only Disconnected is named in this stub; Unity also has LostConnection (20), which has no
    /// name here.
    /// </summary>
    public enum NetworkDisconnection
    {
        Disconnected = 19,
    }

    public enum MasterServerEvent
    {
        RegistrationFailedGameName = 0,
        RegistrationFailedGameType = 1,
        RegistrationFailedNoServer = 2,
        RegistrationSucceeded = 3,
        HostListReceived = 4,
    }

    /// <summary>
    /// This stub names only some of Unity's statuses; Unity also has the values 0, 1, 4, 7 and 8
    /// (the private-IP, no-server-started and full-cone or address-restricted NAT cases), which
    /// have no names here.
    /// </summary>
    public enum ConnectionTesterStatus
    {
        Error = -2,
        Undetermined = -1,
        PublicIPIsConnectable = 2,
        PublicIPPortBlocked = 3,
        LimitedNATPunchthroughPortRestricted = 5,
        LimitedNATPunchthroughSymmetric = 6,
    }

    public struct NetworkViewID
    {
        private int m_id;

        internal NetworkViewID(int id)
        {
            m_id = id;
        }

        public static NetworkViewID unassigned
        {
            get { return new NetworkViewID(0); }
        }

        public static bool operator ==(NetworkViewID a, NetworkViewID b)
        {
            return a.m_id == b.m_id;
        }

        public static bool operator !=(NetworkViewID a, NetworkViewID b)
        {
            return a.m_id != b.m_id;
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID && this == (NetworkViewID)other;
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        public override string ToString()
        {
            return m_id == 0 ? "Unassigned" : "ViewID " + m_id;
        }
    }

    public struct NetworkPlayer
    {
        private int m_index;
        private string m_ipAddress;
        private int m_port;
        private string m_guid;

        internal NetworkPlayer(int index, string ipAddress, int port, string guid)
        {
            m_index = index;
            m_ipAddress = ipAddress;
            m_port = port;
            m_guid = guid;
        }

        public string ipAddress
        {
            get { return m_ipAddress; }
        }

        public int port
        {
            get { return m_port; }
        }

        // No NAT: the outside sees the same address.
        public string externalIP
        {
            get { return m_ipAddress; }
        }

        public int externalPort
        {
            get { return m_port; }
        }

        public string guid
        {
            get { return m_guid; }
        }

        public static bool operator ==(NetworkPlayer a, NetworkPlayer b)
        {
            return a.m_index == b.m_index;
        }

        public static bool operator !=(NetworkPlayer a, NetworkPlayer b)
        {
            return a.m_index != b.m_index;
        }

        public override bool Equals(object other)
        {
            return other is NetworkPlayer && this == (NetworkPlayer)other;
        }

        public override int GetHashCode()
        {
            return m_index;
        }

        public override string ToString()
        {
            return m_index.ToString();
        }
    }

    public struct NetworkMessageInfo
    {
        private NetworkPlayer m_sender;
        private double m_timestamp;
        private NetworkView m_networkView;

        internal NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView view)
        {
            m_sender = sender;
            m_timestamp = timestamp;
            m_networkView = view;
        }

        public NetworkPlayer sender
        {
            get { return m_sender; }
        }

        public double timestamp
        {
            get { return m_timestamp; }
        }

        public NetworkView networkView
        {
            get { return m_networkView; }
        }
    }
}
