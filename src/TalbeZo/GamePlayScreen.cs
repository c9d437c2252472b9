/*
 * Runs one networked co-op zombie-shooting match in which the hosting peer simulates everything
 * and clients mirror it. On each Update the host scrolls the backdrop, drifts blood splats, spawns
 * and moves pooled zombies on a per-area timer, and moves to the next area whenever a sky tile
 * wraps; it then broadcasts backdrop, score, zombie and splat snapshots every frame. Clients
 * forward clicks as shoot events that the host hit-tests and scores, and OnUserMessage applies the
 * snapshots plus the join handshake. Players are tracked as CrossHair entries sharing one list,
 * where PlayerId 0 marks the local player and remote entries use network unique ids.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Lidgren.Network;
using NetLib;

namespace TalbeZo
{
    /// <summary>
    /// Screen that owns the entire match state; the host runs the simulation in Update and every
    /// peer renders the same fields in Draw.
    /// </summary>
    class GamePlayScreen :NetworkGameScreen
    {
        /// <summary>
        /// Created only when still null, so a screen that already holds a manager keeps it.
        /// </summary>
        ContentManager content;
        SpriteBatch spriteBatch;
        SpriteFont screenFont;

        /// <summary>
        /// Current and previous keyboard states form a pair: a key counts as pressed only on the
        /// Update where the previous state is up and the current one is down.
        /// </summary>
        KeyboardState keyboardstate;
        KeyboardState prevkeyboardstate;
        /// <summary>
        /// Same previous/current pairing for the mouse, used to detect the Update on which the left
        /// button goes from released to pressed.
        /// </summary>
        MouseState lastmouseState;
        MouseState currentmouseState;
        /// <summary>
        /// Cursor position taken each Update; it is the shot target, the chat close test point and
        /// the local crosshair position sent to peers.
        /// </summary>
        Point cursorPos;

        /// <summary>
        /// While true, keystrokes go to textEntry and left clicks close chat instead of shooting.
        /// </summary>
        bool isChating = false;
        TextEntry textEntry = new TextEntry(false, "Press Enter To Start Chat", 30, 1);
        Texture2D ChatEntryBackgroundTex;
        /// <summary>
        /// Rectangles are filled in LoadContent and anchored to the bottom-left corner; the entry
        /// background rectangle also defines where a click keeps chat open.
        /// </summary>
        Rectangle ChatEntryBackgroundRect;
        Texture2D ChatDisplayTex;
        Rectangle ChatDisplayRect;

        String ServerName;
        String UserName;

        Texture2D PauseGameOverlayTex;
        /// <summary>
        /// False after the window is deactivated or after a click outside the viewport; while
        /// false, all input except a click back inside the window is ignored and Draw dims the
        /// screen.
        /// </summary>
        bool isgameFocus = true;
        /// <summary>
        /// Scale for chat text, also used to space the history and entry lines in Draw.
        /// </summary>
        float textEntryScale = 0.6f;

        /// <summary>
        /// Set while Tab is held; Draw also forces it on once the game is over.
        /// </summary>
        bool isShowPlayerScore = false;
        Texture2D ShowPlayerOverlayTex;
        Rectangle ShowPlayerOverlayRect;

        SoundEffect dyingSFX1, dyingSFX2, dyingSFX3;

        /// <summary>
        /// Ids of connected peers the host still expects a ClientReadyMessage from; when this
        /// empties while WaitingForPlayers is set, the host starts or resumes the game.
        /// </summary>
        List<Int64> WaitingForPlayerIDList = new List<Int64>();
        /// <summary>
        /// Both maps are keyed by remote unique id; the host fills them when a connection responds
        /// and clears them on disconnect.
        /// </summary>
        Dictionary<Int64, IPEndPoint> PlayerID_IPAddress = new Dictionary<Int64, IPEndPoint>();
        Dictionary<Int64, string> PlayerID_PlayersName = new Dictionary<Int64, string>();
        /// <summary>
        /// Id-to-name roster of players actually in the game, including the local player under its
        /// own network id; used for scoreboard names and sent to each newcomer.
        /// </summary>
        Dictionary<Int64, string> PlayerJoinedList = new Dictionary<Int64, string>();
        /// <summary>
        /// Cleared by the host's all-ready check or a client's EveryOneReadyMessage; while set,
        /// Draw shows the waiting banner.
        /// </summary>
        bool WaitingForPlayers = true;

        Texture2D Crosshairtex;
        /// <summary>
        /// One entry per player, holding position and score; the entry with PlayerId 0 is the local
        /// player, all others carry the remote unique id.
        /// </summary>
        List<CrossHair> Playercrosshairs = new List<CrossHair>();

        /// <summary>
        /// Set on a client when LoadContent enters the game in a listed state; while set, Update
        /// sends a ClientReadyMessage each frame.
        /// </summary>
        bool IsHostWaitingForYou = false;
        GameState gamestate;
        /// <summary>
        /// Three-second countdown, run only after a client is disconnected mid-game, before
        /// returning to the server list.
        /// </summary>
        TimeSpan returntomenutimer = TimeSpan.FromSeconds(3);
        bool returningtomenu = false;

         Texture2D scoreTex;

        //game varivalbles
        Texture2D bloodsplatTex;
        Texture2D backgroundTileTex;
        Texture2D groundTileTex;
        Texture2D buildingTileTex;
        Vector2 buildingTilePos1;
        Vector2 buildingTilePos2;
        /// <summary>
        /// Fixed pool of 15 splat positions; slots are reused by CreateSplat once their splat has
        /// left the screen.
        /// </summary>
        Vector2[] bloodSplatter = new Vector2[15];
        Vector2 backgroundTilePos1;
        Vector2 backgroundTilePos2;
        Vector2 groundTilePos1;
        Vector2 groundTilePos2;
        /// <summary>
        /// Speeds are pixels per Update, not scaled by elapsed time, so scrolling rate follows the
        /// update rate.
        /// </summary>
        float buildingSpeed = 0.2f;
        float backgroundSpeed = 0.88f;
        float groundSpeed = 1.5f;

        /// <summary>
        /// Time since the last level banner started; Draw fades the banner over its first five
        /// seconds.
        /// </summary>
        TimeSpan showgamestate = TimeSpan.Zero;
        string gamestatetxt = "";

        //zombie stuff
        Texture2D zombietex;
        Texture2D zombcartex;
        Texture2D zombcarlefttex;
        /// <summary>
        /// Fixed pool of 30 reusable zombies; SpawnZombie takes the first dead slot, so at most 30
        /// can be alive at once.
        /// </summary>
        Zombie[] zombielist = new Zombie[30];
        /// <summary>
        /// Elapsed time since the last spawn tick; reset to zero each time a tick fires.
        /// </summary>
        TimeSpan zombiespawntimer = TimeSpan.Zero;
        float CurrentLevelTime = 0.01f;
        int zombieskilled = 0;
        /// <summary>
        /// Set by EndGame; afterwards clicks only test the two exit buttons and the scoreboard
        /// stays shown.
        /// </summary>
        bool isgameover = false;
        Random randomzombie = new Random();

        Texture2D ExitMenutex;
        Rectangle ExitMenurect;

        Texture2D ExitServerstex;
        Rectangle ExitServersrect;

        /// <summary>
        /// Set by the host on the Update where a sky tile wraps; the area logic treats that as the
        /// end of the current area.
        /// </summary>
        bool isNewDay;

        /// <summary>
        /// Constructor, sets up the player, the server and the players to wait for
        /// </summary>
        public GamePlayScreen
            (
            String name,
            String inServerName,
            Dictionary<Int64, IPEndPoint> address = null,
            Dictionary<Int64, string> inplayername = null,
            GameState ingamestate = GameState.WaitingForPlayers
            )
        {
            // Clients pass the player lists and game state they learned while joining; a plain
            // host leaves them null and starts in WaitingForPlayers.
            UserName = name;
            ServerName = inServerName;
            gamestate = ingamestate;
            // Always starts waiting; LoadContent clears this at once for a host with nobody to
            // wait for.
            WaitingForPlayers = true;
            // Both dictionaries must be given; every peer in the address map is put on the waiting
            // list, and the maps are stored by reference, so later adds and removes also change
            // the caller's dictionaries.
            if (address != null && inplayername != null)
            {
                WaitingForPlayerIDList = address.Keys.ToList();
                PlayerID_IPAddress = address;
                PlayerID_PlayersName = inplayername;
            }
        }
        /// <summary>
        /// Loads the content we need to play the game
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Only builds a manager if none exists, so calling LoadContent again reuses it.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            spriteBatch = ScreenManager.SpriteBatch;
            screenFont = ScreenManager.Font;
            //setup the chat bits, display can only hold 5 lines
            network.TextDisplay.MaxMessages = 5;
            ChatEntryBackgroundTex = content.Load<Texture2D>("Game/chatdisplay");
            ChatDisplayTex = content.Load<Texture2D>("Game/chatentry");

            //game content loading here

            buildingTileTex = content.Load<Texture2D>("building");
            // The two building tiles sit side by side, the second one texture width to the left;
            // with an 800-wide texture they start at 0 and -800, so scrolling right always keeps
            // one tile covering the view.
            buildingTilePos1 = new Vector2(0, 200);
            buildingTilePos2 = new Vector2(-(buildingTileTex.Width), 200);

            backgroundTileTex = content.Load<Texture2D>("bg");
            backgroundTilePos1 = new Vector2(0, 0);
            // The second sky tile starts one texture height above the first so the pair forms a
            // continuous column as both scroll down.
            backgroundTilePos2 = new Vector2(0, -(backgroundTileTex.Height));

            groundTileTex = content.Load<Texture2D>("road");
            groundTilePos1 = new Vector2(0, ScreenManager.GameWidth / 2);
            // Ground tiles use the same left-offset pairing as the buildings, on one shared row.
            groundTilePos2 = new Vector2(-(groundTileTex.Width), (ScreenManager.GameWidth / 2));

            scoreTex = content.Load<Texture2D>("scoreincrease");

            zombcartex = content.Load<Texture2D>("zombcar");
            zombcarlefttex = content.Load<Texture2D>("zombcar2");

            ExitMenutex = content.Load<Texture2D>("Game/menu");
            // Exit buttons are only drawn and hit-tested after game over.
            ExitMenurect = new Rectangle(200, 450, ExitMenutex.Width, ExitMenutex.Height);

            ExitServerstex = content.Load<Texture2D>("Game/servers");
            ExitServersrect = new Rectangle(440, 450, ExitMenutex.Width, ExitMenutex.Height);

            zombietex = content.Load<Texture2D>("zombie");
            // Every slot gets a Zombie object up front, so Update, Draw and the snapshot code can
            // index any slot without a null check.
            for (int i = 0; i < zombielist.Length; i++)
            {
                zombielist[i] = new Zombie(zombietex, zombcartex,zombcarlefttex, scoreTex);
            }

            bloodsplatTex = content.Load<Texture2D>("bsplat");

            // Parked far above the screen, which CreateSplat treats as a free slot.
            for (int i = 0; i < bloodSplatter.Length; i++)
            {
                bloodSplatter[i] = new Vector2(-1000, -1000);
            }

            //game content loading above

            ChatEntryBackgroundRect = new Rectangle();
            // Chat entry background is 300 by 128 and sits flush with the bottom edge: with a game
            // height of 600, Y becomes 472.
            ChatEntryBackgroundRect.Width = 300;
            ChatEntryBackgroundRect.Height = 128;
            ChatEntryBackgroundRect.X = 0;
            ChatEntryBackgroundRect.Y = (int)ScreenManager.GameHeight - ChatEntryBackgroundRect.Height;


            ChatDisplayRect = new Rectangle();
            // Chat display strip is 22 pixels high at the very bottom, under the entry background.
            ChatDisplayRect.Width = 300;
            ChatDisplayRect.Height = 22;
            ChatDisplayRect.X = 0;
            ChatDisplayRect.Y = (int)ScreenManager.GameHeight - ChatDisplayRect.Height;


            PauseGameOverlayTex = content.Load<Texture2D>("Base/Blanktex");
            // Losing window activation, for example by switching away, drops focus so input stops
            // until the player clicks back into the window.
            ScreenManager.Game.Deactivated += new EventHandler<EventArgs>(AltTabEvent);
            isgameFocus = true;

            ShowPlayerOverlayTex = content.Load<Texture2D>("Game/playerscorebg");
            ShowPlayerOverlayRect = new Rectangle();
            ShowPlayerOverlayRect.Width = 400;
            ShowPlayerOverlayRect.Height = 400;
            // Centres the 400 by 400 scoreboard: with an 800 by 600 game it lands at X 200, Y 100.
            ShowPlayerOverlayRect.X = (int)ScreenManager.GameWidth / 2 - ShowPlayerOverlayRect.Width / 2;
            ShowPlayerOverlayRect.Y = (int)ScreenManager.GameHeight / 2 - ShowPlayerOverlayRect.Height / 2;
            isShowPlayerScore = false;

            Crosshairtex = content.Load<Texture2D>("crosshair");
            // The local player's crosshair uses PlayerId 0; SendPlayerScores swaps in the real
            // network id, and score messages are matched back to this entry by that id.
            CrossHair temp = new CrossHair();
            temp.PlayerId = 0;
            temp.SetTex(Crosshairtex);
            Playercrosshairs.Add(temp);

            dyingSFX1 = content.Load<SoundEffect>("Sound/death1");
            dyingSFX2 = content.Load<SoundEffect>("Sound/death2");
            dyingSFX3 = content.Load<SoundEffect>("Sound/death3");

            ScreenManager.Game.ResetElapsedTime();//stops the lag when you enter the game scene, gotta be like the last thing in loadcontent

            // A host with no pending peers starts level 1 here; otherwise the all-ready check in
            // Update starts it once the waiting list empties.
            if (network.IsHosting() && WaitingForPlayerIDList.Count == 0)//if hosting and no players to wait
            {
                WaitingForPlayers = false;
                network.TextDisplay.AddText("You(Host) are Playing Alone", Color.Red);
                network.TextDisplay.AddText("Start Level 1", Color.Blue);
                gamestate = GameState.Area1;
                // PlayLevel only posts a chat line and the banner; what actually changes spawning
                // is the gamestate value set just above.
                PlayLevel(1);
            }

            //host message and playerjoin check
            if (network.IsHosting())
            {
                network.TextDisplay.AddText("You(Host) Have Entered The Game", Color.Red);
                // The host lists itself under its own network id so a newcomer receives the host's
                // name in the roster sent on ClientReady.
                PlayerJoinedList.Add(network.Network.UniqueIdentifier, UserName);
            }
            else
            {
                PlayerJoinedList.Add(network.Network.UniqueIdentifier, UserName);
                // Every listed state makes the client start announcing readiness; any other state
                // leaves IsHostWaitingForYou false and no ClientReadyMessage is sent.
                switch (gamestate)
                {
                    case GameState.WaitingForPlayers:
                        IsHostWaitingForYou = true;
                        network.TextDisplay.AddText("You Have Entered The Game(Lvl0)", Color.Red);
                        break;
                    case GameState.Area1:
                        IsHostWaitingForYou = true;
                        network.TextDisplay.AddText("You Have Entered The Game(Lvl1)", Color.Red);
                        break;
                    case GameState.Area2:
                        IsHostWaitingForYou = true;
                        network.TextDisplay.AddText("You Have Entered The Game(Lvl2)", Color.Red);
                        break;
                    case GameState.Area3:
                        IsHostWaitingForYou = true;
                        network.TextDisplay.AddText("You Have Entered The Game(Lvl3)", Color.Red);
                        break;
                    case GameState.Area4:
                        IsHostWaitingForYou = true;
                        network.TextDisplay.AddText("You Have Entered The Game(Lvl4)", Color.Red);
                        break;
                    case GameState.Area5:
                        IsHostWaitingForYou = true;
                        network.TextDisplay.AddText("You Have Entered The Game(Lvl5)", Color.Red);
                        break;
                }
            }

        }
        /// <summary>
        /// Called on game update before draw, this will update our game logic
        /// </summary>
        /// <param name="gameTime">ingame time</param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            ProcessMessages();
            // Shifting current to previous before reading the new state is what makes the edge
            // tests below fire once per press.
            prevkeyboardstate = keyboardstate;
            keyboardstate = Keyboard.GetState();
            //gameupdates here

            lastmouseState = currentmouseState;
            currentmouseState = Mouse.GetState();
            cursorPos = new Point(currentmouseState.X, currentmouseState.Y);

            //update music playing
            ScreenManager.musicManager.Update(gameTime);

            //demand sending
            if (!network.IsHosting() && IsHostWaitingForYou)
            {
                switch (gamestate)
                {
                    case GameState.WaitingForPlayers:
                        SendClientLoadedMessage();
                        break;
                    case GameState.Area1:
                        SendClientLoadedMessage();
                        break;
                    case GameState.Area2:
                        SendClientLoadedMessage();
                        break;
                    case GameState.Area3:
                        SendClientLoadedMessage();
                        break;
                    case GameState.Area4:
                        SendClientLoadedMessage();
                        break;
                    case GameState.Area5:
                        SendClientLoadedMessage();
                        break;

                }

            }

            //everyone ready stuff
            if (network.IsHosting() && WaitingForPlayers && WaitingForPlayerIDList.Count == 0)
            {
                WaitingForPlayers = false;
                SendAllReadyMessage();
                switch (gamestate)
                {
                    case GameState.WaitingForPlayers:
                        network.TextDisplay.AddText("Everyone is Ready, Game Start!", Color.Blue);
                        gamestate = GameState.Area1;
                        PlayLevel(1);
                        // Sent after gamestate becomes Area1 so SendNextGameLevel maps it to level
                        // 1.
                        SendNextGameLevel();
                        break;
                    case GameState.Area1:
                        network.TextDisplay.AddText("Game Resume At Area 1!", Color.Blue);
                        break;
                    case GameState.Area2:
                        network.TextDisplay.AddText("Game Resume At Area 2!", Color.Blue);
                        break;
                    case GameState.Area3:
                        network.TextDisplay.AddText("Game Resume At Area 3!", Color.Blue);
                        break;
                    case GameState.Area4:
                        network.TextDisplay.AddText("Game resume At Area 4!", Color.Blue);
                        break;
                    case GameState.Area5:
                        network.TextDisplay.AddText("Game resume At Area 5!", Color.Blue);
                        break;
                }
            }

            //host explicit updates
            if (network.IsHosting())
            {
                SendBackgroundPos();
                SendPlayerScores();
                SendZombies();
                SendBloodSplat();
            }



            //one level stuff here
            if (network.IsHosting())
            {
                // Reset each frame so isNewDay is true only on the single Update where a sky tile
                // wraps.
                isNewDay = false;

                backgroundTilePos1.Y += backgroundSpeed;
                backgroundTilePos2.Y += backgroundSpeed;
                // A tile that has moved more than one texture height down is placed just above the
                // top. With a 600-high texture at 0.88 per Update, the first tile wraps after 682
                // updates (682 × 0.88 ≈ 600.2) and the second, one height behind, wraps about 682
                // updates later, so each wrap ends an area.
                if (backgroundTilePos1.Y > backgroundTileTex.Height)
                {
                    backgroundTilePos1.Y = -backgroundTileTex.Height + backgroundSpeed;
                    isNewDay = true;
                }
                if (backgroundTilePos2.Y > backgroundTileTex.Height)
                {
                    backgroundTilePos2.Y = -backgroundTileTex.Height + backgroundSpeed;
                    isNewDay = true;
                }

                groundTilePos1.X += groundSpeed;
                groundTilePos2.X += groundSpeed;
                // Ground tiles move right and, once past one texture width, jump back to just left
                // of the view so the pair keeps covering it.
                if (groundTilePos1.X > groundTileTex.Width)
                {
                    groundTilePos1.X = -groundTileTex.Width + groundSpeed;
                }
                if (groundTilePos2.X > groundTileTex.Width)
                {
                    groundTilePos2.X = -groundTileTex.Width + groundSpeed;
                }


                buildingTilePos1.X += buildingSpeed;
                buildingTilePos2.X += buildingSpeed;
                // Same wrap rule for the slower building layer.
                if (buildingTilePos1.X > buildingTileTex.Width)
                {
                    buildingTilePos1.X = -buildingTileTex.Width + groundSpeed;
                }
                if (buildingTilePos2.X > buildingTileTex.Width)
                {
                    buildingTilePos2.X = -buildingTileTex.Width + groundSpeed;
                }



                // Each splat slides down 0.6 pixels per Update until it is one texture height
                // below the bottom edge, where it stops and CreateSplat can reuse the slot.
                for (int i = 0; i < bloodSplatter.Length; i++)
                {
                    if (bloodSplatter[i].Y < ScreenManager.GameHeight + bloodsplatTex.Height)
                    {
                        bloodSplatter[i].Y += 0.6f;
                    }
                }


                // Area 1 runs one spawn tick per second. Next(1, 7) yields 1 to 6 and only 1 and 2
                // spawn, so about a third of ticks add a zombie.
                if (gamestate == GameState.Area1)
                {
                    zombiespawntimer += gameTime.ElapsedGameTime;
                    CurrentLevelTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (zombiespawntimer >= TimeSpan.FromSeconds(1))
                    {
                        zombiespawntimer = TimeSpan.Zero;
                        int rand = randomzombie.Next(1, 7);
                        // Next(0, 101) yields 0 to 100, so the >= 90 test picks 11 of 101 values,
                        // about 11 percent, for a 1000-point score target instead of a 100-point
                        // zombie.
                        int randpoint = randomzombie.Next(0, 101);
                        if (rand == 1)
                        {
                            if (randpoint >= 90)
                            {
                                // Style 1 enters just off the left edge at X -100; the Y for every
                                // spawn is drawn from 300 to 500.
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 2)
                        {
                            if (randpoint >= 90)
                            {
                                // Style 2 enters from the right side at X 900.
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                    }

                    // Every pool slot is updated, alive or not.
                    foreach (Zombie e in zombielist)
                    {
                        e.Update(gameTime);
                    }
                    // Ending an area kills every zombie, switches the host's gamestate, shows the
                    // banner and tells clients the new level number.
                    if (isNewDay)
                    {
                        ClearZombie();
                        gamestate = GameState.Area2;
                        PlayLevel(2);
                        SendNextGameLevel();
                    }

                }
                else if (gamestate == GameState.Area2)
                {
                    // Area 2 ticks every 0.7 seconds; Next(1, 5) gives 1 to 4, and values 1 to 3
                    // spawn, so about three ticks in four add a zombie.
                    zombiespawntimer += gameTime.ElapsedGameTime;
                    CurrentLevelTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (zombiespawntimer >= TimeSpan.FromSeconds(0.7f))
                    {
                        zombiespawntimer = TimeSpan.Zero;
                        int rand = randomzombie.Next(1, 5);
                        int randpoint = randomzombie.Next(0, 101);
                        int randcar = randomzombie.Next(0, 101);
                        if (rand == 1)
                        {
                            // The score check comes first, so a car (randcar >= 60, 41 of 101
                            // values) only appears when the score roll missed.
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else if (randcar >= 60)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombiecar", 100);
                            }
                            else 
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 2)
                        {
                            SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                        else if (rand == 3)
                        {
                            SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                    }

                    foreach (Zombie e in zombielist)
                    {
                        e.Update(gameTime);
                    }
                    if (isNewDay)
                    {
                        ClearZombie();
                        gamestate = GameState.Area3;
                        PlayLevel(3);
                        SendNextGameLevel();
                    }
                }
                else if (gamestate == GameState.Area3)
                {
                    // Area 3 ticks every 0.6 seconds and Next(1, 6) gives 1 to 5, each of which
                    // spawns something.
                    zombiespawntimer += gameTime.ElapsedGameTime;
                    CurrentLevelTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (zombiespawntimer >= TimeSpan.FromSeconds(0.6f))
                    {
                        zombiespawntimer = TimeSpan.Zero;
                        int rand = randomzombie.Next(1, 6);
                        int randpoint = randomzombie.Next(0, 101);
                        int randcar = randomzombie.Next(0, 101);
                        if (rand == 1)
                        {
                            if (randcar >= 60)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombiecar", 100);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 2)
                        {
                            SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                        else if (rand == 3)
                        {
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 4)
                        {
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 5)
                        {

                            // Style 5 is a left-facing car entering far right at X 1200.
                            SpawnZombie(new Vector2(1200, randomzombie.Next(300, 501)), rand, "zombiecarLeft", 100);
                        }
                    }

                    foreach (Zombie e in zombielist)
                    {
                        e.Update(gameTime);
                    }
                    if (isNewDay)
                    {
                        ClearZombie();
                        gamestate = GameState.Area4;
                        PlayLevel(4);
                        SendNextGameLevel();
                    }
                }
                else if (gamestate == GameState.Area4)
                {
                    // Area 4 ticks every 0.5 seconds; Next(1, 7) gives 1 to 6 and only 1 to 5
                    // spawn, so five ticks in six add a zombie.
                    zombiespawntimer += gameTime.ElapsedGameTime;
                    CurrentLevelTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (zombiespawntimer >= TimeSpan.FromSeconds(0.5f))
                    {
                        zombiespawntimer = TimeSpan.Zero;
                        int rand = randomzombie.Next(1, 7);
                        int randpoint = randomzombie.Next(0, 101);
                        int randsplit = randomzombie.Next(0, 101);
                        int randcar = randomzombie.Next(0, 101);
                        if (rand == 1)
                        {
                            if (randcar >= 60)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombiecar", 100);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 2)
                        {
                            SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                        else if (rand == 3)
                        {
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 4)
                        {
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 5)
                        {
                            SpawnZombie(new Vector2(1200, randomzombie.Next(300, 501)), rand, "zombiecarLeft", 100);
                           
                        }
                    }

                    foreach (Zombie e in zombielist)
                    {
                        e.Update(gameTime);
                    }
                    if (isNewDay)
                    {
                        ClearZombie();
                        gamestate = GameState.Area5;
                        PlayLevel(5);
                        SendNextGameLevel();
                    }
                }
                else if (gamestate == GameState.Area5)
                {
                    // Area 5 ticks every 0.3 seconds; Next(1, 8) gives 1 to 7 and every value
                    // spawns.
                    zombiespawntimer += gameTime.ElapsedGameTime;
                    CurrentLevelTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (zombiespawntimer >= TimeSpan.FromSeconds(0.3f))
                    {
                        zombiespawntimer = TimeSpan.Zero;
                        int rand = randomzombie.Next(1, 8);
                        int randpoint = randomzombie.Next(0, 101);
                        int randcar = randomzombie.Next(0, 101);
                        if (rand == 1)
                        {
                            if (randcar >= 60)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombiecar", 100);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 2)
                        {
                           SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                        else if (rand == 3)
                        {
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 4)
                        {
                            if (randpoint >= 90)
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "score", 1000);
                            }
                            else
                            {
                                SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                            }
                        }
                        else if (rand == 5)
                        {
                            SpawnZombie(new Vector2(1200, randomzombie.Next(300, 501)), rand, "zombiecarLeft", 100);
                            
                        }
                        else if (rand == 6)
                        {
                            SpawnZombie(new Vector2(-100, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                        else if (rand == 7)
                        {
                            SpawnZombie(new Vector2(900, randomzombie.Next(300, 501)), rand, "zombie", 100);
                        }
                    }

                    foreach (Zombie e in zombielist)
                    {
                        e.Update(gameTime);
                    }
                    // The last area ends the match instead of advancing: clients are told first,
                    // then the host marks itself game over.
                    if (isNewDay)
                    {
                        ClearZombie();
                        gamestate = GameState.End;
                        SendEndGame();
                        EndGame();
                    }
                }

            }



            {//all event polling stuff, dont put game logic in here :|

                // With focus, this block handles chat, shooting, the scoreboard key and the
                // explode key; without it, only a click inside the window is looked at.
                if (isgameFocus)
                {
                    if (isChating)
                    {
                        // Enter with text sends it and keeps chat open for the next line; Enter on
                        // an empty line closes chat and restores the prompt.
                        textEntry.Update(prevkeyboardstate, keyboardstate);
                        if (textEntry.KeyPress(Keys.Enter))
                        {
                            if (textEntry.Text != "")
                            {
                                // Shown locally because the host relays chat to everyone except
                                // the sender, so a sender never gets its own line back.
                                network.TextDisplay.AddText(UserName + ":" + textEntry.Text, Color.OrangeRed);
                                SendChatMessage(textEntry.Text);
                                textEntry.Text = "";
                            }
                            else
                            {
                                isChating = false;
                                textEntry.IsActive = false;
                                textEntry.Text = "";
                                textEntry.SetBaseText(@"Press Enter To Start Chat");
                            }
                        }
                    }
                    else
                    {
                        // Opening chat on the Enter edge does not also close it, because
                        // textEntry.Update only runs on the next frame, when Enter is no longer a
                        // fresh press.
                        if (prevkeyboardstate.IsKeyUp(Keys.Enter) && keyboardstate.IsKeyDown(Keys.Enter))
                        {
                            isChating = true;
                            textEntry.IsActive = true;
                            textEntry.SetBaseText(UserName + ":");
                        }
                    }

                    if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                    {
                        if (!IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                        {
                            isgameFocus = false;
                        }
                        // While chatting, a click outside the entry background closes chat, and
                        // that click fires no shot.
                        if (isChating)
                        {
                            if (!ChatEntryBackgroundRect.Contains(cursorPos))
                            {
                                isChating = false;
                                textEntry.IsActive = false;
                                textEntry.Text = "";
                                textEntry.SetBaseText(@"Press Enter To Start Chat");
                            }
                        }
                        else
                        {
                            //fire event shot
                            if (isgameover)
                            {
                                if (ExitMenurect.Contains(cursorPos))
                                {
                                    ReturnToMenu();
                                }
                                else if (ExitServersrect.Contains(cursorPos))
                                {
                                    ReturnToServers();
                                }
                                return;
                            }
                            // The host resolves its own shot: among zombies whose DrawRect holds
                            // the cursor it picks the one with the largest Y, the lowest on
                            // screen. Zombies at Y 350 and 420 under the cursor leave 420 chosen.
                            if (network.IsHosting())
                            {
                                int zombietoremove = -1;
                                float closestzombiedatDistance = 0;
                                for (int i = 0; i < zombielist.Length; i++)
                                {
                                    if (zombielist[i].DrawRect.Contains(cursorPos))
                                    {
                                        if (zombielist[i].pos.Y > closestzombiedatDistance)
                                        {
                                            zombietoremove = i;
                                            closestzombiedatDistance = zombielist[i].pos.Y;
                                        }
                                    }
                                }
                                if (zombietoremove >= 0)
                                {
                                    foreach (CrossHair cr in Playercrosshairs)
                                    {
                                        if (cr.PlayerId == 0)
                                        {
                                            // The kill is credited to the local crosshair,
                                            // PlayerId 0, before KILL runs on that zombie.
                                            cr.Score += zombielist[zombietoremove].score;
                                            break;
                                        }
                                    }
                                    // Splat position is taken before KILL so the splat appears
                                    // where the zombie was.
                                    CreateSplat(zombielist[zombietoremove].pos);
                                    SendZombieDie();
                                    DeathSound();
                                    zombieskilled++;
                                    zombielist[zombietoremove].KILL();
                                }
                                
                            }
                            else
                            {
                                // Clients only report the click point; the host does the hit test
                                // and scoring when the PlayerShootEvent arrives.
                                SendShoot(cursorPos);
                            }
                        }
                    }

                    // Scoreboard shows only while Tab is held, re-evaluated every Update.
                    if (keyboardstate.IsKeyDown(Keys.Tab))
                    {
                        isShowPlayerScore = true;
                    }
                    else
                    {
                        isShowPlayerScore = false;
                    }

                    // Only the host sends an explode event, on the frame Space goes down.
                    if (prevkeyboardstate.IsKeyUp(Keys.Space) && keyboardstate.IsKeyDown(Keys.Space) && network.IsHosting())
                    {
                        SendExplode(cursorPos);
                    }
                }//end of is away check
                else
                {
                    // While unfocused, a click inside the viewport only restores focus; it fires
                    // nothing this frame.
                    if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                    {
                        if (IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                        {
                            isgameFocus = true;
                        }
                    }
                }//else for is gamefocus

                // The local crosshair follows the cursor even without focus, and its position goes
                // out under this peer's network id so other peers can find the matching entry.
                foreach (CrossHair cr in Playercrosshairs)
                {
                    if (cr.PlayerId == 0)
                    {
                        cr.Position = new Vector2(cursorPos.X, cursorPos.Y);
                    }
                }
                SendCrossHairPos(network.Network.UniqueIdentifier);

                if (returningtomenu)
                {
                    returntomenutimer -= gameTime.ElapsedGameTime;
                    // Shows whole seconds plus one, so with 2.4 s left TimeSpan.Seconds is 2 and
                    // the text reads 3.
                    network.TextDisplay.AddNewText(string.Format("Returning To Menu in {0}",returntomenutimer.Seconds+1),Color.Red);
                    if (returntomenutimer <= TimeSpan.Zero)
                    {
                        // Once the countdown reaches zero the screen is replaced with the server
                        // list.
                        ReturnToServers();
                    }
                }
            }
        }
        /// <summary>
        /// Draw our game elements
        /// </summary>
        /// <param name="gameTime">ingame time</param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Drawing uses three batches: backdrop first, then zombies sorted front to back by
            // layer depth, then splats, chat, banner, crosshairs and overlays on top.
            spriteBatch.Begin();

                // Layer order is sky, then buildings, then road, each as its scrolling pair.
                spriteBatch.Draw(backgroundTileTex, backgroundTilePos1, Color.White);
                spriteBatch.Draw(backgroundTileTex, backgroundTilePos2, Color.White);
                spriteBatch.Draw(buildingTileTex, buildingTilePos1, Color.White);
                spriteBatch.Draw(buildingTileTex, buildingTilePos2, Color.White);
                spriteBatch.Draw(groundTileTex, groundTilePos1, Color.White);
                spriteBatch.Draw(groundTileTex, groundTilePos2, Color.White);


            spriteBatch.End();
            // FrontToBack sorting lets each zombie's own layer depth decide overlap regardless of
            // pool order.
            spriteBatch.Begin(SpriteSortMode.FrontToBack,BlendState.AlphaBlend);
                 foreach (Zombie e in zombielist)
                 {
                     e.Draw(spriteBatch);
                 }

            spriteBatch.End();

            spriteBatch.Begin();
            // All 15 splat slots are drawn, parked ones included, since their positions lie
            // outside the view.
            for (int i = 0; i < bloodSplatter.Length; i++)
            {
                spriteBatch.Draw(bloodsplatTex, new Vector2(bloodSplatter[i].X, bloodSplatter[i].Y), Color.White);
            }

           
                spriteBatch.Draw(ChatDisplayTex, ChatDisplayRect, Color.White);
                spriteBatch.Draw(ChatEntryBackgroundTex, ChatEntryBackgroundRect, Color.White);
                // Chat history is drawn upward from two scaled lines above the bottom and the
                // entry line one scaled line above it: with LineSpacing 20 at scale 0.6 these are
                // GameHeight - 24 and GameHeight - 12.
                network.TextDisplay.DrawReverse(spriteBatch, screenFont, new Vector2(ChatDisplayRect.X + 10, ScreenManager.GameHeight - screenFont.LineSpacing * textEntryScale * 2f), textEntryScale);
                textEntry.Draw(gameTime, spriteBatch, screenFont, new Vector2(ChatEntryBackgroundRect.X + 10, ScreenManager.GameHeight - screenFont.LineSpacing * textEntryScale), Color.White, textEntryScale);

                // The banner shrinks linearly from full size to nothing over five seconds around
                // the screen centre; at 2.5 s the scale is 0.5. The timer advances here in Draw.
                if (showgamestate < TimeSpan.FromSeconds(5))
                {
                    showgamestate += gameTime.ElapsedGameTime;
                    spriteBatch.DrawString(screenFont, gamestatetxt,
                        new Vector2(ScreenManager.GameWidth / 2, ScreenManager.GameHeight / 2), Color.Black, 0, new Vector2(screenFont.MeasureString(gamestatetxt).X / 2, screenFont.LineSpacing / 2), 1f - 1f * (float)showgamestate.TotalSeconds / 5, SpriteEffects.None, 0);
                }

                // Each remote crosshair colour comes from a Random seeded with that player's id
                // cast to int, so a given player gets the same colour on every peer.
                foreach (CrossHair cr in Playercrosshairs)
                {
                    if (cr.PlayerId != 0)
                    {
                        Random rand = new Random((int)cr.PlayerId);
                        cr.Draw(spriteBatch, new Color(rand.Next(0, 256), rand.Next(0, 256), rand.Next(0, 256)));
                    }
                }


                if (!isgameFocus)
                {

                    // Half-transparent black over the whole viewport marks that input is paused.
                    Color OverlayColor = Color.Black * 0.5f;
                    spriteBatch.Draw(PauseGameOverlayTex, new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), OverlayColor);
                }
                if (WaitingForPlayers)
                {
                    spriteBatch.DrawString(screenFont, "Waiting For Player",
                        new Vector2(ScreenManager.GameWidth / 2 - screenFont.MeasureString("Waiting For Player").X / 2, ScreenManager.GameHeight / 2 - screenFont.LineSpacing), Color.White);
                }
                // Once the game is over the scoreboard is forced on every Draw, overriding the Tab
                // state.
                if (isgameover)
                {
                    isShowPlayerScore = true;
                }
                if (isShowPlayerScore)
                {
                    spriteBatch.Draw(ShowPlayerOverlayTex, ShowPlayerOverlayRect, Color.Gainsboro);
                    //print player
                    string playersscore = "Players + PlayerScore\n";
                    List<string> printscore = new List<string>();
                    int tempscore = 0;
                    // Selection sort on a copy: each pass finds the highest score, with >= letting
                    // a later entry win a tie, writes its row and removes it. Scores 300, 1000,
                    // 100 print as 1000, 300, 100.
                    List<CrossHair> tempPlayerCrosshair = new List<CrossHair>(Playercrosshairs);
                    CrossHair temppc = new CrossHair();
                    while (tempPlayerCrosshair.Count > 0)
                    {
                        temppc = new CrossHair();
                        tempscore = 0;
                        foreach (CrossHair cr in tempPlayerCrosshair)
                        {
                            if (cr.Score >= tempscore)
                            {
                                tempscore = cr.Score;
                                temppc = cr;
                            }
                        }
                        // The local entry is labelled as you; a remote entry is only printed if
                        // its id has a name in PlayerJoinedList.
                        if (temppc.PlayerId == 0)
                        {
                            printscore.Add(string.Format("UserName:(YOU){0},Score:{1}\n", UserName, temppc.Score));
                        }
                        else
                        {
                            foreach (KeyValuePair<Int64, string> key in PlayerJoinedList)
                            {
                                if (key.Key == temppc.PlayerId)
                                {
                                    printscore.Add(string.Format("UserName:{0},Score:{1}\n", key.Value, temppc.Score));
                                    break;
                                }
                            }
                        }
                        tempPlayerCrosshair.Remove(temppc);
                    }

                    foreach (string t in printscore)
                    {
                        playersscore += t;
                    }
                    // Rows are drawn at a fixed point inside the scoreboard at scale 0.7.
                    spriteBatch.DrawString(screenFont, playersscore, new Vector2(210, 110), Color.Black, 0, Vector2.Zero, 0.7f, SpriteEffects.None, 0);
                }
                if (isgameover)
                {
                    spriteBatch.Draw(ExitMenutex, ExitMenurect, Color.White);
                    spriteBatch.Draw(ExitServerstex, ExitServersrect, Color.White);
                }
                // The local crosshair is drawn last so it sits above everything, coloured from
                // this peer's own network id, the same seed other peers use for it.
                foreach (CrossHair cr in Playercrosshairs)
                {
                    if (cr.PlayerId == 0)
                    {
                        Random rand = new Random((int)network.Network.UniqueIdentifier);
                        cr.Draw(spriteBatch, new Color(rand.Next(0, 256), rand.Next(0, 256), rand.Next(0, 256)));
                        break;
                    }
                }

            spriteBatch.End();
        }
        /// <summary>
        /// Function is called when you get a message sent at you
        /// </summary>
        /// <param name="conn">connection thats sending the message</param>
        /// <param name="msg">message send</param>
        public override void OnUserMessage(NetConnection conn, string msg)
        {
            // The incoming string is turned back into a typed message and handled by its runtime
            // type.
            Message t = Message.DeserializeData(msg);
            if (t is ClientReadyMessage)
            {
                // Only a sender still on the waiting list is processed, so repeated ready messages
                // from the same client are ignored.
                foreach (Int64 playerNetId in WaitingForPlayerIDList) //there is a player waitng
                {
                    if (playerNetId == conn.RemoteUniqueIdentifier)
                    {
                        string tempname;
                        PlayerID_PlayersName.TryGetValue(playerNetId, out tempname);
                        // The newcomer gets every joined player, host included; this loop runs
                        // before the newcomer is added, so its own entry is not sent back.
                        foreach (KeyValuePair<Int64, string> key in PlayerJoinedList)
                        {
                            //everyone elses info for messagetosendplayer
                            SendPlayersLoadedMessage(conn, key.Key, key.Value);
                        }
                        // All other peers learn about the newcomer through a PlayerLoadMessage
                        // that skips its own connection.
                        SendPlayerLoadExcept(playerNetId, tempname, conn);
                        // The loop breaks right after this Remove, which stops the enumerator from
                        // being advanced over a changed list.
                        WaitingForPlayerIDList.Remove(playerNetId);
                        CrossHair tempPlayer = new CrossHair();
                        tempPlayer.PlayerId = playerNetId;
                        tempPlayer.Score = 0;
                        tempPlayer.SetTex(Crosshairtex);
                        Playercrosshairs.Add(tempPlayer);
                        // The name comes from the hail name stored on connection; TryGetValue
                        // leaves it null if none was recorded.
                        PlayerJoinedList.Add(playerNetId, tempname);
                        network.TextDisplay.AddText(string.Format("{0} has Entered the Game", tempname), Color.DeepPink);
                        break;
                    }
                }
            }
            else if (t is PlayerLoadedMessage)
            {
                // Roster entries for this peer or for players already known are skipped, which
                // avoids a duplicate crosshair and a duplicate-key exception from Dictionary.Add.
                PlayerLoadedMessage mess = t as PlayerLoadedMessage;
                bool isplayable = true;
                if (mess.PlayerId == network.Network.UniqueIdentifier)
                {
                    isplayable = false;
                }
                foreach (CrossHair cr in Playercrosshairs)
                {
                    if (cr.PlayerId == mess.PlayerId)
                    {
                        isplayable = false;
                        break;
                    }
                }
                if (isplayable)
                {
                    network.TextDisplay.AddText(string.Format("{0} is Playing the Game", mess.PlayerName), Color.Blue);
                    CrossHair tempPlayer = new CrossHair();
                    tempPlayer.PlayerId = mess.PlayerId;
                    tempPlayer.SetTex(Crosshairtex);
                    Playercrosshairs.Add(tempPlayer);
                    PlayerJoinedList.Add(mess.PlayerId, mess.PlayerName);
                }

            }
            else if (t is PlayerLoadMessage)
            {
                // Announces a newcomer to existing clients; an id that already has a crosshair
                // raises an exception instead of being added twice.
                PlayerLoadMessage mess = t as PlayerLoadMessage;
                foreach (CrossHair c in Playercrosshairs)
                {
                    if (mess.PlayerId == c.PlayerId)
                    {
                        throw new System.InvalidOperationException("This Should not happen");
                    }
                }
                CrossHair tempPlayer = new CrossHair();
                tempPlayer.PlayerId = mess.PlayerId;
                tempPlayer.SetTex(Crosshairtex);
                Playercrosshairs.Add(tempPlayer);
                PlayerJoinedList.Add(mess.PlayerId, mess.PlayerName);
                network.TextDisplay.AddText(mess.PlayerName + " has Loaded into the Game", Color.Blue);
            }
            else if (t is EveryOneReadyMessage)
            {
                // Clients leave the waiting banner; a game still in WaitingForPlayers moves to
                // Area1, while other states only post a resume line.
                WaitingForPlayers = false;
                switch (gamestate)
                {
                    case GameState.WaitingForPlayers:
                        network.TextDisplay.AddText("Everyone is Ready, Game Start!", Color.Blue);
                        gamestate = GameState.Area1;
                        break;
                    case GameState.Area1: network.TextDisplay.AddText("Everyone is Ready, Game Resume!", Color.Blue); break;
                    case GameState.Area2: network.TextDisplay.AddText("Everyone is Ready, Game Resume!", Color.Blue); break;
                    case GameState.Area3: network.TextDisplay.AddText("Everyone is Ready, Game Resume!", Color.Blue); break;
                    case GameState.Area4: network.TextDisplay.AddText("Everyone is Ready, Game Resume!", Color.Blue); break;
                    case GameState.Area5: network.TextDisplay.AddText("Everyone is Ready, Game Resume!", Color.Blue); break;
                }
            }
            else if (t is EndGameMessage)
            {
                EndGame();
            }
            else if (t is GameDisconnectMessage)
            {
                GameDisconnectMessage mess = t as GameDisconnectMessage;
                // The break after Remove keeps the foreach from continuing over the changed list.
                foreach (CrossHair c in Playercrosshairs)
                {
                    if (c.PlayerId == mess.PlayerID)
                    {
                        Playercrosshairs.Remove(c);
                        break;
                    }
                }
                network.TextDisplay.AddText(mess.PlayerName + " has Exited the Game", Color.DeepPink);
            }

            // A separate if chain: these types are tested on their own after the chain above.
            if (t is ChatMessage)
            {
                ChatMessage mes = t as ChatMessage;
                // The host forwards a chat line to every peer except the one it came from; the
                // text already carries the sender's name.
                if (network.IsHosting())
                {
                    //host recieves message, send to everybody but them
                    network.SendMessageExcept(msg, conn, NetDeliveryMethod.Unreliable);
                }
                network.TextDisplay.AddText(mes.chat, Color.Black);
            }
            else if (t is CrosshairPosMessage)
            {
                CrosshairPosMessage cm = t as CrosshairPosMessage;
                // The host relays crosshair positions the same way, then updates its own copy of
                // that player's crosshair.
                if (network.IsHosting())
                {
                    network.SendMessageExcept(msg, conn, NetDeliveryMethod.Unreliable);
                }
                foreach (CrossHair c in Playercrosshairs)
                {
                    if (c.PlayerId == cm.PlayerId)
                    {
                        c.Position = cm.pos;
                        break;
                    }
                }
            }
            else if (t is NextLevelMessage)
            {
                //just going to trust the host is on the ball
                NextLevelMessage levelup = t as NextLevelMessage;
                // The level number only picks the banner text on clients; the host drives all
                // spawning.
                PlayLevel(levelup.lvlnumber);
            }
            else if (t is EndGameMessage)
            {
                EndGame();
            }
            else if (t is BackgroundPosMessage)
            {
                BackgroundPosMessage mes = t as BackgroundPosMessage;
                // Clients replace their own scroll positions with the host's, so the backdrop
                // stays in step with the host.
                backgroundTilePos1 = mes.backgroundTilePos1;
                backgroundTilePos2 = mes.backgroundTilePos2;
                groundTilePos1 = mes.groundTilePos1;
                groundTilePos2 = mes.groundTilePos2;
                buildingTilePos1 = mes.buildingTilePos1;
                buildingTilePos2 = mes.buildingTilePos2;
            }
            else if (t is PlayerScoreMessage)
            {
                PlayerScoreMessage Mess = t as PlayerScoreMessage;
                List<Int64> playerid = Mess.PlayerId;
                // Ids and scores are parallel lists; only the first Math.Min of their counts is
                // read.
                if (playerid == null || Mess.PlayerScore == null)
                {
                    return;
                }
                int scoreCount = Math.Min(playerid.Count, Mess.PlayerScore.Count);
                foreach (CrossHair c in Playercrosshairs)
                {
                    for (int Index = 0; Index < scoreCount; Index++)
                    {
                        // The local entry, PlayerId 0, is matched against this peer's own network
                        // id. With ids [host, A, B] and scores [500, 200, 0] on peer A, the local
                        // crosshair gets 200.
                        if (c.PlayerId == 0) //client id
                        {
                            if (playerid[Index] == network.Network.UniqueIdentifier)
                            {
                                c.Score = Mess.PlayerScore[Index];
                            }
                        }
                        else if (c.PlayerId == playerid[Index])
                        {
                            c.Score = Mess.PlayerScore[Index];
                            break;
                        }
                    }
                }
            }
            else if (t is ZombieListMessage)
            {
                ZombieListMessage Mess = t as ZombieListMessage;
                float[] rotation = Mess.Rotation;
                Vector2[] posy = Mess.pos;
                string[] textype = Mess.texType;
                // Rotation, position and texture type are parallel arrays copied into pool slots
                // by index, up to the shortest array or the pool size of 30.
                if (rotation == null || posy == null || textype == null)
                {
                    return;
                }
                int zombieCount = Math.Min(zombielist.Length, Math.Min(rotation.Length, Math.Min(posy.Length, textype.Length)));

                for (int i = 0; i < zombieCount; i++)
                {
                    zombielist[i].Rotation = rotation[i];
                    zombielist[i].pos = posy[i];
                    zombielist[i].textureType = textype[i];
                }
            }
            else if (t is BloodSplatListMessage)
            {
                BloodSplatListMessage Mess = t as BloodSplatListMessage;
                Vector2[] posy = Mess.pos;
                if (posy == null)
                {
                    return;
                }
                // Copies at most 15 positions, one per splat slot, by index.
                int splatCount = Math.Min(bloodSplatter.Length, posy.Length);
                for (int i = 0; i < splatCount; i++)
                {
                    bloodSplatter[i] = posy[i];
                }

            }
            else if (t is ZombieDieMessage)
            {
                
                // Kills are resolved on the host; here only the death sound plays.
                DeathSound();
            }
            else if (t is PlayerShootEvent)
            {
                // Host-side resolution of a client's shot, using the same lowest-on-screen pick as
                // a local click.
                PlayerShootEvent Mess = t as PlayerShootEvent;

                    int zombietoremove = -1;
                    float closestzombiedatYpos = 0;
                    for (int i = 0; i < zombielist.Length; i++)
                    {
                        if (zombielist[i].DrawRect.Contains(Mess.pos))
                        {
                            if (zombielist[i].pos.Y > closestzombiedatYpos)
                            {
                                zombietoremove = i;
                                closestzombiedatYpos = zombielist[i].pos.Y;
                            }
                        }
                    }
                    if (zombietoremove >= 0)
                    {
                        CreateSplat(zombielist[zombietoremove].pos);
                        SendZombieDie();
                        DeathSound();
                        zombieskilled++;
                        zombielist[zombietoremove].KILL();
                        // Points go to the crosshair whose id matches the sending connection.
                        foreach (CrossHair cr in Playercrosshairs)
                        {
                            if (cr.PlayerId == conn.RemoteUniqueIdentifier)
                            {
                                cr.Score += zombielist[zombietoremove].score;
                                break;
                            }
                        }
                    }
            }
            else if (t is PlayerExplodeEvent)
            {
                PlayerExplodeEvent Mess = t as PlayerExplodeEvent;
            }
        }
        /// <summary>
        /// What happens to the network when a player joins etc
        /// </summary>
        /// <param name="conn">the connection refrence for said user</param>
        /// <param name="status">status of the connection</param>
        public override void OnStatusChange(NetConnection conn, NetConnectionStatus status)
        {
            if (network.IsHosting())
            {
                // RespondedConnect arrives before Connected; the hail string is read as the
                // player's name and stored with the endpoint. Dictionary.Add throws if the same id
                // is already present.
                if (status == NetConnectionStatus.RespondedConnect)
                {
                    string UserName = conn.RemoteHailMessage.ReadString();
                    PlayerID_PlayersName.Add(conn.RemoteUniqueIdentifier, UserName);
                    PlayerID_IPAddress.Add(conn.RemoteUniqueIdentifier, conn.RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] {1} is Connecting", conn.RemoteEndPoint.Address, UserName), Color.DeepPink);
                }
                else if (status == NetConnectionStatus.Connected)
                {
                    // A connected peer goes on the waiting list and reopens the wait, so the
                    // all-ready check in Update runs again once this peer reports ready.
                    WaitingForPlayers = true;
                    WaitingForPlayerIDList.Add(conn.RemoteUniqueIdentifier);
                }
                else if (status == NetConnectionStatus.Disconnected)
                {
                    string UserName;
                    // Only ids that reached RespondedConnect are cleaned up: crosshair, both maps,
                    // roster and any waiting entry are removed, then the remaining peers are told.
                    if (PlayerID_PlayersName.TryGetValue(conn.RemoteUniqueIdentifier, out UserName))
                    {
                        network.TextDisplay.AddNewText(string.Format("[{0}] {1} has Disconected", conn.RemoteEndPoint, UserName), Color.DeepPink);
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
                        foreach (Int64 NetId in WaitingForPlayerIDList)
                        {
                            if (NetId == conn.RemoteUniqueIdentifier)
                            {
                                WaitingForPlayerIDList.Remove(NetId);
                                break;
                            }
                        }
                        SendDisconnectEvent(conn.RemoteUniqueIdentifier, UserName);
                    }
                }
            }
            else
            {
                // A client that loses the host mid-game starts the countdown back to the server
                // list; after game over a disconnect is ignored.
                if (!isgameover && status == NetConnectionStatus.Disconnected)
                {
                    network.TextDisplay.AddNewText(string.Format("You Have Been Disconnected From Server!"), Color.Red);
                    returningtomenu = true;
                }
            }
        }
        /// <summary>
        /// Response for a server finding game
        /// </summary>
        /// <param name="RemoteEndPoint">Connecting ip endpoint</param>
        public override void OnDiscoveryRequest(IPEndPoint RemoteEndPoint)
        {
            // The discovery reply is the server name plus a suffix for the current state; in any
            // state not listed, such as End, no reply is sent.
            switch (gamestate)
            {
                case GameState.WaitingForPlayers:
                    network.SendDiscoveryResponse(ServerName + "_GameWaiting", RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
                    break;
                case GameState.Area1:
                    network.SendDiscoveryResponse(ServerName + "_GameArea1", RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
                    break;
                case GameState.Area2:
                    network.SendDiscoveryResponse(ServerName + "_GameArea2", RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
                    break;
                case GameState.Area3:
                    network.SendDiscoveryResponse(ServerName + "_GameArea3", RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
                    break;
                case GameState.Area4:
                    network.SendDiscoveryResponse(ServerName + "_GameArea3", RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
                    break;
                case GameState.Area5:
                    network.SendDiscoveryResponse(ServerName + "_GameArea3", RemoteEndPoint);
                    network.TextDisplay.AddNewText(string.Format("[{0}] Broadcasted a Request. Sending Response", RemoteEndPoint.Address), Color.Red);
                    break;

            }
            //send info for game state
        }

        #region gameplay functions

        private void EndGame()
        {
            network.TextDisplay.AddText("Gameover", Color.Blue);
            // After this, clicks only test the exit buttons and Draw keeps the scoreboard up.
            isgameover = true;
        }
        private void AltTabEvent(object sender, EventArgs e)
        {
            isgameFocus = false;
        }

        private void ReturnToServers()
        {
            // Both exits shut the network down and clear chat before swapping screens, passing the
            // user and server names on to the next screen.
            network.ShutDown();
            network.TextDisplay.Clear();
            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new JoinScreen(UserName, ServerName), null);
        }

        private void ReturnToMenu()
        {
            network.ShutDown();
            network.TextDisplay.Clear();
            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new MainMenuScreen(UserName, ServerName), null);
        }

        private void SpawnZombie(Vector2 Pos, int ZombieStyle, string stringThingy = "zombie",int scoreThingy = 100)
        {
            // Takes the first dead slot; if all 30 are alive the spawn request is dropped.
            for (int i = 0; i < zombielist.Length; i++)
            {
                if (!zombielist[i].isalive)
                {
                    zombielist[i].Spawn(Pos, ZombieStyle, stringThingy, scoreThingy);
                    break;
                }
            }
        }

        private void ClearZombie()
        {
            for (int i = 0; i < zombielist.Length; i++)
            {
                zombielist[i].KILL();
            }
        }
        private void CreateSplat(Vector2 bloodPos)
        {
            // A slot is free when its splat lies above the top or more than one texture height
            // below the bottom; if none is free, the last slot is overwritten.
            for (int i = 0; i < bloodSplatter.Length; i++)
            {
                if (bloodSplatter[i].Y < -bloodsplatTex.Height || bloodSplatter[i].Y > ScreenManager.GameHeight + bloodsplatTex.Height)
                {
                    bloodSplatter[i] = bloodPos;
                    return;
                }
            }
            bloodSplatter[bloodSplatter.Length - 1] = bloodPos;
        }

        private void DeathSound()
        {
            Random rand = new Random();
            // Next(1, 4) gives 1 to 3, one per death sound.
            int zomboosh = rand.Next(1, 4);

            switch (zomboosh)
            {
                case 1: dyingSFX1.Play(); break;
                case 2: dyingSFX2.Play(); break;
                case 3: dyingSFX3.Play(); break;
            }
        }


        private void PlayLevel(int lvl)
        {
            // Each level resets the banner timer and sets its text; any other number changes
            // nothing.
            switch (lvl)
            {
                case 1:
                    network.TextDisplay.AddText("Start Level 1", Color.Blue); 
                    showgamestate = TimeSpan.Zero;
                    gamestatetxt = "Time to clean the neighbourhood. AWW YEAH.";
                    break;
                case 2: 
                    network.TextDisplay.AddText("Start Level 2", Color.Blue);
                    showgamestate = TimeSpan.Zero;
                    gamestatetxt = "Survive the night again!";
                    break;
                case 3:
                    network.TextDisplay.AddText("Start Level 3", Color.Blue);
                    showgamestate = TimeSpan.Zero;
                    gamestatetxt = "Survive the night again!";
                    break;
                case 4: 
                    network.TextDisplay.AddText("Start Level 4", Color.Blue);
                    showgamestate = TimeSpan.Zero;
                    gamestatetxt = "Survive the night!";
                    break;
                case 5: 
                    network.TextDisplay.AddText("Start Level 5", Color.Blue);
                    showgamestate = TimeSpan.Zero;
                    gamestatetxt = "Survive the night!";
                    break;
            }
        }

        #endregion

        #region messagefunctions
        private void SendClientLoadedMessage()
        {
            ClientReadyMessage mess = new ClientReadyMessage();
            // Sent reliably and in order, once per frame while the client waits for the host.
            network.SendMessage(mess, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendShoot(Point pos)
        {
            PlayerShootEvent mess = new PlayerShootEvent();
            mess.pos = pos;
            // Shots go unreliably, so a lost packet simply means that click never counts.
            network.SendMessage(mess, NetDeliveryMethod.Unreliable);
        }

        private void SendExplode(Point pos)
        {
            PlayerExplodeEvent mess = new PlayerExplodeEvent();
            mess.pos = pos;
            network.SendMessage(mess, NetDeliveryMethod.Unreliable);
        }

        private void SendPlayersLoadedMessage(NetConnection conn, Int64 PlayerId, string playername)
        {
            PlayerLoadedMessage loadmess = new PlayerLoadedMessage();
            loadmess.PlayerId = PlayerId;
            loadmess.PlayerName = playername;
            // Goes only to the given connection, used to hand the newcomer the roster.
            network.SendMessageTo(loadmess, conn, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendPlayerLoadExcept(Int64 PlayerId, string playername, NetConnection conn)
        {
            PlayerLoadMessage loadmess = new PlayerLoadMessage();
            loadmess.PlayerId = PlayerId;
            loadmess.PlayerName = playername;
            // Goes to everyone except the given connection, used to announce the newcomer to the
            // others.
            network.SendMessageExcept(loadmess, conn, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendAllReadyMessage()
        {
            EveryOneReadyMessage loadmess = new EveryOneReadyMessage();
            network.SendMessage(loadmess, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendEndGame()
        {
            EndGameMessage loadmess = new EndGameMessage();
            network.SendMessage(loadmess, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendDisconnectEvent(Int64 UniqueId, string PlayerName)
        {
            GameDisconnectMessage mess = new GameDisconnectMessage();
            mess.PlayerID = UniqueId;
            mess.PlayerName = PlayerName;
            network.SendMessage(mess, NetDeliveryMethod.ReliableOrdered);
        }

        private void SendNextGameLevel()
        {
            NextLevelMessage LevelMes = new NextLevelMessage();

            // Maps the host's area to a level number; for other states lvlnumber keeps its
            // default.
            switch (gamestate)
            {
                case GameState.Area1: LevelMes.lvlnumber = 1; break;
                case GameState.Area2: LevelMes.lvlnumber = 2; break;
                case GameState.Area3: LevelMes.lvlnumber = 3; break;
                case GameState.Area4: LevelMes.lvlnumber = 4; break;
                case GameState.Area5: LevelMes.lvlnumber = 5; break;
            }
            network.SendMessage(LevelMes, NetDeliveryMethod.Unreliable);
        }

        private void SendBackgroundPos()
        {
            BackgroundPosMessage mess = new BackgroundPosMessage();
            mess.backgroundTilePos1 = backgroundTilePos1;
            mess.backgroundTilePos2 = backgroundTilePos2;
            mess.groundTilePos1 = groundTilePos1;
            mess.groundTilePos2 = groundTilePos2;
            mess.buildingTilePos1 = buildingTilePos1;
            mess.buildingTilePos2 = buildingTilePos2;
            network.SendMessage(mess, NetDeliveryMethod.Unreliable);
        }

        private void SendPlayerScores()
        {
            PlayerScoreMessage mes = new PlayerScoreMessage();
            // The local entry's id 0 is replaced with this peer's network id, so each client can
            // find its own score by its own id.
            foreach (CrossHair cr in Playercrosshairs)
            {
                if (cr.PlayerId == 0)
                {
                    mes.PlayerId.Add(network.Network.UniqueIdentifier);
                    mes.PlayerScore.Add(cr.Score);
                }
                else
                {
                    mes.PlayerId.Add(cr.PlayerId);
                    mes.PlayerScore.Add(cr.Score);
                }
            }

            network.SendMessage(mes, NetDeliveryMethod.Unreliable);
        }

        private void SendZombies()
        {
            ZombieListMessage mes = new ZombieListMessage();
            float[] rot= mes.Rotation;
            Vector2[] posay = mes.pos;
            string[] texstring = mes.texType;
            
            // Writes into arrays the message already holds, one entry per pool slot, so those
            // arrays must have at least zombielist.Length entries.
            for (int i = 0; i < zombielist.Length; i++)
            {
                rot[i] = zombielist[i].Rotation;
                posay[i] = zombielist[i].pos;
                texstring[i] = zombielist[i].textureType;
            }
            network.SendMessage(mes, NetDeliveryMethod.Unreliable);

        }
        private void SendBloodSplat()
        {
            BloodSplatListMessage mes = new BloodSplatListMessage();
            Vector2[] posay = mes.pos;
            // Same by-index copy for the 15 splat slots into the message's own array.
            for (int i = 0; i < bloodSplatter.Length; i++)
            {
                posay[i] = bloodSplatter[i];
            }
            network.SendMessage(mes, NetDeliveryMethod.Unreliable);

        }
        private void SendZombieDie()
        {
            ZombieDieMessage mes = new ZombieDieMessage();
            network.SendMessage(mes, NetDeliveryMethod.Unreliable);
        }

        private void SendChatMessage(string chattxt)
        {
            // The sender's name is baked into the text, so receivers display it as is.
            ChatMessage mes = new ChatMessage() { chat = UserName + ":" + chattxt };
            network.SendMessage(mes, NetDeliveryMethod.Unreliable);
        }

        private void SendCrossHairPos(Int64 PlayerId)
        {
            CrosshairPosMessage mes = new CrosshairPosMessage();
            // Carries this peer's own network id, which is how other peers find the matching
            // crosshair.
            mes.PlayerId = PlayerId;
            mes.pos = new Vector2(cursorPos.X, cursorPos.Y);
            network.SendMessage(mes, NetDeliveryMethod.Unreliable);
        }

        #endregion
    }
}
