/*
 * A popup screen where the controlling player picks a rating from ReviewRatings.Key with left and
 * right input, toggles anonymity and submits a review of one game. LoadContent copies and clears
 * the current button prompts, or in trial mode queues a purchase message box and removes the
 * screen. Update reads button edges after a half-second grace period, moves Selection, and eases
 * the drawn star value cRating toward a target derived from curRating. Draw sets curRating from
 * the highlighted entry, so the submitted rating is whatever the last frame showed. Submitting
 * appends a UserRating to the player's stored list, and Exit refreshes the underlying screens,
 * restores the prompts and closes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GameFinder {
    public class ReviewGameScreen : GameScreen {

        /// <summary>
        /// May be null; SubmitReview then takes the title from a MainGameMenuScreen, and Draw
        /// leaves out the "Review:" caption.
        /// </summary>
        GameData_XML gameData;

        Texture2D blank;
        ContentManager content;
        /// <summary>
        /// Set when the screen object is created; Update ignores buttons until 500 ms after this
        /// tick count.
        /// </summary>
        public int TimeSinceStart = Environment.TickCount;
        SpriteFont font;
        /// <summary>
        /// Index into ReviewRatings.Key that starts at the middle entry; with 5 entries, 5 / 2 = 2
        /// selects the third.
        /// </summary>
        int Selection = ReviewRatings.Key.Count / 2;
        GamePadState prevGamePadState;
        Texture2D gradient;
        /// <summary>
        /// Value of the highlighted entry, written by Draw and cast to a byte on submit.
        /// </summary>
        int curRating = 50;
        /// <summary>
        /// Star value actually drawn; Update moves it 2 per frame toward DestStarRating.
        /// </summary>
        int cRating = 50;
        bool showGame = false;

        /// <summary>
        /// Popup with half-second transitions that slides up from 100 pixels below its rest
        /// position; the draw helpers add TransitionCurrentPosition to every coordinate.
        /// </summary>
        public ReviewGameScreen(GameData_XML gd, bool sGame) {
            showGame = sGame;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5f);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5f);
            this.IsPopup = true;
            gameData = gd;
            TransitionStartPosition = new Vector2(0, 100);
            TransitionEndPosition = Vector2.Zero;
        }

        /// <summary>
        /// Copy of the prompts that were showing before this screen cleared them; Exit adds them
        /// back once.
        /// </summary>
        ButtonPromptsComponent.Button[] prevButtons;
        public override void LoadContent() {

            Sound.Play(SoundID.SelectGame);

            base.LoadContent();
            // Created once and reused if LoadContent runs again; UnloadContent unloads it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            blank = content.Load<Texture2D>("black");
            font = content.Load<SpriteFont>("LoadingFont");
            gradient = content.Load<Texture2D>("gradientbar1");

            // The copy must be taken before ReleasePrompts clears the list in the non-trial
            // branch, or Exit would have nothing to restore.
            prevButtons = new ButtonPromptsComponent.Button[ScreenManager.buttonComponent.buttonList.Count];
            ScreenManager.buttonComponent.buttonList.CopyTo(prevButtons);

            // In trial mode the screen flags itself for exit, queues a purchase message box and
            // removes itself without clearing the prompts.
            if (Guide.IsTrialMode) {
                ExitImmediately = true;

                MessageBoxScreen m = new MessageBoxScreen("You cannot review games in the trial.\nPurchase the full version to review games and share them!", "Purchase Full Version!", "Cancel");
                m.message += "\n\n";
                m.Accepted += delegate {
                    // When the Guide is already visible, the marketplace or sign-in request is
                    // only recorded in a flag that Update polls, since the Guide can't be shown
                    // over itself.
                    if (ControllingPlayer.Value.CanBuyGame()) {
                        if (!Guide.IsVisible)
                            Guide.ShowMarketplace(ControllingPlayer.Value);
                        else WaitingToShowMarketplace = true;
                    } else {
                        MessageBoxScreen m1 = new MessageBoxScreen("You cannot make purchases with this account!\nPlease sign in with an account you can buy stuff with!", "Sign In", "Cancel");
                        m1.message += "\n\n";
                        m1.Accepted += delegate {
                            if (!Guide.IsVisible)
                                Guide.ShowSignIn(1, false);
                            else 
                                WaitingToShowSignIn = true;
                        };
                        // Shown when the account can't buy; accepting opens a one-pane sign-in
                        // that isn't limited to online profiles.
                        ScreenManager.AddScreen(m1, new PlayerIndex?(ControllingPlayer.Value));
                    }
                };

                ScreenManager.AddScreen(m, ControllingPlayer);
                ScreenManager.RemoveScreen(this);
                return;
            } else {
                // Outside trial mode the shared prompts are cleared here; Exit puts back the copy
                // from prevButtons.
                ScreenManager.buttonComponent.ReleasePrompts();
            }            
        }


        /// <summary>
        /// Releases everything loaded through this screen's own content manager.
        /// </summary>
        public override void UnloadContent() {
            base.UnloadContent();
            content.Unload();
        }

        static EventHandler<PlayerIndexEventArgs> ac;
        /// <summary>
        /// Three outcomes: a sign-in box for guests and players not on LIVE, a purchase box in
        /// trial mode, otherwise storing the review. Update calls Exit right after this, so the
        /// screen closes even while those boxes are shown, except when the catch block clears
        /// doExit.
        /// </summary>
        private void SubmitReview(GameTime gameTime) {

            if (!ControllingPlayer.Value.IsSignedIntoLive() || ControllingPlayer.Value.IsGuest()) {
                MessageBoxScreen m = new MessageBoxScreen("You are not signed in with an account that can review games.\nPlease sign in with a non-guest, LIVE-enabled account.", "Sign In", "cancel");
                m.message += "\n\n";
                m.Accepted += delegate {
                    if (!Guide.IsVisible)
                        Guide.ShowSignIn(1, false);
                };
                m.Cancelled += delegate {
                    Exit();
                };

                ScreenManager.AddScreen(m, ControllingPlayer);
                return;
            } else if (Guide.IsTrialMode) {
                MessageBoxScreen m = new MessageBoxScreen("You cannot review games in the trial.\nPurchase the full version to review games and share them!", "Purchase Full Version!", "Cancel");
                m.message += "\n\n";
                m.Accepted += delegate {
                    if (ControllingPlayer.Value.CanBuyGame()) {
                        if (!Guide.IsVisible)
                            Guide.ShowMarketplace(ControllingPlayer.Value);
                        else WaitingToShowMarketplace = true;
                    } else {
                        MessageBoxScreen m1 = new MessageBoxScreen("You cannot make purchases with this account!\nPlease sign in with an account you can buy stuff with!", "Sign In", "Cancel");
                        m1.Accepted += delegate {
                            if (!Guide.IsVisible)
                                Guide.ShowSignIn(1, false);
                            else 
                                WaitingToShowSignIn = true;
                        };
                        ScreenManager.AddScreen(m1, new PlayerIndex?(ControllingPlayer.Value));
                    }
                };

                ScreenManager.AddScreen(m, ControllingPlayer);

            } else {
                try {
                    // One-slot array filled by GetHighscores for this player; if the slot stays
                    // null, the player has no stored list and a new one is started.
                    Highscore[] h = new Highscore[1] { null };
                    HighscoreComponent.Global.GetHighscores(h, ControllingPlayer.Value, "");

                    UserRating nGameRating;

                    nGameRating = new UserRating();

                    // Without gameData, every MainGameMenuScreen on the stack overwrites the
                    // title, so the last one found wins.
                    if (gameData != null) {
                        nGameRating.gameTitle = gameData.Title;
                    } else {
                        foreach (GameScreen s in ScreenManager.GetScreens()) {
                            if (s is MainGameMenuScreen) {
                                MainGameMenuScreen m = s as MainGameMenuScreen;
                                nGameRating.gameTitle = m.backupGameData.Title;
                            }
                        }
                    }

                    nGameRating.IsAnonymous = Anonymous;
                    // The rating is stored as a byte; the star mapping in Update handles the
                    // values 0, 25, 50, 75 and 100.
                    nGameRating.Rating = (byte)curRating;
                    nGameRating.timeSubmitted = DateTime.Now;

                    List<UserRating> actualRatingList;

                    // The new review is appended to the player's existing list, and the whole list
                    // is written back, so earlier reviews are kept.
                    if (h[0] != null) {
                        h[0].userRatings.Add(nGameRating);
                        actualRatingList = h[0].userRatings;
                    } else {
                        actualRatingList = new List<UserRating>();
                        actualRatingList.Add(nGameRating);
                    }


                    DateTime dt;
                    // Stores the full list under the player's name; the returned DateTime isn't
                    // used here. LoadGameRatings then refreshes the cached ratings.
                    HighscoreComponent.Global.SetNewScore(ControllingPlayer.Value, ControllingPlayer.Value.NameFromPlayer(), actualRatingList, out dt);

                    GameBox.LoadGameRatings();
                } catch {
                    doExit = false;

                    MessageBoxScreen m = new MessageBoxScreen("An error has occured! Please resubmit your review.", "Continue", "");
                    m.Accepted += delegate {
                        doExit = true;
                        Exit();
                    };

                    ScreenManager.AddScreen(m, ControllingPlayer);
                } 
            }
        }

        /// <summary>
        /// Gate for Exit; false only while the error box from SubmitReview is open.
        /// </summary>
        bool doExit = true;

        /// <summary>
        /// Reloads ratings, then resets TimeSinceStart to now on every menu, gameplay or NXE screen
        /// underneath, reloads the menu's ratings and rebuilds the NXE boxes before restoring the
        /// prompts and closing.
        /// </summary>
        void Exit() {
            if (doExit) {
                GameBox.LoadGameRatings();

                foreach (GameScreen s in ScreenManager.GetScreens()) {
                    if (s is MainGameMenuScreen) {
                        MainGameMenuScreen m = s as MainGameMenuScreen;
                        m.LoadRatings();
                        m.TimeSinceStart = Environment.TickCount;
                    }
                    if (s is GameplayScreen) {
                        GameplayScreen m = s as GameplayScreen;
                        m.TimeSinceStart = Environment.TickCount;
                    }
                    if (s is NXEScreen) {
                        NXEScreen m = s as NXEScreen;
                        m.TimeSinceStart = Environment.TickCount;
                        m.InitBoxes(true);
                    }
                }                

                // Guarded so the prompts are added only once, even if Exit runs again after the
                // error box is accepted.
                if (!havereplacedButtons) {
                    foreach (ButtonPromptsComponent.Button b in prevButtons) {
                        ScreenManager.buttonComponent.AddPrompt(b);
                    }
                }
                havereplacedButtons = true;

                ExitScreen();
            }
        }

        /// <summary>
        /// ExitImmediately is set in trial mode; the two Waiting flags hold Guide requests made
        /// while the Guide was visible.
        /// </summary>
        bool ExitImmediately;
        bool WaitingToShowMarketplace = false;
        bool WaitingToShowSignIn = false;
        bool havereplacedButtons = false;
        bool Anonymous = false;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {

            // ExitScreen is called on every frame while the flag is set; the rest of Update still
            // runs.
            if (ExitImmediately) {
                ExitScreen();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            GamePadState gamepadState = GamePad.GetState(ControllingPlayer.Value);

            // Deferred Guide requests are carried out on the first frame the Guide is no longer
            // visible.
            if (WaitingToShowSignIn && !Guide.IsVisible) {
                WaitingToShowSignIn = false;
                Guide.ShowSignIn(1, false);
            }
            if (WaitingToShowMarketplace && !Guide.IsVisible) {
                WaitingToShowMarketplace = false;
                Guide.ShowMarketplace(ControllingPlayer.Value);
            }

            // If it's the first half second, don't take in buttons. Avoids issues with instant submitting reviews, etc.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500) {
                // A press counts only on the frame the button goes down after being up on the
                // previous frame, so holding A submits once.
                if (gamepadState.IsButtonDown(Buttons.A) && prevGamePadState.IsButtonUp(Buttons.A)) {
                    SubmitReview(gameTime);
                    Exit();
                }
                if (gamepadState.IsButtonDown(Buttons.B) && prevGamePadState.IsButtonUp(Buttons.B)) {
                    Exit();
                }
                if (gamepadState.IsButtonDown(Buttons.X) && prevGamePadState.IsButtonUp(Buttons.X)) {
                    Anonymous = !Anonymous;
                }

                // A held direction repeats every 300 ms; e.g. held from tick 1000, Selection moves
                // at 1000, then at 1300 or later, because each step stores the current tick.
                int MenuSelectionRepeatDelay = 300;

                if ((gamepadState.IsButtonDown(Buttons.LeftThumbstickLeft) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) || Environment.TickCount >= TimeSinceLeft + MenuSelectionRepeatDelay))
                    || (gamepadState.IsButtonDown(Buttons.DPadLeft) && (prevGamePadState.IsButtonUp(Buttons.DPadLeft) || Environment.TickCount >= TimeSinceLeft + MenuSelectionRepeatDelay))) {
                    TimeSinceLeft = Environment.TickCount;
                    Selection--;
                }

                if ((gamepadState.IsButtonDown(Buttons.LeftThumbstickRight) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) || Environment.TickCount >= TimeSinceRight + MenuSelectionRepeatDelay))
                    || (gamepadState.IsButtonDown(Buttons.DPadRight) && (prevGamePadState.IsButtonUp(Buttons.DPadRight) || Environment.TickCount >= TimeSinceRight + MenuSelectionRepeatDelay))) {
                    TimeSinceRight = Environment.TickCount;
                    Selection++;
                }

                // Selection wraps around; with 5 entries, right from 4 gives 0 and left from 0
                // gives 4.
                if (Selection > ReviewRatings.Key.Count - 1)
                    Selection = 0;
                if (Selection < 0)
                    Selection = ReviewRatings.Key.Count - 1;
            }

            // Updated on every frame, including the grace period, so a button already held when
            // the screen opens isn't taken as a new press once input is accepted.
            prevGamePadState = gamepadState;

            // Each rating step maps to a star target one step higher: 0→20, 25→40, 50→60, 75→80,
            // 100→100. Other values pass through unchanged.
            DestStarRating = curRating;

            switch (DestStarRating) {
                default:
                    break;
                case 0:
                    DestStarRating = 20;
                    break;
                case 25:
                    DestStarRating = 40;
                    break;
                case 50:
                    DestStarRating = 60;
                    break;
                case 75:
                    DestStarRating = 80;
                    break;
                case 100:
                    DestStarRating = 100;
                    break;
            }


            // Steps of 2 from the even start of 50 land exactly on these even targets; e.g. 50 to
            // 60 takes five updates.
            if (cRating < DestStarRating)
                cRating += 2;
            if (cRating > DestStarRating)
                cRating -= 2;
        }

        int TimeSinceLeft = 0, TimeSinceRight = 0;

        int DestStarRating;

        /// <summary>
        /// Draws a 600×400 box centred in the title-safe area with the choices, animated stars,
        /// anonymity line, title and button prompts.
        /// </summary>
        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            Rectangle safe = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            Rectangle rect;


            showGame = false;

            if (showGame) {
                foreach (GameBox r in GameBox.CurrentGameBoxList) {
                    if (r.gameData.Title == gameData.Title) {
                        int size = 140;
                        rect = new Rectangle(safe.X, safe.Y, 400, size);

                        rect.Y = safe.Y;

                        DrawOutlinedBox(spriteBatch, blank, rect, 3, 6, Color.CornflowerBlue, Color.Wheat);

                        spriteBatch.Draw(r.Thumbnail, new Vector2(rect.X + 5, rect.Y + 5) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));

                        Color c = Color.White;
                        c = Color.Yellow;
                        StringH s = WrapText(r.gameData.Title, 320, ScreenManager.Font);
                        DrawOutlinedString(spriteBatch, ScreenManager.Font, s.str, new Vector2(rect.X + 80, rect.Y + 5), c, Color.Black);

                        int offset = 100;
                        offset = 80;

                        DrawOutlinedString(spriteBatch, ScreenManager.Font, "Rating: ", new Vector2(rect.X + 5, rect.Y + offset - 10), c, Color.Black);

                        int carpet = 100;

                        int rating = r.GlobalRating;



                        int xPosition = (int)(rect.Left + 100 + TransitionCurrentPosition.X);

                        StarRatingRenderComponent.DrawStarRating(ScreenManager.GraphicsDevice, spriteBatch, new Rectangle(xPosition, rect.Y + offset + 4 + (int)TransitionCurrentPosition.Y, carpet + 2, 40), rating, true, true, GetAlpha(1f));

                        DrawOutlinedString(spriteBatch, ScreenManager.Font, r.GlobalRating.ToString() + "% (" + r.GlobalNumberOfRatings.ToString() + ")", new Vector2(rect.X + 230, rect.Y + offset - 10), c, Color.Black);
                    }
                }
            }

            int x = safe.Center.X;
            int y = safe.Center.Y;

            int width = 600;
            int height = 400;

            // Top-left corner is the safe-area centre minus half the size, i.e. 300 left and 200
            // up.
            rect = new Rectangle(x - width / 2, y - height / 2, width, height);

            DrawOutlinedBox(spriteBatch, blank, rect, 2, 6, Color.CornflowerBlue, Color.White);

            int count = 0;

            Color clr = Color.White;
            int xOffset, yOffset = 0;

            // Choices are laid out left to right from 50 pixels inside the box at its vertical
            // middle; each next label starts 40 pixels after the previous label's measured width.
            xOffset = rect.Left + 50;
            yOffset = rect.Top + height / 2;

            foreach (KeyValuePair<string, int> kvp in ReviewRatings.Key) {
                clr = Color.White;
                // The only place curRating follows Selection, so the value submitted is the one
                // highlighted on the last drawn frame.
                if (count == Selection) {
                    clr = Color.Yellow;
                    DrawRectangle(spriteBatch, blank, 2, clr, xOffset - 5, yOffset - 5, font.MeasureString(kvp.Key).X + 10, font.MeasureString(kvp.Key).Y + 10);

                    curRating = kvp.Value;
                }

                DrawOutlinedString(spriteBatch, font, kvp.Key, new Vector2(xOffset, yOffset), clr, Color.Black);
                count++;
                xOffset += (int)(font.MeasureString(kvp.Key).X + 40);
            }

            int RatingOneWidth = 80;

            int GlobalRatingBarWidth = 500;
            int fullWidth = cRating * 5;
            if (fullWidth < 2)
                fullWidth = 2;

            // Stars are drawn 250 wide and 40 high, starting 51 pixels inside the left edge (300 −
            // 250 + 1) and 84 pixels below the top, with cRating as the value.
            StarRatingRenderComponent.DrawStarRating(ScreenManager.GraphicsDevice, spriteBatch, new Rectangle(rect.Left + rect.Width / 2 - GlobalRatingBarWidth / 2 + 1 + (int)TransitionCurrentPosition.X, rect.Y + RatingOneWidth + 4 + (int)TransitionCurrentPosition.Y, GlobalRatingBarWidth / 2, 40), cRating, true, true, GetAlpha(1f));

            // bool.ToString renders "True" or "False", followed by the explanatory text from
            // GetAnonymousStatus.
            string str = "Anonymous: " + Anonymous.ToString() + "  " + GetAnonymousStatus();
            DrawOutlinedString(spriteBatch, font, str, new Vector2(rect.Center.X - font.MeasureString(str).X / 2, rect.Center.Y + 50), Color.White, Color.Black);

            if (gameData != null) {
                DrawOutlinedString(spriteBatch, font, "Review: " + gameData.Title, new Vector2(rect.X + 3f, rect.Y + 3f), Color.White, Color.Black);
            }

            // Each prompt is drawn first in black one pixel down and right, then in white at the
            // real spot, which gives a drop shadow. The Cancel prompt is placed from the right
            // edge using the measured width of the padded word.
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[a]Submit Review", new Vector2(rect.Left + 4, rect.Bottom - 34) + TransitionCurrentPosition, new Color(Color.Black, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[x]Toggly Anonyminity", new Vector2(rect.Left + 4, rect.Bottom - 64) + TransitionCurrentPosition, new Color(Color.Black, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[b]Cancel", new Vector2((float)rect.Right - font.MeasureString("   Cancel").X - 14f, (float)(rect.Bottom - 34)) + TransitionCurrentPosition, new Color(Color.Black, GetAlpha(1f)));

            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[a]Submit Review", new Vector2(rect.Left + 3, rect.Bottom - 35) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[x]Toggly Anonyminity", new Vector2(rect.Left + 3, rect.Bottom - 65) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[b]Cancel", new Vector2((float)rect.Right - font.MeasureString("   Cancel").X - 15f, (float)(rect.Bottom - 35)) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));

            spriteBatch.End();
        }

        Color GetBarColor(int rating) {
            Color start = Color.Red;
            Color end = Color.Yellow;
            if (rating >= 50) {
                start = Color.Yellow;
                end = Color.Green;
            }

            start = Color.Red;
            end = Color.Green;

            return Color.Lerp(start, end, (((float)rating) * 0.01f));
        }
        void DrawGradientBar(SpriteBatch spriteBatch, Texture2D blank, Rectangle fullRect, Rectangle filledRect, params Color[] Colors) {
            // Multi-gradient bar effects
            int[] locations = new int[Colors.Length];
            for (int i = 0; i < locations.Length; i++) {
                locations[i] = (fullRect.Width / (Colors.Length)) * i;
            }
            // End multi-gradient bar effects

            for (int x = 0; x < filledRect.Width; x++) {

                Color slideOne = Color.White;

                Color slideStart = Color.Black;
                Color slideEnd = Color.White;



                // Multi-gradient bar effects
                float movingStart = 0;

                for (int i = 0; i < locations.Length; i++) {
                    if (x >= locations[i]) {
                        if (i + 1 > locations.Length - 1)
                            break;
                        slideStart = Colors[i];
                        slideEnd = Colors[i + 1];
                        movingStart = x;
                    }
                }
                // End multi-gradient bar effects                    

                slideOne = Color.Lerp(slideStart, slideEnd, ((float)(movingStart / fullRect.Width)));

                spriteBatch.Draw(blank, new Rectangle((filledRect).X + x, (filledRect).Y, 1, (filledRect).Height), slideOne);
            }
        }

        /// <summary>
        /// Returns the sentence shown after the anonymity flag, depending on Anonymous.
        /// </summary>
        string GetAnonymousStatus() {
            string str = string.Empty;
            if (Anonymous) {
                str = "(GamerTag will not show up)";
            } else {
                str = "(GamerTag will show up)";
            }

            return str;
        }

        /// <summary>
        /// A wrapped string paired with the extra height its line breaks add.
        /// </summary>
        class StringH {
            public string str;
            public int height;
            public StringH(string st, int h) {
                str = st;
                height = h;
            }
        }

        /// <summary>
        /// Greedy word wrap on single spaces: a word stays on the line while the width so far plus
        /// the word is under maxLineWidth, otherwise it starts a new line. E.g. with max 320, a
        /// line at 300 and a 30-wide word gives 330, which is not under 320, so the word moves
        /// down. Every word keeps a trailing space. The height counts only added breaks, so one
        /// line yields 0, and a first word as wide as the limit still gets a leading newline.
        /// </summary>
        StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont) {
            string[] words = text.Split(' ');

            StringBuilder lines = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;

            int heighttotal = 0;

            foreach (string word in words) {
                Vector2 size = spriteFont.MeasureString(word);

                if (lineWidth + size.X < maxLineWidth) {
                    lines.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else {
                    lines.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    heighttotal += spriteFont.LineSpacing;
                }
            }

            return new StringH(lines.ToString(), heighttotal);
        }

        /// <summary>
        /// Draws, in order, a shadow offset by ShadowSize at up to 0.3 alpha, the background, then
        /// four outline strips that lie inside the rectangle. Everything is shifted by the
        /// transition offset, and the fill and outline alpha are capped at 0.85.
        /// </summary>
        void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor) {
            rectangle.X = rectangle.X + (int)TransitionCurrentPosition.X;
            rectangle.Y = rectangle.Y + (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);                            // left
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);  // right
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);                                 // top
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor); // bottom
        }
        /// <summary>
        /// Draws the text twice: a 1-pixel down-right copy in backColor at up to 0.75 alpha, then
        /// the text itself at the fading alpha.
        /// </summary>
        void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor) {
            position += TransitionCurrentPosition;

            Vector2 shadowPosition = position;
            shadowPosition.X += 1;
            shadowPosition.Y += 1;

            spriteBatch.DrawString(font, text, shadowPosition, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1f)));
        }

        /// <summary>
        /// TransitionAlpha divided by 255, clamped to the range 0 to maxAlpha; e.g. 255 gives 1,
        /// capped to 0.85 for a maxAlpha of 0.85, while 128 gives about 0.50, which is under the
        /// cap.
        /// </summary>
        float GetAlpha(float maxAlpha) {
            float alpha = (TransitionAlpha / 255f);

            float temp = alpha;
            if (temp > maxAlpha)
                temp = maxAlpha;
            if (temp < 0)
                temp = 0;

            return temp;
        }

        /// <summary>
        /// Outline only: four strips of the given thickness inside the bounds, with coordinates
        /// truncated to whole pixels. The colour's own A byte is passed as maxAlpha, so for an
        /// opaque colour (A = 255) the cap never applies and only the transition fade limits it.
        /// </summary>
        void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height) {

            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;

            spriteBatch.Draw(blank, new Rectangle((int)x, (int)y, (int)width, thickness), new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, new Rectangle((int)x, (int)y, thickness, (int)height), new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height), new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, new Rectangle((int)x, (int)(y + height - thickness), (int)width, thickness), new Color(c, GetAlpha(c.A)));
        }
    }
}
