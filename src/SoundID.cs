/*
 * Names the sound effects for switching menus, moving the selection and selecting a game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MediaPlayer = Microsoft.Xna.Framework.Media.MediaPlayer;

namespace GameFinder
{
    public enum SoundID 
    {
        SwitchMenus,
        MoveSelection, 
        SelectGame,
    }
}
