namespace NetLib
{
    /// <summary>
    /// The host tells every player that a player left the lobby.
    /// </summary>
    public class LobbyDisconnectMessage : Message
    {
        public long PlayerID;
        public string PlayerName;
    }
}
