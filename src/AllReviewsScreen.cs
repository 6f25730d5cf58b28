/*
 * Popup screen that lists every user rating submitted for one game's title, with the rater's name
 * (or submission time) on the left and the rating label and percentage on the right. LoadContent
 * pulls all highscore entries, removes duplicate ratings within each entry, keeps the ratings
 * whose title matches the game and turns them into preformatted Review rows. It also turns off
 * scrolling on any GameDescriptionScreen, and UnloadContent turns it back on. Update ignores input
 * for the first half second, then closes on B, A or Y, toggles name/time on an X press and scrolls
 * with the right stick within clamped bounds. Draw stacks the rows in a 600×400 box, fading those
 * near its top and bottom, while the helpers add the transition offset and cap alpha by the
 * transition fade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;


namespace GameFinder
{
    public class AllReviewsScreen : GameScreen
    {
        /// <summary>
        /// Solid texture loaded from the "black" asset and stretched for the box fill, shadow and
        /// outline strips.
        /// </summary>
        private Texture2D blank;
        private ContentManager content;
        private GameData_XML gameData;
        /// <summary>
        /// Environment.TickCount taken at the end of LoadContent; Update ignores the gamepad until
        /// 500 ms after it.
        /// </summary>
        private int TimeSinceStart;
        /// <summary>
        /// Filled by GetHighscores in LoadContent; null slots and entries without ratings are
        /// skipped on every pass.
        /// </summary>
        private Highscore[] userRatings;
        private struct Review
        {
            public string owner;
            public string rating;
            public string time;
        }
        /// <summary>
        /// One entry per matching rating, in the order the highscore array and each entry's rating
        /// list yield them; Draw stacks them in this order.
        /// </summary>
        List<Review> reviews = new List<Review>();
        /// <summary>
        /// Chooses the left column: rater name when true, submission time when false.
        /// </summary>
        private bool ShowName = true;
        /// <summary>
        /// Previous update's gamepad state, compared so that X toggles once per press instead of on
        /// every frame it is held.
        /// </summary>
        private GamePadState prevGamePadState;
        /// <summary>
        /// Vertical offset of the first row from the box top, in pixels; Update changes and clamps
        /// it, and Draw adds it to every row.
        /// </summary>
        private int scrolly = 10;
        private int scrollyStart = 50;
        public AllReviewsScreen(GameData_XML gdxml)
        {
            gameData = gdxml;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            // The screen slides from 100 pixels above its rest position to zero over the
            // half-second transition; the draw helpers add TransitionCurrentPosition to every
            // position they draw.
            TransitionStartPosition = new Vector2(0f, -100f);
            TransitionEndPosition = Vector2.Zero;
            IsPopup = true;
        }
        public override void LoadContent()
        {
            // Reset so that opening the screen again starts at the top of the list.
            scrolly = scrollyStart;
            // The ContentManager is created only once, so UnloadContent can release the texture
            // and a later LoadContent reuses the same manager.
            if (content == null) content = new ContentManager(ScreenManager.Game.Services, "Content");
            blank = content.Load<Texture2D>("black");
            base.LoadContent();
            // Stamped after loading, so the 500 ms input delay in Update counts from when the
            // screen is ready rather than from construction.
            TimeSinceStart = Environment.TickCount;
            userRatings = new Highscore[1000000];
            HighscoreComponent.Global.GetHighscores(userRatings, "");
            foreach (Highscore hscore in userRatings)
            {
                // Duplicates are removed in place before filtering, so a rating repeated within
                // one entry produces a single row.
                if(hscore!=null && hscore.userRatings!=null)
                    HighscoreComponent.Global.RemoveDuplicatesFromUserRatings(ref hscore.userRatings);
            }
            // Freezes scrolling on any game description screen underneath while this popup reads
            // the right stick; UnloadContent reverses it.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameDescriptionScreen)
                {
                    GameDescriptionScreen b = (GameDescriptionScreen)screen as GameDescriptionScreen;
                    b.CanScroll = false;
                }
            }
            int i = 0;
            foreach (Highscore hscore in userRatings)
            {
                if (hscore != null && hscore.userRatings != null)
                {
                    foreach (UserRating r in hscore.userRatings)
                    {
                        // Ratings are matched to the game by exact string equality on the title.
                        if (r.gameTitle == gameData.Title)
                        {
                            string owner = string.Empty;
                            // Anonymous ratings show the fixed label instead of the gamer name.
                            if (r.IsAnonymous)
                            {
                                owner += "Anonymous:";
                            }
                            else
                            {
                                owner += hscore.Gamer;
                            }
                            string rating = string.Empty;
                            // The label comes from the ReviewRatings.Key entries whose value
                            // equals the rating number: an entry with key K and value 75 gives "K
                            // (75%)". With no match the string stays empty, and several matches
                            // are joined with no separator.
                            foreach (KeyValuePair<string,int> pp in ReviewRatings.Key)
                            {
                                if (pp.Value == r.Rating)
                                {
                                    rating += pp.Key + " (" + pp.Value.ToString() + "%)";
                                }
                            }
                            Review thing;
                            thing.owner = owner;
                            thing.rating = rating;
                            // Kept as text from ToString and shown in place of the owner when
                            // ShowName is off.
                            thing.time = r.timeSubmitted.ToString();
                            reviews.Add(thing);
                            i++;
                        }
                    }
                }
            }
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
            // Restores scrolling on the description screens frozen in LoadContent; content.Unload
            // has already run, so blank must not be drawn after this.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is GameDescriptionScreen)
                {
                    GameDescriptionScreen b = (GameDescriptionScreen)screen as GameDescriptionScreen;
                    b.CanScroll = true;
                }
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Input is read only 500 ms after LoadContent, so a button still held from opening the
            // screen does not close it at once.
            if (Environment.TickCount >= TimeSinceStart + 500)
            {
                // ControllingPlayer must be set, because .Value on an empty nullable throws.
                GamePadState gamepadState = GamePad.GetState(ControllingPlayer.Value);
                // Not edge-triggered: any of these buttons being down on an update closes the
                // screen.
                if (gamepadState.IsButtonDown(Buttons.B) || gamepadState.IsButtonDown(Buttons.A) || gamepadState.IsButtonDown(Buttons.Y))
                {
                    Exit();
                }
                if (gamepadState.IsButtonDown(Buttons.X) && prevGamePadState.IsButtonUp(Buttons.X))
                {
                    ShowName = !ShowName;
                }
                prevGamePadState = gamepadState;

                // Stick Y in -1..1 times 4 moves at most 4 pixels per update. The int cast
                // truncates, so tilts under 0.25 do nothing, and pushing up raises scrolly, which
                // moves the rows down.
                scrolly += (int)(gamepadState.ThumbSticks.Right.Y * 4);
                // With fewer than six reviews the offset is pinned to scrollyStart, so the stick
                // has no effect and the clamps below are skipped.
                if (reviews.Count < 6)
                {
                    scrolly = scrollyStart;
                    return;
                }
                // Upper bound: the first row can sit at most 250 pixels below the box top.
                if (scrolly > 250) scrolly = 250;
                // Lower limit grows with the list, keeping the last row in the box. For example,
                // 20 reviews at 30-pixel line spacing give -(600) + 200 = -400.
                if (scrolly < -(reviews.Count * ScreenManager.Font.LineSpacing) + 200) scrolly = -(reviews.Count * ScreenManager.Font.LineSpacing) + 200;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // NonPremultiplied blending matches the straight alpha that every Color here is built
            // with.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            Rectangle safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // The box is 600×400 and sits flush with the right and top edges of the title-safe
            // area.
            Rectangle drawRect = new Rectangle(safeRect.Right - 600, safeRect.Y, 600, 400);
            DrawOutlinedBox(spriteBatch, blank, drawRect, 2, 6, Color.CornflowerBlue, Color.Black);
            int i = 0;
            int r = 0;
            foreach (Review review in reviews)
            {
                int drawy = drawRect.Y + scrolly + i * 30;
                // Row r sits r font line spacings below the scrolled top; i is never advanced in
                // this loop, so the i * 30 term above contributes zero.
                drawy += ScreenManager.Font.LineSpacing * r;
                float alpha = 1f;
                // Fade bands: the upper edge is at safe top + 30 and the lower edge at safe top +
                // 300, and the edge nearer to the row decides which formula sets alpha.
                int above = 50;
                int aboveInt = safeRect.Y - 20 + above;
                int below = safeRect.Y + drawRect.Height - 50 - above;
                if (MathHelper.Distance(drawy, below) < MathHelper.Distance(drawy, aboveInt))
                {
                    // Example: a row at safe top + 325 gives 1 - 25/50 = 0.5; rows above the lower
                    // edge get values over 1, which are clamped below.
                    alpha = 1f - (float)((float)(drawy - below) / above);
                }
                else
                {
                    // Example: a row at safe top + 5 gives 1 - (30 - 5)/50 = 0.5, and one at safe
                    // top - 20 reaches 0.
                    alpha = 1f - (float)((float)(aboveInt - drawy) / above);
                }
                if (alpha < 0f) alpha = 0f;
                if (alpha > 1f) alpha = 1f;
                // Visibility is tested before DrawOutlinedString adds the transition offset, so
                // sliding does not change which rows are drawn.
                if (drawy > drawRect.Y && drawy < drawRect.Y + drawRect.Height)
                {
                    string write = review.owner;
                    // X swaps only the left column between owner and time; the rating column is
                    // always shown.
                    if (!ShowName)
                    {
                        write = review.time;
                    }
                    DrawOutlinedString(spriteBatch, ScreenManager.Font, write, new Vector2(drawRect.X + 5, drawy), Color.White, Color.Black, alpha);
                    DrawOutlinedString(spriteBatch, ScreenManager.Font, review.rating, new Vector2(drawRect.Right - 250, drawy), Color.White, Color.Black, alpha);
                }
                r++;
            }
            // The empty-list message sits at the box top, unaffected by scrolling, and fades only
            // with the transition.
            if (reviews.Count == 0)
            {
                DrawOutlinedString(spriteBatch, ScreenManager.Font, "<there are no reviews of this game yet>", new Vector2(drawRect.X + 5, drawRect.Y), Color.White, Color.Black);
            }
            // The prompts follow only the vertical part of the slide and sit just above the box's
            // bottom edge; the Back prompt is right-aligned using the measured width of a
            // space-padded "Back" string.
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[b] Back", new Vector2(drawRect.Right - ScreenManager.Font.MeasureString("      Back").X, drawRect.Bottom - ScreenManager.Font.LineSpacing - 4 + (int)TransitionCurrentPosition.Y), new Color(Color.White, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[x] Toggle Name/Time", new Vector2(drawRect.X + 4, drawRect.Bottom - ScreenManager.Font.LineSpacing - 4 + (int)TransitionCurrentPosition.Y), new Color(Color.White, GetAlpha(1f)));
            spriteBatch.End();
        }
        void Exit()
        {
            // Before ExitScreen, reloads ratings on any main menu screen and sets TimeSinceStart
            // to the current tick count on it and on any NXEScreen.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is MainGameMenuScreen)
                {
                    MainGameMenuScreen mgms = screen as MainGameMenuScreen;
                    mgms.LoadRatings();
                    mgms.TimeSinceStart = Environment.TickCount;
                }
                if (screen is NXEScreen)
                {
                    NXEScreen n = screen as NXEScreen;
                    n.TimeSinceStart = Environment.TickCount;
                }
            }
            ExitScreen();
        }
        /// <summary>
        /// Wrapped text paired with the extra height in pixels that its line breaks add.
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
        /// Wraps text into lines 
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            // Splits on single spaces and appends each word with a trailing space. Example with
            // limit 100, space width 5 and three 40-pixel words: the width goes 45, then 90, then
            // 90 + 40 reaches the limit, so a break is inserted and height grows by one
            // LineSpacing. One line reports height 0, and a first word as wide as the limit gets a
            // leading newline.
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
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    height += spriteFont.LineSpacing;
                }
            }
            return new StringH(sb.ToString(), height);
        }
        /// <summary>
        /// Draws a box with an outline and a shadow
        /// </summary>
        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            // The whole box, shadow included, slides with the transition offset.
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;
            //Draw the background color
            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            // Fill and outline are capped at 0.85 alpha and the shadow at 0.3; during a transition
            // the fade value can be lower still.
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));
            //Draw the shadow
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);
            //Draw the outline
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle((rectangle.X + rectangle.Width) - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, (rectangle.Y + rectangle.Height) - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }
        /// <summary>
        /// Draws an outlined string for clarity
        /// </summary>
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            // The dark copy is drawn first, one pixel down and right, so the main text lands on
            // top of it.
            position += TransitionCurrentPosition;
            Vector2 onepos = position;
            onepos.X += 1;onepos.Y += 1;
            spriteBatch.DrawString(font, text, onepos, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1f)));
        }
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor, float alpha)
        {
            position += TransitionCurrentPosition;
            Vector2 onepos = position;
            onepos.X += 1; onepos.Y += 1;
            // The shadow's alpha trails the row's by 0.25, so a row at 0.2 gets no shadow, since
            // GetAlpha floors negative results at 0.
            spriteBatch.DrawString(font, text, onepos, new Color(backColor, GetAlpha(alpha - 0.25f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(alpha)));
        }
        /// <summary>
        /// Allows for fading in and out with transistions
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            // TransitionAlpha is read on a 0–255 scale. Example: 128 gives about 0.5, so maxAlpha
            // 0.3 returns 0.3 and maxAlpha 1 returns about 0.5.
            float pp = TransitionAlpha / 255f;
            float alpha = pp;
            if (alpha > maxAlpha) alpha = maxAlpha;
            if (alpha < 0) alpha = 0;
            return alpha;
        }
    }
}
