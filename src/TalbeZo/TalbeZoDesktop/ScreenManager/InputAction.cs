using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace TalbeZo
{
    /// <summary>
    /// Defines an action that is designated by some set of keys.
    /// </summary>
    public class InputAction
    {
        private readonly Keys[] keys;

        /// <summary>
        /// Initializes a new InputAction bound to the given keys.
        /// </summary>
        public InputAction(params Keys[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// Tells whether one of the action's keys went down this frame.
        /// </summary>
        public bool CheckInputPress(InputState state, PlayerIndex? controllingPlayer, out PlayerIndex player)
        {
            player = controllingPlayer ?? PlayerIndex.One;
            foreach (Keys key in keys)
            {
                if (state.CurrentKeyboardState.IsKeyDown(key) && state.LastKeyboardState.IsKeyUp(key))
                    return true;
            }
            return false;
        }
    }
}
