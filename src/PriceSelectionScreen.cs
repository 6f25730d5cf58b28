/*
 * A popup lets the player switch five price filters on or off with the gamepad, then either apply
 * them to a SortGamesScreen or discard them. LoadContent copies the current flags from the first
 * SortGamesScreen the screen manager holds. Update moves a wrapping cursor and toggles the flag
 * under it with A. On X or B it sets TimeSinceStart to the current tick on several other screen
 * types, writes the flags back only on X, and exits. Draw renders a centred panel with five
 * labels, green borders on enabled prices and a yellow border on the cursor row.
 */
#region Using Statements
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace GameFinder
{
    internal class PriceSelectionScreen : GameScreen
    {
        private ContentManager content;
        private Texture2D blank;
        private GamePadState prevGamePadState;
        /// <summary>
        /// Tick count taken in LoadContent; Update ignores A, X and B until 500 ms after it.
        /// </summary>
        public int TimeSinceStart = 0;

        /// <summary>
        /// All five flags start true, so if no SortGamesScreen is found every price stays enabled.
        /// </summary>
        private bool Price80 = true;
        private bool Price240 = true;
        private bool Price200 = true;
        private bool Price400 = true;
        private bool Price800 = true;

        /// <summary>
        /// Cursor row, kept in 0..4. Rows go 80, 200, 240, 400, 800, which is not the order the
        /// flags are declared in: row 1 is Price200 and row 2 is Price240.
        /// </summary>
        int Selection = 0;

        private bool Successful = false;

        int TimeSinceWaitUpdate = 0;
        string waitText = "";

        private float buttonPromptAlpha;

        /// <summary>
        /// The screen is a popup with half-second transitions on and off.
        /// </summary>
        public PriceSelectionScreen()
        {
            IsPopup = true;
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The manager is created only once. Later loads reuse it, and UnloadContent unloads
            // everything it loaded.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            blank = content.Load<Texture2D>("blank");

            // Starts the 500 ms input guard checked in Update.
            TimeSinceStart = Environment.TickCount;

            // Only the first SortGamesScreen is read; the return skips any later ones.
            foreach (GameScreen screen_ in ScreenManager.GetScreens())
            {
                if (screen_ is SortGamesScreen)
                {
                    SortGamesScreen searchScreen = screen_ as SortGamesScreen;
                    Price80 = searchScreen.Price80;
                    Price240 = searchScreen.Price240;
                    Price200 = searchScreen.Price200;
                    Price400 = searchScreen.Price400;
                    Price800 = searchScreen.Price800;
                    return;
                }
            }
        }

        /// <summary>
        /// Greedy word wrap that splits on single spaces and adds a trailing space after every
        /// word. A word starts a new line when the current width plus the word's width, excluding
        /// its space, reaches maxLineWidth. Example with maxLineWidth 100, word widths 40, 40, 30
        /// and space 10: after two words lineWidth is 100, then 100+30 is not below 100, so the
        /// third word goes on a new line. height counts only the added lines, so one-line text
        /// returns 0.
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

                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    // A first word wider than the limit also takes this branch, so the result then
                    // begins with a newline.
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    height += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), height);
        }

        /// <summary>
        /// Pairs the wrapped text with the extra height its line breaks add.
        /// </summary>
        class StringH
        {
            public string str;
            public int height;
            public StringH(string st, int h)
            {
                str = st;
                height = h;
            }
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Input is read and prevGamePadState is saved only while the screen is active. Presses
            // are therefore compared with the last active frame.
            if (IsActive)
            {
                // ControllingPlayer must have a value here, or reading Value throws.
                GamePadState gamePadState = GamePad.GetState(ControllingPlayer.Value);

                //Move Up
                if (gamePadState.IsButtonDown(Buttons.DPadUp) && prevGamePadState.IsButtonUp(Buttons.DPadUp) || gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp))
                {
                    Selection -= 1;
                }

                //Move Down
                if (gamePadState.IsButtonDown(Buttons.DPadDown) && prevGamePadState.IsButtonUp(Buttons.DPadDown) || gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown))
                {
                    Selection += 1;
                }

                // Wraps the cursor: up from row 0 gives -1 and becomes 4, down from row 4 gives 5
                // and becomes 0. Navigation is not held back by the 500 ms guard.
                if (Selection < 0)
                {
                    Selection = 4;
                }

                if (Selection > 4)
                {
                    Selection = 0; ;
                }

                if (Environment.TickCount >= TimeSinceStart + 500)
                {
                    // Edge-detected, so holding A toggles the current row only once.
                    if (gamePadState.IsButtonDown(Buttons.A) && prevGamePadState.IsButtonUp(Buttons.A))
                    {
                        if (Selection == 0)
                        {
                            Price80 = !Price80;
                        }
                        if (Selection == 1)
                        {
                            Price200 = !Price200;
                        }
                        if (Selection == 2)
                        {
                            Price240 = !Price240;
                        }
                        if (Selection == 3)
                        {
                            Price400 = !Price400;
                        }
                        if (Selection == 4)
                        {
                            Price800 = !Price800;
                        }
                    }

                    // X and B are checked while held, not on the press edge. If both are held, X's
                    // write-back still happens.
                    if (gamePadState.IsButtonDown(Buttons.X) || gamePadState.IsButtonDown(Buttons.B))
                    {
                        // Every screen of the listed types gets TimeSinceStart set to now,
                        // whichever of X or B was pressed.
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
                                ReviewGameScreen rgScreen = screen as ReviewGameScreen;
                                rgScreen.TimeSinceStart = Environment.TickCount;
                            }

                            if (screen is SortGamesScreen)
                            {
                                SortGamesScreen searchScreen = screen as SortGamesScreen;
                                searchScreen.TimeSinceStart = Environment.TickCount;
                                // Only X copies the edited flags back. On B the SortGamesScreen
                                // keeps its old values and the edits are lost.
                                if (gamePadState.IsButtonDown(Buttons.X))
                                {
                                    searchScreen.Price80 = Price80;
                                    searchScreen.Price240 = Price240;
                                    searchScreen.Price200 = Price200;
                                    searchScreen.Price400 = Price400;
                                    searchScreen.Price800 = Price800;
                                }
                            }

                            if (screen is NXEScreen)
                            {
                                NXEScreen gameplayScreen = screen as NXEScreen;
                                gameplayScreen.TimeSinceStart = Environment.TickCount;
                            }
                        }

                        // Runs after the loop, so the other screens are updated before this one
                        // begins to transition off.
                        ExitScreen();
                    }
                }

                // Saved last so the next frame can detect new presses.
                prevGamePadState = gamePadState;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle titlesafe = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            int width = 350;
            int height = 550;

            // A 350 by 550 panel centred in the title-safe area. For a centre of (640, 360) it
            // spans left 465, top 85.
            Rectangle rectangle = new Rectangle(titlesafe.Center.X - width / 2, titlesafe.Center.Y - height / 2, width, height);

            // In Deferred mode sprites draw in the order submitted. The box therefore sits under
            // the labels, and the borders drawn afterwards sit over both.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawOutlinedBox(spriteBatch, blank, rectangle, 3, 6, Color.CornflowerBlue, Color.White);
            // Labels are 80 px apart, starting 20 px below the panel top and 90 px in from its
            // left edge.
            DrawOutlinedString(spriteBatch, ScreenManager.Font, "80 Points", new Vector2(rectangle.Left + 90, rectangle.Top + 20), Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, ScreenManager.Font, "200 Points", new Vector2(rectangle.Left + 90, rectangle.Top + 100), Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, ScreenManager.Font, "240 Points", new Vector2(rectangle.Left + 90, rectangle.Top + 180), Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, ScreenManager.Font, "400 Points", new Vector2(rectangle.Left + 90, rectangle.Top + 260), Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, ScreenManager.Font, "800 Points", new Vector2(rectangle.Left + 90, rectangle.Top + 340), Color.White, Color.Black);

            // Each enabled row gets a 3 px green frame, 165 by 45, starting 5 px left of its
            // label.
            if (Price80 == true)
            {
                DrawRectangle(spriteBatch, blank, 3, Color.Green, rectangle.Left + 85, rectangle.Top + 20, 165, 45);
            }

            if (Price200 == true)
            {
                DrawRectangle(spriteBatch, blank, 3, Color.Green, rectangle.Left + 85, rectangle.Top + 100, 165, 45);
            }

            if (Price240 == true)
            {
                DrawRectangle(spriteBatch, blank, 3, Color.Green, rectangle.Left + 85, rectangle.Top + 180, 165, 45);
            }

            if (Price400 == true)
            {
                DrawRectangle(spriteBatch, blank, 3, Color.Green, rectangle.Left + 85, rectangle.Top + 260, 165, 45);
            }

            if (Price800 == true)
            {
                DrawRectangle(spriteBatch, blank, 3, Color.Green, rectangle.Left + 85, rectangle.Top + 340, 165, 45);
            }

            // The 1 px yellow cursor frame uses the same rectangle as the green one and is drawn
            // after it. On an enabled row it covers the outer pixel of the green frame.
            if (Selection == 0)
            {
                DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rectangle.Left + 85, rectangle.Top + 20, 165, 45);
            }

            if (Selection == 1)
            {
                DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rectangle.Left + 85, rectangle.Top + 100, 165, 45);
            }

            if (Selection == 2)
            {
                DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rectangle.Left + 85, rectangle.Top + 180, 165, 45);
            }

            if (Selection == 3)
            {
                DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rectangle.Left + 85, rectangle.Top + 260, 165, 45);
            }

            if (Selection == 4)
            {
                DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rectangle.Left + 85, rectangle.Top + 340, 165, 45);
            }

            // Unlike the other drawing here, these positions are not offset by
            // TransitionCurrentPosition, so the prompts fade but do not slide.
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[lts]Move", new Vector2(rectangle.Left + 5, rectangle.Bottom - 90), new Color(Color.White, GetAlpha(1)));
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[a]Toggle", new Vector2(rectangle.Left + 5, rectangle.Bottom - 50), new Color(Color.White, GetAlpha(1)));
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[x]Accept", new Vector2(rectangle.Right - 170, rectangle.Bottom - 90), new Color(Color.White, GetAlpha(1)));
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[b]Cancel", new Vector2(rectangle.Right - 170, rectangle.Bottom - 50), new Color(Color.White, GetAlpha(1)));

            spriteBatch.End();
        }

        /// <summary>
        /// The transition offset goes on a local copy of the struct, leaving the caller's rectangle
        /// unchanged. A black shadow shifted by ShadowSize is drawn first, then the fill. Four
        /// OutlineSize strips are then laid inside the rectangle's edges, so the outline does not
        /// enlarge the box.
        /// </summary>
        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        /// <summary>
        /// A dark copy offset one pixel right and down is drawn first, and the text is drawn over
        /// it.
        /// </summary>
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            position += TransitionCurrentPosition;

            Vector2 shadowOffset = position;
            shadowOffset.X += 1;
            shadowOffset.Y += 1;

            spriteBatch.DrawString(font, text, shadowOffset, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1)));
        }

        /// <summary>
        /// Turns TransitionAlpha from 0..255 into 0..1 and caps it at maxAlpha. Example:
        /// TransitionAlpha 200 gives about 0.78; with maxAlpha 0.3 that becomes 0.3, and with
        /// maxAlpha 1 it stays 0.78.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float alpha = ((float)TransitionAlpha) / 255;

            // Clamp the transition alpha to the range 0 to maxAlpha.
            if (alpha > maxAlpha)
            {
                alpha = maxAlpha;
            }

            if (alpha < 0)
            {
                alpha = 0;
            }

            return alpha;
        }

        /// <summary>
        /// Draws a hollow frame from four strips: top, left, right and bottom, each thickness wide
        /// and inside the given bounds.
        /// </summary>
        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            // The transition offset is truncated to whole pixels before it is added. The sums are
            // truncated again when the rectangles are built.
            x += (int)this.TransitionCurrentPosition.X;
            y += (int)this.TransitionCurrentPosition.Y;

            Rectangle
                rectangle1 = new Rectangle((int)x, (int)y, (int)width, thickness),
                rectangle2 = new Rectangle((int)x, (int)y, thickness, (int)height),
                rectangle3 = new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height),
                rectangle4 = new Rectangle((int)x, (int)(y + height - thickness), (int)width, thickness);

            // c.A is a byte, 255 for the opaque named colours used here. The cap therefore never
            // bites, and the frame fades with the plain transition alpha.
            spriteBatch.Draw(blank, rectangle1, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, rectangle2, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, rectangle3, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, rectangle4, new Color(c, GetAlpha(c.A)));
        }
    }
}
