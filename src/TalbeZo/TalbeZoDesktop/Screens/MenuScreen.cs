using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalbeZo
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        List<MenuEntry> menuEntries = new List<MenuEntry>();
        protected int selectedEntry = 0;
        string menuTitle;

        protected InputAction menuPrev;
        protected InputAction menuNext;
        protected InputAction menuSelect;

        protected GraphicsDevice graphics;
        protected SpriteBatch spriteBatch;
        protected SpriteFont font;

        /// <summary>
        /// Gets the list of menu entries, so derived classes can add
        /// or change the menu contents.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            menuPrev = new InputAction(Keys.Up);
            menuNext = new InputAction(Keys.Down);
            menuSelect = new InputAction(Keys.Enter, Keys.Space);
        }

        /// <summary>
        /// Handler for when the user has chosen a menu entry.
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.RemoveScreen(this);
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Places the entries one under the other, centred, below the title.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            Vector2 position = new Vector2(0f, 175f);

            foreach (MenuEntry menuEntry in menuEntries)
            {
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.DrawRectangleSize.X / 2;
                menuEntry.DrawRectangle = new Rectangle((int)position.X, (int)position.Y, (int)menuEntry.DrawRectangleSize.X, (int)menuEntry.DrawRectangleSize.Y);
                position.Y += menuEntry.DrawRectangleSize.Y;
            }
        }

        /// <summary>
        /// Draws the title and the menu entries.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                menuEntries[i].Draw(this, i == selectedEntry, gameTime);
            }

            // Draw the menu title centered on the screen
            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, 80);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(192, 192, 192);

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0, titleOrigin, 1.25f, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
