using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    /// <summary>
    /// Keeps the stack of screens (bottom first), updates them top down and draws them bottom up.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        InputState input = new InputState();
        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blank;
        bool contentLoaded;

        /// <summary>
        /// Set by the game; the manager gives it its sprite batch and title-safe area.
        /// </summary>
        public ButtonPromptsComponent buttonComponent;

        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        public SpriteFont Font
        {
            get { return font; }
        }

        public ScreenManager(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("menufont");
            blank = Game.Content.Load<Texture2D>("blank");

            buttonComponent.spriteBatch = spriteBatch;
            buttonComponent.safeRect = GraphicsDevice.Viewport.TitleSafeArea;

            // Screens added from here on load as they are added.
            contentLoaded = true;
            foreach (GameScreen screen in screens.ToArray())
                screen.LoadContent();
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens.ToArray())
                screen.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            input.Update();

            // Screens may add or remove screens while updating, so work on a copy.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // The first visible screen from the top takes the input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                    screen.Draw(gameTime);
            }
        }

        /// <summary>
        /// Loads the screen's content (once the manager has loaded its own), then puts it on top.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            if (contentLoaded)
                screen.LoadContent();

            // A screen that removed itself while loading does not join.
            if (!screen.IsExiting)
                screens.Add(screen);
        }

        /// <summary>
        /// Takes the screen off the stack at once, with no transition, and unloads it. A screen
        /// not on the stack is only marked exiting.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            screensToUpdate.Remove(screen);
            screen.IsExiting = true;

            if (screens.Remove(screen) && contentLoaded)
                screen.UnloadContent();
        }

        /// <summary>
        /// A copy of the stack, bottom screen first.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens everything drawn so far; alpha 0 leaves it, 255 is solid black.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(blank, GraphicsDevice.Viewport.Bounds, new Color((byte)0, (byte)0, (byte)0, (byte)alpha));
            spriteBatch.End();
        }
    }
}
