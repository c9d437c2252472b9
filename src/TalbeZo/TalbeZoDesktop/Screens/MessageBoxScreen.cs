using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TalbeZo
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageBoxScreen : GameScreen
    {
        string message;
        Texture2D blankTexture;

        InputAction menuSelect;
        InputAction menuCancel;

        /// <summary>
        /// Raised when the user accepts the message.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;

        /// <summary>
        /// Constructor lets the caller specify the message, and adds
        /// the keys to press below it.
        /// </summary>
        public MessageBoxScreen(string message)
        {
            this.message = message + "\nEnter = ok\nEsc = cancel";

            menuSelect = new InputAction(Keys.Enter, Keys.Space);
            menuCancel = new InputAction(Keys.Escape);
        }

        /// <summary>
        /// Loads graphics content for this screen.
        /// </summary>
        public override void LoadContent()
        {
            blankTexture = ScreenManager.Game.Content.Load<Texture2D>("Base/Blanktex");
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (menuSelect.CheckInputPress(input, ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ScreenManager.RemoveScreen(this);
            }
            else if (menuCancel.CheckInputPress(input, ControllingPlayer, out playerIndex))
            {
                ScreenManager.RemoveScreen(this);
            }
        }

        /// <summary>
        /// Draws the message box over a darkened screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Center the message text in the viewport.
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (new Vector2(viewport.Width, viewport.Height) - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;

            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad, (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2, (int)textSize.Y + vPad * 2);

            spriteBatch.Begin();

            spriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * 0.5f);
            spriteBatch.Draw(blankTexture, backgroundRectangle, Color.DarkSlateGray);
            spriteBatch.DrawString(font, message, textPosition, Color.White);

            spriteBatch.End();
        }
    }
}
