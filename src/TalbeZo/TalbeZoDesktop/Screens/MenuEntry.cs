using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeZo
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    public class MenuEntry
    {
        string text;
        bool isVisible;
        bool isEnabled;

        /// <summary>
        /// The size of the area the entry takes on the screen.
        /// </summary>
        public Vector2 DrawRectangleSize;

        /// <summary>
        /// The area the entry takes on the screen; the mouse selects the entry inside it.
        /// </summary>
        public Rectangle DrawRectangle;

        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        internal void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Constructs a new menu entry with the specified text; an entry that is not
        /// visible is not drawn, one that is not enabled is drawn grey.
        /// </summary>
        public MenuEntry(string text, bool isVisible, bool isEnabled)
        {
            this.text = text;
            this.isVisible = isVisible;
            this.isEnabled = isEnabled;
        }

        /// <summary>
        /// Draws the menu entry centred in its DrawRectangle.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            if (!isVisible)
                return;

            // Draw the selected entry in yellow, otherwise white.
            Color color = !isEnabled ? Color.Gray : isSelected ? Color.Yellow : Color.White;

            SpriteFont font = screen.ScreenManager.Font;
            Vector2 origin = font.MeasureString(text) / 2;
            Vector2 position = new Vector2(DrawRectangle.Center.X, DrawRectangle.Center.Y);

            screen.ScreenManager.SpriteBatch.DrawString(font, text, position, color, 0, origin, 1f, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }

        /// <summary>
        /// Queries how wide the entry is, used for centering on the screen.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            return (int)screen.ScreenManager.Font.MeasureString(text).X;
        }
    }
}
