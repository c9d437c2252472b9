namespace NetLib
{
    /// <summary>
    /// The host tells the other players that a player joined the lobby.
    /// </summary>
    public class LobbyJoinMessage : Message
    {
        public long PlayerId;
        public string PlayerName;
    }
}
