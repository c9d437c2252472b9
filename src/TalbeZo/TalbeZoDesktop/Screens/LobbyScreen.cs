/*
 * Runs a networked chat lobby that a hosting peer and joining clients share before a game starts.
 * Update reads keyboard and mouse each frame to drive chat entry, bullet marks and the start and
 * exit buttons, and broadcasts the local crosshair position. Draw renders the panels, the player
 * roster and the crosshairs. Network input arrives through OnUserMessage and OnStatusChange, which
 * keep three id-keyed dictionaries and the crosshair list in step; the host also relays chat,
 * crosshair and bullet messages to the other peers. A start message or the loss of the host arms a
 * three-second countdown in Update, after which the screen replaces itself with GamePlayScreen or
 * JoinScreen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;
using System.Net;
using NetLib;

namespace TalbeZo
{
    /// <summary>
    /// Player ids here are Lidgren unique identifiers held as long. The value 0 is reserved for the
    /// local player's crosshair, while the roster stores the local player under its real network
    /// id.
    /// </summary>
    class LobbyScreen : NetworkGameScreen
    {
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont screenFont;

        string ScreenTitle;
        Vector2 ScreenTitlePos, ScreenTitleOrigin;

        /// <summary>
        /// Previous and current states are both kept, so a key press counts only on the frame the
        /// key goes from up to down.
        /// </summary>
        KeyboardState keyboardstate, prevkeyboardstate;

        MouseState lastmouseState, currentmouseState;
        Point cursorPos;
        Texture2D StartBtntex;
        Rectangle StartBtnRect;
        Texture2D ExitBtntex;
        Rectangle ExitBtnRect;

        /// <summary>
        /// True while a chat line is being typed. Enter switches it, and so do clicks on or off the
        /// chat entry strip.
        /// </summary>
        bool isChating = false;
        Texture2D ChatEntryBackgroundTex;
        Rectangle ChatEntryBackgroundRect;

        Texture2D MessageDisplayBackgroundTex;
        Rectangle MessageDisplayBackgroundRect;

        Texture2D PlayerListBoxTex;
        Rectangle PlayerListBoxRect;

        /// <summary>
        /// Fixed app name and port passed to HostGame when this peer hosts.
        /// </summary>
        readonly string GAME_NAME = "LidgrenChat";
        readonly int GAME_PORT = 54321;

        TextEntry textEntry = new TextEntry(false, "Press Enter To Start Chat", 30);
        float textEntryScale = 0.75f;

        /// <summary>
        /// Set by the constructor and read only by LoadContent to decide whether to host. Later
        /// code asks network.IsHosting() instead.
        /// </summary>
        bool isHost = false;
        string ServerName;
        string UserName;

        Texture2D PauseGameOverlayTex;
        /// <summary>
        /// Goes false when the window loses activation (AltTabEvent) or a click lands outside the
        /// viewport. While it is false, Update ignores all input except a click inside the window,
        /// and Draw dims the screen.
        /// </summary>
        bool isgameFocus = true;
        Texture2D Crosshairtex;
        /// <summary>
        /// One crosshair per known player. The local one has PlayerId 0 and follows the mouse; each
        /// remote one carries its peer's id and is moved by CrosshairPosMessage.
        /// </summary>
        List<CrossHair> Playercrosshairs = new List<CrossHair>();
        Random randombulletno = new Random();
        BulletMarks bulletmarks;

        /// <summary>
        /// Set when the host clicks start or when a StartGameMessage arrives. Update then counts
        /// gamestarttimer down from three seconds.
        /// </summary>
        bool gamestarting = false;
        TimeSpan gamestarttimer = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Set on a client when the host disconnects. It takes priority over gamestarting in
        /// Update.
        /// </summary>
        bool returningtomenu = false;
        TimeSpan returntomenutimer = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Host-only records, keyed by remote unique id. They are filled at RespondedConnect from
        /// the hail message and handed to GamePlayScreen when the game starts.
        /// </summary>
        Dictionary<long, IPEndPoint> PlayerID_IPAddress = new Dictionary<long, IPEndPoint>();
        Dictionary<long, string> PlayerID_PlayersName = new Dictionary<long, string>();
        /// <summary>
        /// Everyone shown in the lobby roster, including the local player added in LoadContent.
        /// Dictionary.Add throws if the same id is added twice.
        /// </summary>
        Dictionary<long, string> PlayerJoinedList = new Dictionary<long, string>();
        /// <summary>
        /// Only stores the settings. Networking, layout and content loading wait for LoadContent.
        /// </summary>
        public LobbyScreen(bool isHosting = false, string name = "No Name", string inServerName = "A Rail Shooter Game") 
            : base()
        {
            isHost = isHosting;
            UserName = name;
            ServerName = inServerName;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Reuses an existing content manager, so calling LoadContent again does not create a
            // second one.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            spriteBatch = ScreenManager.SpriteBatch;
            screenFont = ScreenManager.Font;

            // Only the host opens a server here; the client branch just sets the window title and
            // logs the lobby name.
            if (isHost)
            {
                network.HostGame(GAME_NAME, GAME_PORT);
                ScreenManager.Game.Window.Title = "Server Started";
                network.TextDisplay.AddText("Network Started", Color.DeepPink);
                network.TextDisplay.AddText(string.Format("Hosting Server Game:[{0}] at Port:[{1}]", GAME_NAME, GAME_PORT), Color.Red);
            }
            else 
            {
                ScreenManager.Game.Window.Title = "Joined Server";
                network.TextDisplay.AddNewText(string.Format("You Join [{0}] Lobby.", ServerName), Color.Blue);
            }

            ScreenTitle = ServerName + " Chat Lobby";
            // The origin is half the text width and half a line, so the title is centred on the
            // point at the top middle of the screen, 30 pixels down.
            ScreenTitlePos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 30);
            ScreenTitleOrigin = new Vector2(screenFont.MeasureString(ScreenTitle).X / 2, screenFont.LineSpacing / 2);

            MessageDisplayBackgroundTex = content.Load<Texture2D>("Lobby/chatbox");
            ChatEntryBackgroundTex = content.Load<Texture2D>("Lobby/chatentry");
            PlayerListBoxTex = content.Load<Texture2D>("Lobby/playerlistbox");
            
            StartBtntex = content.Load<Texture2D>("Lobby/start");
            ExitBtntex = content.Load<Texture2D>("Lobby/servers");

            // Layout is derived from the viewport with 40-pixel margins. For example, with an
            // 800x480 viewport the chat box is 720 wide and 480 / 20 * 13 - 70 = 312 - 70 = 242
            // high (integer division), so it ends at y 312.
            MessageDisplayBackgroundRect = new Rectangle();
            MessageDisplayBackgroundRect.X = 40;
            MessageDisplayBackgroundRect.Y = 70;
            MessageDisplayBackgroundRect.Width = ScreenManager.GraphicsDevice.Viewport.Width - 80;
            MessageDisplayBackgroundRect.Height = ScreenManager.GraphicsDevice.Viewport.Height / 20 * 13 - MessageDisplayBackgroundRect.Y;

            ChatEntryBackgroundRect = new Rectangle();
            ChatEntryBackgroundRect.X = 40;
            // The entry strip sits inside the bottom of the chat box and is one scaled line tall.
            // With a LineSpacing of 40 it is 30 high and starts at 70 + 242 - 30 = 282.
            ChatEntryBackgroundRect.Y = (int)(70 + MessageDisplayBackgroundRect.Height - screenFont.LineSpacing * textEntryScale);
            ChatEntryBackgroundRect.Width = ScreenManager.GraphicsDevice.Viewport.Width - 80;
            ChatEntryBackgroundRect.Height = (int)(screenFont.LineSpacing * textEntryScale);

            // Buttons fill the space from 40 pixels below the chat box to 40 pixels above the
            // bottom edge. In the 800x480 case that gives y 352, height 88 and width 160.
            ExitBtnRect = new Rectangle();
            ExitBtnRect.Width = ScreenManager.GraphicsDevice.Viewport.Width / 5;
            ExitBtnRect.X = 40;
            ExitBtnRect.Y = 70 + MessageDisplayBackgroundRect.Height + 40;
            ExitBtnRect.Height = ScreenManager.GraphicsDevice.Viewport.Height - ExitBtnRect.Y - 40;

            PlayerListBoxRect = new Rectangle();
            PlayerListBoxRect.X = 40 + ExitBtnRect.Width + 40;
            // The roster box takes its size from its texture and sits at a fixed y of 430, not at
            // a position derived from the viewport.
            PlayerListBoxRect.Y = 430;
            PlayerListBoxRect.Width = PlayerListBoxTex.Width;
            PlayerListBoxRect.Height = PlayerListBoxTex.Height;

            StartBtnRect = new Rectangle();
            StartBtnRect.Width = ScreenManager.GraphicsDevice.Viewport.Width / 5;
            // Right-aligned. ExitBtnRect.Width equals this button's width because both are a fifth
            // of the viewport, so with an 800-wide viewport x is 600.
            StartBtnRect.X = ScreenManager.GraphicsDevice.Viewport.Width - 40 - ExitBtnRect.Width;
            StartBtnRect.Y = 70 + MessageDisplayBackgroundRect.Height + 40;
            StartBtnRect.Height = ScreenManager.GraphicsDevice.Viewport.Height - StartBtnRect.Y - 40;

            PauseGameOverlayTex = content.Load<Texture2D>("Base/Blanktex");

            // Losing window activation marks the game as unfocused. Focus comes back only through
            // a click inside the window, handled in Update.
            ScreenManager.Game.Deactivated += new EventHandler<EventArgs>(AltTabEvent);
            isgameFocus = true;

            Crosshairtex = content.Load<Texture2D>("crosshair");
            // The local crosshair, id 0. Update copies the cursor position into it each frame.
            CrossHair cross = new CrossHair();
            cross.PlayerId = 0;
            cross.SetTex(Crosshairtex);
            Playercrosshairs.Add(cross);

            bulletmarks = new BulletMarks(content.Load<Texture2D>("bulletmarks"));

            // Adds the local player to the roster under its real network id. Draw uses that id to
            // tag the "(You)" entry, and the host later sends this entry to players who join.
            PlayerJoinedList.Add(network.Network.UniqueIdentifier, UserName);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            ProcessMessages();

            // Moving current to previous before reading the new state gives one-frame edge
            // detection for keys and clicks.
            prevkeyboardstate = keyboardstate;
            keyboardstate = Keyboard.GetState();

            lastmouseState = currentmouseState;
            currentmouseState = Mouse.GetState();
            cursorPos = new Point(currentmouseState.X, currentmouseState.Y);
            
            if (isgameFocus)
            {
                if (isChating)
                {
                    // Enter with text sends the line and clears it but stays in chat mode. Enter
                    // on an empty line leaves chat mode and restores the prompt.
                    textEntry.Update(prevkeyboardstate, keyboardstate);
                    if (textEntry.KeyPress(Keys.Enter))
                    {
                        if (textEntry.Text != "")
                        {
                            // The local echo is added here because SendChatMessage only sends to
                            // the network. The sent text gets the same "name:" prefix.
                            network.TextDisplay.AddText(UserName + ":" + textEntry.Text, Color.OrangeRed);
                            SendChatMessage(textEntry.Text);
                            textEntry.Text = "";
                        }
                        else
                        {
                            isChating = false;
                            textEntry.IsActive = false;
                            textEntry.Text = "";
                            textEntry.SetBaseText("Press Enter To Start Chat");
                        }
                    }
                }
                else
                {
                    // Chat starts only on Enter's down edge. Holding Enter after an empty line has
                    // closed chat therefore does not reopen it.
                    if (prevkeyboardstate.IsKeyUp(Keys.Enter) && keyboardstate.IsKeyDown(Keys.Enter))
                    {
                        isChating = true;
                        textEntry.IsActive = true;
                        textEntry.SetBaseText(UserName + ":");
                    }
                }

                // Every fresh left click, wherever it lands, drops a bullet mark locally and sends
                // it to peers before the button checks run.
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                {
                    // A click outside the viewport unfocuses the game but still falls through to
                    // the shot and the button checks below.
                    if (!IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                    {
                        isgameFocus = false;
                    }

                    // Next(0, 6) picks a mark index from 0 to 5. The same index goes into the
                    // message, so peers draw the same mark.
                    int bulletno = randombulletno.Next(0, 6);
                    bulletmarks.Add(bulletno, new Vector2(cursorPos.X, cursorPos.Y));
                    SendShootEvent(bulletno, new Vector2(cursorPos.X, cursorPos.Y));

                    // While chatting, any click outside the entry strip cancels chat and discards
                    // the typed text. The buttons are checked only when not chatting.
                    if (isChating)
                    {
                        if (!ChatEntryBackgroundRect.Contains(cursorPos))
                        {
                            isChating = false;
                            textEntry.IsActive = false;
                            textEntry.Text = "";
                            textEntry.SetBaseText("Press Enter To Start Chat");
                        }
                    }
                    else
                    {
                        if (ChatEntryBackgroundRect.Contains(cursorPos))
                        {
                            isChating = true;
                            textEntry.IsActive = true;
                            textEntry.SetBaseText(UserName + ":");
                        }
                        else if (StartBtnRect.Contains(cursorPos))
                        {
                            // Only the host can start. The gamestarting guard keeps repeated
                            // clicks from sending StartGameMessage again.
                            if (network.IsHosting())
                            {
                                if(!gamestarting)
                                {
                                    gamestarting = true;
                                    SendStartGame();
                                }
                            }
                            else
                            {
                                network.TextDisplay.AddText("You are not the host, cannot start game", Color.Green);
                            }
                        }
                        else if (ExitBtnRect.Contains(cursorPos))
                        {
                            // Leaving shuts the network down and swaps this screen for JoinScreen,
                            // passing on the user and server names.
                            network.ShutDown();
                            network.TextDisplay.Clear();
                            ScreenManager.RemoveScreen(this);
                            ScreenManager.AddScreen(new JoinScreen(UserName, ServerName), null);
                        }
                    }
                }
            }
            else
            {
                // While unfocused, the only handled input is a fresh click inside the window. That
                // click restores focus and is not treated as a shot.
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                {
                    if (IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                    {
                        isgameFocus = true;
                    }
                }
            }

            // Only the local crosshair (id 0) follows the mouse; remote crosshairs move through
            // CrosshairPosMessage.
            foreach (CrossHair cross in Playercrosshairs)
            {
                if (cross.PlayerId == 0)
                {
                    cross.Position = new Vector2(cursorPos.X, cursorPos.Y);
                }
            }
            // Sent every frame, even while unfocused, under the real network id. Peers match that
            // id against their crosshair lists.
            SendCrossHairPos(network.Network.UniqueIdentifier);

            // The countdown text shows Seconds + 1, so 2.4 s left shows 3 and 0.5 s left shows 1.
            // It is re-added every frame with the current count.
            if(returningtomenu)
            {
                returntomenutimer -= gameTime.ElapsedGameTime;
                network.TextDisplay.AddNewText(string.Format("Returning To Menu in {0}", returntomenutimer.Seconds + 1), Color.Red);
                // Once the timer reaches zero or below, the screen is replaced. Returning to the
                // menu wins over a pending game start.
                if (returntomenutimer <= TimeSpan.Zero)
                {
                    ReturnToServers();
                }
            }
            else if (gamestarting)
            {
                gamestarttimer -= gameTime.ElapsedGameTime;
                network.TextDisplay.AddNewText(string.Format("Starting Game in {0}.", gamestarttimer.Seconds + 1), Color.Red);
                if (gamestarttimer <= TimeSpan.Zero)
                {
                    StartGame();
                }
            }
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            spriteBatch.Begin();
            spriteBatch.DrawString(screenFont, ScreenTitle, ScreenTitlePos, Color.White, 0, ScreenTitleOrigin, 1, SpriteEffects.None, 0);
            
            spriteBatch.Draw(MessageDisplayBackgroundTex, MessageDisplayBackgroundRect, Color.White);
            spriteBatch.Draw(ChatEntryBackgroundTex, ChatEntryBackgroundRect, Color.White);
            spriteBatch.Draw(PlayerListBoxTex, PlayerListBoxRect, Color.White);
            // The roster string puts three entries on each line by appending a newline after every
            // third player, e.g. "1.(You)<name>.2.<name>.3.<name>.\n4.<name>.".
            int playercount = 0;
            string playersJoinedString = "Players in Lobby:\n";
            foreach ( KeyValuePair<long,string> playerjoin in PlayerJoinedList)
            {
                playercount++;
                // The local entry is found by comparing against this peer's network id, which is
                // the key LoadContent used for it.
                if(playerjoin.Key == network.Network.UniqueIdentifier)
                {
                    playersJoinedString += playercount + ".(You)" + playerjoin.Value + ".";
                }
                else
                {
                    playersJoinedString += playercount + "." + playerjoin.Value + ".";
                }
                if (playercount % 3 == 0)
                    playersJoinedString += "\n";
            }
            spriteBatch.DrawString(screenFont, playersJoinedString, new Vector2(PlayerListBoxRect.X + 5, PlayerListBoxRect.Y), Color.Blue, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
            // The message log and the entry line are drawn at fixed y values of 330 and 360, not
            // positions taken from the chat box rectangle.
            network.TextDisplay.DrawReverse(spriteBatch, screenFont, new Vector2(MessageDisplayBackgroundRect.X + 10, 330), textEntryScale);
            textEntry.Draw(gameTime, spriteBatch, screenFont, new Vector2(MessageDisplayBackgroundRect.X + 10, 360), Color.Black, textEntryScale);
            spriteBatch.Draw(ExitBtntex, ExitBtnRect, Color.White);
            // On clients the start button is drawn grey, since only the host can use it.
            if (network.IsHosting())
            {
                spriteBatch.Draw(StartBtntex, StartBtnRect, Color.White);
            }
            else
            {
                spriteBatch.Draw(StartBtntex, StartBtnRect, Color.Gray);
            }

            bulletmarks.Draw(spriteBatch, 0.5f);

            // Remote crosshairs are drawn under the pause overlay. Each one's colour comes from a
            // Random seeded with its player id, so it stays the same every frame; the int cast
            // keeps only the low 32 bits of the id.
            foreach (CrossHair cross in Playercrosshairs)
            {
                if(cross.PlayerId != 0)
                {
                    var rnd = new Random((int)cross.PlayerId);
                    cross.Draw(spriteBatch, new Color(rnd.Next(0, 256), rnd.Next(0, 256), rnd.Next(0, 256)));
                }
            }

            // Half-transparent black over the whole viewport marks the unfocused state.
            if (!isgameFocus)
            {
                Color PauseTextColor = Color.Black * 0.5f;
                spriteBatch.Draw(PauseGameOverlayTex, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), PauseTextColor);
            }

            // The local crosshair is drawn last, above the overlay. Its colour is seeded from the
            // local network id, the same seed peers use for this player's crosshair.
            foreach (CrossHair cross in Playercrosshairs)
            {
                if (cross.PlayerId == 0)
                {
                    var rnd = new Random((int)network.Network.UniqueIdentifier);
                    cross.Draw(spriteBatch, new Color(rnd.Next(0, 256), rnd.Next(0, 256), rnd.Next(0, 256)));
                    break;
                }
            }

            spriteBatch.End();
        }

        public override void OnUserMessage(NetConnection conn, string msg)
        {
            // Each message is deserialized once and dispatched by its runtime type. Types not
            // matched below are ignored.
            Message msgbase = Message.DeserializeData(msg);
            // These are roster entries the host sends to a newcomer. An entry for this peer, or
            // for an id that already has a crosshair, is skipped, so repeats are harmless.
            if (msgbase is LobbyPlayerJoinedMessage)
            {
                LobbyPlayerJoinedMessage playerjoinedmsg = (LobbyPlayerJoinedMessage)msgbase;
                bool isnewplayer = true;
                if (playerjoinedmsg.PlayerId == network.Network.UniqueIdentifier)
                {
                    isnewplayer = false;
                }
                else
                {
                    foreach (CrossHair cross in Playercrosshairs)
                    {
                        if (playerjoinedmsg.PlayerId == cross.PlayerId)
                        {
                            isnewplayer = false;
                            break;
                        }
                    }
                }
                if (isnewplayer)
                {
                    CrossHair cross = new CrossHair();
                    cross.PlayerId = playerjoinedmsg.PlayerId;
                    cross.SetTex(Crosshairtex);
                    Playercrosshairs.Add(cross);
                    network.TextDisplay.AddText(playerjoinedmsg.PlayerName + " is in Lobby", Color.Blue);
                    PlayerJoinedList.Add(playerjoinedmsg.PlayerId, playerjoinedmsg.PlayerName);
                }
                return;
            }
            else if (msgbase is LobbyJoinMessage)
            {
                // Announces a player who joined after this peer. An id that already has a
                // crosshair throws InvalidOperationException.
                LobbyJoinMessage newjoin = (LobbyJoinMessage)msgbase;
                foreach (CrossHair c in Playercrosshairs)
                {
                    if (newjoin.PlayerId == c.PlayerId)
                    {
                        throw new InvalidOperationException("This Should not happen");
                    }
                }
                CrossHair cross = new CrossHair();
                cross.PlayerId = newjoin.PlayerId;
                cross.SetTex(Crosshairtex);
                Playercrosshairs.Add(cross);
                network.TextDisplay.AddText(newjoin.PlayerName + " has joined Lobby", Color.Blue);
                PlayerJoinedList.Add(newjoin.PlayerId, newjoin.PlayerName);
                return;
            }
            else if (msgbase is StartGameMessage)
            {
                // This only arms the countdown; the switch to the game screen happens in Update
                // when gamestarttimer runs out.
                gamestarting = true;
                return;
            }
            else if (msgbase is LobbyDisconnectMessage)
            {
                // Removes the leaving player's crosshair and roster entry. An unknown id changes
                // neither, because Dictionary.Remove then just returns false.
                LobbyDisconnectMessage leavemsg = (LobbyDisconnectMessage)msgbase;
                foreach (CrossHair c in Playercrosshairs)
                {
                    if (leavemsg.PlayerID == c.PlayerId)
                    {
                        Playercrosshairs.Remove(c);
                        break;
                    }
                }
                network.TextDisplay.AddText(leavemsg.PlayerName + " has Exited Lobby", Color.DeepPink);
                PlayerJoinedList.Remove(leavemsg.PlayerID);
                return;
            }
            else if (msgbase is ChatMessage)
            {
                ChatMessage chatmsg = (ChatMessage)msgbase;
                // The host relays chat, crosshair and bullet messages to everyone except the
                // sender and then applies them itself; clients only apply them.
                if (network.IsHosting())
                {
                    network.SendMessageExcept(msg, conn, NetDeliveryMethod.Unreliable);
                }
                // The text already carries the sender's "name:" prefix from SendChatMessage.
                network.TextDisplay.AddText(chatmsg.chat, Color.Black);
                return;
            }
            else if (msgbase is CrosshairPosMessage)
            {
                CrosshairPosMessage crossPosMsg = (CrosshairPosMessage)msgbase;
                if (network.IsHosting())
                {
                    network.SendMessageExcept(msg, conn, NetDeliveryMethod.Unreliable);
                }
                // A position for an id with no crosshair is dropped.
                foreach (CrossHair c in Playercrosshairs)
                {
                    if (crossPosMsg.PlayerId == c.PlayerId)
                    {
                        c.Position = crossPosMsg.pos;
                        break;
                    }
                }
                return;
            }
            else if (msgbase is BulletMarkSpawnMessage)
            {
                if (network.IsHosting())
                {
                    network.SendMessageExcept(msg, conn, NetDeliveryMethod.Unreliable);
                }
                BulletMarkSpawnMessage bulletSpawnmsg = (BulletMarkSpawnMessage)msgbase;
                bulletmarks.Add(bulletSpawnmsg.bulletno, bulletSpawnmsg.pos);
                return;
            }
        }

        public override void OnStatusChange(NetConnection conn, NetConnectionStatus status)
        {
            // On the host, each connection goes through three steps. RespondedConnect records the
            // name and endpoint, Connected announces the player and adds them to the roster, and
            // Disconnected undoes both.
            if (network.IsHosting())
            {
                if (status == NetConnectionStatus.RespondedConnect)
                {
                    // The hail message carries the joining player's name as its first string.
                    // Dictionary.Add throws if the same id responds twice.
                    string playername = conn.RemoteHailMessage.ReadString();
                    PlayerID_PlayersName.Add(conn.RemoteUniqueIdentifier, playername);
                    PlayerID_IPAddress.Add(conn.RemoteUniqueIdentifier, conn.RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] {1} is Connecting", conn.RemoteEndPoint.Address, playername), Color.DeepPink);
                }
                else if (status == NetConnectionStatus.Connected)
                {
                    string playername;
                    bool success = PlayerID_PlayersName.TryGetValue(conn.RemoteUniqueIdentifier, out playername);
                    if (success)
                    {
                        network.TextDisplay.AddNewText(string.Format("[{0}] {1} has Connected Successfully", conn.RemoteEndPoint.Address, playername), Color.Blue);
                        // The newcomer first receives one LobbyPlayerJoinedMessage per current
                        // roster entry, the host included, and then every other peer receives a
                        // LobbyJoinMessage. The newcomer is added to the roster only afterwards,
                        // so it is never sent its own entry.
                        foreach (KeyValuePair<long, string> playerjoin in PlayerJoinedList)
                        {
                            SendPlayersJoined(conn, playerjoin.Key, playerjoin.Value);
                        }
                        SendJoinEventExcept(conn.RemoteUniqueIdentifier, playername, conn);
                        CrossHair cross = new CrossHair();
                        cross.PlayerId = conn.RemoteUniqueIdentifier;
                        cross.SetTex(Crosshairtex);
                        Playercrosshairs.Add(cross);

                        PlayerJoinedList.Add(conn.RemoteUniqueIdentifier, playername);

                    }
                    else
                    {
                        // Reached when Connected arrives for an id that had no earlier
                        // RespondedConnect.
                        throw new InvalidOperationException(string.Format("{0} is Connected without 3 way handshake. This should not happen", conn.RemoteEndPoint));
                    }
                }
                else if (status == NetConnectionStatus.Disconnected)
                {
                    string playername;
                    // If the id was never recorded, playername stays null. string.Format prints it
                    // as empty, and the disconnect message carries it as null.
                    PlayerID_PlayersName.TryGetValue(conn.RemoteUniqueIdentifier, out playername);
                    network.TextDisplay.AddNewText(string.Format("[{0}] {1} has Disconected", conn.RemoteEndPoint, playername), Color.DeepPink);
                    foreach (CrossHair c in Playercrosshairs)
                    {
                        if (c.PlayerId == conn.RemoteUniqueIdentifier)
                        {
                            Playercrosshairs.Remove(c);
                            break;
                        }
                    }
                    PlayerID_PlayersName.Remove(conn.RemoteUniqueIdentifier);
                    PlayerID_IPAddress.Remove(conn.RemoteUniqueIdentifier);
                    PlayerJoinedList.Remove(conn.RemoteUniqueIdentifier);
                    // The remaining peers are told, so they drop the player's crosshair and roster
                    // entry.
                    SendDisconnectEvent(conn.RemoteUniqueIdentifier, playername);
                }
            }
            else
            {
                if (status == NetConnectionStatus.Connected)
                {
                    network.TextDisplay.AddNewText(string.Format("You have Connected To: [{0}] Lobby Server.", conn.RemoteEndPoint), Color.Blue);
                }
                else if (status == NetConnectionStatus.Disconnected)
                {
                    // On a client, losing the host arms the return-to-menu countdown in Update.
                    network.TextDisplay.AddNewText(string.Format("Host [{0}] has Disconnected", conn.RemoteEndPoint), Color.Red);
                    returningtomenu = true;
                }
            }
        }

        /// <summary>
        /// Discovery requests are answered with the server name plus "_Lobby" only until a game
        /// start is under way.
        /// </summary>
        public override void OnDiscoveryRequest(IPEndPoint RemoteEndPoint)
        {
            if (!gamestarting)
            {
                network.SendDiscoveryResponse(ServerName + "_Lobby", RemoteEndPoint);
                network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
            } 
        }

        /// <summary>
        /// Hands the id-to-endpoint and id-to-name maps to the game screen. Only the host fills
        /// them in this class, so a client passes them empty.
        /// </summary>
        private void StartGame()
        {
            network.TextDisplay.Clear();
            network.TextDisplay.ResetMaxMessage();
            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new GamePlayScreen(UserName, ServerName, PlayerID_IPAddress, PlayerID_PlayersName, GameState.WaitingForPlayers), null);
        }

        /// <summary>
        /// Same steps as the exit button path in Update, plus ResetMaxMessage on the text log.
        /// </summary>
        private void ReturnToServers()
        {
            network.ShutDown();
            network.TextDisplay.Clear();
            network.TextDisplay.ResetMaxMessage();
            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new JoinScreen(UserName, ServerName), null);
        }
        //Communication

        private void SendPlayersJoined(NetConnection conn, long PlayerId, string PlayerName)
        {
            // Sent reliably and in order to a single connection: the newcomer being told about one
            // existing player.
            LobbyPlayerJoinedMessage msg = new LobbyPlayerJoinedMessage();
            msg.PlayerId = PlayerId;
            msg.PlayerName = PlayerName;
            network.SendMessageTo(msg, conn, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendJoinEventExcept(long UniqueId, string PlayerName, NetConnection conn)
        {
            // Goes to every connection except conn, which is the player who just joined.
            LobbyJoinMessage msg = new LobbyJoinMessage();
            msg.PlayerId = UniqueId;
            msg.PlayerName = PlayerName;
            network.SendMessageExcept(msg, conn, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendStartGame()
        {
            // Goes to all connections. The host's own countdown is armed by the click handler that
            // calls this.
            StartGameMessage Startgmsg = new StartGameMessage();
            network.SendMessage(Startgmsg, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendDisconnectEvent(long UniqueId, string PlayerName)
        {
            LobbyDisconnectMessage msg = new LobbyDisconnectMessage();
            msg.PlayerID = UniqueId;
            msg.PlayerName = PlayerName;
            network.SendMessage(msg, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendChatMessage(string chattxt)
        {
            // The name prefix is built into the message text, so receivers show it without looking
            // up the sender.
            ChatMessage msg = new ChatMessage()
            {
                chat = UserName + ":" + chattxt,
            };
            network.SendMessage(msg, NetDeliveryMethod.Unreliable);
        }

        private void SendCrossHairPos(long PlayerId)
        {
            CrosshairPosMessage msg = new CrosshairPosMessage();
            msg.PlayerId = PlayerId;
            msg.pos = new Vector2(cursorPos.X, cursorPos.Y);

            // Unreliable delivery is used because a new position goes out every frame, so a lost
            // update is replaced by the next one.
            network.SendMessage(msg, NetDeliveryMethod.Unreliable);
        }

        private void SendShootEvent(int inbulletno, Vector2 inpos)
        {
            BulletMarkSpawnMessage msg = new BulletMarkSpawnMessage();
            msg.bulletno = inbulletno;
            msg.pos = inpos;

            network.SendMessage(msg, NetDeliveryMethod.Unreliable);
        }

        /// <summary>
        /// Attached to Game.Deactivated in LoadContent.
        /// </summary>
        private void AltTabEvent(object sender, EventArgs e)
        {
            isgameFocus = false;
        }
    }
}
