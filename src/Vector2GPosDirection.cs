/*
 * Names the two directions of movement, up and down.
 */
using Microsoft.Xna.Framework;

namespace GameFinder
{
    public enum Vector2GPosDirection
    {
        UpMovement,
        DownMovement,
    }
}
