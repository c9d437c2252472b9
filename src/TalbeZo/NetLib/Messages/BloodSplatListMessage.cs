using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// Where the host's 15 blood splats are.
    /// </summary>
    public class BloodSplatListMessage : Message
    {
        public Vector2[] pos = new Vector2[15];
    }
}
