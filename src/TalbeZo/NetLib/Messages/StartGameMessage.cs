namespace NetLib
{
    /// <summary>
    /// The host starts the game from the lobby.
    /// </summary>
    public class StartGameMessage : Message
    {
    }
}
