using Microsoft.Xna.Framework;

namespace NetLib
{
    /// <summary>
    /// Where the host's scrolling sky, road and buildings are.
    /// </summary>
    public class BackgroundPosMessage : Message
    {
        public Vector2 backgroundTilePos1;
        public Vector2 backgroundTilePos2;
        public Vector2 groundTilePos1;
        public Vector2 groundTilePos2;
        public Vector2 buildingTilePos1;
        public Vector2 buildingTilePos2;
    }
}
