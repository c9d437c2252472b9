/*
 * Drives the game's join flow from the joining side against a TestPeer that hosts on port 54321
 * and answers discovery with "Zed_" plus a state. SelectTheHostAndJoin lists that host on a
 * JoinScreen, checks the parsed name, state and address, then clicks the first row and Join.
 * JoinThroughTheList adds the wait until the JoinScreen leaves the top and the host sees a
 * Connected status with hail "bob". The tests then push NetLib messages from the host and check
 * the game's private screen fields, read by name through GameFixture.Field, and the lines the game
 * shows.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using NetLib;
using Xunit;

namespace TalbeZo.Tests
{
    /// <summary>
    /// The test's peer hosts and this copy finds it on the server list and joins it.
    /// </summary>
    [Collection("Game")]
    public class JoinTests
    {
        /// <summary>
        /// Shared by every test in the "Game" collection, which xUnit runs one at a time, so each
        /// test starts by showing or reaching its own screen.
        /// </summary>
        readonly GameFixture game;

        public JoinTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>Lists the host, selects it and clicks Join as "bob".</summary>
        void SelectTheHostAndJoin(TestPeer host, string state)
        {
            // "bob" becomes the name in the screen's NameEntry, as the first test's "bobby" check
            // confirms.
            JoinScreen list = game.Show(new JoinScreen("bob", "Zed"));
            // The list is expected to split this answer at the underscore: "Zed_Lobby" gives the
            // name "Zed" and the state "Lobby", the two checks below.
            host.Host("Zed_" + state);
            game.Until(() => GameFixture.Field<List<string>>(list, "ServerNameList").Contains("Zed"), host);
            Assert.Equal(state, game.Do(() => GameFixture.Field<List<string>>(list, "ServerStateList")[0]));
            // The peer runs on this machine, so its answer comes from the loopback address.
            Assert.Equal(IPAddress.Loopback, game.Do(() => GameFixture.Field<List<IPAddress>>(list, "ServerAddressList")[0]));

            // The first click selects the top row of the list, and the second presses Join; with
            // no row selected, Join only shows "Select A Server First!".
            game.Click(400, 88);
            game.Click(120, 360);
        }

        /// <summary>Lists the host, selects it and joins as "bob"; returns the screen joined.</summary>
        GameScreen JoinThroughTheList(TestPeer host, string state)
        {
            SelectTheHostAndJoin(host, state);
            // Once the JoinScreen is off the top, the game has moved to the screen that the host's
            // state chose.
            game.Until(() => !(game.Top is JoinScreen), host);
            host.WaitFor(() => host.Statuses.Contains(NetConnectionStatus.Connected));
            // TestPeer stores the hail only on RespondedConnect, so this shows the joiner sent its
            // player name as the connect hail.
            Assert.Equal("bob", host.Hail);
            return game.Do(() => game.Top);
        }

        [Fact]
        public void TheServerListSaysWhatIsMissingAndFindsAHost()
        {
            JoinScreen list = game.Show(new JoinScreen("bob", "Zed"));
            // With no host yet, the scan ends in "No Server Found" before Join is clicked with
            // nothing selected.
            game.Until(() => game.Shows("No Server Found"), 20);
            game.Click(120, 360);
            // Exact line order: the scanning line reappears after each notice, so each notice is
            // followed by a fresh scan.
            Assert.Equal(new[] { "Network Scanning Existing Servers", "No Server Found", "Network Scanning Existing Servers", "Select A Server First!", "Network Scanning Existing Servers" }, game.Lines);

            using (var host = new TestPeer())
            {
                host.Host("Zed_Lobby");
                // SequenceEqual against a single "Zed" also fails if repeated scans list the same
                // host twice.
                game.Until(() => GameFixture.Field<List<string>>(list, "ServerNameList").SequenceEqual(new[] { "Zed" }), host);
            }

            // Return, "by", Return appends to the existing name, turning "bob" into "bobby".
            game.Key("Return");
            game.Type("by");
            game.Key("Return");
            Assert.Equal("bobby", game.Do(() => GameFixture.Field<TextEntry>(list, "NameEntry").Text));
            // The button at (120, 495) leads back from the server list to the main menu.
            game.Click(120, 495);
            game.Until(() => game.Top is MainMenuScreen);
        }

        [Fact]
        public void JoiningALobbyListsBothPlayers()
        {
            using (var host = new TestPeer())
            {
                // The "Lobby" state makes the joined screen a LobbyScreen.
                var lobby = Assert.IsType<LobbyScreen>(JoinThroughTheList(host, "Lobby"));
                host.Net.SendMessageTo(new LobbyPlayerJoinedMessage { PlayerId = host.Id, PlayerName = "alice" }, host.Connection, NetDeliveryMethod.ReliableOrdered);
                // The joiner's own name is listed before alice, whose arrival comes later from the
                // host.
                game.Until(() => GameFixture.Field<Dictionary<long, string>>(lobby, "PlayerJoinedList").Values.SequenceEqual(new[] { "bob", "alice" }), host);
                // The line names the host's endpoint: loopback and the fixed port 54321.
                Assert.Contains("You have Connected To: [127.0.0.1:54321] Lobby Server.", game.Lines);
            }
        }

        [Fact]
        public void WhatArrivesAfterTheAnswerThatOpensTheLobbyIsLeftToTheLobby()
        {
            using (var host = new TestPeer())
            {
                SelectTheHostAndJoin(host, "Lobby");
                // Between two frames, the host answers the Join's request and another scan's: both answers wait together.
                game.Do(() =>
                {
                    // Run inside Do, this extra discovery and the wait for it happen between two
                    // frames; the host is pumped while waiting so it answers both requests into
                    // the game's incoming queue.
                    game.Net.Network.DiscoverLocalPeers(54321);
                    host.WaitFor(() => GameFixture.Field<ConcurrentQueue<NetIncomingMessage>>(game.Net.Network, "incoming").Count >= 2);
                });
                game.Frames(3);
                // After a few frames exactly one screen, the LobbyScreen, remains: the late
                // discovery answer must not add a screen or reopen the list.
                Assert.IsType<LobbyScreen>(Assert.Single(game.Do(() => game.ScreenList.ToList())));
            }
        }

        [Fact]
        public void AJoinerChatsCannotStartAndLeavesWithServers()
        {
            using (var host = new TestPeer())
            {
                JoinThroughTheList(host, "Lobby");
                // (400, 380) is the lobby's chat entry; the host's own lobby test uses the same
                // spot.
                game.Click(400, 380);
                game.Type("hi");
                game.Key("Return");
                game.Key("Return");
                // The game prefixes outgoing chat with the player name, so "hi" arrives as
                // "bob:hi".
                host.WaitFor(() => host.Last<ChatMessage>()?.chat == "bob:hi");
                // Sent through Net.SendMessage unreliably rather than Send, which would use
                // ReliableOrdered.
                host.Net.SendMessage(new ChatMessage { chat = "alice:yo" }, NetDeliveryMethod.Unreliable);
                game.Until(() => game.Shows("alice:yo"), host);

                // (680, 495) is Start; a joiner only gets the refusal line.
                game.Click(680, 495);
                Assert.Contains("You are not the host, cannot start game", game.Lines);
                game.Click(120, 495);
                game.Until(() => game.Top is JoinScreen, host);
                // Leaving the lobby must also close the connection, seen as Disconnected on the
                // host.
                host.WaitFor(() => host.Statuses.Contains(NetConnectionStatus.Disconnected));
            }
        }

        [Fact]
        public void WhenTheHostLeavesTheLobbyTheJoinerReturnsToTheServerList()
        {
            using (var host = new TestPeer())
            {
                JoinThroughTheList(host, "Lobby");
                // Shutting the host down is the only trigger; the game must notice the lost host
                // on its own and name its endpoint.
                host.Net.ShutDown();
                game.Until(() => game.Shows("Host [127.0.0.1:54321] has Disconnected"));
                game.Until(() => game.Top is JoinScreen, 10);
            }
        }

        [Fact]
        public void TheHostsStartOpensTheGameAndTheJoinerSeesTheHostsGame()
        {
            using (var host = new TestPeer())
            {
                JoinThroughTheList(host, "Lobby");
                host.Send(new StartGameMessage());
                game.Until(() => game.Shows("Starting Game in 3."), host);
                game.Until(() => game.Top is GamePlayScreen, host);
                var play = game.Do(() => (GamePlayScreen)game.Top);
                host.WaitFor(() => host.Last<ClientReadyMessage>() != null);

                // The game's own unique identifier, paired below with score 100.
                long me = game.Do(() => game.Net.Network.UniqueIdentifier);
                var zombies = new ZombieListMessage();
                // Every zombie slot is parked off screen at (-1000, -1000); only slot 0 is placed
                // at (350, 400), so the check on zombielist[0] shows the position was copied.
                for (int i = 0; i < zombies.pos.Length; i++)
                {
                    zombies.pos[i] = new Vector2(-1000, -1000);
                    zombies.texType[i] = "zombie";
                }
                zombies.pos[0] = new Vector2(350, 400);
                var splats = new BloodSplatListMessage();
                splats.pos[0] = new Vector2(200, 300);
                var scores = new PlayerScoreMessage();
                // Ids and scores pair by position: host 300, game 100.
                scores.PlayerId.AddRange(new[] { host.Id, me });
                scores.PlayerScore.AddRange(new[] { 300, 100 });
                // Send uses ReliableOrdered, so these messages reach the game in the order sent.
                host.Send(new PlayerLoadedMessage { PlayerId = host.Id, PlayerName = "alice" });
                host.Send(new EveryOneReadyMessage());
                host.Send(new NextLevelMessage { lvlnumber = 2 });
                host.Send(zombies);
                host.Send(splats);
                host.Send(scores);
                host.Send(new BackgroundPosMessage { backgroundTilePos1 = new Vector2(0, 77) });
                host.Send(new CrosshairPosMessage { PlayerId = host.Id, pos = new Vector2(10, 20) });

                game.Until(() => game.Shows("Everyone is Ready, Game Start!") && game.Shows("Start Level 2")
                    && GameFixture.Field<Vector2>(play, "backgroundTilePos1") == new Vector2(0, 77), host);
                Assert.Equal(new Vector2(350, 400), game.Do(() => GameFixture.Field<Zombie[]>(play, "zombielist")[0].pos));
                Assert.Equal(new Vector2(200, 300), game.Do(() => GameFixture.Field<Vector2[]>(play, "bloodSplatter")[0]));
                var crosshairs = game.Do(() => GameFixture.Field<List<CrossHair>>(play, "Playercrosshairs").ToList());
                // The game's own crosshair is found under PlayerId 0, not under its unique
                // identifier, yet carries the 100 sent for that identifier.
                Assert.Equal(100, crosshairs.Single(c => c.PlayerId == 0).Score);
                Assert.Equal(300, crosshairs.Single(c => c.PlayerId == host.Id).Score);
                Assert.Equal(new Vector2(10, 20), crosshairs.Single(c => c.PlayerId == host.Id).Position);

                game.Click(382, 448);
                host.WaitFor(() => host.Last<PlayerShootEvent>() != null);
                // The shot carries the exact clicked point.
                Assert.Equal(new Point(382, 448), host.Last<PlayerShootEvent>().pos);

                host.Send(new EndGameMessage());
                game.Until(() => GameFixture.Field<bool>(play, "isgameover") && game.Shows("Gameover"), host);
            }
        }

        [Fact]
        public void AGameUnderWayIsListedWithItsStateAndJoinedDirectly()
        {
            using (var host = new TestPeer())
            {
                // A host listed in state "GameArea2" is joined straight into a GamePlayScreen in
                // GameState.Area2, skipping the lobby.
                var play = Assert.IsType<GamePlayScreen>(JoinThroughTheList(host, "GameArea2"));
                Assert.Equal(GameState.Area2, game.Do(() => GameFixture.Field<GameState>(play, "gamestate")));
                host.WaitFor(() => host.Last<ClientReadyMessage>() != null);
            }
            // Both hosts bind port 54321, so the second starts only after the first is disposed.
            using (var host = new TestPeer())
            {
                var end = Assert.IsType<GamePlayScreen>(JoinThroughTheList(host, "End"));
                Assert.Equal(GameState.End, game.Do(() => GameFixture.Field<GameState>(end, "gamestate")));
            }
        }

        [Fact]
        public void InTheGameLeaversAreAnnouncedAndALostHostSendsTheJoinerBack()
        {
            using (var host = new TestPeer())
            {
                JoinThroughTheList(host, "GameArea1");
                host.WaitFor(() => host.Last<ClientReadyMessage>() != null);
                // carl must be loaded before his disconnect can be announced by name.
                host.Send(new PlayerLoadMessage { PlayerId = 42, PlayerName = "carl" });
                host.Send(new GameDisconnectMessage { PlayerID = 42, PlayerName = "carl" });
                game.Until(() => game.Shows("carl has Exited the Game"), host);

                // Losing the host during play shows a different line than in the lobby, then
                // returns to the server list.
                host.Net.ShutDown();
                game.Until(() => game.Shows("You Have Been Disconnected From Server!"));
                game.Until(() => game.Top is JoinScreen, 10);
            }
        }
    }
}
