using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    /// <summary>
    /// This is a struct, so editing a copy leaves the original box unchanged.
    /// </summary>
    struct BoxToDraw
    {
        public Texture2D tex;
        public Rectangle dest;
        public Color color;
        public string title;
        public int rating;

        /// <summary>
        /// Used to determine which draws on top of which.
        /// 
        /// Larger Number == Closer == Draw On Top
        /// </summary>
        public float size;
    }
}
