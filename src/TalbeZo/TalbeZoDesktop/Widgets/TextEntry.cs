using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalbeZo
{
    /// <summary>
    /// A line of text the player types into while it is active, drawn after its base text.
    /// </summary>
    public class TextEntry
    {
        public string Text = "";
        public bool IsActive;
        public int charlimit;

        string baseText;
        float layerDepth;
        KeyboardState prevState, nowState;

        public TextEntry(bool isActive, string baseText, int charlimit, float layerDepth = 0f)
        {
            IsActive = isActive;
            this.baseText = baseText;
            this.charlimit = charlimit;
            this.layerDepth = layerDepth;
        }

        public void SetBaseText(string text)
        {
            baseText = text;
        }

        /// <summary>
        /// True when the key went down in the last Update.
        /// </summary>
        public bool KeyPress(Keys key)
        {
            return prevState.IsKeyUp(key) && nowState.IsKeyDown(key);
        }

        /// <summary>
        /// Types the keys that went down into Text while active: letters, digits and
        /// space within charlimit, Back deletes the last character.
        /// </summary>
        public void Update(KeyboardState prev, KeyboardState now)
        {
            prevState = prev;
            nowState = now;
            if (!IsActive)
                return;

            bool shift = now.IsKeyDown(Keys.LeftShift) || now.IsKeyDown(Keys.RightShift);
            foreach (Keys key in now.GetPressedKeys())
            {
                if (!KeyPress(key))
                    continue;

                if (key == Keys.Back)
                {
                    if (Text.Length > 0)
                        Text = Text.Substring(0, Text.Length - 1);
                    continue;
                }
                if (Text.Length >= charlimit)
                    continue;

                if (key >= Keys.A && key <= Keys.Z)
                    Text += shift ? key.ToString() : key.ToString().ToLower();
                else if (key >= Keys.D0 && key <= Keys.D9)
                    Text += (char)('0' + (key - Keys.D0));
                else if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
                    Text += (char)('0' + (key - Keys.NumPad0));
                else if (key == Keys.Space)
                    Text += " ";
            }
        }

        /// <summary>
        /// Draws the base text and the typed text, with a blinking cursor while active.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch sb, SpriteFont font, Vector2 pos, Color color, float scale)
        {
            string cursor = IsActive && gameTime.TotalGameTime.Milliseconds < 500 ? "_" : "";
            sb.DrawString(font, baseText + Text + cursor, pos, color, 0, Vector2.Zero, scale, SpriteEffects.None, layerDepth);
        }
    }
}
