/*
 * Shows a scrolling list of game boxes from GameBox.CurrentGameBoxList, driven by the gamepad,
 * next to a detail pop-up, and keeps that pop-up showing whichever box sits nearest the focus
 * line. LoadContent builds the GameDescriptionScreen, selects the game passed in and sizes the
 * ScrollBar. Each active Update turns triggers, thumbstick and D-pad into scroll-bar movement,
 * reads scrolly back from the bar and picks the closest box, then pushes that box's data and lock
 * flag into the description screen. Draw renders only the rows near the title-safe area, shifted
 * by ScrollYDestOffset, and fades the control hints with the screen's active state. Shoulder and
 * face buttons open sorting, review and other screens, while B or Start unpauses the gameplay
 * screen and closes both screens.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace GameFinder
{
    /// <summary>
    /// Update writes the shared state (selection index, pixel scroll and current gameData) on each
    /// active frame; Draw reads it and restores scrolly after shifting it temporarily.
    /// </summary>
    public class MainGameMenuScreen : GameScreen
    {
        /// <summary>
        /// Game shown in the description screen. It starts as the constructor argument, which the
        /// null checks in LoadContent and Update allow to be null, and each active frame replaces
        /// it with the selected box's data.
        /// </summary>
        GameData_XML gameData;

        /// <summary>
        /// Index into GameBox.CurrentGameBoxList of the highlighted row; it stays 0 when
        /// LoadContent finds no box with the passed game's title.
        /// </summary>
        int MenuSelection = 0;
        GamePadState prevGamePadState = new GamePadState();
        ContentManager content;
        Texture2D blank;
        Rectangle safeRect;
        public int TimeSinceStart;
        /// <summary>
        /// Pixel scroll of the list, copied from scrollBar.Offset; row n sits at safeRect.Y + n *
        /// (BoxHeight + gap) - scrolly.
        /// </summary>
        int scrolly = 0;

        /// <summary>
        /// Row pitch is BoxHeight + gap = 145 pixels, and every layout and scroll formula in the
        /// class uses that sum.
        /// </summary>
        int BoxHeight = 120;
        int gap = 25;

        GameDescriptionScreen gameDescriptionScreen;

        Texture2D gradient;
        SpriteFont font;
        ScrollBar scrollBar;
        bool ControlWithScroller = true;

        /// <summary>
        /// Extra downward shift that Draw applies to every row, set in LoadContent to the safe
        /// area's center Y minus half a box, so the row Update picks against the top edge is drawn
        /// lower on screen.
        /// </summary>
        int ScrollYDestOffset = 0;

        /// <summary>
        /// Icons for the Speed and Sort hints drawn at the end of Draw.
        /// </summary>
        Texture2D RTtexture;
        Texture2D LTtexture;
        Texture2D RBtexture;

        public MainGameMenuScreen(GameData_XML gdxml)
        {
            this.gameData = gdxml;
            // Slides in from 200 pixels to the left over half a second and leaves over the same
            // time.
            TransitionOnTime = TimeSpan            .FromSeconds(.5f);
            TransitionOffTime = TimeSpan.FromSeconds(.5f);
            TransitionStartPosition = new Vector2(-200, 0);
            TransitionEndPosition = Vector2.Zero;
            IsPopup = true;
        }

        /// <summary>
        /// Lock flag of the current game; a locked game shows "Locked" instead of title and rating,
        /// and X does nothing for it.
        /// </summary>
        bool gameDataLocked = false;
        /// <summary>
        /// Data of the box at MenuSelection, refreshed on every Update, including frames where
        /// input is not read.
        /// </summary>
        public GameData_XML backupGameData;


        public override void LoadContent()
        {
            Sound.Play(SoundID.SwitchMenus);
            if (content == null)
            {
                // Created once and reused if LoadContent runs again; the same manager is also
                // handed to NXEScreen, and UnloadContent unloads it.
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            RTtexture = content.Load<Texture2D>("xboxControllerRightTrigger");
            LTtexture = content.Load<Texture2D>("xboxControllerLeftTrigger");
            RBtexture = content.Load<Texture2D>("xboxControllerRightShoulder");

            blank = content.Load<Texture2D>("black");
            safeRect = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // For a safe area 576 tall starting at Y 72, Center.Y is 360 and the offset is 360 -
            // 60 = 300.
            ScrollYDestOffset = safeRect.Center.Y - BoxHeight / 2;

            if (gameData != null)
            {
                // First pass finds the passed game's lock flag, which must be known before the
                // description screen is constructed below.
                int index = 0;
                int startMiddle = 2;
                foreach (GameBox gb in GameBox.CurrentGameBoxList)
                {
                    if (gb.gameData.Title == gameData.Title)
                    {
                        gameDataLocked = gb.Locked;
                        scrolly += (index - startMiddle) * (BoxHeight + gap);
                    }
                    index++;
                }
            }


            gradient = content.Load<Texture2D>("gradientbar1");
            font = content.Load<SpriteFont>("DescFont");
            base.LoadContent();

            // Added disabled; this screen then keeps writing its gameData and gameDataLocked
            // fields instead of the description screen reading input itself.
            gameDescriptionScreen = new GameDescriptionScreen(gameData, gameDataLocked);
            this.ScreenManager.AddScreen(gameDescriptionScreen, ControllingPlayer);
            gameDescriptionScreen.Enabled = false;

            // Drops the prompts registered by earlier screens before adding this screen's own set.
            this.ScreenManager.buttonComponent.ReleasePrompts(true);
            CreateButtonPrompts();

            // Second pass selects the first box whose title matches the passed game.
            if (gameData != null)
            {
                int index = 0;

                foreach (GameBox gb in GameBox.CurrentGameBoxList)
                {
                    if (gb.gameData.Title == gameData.Title)
                    {
                        gameDataLocked = gb.Locked;

                        MenuSelection = index;
                        break;
                    }
                    index++;
                }
            }

            LoadRatings();

            // Content height leaves room for five extra rows past the last game; 10 games give 15
            // * 145 = 2175 pixels.
            int height = (GameBox.CurrentGameBoxList.Count+5) * (BoxHeight + gap);
            scrollBar = new ScrollBar(new Rectangle(safeRect.X, safeRect.Y, 15, safeRect.Height), height, blank);
            scrollBar.Color_Background = Color.Gray;
            // The bar starts on the selected game, as Update takes the scroll from it.
            scrollBar.Scroll(MenuSelection * (BoxHeight + gap) * (float)scrollBar.ScrollBarMaxPos / (height - safeRect.Height));
            scrolly = scrollBar.Offset;
            // Recorded so the first Update does not treat the initial list as a changed one and
            // reset the scroll.
            prevNumGames = GameBox.CurrentGameBoxList.Count;

            // Update ignores pad input until 500 ms past this tick count.
            TimeSinceStart = Environment.TickCount;
        }

        /// <summary>
        /// Registers six prompts. Move, Review and Back stack 120, 80 and 40 pixels above the safe
        /// area's bottom, 440 pixels in from its left edge; the other three go to the bottom-right
        /// slot.
        /// </summary>
        private void CreateButtonPrompts()
        {
            int x, y;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Rectangle titleSafeArea = viewport.TitleSafeArea;
            x = titleSafeArea.Left + 440;
            y = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Bottom;
            this.ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move", new Vector2(40, 40), ScreenManager.Font, new Vector2(x, y - 120));
            this.ScreenManager.buttonComponent.AddPrompt("a", "Review", new Vector2(40, 40), ScreenManager.Font, new Vector2(x, y - 80));
            this.ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40, 40), ScreenManager.Font, new Vector2(x, y - 40));
            this.ScreenManager.buttonComponent.AddPrompt("rightthumbstick", "Scroll Description", new Vector2(40, 40), ScreenManager.Font,
                ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
            this.ScreenManager.buttonComponent.AddPrompt("x", "Tell a Friend", new Vector2(40, 40), ScreenManager.Font,
                ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
            this.ScreenManager.buttonComponent.AddPrompt("y", "All Reviews", new Vector2(40, 40), ScreenManager.Font,
                ButtonPromptsComponent.ButtonPromptPosition.BottomRight);

        }

        #region Create/Load Object Methods

        /// <summary>
        /// Builds one UserRating per listed box; the (byte) cast keeps only the low eight bits in
        /// an unchecked context, so a rating above 255 would wrap.
        /// </summary>
        private List<UserRating> CreateListOfUserRatings()
        {
            List<UserRating> ur_xmllist = new List<UserRating>();
            UserRating ur;
            foreach (GameBox gb in GameBox.CurrentGameBoxList)
            {
                ur = new UserRating();
                ur.gameTitle = gb.gameData.Title;
                ur.Rating = (byte)gb.YourRating;
                ur_xmllist.Add(ur);
            }
            return ur_xmllist;
        }

        #endregion

        public void LoadRatings()
        {
            GameBox.LoadGameRatings();
        }
        #region Unload Content


        /// <summary>
        /// Frees this screen's content and prompts, then has each GameplayScreen re-register its
        /// own prompts so the screen underneath shows its controls again.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
            this.ScreenManager.buttonComponent.ReleasePrompts(true);

            foreach (GameScreen screen in this.ScreenManager.GetScreens())
            {
                if (screen is GameplayScreen)
                {
                    GameplayScreen gameplayScreen = screen as GameplayScreen;
                    gameplayScreen.CreateButtonPrompts();
                }
            }
        }

        #endregion

        #region Update Method


        int prevNumGames = 0;
        bool moveFlag = false;
        int prevGameSelection = -1;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Restores this screen's prompts if another screen cleared them, but only while
            // exactly three screens are open and this one is not closing.
            if (IsExiting == false && this.ScreenManager.buttonComponent.buttonList.Count == 0 && this.ScreenManager.GetScreens().Length == 3)
            {
                CreateButtonPrompts();
            }

            // Because prevGameSelection starts at -1, the first Update always plays the move sound
            // and resets the description scroll.
            if (MenuSelection != prevGameSelection)
            {                
                Sound.Play(SoundID.MoveSelection);
                prevGameSelection = MenuSelection;

                gameDescriptionScreen.ResetScrolly();
            }

            // When sorting or filtering changes the game count, the content height is recomputed
            // and the bar is scrolled back by its own position, which returns it to the top.
            if (GameBox.CurrentGameBoxList.Count != prevNumGames)
            {
                    int height = (GameBox.CurrentGameBoxList.Count + 5) * (BoxHeight + gap);
                    scrollBar.HeightOfContent = height;
                    scrollBar.Scroll(-scrollBar.ScrollBarPosition);
                    scrolly = 0;
            }

            prevNumGames = GameBox.CurrentGameBoxList.Count;


            // Runs before the input block, so backupGameData holds the selection made on the
            // previous active frame.
            int ind = 0;
            foreach (GameBox gb in GameBox.CurrentGameBoxList)
            {
                if (ind == MenuSelection)
                {
                    backupGameData = gb.gameData;
                }
                ind++;
            }
            
            // Input is read only while this screen is active and at least 500 ms after
            // LoadContent.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500)
            {
                GamePadState gamePadState = GamePad.GetState(ControllingPlayer.Value);

                // Shoulder, Y, A and X fire only on the press edge against prevGamePadState, while
                // Start and B below act on every frame they are held.
                if (gamePadState.IsButtonDown(Buttons.LeftShoulder) && prevGamePadState.IsButtonUp(Buttons.LeftShoulder))
                {
                    this.ScreenManager.AddScreen(new NXEScreen(content), ControllingPlayer);
                }
                
                if (gamePadState.IsButtonDown(Buttons.RightShoulder) && prevGamePadState.IsButtonUp(Buttons.RightShoulder))
                {
                    this.ScreenManager.AddScreen(new SortGamesScreen(), ControllingPlayer);
                }

                // Unpauses the first GameplayScreen found, then closes the description screen and
                // this one together.
                if (gamePadState.IsButtonDown(Buttons.Start) || gamePadState.IsButtonDown(Buttons.B))
                {
                    foreach (GameScreen screen in this.ScreenManager.GetScreens())
                    {
                        if (screen is GameplayScreen)
                        {
                            GameplayScreen gpScreen = screen as GameplayScreen;
                            gpScreen.IsPaused = false;
                            break;
                        }
                    }
                    gameDescriptionScreen.Enabled = false;
                    gameDescriptionScreen.ExitScreen();
                    ExitScreen();
                }

                if (gamePadState.IsButtonDown(Buttons.Y) && prevGamePadState.IsButtonUp(Buttons.Y) && gameData != null)
                {
                    this.ScreenManager.AddScreen(new AllReviewsScreen(gameData), ControllingPlayer);
                }

                if (gamePadState.IsButtonDown(Buttons.A) && prevGamePadState.IsButtonUp(Buttons.A))
                {
                    this.ScreenManager.AddScreen(new ReviewGameScreen(gameData, false), ControllingPlayer);
                }

                if (gamePadState.IsButtonDown(Buttons.X) && prevGamePadState.IsButtonUp(Buttons.X) && !gameDataLocked &&
                    gameData != null)
                {
                    // The message includes the game's title and its Price value.
                    TellAFriend.BeginPrompt(ControllingPlayer.Value, "Check out " + gameData.Title + "! It's available on the Indie Games channel for " + gameData.Price + " points!");
                }

                // The speed multiplier starts at 1: a fully pulled right trigger adds 10, a fully
                // pulled left trigger adds 50, and both together give 61.
                float scrollSpeed = 1;
                if (gamePadState.Triggers.Right > .05f)
                {
                    scrollSpeed += gamePadState.Triggers.Right * 10;
                }

                if (gamePadState.Triggers.Left > .05f)
                {
                    scrollSpeed += gamePadState.Triggers.Left * 50;
                }

                float totalScroll = 0;

                // Stick up gives positive Y. With the left trigger fully down, a full push gives 1
                // * 0.1 * 51 = 5.1 per frame, and a held D-pad adds the same step again.
                totalScroll += gamePadState.ThumbSticks.Left.Y * .1f * scrollSpeed;
                if (gamePadState.IsButtonDown(Buttons.DPadUp))
                {
                    totalScroll += (.1f * scrollSpeed);
                }
                else if (gamePadState.IsButtonDown(Buttons.DPadDown))
                {
                    totalScroll -= (.1f * scrollSpeed);
                }

                // Ratio of all games to games currently listed. With 100 games and 25 shown it is
                // 4, so each scroll step is multiplied by 4.
                float DifferenceRatio = GameBox.GameBoxList.Count / (float)GameBox.CurrentGameBoxList.Count;

                // The step is negated before it goes to the bar, and scrolly is then read back
                // from scrollBar.Offset so selection and Draw both use the bar's value.
                scrollBar.Scroll(-(totalScroll * DifferenceRatio));
                scrolly = scrollBar.Offset;


                //select current game
                float bestdist = 100000;               
                // Rows are measured against safeRect.Top without ScrollYDestOffset. With scrolly
                // 290, row 2's center is at safeRect.Y + 60 (distance 60) and row 1's at
                // safeRect.Y - 85 (distance 85), so row 2 wins; the strict comparison keeps the
                // first of two equally close rows.
                int viewport_center = safeRect.Top;
                int g = 0;
                foreach (GameBox gb in GameBox.CurrentGameBoxList)
                {
                    Rectangle rect_title = new Rectangle(safeRect.X + 30, safeRect.Y, 400, BoxHeight);
                    rect_title.Y += g * (rect_title.Height + gap);
                    rect_title.Y -= scrolly;

                    float curdist = MathHelper.Distance(viewport_center, rect_title.Center.Y);
                    if (curdist < bestdist)
                    {
                        bestdist = curdist;
                        MenuSelection = g;
                    }
                    g++;

                }


                // Pushes the chosen game and its lock state into the description screen on every
                // active frame, not only when the selection changes.
                int curGame = 0;
                foreach (GameBox gb in GameBox.CurrentGameBoxList)
                {
                    if (curGame == MenuSelection)
                    {
                        gameDataLocked = gb.Locked;
                        gameData = gb.gameData;
                        gameDescriptionScreen.gameData = gameData;
                        gameDescriptionScreen.gameDataLocked = gameDataLocked;
                    }
                    curGame++;
                }



                // Stored only inside the active branch, so press edges are compared with the last
                // frame on which this screen read input.
                prevGamePadState = gamePadState;
            }
        }
        #endregion
        /// <summary>
        /// Puts an article before the genre: "an" if its lower-cased form starts with one of the
        /// five Vowel names, otherwise "a". For example, "Action" gives "an Action" and "Puzzle"
        /// gives "a Puzzle".
        /// </summary>
        private string GetProperGenre(string genre)
        {
            string retVal = "";
            bool preFaceWithAn = false;
            Vowel vowel = Vowel.a;
            for (int i = 0; i < 5; i++)
            {
                if (genre.ToLower().StartsWith(vowel.ToString()))
                {
                    preFaceWithAn = true;                    
                }
                // Incrementing the enum steps through a, e, i, o and u in declaration order.
                vowel = vowel + 1;
            }

            if (preFaceWithAn)
            {
                retVal = "an";
            }
            else
            {
                retVal = "a";
            }

            retVal = retVal + " " + genre;
            return retVal;
        }
        /// <summary>
        /// GetProperGenre compares these member names as text, so their spelling and order matter.
        /// </summary>
        enum Vowel
        {
            a,
            e,
            i,
            o,
            u,
        }
        /// <summary>
        /// Opacity of the control hints and scroll bar, eased toward destAlpha by 0.02 on each Draw
        /// call.
        /// </summary>
        float curAlpha = 1.0f;
        float destAlpha = 1.0f;
        #region Draw Method


        /// <summary>
        /// Draws the visible rows, then the trigger and shoulder hints and the scroll bar, all
        /// inside one deferred, non-premultiplied batch.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // scrolly is shifted by ScrollYDestOffset only for drawing and restored after the
            // loop, so Update's selection math never sees the shift.
            int oldScrollY = scrolly;
            scrolly -= ScrollYDestOffset;

            int curIndex = 0;
            
            foreach (GameBox gb in GameBox.CurrentGameBoxList)
            {
                Rectangle boxRect = new Rectangle(safeRect.X + 30, safeRect.Y, 400, BoxHeight);
                boxRect.Y += curIndex * (boxRect.Height + gap);
                boxRect.Y -= scrolly;

                // Skips rows whose top lies more than two box heights above the safe area or three
                // below its bottom; with BoxHeight 120 that is 240 pixels above and 360 below.
                if (boxRect.Y > safeRect.Y - boxRect.Height*2 && boxRect.Y < safeRect.Bottom + boxRect.Height + boxRect.Height*2)
                {
                    Color textColor = Color.White;
                    // The selected row turns yellow, and DrawOutlinedBox uses textColor as its
                    // outline colour, so the outline turns yellow too.
                    if (curIndex == MenuSelection)
                    {
                        textColor = Color.Yellow;
                    }

                    DrawOutlinedBox(spriteBatch, blank, boxRect, 3, 6, Color.CornflowerBlue, textColor);


                    #region Draw Image



                    Vector2 pos = new Vector2(boxRect.X + 5, boxRect.Y + 5);

                    pos += TransitionCurrentPosition;
                    // The source rectangle skips the top c rows of the box art, and the rest is
                    // squeezed into 50 by 64 pixels.
                    int c = 57;
                    spriteBatch.Draw(gb.Texture, new Rectangle((int)pos.X, (int)pos.Y, 50, 64),
                        new Rectangle(0, c, gb.Texture.Width, gb.Texture.Height - c), Color.White);

                    #endregion


                    if (!gb.Locked)
                    {
                        // The title is wrapped at 320 pixels and drawn 80 pixels in from the box's
                        // left edge.
                        StringH title_str = WrapText(gb.gameData.Title, 320, ScreenManager.Font);
                        DrawOutlinedString(spriteBatch, font, title_str.str, 
                            new Vector2(boxRect.X + 80, boxRect.Y + 5), textColor, Color.Black);
                        
                        int offset2 = 80;
                        DrawOutlinedString(spriteBatch, font, "Rating: ",
                            new Vector2(boxRect.X + 5, boxRect.Y + offset2 - 5), textColor, Color.Black);
                        int starSize = 100;
                        int rating = gb.GlobalRating;

                        int x = (int)(boxRect.Left + 110 + TransitionCurrentPosition.X);
                        int y = boxRect.Y + offset2 + 4 + (int)TransitionCurrentPosition.Y;

                        // Star width follows a smooth curve from 20 at rating 0 to 100 at rating
                        // 100; a rating of 50 gives 20 + 80 * 0.5 = 60.
                        int modifiedsize = (int)MathHelper.SmoothStep(20, 100, rating * .01f);

                        StarRatingRenderComponent.DrawStarRating(
                            ScreenManager.GraphicsDevice, spriteBatch, new Rectangle(x, y, starSize + 2, 40), modifiedsize, false, true, GetAlpha(1f));

                        
                        
                        // Prints, for example, "72% (15)": the global rating followed by its
                        // number of ratings.
                        DrawOutlinedString(spriteBatch, font, gb.GlobalRating.ToString() + "% (" + gb.GlobalNumberOfRatings.ToString() + ")", 
                            new Vector2(boxRect.X + 230, boxRect.Y + offset2 - 5), textColor, Color.Black);
                    }
                    else
                    {
                        DrawOutlinedString(spriteBatch, font, "Locked", new Vector2(boxRect.X + 80, boxRect.Y + 5), textColor, Color.Black);
                    }


                }
                curIndex++;
            }

            scrolly = oldScrollY;
            if (IsActive)
                destAlpha = 1f;
            else
                destAlpha = 0f;

            // At 0.02 per frame a full fade takes 50 Draw calls, and the value is then clamped to
            // 0..1.
            if (curAlpha < destAlpha)
                curAlpha += 0.02f;
            if (curAlpha > destAlpha)
                curAlpha -= 0.02f;
            if (curAlpha > 1f)
                curAlpha = 1f;
            if (curAlpha < 0f)
                curAlpha = 0f;


            // Hints sit 590 pixels right of the safe area's left edge, the trigger pair 90 pixels
            // and the shoulder hint 30 pixels above its bottom, each icon scaled to 30% of its
            // texture size.
            int currentX = this.ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Left + 440;

            currentX += 150;
            float scaler = 0.3f;
            int Y = 90;
            spriteBatch.Draw(LTtexture, new Rectangle(currentX, safeRect.Bottom - Y, (int)(LTtexture.Width * scaler), (int)(LTtexture.Height * scaler)), new Color(Color.White, curAlpha));
            // The right-trigger icon takes its size from LTtexture's dimensions and sits 5 pixels
            // to the right of the left-trigger icon.
            spriteBatch.Draw(RTtexture, new Rectangle((int)(currentX + LTtexture.Width * scaler + 5), safeRect.Bottom - Y, (int)(LTtexture.Width * scaler), (int)(LTtexture.Height * scaler)), new Color(Color.White, curAlpha));
            spriteBatch.DrawString(ScreenManager.Font, "Speed", new Vector2(currentX + RTtexture.Width * scaler * 2 + 10, safeRect.Bottom - Y), new Color(Color.White, curAlpha));
            Y = 30;
            spriteBatch.Draw(RBtexture, new Rectangle(currentX, safeRect.Bottom - Y, (int)(RBtexture.Width * scaler), (int)(RBtexture.Height * scaler)), new Color(Color.White, curAlpha));
            spriteBatch.DrawString(ScreenManager.Font, "Sort", new Vector2(currentX + RBtexture.Width * scaler + 10, safeRect.Bottom - Y - 10), new Color(Color.White, curAlpha));

            // Reapplies the fade alpha to the bar's colours every frame while keeping their RGB.
            scrollBar.Color_Background = new Color(scrollBar.Color_Background, curAlpha);
            scrollBar.Color_Scroller = new Color(scrollBar.Color_Scroller, curAlpha);

            // The bar slides with the screen transition, pinned to the safe area's left edge and
            // 15 pixels wide.
            scrollBar.SizePositionRectangle = new Rectangle((int)(safeRect.X + TransitionCurrentPosition.X),
                (int)(safeRect.Y + TransitionCurrentPosition.Y), 15, safeRect.Height);
            if(ControlWithScroller)
            {
                scrollBar.Draw(spriteBatch);
            }

            spriteBatch.End();

        }

        /// <summary>
        /// Maps known point prices to approximate dollar strings; any other price returns "?".
        /// </summary>
        public string GetDollars(int price)
        {
            int p = (int)price;
            switch (p)
            {
                case 80: return "~$1.00";
                case 200: return "~$2.50";
                case 240: return "~$3.00";
                case 400: return "~$5.00";
                case 800: return "~$10.0";

                default: return "?";
            }
        }
        #endregion

        /// <summary>
        /// Holds wrapped text together with the extra height its added line breaks take.
        /// </summary>
        class StringH
        {
            public string str;
            public int height;
            public StringH(string st, int h)
            {
                this.str = st;
                this.height = h;
            }
        }
        /// <summary>
        /// Greedy word wrap: each word is appended with a trailing space while the running width
        /// stays under maxLineWidth, otherwise it starts a new line. With a limit of 320, a space
        /// of 10 and words 150, 150 and 100 wide, the first two fill 320 and the third moves to a
        /// new line with width 110.
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            // split text into spaces
            string[] words = text.Split(' ');

            // iterate throug words appending each one to line
            StringBuilder sb = new StringBuilder();
            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;
            int newHeight = 0;
            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);

                if (lineWidth + size.X < maxLineWidth)
                {
                    // line can contain this word
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    // word cannot fit in this line
                    // append word to new lin
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    // Height counts only the added lines, so text that fits on one line returns 0.
                    newHeight += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), newHeight);
        }

        /// <summary>
        /// Draws a black shadow offset by ShadowSize, the filled rectangle, and then four
        /// OutlineSize strips just inside its edges, all moved by the transition offset and faded
        /// through GetAlpha.
        /// </summary>
        void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize,
            Color BackgroundColor, Color OutlineColor)
        {
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height),
                new Color(Color.Black, GetAlpha(0.3f)));

            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor); //Left
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor); //Right
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor); //Top
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor); //Bottom
        }

        /// <summary>
        /// Draws a copy in backColor one pixel down and to the right, capped at 0.75 opacity, then
        /// the text itself on top.
        /// </summary>
        void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            position += TransitionCurrentPosition;

            Vector2 shadowPos = position;
            shadowPos.X += 1;
            shadowPos.Y += 1;

            spriteBatch.DrawString(font, text, shadowPos, new Color(backColor, GetAlpha(.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1f)));
        }

        /// <summary>
        /// Converts TransitionAlpha from 0..255 to 0..1 and caps it at maxAlpha: at 255 with a cap
        /// of 0.85 it returns 0.85, and at 128 about 0.50.
        /// </summary>
        float GetAlpha(float maxAlpha)
        {
            float retVal = TransitionAlpha / 255.0f;

            if (retVal > maxAlpha) retVal = maxAlpha;
            if (retVal < 0) retVal = 0;
            return retVal;
        }
    }
}
