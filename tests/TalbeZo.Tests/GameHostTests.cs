/*
 * Integration tests in which the running game hosts the lobby and the game, while TestPeer
 * instances join it as remote players. Start resets the shared GameFixture through Show, then
 * hosts a lobby, joins each peer, starts play and returns the GamePlayScreen. The tests then read
 * the screen's private fields through GameFixture.Field on the game's thread. Waits go through
 * Until, which keeps pumping the peers so their traffic flows while the frames advance.
 */
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using NetLib;
using Xunit;

namespace TalbeZo.Tests
{
    /// <summary>
    /// This copy hosts the game: it runs the zombies and the levels; the test's peers join it.
    /// </summary>
    [Collection("Game")]
    public class GameHostTests
    {
        readonly GameFixture game;

        public GameHostTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>Hosts a lobby, lets the peers join it, and starts the game.</summary>
        GamePlayScreen Start(params TestPeer[] peers)
        {
            // Show shuts down the network and removes every screen first, so each test starts from
            // a fresh lobby whatever the last one left.
            game.Show(new LobbyScreen(true, "alice", "Zed"));
            foreach (TestPeer peer in peers)
            {
                // Every peer joins under the name "bob". Clearing the display after each join
                // means later checks on Lines only see what happens from then on.
                game.JoinLobby(peer, "bob");
                game.Do(() => game.Net.TextDisplay.Clear());
            }
            // Clicks the lobby's start point in the 800x600 window. The wait that follows pumps
            // the peers so their side of the start-up is answered.
            game.Click(680, 495);
            game.Until(() => game.Top is GamePlayScreen, peers);
            return game.Do(() => (GamePlayScreen)game.Top);
        }

        static bool OnScreen(Zombie zombie)
        {
            // The strict 100 to 600 bounds keep a drawn zombie, plus Middle's offset, well inside
            // the window.
            return zombie.isalive && zombie.textureType == "zombie" && zombie.pos.X > 100 && zombie.pos.X < 600;
        }

        /// <summary>The middle of where the zombie is drawn next (its texture is 80x120, scaled by depth).</summary>
        static Point Middle(Zombie zombie)
        {
            // The drawn size grows with Y/500. For example, a zombie at (300, 500) has scale 1 and
            // gives (340, 560), and one at (200, 250) has scale 0.5 and gives (220, 280).
            return new Point((int)(zombie.pos.X + 40 * zombie.pos.Y / 500), (int)(zombie.pos.Y + 60 * zombie.pos.Y / 500));
        }

        int Score(GamePlayScreen play, long playerId)
        {
            // Single throws unless exactly one crosshair has this id. The host's own crosshair has
            // id 0.
            return game.Do(() => GameFixture.Field<List<CrossHair>>(play, "Playercrosshairs").Single(c => c.PlayerId == playerId).Score);
        }

        [Fact]
        public void AloneTheHostShootsZombiesThroughFiveLevelsToTheScoreboard()
        {
            GamePlayScreen play = Start();
            Assert.Contains("You(Host) are Playing Alone", game.Lines);
            Zombie[] zombies = game.Do(() => GameFixture.Field<Zombie[]>(play, "zombielist"));

            game.Until(() => zombies.Any(OnScreen), 20);
            // The target is computed on the game's thread at click time, so it uses the zombie's
            // current position.
            game.ClickAt(() => Middle(zombies.First(OnScreen)));
            Assert.Equal(1, game.Do(() => GameFixture.Field<int>(play, "zombieskilled")));
            Assert.True(Score(play, 0) >= 100);
            Assert.Contains(game.Do(() => GameFixture.Field<Vector2[]>(play, "bloodSplatter")), splat => splat.Y > 0);

            // Tab is held with raw keydown rather than Key, which would let go of it before the
            // flag is read.
            GameFixture.XDoTool("keydown", "Tab");
            game.Until(() => GameFixture.Field<bool>(play, "isShowPlayerScore"));
            GameFixture.XDoTool("keyup", "Tab");
            // The first Return opens chat, as the assertion checks, and the second closes it
            // again.
            game.Key("Return");
            Assert.True(game.Do(() => GameFixture.Field<bool>(play, "isChating")));
            game.Key("Return");

            game.Until(() => game.Shows("Start Level 5"), 120);
            game.Until(() => GameFixture.Field<bool>(play, "isgameover") && game.Shows("Gameover"), 60);
            // Earlier levels are also logged, so only the last three level or game-over lines are
            // compared.
            Assert.Equal(new[] { "Start Level 4", "Start Level 5", "Gameover" },
                game.Lines.Where(l => l.StartsWith("Start Level") || l == "Gameover").TakeLast(3));
            game.Click(280, 480);
            game.Until(() => game.Top is MainMenuScreen);
        }

        [Fact]
        public void AZombieSpawnedAgainCrossesBeforeItTurnsBack()
        {
            // Null dependencies are enough here because only Spawn and Update are called. Spawning
            // twice checks that a reused zombie still crosses to x 400 or beyond from -100 before
            // it stops being alive.
            var zombie = new Zombie(null, null, null, null);
            for (int spawn = 0; spawn < 2; spawn++)
            {
                zombie.Spawn(new Vector2(-100, 400), 6);
                float farthest = -100;
                while (zombie.isalive)
                {
                    zombie.Update(new GameTime());
                    farthest = System.Math.Max(farthest, zombie.pos.X);
                }
                Assert.True(farthest >= 400);
            }
        }

        [Fact]
        public void TogetherAJoinerGetsTheHostsGameAndItsShotsScoreForIt()
        {
            using (var bob = new TestPeer())
            {
                GamePlayScreen play = Start(bob);
                bob.Send(new ClientReadyMessage());
                game.Until(() => game.Shows("Everyone is Ready, Game Start!"), bob);
                Zombie[] zombies = game.Do(() => GameFixture.Field<Zombie[]>(play, "zombielist"));

                game.Until(() => zombies.Any(OnScreen), 20, bob);
                // Runs on the game's thread so the zombie's position is read between frames, the
                // same way the host's own click would be.
                game.Do(() => bob.Net.SendMessage(new PlayerShootEvent { pos = Middle(zombies.First(OnScreen)) }, NetDeliveryMethod.Unreliable));
                game.Until(() => GameFixture.Field<int>(play, "zombieskilled") == 1, bob);
                Assert.True(Score(play, bob.Id) >= 100);
                // PlayerId and PlayerScore are parallel lists, so bob's score sits at the index of
                // his id.
                bob.WaitFor(() => bob.Last<ZombieDieMessage>() != null
                    && bob.Last<PlayerScoreMessage>().PlayerId.Contains(bob.Id)
                    && bob.Last<PlayerScoreMessage>().PlayerScore[bob.Last<PlayerScoreMessage>().PlayerId.IndexOf(bob.Id)] >= 100);

                long host = game.Do(() => game.Net.Network.UniqueIdentifier);
                Assert.Equal(30, bob.Last<ZombieListMessage>().pos.Length);
                Assert.Equal(15, bob.Last<BloodSplatListMessage>().pos.Length);
                Assert.NotNull(bob.Last<BackgroundPosMessage>());
                Assert.Contains(bob.Messages.OfType<CrosshairPosMessage>(), m => m.PlayerId == host);
                Assert.Equal(1, bob.Last<NextLevelMessage>().lvlnumber);

                bob.Net.SendMessage(new ChatMessage { chat = "bob:hi" }, NetDeliveryMethod.Unreliable);
                game.Until(() => game.Shows("bob:hi"), bob);
                game.Key("Return");
                game.Type("yo");
                // The host's chat reaches bob prefixed with the host name "alice" given in Start.
                game.Key("Return");
                bob.WaitFor(() => bob.Last<ChatMessage>()?.chat == "alice:yo");
            }
        }

        [Fact]
        public void APlayerJoinsAGameUnderWayAndALeaverIsAnnounced()
        {
            GamePlayScreen play = Start();
            using (var bob = new TestPeer())
            using (var carl = new TestPeer())
            {
                // The discovery answer carries the lobby name "Zed" from Start.
                bob.Net.LookForGame("LidgrenChat", 54321);
                game.Until(() => bob.Answers.Contains("Zed_GameArea1"), bob);
                foreach (TestPeer peer in new[] { bob, carl })
                {
                    // Joining mid-game puts the host into WaitingForPlayers until that peer
                    // reports ready.
                    peer.Join("bob");
                    game.Until(() => GameFixture.Field<bool>(play, "WaitingForPlayers"), peer);
                    peer.Send(new ClientReadyMessage());
                    game.Until(() => !GameFixture.Field<bool>(play, "WaitingForPlayers"), peer);
                }
                Assert.Contains("bob has Entered the Game", game.Lines);
                Assert.Contains("Game Resume At Area 1!", game.Lines);
                bob.WaitFor(() => bob.Last<EveryOneReadyMessage>() != null && bob.Last<PlayerLoadMessage>() != null);

                carl.Net.ShutDown();
                // Both peers joined as "bob", so carl's leaving is announced under that name.
                game.Until(() => game.Lines.Any(l => l.EndsWith("bob has Disconected")), bob);
                bob.WaitFor(() => bob.Last<GameDisconnectMessage>()?.PlayerID == carl.Id);
                // Only the host's and bob's crosshairs remain after carl leaves.
                Assert.Equal(2, game.Do(() => GameFixture.Field<List<CrossHair>>(play, "Playercrosshairs").Count));
            }
        }
    }
}
