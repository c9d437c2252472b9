// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

using System;
using System.Collections.Generic;
using System.Net;

namespace Lidgren.Network
{
    /// <summary>Settings for a <see cref="NetPeer"/>.</summary>
    public class NetPeerConfiguration
    {
        private readonly HashSet<NetIncomingMessageType> enabled = new HashSet<NetIncomingMessageType>();

        /// <summary>Creates a configuration for the given application identifier.</summary>
        public NetPeerConfiguration(string appIdentifier)
        {
            AppIdentifier = appIdentifier ?? throw new ArgumentNullException(nameof(appIdentifier));
            string env = Environment.GetEnvironmentVariable("LIDGREN_BROADCAST_ADDRESS");
            BroadcastAddress = env != null && IPAddress.TryParse(env, out IPAddress address)
                ? address
                : IPAddress.Parse("127.255.255.255");
        }

        /// <summary>Only peers with the same identifier talk to each other.</summary>
        public string AppIdentifier { get; }

        /// <summary>The local UDP port to bind; 0 means any free port.</summary>
        public int Port { get; set; }

        /// <summary>Where DiscoverLocalPeers sends its request.</summary>
        public IPAddress BroadcastAddress { get; set; }

        /// <summary>Seconds of silence after which a connection is dropped.</summary>
        public float ConnectionTimeout { get; set; } = 5f;

        /// <summary>Lets messages of the given type reach the application.</summary>
        public void EnableMessageType(NetIncomingMessageType type)
        {
            lock (enabled)
                enabled.Add(type);
        }

        internal bool IsMessageTypeEnabled(NetIncomingMessageType type)
        {
            if (type == NetIncomingMessageType.StatusChanged || type == NetIncomingMessageType.Data)
                return true;
            lock (enabled)
                return enabled.Contains(type);
        }
    }
}
