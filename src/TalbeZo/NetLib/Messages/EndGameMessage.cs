namespace NetLib
{
    /// <summary>
    /// The host tells every player that the last level is over.
    /// </summary>
    public class EndGameMessage : Message
    {
    }
}
