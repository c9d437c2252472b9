using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// A player shot at a point: the host checks it against its zombies.
    /// </summary>
    public class PlayerShootEvent : Message
    {
        public Point pos;
    }
}
