/*
 * Holds a texture and a 3D position for one game box; NXEScreen2 fills both in LoadContent and
 * passes the position to the box's drawing.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion 

namespace GameFinder
{
    class GameBoxObject
    {
        public Texture2D texture;
        public Vector3 position;

        public GameBoxObject()
        {

        }
    }
}
