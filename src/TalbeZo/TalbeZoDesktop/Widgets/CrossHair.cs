using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeZo
{
    /// <summary>
    /// A player's crosshair: where the player aims, and the player's score.
    /// </summary>
    public class CrossHair
    {
        /// <summary>
        /// The network id of the player; 0 is this player.
        /// </summary>
        public long PlayerId;
        public int Score;
        public Vector2 Position;

        Texture2D CrossHairTex;

        public void SetTex(Texture2D tex)
        {
            CrossHairTex = tex;
        }

        /// <summary>
        /// Draws the crosshair centred on its position.
        /// </summary>
        public void Draw(SpriteBatch sb, Color color)
        {
            sb.Draw(CrossHairTex, Position, null, color, 0, new Vector2(CrossHairTex.Width / 2, CrossHairTex.Height / 2), 1f, SpriteEffects.None, 0);
        }
    }
}
