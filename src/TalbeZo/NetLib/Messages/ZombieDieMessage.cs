namespace NetLib
{
    /// <summary>
    /// A zombie was shot: every player plays a death sound.
    /// </summary>
    public class ZombieDieMessage : Message
    {
    }
}
