namespace NetLib
{
    /// <summary>
    /// The host tells every player that a player left the game.
    /// </summary>
    public class GameDisconnectMessage : Message
    {
        public long PlayerID;
        public string PlayerName;
    }
}
