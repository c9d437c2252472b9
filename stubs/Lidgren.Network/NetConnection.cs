// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

using System.Collections.Generic;
using System.Net;

namespace Lidgren.Network
{
    /// <summary>A connection to a remote peer. Its state is guarded by the owning peer's lock.</summary>
    public class NetConnection
    {
        internal NetConnection(IPEndPoint remote, double now)
        {
            RemoteEndPoint = remote;
            StartTime = now;
            LastHeard = now;
        }

        /// <summary>The remote peer's unique identifier.</summary>
        public long RemoteUniqueIdentifier { get; internal set; }

        /// <summary>The remote peer's address.</summary>
        public IPEndPoint RemoteEndPoint { get; }

        /// <summary>On the accepting side, the hail the connecting peer sent.</summary>
        public NetIncomingMessage RemoteHailMessage { get; internal set; }

        /// <summary>The current status.</summary>
        public NetConnectionStatus Status { get; internal set; }

        internal byte[] Hail;
        internal double StartTime;
        internal double LastHeard;
        internal double LastConnectSent;
        internal double LastHeartbeatSent;
        internal int NextSendSequence;
        internal int NextReceiveSequence;
        internal readonly Dictionary<int, byte[]> Unacked = new Dictionary<int, byte[]>();
        internal readonly Dictionary<int, double> UnackedSentAt = new Dictionary<int, double>();
        internal readonly Dictionary<int, byte[]> OutOfOrder = new Dictionary<int, byte[]>();
    }
}
