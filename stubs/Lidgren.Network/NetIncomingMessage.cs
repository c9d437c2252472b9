// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

using System.IO;
using System.Net;

namespace Lidgren.Network
{
    /// <summary>A message received by a peer, read front to back.</summary>
    public class NetIncomingMessage
    {
        private readonly BinaryReader reader;

        internal NetIncomingMessage(NetIncomingMessageType type, byte[] data, NetConnection sender, IPEndPoint senderEndPoint)
        {
            MessageType = type;
            SenderConnection = sender;
            SenderEndPoint = senderEndPoint;
            reader = new BinaryReader(new MemoryStream(data ?? new byte[0], false));
        }

        /// <summary>What kind of message this is.</summary>
        public NetIncomingMessageType MessageType { get; }

        /// <summary>The connection it came from; null for discovery messages.</summary>
        public NetConnection SenderConnection { get; }

        /// <summary>The address it came from.</summary>
        public IPEndPoint SenderEndPoint { get; }

        /// <summary>Reads the next string.</summary>
        public string ReadString()
        {
            return reader.ReadString();
        }

        /// <summary>Reads the next byte.</summary>
        public byte ReadByte()
        {
            return reader.ReadByte();
        }
    }
}
