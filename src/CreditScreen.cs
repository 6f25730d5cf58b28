/*
 * Scrolls a centered list of credit lines upward through the title-safe area, with a
 * controller-prompt overlay that fades in and out. The constructor fills TextList through AddLine,
 * which gives each line an id. Draw places each line at its id times 40 plus YOffSet, so changing
 * YOffSet in Update moves the whole list. Update lowers YOffSet on a timer, lets any left stick
 * push it either way, and eases the text and overlay alphas toward their targets. The screen exits
 * when the text has faded below zero after a button press, or when the last line has scrolled
 * above the top of the safe area.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    class CreditScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// The first line (id 1) starts 790 pixels below the top of the safe area (1 * 40 + 750),
        /// and the list scrolls up from there.
        /// </summary>
        int YOffSet = 750;

        /// <summary>
        /// Alpha of the button-prompt overlay. Update steps it by 0.02 toward DestAlpha, which is 1
        /// while the stick has moved in the last second and 0 otherwise.
        /// </summary>
        float alpha = 0f;
        private float DestAlpha = 1f;

        ContentManager content;
        SpriteBatch spriteBatch;


        // The controller buttons
        Texture2D xboxButtonA, xboxButtonB, xboxButtonX, xboxButtonY, xboxDPad, xboxLeftThumbstick;

        /// <summary>
        /// Drawn in list order. Each entry's id sets its vertical slot.
        /// </summary>
        public List<TextLine> TextList = new List<TextLine>();
        /// <summary>
        /// Counts the lines added so far. After the constructor it equals the id of the last line.
        /// </summary>
        int TotalText = 0;

        public class TextLine
        {
            public string text;
            public int id;
        }

        /// <summary>
        /// Tick count when the screen was built. Buttons are ignored for the first 500 ms after it.
        /// </summary>
        public int TimeSinceStart;
        /// <summary>
        /// Tick count of the last left-stick scroll. It decides whether the prompts are shown.
        /// </summary>
        int TimeSinceMove;

        /// <summary>
        /// Text fades in slowly (0.005 per update, about 200 updates from 0 to 1) but fades out
        /// four times faster once TextDestAlpha becomes 0.
        /// </summary>
        float TextAlpha = 0f;
        float TextDestAlpha = 1f;

        #endregion

        PlayerIndex playerIndex;

        #region Initialization

        /// <summary>
        /// Starting at 0 lets the first Update's scroll check pass right away, as long as TickCount
        /// is above 25.
        /// </summary>
        int TimeSinceLastMove = 0;

        public CreditScreen(PlayerIndex pi)
        {
            // Zero transition times make the screen appear and leave at once. The text and prompt
            // fades are handled by its own alpha fields instead.
            TransitionOffTime = TimeSpan.FromSeconds(0);
            TransitionOnTime = TimeSpan.FromSeconds(0);

            playerIndex = pi;

            AddLine("CREDITS");
            AddLine("");
            AddLine("");
            AddLine("Programming");
            AddLine("Alex Morgan");
            AddLine("");
            AddLine("");
            AddLine("Textures by TurboSquid.com");
            AddLine("");
            AddLine("");
            AddLine("UI and misc. art");
            AddLine("Alex Morgan");
            AddLine("");
            AddLine("All game data content is copyright");
            AddLine("of their respective owners.");
            AddLine("");
            AddLine("All reviews are the opinions");
            AddLine("of the reviewer only.");
            AddLine("");
            AddLine("");
            AddLine("Special Thanks:");
            AddLine("");
            AddLine("Pat Lee, owner of indiecatalog.example, for");
            AddLine("kindly letting us use his site's RSS feeds");
            AddLine("to efficiently gather the game data, ");
            AddLine("and technical support in using them.");
            AddLine("");
            AddLine("Go check out http://indiecatalog.example, ");
            AddLine("it's a great way to browse Indie Games!");
            AddLine("");
            AddLine("");
            AddLine("Chris Doe, creator of the HighscoreComponent,");
            AddLine("which is the base that is used in the Peer to Peer networking");
            AddLine("components for review sharing. A very handy chunk of code!");
            AddLine("");
            AddLine("");
            AddLine("Robin Hale, who wrote the base code for the scrollbars.");
            AddLine("");
            AddLine("");
            AddLine("QuietTester, for extensive testing.");
            AddLine("");
            AddLine("");
            AddLine("");
            AddLine("And most importantly, thank you for");
            AddLine("using GameFinder!!!");
            AddLine("");
            AddLine("");
            AddLine("Check back for updates often!");
            AddLine("We will be updating the app to");
            AddLine("include new games and features!");
            AddLine("");
            AddLine("Visit us at www.studio.example!");
            this.TimeSinceStart = Environment.TickCount;
            this.TimeSinceMove = Environment.TickCount;
        }
        /// <summary>
        /// Ids start at 1 and go up by one per call. Empty strings still take a slot, so each one
        /// leaves a blank 40-pixel gap.
        /// </summary>
        private void AddLine(string text)
        {
            this.TotalText++;
            TextLine tl = new TextLine();
            tl.text = text;
            tl.id = TotalText;
            this.TextList.Add(tl);
}
        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // The content manager is created only once, so a second LoadContent reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            xboxButtonA = content.Load<Texture2D>("xboxControllerButtonA");
            xboxButtonB = content.Load<Texture2D>("xboxControllerButtonB");
            xboxButtonX = content.Load<Texture2D>("xboxControllerButtonX");
            xboxButtonY = content.Load<Texture2D>("xboxControllerButtonY");
            xboxDPad = content.Load<Texture2D>("xboxControllerDPad");
            xboxLeftThumbstick = content.Load<Texture2D>("xboxControllerLeftThumbstick");

            ScreenManager.buttonComponent.ReleasePrompts(); // get rid of pressed buttons...

            // Keeps the game from trying to catch up on time spent loading the textures.
            ScreenManager.Game.ResetElapsedTime();

        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #endregion


        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {

                // One tick reading serves both the scroll timer and the 500 ms input gate in the
                // loop below.
                int tempTime = Environment.TickCount;

                // Scrolls 2 pixels at most once per 25 ms. If Update runs about every 16 ms, this
                // passes roughly every other call, or about 60 pixels per second.
                if (tempTime > TimeSinceLastMove + 25)
                {
                    TimeSinceLastMove = tempTime;
                    this.YOffSet-=2;
                }

                // The prompts stay up only while the stick has been used within the last 1000 ms.
                if (Environment.TickCount > (TimeSinceMove + 1000))
                {
                    DestAlpha = 0f; // if there was no input in a second, fade out!
                }
                else DestAlpha = 1f;


                if (alpha < DestAlpha)
                    alpha += .02f;
                if (alpha > DestAlpha)
                   alpha -= .02f;

                if (TextAlpha < TextDestAlpha)
                    TextAlpha += .005f;
                if (TextAlpha > TextDestAlpha)
                    TextAlpha -= .02f;

                // This fires only after a button has set TextDestAlpha to 0 and the fade has
                // dropped TextAlpha below zero.
                if (TextAlpha < 0f)
                    this.ExitScreen();



                // Read the keyboard and gamepad.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    // All four controllers are polled, so any pad can scroll or dismiss the
                    // credits. Two pads pushing the stick add their steps together.
                    GamePadState gpstate = GamePad.GetState(i);
                    
                    // Ignoring buttons for half a second keeps the press that opened this screen
                    // from closing it at once.
                    if (tempTime > (this.TimeSinceStart + 500))
                    {
                        if (gpstate.IsButtonDown(Buttons.A) ||
                        gpstate.IsButtonDown(Buttons.B) ||
                        gpstate.IsButtonDown(Buttons.X) ||
                        gpstate.IsButtonDown(Buttons.Y) ||
                        gpstate.IsButtonDown(Buttons.Start) ||
                        gpstate.IsButtonDown(Buttons.Back)
                        )
                        {
                            // Starts the fade-out instead of exiting at once. The exit happens at
                            // the TextAlpha check once the text reaches zero.
                            TextDestAlpha = 0f;
                        }
                    }

                    // if we move the left joystick, we scroll the credits
                    GamePadThumbSticks sticks = gpstate.ThumbSticks;

                    // Pushing up adds 4 while the timer subtracts 2, for a net 2 pixels back
                    // toward the start per timed step.
                    if (sticks.Left.Y > 0.5f)
                    {
                        this.YOffSet+=4;
                        this.TimeSinceMove = Environment.TickCount;
                    }

                    if (gpstate.ThumbSticks.Left.Y < -0.5f)
                    {
                        this.YOffSet-=4;
                        this.TimeSinceMove = Environment.TickCount;
                    }
                }

                Rectangle safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

                // Exits once the top of the last line is above the safe area. With 52 lines and a
                // safe area Y of 0, that is when YOffSet drops below -2081.
                if (safeRect.Y + this.TextList[this.TextList.Count - 1].id * 40 + this.YOffSet +1 < 0)
                    ExitScreen();
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Only argument checking happens here. All controller input is read straight from
            // GamePad in Update.
            if (input == null)
                throw new ArgumentNullException("input");


        }

        /// <summary>
        /// Draws the credits screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clear to a black background.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            Rectangle safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            SpriteBatch sp = ScreenManager.SpriteBatch;
            // NonPremultiplied blending lets the alpha passed through new Color(color, alpha) fade
            // the sprites directly.
            sp.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            foreach (TextLine tl in this.TextList)
            {
                // A black copy is drawn one pixel down and right under the white text as a drop
                // shadow. Both copies are centered by subtracting half the measured width from the
                // middle of the safe area.
                sp.DrawString(ScreenManager.Font, tl.text, new Vector2(safeRect.X + safeRect.Width / 2 - ScreenManager.Font.MeasureString(tl.text).X / 2 + 1, safeRect.Y + tl.id * 40 + this.YOffSet + 1), new Color(Color.Black, TextAlpha));
                sp.DrawString(ScreenManager.Font, tl.text, new Vector2(safeRect.X + safeRect.Width / 2 - ScreenManager.Font.MeasureString(tl.text).X/2,safeRect.Y + tl.id*40 + this.YOffSet), new Color(Color.White, TextAlpha));
            }

            // The prompt overlay is anchored at the top-left of the safe area. The Move row sits
            // at the top and the Continue row 44 pixels below it, with labels 90 pixels to the
            // right of the icons.
            Vector2 buttonsPosition = new Vector2((float)safeRect.Left, (float)safeRect.Top);
            int buttonHeight = 40;
            int buttonWidth = 40;

            int buttonSpacing = 4;
            int textOffset = 40;
            int textOffset2 = 90;

            // The A and B icons sit side by side, 40 pixels apart, for the Continue prompt.
            Rectangle bPos = new Rectangle((int)buttonsPosition.X, (int)buttonsPosition.Y + textOffset + buttonSpacing, buttonWidth, buttonHeight);
            Rectangle xPos = new Rectangle((int)buttonsPosition.X + 40, (int)buttonsPosition.Y + textOffset + buttonSpacing, buttonWidth, buttonHeight);

            Color white = new Color(Color.White, (float)alpha); // default color white, but now the alpha can be set dynamically...

            sp.Draw(xboxButtonA, bPos, white);
            sp.Draw(xboxButtonB, xPos, white);
            sp.DrawString(ScreenManager.Font, "Continue", new Vector2(buttonsPosition.X + textOffset2, buttonsPosition.Y + textOffset), white);


            int buttonSpacing2 = 0;
            // The same rectangles are reused for the top row, which shows the thumbstick and D-pad
            // icons for Move.
            bPos = new Rectangle((int)buttonsPosition.X, (int)buttonsPosition.Y + buttonSpacing2, 40, 40);
            xPos = new Rectangle((int)buttonsPosition.X + 40, (int)buttonsPosition.Y + buttonSpacing2, 40, 40);

            // The overlay color is the same as before. Both rows fade together with alpha.
            white = new Color(Color.White, (float)alpha);

            sp.Draw(xboxLeftThumbstick, bPos, white);
            sp.Draw(xboxDPad, xPos, white);
            sp.DrawString(ScreenManager.Font, "Move", new Vector2(buttonsPosition.X + textOffset2, buttonsPosition.Y + buttonSpacing2), white);





            sp.End();


            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }


        #endregion
    }
}
