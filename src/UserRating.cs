/*
 * Holds one rating of a game, with a byte value from 0 to 255.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    public class UserRating
    {
        public string gameTitle;
        public byte Rating;
        public bool IsAnonymous;
        public DateTime timeSubmitted;
    }
}
