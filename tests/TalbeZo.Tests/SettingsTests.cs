/*
 * Checks that names typed in the settings screen are capped, stop taking keys after Return, and
 * reach the hosted lobby; and that focus is lost by clicking outside the window and regained by
 * clicking inside.
 */
using System.Collections.Generic;
using Xunit;

namespace TalbeZo.Tests
{
    [Collection("Game")]
    public class SettingsTests
    {
        readonly GameFixture game;

        public SettingsTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Clears a field with as many BackSpaces as given, types the new text and confirms with
        /// Return.
        /// </summary>
        void Retype(int x, int y, int length, string text)
        {
            game.Click(x, y);
            for (int i = 0; i < length; i++)
                game.Key("BackSpace");
            game.Type(text);
            game.Key("Return");
        }

        [Fact]
        public void TheNamesTypedInUserSettingGoBackToTheMenuAndNameTheHostedLobby()
        {
            var settings = game.Show(new UserSettingsScreen());
            Retype(400, 212, 19, "zed");
            Retype(400, 242, 7, "amy the zombie slayer");
            // The 21-character name is cut to its first 20 characters.
            Assert.Equal("amy the zombie slaye", game.Do(() => GameFixture.Field<TextEntry>(settings, "NameEntry").Text));
            // After Return no field takes keys, so this "x" changes nothing.
            game.Type("x");
            Assert.Equal("zed", game.Do(() => GameFixture.Field<TextEntry>(settings, "ServerNameEntry").Text));

            game.Click(120, 495);
            game.Until(() => game.Top is MainMenuScreen);
            game.Click(400, 212);
            game.Until(() => game.Top is LobbyScreen);
            var lobby = game.Do(() => game.Top);
            // The lobby title is built from the server name, "zed" giving "zed Chat Lobby".
            Assert.Equal("zed Chat Lobby", game.Do(() => GameFixture.Field<string>(lobby, "ScreenTitle")));
            Assert.Contains("amy the zombie slaye", game.Do(() => GameFixture.Field<Dictionary<long, string>>(lobby, "PlayerJoinedList").Values));
        }

        [Fact]
        public void AClickOutsideTheWindowPausesAndAClickInsideResumes()
        {
            var menu = game.Show(new MainMenuScreen());
            game.Click(-40, -40);
            Assert.False(game.Do(() => GameFixture.Field<bool>(menu, "isgameFocus")));
            // The first click inside only restores focus; the menu stays on top until a second
            // click opens settings.
            game.Click(400, 237);
            Assert.True(game.Do(() => GameFixture.Field<bool>(menu, "isgameFocus")));
            Assert.Same(menu, game.Top);
            game.Click(400, 237);
            game.Until(() => game.Top is UserSettingsScreen);
        }
    }
}
