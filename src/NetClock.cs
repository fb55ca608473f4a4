/*
 * Keeps a shared network clock as a tick offset from local UTC. SyncroniseWatches reads the time
 * from an NTP server, zeroes the local clock at the current moment, and sends the NTP ticks to
 * other peers by RPC. Each peer reads NTP itself and shifts its own zero by the difference, so
 * every clock counts from roughly the same instant. NetworkTime and NetworkTimeSeconds read
 * elapsed time through the singleton. OnSerializeNetworkView compares peers and logs drift beyond
 * 0.3 seconds.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;

public class NetClock : MonoBehaviour
{
	/// <summary>
	/// Local UTC ticks, in 100 ns units, treated as time zero. Until a sync it is 0, so NetworkTime
	/// returns raw UtcNow ticks.
	/// </summary>
	private long m_netZeroTime = 0L;

	public static NetClock Instance { get; private set; }
	private void Awake()
	{
		// The first instance wins, and later duplicates destroy their whole GameObject.
		if (Instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(this);
	}

	DateTime networkTime;
	
	public void SyncroniseWatches()
	{		
		// Blocks the calling thread on DNS and a UDP exchange with a 3 second receive timeout; the
		// socket throws if no reply arrives.
		long theirNetTicks = GetNetworkTime().Ticks;
		InitialiseNetworkTime(DateTime.UtcNow.Ticks);
		
		string theirNetTicksString = theirNetTicks.ToString();
		networkView.RPC( "RemoteInitialiseNetworkTime", RPCMode.Others, theirNetTicksString );
	}

	private void OnSerializeNetworkView( BitStream stream, NetworkMessageInfo info )
	{
		float netTime = NetworkTimeSeconds();
		// The same call writes on send and reads on receive, so when reading, netTime is replaced
		// by the peer's value before the difference is taken.
		stream.Serialize( ref netTime );
	
		if( stream.isReading )
		{
			float timeDiff = netTime - NetworkTimeSeconds();
			if( timeDiff >  0.3f || timeDiff < -0.3f )
			{
				DebugOut.Log( "Network time has wandered by: " + timeDiff.ToString( "0.00" ) );
			}
		}
	}

	public static long NetworkTime()
	{
		if ( Instance != null )
		{
			return (DateTime.UtcNow.Ticks - Instance.m_netZeroTime);
		}

		return 0L;
	}
	
	public static float NetworkTimeSeconds()
	{
		if( Instance != null )
		{
			// Ticks are 100 ns, so multiplying by 1e-7 gives seconds.
			return NetworkTime() * 1e-7f;
		}
		return 0.0f;
	}

	private void InitialiseNetworkTime( long zeroTime )
	{
		m_netZeroTime = zeroTime;
	}
	
	[RPC]
	private void RemoteInitialiseNetworkTime( string theirNetTicksString, NetworkMessageInfo info )
	{
		long theirNetTicks = long.Parse( theirNetTicksString );
		DateTime localNetTime = GetNetworkTime();

		// For example, if this peer's NTP reading is 5,000,000 ticks later than the sender's, the
		// zero moves 0.5 s back. NetworkTime then starts near 0.5 s, matching the time elapsed on
		// the sender since it zeroed.
		InitialiseNetworkTime( DateTime.UtcNow.Ticks - (localNetTime.Ticks - theirNetTicks));
	}
	
	public static DateTime GetNetworkTime()
	{
		//default Windows time server
		string ntpServer = "time.windows.com";
		
		// NTP message size (RFC 2030)
		byte[] ntpData = new byte[48];
		
		//Setting the Leap Indicator, Version Number and Mode values
		ntpData[0] = 0x1B; //LI = 0 (no warning), VN = 3 (IPv4 only), Mode = 3 (Client Mode)
		

		IPAddress[] addresses = Dns.GetHostEntry(ntpServer).AddressList;
		// Uses the first resolved address and UDP port 123, the NTP port.
		IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], 123);
		Socket socket = new Socket(ipEndPoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);		
		socket.ReceiveTimeout = 3000;
		socket.Connect(ipEndPoint);
		
		socket.Send(ntpData);
		socket.Receive(ntpData);
		socket.Close();
		
		//Get the seconds part
		ulong intPart = (ulong)BitConverter.ToUInt32(ntpData, 40);
		
		//Get the seconds fraction
		ulong fractPart = (ulong)BitConverter.ToUInt32(ntpData, 44);
		
		//Convert From big-endian to little-endian
		intPart = SwapEndianness(intPart);
		fractPart = SwapEndianness(fractPart);
		
		// Bytes 40 to 47 are the transmit timestamp: seconds since 1900, then a fraction in units
		// of 1/2^32 second. For example, seconds 2 and fraction 0x80000000 give 2000 + 500 = 2500
		// ms.
		var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

		//**UTC** time
		DateTime networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);
		return networkDateTime;
	}

	/// <summary>
	/// Reverses the four bytes of the low 32 bits, for example 0x11223344 becomes 0x44332211.
	/// </summary>
	static uint SwapEndianness(ulong x)
	{
		return (uint) (((x & 0x000000ff) << 24) +
		               ((x & 0x0000ff00) << 8) +
		               ((x & 0x00ff0000) >> 8) +
		               ((x & 0xff000000) >> 24));
	}
}
