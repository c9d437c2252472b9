/*
 * Runs the join screen of a networked game: it discovers servers on the local network, lists up to
 * four, lets the player pick one, edit a name, host, or go back to the menu, and then hands off to
 * a lobby or gameplay screen. LoadContent starts the search and lays out every rectangle from the
 * viewport size. Update polls the network, rescans on timers, tracks mouse and keyboard edges and
 * routes clicks, and Draw renders the same rectangles. Found servers live in four parallel lists
 * indexed together, filled by OnDiscoveryResponse and cleared together on refresh. Joining sets a
 * flag and re-runs discovery, so the matching discovery reply is what opens the connection and
 * swaps screens.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Lidgren.Network;
using NetLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TalbeZo
{
    /// <summary>
    /// Screen built on the shared network base; it uses the inherited network object for discovery,
    /// connecting and the on-screen message log.
    /// </summary>
    class JoinScreen : NetworkGameScreen
    {
        //游戏LIDGREN GAME 名称

        private readonly string GAME_NAME = "LidgrenChat";

        /// <summary>
        /// Port used alike for the first search, the rescans, the join request and the final
        /// connection.
        /// </summary>
        private readonly int GAME_PORT = 54321;
        //内容管理
        private ContentManager content;
        //绘图
        private SpriteBatch spriteBatch;
        private SpriteFont screenFont;
        //屏幕标题
        private string ScreenTitle;
        //屏幕标题位置
        private Vector2 ScreenTitlePos;
        //屏幕标题筐住原点
        private Vector2 ScreenTitleOrigin;
        //键盘
        private KeyboardState keyboardstate, prevkeyboardstate;
        //鼠标
        private MouseState lastmouseState, currentmouseState;
        //光标
        private Point cursorPos;
        //加入按钮
        private Texture2D JoinBtnTex;
        private Rectangle JoinBtnRect;
        //主机按钮
        private Texture2D HostBtnTex;
        private Rectangle HostBtnRect;
        //退出游戏按钮
        private Texture2D ExitBtntex;
        private Rectangle ExitBtnRect;
        //用户名
        private Texture2D NameEntryBackgroundTex;
        private Rectangle NameEntryBackgroundRect;
        //信息滚动
        private Texture2D ServerListBackgroundTex;
        private Rectangle ServerListBackgroundRect;
        //扫描到的服务器
        private Texture2D ServerDisplayTex;
        /// <summary>
        /// One rectangle per found server. OnDiscoveryResponse adds each as an empty placeholder,
        /// and Update gives it its real position every frame. Its count drives the Draw loop, so it
        /// must stay the same length as the address, name and state lists.
        /// </summary>
        private List<Rectangle> ServerDisplayRect = new List<Rectangle>();
        /// <summary>
        /// Row height multiplier: each row is LineSpacing times this, so a 20-pixel line spacing
        /// gives 30-pixel rows.
        /// </summary>
        private float ServerDisplayScale = 1.5f;
        //网络信息
        private Texture2D MessageDisplayBackgroundTex;
        private Rectangle MessageDisplayBackgroundRect;

        //是否更改用户名
        private bool isChangingName = false;

        //服务器IP
        private List<IPAddress> ServerAddressList = new List<IPAddress>();
        //服务器名字
        private List<string> ServerNameList = new List<string>();
        //服务器状态
        private List<string> ServerStateList = new List<string>();

        //最大扫描到得服务器
        private int MaxServerLimit = 4;

        //服务器扫描时间
        private TimeSpan ServerRefreshTimer = TimeSpan.FromSeconds(10);
        //用户名输入
        private TextEntry NameEntry = new TextEntry(false, "Name:", 20, 0);
        /// <summary>
        /// Used both to size the name box height and to draw the name text, which keeps the two
        /// matched.
        /// </summary>
        private float NameEntryScale = 1.0f;

        //游戏名称
        private string ServerName;

        //服务器响应超时
        private TimeSpan serverresponsetimeout = TimeSpan.FromSeconds(1);

        //加入游戏
        private bool JoiningServer = false;
        /// <summary>
        /// Address the player asked to join; it is compared against discovery replies only while
        /// JoiningServer is true.
        /// </summary>
        private IPAddress JoiningAddress;

        //被选中的服务器索引
        private int SelectedServerIndex = -1;

        //游戏暂停遮罩
        private Texture2D PauseGameOverlayTex;

        //判断焦点是否为游戏
        bool isgameFocus = true;

        //十字光标
        private CrossHair crosshair;
        //弹孔
        private BulletMarks bulletmarks;

        /// <summary>
        /// Picks which bullet-mark image to stamp on each click; Next(0, 6) yields 0 to 5.
        /// </summary>
        private Random randombulletno = new Random();

        /// <summary>
        /// The name seeds the editable name field; the server name is passed on unchanged when
        /// hosting or going back to the menu.
        /// </summary>
        public JoinScreen(string name = "No Name", string servername = "A Rail Shooter Game")
        {
            NameEntry.Text = name;
            ServerName = servername;
        }
        /// <summary>
        /// Must run before Update or Draw, since it sets the font, textures, rectangles, crosshair
        /// and bullet marks that they use.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // The content manager is created once and reused if LoadContent runs again.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            spriteBatch = ScreenManager.SpriteBatch;
            screenFont = ScreenManager.Font;
            // Seeding the mouse state here means the first Update compares against a real earlier
            // state, so a button already held when the screen opens is not taken as a new click.
            currentmouseState = Mouse.GetState();
            //开始搜索游戏
            network.LookForGame(GAME_NAME, GAME_PORT);

            ScreenManager.Game.Window.Title = "Looking for Game";
            //设置展示信息最大行数
            network.TextDisplay.MaxMessages = 5;
            network.TextDisplay.AddText("Network Started", Color.DeepPink);
            //搜索界面
            
            ScreenTitle = "Scanning For Servers";
            ScreenTitlePos = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 30);
            // An origin of half the measured width and half a line centers the title on its
            // position.
            ScreenTitleOrigin = new Vector2(screenFont.MeasureString(ScreenTitle).X / 2, screenFont.LineSpacing / 2);

            //服务器扫描出的服务器列表展示界面
            ServerListBackgroundTex = content.Load<Texture2D>("Join/serverlist");
            //具体某个服务器展示界面
            ServerDisplayTex = content.Load<Texture2D>("Join/server");
            //网络信息打印界面
            MessageDisplayBackgroundTex = content.Load<Texture2D>("Join/networkinfo");
            //加入按钮
            JoinBtnTex = content.Load<Texture2D>("Join/connect");
            //用户名界面
            NameEntryBackgroundTex = content.Load<Texture2D>("Join/username");
            //主机按钮
            HostBtnTex = content.Load<Texture2D>("Join/host");
            //退出游戏
            ExitBtntex = content.Load<Texture2D>("Join/menu");

            ServerListBackgroundRect = new Rectangle();
            ServerListBackgroundRect.X = 40;
            ServerListBackgroundRect.Y = 70;
            ServerListBackgroundRect.Width = ScreenManager.GraphicsDevice.Viewport.Width - 80;
            // Ends the list 60 pixels above thirteen twentieths of the viewport height. For an
            // 800x600 viewport this is 600/20*13 - 70 - 60 = 260, so the list spans Y 70 to 330.
            // Integer division happens first, so heights not divisible by 20 round down.
            ServerListBackgroundRect.Height = ScreenManager.GraphicsDevice.Viewport.Height / 20 * 13 - ServerListBackgroundRect.Y - 60;
            

            JoinBtnRect = new Rectangle();
            JoinBtnRect.X = 40;
            // Buttons sit directly under the list; in the 800x600 example this gives Y 330 and
            // width 160.
            JoinBtnRect.Y = 70+ServerListBackgroundRect.Height;
            JoinBtnRect.Width = ScreenManager.GraphicsDevice.Viewport.Width / 5;
            JoinBtnRect.Height = 60;
            
            HostBtnRect = new Rectangle();
            // Mirrors the join button on the right edge: 800 - 40 - 160 = 600 in the example.
            HostBtnRect.X = ScreenManager.GraphicsDevice.Viewport.Width - 40 - JoinBtnRect.Width;
            HostBtnRect.Y = 70 + ServerListBackgroundRect.Height;
            HostBtnRect.Width = ScreenManager.GraphicsDevice.Viewport.Width / 5;
            HostBtnRect.Height = 60;
            
            NameEntryBackgroundRect = new Rectangle();
            NameEntryBackgroundRect.X = 40+ JoinBtnRect.Width + 40;
            // Bottom-aligns the one-line name box with the 60-pixel buttons by moving it down by
            // the button height minus the scaled line spacing.
            NameEntryBackgroundRect.Y = (int)(70 + ServerListBackgroundRect.Height + (HostBtnRect.Height - screenFont.LineSpacing*NameEntryScale));
            // Fills the gap between the two buttons, keeping 40-pixel margins: 600 - 240 - 40 =
            // 320 in the example.
            NameEntryBackgroundRect.Width = HostBtnRect.X- NameEntryBackgroundRect.X-40;
            NameEntryBackgroundRect.Height = (int)(screenFont.LineSpacing * NameEntryScale);

            ExitBtnRect = new Rectangle();
            ExitBtnRect.Width = ScreenManager.GraphicsDevice.Viewport.Width / 5;
            ExitBtnRect.X = 40;
            // Starts 40 pixels below the 60-pixel button row, at Y 430 in the example, and
            // stretches to 40 pixels above the window bottom.
            ExitBtnRect.Y = 70 + ServerListBackgroundRect.Height+40+60;
            ExitBtnRect.Height = ScreenManager.GraphicsDevice.Viewport.Height - ExitBtnRect.Y -40;


            MessageDisplayBackgroundRect = new Rectangle();
            MessageDisplayBackgroundRect.X = 40+ExitBtnRect.Width+40;
            MessageDisplayBackgroundRect.Y = 70 + ServerListBackgroundRect.Height + 40+60;
            // Takes the rest of the width to the right of the exit button, keeping the same
            // 40-pixel margins.
            MessageDisplayBackgroundRect.Width = ScreenManager.GraphicsDevice.Viewport.Width- MessageDisplayBackgroundRect.X-40;
            MessageDisplayBackgroundRect.Height = ScreenManager.GraphicsDevice.Viewport.Height - MessageDisplayBackgroundRect.Y - 40;

            PauseGameOverlayTex = content.Load<Texture2D>("Base/Blanktex");

            // Losing window activation pauses input through AltTabEvent; the handler is attached
            // on each load.
            ScreenManager.Game.Deactivated += AltTabEvent;
            isgameFocus = true;


            //开火地方
            crosshair = new CrossHair();
            crosshair.SetTex(content.Load<Texture2D>("crosshair"));
            bulletmarks = new BulletMarks(content.Load<Texture2D>("bulletmarks"));




            // Resets the clock so the time spent loading is not counted in the next frame's
            // elapsed time, which the refresh and response timers subtract.
            ScreenManager.Game.ResetElapsedTime();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            

            // Incoming network messages are processed first each frame, before input is polled.
            ProcessMessages();//处理消息函数
            prevkeyboardstate = keyboardstate;//记录上一次按键
            keyboardstate = Keyboard.GetState();//获取当前按键
            lastmouseState = currentmouseState;//记录上一次鼠标状态
            currentmouseState = Mouse.GetState();
            cursorPos = new Point(currentmouseState.X, currentmouseState.Y);//光标位置
            // When focused, the whole scan, timer and click logic runs. When unfocused, only a
            // click inside the window is watched, and that click restores focus.
            if(isgameFocus)
            {
                //如果没有搜索到服务器
                if (network.Network.ConnectionsCount == 0 && !JoiningServer)
                {
                    //如果没有服务器
                    if (ServerAddressList.Count == 0)
                    {
                        // Scanning and refreshing happen only while no connection is open and no
                        // join is pending. With no servers known, discovery is sent and a scan
                        // line logged on every frame, not only when the timer runs out.
                        ScanNetwork(GAME_PORT);
                        //style to refresh
                        ServerRefreshTimer -= gameTime.ElapsedGameTime;
                        if (ServerRefreshTimer <= TimeSpan.Zero)
                        {
                            // After the first ten seconds, the no-server message repeats every
                            // five seconds.
                            ServerRefreshTimer = TimeSpan.FromSeconds(5);
                            network.TextDisplay.AddText("No Server Found", Color.DeepPink);

                        }
                    }
                    else
                    {
                        ServerRefreshTimer -= gameTime.ElapsedGameTime;
                        if (ServerRefreshTimer <= TimeSpan.Zero)
                        {
                            ServerRefreshTimer = TimeSpan.FromSeconds(10);
                            network.TextDisplay.AddText("Auto Refreshing Network", Color.DeepPink);
                            // All four parallel lists and the selection are reset together, so
                            // indices stay aligned and no stale row stays selected.
                            ServerAddressList.Clear();
                            ServerNameList.Clear();
                            ServerStateList.Clear();
                            ServerDisplayRect.Clear();
                            SelectedServerIndex = -1;
                            ScanNetwork(GAME_PORT);

                        }
                    }
                }
                else
                {

                    // Counts down while a join is pending or a connection exists. After one second
                    // it logs a failure, clears JoiningServer and rearms itself for another
                    // second.
                    serverresponsetimeout -= gameTime.ElapsedGameTime;
                    if (serverresponsetimeout <= TimeSpan.Zero)
                    {
                        serverresponsetimeout = TimeSpan.FromSeconds(1);
                        network.TextDisplay.AddText("Server Did Not Respond/Request Denied",Color.Red);
                        JoiningServer = false;
                    }
                    

                }
                //更新服务器数据
                Vector2 tmp = new Vector2(ServerListBackgroundRect.X, ServerListBackgroundRect.Y);
                // Rows are rebuilt from the list's top-left corner each frame, stacked one scaled
                // line apart; with 30-pixel rows the four possible servers land at Y 70, 100, 130
                // and 160.
                for (int i = 0; i < ServerDisplayRect.Count; i++)
                {
                    ServerDisplayRect[i] = new Rectangle((int)tmp.X, (int)tmp.Y, ServerListBackgroundRect.Width, (int)(screenFont.LineSpacing * ServerDisplayScale));
                    tmp.Y += screenFont.LineSpacing * ServerDisplayScale;
                }
                //输入用户名
                if (isChangingName)
                {
                    // While editing, keystrokes go to the name entry and Enter ends the edit.
                    NameEntry.Update(prevkeyboardstate, keyboardstate);
                    if (NameEntry.KeyPress(Keys.Enter))
                    {

                        isChangingName = false;
                        NameEntry.IsActive = false;
                    }
                }
                else
                {
                    // Only the up-to-down edge of Enter counts, so holding the key does not start
                    // editing again every frame.
                    if (prevkeyboardstate.IsKeyUp(Keys.Enter) && keyboardstate.IsKeyDown(Keys.Enter))
                    {
                        isChangingName = true;
                        NameEntry.IsActive = true;
                    }
                }

                //鼠标按键
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                {
                    // A click outside the window drops focus, but the rest of that click is still
                    // handled in this frame.
                    if (!IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                        isgameFocus = false;
                    // Every click leaves a random bullet mark at the cursor, including one that
                    // also hits a button.
                    bulletmarks.Add(randombulletno.Next(0, 6), new Vector2(cursorPos.X, cursorPos.Y));

                    if (isChangingName)
                    {
                        // While editing, a click outside the name box only ends the edit; nothing
                        // else is hit-tested on that click.
                        if (!NameEntryBackgroundRect.Contains(cursorPos))
                        {
                            isChangingName = false;
                            NameEntry.IsActive = false;
                            return;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < ServerDisplayRect.Count; i++)
                        {

                            // Rows are checked in order and the first one under the cursor becomes
                            // selected; the row already selected is skipped, so clicking it again
                            // keeps it selected.
                            if (SelectedServerIndex != i)
                            {
                                if (ServerDisplayRect[i].Contains(cursorPos))
                                {
                                    SelectedServerIndex = i;
                                    break;
                                }
                            }
                        }//for

                        // Button tests follow the row selection on the same click, and the early
                        // returns below mean at most one button acts per click.
                        if (JoinBtnRect.Contains(cursorPos))
                        {
                            // -1 means no row is selected, which is the start value and the value
                            // after every refresh.
                            if (SelectedServerIndex < 0)
                            {
                                network.TextDisplay.AddText("Select A Server First!", Color.Green);
                                return;
                            }
                            network.TextDisplay.Clear();
                            network.TextDisplay.AddText("Request to Join Server, Waiting Response", Color.Red);

                            // Only marks the join as pending; the connection is opened later, when
                            // a matching discovery reply arrives.
                            JoinServer(ServerAddressList[SelectedServerIndex]);
                            return;

                        }
                        else if (NameEntryBackgroundRect.Contains(cursorPos))
                        {
                            isChangingName = true;
                            NameEntry.IsActive = true;
                            return;
                        }
                        else if (HostBtnRect.Contains(cursorPos))
                        {
                            HostServer();
                            return;
                        }
                        else if (ExitBtnRect.Contains(cursorPos))
                        {
                            ExitToMenu();
                            return;
                        }
                    }//if (isChangingName)
                }//if(lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
            }//if(isgameFocus)
            else
            {
                if (lastmouseState.LeftButton == ButtonState.Released && currentmouseState.LeftButton == ButtonState.Pressed)
                {
                    if (IsMouseInsideWindow(currentmouseState, ScreenManager.GraphicsDevice.Viewport))
                    {
                        isgameFocus = true;
                    }
                }

             }//if(isgameFocus)else
              
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);//清屏
            spriteBatch.Begin();




            //屏幕显示标题
            spriteBatch.DrawString(screenFont, ScreenTitle, ScreenTitlePos, Color.White, 0, ScreenTitleOrigin, 1f, SpriteEffects.None, 0f);
            //服务器列表
            spriteBatch.Draw(ServerListBackgroundTex, ServerListBackgroundRect, Color.White);
            //服务上上面扫描出的具体服务器信息显示
            
            //为了某个服务器被选中而显示不一样的颜色
            for (int i = 0; i < ServerDisplayRect.Count; i++)
            {
                // The selected row is tinted brown and all other rows are drawn untinted.
                if (i == SelectedServerIndex)
                {
                    spriteBatch.Draw(ServerDisplayTex, ServerDisplayRect[i], Color.Brown);
                }
                else
                {
                    spriteBatch.Draw(ServerDisplayTex, ServerDisplayRect[i], Color.White);
                }
                // Indexes the address, name and state lists with the same i as the rectangles, so
                // all four must stay equal in length. The text sits at the row's vertical middle,
                // less half a scaled line, plus 6 pixels.
                spriteBatch.DrawString(screenFont, string.Format("{0}.[{1}]{2} (State:{3})", i + 1, ServerAddressList[i], ServerNameList[i],ServerStateList[i]),
                    new Vector2(ServerDisplayRect[i].X+10,(ServerDisplayRect[i].Top+ServerDisplayRect[i].Bottom)/2-screenFont.LineSpacing/2*ServerDisplayScale+6), Color.White);
            }
            

            //网络信息面板
            spriteBatch.Draw(MessageDisplayBackgroundTex, MessageDisplayBackgroundRect, Color.White);
            //加入按钮
            spriteBatch.Draw(JoinBtnTex, JoinBtnRect, Color.White);
            //用户名输入界面
            spriteBatch.Draw(NameEntryBackgroundTex, NameEntryBackgroundRect, Color.White);
            //主机按钮
            spriteBatch.Draw(HostBtnTex, HostBtnRect, Color.White);
            //退出游戏按钮
            spriteBatch.Draw(ExitBtntex, ExitBtnRect, Color.White);

            //在文本消息框打印网络信息
            network.TextDisplay.DrawReverse(spriteBatch, screenFont, new Vector2(MessageDisplayBackgroundRect.X + 10, MessageDisplayBackgroundRect.Y + MessageDisplayBackgroundRect.Height - 30), 0.6f);

            //输入用户名
            NameEntry.Draw(gameTime, spriteBatch, screenFont, new Vector2(NameEntryBackgroundRect.X + 6, NameEntryBackgroundRect.Y), Color.Black, NameEntryScale);

            //弹孔绘图
            bulletmarks.Draw(spriteBatch, 0.5f);
           
            //游戏暂停
            if(!isgameFocus)
            {
                // Half-opaque black over the whole viewport dims the screen while unfocused. It is
                // drawn after the bullet marks and before the crosshair, so the cursor stays
                // undimmed.
                Color color = Color.Black * 0.5f;
                spriteBatch.Draw(PauseGameOverlayTex,
                    new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), color);
            }


            //十字光标
            crosshair.Position = new Vector2(cursorPos.X, cursorPos.Y);
            crosshair.Draw(spriteBatch, Color.White);

            


            spriteBatch.End();
        }
        //接收到服务器发来的应答请求
        public override void OnDiscoveryResponse(NetConnection conn, IPEndPoint endpoint, string ServerName, string Gamestate)
        {
            //如果请求到服务器了
            if (JoiningServer && JoiningAddress.Address == endpoint.Address.Address)
            {
                //开始停止对服务器的连接
                network.TextDisplay.AddText("Server Contacted", Color.Blue);
                //连接上默认端口 直接连接
                NetworkConnect(JoiningAddress.ToString());
                // A reply from the address being joined opens the connection with the player's
                // name as the hail. The screen that replaces this one is then chosen from the
                // reported state string.
                network.TextDisplay.AddText(string.Format("Joining Server [{0}]({1})", ServerName, JoiningAddress.ToString()), Color.DeepPink);
                
               /*  在进次非空判断游戏状态 如果处于OK
                 * 状态进入Lobby 如果正在游戏中则进入游戏*/
               switch(Gamestate)
               {
                    // The lobby state opens a lobby screen that is not hosting; its title is a
                    // fixed string, not the reply's server name.
                    case "Lobby":
                        network.TextDisplay.ResetMaxMessage();
                        network.TextDisplay.AddText("Entering " + ServerName + " Lobby", Color.DeepPink);
                        ///移除当前屏保
                        ScreenManager.RemoveScreen(this);
                        //index显示备用
                        ScreenManager.AddScreen(new LobbyScreen(false, NameEntry.Text, "A Rail Shooter Game"), null);
                        break;
                    // Each game state string maps to a gameplay screen started in the matching
                    // GameState value. A string that matches no case leaves this screen in place.
                    case "GameWaiting":
                        network.TextDisplay.ResetMaxMessage();
                        network.TextDisplay.AddText("Entering " + ServerName + " Game", Color.DeepPink);
                        ScreenManager.RemoveScreen(this);
                        ScreenManager.AddScreen(new GamePlayScreen(NameEntry.Text, ServerName,null,null,GameState.WaitingForPlayers),null);
                        break;
                    case "GameArea1":
                        network.TextDisplay.ResetMaxMessage();
                        network.TextDisplay.AddText("Entering " + ServerName + " Game", Color.DeepPink);
                        ScreenManager.RemoveScreen(this);
                        ScreenManager.AddScreen(new GamePlayScreen(NameEntry.Text, ServerName,null,null, GameState.Area1), null);
                        break;
                    case "GameArea2":
                        network.TextDisplay.ResetMaxMessage();
                        network.TextDisplay.AddText("Entering " + ServerName + " Game", Color.DeepPink);
                        ScreenManager.RemoveScreen(this);
                        ScreenManager.AddScreen(new GamePlayScreen(NameEntry.Text, ServerName,null,null, GameState.Area2), null);
                        break;
                    case "GameArea3":
                        network.TextDisplay.ResetMaxMessage();
                        network.TextDisplay.AddText("Entering " + ServerName + " Game", Color.DeepPink);
                        ScreenManager.RemoveScreen(this);
                        ScreenManager.AddScreen(new GamePlayScreen(NameEntry.Text, ServerName,null,null, GameState.Area3), null);
                        break;
                    // End also opens the gameplay screen, started in its End state.
                    case "End":
                        network.TextDisplay.ResetMaxMessage();
                        network.TextDisplay.AddText("Entering " + ServerName + " End", Color.DeepPink);
                        ScreenManager.RemoveScreen(this);
                        ScreenManager.AddScreen(new GamePlayScreen(NameEntry.Text, ServerName,null,null, GameState.End), null);
                        break;


               }
                

            }
            //如果没连接上停止搜索
            if (ServerAddressList.Count == MaxServerLimit)
                return;
            // The list stops at MaxServerLimit, and a reply from an address already listed is
            // dropped, so repeated replies do not add duplicate rows. This part runs after the
            // join branch as well.
            foreach(IPAddress adress in ServerAddressList)
            {
                if (adress.Equals(endpoint.Address))
                    return;
            }
            // A newly found server pushes the next auto-refresh ten seconds out.
            ServerRefreshTimer = TimeSpan.FromSeconds(10);
            //得到服务器地址
            ServerAddressList.Add(endpoint.Address);
            //获取服务器名字
            ServerNameList.Add(ServerName);
            //获得服务器状态
            ServerStateList.Add(Gamestate);
            //服务器展示
            ServerDisplayRect.Add(new Rectangle());



            // The placeholder rectangle added above gets its real position in the next Update.
            network.TextDisplay.AddNewText(string.Format("Server Found,Name:[{0}] IP:[{1}] Gamestate:[{2}]",ServerName, endpoint.Address,Gamestate) , Color.Red);

        }
        /// <summary>
        /// Only the Connected status is reported; other status changes are ignored here.
        /// </summary>
        public override void OnStatusChange(NetConnection conn, NetConnectionStatus status)
        {
            if (status == NetConnectionStatus.Connected)
            {
                network.TextDisplay.AddNewText(string.Format("You have Connected To: [{0}] Lobby Server.", conn.RemoteEndPoint), Color.Blue);
            }
        }
        /// <summary>
        /// Shuts down this client's network and clears the log, then opens a lobby with the hosting
        /// flag true, passing the current name and server name.
        /// </summary>
        private void HostServer()
        {
            network.ShutDown();

            network.TextDisplay.Clear();
            network.TextDisplay.ResetMaxMessage();
            ScreenManager.RemoveScreen(this);
            //游戏主机wait的时候IP地址在输入
            ScreenManager.AddScreen(new LobbyScreen(true, NameEntry.Text, ServerName), null);

        }
        /// <summary>
        /// Sends a fresh discovery broadcast instead of connecting at once; the reply from this
        /// address, handled in OnDiscoveryResponse, opens the connection. Setting JoiningServer
        /// also stops scanning and starts the one-second response timer in Update.
        /// </summary>
        private void JoinServer(IPAddress address)
        {
            JoiningServer = true;
            JoiningAddress = address;
            network.Network.DiscoverLocalPeers(GAME_PORT);

        }
        /// <summary>
        /// Shuts the network down and clears the log before leaving, and hands the name and server
        /// name back to the main menu.
        /// </summary>
        private void ExitToMenu()
        {
            network.ShutDown();
            network.TextDisplay.Clear();
            network.TextDisplay.ResetMaxMessage();

            ScreenManager.RemoveScreen(this);
            ScreenManager.AddScreen(new MainMenuScreen(NameEntry.Text, ServerName),null);

        }
        /// <summary>
        /// Broadcasts discovery on the given port; the replies come back through
        /// OnDiscoveryResponse.
        /// </summary>
        private void ScanNetwork(int port)
        {
            
            network.TextDisplay.AddNewText("Network Scanning Existing Servers",Color.Red);
            network.Network.DiscoverLocalPeers(port);
            
        }
        private void NetworkConnect(string ip)
        {
            
            // The hail message carries the player's name to the server along with the connection
            // request.
            network.Network.Connect(ip, GAME_PORT, network.Network.CreateMessage(NameEntry.Text));

        }
       

        /// <summary>
        /// Handler for the game's Deactivated event. Update then ignores everything except a click
        /// inside the window, and Draw shows the dim overlay.
        /// </summary>
        private void AltTabEvent(object sender, EventArgs e)
        {
            isgameFocus = false;
        }


    }
}
