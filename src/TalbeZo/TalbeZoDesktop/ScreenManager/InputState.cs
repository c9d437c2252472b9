using Microsoft.Xna.Framework.Input;

namespace TalbeZo
{
    /// <summary>
    /// Helper for reading input from the keyboard. Tracks both the current
    /// and previous state, so that a key going down can be told apart.
    /// </summary>
    public class InputState
    {
        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;

        /// <summary>
        /// Reads the latest state of the keyboard.
        /// </summary>
        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();
        }
    }
}
