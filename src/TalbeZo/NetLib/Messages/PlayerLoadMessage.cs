namespace NetLib
{
    /// <summary>
    /// The host tells the other players that a player has loaded into the game.
    /// </summary>
    public class PlayerLoadMessage : Message
    {
        public long PlayerId;
        public string PlayerName;
    }
}
