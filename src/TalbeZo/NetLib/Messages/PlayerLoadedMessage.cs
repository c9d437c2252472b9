namespace NetLib
{
    /// <summary>
    /// The host tells a player who has loaded about a player already in the game.
    /// </summary>
    public class PlayerLoadedMessage : Message
    {
        public long PlayerId;
        public string PlayerName;
    }
}
