using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    /// <summary>
    /// Determines the orientation of scroll bar.
    /// </summary>
    public enum ScrollBarOrientation
    {
        /// <summary>
        /// Vertical is the default value, 0, of an uninitialised field of this type.
        /// </summary>
        Vertical,
        Horizontal,
    }
}
