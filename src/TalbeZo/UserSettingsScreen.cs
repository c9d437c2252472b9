/*
 * Runs a settings screen where the player edits a user name and a server name in two text boxes,
 * then leaves through an exit button that passes both values to a new main menu screen.
 * LoadContent loads textures and lays out the title, boxes and button relative to the viewport.
 * Each frame Update polls keyboard and mouse, routes keystrokes to the entry being edited, and
 * turns fresh left clicks into bullet marks, editing changes or the exit. Draw renders everything
 * from the fields Update sets. A focus flag, cleared by the game's Deactivated event or a click
 * outside the window, suspends input until a click inside the window. LoadContent must run before
 * Update or Draw, since both use the fields it sets.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using NetLib;

namespace TalbeZo
{
    internal class UserSettingsScreen : NetworkGameScreen
    {
        private TextEntry ServerNameEntry = new TextEntry(false, "Server Name: ", 32, 0f);
        /// <summary>
        /// Multiplies the measured character width and line spacing when sizing the background
        /// boxes; it is not used when drawing the text.
        /// </summary>
        private float ServerNameEntryScale = 1f;

        private TextEntry NameEntry = new TextEntry(false, "User Name: ", 20, 0f);
        private float NameEntryScale = 1f;


        ContentManager content;
        SpriteBatch spriteBatch;
                
        SpriteFont screenFont;
        string ScreenTitle; Vector2 ScreenTitlePos; Vector2 ScreenTitleOrigin;

        Texture2D ServerEntryBackgroundTex;
        Rectangle ServerEntryBackgroundRect;

        Texture2D NameEntryBackgroundTex;
        Rectangle NameEntryBackgroundRect;

        Texture2D ExitBtntex;
        Rectangle ExitBtnRect;

        KeyboardState keyboardstate, prevkeyboardstate;
        MouseState lastmouseState, currentmouseState;
        Point cursorPos;

        Texture2D PauseGameOverlayTex;
        CrossHair crosshair;
        BulletMarks bulletmarks;

        bool isChangingServerName = false;
        bool isChangingName = false;
        private bool isgameFocus = true;
        Random randombulletno = new Random();

        /// <summary>
        /// The given names become the entries' starting text; on exit the edited text is handed to
        /// the main menu screen.
        /// </summary>
        public UserSettingsScreen(string name = "No Name", string servername = "A Rail Shooter Game")
        {
            NameEntry.Text = name;
            ServerNameEntry.Text = servername;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // The manager is created only once, so a repeated LoadContent call reuses the existing
            // one.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            spriteBatch = ScreenManager.SpriteBatch;

            screenFont = ScreenManager.Font;

            ScreenTitle = "User Settings";
            ScreenTitlePos = new Vector2(
                (this.ScreenManager.GraphicsDevice.Viewport.Width / 2),
                30);
            // Half the string width and half the line spacing as origin centre the title on its
            // position: horizontally mid-viewport, 30 px down.
            ScreenTitleOrigin = new Vector2(screenFont.MeasureString(ScreenTitle).X / 2, screenFont.LineSpacing / 2);
            ServerEntryBackgroundTex = content.Load<Texture2D>("User/user");
            NameEntryBackgroundTex = content.Load<Texture2D>("User/user");
            ExitBtntex = content.Load<Texture2D>("User/menu");

            ServerEntryBackgroundRect = new Rectangle();
            // Box width is the width of "X" times scale times the character limit, so with an "X"
            // 14 px wide and a 32-character limit the box is 448 px wide, then centred
            // horizontally.
            ServerEntryBackgroundRect.Width = (int)(screenFont.MeasureString("X").X * ServerNameEntryScale * ServerNameEntry.charlimit);
            ServerEntryBackgroundRect.Height = (int)(screenFont.LineSpacing * ServerNameEntryScale);
            ServerEntryBackgroundRect.X = this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - ServerEntryBackgroundRect.Width / 2;
            ServerEntryBackgroundRect.Y = 200;

            NameEntryBackgroundRect = new Rectangle();
            // Sized from the server entry's scale and limit and centred with the server box's
            // width, so both boxes share width and left edge; the name box sits 30 px lower.
            NameEntryBackgroundRect.Width = (int)(screenFont.MeasureString("X").X * ServerNameEntryScale * ServerNameEntry.charlimit);
            NameEntryBackgroundRect.Height = (int)(screenFont.LineSpacing * ServerNameEntryScale);
            NameEntryBackgroundRect.X = this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - ServerEntryBackgroundRect.Width / 2;
            NameEntryBackgroundRect.Y = 230;

            ExitBtnRect = new Rectangle();
            ExitBtnRect.Width = this.ScreenManager.GraphicsDevice.Viewport.Width/5;
            ExitBtnRect.X = 40;
            // Integer division happens first: for a 720 px tall viewport, 720/20 = 36, times 13 =
            // 468, plus 40 gives Y 508, and the height becomes 720 - 508 - 40 = 172, leaving a 40
            // px bottom margin.
            ExitBtnRect.Y = 40 + this.ScreenManager.GraphicsDevice.Viewport.Height / 20 * 13;
            ExitBtnRect.Height = ScreenManager.GraphicsDevice.Viewport.Height - ExitBtnRect.Y - 40;

            PauseGameOverlayTex = content.Load<Texture2D>("Base/Blanktex");
            // Losing window focus, as on alt-tab, clears the focus flag; the handler is detached
            // again at exit so the removed screen stops receiving it.
            this.ScreenManager.Game.Deactivated += new EventHandler<EventArgs>(AltTabEvent);
            isgameFocus = true;

            crosshair = new CrossHair();
            crosshair.SetTex(content.Load<Texture2D>("crosshair"));

            bulletmarks = new BulletMarks(content.Load<Texture2D>("bulletmarks"));

            // Keeps the time spent loading from counting as one long elapsed frame in the next
            // update.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The previous states allow edge detection: a press counts only on the frame a button
            // goes from released to pressed, so holding it does not repeat.
            prevkeyboardstate = keyboardstate;
            keyboardstate = Keyboard.GetState();

            lastmouseState = currentmouseState;
            currentmouseState = Mouse.GetState();
            cursorPos = new Point(currentmouseState.X, currentmouseState.Y);
            if (isgameFocus)
            {
                if (isChangingServerName)
                {
                    ServerNameEntry.Update(prevkeyboardstate, keyboardstate);

                    // Enter ends editing and deactivates the entry; the typed text is kept.
                    if (ServerNameEntry.KeyPress(Keys.Enter))
                    {
                        isChangingServerName = false;
                        ServerNameEntry.IsActive = false;
                    }
                }
                if (isChangingName)
                {
                    NameEntry.Update(prevkeyboardstate, keyboardstate);

                    if (NameEntry.KeyPress(Keys.Enter))
                    {
                        isChangingName = false;
                        NameEntry.IsActive = false;
                    }
                }
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                {
                    // The click is still processed below in this same frame after focus is
                    // cleared.
                    if (!IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                    {
                        isgameFocus = false;
                    }
                    // Next(0, 6) picks a mark index from 0 to 5, placed at the cursor.
                    bulletmarks.Add(randombulletno.Next(0, 6), new Vector2(cursorPos.X, cursorPos.Y));

                    // Clicking outside an active box ends its editing before the hit tests below,
                    // so clicking the other box switches editing and clicking the same box keeps
                    // it active.
                    if (isChangingServerName && !ServerEntryBackgroundRect.Contains(cursorPos))
                    {
                        isChangingServerName = false;
                        ServerNameEntry.IsActive = false;
                    }
                    if (isChangingName && !NameEntryBackgroundRect.Contains(cursorPos))
                    {
                        isChangingName = false;
                        NameEntry.IsActive = false;
                    }

                    // The boxes do not overlap, so at most one branch applies; the server box is
                    // tested first.
                    if (ServerEntryBackgroundRect.Contains(cursorPos))
                    {
                        isChangingServerName = true;
                        ServerNameEntry.IsActive = true;
                    }
                    else if (NameEntryBackgroundRect.Contains(cursorPos))
                    {
                        isChangingName = true;
                        NameEntry.IsActive = true;
                    }
                    else if (ExitBtnRect.Contains(cursorPos))
                    {
                        // Leaving clears the network text display, detaches the handler, and
                        // replaces this screen with the main menu, passing the current text even
                        // if an edit was left unfinished.
                        network.TextDisplay.Clear();
                        ScreenManager.Game.Deactivated -= AltTabEvent;
                        ScreenManager.RemoveScreen(this);
                        ScreenManager.AddScreen(new MainMenuScreen(NameEntry.Text, ServerNameEntry.Text));
                    }
                }
            }
            else
            {
                // While unfocused, only a fresh left press inside the window restores focus, and
                // that press has no other effect.
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed && IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                {
                    isgameFocus = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            spriteBatch.Begin();
            
            spriteBatch.DrawString(screenFont, ScreenTitle, ScreenTitlePos, Color.White,
                0, ScreenTitleOrigin, 1f, SpriteEffects.None, 0);
            spriteBatch.Draw(ServerEntryBackgroundTex, ServerEntryBackgroundRect, Color.White);
            spriteBatch.Draw(NameEntryBackgroundTex, NameEntryBackgroundRect, Color.White);
            spriteBatch.Draw(ExitBtntex, ExitBtnRect, Color.White);
            // Text starts 6 px inside each box's left edge; the server text is drawn 3 px higher,
            // and both use the name entry's scale.
            ServerNameEntry.Draw(gameTime, spriteBatch, screenFont, new 
                Vector2(ServerEntryBackgroundRect.X + 6, ServerEntryBackgroundRect.Y - 3), 
                Color.Black, NameEntryScale);
            NameEntry.Draw(gameTime, spriteBatch, screenFont, new
                Vector2(NameEntryBackgroundRect.X + 6, NameEntryBackgroundRect.Y),
                Color.Black, NameEntryScale);
            bulletmarks.Draw(spriteBatch, 0.5f);
            // Half-transparent black over the whole viewport marks the paused state; it is drawn
            // after the marks but before the crosshair, which stays undimmed.
            if (!isgameFocus)
            {
                Color opacityblack = Color.Black * 0.5f;
                spriteBatch.Draw(PauseGameOverlayTex, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), opacityblack);
            }
            // The crosshair follows the cursor position recorded in the last Update.
            crosshair.Position = new Vector2(cursorPos.X, cursorPos.Y);
            crosshair.Draw(spriteBatch, Color.White);
            spriteBatch.End();
        }

        /// <summary>
        /// Only clears the flag; Update restores focus on the next click inside the window.
        /// </summary>
        private void AltTabEvent(object sender, EventArgs e)
        {
            isgameFocus = false;
        }
    }
}
