/*
 * Launches the built game as its own process, moves its window to the screen's corner and drives
 * it only through xdotool, checking that Exit quits only when accepted. Each action is followed by
 * a pause so the separate process can react.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace TalbeZo.Tests
{
    /// <summary>
    /// Starts the game as a program of its own, the way a player does.
    /// </summary>
    public class StartTests
    {
        /// <summary>Enters the window from outside, so that SDL reads where the pointer went, and clicks.</summary>
        static void Click(int x, int y)
        {
            // Starting from (1000, 700) makes the pointer enter the window, so SDL registers the
            // move to the target.
            GameFixture.XDoTool("mousemove", "1000", "700");
            Thread.Sleep(300);
            GameFixture.XDoTool("mousemove", x.ToString(), y.ToString());
            Thread.Sleep(300);
            GameFixture.XDoTool("mousedown", "1");
            Thread.Sleep(300);
            GameFixture.XDoTool("mouseup", "1");
            Thread.Sleep(500);
        }

        static void Key(string key)
        {
            GameFixture.XDoTool("keydown", key);
            Thread.Sleep(300);
            GameFixture.XDoTool("keyup", key);
            Thread.Sleep(500);
        }

        [Fact]
        public void TheMainMenuComesFirstAndExitEndsTheGameOnlyWhenAccepted()
        {
            var start = new ProcessStartInfo("dotnet", "TalbeZo.dll") { WorkingDirectory = AppContext.BaseDirectory };
            using (Process game = Process.Start(start))
            {
                try
                {
                    // Waits for a visible window of this process and moves it to (0, 0), so window
                    // coordinates match screen coordinates.
                    GameFixture.XDoTool("search", "--sync", "--onlyvisible", "--pid", game.Id.ToString(), "--name", ".", "windowmove", "%@", "0", "0");
                    Thread.Sleep(2000);

                    // (400, 262) is Exit on the main menu; Escape declines, so the game must still
                    // run after two seconds.
                    Click(400, 262);
                    Key("Escape");
                    Assert.False(game.WaitForExit(2000));

                    Click(400, 262);
                    Key("Return");
                    // Return accepts, and the game must end within ten seconds with exit code 0.
                    Assert.True(game.WaitForExit(10000));
                    Assert.Equal(0, game.ExitCode);
                }
                finally
                {
                    // Kills a game still running after a failed check, so it outlives no test.
                    if (!game.HasExited)
                        game.Kill();
                }
            }
        }
    }
}
