using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace GameFinder
{
    /// <summary>
    /// An uninitialised field of this type defaults to TransitionOn, the first member.
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }

    /// <summary>
    /// User can choose between multiple STorageDevice locations. States reference these below.
    /// </summary>
    public enum StorageDeviceState
    {
        IsReady,
        IsDisconnected,
        IsCancelled,
        IsRequested,
        IsNull,
    }
}
