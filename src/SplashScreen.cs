/*
 * Shows a centered title on black and waits for a face button or Start on any of the four
 * gamepads, or for more than 300 active updates. It then exits and records trial mode and the
 * start tick on the game. Next it begins storage device selection, loads save data for the
 * controlling player and hands off to a loading screen for gameplay. The goAwayNow constructor
 * instead exits at once with a one second fade-out.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;


namespace GameFinder
{
    class SplashScreen : GameScreen
    {

        private ContentManager content;

        private SpriteFont font;

        private SpriteBatch spriteBatch;

        int TimeSinceStart;

        bool GoAway = false;

        int ticks;

        public SplashScreen()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(2);
            this.TransitionOffTime = TimeSpan.FromSeconds(2);
            TimeSinceStart = System.Environment.TickCount;
            
        }

        public SplashScreen(bool goAwayNow)
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(0);
            this.TransitionOffTime = TimeSpan.FromSeconds(1);
            GoAway = true;
            ExitScreen();
        }

        public override void LoadContent()
        {
            // The content manager is made once and released in UnloadContent.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            font = content.Load<SpriteFont>("SplashScreenFont");

            // Keeps the time spent loading from being reported as one long frame.
            ScreenManager.Game.ResetElapsedTime();

            ScreenManager.buttonComponent.ReleasePrompts();

            
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Counts only updates while the screen is active; at 60 updates per second the 300
                // limit is about five seconds.
                ticks++;

                bool go = false;
                // look for any controller presses
                
                for (PlayerIndex index = (PlayerIndex)0; index <= (PlayerIndex)3; index++)
                {
                    // Pads are read directly here rather than through HandleInput, so a press on
                    // any of the four indices dismisses the screen.
                    GamePadState state = GamePad.GetState(index);

                    if (state.IsButtonDown(Buttons.A) || state.IsButtonDown(Buttons.B)  ||
                        state.IsButtonDown( Buttons.Y) || state.IsButtonDown (Buttons.X )|| state.IsButtonDown (Buttons.Start))
                    {
                       go = true;
                    }
                }

                if (ticks > 300)
                    go = true;

                if (go == true)
                {
                    {
                        ExitScreen();
                        
                        // Requires the host game to be a NetworkStateManagementGame. Its start
                        // tick is stamped here, after the splash, not when the screen was built.
                        NetworkStateManagementGame game = ScreenManager.Game as NetworkStateManagementGame;
                        
                        if (Guide.IsTrialMode == true)
                        {
                            game.StartedInTrialMode = true;
                        }
                        
                        game.UpdateTrail = true;
                        game.TimeSinceStart = System.Environment.TickCount;
                    
                        StorageComponent.BeginStorageDeviceSelection();

                        SaveData.Load(ControllingPlayer);

                        LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                            new GameScreen[] {  new GameplayScreen(null) });

                        
                    }
                }

            }
        }

        /// <summary>
        /// Only rejects null input; dismissal is handled in Update.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            Rectangle ts = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            SpriteBatch s = ScreenManager.SpriteBatch;

            s.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            string titleText = "Sample Studio";
            // Centers the text in the title-safe area. It takes half the area width minus half the
            // measured text width, offset by the area's origin, and does the same for height.
            s.DrawString(font, titleText, new Vector2(ts.Width / 2 - font.MeasureString(titleText).X / 2 + ts.X, ts.Height / 2 + ts.Y - font.MeasureString(titleText).Y / 2), new Color(255, 255, 0));
    
            s.End();

            // If the screen is transitioning, draw a high-contrast fade.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

    }
}
