using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;

namespace TalbeZo
{
    /// <summary>
    /// Plays the game's music and keeps it playing.
    /// </summary>
    public class MusicManager
    {
        Song currentSong;

        /// <summary>
        /// Whether the game's music is playing now.
        /// </summary>
        public bool IsGameMusicPlaying
        {
            get { return currentSong != null && MediaPlayer.State == MediaState.Playing; }
        }

        /// <summary>
        /// Starts a song, to repeat until another one is played.
        /// </summary>
        public void Play(Song song)
        {
            currentSong = song;
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(song);
        }

        /// <summary>
        /// Starts the song again if it has stopped.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (currentSong != null && MediaPlayer.State == MediaState.Stopped)
                MediaPlayer.Play(currentSong);
        }
    }
}
