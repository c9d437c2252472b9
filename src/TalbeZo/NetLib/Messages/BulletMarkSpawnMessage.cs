using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// A player shot in the lobby: the bullet mark and where it is.
    /// </summary>
    public class BulletMarkSpawnMessage : Message
    {
        public int bulletno;
        public Vector2 pos;
    }
}
