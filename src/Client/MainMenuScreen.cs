/*
 * Runs the game's main menu, with four entries: server list, host server, user settings and exit.
 * Entries can be chosen with the base menu's keyboard or gamepad actions, or by hovering and
 * left-clicking with the mouse. A focus flag gates all menu input. The flag clears when the game
 * window is deactivated or on a click outside the viewport, and a click inside restores it. While
 * unfocused, Draw dims the screen. Update also animates two decorative car sprites that respawn at
 * random, and records a bullet mark at each click. Choosing an entry removes this screen and adds
 * the next one, passing on the stored names. LoadContent must run before Update or Draw, because
 * it creates the textures, sound, crosshair and bullet marks they use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace TalbeZo
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Created only on the first LoadContent, rooted at "Content"; every texture and sound of
        /// this screen is loaded through it.
        /// </summary>
        ContentManager Content;
        MenuEntry joinMenuEntry;
        MenuEntry hostMenuEntry;
        MenuEntry settingsMenuEntry;
        MenuEntry exitMenuEntry;

        /// <summary>
        /// Snapshots from the previous and current Update. Comparing them finds a fresh left press
        /// (released before, pressed now) and any change in the mouse.
        /// </summary>
        MouseState lastmouseState, currentmouseState;
        Point cursorPos;
        /// <summary>
        /// While false, menu navigation, hover and click selection are skipped and Draw adds a dark
        /// overlay.
        /// </summary>
        bool isgameFocus;
        /// <summary>
        /// True while the mouse drives selection. Any change in mouse state sets it, and keyboard
        /// or gamepad navigation clears it, so a resting cursor does not pull the selection back.
        /// </summary>
        bool isMouseSelecting;

        Texture2D PauseGameOverlayTex;

        CrossHair crosshair;

        BulletMarks bulletmarks;

        /// <summary>
        /// Picks the index, 0 to 5, passed to BulletMarks.Add on each click.
        /// </summary>
        System.Random randombulletno;

        //aesthetic stuff
        Texture2D zombCar, zombCar2;
        /// <summary>
        /// Positions of the two decorative cars: the left one moves right 5 pixels per Update, the
        /// right one moves left 6.
        /// </summary>
        Vector2 zombCarL, zombCarR;

        Texture2D backgroundTex;
        Vector2 bgPos1, bgPos2;

        SoundEffect hoverSFX;

        /// <summary>
        /// Either may be null; the selection handlers replace nulls with default strings before
        /// building the next screen.
        /// </summary>
        string Username, Servername;

        /// <summary>
        /// zombSpawn supplies the rolls that decide when, and at what height, each decorative car
        /// respawns.
        /// </summary>
        bool isSpawn; System.Random zombSpawn;

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen(string inname = null, string inservername = null) : base("Multiplayer Game")
        {
            isgameFocus = true;

            randombulletno = new Random();
            isSpawn = true;
            zombSpawn = new System.Random();

            // Kept only so they can be handed on to the join, lobby or settings screen.
            Username = inname;
            Servername = inservername;
            // Create our menu entries.
            joinMenuEntry = new MenuEntry("Server List", true, true);
            hostMenuEntry = new MenuEntry("Host Server", true, true);
            settingsMenuEntry = new MenuEntry("User Setting", true, true);
            exitMenuEntry = new MenuEntry("Exit", true, true);

            // Hook up menu event handlers.
            joinMenuEntry.Selected += joinMenuEntrySelected;
            hostMenuEntry.Selected += hostMenuEntrySelected;
            settingsMenuEntry.Selected += settingsMenuEntrySelected;
            // Exit goes straight to OnCancel, so choosing it shows the same confirmation box as
            // cancelling.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(joinMenuEntry);
            // The order of adding fixes the indices: join 0, host 1, settings 2, exit 3. The hover
            // and click code in Update relies on these numbers.
            MenuEntries.Add(hostMenuEntry);
            MenuEntries.Add(settingsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Loads the content
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Content is created only once, so loading again reuses the same manager.
            if (Content == null)
                Content = new ContentManager(ScreenManager.Game.Services, "Content");

            // All four entries take their size from the settings entry, so every hit rectangle has
            // the same width and height whatever its own text.
            joinMenuEntry.DrawRectangleSize = new Vector2(settingsMenuEntry.GetWidth(this), settingsMenuEntry.GetHeight(this));
            hostMenuEntry.DrawRectangleSize = new Vector2(settingsMenuEntry.GetWidth(this), settingsMenuEntry.GetHeight(this));
            settingsMenuEntry.DrawRectangleSize = new Vector2(settingsMenuEntry.GetWidth(this), settingsMenuEntry.GetHeight(this));
            exitMenuEntry.DrawRectangleSize = new Vector2(settingsMenuEntry.GetWidth(this), settingsMenuEntry.GetHeight(this));

            // AltTabEvent clears focus when the window loses activation. settingsMenuEntrySelected
            // removes this subscription before leaving the screen.
            ScreenManager.Game.Deactivated += new EventHandler<EventArgs>(AltTabEvent);

            isgameFocus = true;

            PauseGameOverlayTex = Content.Load<Texture2D>("Base/Blanktex");

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Puts the cursor at the horizontal centre, 50 pixels below the vertical centre; on an
            // 800×600 viewport that is (400, 350). Mouse selection is then turned on, so hover
            // decides the first selection.
            Mouse.SetPosition(viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2 + 50);
            isMouseSelecting = true;

            crosshair = new CrossHair();
            crosshair.SetTex(Content.Load<Texture2D>("crosshair"));

            bulletmarks = new BulletMarks(Content.Load<Texture2D>("bulletmarks"));

            zombCar = Content.Load<Texture2D>("zombcar");
            zombCar2 = Content.Load<Texture2D>("zombcar2");

            // Starting positions: the left car at x = -500 on row 350, the right car at x = 900 on
            // row 180.
            zombCarL = new Vector2(-500, 350); zombCarR = new Vector2(900, 180);

            backgroundTex = Content.Load<Texture2D>("Menu/bg");
            bgPos1 = new Vector2(0, 0); bgPos2 = new Vector2(backgroundTex.Width, 0);

            // Music is started only when it is not already playing, so music that is already
            // running continues.
            if (!ScreenManager.musicManager.IsGameMusicPlaying)
                ScreenManager.playBGM();

            hoverSFX = Content.Load<SoundEffect>("Sound/hover");

            // Resets the game clock after loading, so the first Update does not see the whole load
            // time as elapsed.
            ScreenManager.Game.ResetElapsedTime();
        }

        public override void HandleInput(InputState input) 
        {
            // Keyboard and gamepad menu actions are ignored while unfocused.
            if (isgameFocus)
            {
                // Move to the previous menu entry?
                PlayerIndex playerIndex;
                // A menuPrev press raises selectedEntry by one, wrapping from 3 back to 0, and
                // hands selection back to the keyboard or gamepad.
                if (menuPrev.CheckInputPress(input, ControllingPlayer, out playerIndex))
                {
                    selectedEntry++;
                    isMouseSelecting = false;
                    if (selectedEntry >= MenuEntries.Count)
                        selectedEntry = 0;
                }

                // Move to the next menu entry?
                if (menuNext.CheckInputPress(input, ControllingPlayer, out playerIndex))
                {
                    // A menuNext press lowers selectedEntry by one, wrapping from 0 to 3.
                    selectedEntry--;
                    isMouseSelecting = false;
                    if (selectedEntry < 0)
                        selectedEntry = MenuEntries.Count - 1;
                }

                // The chosen entry is passed on by index to OnSelectEntry, together with the
                // player index from the input check.
                if (menuSelect.CheckInputPress(input, ControllingPlayer, out playerIndex))
                {
                    OnSelectEntry(selectedEntry, playerIndex);
                }
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            
            // The old state must be shifted before the new one is read, so the edge checks below
            // compare against the previous frame.
            lastmouseState = currentmouseState;
            currentmouseState = Mouse.GetState();
            cursorPos = new Point(currentmouseState.X, currentmouseState.Y);

            // Music and the car animation run every frame, whether or not the menu has focus.
            ScreenManager.musicManager.Update(gameTime);

            // Two rolls from 0 to 100 each frame. A car that has passed its limit respawns only on
            // a roll of 95 or more, 6 of 101 values, so it waits a random number of frames
            // off-screen.
            int timeSpawn = zombSpawn.Next(0, 101); int timeSpawn2 = zombSpawn.Next(0, 101); int RandomSpawn;
            zombCarL.X += 5; zombCarR.X -= 6;
            // Once past x = 900, the left car returns to x = -500. A roll from 1 to 100 above 50
            // (51 to 100) puts it on row 350, otherwise on row 20.
            if (zombCarL.X >= 900 && timeSpawn >= 95)
            {
                RandomSpawn = zombSpawn.Next(1, 101);
                if (RandomSpawn > 50)
                {
                    zombCarL.Y = 350; zombCarL.X = -500;
                }
                else
                {
                    zombCarL.Y = 20; zombCarL.X = -500;
                }

            }

            // Once past x = -400, the right car returns to x = 900 on a random row from 100 to
            // 200.
            if(zombCarR.X <= -400 && timeSpawn2 >= 95)
            {
                RandomSpawn = zombSpawn.Next(100, 201);
                zombCarR.Y = RandomSpawn; zombCarR.X = 900;
            }

            if (isgameFocus)
            {
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                PlayerIndex controllingPlayer;

                // A fresh left press outside the viewport drops focus; the base update above still
                // ran for this frame.
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed && !IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                {
                    isgameFocus = false;
                }

                // MouseState comparison covers position, buttons and wheel, so a click alone also
                // turns mouse selection back on.
                if (currentmouseState!= lastmouseState)
                    isMouseSelecting = true;

                // Rectangles are tested in menu order, and the first one holding the cursor wins.
                // The hover sound plays only when the selection actually changes, so a resting
                // cursor does not repeat it.
                if (isMouseSelecting == true)
                    if (joinMenuEntry.DrawRectangle.Contains(cursorPos))
                    {
                        if (selectedEntry != 0)
                        {
                            hoverSFX.Play();
                            selectedEntry = 0;
                        }
                    }
                    else if (hostMenuEntry.DrawRectangle.Contains(cursorPos))
                    {
                        if (selectedEntry != 1)
                        {
                            hoverSFX.Play();
                            selectedEntry = 1;
                        }
                    }
                    else if (settingsMenuEntry.DrawRectangle.Contains(cursorPos))
                    {
                        if (selectedEntry != 2)
                        {
                            hoverSFX.Play();
                            selectedEntry = 2;
                        }
                    }
                    else if (exitMenuEntry.DrawRectangle.Contains(cursorPos))
                    {
                        if (selectedEntry != 3)
                        {
                            hoverSFX.Play();
                            selectedEntry = 3;
                        }
                    }


                // Every fresh left press while focused leaves a bullet mark, even off the entries.
                // Because the press also changed the mouse state, the hover code above has already
                // selected the entry under the cursor, so the switch activates that entry only
                // when the cursor lies on it.
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                {
                    bulletmarks.Add(randombulletno.Next(0, 6), new Vector2(cursorPos.X, cursorPos.Y));

                    switch (selectedEntry)
                    {
                        case 0:
                            if (joinMenuEntry.DrawRectangle.Contains(cursorPos))
                            {
                                // The default PlayerIndex value is PlayerIndex.One.
                                controllingPlayer = new PlayerIndex();
                                OnSelectEntry(selectedEntry, controllingPlayer);
                            }
                            break;
                        case 1:
                            if (hostMenuEntry.DrawRectangle.Contains(cursorPos))
                            {
                                controllingPlayer = new PlayerIndex();
                                OnSelectEntry(selectedEntry, controllingPlayer);
                            }
                            break;
                        case 2:
                            if (settingsMenuEntry.DrawRectangle.Contains(cursorPos))
                            {
                                controllingPlayer = new PlayerIndex();
                                OnSelectEntry(selectedEntry, controllingPlayer);
                            }
                            break;
                        case 3:
                            if (exitMenuEntry.DrawRectangle.Contains(cursorPos))
                            {
                                controllingPlayer = new PlayerIndex();
                                OnSelectEntry(selectedEntry, controllingPlayer);
                            }
                            break;
                    }
                }
            }
            else
            {
                // While unfocused, only a fresh left press inside the viewport restores focus;
                // menu input waits until the next frame.
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed && IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                {
                    isgameFocus = true;
                }
            }
        }
        public override void Draw(GameTime gameTime)
        {
            #region variable inits
            // Graphics device, sprite batch and font are taken from ScreenManager on the first
            // Draw and kept afterwards.
            if (graphics == null)
            {
                graphics = ScreenManager.GraphicsDevice;
            }

            if (spriteBatch == null)
            {
                spriteBatch = ScreenManager.SpriteBatch;
            }

            if (font == null)
            {
                font = ScreenManager.Font;
            }
            #endregion

            // Draw order sets the layering: background and cars first, then the menu entries from
            // base.Draw, then bullet marks, the dim overlay and finally the crosshair on top.
            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTex, bgPos1, Color.White);

            spriteBatch.Draw(zombCar, zombCarL, Color.White);
            spriteBatch.Draw(zombCar2, zombCarR, Color.White);

            spriteBatch.End();

            base.Draw(gameTime);

            spriteBatch.Begin();

            bulletmarks.Draw(spriteBatch, 0.5f);

            if (isgameFocus == false)
            {
                // Black at half opacity, stretched over the whole viewport, dims everything drawn
                // so far. The crosshair is drawn after it, so it stays fully visible.
                Color overlaycolor = Color.Black * 0.5f;
                spriteBatch.Draw(PauseGameOverlayTex, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), overlaycolor);
            }
            
            // The crosshair follows the cursor position read in the last Update.
            crosshair.Position = new Vector2(cursorPos.X, cursorPos.Y);
            crosshair.Draw(spriteBatch, Color.White);

            spriteBatch.End();
        }
        #region Handle Input
        /// <summary>
        /// This screen is removed before the join screen is added. A null Username with a null
        /// Servername becomes "No Name" and "A Rail Shooter Game". A null Servername alone gets the
        /// default server name. Otherwise both stored values pass through, so Username null with
        /// Servername "X" gives JoinScreen(null, "X").
        /// </summary>
        void joinMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.RemoveScreen(this);
            if(Username == null && Servername == null)
                ScreenManager.AddScreen(new JoinScreen("No Name", "A Rail Shooter Game"), null);
            else if (Servername == null)
            {
                ScreenManager.AddScreen(new JoinScreen(Username, "A Rail Shooter Game"), null);
            }
            else
            {
                ScreenManager.AddScreen(new JoinScreen(Username, Servername), null);
            }
        }
        /// <summary>
        /// Same removal and name fallbacks as the join handler, but adds a LobbyScreen with true as
        /// its first argument.
        /// </summary>
        void hostMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.RemoveScreen(this);
            if (Username == null && Servername == null)
                ScreenManager.AddScreen(new LobbyScreen(true, "No Name", "A Rail Shooter Game"), null);
            else if (Servername == null)
            {
                ScreenManager.AddScreen(new LobbyScreen(true, Username, "A Rail Shooter Game"), null);
            }
            else
            {
                ScreenManager.AddScreen(new LobbyScreen(true, Username, Servername), null);
            }
        }
        /// <summary>
        /// Unsubscribes AltTabEvent before leaving, then applies the same name fallbacks to build a
        /// UserSettingsScreen.
        /// </summary>
        void settingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Deactivated -= AltTabEvent;
            ScreenManager.RemoveScreen(this);
            if (Username == null && Servername == null)
                ScreenManager.AddScreen(new UserSettingsScreen("No Name", "A Rail Shooter Game"), null);
            else if (Servername == null)
            {
                ScreenManager.AddScreen(new UserSettingsScreen(Username, "A Rail Shooter Game"), null);
            }
            else
            {
                ScreenManager.AddScreen(new UserSettingsScreen(Username, Servername), null);
            }
        }
        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Exit Game?";

            // Only Accepted is subscribed, so no code here reacts to the box being declined.
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        /// <summary>
        /// Accepting the confirmation exits the whole game.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Runs on Game.Deactivated. Menu input then stays off and the overlay stays up until a
        /// click inside the window.
        /// </summary>
        void AltTabEvent(object sender, EventArgs e)
        {
            isgameFocus = false;
        }
        #endregion
    }
}
