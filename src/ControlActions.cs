/*
 * Lists the player actions a controller can trigger, from walking to picking up games or opening
 * the main menu.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    public enum ControlActions
    {
        MoveForwards,
        MoveBackwards,
        MoveLeft,
        MoveRight,
        PickUpGame,
        TurnOverGame,
        ReviewGameWhileWalking,
        BringUpMainMenu,
    }
}
