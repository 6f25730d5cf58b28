using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    /// <summary>
    /// Keeps the network session of the lobby, so that leaving can end it.
    /// </summary>
    static class NetworkSessionComponent
    {
        public static NetworkSession Session;

        /// <summary>
        /// Asks for confirmation, then disposes the session and goes back to a game without one.
        /// </summary>
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex)
        {
            MessageBoxScreen confirm = new MessageBoxScreen("Do you really want to leave this session?");

            confirm.Accepted += (sender, e) =>
            {
                if (Session != null)
                    Session.Dispose();
                Session = null;

                LoadingScreen.Load(screenManager, false, e.PlayerIndex, new GameplayScreen(null));
            };

            screenManager.AddScreen(confirm, playerIndex);
        }
    }
}
