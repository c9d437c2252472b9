using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// The host's 30 zombies: their rotation, place and texture.
    /// </summary>
    public class ZombieListMessage : Message
    {
        public float[] Rotation = new float[30];
        public Vector2[] pos = new Vector2[30];
        public string[] texType = new string[30];
    }
}
