using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// The host set off an explosion at a point.
    /// </summary>
    public class PlayerExplodeEvent : Message
    {
        public Point pos;
    }
}
