using System.Net;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using TalbeZo;

namespace NetLib
{
    /// <summary>
    /// A screen that talks over the network. Every such screen shares one
    /// NetworkManager, so a connection made on one screen lives on in the next.
    /// </summary>
    public abstract class NetworkGameScreen : GameScreen
    {
        protected static NetworkManager network = new NetworkManager();

        public NetworkGameScreen()
        {
        }

        /// <summary>
        /// Reads what arrived and hands each message to the screen; once the screen
        /// has removed itself, the rest stays queued for the screen that replaced it.
        /// </summary>
        protected void ProcessMessages()
        {
            NetIncomingMessage msg;
            while (ScreenManager.HasScreen(this) && (msg = network.Network.ReadMessage()) != null)
            {
                switch (msg.MessageType)
                {
                    case NetIncomingMessageType.DiscoveryRequest:
                        OnDiscoveryRequest(msg.SenderEndPoint);
                        break;
                    case NetIncomingMessageType.DiscoveryResponse:
                        string response = msg.ReadString();
                        int split = response.LastIndexOf('_');
                        OnDiscoveryResponse(msg.SenderConnection, msg.SenderEndPoint, response.Substring(0, split), response.Substring(split + 1));
                        break;
                    case NetIncomingMessageType.StatusChanged:
                        OnStatusChange(msg.SenderConnection, (NetConnectionStatus)msg.ReadByte());
                        break;
                    case NetIncomingMessageType.Data:
                        OnUserMessage(msg.SenderConnection, msg.ReadString());
                        break;
                }
                network.Network.Recycle(msg);
            }
        }

        public virtual void OnUserMessage(NetConnection conn, string msg) { }

        public virtual void OnStatusChange(NetConnection conn, NetConnectionStatus status) { }

        public virtual void OnDiscoveryRequest(IPEndPoint remoteEndPoint) { }

        public virtual void OnDiscoveryResponse(NetConnection conn, IPEndPoint endpoint, string serverName, string gameState) { }

        /// <summary>
        /// Clears the screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(Color.Black);
        }
    }
}
