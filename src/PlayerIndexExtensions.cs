using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace GameFinder
{
    /// <summary>
    /// Helper methods for working with PlayerIndex values.
    /// </summary>
    public static class PlayerIndexExtensions
    {
        /// <summary>
        /// Returns true if the controller with this PlayerIndex is a guest
        /// player, as opposed to a fully signed in real player.
        /// </summary>
        public static bool IsGuest(this PlayerIndex player)
        {
            // An empty controller slot gives null, and this case counts as not a guest.
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null)
                return false;

            return gamer.IsGuest;
        }


        /// <summary>
        /// Returns true if the controller with this PlayerIndex is signed into
        /// Xbox Live, or false if not (or if the player is a local-only account).
        /// </summary>
        public static bool IsSignedIntoLive(this PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null)
                return false;

            if (!gamer.IsSignedInToLive)
                return false;

            return true;
        }


        /// <summary>
        /// Returns true if this controller has permission to unlock new content.
        /// </summary>
        public static bool CanBuyGame(this PlayerIndex player)
        {
            // Buying needs a Live sign-in and the purchase privilege; a missing gamer or an
            // offline profile always gives false.
            SignedInGamer gamer = Gamer.SignedInGamers[player];

            if (gamer == null)
                return false;

            if (!gamer.IsSignedInToLive)
                return false;

            return gamer.Privileges.AllowPurchaseContent;
        }


        /// <summary>
        /// Looks up the name of the player attached to this controller.
        /// </summary>
        public static string NameFromPlayer(this PlayerIndex player)
        {
            // Returned unchanged when no signed-in gamer uses this controller.
            string s = "* Not Signed In *";

            // Loops over the gamers instead of indexing by player, and stops at the first match.
            foreach (SignedInGamer person in Gamer.SignedInGamers)
                if (person.PlayerIndex == player)
                {
                    s = person.Gamertag;
                    break;
                }

            return s;
        }
    }
}
