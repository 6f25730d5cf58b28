/*
 * Static string fields hold the English captions of the menus, message boxes and network error
 * reports; each is public and not readonly, so any code can replace a text at run time.
 */
namespace GameFinder
{
    /// <summary>
    /// The texts of the menus, message boxes and network errors.
    /// </summary>
    static class Resources
    {
        /// <summary>
        /// Begins with a line break, so when placed after a message it opens a new line listing the
        /// keys and pad buttons for accepting and cancelling.
        /// </summary>
        public static string MessageBoxUsage = "\nA button, Space, Enter = OK\nB button, Esc = Cancel";
        public static string Paused = "Paused";
        public static string ResumeGame = "Resume Game";
        public static string QuitGame = "Quit Game";
        public static string ReturnToLobby = "Return to Lobby";
        public static string EndSession = "End Session";
        public static string LeaveSession = "Leave Session";
        public static string ConfirmQuitGame = "Do you really want to quit?";
        public static string ErrorTrialMode = "This functionality is not available in trial mode.";
        public static string ErrorGamerPrivilege = "Your gamer profile is not allowed to play online.";
        public static string ErrorSessionFull = "The session is full.";
        public static string ErrorSessionNotFound = "The session could not be found.";
        public static string ErrorSessionNotJoinable = "The session cannot be joined while a game is in progress.";
        public static string ErrorNetworkNotAvailable = "The network is not available.";
        public static string ErrorNetwork = "A network error occurred.";
        public static string ErrorUnknown = "An unknown error occurred.";
    }
}
