using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// Where a player's crosshair is.
    /// </summary>
    public class CrosshairPosMessage : Message
    {
        public long PlayerId;
        public Vector2 pos;
    }
}
