namespace NetLib
{
    /// <summary>
    /// A line of chat, with its sender's name.
    /// </summary>
    public class ChatMessage : Message
    {
        public string chat;
    }
}
