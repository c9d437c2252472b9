using System.Collections.Generic;
using System.Net;
using Lidgren.Network;

namespace NetLib
{
    /// <summary>
    /// The game's one network peer: hosts a game or looks for one, and sends the game's messages.
    /// </summary>
    public class NetworkManager
    {
        /// <summary>
        /// The Lidgren peer.
        /// </summary>
        public NetPeer Network;

        /// <summary>
        /// The lines of network and chat messages the screens show.
        /// </summary>
        public TextDisplay TextDisplay = new TextDisplay();

        bool isHosting;

        /// <summary>
        /// Starts a peer that hosts the game on the port and answers discovery.
        /// </summary>
        public void HostGame(string gameName, int port)
        {
            ShutDown();
            NetPeerConfiguration config = new NetPeerConfiguration(gameName);
            config.Port = port;
            config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
            Network = new NetPeer(config);
            Network.Start();
            isHosting = true;
        }

        /// <summary>
        /// Starts a peer on any free port and asks for the games hosted on the port.
        /// </summary>
        public void LookForGame(string gameName, int port)
        {
            ShutDown();
            NetPeerConfiguration config = new NetPeerConfiguration(gameName);
            config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
            Network = new NetPeer(config);
            Network.Start();
            Network.DiscoverLocalPeers(port);
        }

        public bool IsHosting()
        {
            return isHosting;
        }

        /// <summary>
        /// Tells every connection and stops the peer.
        /// </summary>
        public void ShutDown()
        {
            if (Network != null)
                Network.Shutdown("Bye");
            isHosting = false;
        }

        /// <summary>
        /// Sends the message to every connection.
        /// </summary>
        public void SendMessage(Message msg, NetDeliveryMethod method)
        {
            List<NetConnection> connections = Network.Connections;
            if (connections.Count > 0)
                Network.SendMessage(Network.CreateMessage(msg.SerializeData()), connections, method, 0);
        }

        public void SendMessageTo(Message msg, NetConnection conn, NetDeliveryMethod method)
        {
            Network.SendMessage(Network.CreateMessage(msg.SerializeData()), conn, method);
        }

        public void SendMessageExcept(Message msg, NetConnection conn, NetDeliveryMethod method)
        {
            SendMessageExcept(msg.SerializeData(), conn, method);
        }

        /// <summary>
        /// Sends the message string to every connection but one.
        /// </summary>
        public void SendMessageExcept(string msg, NetConnection conn, NetDeliveryMethod method)
        {
            List<NetConnection> connections = Network.Connections;
            connections.Remove(conn);
            if (connections.Count > 0)
                Network.SendMessage(Network.CreateMessage(msg), connections, method, 0);
        }

        /// <summary>
        /// Answers a discovery request with "server name_state".
        /// </summary>
        public void SendDiscoveryResponse(string response, IPEndPoint endpoint)
        {
            Network.SendDiscoveryResponse(Network.CreateMessage(response), endpoint);
        }
    }
}
