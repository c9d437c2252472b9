namespace NetLib
{
    /// <summary>
    /// The host tells every player which level starts.
    /// </summary>
    public class NextLevelMessage : Message
    {
        public int lvlnumber;
    }
}
