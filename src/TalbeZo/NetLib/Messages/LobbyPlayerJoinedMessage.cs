namespace NetLib
{
    /// <summary>
    /// The host tells a player who joined the lobby about a player already there.
    /// </summary>
    public class LobbyPlayerJoinedMessage : Message
    {
        public long PlayerId;
        public string PlayerName;
    }
}
