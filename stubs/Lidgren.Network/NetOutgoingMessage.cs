// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

using System.IO;

namespace Lidgren.Network
{
    /// <summary>A message being written for sending.</summary>
    public class NetOutgoingMessage
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        internal NetOutgoingMessage()
        {
            writer = new BinaryWriter(stream);
        }

        /// <summary>Appends a string.</summary>
        public void Write(string value)
        {
            writer.Write(value ?? string.Empty);
        }

        /// <summary>Appends a byte.</summary>
        public void Write(byte value)
        {
            writer.Write(value);
        }

        internal byte[] Data
        {
            get
            {
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
