/*
 * Drives the game as host: HostFromTheMenu opens a MainMenuScreen as "alice" serving "Zed" and
 * clicks Host, ending on a LobbyScreen listening on port 54321. TestPeers then discover or join it
 * through game.JoinLobby, and the tests check the discovery answer, the player list, what the host
 * relays between joiners, the server-list button held down across frames, and the start sequence
 * up to every player being ready.
 */
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NetLib;
using Xunit;

namespace TalbeZo.Tests
{
    /// <summary>
    /// This copy hosts (from the main menu) and the test's peers join it.
    /// </summary>
    [Collection("Game")]
    public class LobbyHostTests
    {
        /// <summary>
        /// Shared "Game" collection fixture, so these tests never run alongside the other game
        /// tests.
        /// </summary>
        readonly GameFixture game;

        public LobbyHostTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// (400, 212) on the main menu is Host; the method returns once the lobby is on top.
        /// </summary>
        LobbyScreen HostFromTheMenu()
        {
            game.Show(new MainMenuScreen("alice", "Zed"));
            game.Click(400, 212);
            game.Until(() => game.Top is LobbyScreen);
            return game.Do(() => (LobbyScreen)game.Top);
        }

        [Fact]
        public void HostingAnswersDiscoveryWithTheServerNameAndLobby()
        {
            HostFromTheMenu();
            // The host advertises the same app identifier and port that TestPeer uses to host and
            // search.
            Assert.Contains("Hosting Server Game:[LidgrenChat] at Port:[54321]", game.Lines);

            using (var peer = new TestPeer())
            {
                peer.Net.LookForGame("LidgrenChat", 54321);
                // The answer joins the server name "Zed" and the state "Lobby" with an underscore.
                game.Until(() => peer.Answers.Contains("Zed_Lobby"), peer);
                Assert.Equal(54321, peer.AnswerFrom.Port);
            }
        }

        [Fact]
        public void JoinersAreListedAndTheHostRelaysChatCrosshairsAndShots()
        {
            LobbyScreen lobby = HostFromTheMenu();
            using (var bob = new TestPeer())
            using (var carl = new TestPeer())
            {
                game.JoinLobby(bob, "bob");
                Assert.Contains("[127.0.0.1] bob is Connecting", game.Lines);
                // A new joiner is told about players already present, here the host alice.
                bob.WaitFor(() => bob.Messages.OfType<LobbyPlayerJoinedMessage>().Any(m => m.PlayerName == "alice"));
                game.JoinLobby(carl, "carl");
                // Earlier joiners are told of later ones, so bob hears carl's join.
                bob.WaitFor(() => bob.Last<LobbyJoinMessage>()?.PlayerName == "carl");
                // Listed in join order: the host first, then each joiner.
                Assert.Equal(new[] { "alice", "bob", "carl" }, game.Do(() => GameFixture.Field<Dictionary<long, string>>(lobby, "PlayerJoinedList").Values.ToArray()));

                bob.Net.SendMessage(new ChatMessage { chat = "bob:hi" }, NetDeliveryMethod.Unreliable);
                bob.Net.SendMessage(new CrosshairPosMessage { PlayerId = bob.Id, pos = new Vector2(123, 45) }, NetDeliveryMethod.Unreliable);
                bob.Net.SendMessage(new BulletMarkSpawnMessage { bulletno = 4, pos = new Vector2(60, 70) }, NetDeliveryMethod.Unreliable);
                game.Until(() => game.Shows("bob:hi"), bob, carl);
                // The host relays bob's chat and bullet mark to carl; the crosshair is only
                // checked on the host's screen.
                carl.WaitFor(() => carl.Last<ChatMessage>()?.chat == "bob:hi" && carl.Last<BulletMarkSpawnMessage>() != null);
                Assert.Equal(new Vector2(60, 70), carl.Last<BulletMarkSpawnMessage>().pos);
                game.Until(() => GameFixture.Field<List<CrossHair>>(lobby, "Playercrosshairs").Any(c => c.PlayerId == bob.Id && c.Position == new Vector2(123, 45)), bob, carl);
                BulletMarks marks = game.Do(() => GameFixture.Field<BulletMarks>(lobby, "bulletmarks"));
                Assert.Contains(new Vector2(60, 70), game.Do(() => GameFixture.Field<List<Vector2>>(marks, "Positions").ToList()));

                game.Click(400, 380);
                game.Type("yo");
                game.Key("Return");
                bob.WaitFor(() => bob.Last<ChatMessage>()?.chat == "alice:yo");

                carl.Net.ShutDown();
                // Only the end of the line is fixed, with the spelling the game uses.
                game.Until(() => game.Lines.Any(l => l.EndsWith(" carl has Disconected")), bob);
                bob.WaitFor(() => bob.Last<LobbyDisconnectMessage>()?.PlayerName == "carl");
                // carl's departure leaves alice and bob.
                Assert.Equal(2, game.Do(() => GameFixture.Field<Dictionary<long, string>>(lobby, "PlayerJoinedList").Count));
            }
        }

        [Fact]
        public void ServersHeldDownShowsTheServerList()
        {
            HostFromTheMenu();
            // The pointer is placed on the game thread and the button pressed through xdotool, so
            // the press is held across the next ten frames before release.
            game.Do(() =>
            {
                Mouse.SetPosition(120, 495);
                GameFixture.XDoTool("mousedown", "1");
            });
            game.Frames(10);
            GameFixture.XDoTool("mouseup", "1");
            game.Frames(3);
            Assert.IsType<JoinScreen>(game.Top);
        }

        [Fact]
        public void StartCountsDownOpensTheGameAndTheHostWaitsForEveryone()
        {
            HostFromTheMenu();
            using (var bob = new TestPeer())
            {
                game.JoinLobby(bob, "bob");
                game.Click(680, 495);
                bob.WaitFor(() => bob.Last<StartGameMessage>() != null);
                game.Until(() => game.Shows("Starting Game in 3."), bob);
                game.Until(() => game.Top is GamePlayScreen, bob);
                GamePlayScreen play = game.Do(() => (GamePlayScreen)game.Top);
                // After start the host waits for players until each joiner sends
                // ClientReadyMessage.
                Assert.True(game.Do(() => GameFixture.Field<bool>(play, "WaitingForPlayers")));

                bob.Send(new ClientReadyMessage());
                game.Until(() => game.Shows("Everyone is Ready, Game Start!"), bob);
                Assert.Contains("bob has Entered the Game", game.Lines);
                bob.WaitFor(() => bob.Last<EveryOneReadyMessage>() != null && bob.Last<NextLevelMessage>() != null);
                // Exactly one PlayerLoadedMessage reaches bob, naming the host, and play begins at
                // level 1.
                Assert.Equal("alice", bob.Messages.OfType<PlayerLoadedMessage>().Single().PlayerName);
                Assert.Equal(1, bob.Last<NextLevelMessage>().lvlnumber);
            }
        }
    }
}
