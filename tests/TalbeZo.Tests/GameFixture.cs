using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using NetLib;
using TalbeZo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeZo.Tests
{
    /// <summary>
    /// Runs the one game a process can have, on a thread of its own, and drives it
    /// with real X input (xdotool) as a player would.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public TalbeZoGame Game;
        public ScreenManager Screens;

        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        readonly Thread thread;
        long frames;
        volatile bool releasing;
        Exception crash;

        public GameFixture()
        {
            var started = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                Game = new TalbeZoGame();
                // Without a fixed step, each Update runs once per frame, so the frame counts stay
                // close to frames drawn.
                Game.IsFixedTimeStep = false;
                // Single throws unless the game holds exactly one ScreenManager.
                Screens = Game.Components.OfType<ScreenManager>().Single();
                Game.Components.Add(new Probe(Game, this));
                // This signals before Run starts. The constructor then waits five counted frames
                // so the loop is really running.
                started.Set();
                try { Game.Run(); }
                catch (Exception e) { crash = e; }
                Game.Dispose();
            });
            // As a background thread, a game that hangs does not keep the test process alive.
            thread.IsBackground = true;
            thread.Start();
            started.Wait();
            Frames(5);
        }

        /// <summary>Runs the function on the game's thread, between two frames.</summary>
        public T Do<T>(Func<T> function)
        {
            // On the game's thread the function runs at once. Queuing it there would deadlock,
            // since only this thread drains the queue.
            if (Thread.CurrentThread == thread)
                return function();
            T result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            actions.Enqueue(() =>
            {
                // The exception is caught so the game loop keeps running. It is rethrown on the
                // caller's thread.
                try { result = function(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "the game stopped running: " + crash);
            if (error != null)
                throw new Exception("on the game's thread", error);
            return result;
        }

        public void Do(Action action)
        {
            Do(() => { action(); return 0; });
        }

        public void Frames(int count)
        {
            // Probe adds one at the end of each Update, so this waits for count more Updates to
            // finish.
            long end = Interlocked.Read(ref frames) + count;
            while (Interlocked.Read(ref frames) < end)
                Thread.Sleep(2);
        }

        /// <summary>Waits until the condition, read on the game's thread, holds.</summary>
        public void Until(Func<bool> condition, params TestPeer[] peers)
        {
            Until(condition, 15, peers);
        }

        public void Until(Func<bool> condition, double seconds, params TestPeer[] peers)
        {
            var clock = Stopwatch.StartNew();
            // Peers are pumped before each check so their incoming messages get handled while the
            // game advances.
            foreach (TestPeer peer in peers)
                peer.Pump();
            while (!Do(condition))
            {
                foreach (TestPeer peer in peers)
                    peer.Pump();
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting");
                Frames(1);
            }
        }

        /// <summary>Leaves only the screen given, with the network shut down.</summary>
        public T Show<T>(T screen) where T : GameScreen
        {
            Do(() =>
            {
                // The list is copied first because RemoveScreen changes it. The three frames let
                // the new screen load and update.
                Net.ShutDown();
                Net.TextDisplay.Clear();
                Net.TextDisplay.ResetMaxMessage();
                foreach (GameScreen old in ScreenList.ToArray())
                    Screens.RemoveScreen(old);
                Screens.AddScreen(screen, null);
            });
            Frames(3);
            return screen;
        }

        /// <summary>The peer joins this copy's hosted lobby under the name.</summary>
        public void JoinLobby(TestPeer peer, string name)
        {
            peer.Join(name);
            Until(() => Shows(string.Format("[127.0.0.1] {0} has Connected Successfully", name)), peer);
        }

        public List<GameScreen> ScreenList
        {
            // This reads the manager's private list, which is live. Callers should read it on the
            // game's thread, as Top does.
            get { return Field<List<GameScreen>>(Screens, "screens"); }
        }

        public GameScreen Top
        {
            get { return Do(() => ScreenList.Last()); }
        }

        /// <summary>The network object that every screen shares.</summary>
        public NetworkManager Net
        {
            get { return NetProbe.Shared; }
        }

        /// <summary>The lines the network's text display holds, oldest first.</summary>
        public List<string> Lines
        {
            // The copy is taken on the game's thread, so the caller gets a fixed snapshot.
            get { return Do(() => Field<List<string>>(Net.TextDisplay, "lines").ToList()); }
        }

        public bool Shows(string line)
        {
            return Lines.Contains(line);
        }

        public void MoveTo(int x, int y)
        {
            Do(() => Mouse.SetPosition(x, y));
            // These frames let the screens read the new position.
            Frames(3);
        }

        /// <summary>Clicks at a point of the window (or outside it).</summary>
        public void Click(int x, int y)
        {
            ClickAt(() => new Point(x, y));
        }

        /// <summary>
        /// Clicks, between two frames, at the point the function finds then: the next
        /// frame sees the pointer there with the button down, and the button is let go
        /// as soon as a frame has seen it down.
        /// </summary>
        public void ClickAt(Func<Point> target)
        {
            Do(() =>
            {
                Point point = target();
                Mouse.SetPosition(point.X, point.Y);
                // This is set before the button goes down. Probe lets go in the first Update that
                // reads it down, so the press lasts about one frame.
                releasing = true;
                XDoTool("mousedown", "1");
            });
            while (releasing)
                Thread.Sleep(2);
            Frames(3);
        }

        public void Key(string key)
        {
            // The key is held across frames so the screen sees a press edge, and it is then
            // released.
            XDoTool("keydown", key);
            Frames(3);
            XDoTool("keyup", key);
            Frames(3);
        }

        public void Type(string text)
        {
            foreach (char c in text)
                Key(c == ' ' ? "space" : c.ToString());
        }

        public static T Field<T>(object owner, string name)
        {
            // The loop walks base types because GetField does not return private fields declared
            // on a base class.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        public static void XDoTool(params string[] args)
        {
            var start = new ProcessStartInfo("xdotool");
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // Waiting for exit means the input has been sent before any frames are counted.
            using (Process process = Process.Start(start))
                process.WaitForExit();
        }

        public void Dispose()
        {
            // The network is shut down before Exit. Join then waits for Run to return and the game
            // to be disposed.
            Do(() => { Net.ShutDown(); Game.Exit(); });
            thread.Join();
        }

        /// <summary>Runs the queued actions on the game's thread and counts the frames.</summary>
        class Probe : GameComponent
        {
            readonly GameFixture fixture;

            public Probe(Game game, GameFixture fixture) : base(game)
            {
                this.fixture = fixture;
            }

            public override void Update(GameTime gameTime)
            {
                if (fixture.releasing && Mouse.GetState().LeftButton == ButtonState.Pressed)
                {
                    XDoTool("mouseup", "1");
                    fixture.releasing = false;
                }
                // Actions run before the frame is counted, so Frames(1) after Do always includes a
                // whole later Update.
                while (fixture.actions.TryDequeue(out Action action))
                    action();
                // The count is atomic because the test thread reads it.
                Interlocked.Increment(ref fixture.frames);
            }
        }

        /// <summary>Reaches the network object the screens share.</summary>
        abstract class NetProbe : NetworkGameScreen
        {
            public static NetworkManager Shared
            {
                get { return network; }
            }
        }
    }

    /// <summary>
    /// Every test class in this collection shares one GameFixture, and so one game.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
