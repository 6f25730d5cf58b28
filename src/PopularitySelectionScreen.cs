/*
 * A popup screen for editing a minimum and a maximum rating percentage with a gamepad. LoadContent
 * copies the current range from any SortGamesScreen in the stack. Update moves the selected bound
 * in steps of 5, clamped to 0–100, and never lets the minimum pass the maximum or the reverse
 * through stepping. It also eases the displayed values toward the targets one unit per frame. A
 * writes the range back to the sort screen, and both A and B close the popup. Draw renders the
 * box, two star rows, a highlight on the selected row and the button prompts.
 */
#region Using Statements
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameFinder
{
    class PopularitySelectionScreen : GameScreen
    {
        #region Properties

        string DoneText = "";
        /// <summary>
        /// Target range edited by move; the cur* fields are the animated copies that Draw shows.
        /// </summary>
        int maxPopularity = 100;
        /// <summary>
        /// Starts at 100 while curMinPopularity starts at 0, so on opening both displayed values
        /// count toward the range loaded in LoadContent.
        /// </summary>
        int curMaxPopularity = 100;
        TimeSpan TimeToWait = TimeSpan.FromSeconds(1);

        ContentManager content;
        Texture2D blank;
        GamePadState prevGamePadState;
        /// <summary>
        /// Tick count taken in LoadContent; A and B are ignored until 500 ms after it.
        /// </summary>
        public int TimeSinceStart = 0;
        bool isDone = false;
        bool HaveSearched = false;
        /// <summary>
        /// 0 edits the minimum row and 1 edits the maximum row; any other value is wrapped back in
        /// Update.
        /// </summary>
        int Selection = 0;
        int minPopularity = 0;
        int curMinPopularity = 0;
        /// <summary>
        /// Tick counts of the last left and right steps, used for the 100 ms auto-repeat while a
        /// direction is held.
        /// </summary>
        int TimeSinceLeft = 0;
        int TimeSinceRight = 0;
        bool Successful = false;
        int TimeSinceWaitUpdate = 0;
        string waitText = "";
        float buttonPromptAlpha = 0f;

        #endregion

        #region Initialization

        public PopularitySelectionScreen()
        {
            // As a popup, the screen is drawn over the screens beneath it; the 0.5 s transitions
            // drive the fade and slide used by the drawing helpers.
            this.IsPopup = true;

            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Loads graphics content for this screen and takes the current rating
        /// range from the sort screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // Hack - if we use ScreenManager's content manager, our loaded data
            // will be protected from unloads. Content must already be loaded, anyway.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            blank = content.Load<Texture2D>("blank");
            
            // Starts the 500 ms window during which A and B do nothing.
            TimeSinceStart = Environment.TickCount;

            // If several SortGamesScreen instances are present, the last one listed supplies the
            // range.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is SortGamesScreen)
                {
                    SortGamesScreen sortGamesScreen = screen as SortGamesScreen;
                    this.minPopularity = sortGamesScreen.Features_MinPop;
                    this.maxPopularity = sortGamesScreen.Features_MaxPop;
                }
            }
        }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Changes the selected bound by 5 in direction dir (-1 or 1); any other value of dir
        /// leaves both bounds unchanged.
        /// </summary>
        private void move(int dir)
        {
            switch (Selection)
            {
                case 0:
                    switch (dir)
                    {
                        case 1:
                            // Raising the minimum is refused if it would pass the maximum: with
                            // min 95 and max 95, 100 <= 95 fails, so nothing changes.
                            if ((minPopularity + (dir * 5)) <= maxPopularity)
                                minPopularity += dir * 5;
                            break;
                        case -1:
                            // Lowering needs no pair check because the minimum only moves away
                            // from the maximum; the clamp below keeps it at 0 or more.
                            minPopularity += dir * 5;
                            break;
                    }
                    break;
                case 1:
                    switch (dir)
                    {
                        case -1:
                            // The mirror rule for the maximum: it may not drop below the minimum,
                            // while raising it is only capped at 100 below.
                            if ((maxPopularity + (dir * 5)) >= minPopularity)
                                maxPopularity += dir * 5;
                            break;
                        case 1:
                            maxPopularity += dir * 5;
                            break;
                    }
                    break;
            }

            // The 0–100 clamp runs after every move. A range loaded outside it is pulled back in
            // on the first step.
            if (minPopularity < 0)
                minPopularity = 0;
            if (minPopularity > 100)
                minPopularity = 100;
            if (maxPopularity < 0)
                maxPopularity = 0;
            if (maxPopularity > 100)
                maxPopularity = 100;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
        }

        /// <summary>
        /// Input is read only while the screen is active; while covered or transitioning off,
        /// nothing changes, not even the previous-state snapshot.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                int delay = 100;
                // ControllingPlayer must have a value, because reading .Value on an empty nullable
                // throws.
                GamePadState gamePadState = GamePad.GetState(ControllingPlayer.Value);
                // A step fires on a fresh press, or every 100 ms while held. The D-pad and the
                // left stick share one timer, so holding both still steps once per interval.
                if ((gamePadState.IsButtonDown(Buttons.DPadLeft) && (prevGamePadState.IsButtonUp(Buttons.DPadLeft) || Environment.TickCount >= TimeSinceLeft + delay)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) || Environment.TickCount >= TimeSinceLeft + delay)))
                {
                    TimeSinceLeft = Environment.TickCount;
                    move(-1);
                }
                if ((gamePadState.IsButtonDown(Buttons.DPadRight) && (prevGamePadState.IsButtonUp(Buttons.DPadRight) || Environment.TickCount >= TimeSinceRight + delay)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) || Environment.TickCount >= TimeSinceRight + delay)))
                {
                    TimeSinceRight = Environment.TickCount;
                    move(1);
                }
                // Up and down react only to a fresh press, with no repeat.
                if ((gamePadState.IsButtonDown(Buttons.DPadUp) && prevGamePadState.IsButtonUp(Buttons.DPadUp)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)))
                    Selection--;
                if ((gamePadState.IsButtonDown(Buttons.DPadDown) && prevGamePadState.IsButtonUp(Buttons.DPadDown)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)))
                    Selection++;
                // The selection wraps between the two rows: up from row 0 goes to row 1, and down
                // from row 1 goes to row 0.
                if (Selection < 0)
                    Selection = 1;
                if (Selection > 1)
                    Selection = 0;

                // The displayed values move one unit per update toward the targets, so a 5-point
                // step animates over 5 updates.
                if (curMinPopularity < minPopularity)
                    curMinPopularity++;
                if (curMinPopularity > minPopularity)
                    curMinPopularity--;
                if (curMaxPopularity < maxPopularity)
                    curMaxPopularity++;
                if (curMaxPopularity > maxPopularity)
                    curMaxPopularity--;

                if (Environment.TickCount >= TimeSinceStart + 500)
                {
                    // Unlike the arrows, this checks whether the button is held rather than
                    // freshly pressed, so the 500 ms window is what stops the press that opened
                    // the popup from closing it.
                    if (gamePadState.IsButtonDown(Buttons.A) || gamePadState.IsButtonDown(Buttons.B))
                    {
                        // Every screen of these types gets the current tick count as its
                        // TimeSinceStart before the popup exits.
                        foreach (GameScreen screen in ScreenManager.GetScreens())
                        {
                            if (screen is MainGameMenuScreen)
                            {
                                MainGameMenuScreen mainGameMenuScreen = screen as MainGameMenuScreen;
                                mainGameMenuScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is GameplayScreen)
                            {
                                GameplayScreen gameplayScreen = screen as GameplayScreen;
                                gameplayScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is ReviewGameScreen)
                            {
                                ReviewGameScreen reviewGameScreen = screen as ReviewGameScreen;
                                reviewGameScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is SortGamesScreen)
                            {
                                SortGamesScreen sortGamesScreen = screen as SortGamesScreen;
                                sortGamesScreen.TimeSinceStart = Environment.TickCount;
                                // Only A commits the range to the sort screen; B closes the popup
                                // and leaves the sort screen's values as they were.
                                if (gamePadState.IsButtonDown(Buttons.A))
                                {
                                    sortGamesScreen.Features_MinPop = minPopularity;
                                    sortGamesScreen.Features_MaxPop = maxPopularity;
                                }
                            }
                            if (screen is NXEScreen)
                            {
                                NXEScreen nxeScreen = screen as NXEScreen;
                                nxeScreen.TimeSinceStart = Environment.TickCount;
                            }
                        }
                        this.ExitScreen();
                    }
                }

                // Saved for the edge checks on the next active update.
                prevGamePadState = gamePadState;
            }
        }

        /// <summary>
        /// Greedy word wrap: words are added to the current line while the measured width stays
        /// under maxLineWidth, and otherwise a newline is inserted before the word.
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;
            int height = 0;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);

                // A first word that is already wider than maxLineWidth fails this test at
                // lineWidth 0, so the result starts with a newline.
                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    // height counts only line breaks: one-line text gives 0, and text that wraps
                    // twice gives 2 × LineSpacing.
                    height += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), height);
        }

        /// <summary>
        /// Pairs wrapped text with the extra height its line breaks add.
        /// </summary>
        private class StringH
        {
            public string str;
            public int height;
            public StringH(string st, int h)
            {
                str = st;
                height = h;
            }
        }


        /// <summary>
        /// Draw a box outline
        /// </summary>
        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            #region Rectangles
            // Follows the screen's transition slide so the box moves with the fade.
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));
            #endregion Rectangles
            #region DrawingRectangles
            // The shadow is the same rectangle shifted down and right by ShadowSize, in black
            // capped at 0.3 alpha and drawn first so the box covers most of it.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));

            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);

            // The four outline strips lie inside the rectangle's edges, so the outline does not
            // enlarge the box.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
            #endregion DrawingRectangles
        }

        /// <summary>
        /// Draws string with outline around for better presentation
        /// </summary>
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            #region Positions
            position += TransitionCurrentPosition;

            Vector2 offset = position;
            offset.X += 1;
            offset.Y += 1;
            #endregion Positions
            #region DrawingShadows
            spriteBatch.DrawString(font, text, offset, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1.0f)));
            #endregion DrawingShadows
        }

        /// <summary>
        /// Turns TransitionAlpha into a 0-based fraction of 255 and caps it at maxAlpha: a
        /// TransitionAlpha of 204 gives 0.8, which stays 0.8 under a 0.85 cap, while 255 gives 1.0,
        /// which is cut to 0.85.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float TransitionPercentage = TransitionAlpha / 255f;
            float FadeAlpha = TransitionPercentage;

            if (FadeAlpha > maxAlpha)
                FadeAlpha = maxAlpha;

            if (FadeAlpha < 0)
                FadeAlpha = 0;

            return FadeAlpha;
        }

        /// <summary>
        /// Draws a hollow frame as four strips of the given thickness, shifted by the transition
        /// offset like the other helpers.
        /// </summary>
        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;

            Rectangle top = new Rectangle((int)x, (int)y, (int)width, thickness);
            Rectangle left = new Rectangle((int)x, (int)y, thickness, (int)height);
            Rectangle right = new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height);
            Rectangle bottom = new Rectangle((int)x, (int)(y + height - thickness), (int)width, thickness);

            // The cap passed here is the colour's byte alpha (255 for Color.Yellow), not a 0–1
            // fraction, so for an opaque colour the fade fraction alone sets the alpha.
            spriteBatch.Draw(blank, top, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, left, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, right, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, bottom, new Color(c, GetAlpha(c.A)));
        }

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // The 700-by-500 box is centred in the title-safe area rather than in the full
            // viewport.
            Rectangle safeArea = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            int boxWidth = 700;
            int boxHeight = 500;

            Rectangle box = new Rectangle(safeArea.Center.X - (boxWidth / 2), safeArea.Center.Y - (boxHeight / 2), boxWidth, boxHeight);

                    // Draw fonts:
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    DrawOutlinedBox(spriteBatch, blank, box, 3, 6, Color.CornflowerBlue, Color.White);

                    // Maps the displayed 0–100 percentage linearly onto 20–100 for the star
                    // renderer: 50% gives 20 + 80 × 0.5 = 60.
                    int currentMinPopularityRealityPosition = (int)MathHelper.Lerp(20, 100, curMinPopularity * 0.01f);
                    int currentMaxPopularityRealityPosition = (int)MathHelper.Lerp(20, 100, curMaxPopularity * 0.01f);

                    // These calls bypass the offsetting helpers, so the transition's Y offset is
                    // added here by hand; the X offset is not applied.
                    StarRatingRenderComponent.DrawStarRating(this.ScreenManager.GraphicsDevice, spriteBatch, new Rectangle(box.Left + 50, box.Y + 70 + (int)TransitionCurrentPosition.Y, 150, 40), currentMinPopularityRealityPosition, true, true, GetAlpha(1.0f));
                    StarRatingRenderComponent.DrawStarRating(this.ScreenManager.GraphicsDevice, spriteBatch, new Rectangle(box.Left + 50, box.Y + 250 + (int)TransitionCurrentPosition.Y, 150, 40), currentMaxPopularityRealityPosition, true, true, GetAlpha(1.0f));

                    // The yellow frame surrounds the row being edited, at the same vertical
                    // offsets (65 and 245) as that row's content.
                    switch (Selection)
                    {
                        case 0:
                            DrawRectangle(spriteBatch, blank, 1, Color.Yellow, box.Left + 40, box.Top + 65, 520, 120);
                            break;
                        case 1:
                            DrawRectangle(spriteBatch, blank, 1, Color.Yellow, box.Left + 40, box.Top + 245, 520, 120);
                            break;
                    }
                    
                    DrawOutlinedString(spriteBatch, ScreenManager.Font, "Minimum Rating", new Vector2(box.Left + 50, box.Y + 20), Color.White, Color.Black);
                    DrawOutlinedString(spriteBatch, ScreenManager.Font, "Maximum Rating", new Vector2(box.Left + 50, box.Y + 200), Color.White, Color.Black);


                    // The percentages show the animated values, so they count up or down with the
                    // stars.
                    DrawOutlinedString(spriteBatch, ScreenManager.Font, curMinPopularity.ToString() + "%", new Vector2(box.Left + 590, box.Top + 90), Color.White, Color.Black);
                    DrawOutlinedString(spriteBatch, ScreenManager.Font, curMaxPopularity.ToString() + "%", new Vector2(box.Left + 590, box.Top + 270), Color.White, Color.Black);

                    // The bracketed tokens are passed as they stand to
                    // ButtonPromptStringComponent.
                    ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[lts]Move / Change Rating", new Vector2(box.Left + 5, box.Bottom - 50), new Color(Color.White, GetAlpha(1.0f)));
                    ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[a]Confirm", new Vector2(box.Right-170, box.Bottom - 90), new Color(Color.White, GetAlpha(1.0f)));
                    ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[b]Cancel", new Vector2(box.Right - 170, box.Bottom - 50), new Color(Color.White, GetAlpha(1.0f)));

                    spriteBatch.End();
        }
        #endregion
    }
}
