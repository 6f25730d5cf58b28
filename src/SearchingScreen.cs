/*
 * A popup screen that runs a game search after a short delay and reports the result. For the first
 * second, Update only watches the clock while Draw shows "Searching..." with a growing row of
 * dots. After that, Update runs the search once and sets the message. If there are no matches, it
 * puts the previous game list back and rebuilds the racks from it. Once the search has run,
 * pressing A or B resets the timers on the screens below and closes this popup. A successful
 * search also closes the sort screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;

namespace GameFinder {
    class SearchingScreen : GameScreen {
        class StringH {
            public string str;
            public int height;
            public StringH(string st, int h) {
                str = st;
                height = h;
            }
        }

        ContentManager content;
        Texture2D blank;

        /// <summary>
        /// Delay before the search runs, compared in milliseconds against Environment.TickCount.
        /// </summary>
        TimeSpan TimeToWait = TimeSpan.FromSeconds(1.0);
        /// <summary>
        /// A raw Environment.TickCount reading taken in LoadContent, not a duration.
        /// </summary>
        int TimeSinceStart;
        bool isDone;
        string DoneText = "";

        /// <summary>
        /// Makes sure the search runs only once, even though isDone stays true on every later
        /// frame.
        /// </summary>
        bool HaveSearched;
        /// <summary>
        /// The game list as it was before the search, kept so an empty result can be undone.
        /// </summary>
        List<GameBox> PrevCurrentData;
        bool Successful;

        /// <summary>
        /// Grows by one dot every 100 ms up to ten dots, then starts again from empty.
        /// </summary>
        string waitText = "";
        int TimeSinceWaitUpdate;

        /// <summary>
        /// Stays at 0 until the search is done, so the prompt is drawn but cannot be seen before
        /// then.
        /// </summary>
        float buttonPromptAlpha = 0.0f;

        public SearchingScreen() {
            this.IsPopup = true;

            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            

        }
        public override void LoadContent() {
            base.LoadContent();

            if (content == null) {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            blank = content.Load<Texture2D>("blank");

            // The one-second wait is counted from content load, not from construction.
            TimeSinceStart = Environment.TickCount;
        }

        public override void UnloadContent() {
            base.UnloadContent();
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Example: if TickCount was 5000 at load, isDone becomes true on the first Update
            // where TickCount is at least 6000.
            if (Environment.TickCount >= TimeSinceStart + TimeToWait.TotalMilliseconds) {
                isDone = true;
            }

            if (isDone && !HaveSearched) {
                HaveSearched = true;
                // Saved before the search call so the old list can be put back if nothing matches.
                PrevCurrentData = GameBox.CurrentGameBoxList;
                
                GameBoxHolderForSortData.SendToGameBoxAndSearch();
                
                if (GameBox.CurrentGameBoxList.Count > 0) {
                    DoneText = "Found " + GameBox.CurrentGameBoxList.Count.ToString() + " matches!";
                    Successful = true;
                } else {
                    Successful = false;
                    DoneText = "No matches found!";
                    // With no matches, the previous list is restored and the racks are cleared and
                    // refilled from it, so the shelves show the same games as before the search.
                    GameBox.CurrentGameBoxList = PrevCurrentData;
                    Bookcase.ResetRacks();
                    Bookcase.FillRacks(GameBox.CurrentGameBoxList);
                }
            }
            if (IsActive) {
                GamePadState state = GamePad.GetState(ControllingPlayer.Value);

                // Button presses are ignored until the search has run, so the popup cannot be
                // closed while it is still searching.
                if (HaveSearched) {
                    if (state.IsButtonDown(Buttons.A) || state.IsButtonDown(Buttons.B) ) {
                        // Each screen of these types has its TimeSinceStart reset to now.
                        // NXEScreen also gets IsDetail restored from prevIsDetail.
                        foreach (GameScreen screen in this.ScreenManager.GetScreens()) {
                            if (screen is MainGameMenuScreen) {
                                MainGameMenuScreen temp = screen as MainGameMenuScreen;
                                temp.TimeSinceStart = Environment.TickCount;
                            }

                            if (screen is GameplayScreen) {
                                GameplayScreen temp = screen as GameplayScreen;
                                temp.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is ReviewGameScreen) {
                                ReviewGameScreen temp = screen as ReviewGameScreen;
                                temp.TimeSinceStart = Environment.TickCount;
                            }

                            if (screen is SortGamesScreen) {
                                SortGamesScreen temp = screen as SortGamesScreen;
                                temp.TimeSinceStart = Environment.TickCount;

                            }

                            if (screen is NXEScreen) {
                                NXEScreen temp = screen as NXEScreen;

                                temp.IsDetail = temp.prevIsDetail;
                                temp.TimeSinceStart = Environment.TickCount;
                            }
                        }

                        // Only a successful search closes the sort screen as well. After a failed
                        // search that screen stays open so the user can change the criteria.
                        if (Successful) {
                            foreach (GameScreen screen in this.ScreenManager.GetScreens()) {
                                if (screen is SortGamesScreen) {
                                    screen.ExitScreen();
                                }
                            }
                        }
                        ExitScreen();

                    }
                }
            }
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // The box is centred in the title-safe area. Example: a centre of (640,360) puts the
            // 400x250 box's top-left corner at (440,235).
            int boxWidth = 400;
            int boxHeight = 250;

            Rectangle textBoxRectangle = new Rectangle(titleSafeArea.Center.X - boxWidth / 2, titleSafeArea.Center.Y - boxHeight / 2, boxWidth, boxHeight);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawOutlinedBox(spriteBatch, blank, textBoxRectangle, 3, 6,Color.CornflowerBlue, Color.White);

            string closingMessage = "Searching...";
            if (isDone) {
                closingMessage = DoneText;
            }


            DrawOutlinedString(spriteBatch, ScreenManager.Font, closingMessage, new Vector2(titleSafeArea.Center.X - ScreenManager.Font.MeasureString(closingMessage).X / 2, textBoxRectangle.Top + 20), Color.White, Color.Black);


            if (!isDone) {
                // The dots advance only from Draw, at most once per 100 ms. They freeze when the
                // search finishes but are still drawn.
                if (Environment.TickCount > TimeSinceWaitUpdate + 100) {
                    TimeSinceWaitUpdate = Environment.TickCount;

                    if (waitText.Length < 10) {
                        waitText += ".";
                    } else {
                        waitText = "";
                    }
                }
            }
            DrawOutlinedString(spriteBatch, ScreenManager.Font, waitText, new Vector2(titleSafeArea.Center.X - ScreenManager.Font.MeasureString(waitText).X / 2, textBoxRectangle.Top + 60), Color.White, Color.Black);

            if (isDone) {
                // The prompt fades in by 0.02 per Draw, reaching full opacity after 50 frames. It
                // is also capped by the transition alpha, so it fades out together with the
                // screen.
                buttonPromptAlpha += 0.02f;
                if (buttonPromptAlpha > 1.0f) {
                    buttonPromptAlpha = 1.0f;
                }

                if (buttonPromptAlpha > TransitionAlpha / 255f) {
                    buttonPromptAlpha = TransitionAlpha / 255f;
                }
            }
            // Centred using the width of " Continue" rather than the width of the string that is
            // passed in.
            ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[a]Continue", new Vector2(titleSafeArea.Center.X - ScreenManager.Font.MeasureString(" Continue").X / 2, textBoxRectangle.Bottom - 60), new Color(Color.White, buttonPromptAlpha));

            spriteBatch.End();
        }

        /// <summary>
        /// Splits the text on spaces and adds words greedily to the current line. When a word would
        /// reach maxLineWidth, it starts a new line. Example: with a width of 100, words 40 wide
        /// and a space 10 wide, the line widths go 0, then 50, then 100. The third word fails the
        /// check 100+40&lt;100 and starts a new line. The height counts only the line breaks added,
        /// so text on one line returns 0. If the first word alone is too wide, the result begins
        /// with "\n".
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont) {
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;

            int rHeight = 0;

            foreach (string word in words) {
                Vector2 size = spriteFont.MeasureString(word);

                if (lineWidth + size.X < maxLineWidth) {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                } else {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    rHeight += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), rHeight);

        }

        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor) {
            // The box moves with the screen's transition offset, so it slides in and out together
            // with the text.
            rectangle.X = rectangle.X + (int)TransitionCurrentPosition.X;
            rectangle.Y = rectangle.Y + (int)TransitionCurrentPosition.Y;

            // The background and outline are capped at 0.85 alpha, so the box is never fully
            // opaque.
            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            // The drop shadow is drawn first, offset down and right by ShadowSize, so the box
            // covers all but its edge.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));

            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);

            //Left
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);

            //Right
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);

            //Top
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);

            //Bottom
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);



        }

        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor) {
            // The transition offset is applied here, so callers pass screen positions that do not
            // include it.
            position += TransitionCurrentPosition;

            Vector2 bgPos = position;
            bgPos.X += 1;
            bgPos.Y += 1;

            // A dark copy one pixel down and to the right is drawn first, so the main text sits
            // over it as a shadow.
            spriteBatch.DrawString(font, text, bgPos, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1.0f)));
        }

        /// <summary>
        /// Converts TransitionAlpha from the 0–255 scale to 0–1, then clamps it to the range [0,
        /// maxAlpha]. Example: a TransitionAlpha of 102 with a cap of 0.85 gives 0.4, and 255 gives
        /// 0.85.
        /// </summary>
        private float GetAlpha(float maxAlpha) {
            float alpha = TransitionAlpha / 255f;

            if (alpha > maxAlpha) {
                alpha = maxAlpha;
            }

            if (alpha < 0) {
                alpha = 0;
            }

            return alpha;
        }

        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height) {
            // The offset is truncated to whole pixels before it is added, and the sums are
            // truncated again when the rectangles are built.
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;


            Rectangle topline = new Rectangle((int)x, (int)y, (int)width, thickness);
            Rectangle leftline = new Rectangle((int)x, (int)y, thickness, (int)height);
            Rectangle rightline = new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height);
            Rectangle bottomline = new Rectangle((int)x, (int)(y + height - thickness), (int)width, thickness);

            // c.A, a value from 0 to 255, is passed as the cap. For any nonzero A the alpha is
            // therefore simply TransitionAlpha/255, and for A of 0 it is 0.
            spriteBatch.Draw(blank, topline, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, leftline, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, rightline, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, bottomline, new Color(c, GetAlpha(c.A)));
        }

    }
}
