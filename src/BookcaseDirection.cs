/*
 * Names the two sides of a bookcase, front and back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameFinder
{
    public enum BookcaseDirection
    {
        Front,
        Back,
    }
}
