/*
 * Checks the main menu: hovering and arrow keys move the selected entry, a click opens settings
 * while leaving a bullet mark, the zombie car keeps moving and the music keeps playing.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;

namespace TalbeZo.Tests
{
    [Collection("Game")]
    public class MainMenuTests
    {
        readonly GameFixture game;

        public MainMenuTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Reads the private selectedEntry on the game thread.
        /// </summary>
        int Selected(MainMenuScreen menu)
        {
            return game.Do(() => GameFixture.Field<int>(menu, "selectedEntry"));
        }

        [Fact]
        public void MenuIsDrivenByMouseAndKeysWhileTheMusicPlays()
        {
            MainMenuScreen menu = game.Show(new MainMenuScreen());
            game.Until(() => game.Screens.musicManager.IsGameMusicPlaying);
            float car = game.Do(() => GameFixture.Field<Vector2>(menu, "zombCarR").X);

            game.MoveTo(400, 212);
            // Hovering (400, 212) selects entry 1; Up then gives 2, and two Downs give 0.
            game.Until(() => GameFixture.Field<int>(menu, "selectedEntry") == 1);
            game.Key("Up");
            Assert.Equal(2, Selected(menu));
            game.Key("Down");
            game.Key("Down");
            Assert.Equal(0, Selected(menu));

            game.Click(400, 237);
            game.Until(() => game.Top is UserSettingsScreen);
            BulletMarks marks = game.Do(() => GameFixture.Field<BulletMarks>(menu, "bulletmarks"));
            // The single click left exactly one bullet mark.
            Assert.Single(game.Do(() => GameFixture.Field<List<Vector2>>(marks, "Positions")));
            Assert.NotEqual(car, game.Do(() => GameFixture.Field<Vector2>(menu, "zombCarR").X));
            Assert.True(game.Do(() => game.Screens.musicManager.IsGameMusicPlaying));
        }
    }
}
