using System;
using System.Text.Json;

namespace NetLib
{
    /// <summary>
    /// The base of every message the game sends. On the wire a message is its
    /// type name, a colon, and its fields as JSON.
    /// </summary>
    public abstract class Message
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// The string the network sends for this message.
        /// </summary>
        public string SerializeData()
        {
            return GetType().Name + ":" + JsonSerializer.Serialize(this, GetType(), options);
        }

        /// <summary>
        /// Makes the message of the right type, with its fields, from the string the network sent.
        /// </summary>
        public static Message DeserializeData(string data)
        {
            int split = data.IndexOf(':');
            Type type = Type.GetType(typeof(Message).Namespace + "." + data.Substring(0, split), true);
            return (Message)JsonSerializer.Deserialize(data.Substring(split + 1), type, options);
        }
    }
}
