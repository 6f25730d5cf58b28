/*
 * Declares the callback for a high score change, which receives the component and the top score,
 * and an updatable, drawable message display.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GameFinder
{
    public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);

    interface IMessageDisplay : IDrawable, IUpdateable
    {
        void ShowMessage(string message, params object[] parameters);
    }
}
