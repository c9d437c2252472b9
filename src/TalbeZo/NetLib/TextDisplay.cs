using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NetLib
{
    /// <summary>
    /// The lines of network and chat messages a screen shows, newest last.
    /// </summary>
    public class TextDisplay
    {
        const int DefaultMaxMessages = 15;

        List<string> lines = new List<string>();
        List<Color> colors = new List<Color>();

        /// <summary>
        /// How many lines are kept; the oldest go first.
        /// </summary>
        public int MaxMessages = DefaultMaxMessages;

        public void AddText(string text, Color color)
        {
            lines.Add(text);
            colors.Add(color);
            while (lines.Count > MaxMessages)
            {
                lines.RemoveAt(0);
                colors.RemoveAt(0);
            }
        }

        /// <summary>
        /// Adds the line only when it differs from the newest one.
        /// </summary>
        public void AddNewText(string text, Color color)
        {
            if (lines.Count == 0 || lines[lines.Count - 1] != text)
                AddText(text, color);
        }

        public void Clear()
        {
            lines.Clear();
            colors.Clear();
        }

        public void ResetMaxMessage()
        {
            MaxMessages = DefaultMaxMessages;
        }

        /// <summary>
        /// Draws the newest line at the point and the older ones above it.
        /// </summary>
        public void DrawReverse(SpriteBatch sb, SpriteFont font, Vector2 pos, float scale)
        {
            int first = System.Math.Max(0, lines.Count - MaxMessages);
            for (int i = lines.Count - 1; i >= first; i--)
            {
                sb.DrawString(font, lines[i], pos, colors[i], 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                pos.Y -= font.LineSpacing * scale;
            }
        }
    }
}
