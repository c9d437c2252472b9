namespace NetLib
{
    /// <summary>
    /// The host tells every player that all are ready.
    /// </summary>
    public class EveryOneReadyMessage : Message
    {
    }
}
