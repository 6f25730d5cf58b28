using System;
using Microsoft.Xna.Framework;

namespace GameFinder
{
    /// <summary>
    /// Custom event argument which includes the index of the player who
    /// generated the input event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        /// <summary>
        /// Index of the controller that raised the event, fixed when the object is built.
        /// </summary>
        PlayerIndex playerIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }


        /// <summary>
        /// Gets the index of the player who generated this input event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
