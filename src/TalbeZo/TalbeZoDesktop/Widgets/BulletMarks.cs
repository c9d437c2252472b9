using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeZo
{
    /// <summary>
    /// The holes left where shots went; the texture holds six marks side by side.
    /// </summary>
    public class BulletMarks
    {
        Texture2D BulletMarksTex;
        List<int> BulletNos = new List<int>();
        List<Vector2> Positions = new List<Vector2>();

        public BulletMarks(Texture2D tex)
        {
            BulletMarksTex = tex;
        }

        /// <summary>
        /// Leaves mark number bulletno (0 to 5) at a point.
        /// </summary>
        public void Add(int bulletno, Vector2 pos)
        {
            BulletNos.Add(bulletno);
            Positions.Add(pos);
        }

        /// <summary>
        /// Draws every mark centred on its point.
        /// </summary>
        public void Draw(SpriteBatch sb, float scale)
        {
            int markWidth = BulletMarksTex.Width / 6;
            for (int i = 0; i < Positions.Count; i++)
            {
                Rectangle source = new Rectangle(BulletNos[i] * markWidth, 0, markWidth, BulletMarksTex.Height);
                sb.Draw(BulletMarksTex, Positions[i], source, Color.White, 0, new Vector2(markWidth / 2, BulletMarksTex.Height / 2), scale, SpriteEffects.None, 0);
            }
        }
    }
}
