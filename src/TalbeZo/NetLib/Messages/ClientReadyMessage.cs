namespace NetLib
{
    /// <summary>
    /// A player's game screen has loaded and waits for the host.
    /// </summary>
    public class ClientReadyMessage : Message
    {
    }
}
