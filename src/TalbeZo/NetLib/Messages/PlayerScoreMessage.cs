using System.Collections.Generic;

namespace NetLib
{
    /// <summary>
    /// Every player's score, by player id.
    /// </summary>
    public class PlayerScoreMessage : Message
    {
        public List<long> PlayerId = new List<long>();
        public List<int> PlayerScore = new List<int>();
    }
}
