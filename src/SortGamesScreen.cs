/*
 * Shows a popup menu of six search options and turns the chosen filters into a search. Update
 * reads the controlling gamepad only once 500 ms have passed since TimeSinceStart. It moves the
 * Selection index with wrap-around, and on A opens the sub-screen for that row or the on-screen
 * keyboard for keywords. X hands every filter field to GameBoxHolderForSortData and pushes a
 * SearchingScreen. Draw renders the panel, the labels and a yellow box stepped 40 px per
 * Selection. LoadContent stashes the screen manager's button prompts and releases them, and
 * UnloadContent adds them back, so the two run as a pair.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Text;
using System.Collections.Generic;

namespace GameFinder
{
    /// <summary>
    /// The public filter fields start at their widest ranges with every price enabled, and
    /// SortGames copies them all out when X is pressed.
    /// </summary>
    public class SortGamesScreen : GameScreen
    {
        ContentManager content;
        Rectangle safeRect, screenRect;

        /// <summary>
        /// Environment.TickCount stamp; Update ignores all input until 500 ms after it, and the B
        /// handler of this type also resets it on other screens.
        /// </summary>
        public int TimeSinceStart;
        SpriteFont font;
        Texture2D blank;

        GamePadState prevGamePadState;

        bool SelectedSomething = false;

        /// <summary>
        /// Sort choice and its reverse flag, handed to OrderGameScreen when row 0 is opened and to
        /// SetData on search.
        /// </summary>
        public int IndexOfSortMethodToUse = 0;
        public bool IndexOfSortMethodToUse_Reversed = false;

        int screenWidth = 800;
        int screenHeight = 550;

        /// <summary>
        /// Keyword text, also used as the keyboard's starting text; it changes only when the
        /// keyboard returns a non-null result.
        /// </summary>
        string SearchTerms = "";

        /// <summary>
        /// Filled from Genres.list by InitGenres, so a new screen starts with every genre included.
        /// </summary>
        public List<string> GenresToUse = new List<string>();

        int SpaceBetweenItems = 40;

        int Selection = 0; //0 - Sort By, 1 - Genre, 2 - Features, 3 - Popularity, 4 - Price, 5 - Keyword

        /// <summary>
        /// Copy of the prompt list taken in LoadContent; UnloadContent iterates it, so LoadContent
        /// must have run first.
        /// </summary>
        ButtonPromptsComponent.Button[] prevButtons;
        /// <summary>
        /// keyboardResult is the pending keyboard request polled each Update; WaitingForKeyboard
        /// marks a request deferred because the Guide was already visible.
        /// </summary>
        IAsyncResult keyboardResult;
        bool WaitingForKeyboard = false;

        //HD Content Features
        public int Features_MinHD = 0;
        /// <summary>
        /// Each feature filter is a min/max pair passed to SetData as is; for example players
        /// default to 1 through 4 and popularity to 0 through 100.
        /// </summary>
        public int Features_MaxHD = 6;

        //Player Count Features
        public int Features_MinPlayers = 1;
        public int Features_MaxPlayers = 4;

        //Co-op Features
        public int Features_MinCoOp = 0;
        public int Features_MaxCoOp = 4;

        //Sys Link Features
        public int Features_MinSysLink = 0;
        public int Features_MaxSysLink = 31;

        //LIVE Features
        public int Features_MinLIVE = 0;
        public int Features_MaxLIVE = 31;

        //LIVE Co-op Features
        public int Features_MinLIVECoOp = 0;
        public int Features_MaxLIVECoOp = 31;

        //Popularity Features
        public int Features_MinPop = 0;
        public int Features_MaxPop = 100;

        //Price Features
        public bool Price80 = true;
        /// <summary>
        /// The five price flags all start true, so no price point is excluded until something
        /// clears one.
        /// </summary>
        public bool Price240 = true;
        public bool Price200 = true;
        public bool Price400 = true;
        public bool Price800 = true;

        /// <summary>
        /// Clears first, so calling it again resets the list to the full Genres.list rather than
        /// adding duplicates.
        /// </summary>
        void InitGenres()
        {
            GenresToUse.Clear();
            foreach (string g in Genres.list)
            {
                GenresToUse.Add(g);
            }
        }

        public SortGamesScreen()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionStartPosition = new Vector2(0.0f, -100.0f);
            TransitionEndPosition = Vector2.Zero;

            // Starts the 500 ms input gate that Update checks before reading the gamepad.
            TimeSinceStart = Environment.TickCount;

            InitGenres();
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Reuses the ContentManager if one already exists, so loading again does not create a
            // second one.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            //prepare the buttons
            prevButtons = new ButtonPromptsComponent.Button[ScreenManager.buttonComponent.buttonList.Count];
            // The current prompts are copied out before ReleasePrompts is called, so UnloadContent
            // can add each one back.
            ScreenManager.buttonComponent.buttonList.CopyTo(prevButtons);
            ScreenManager.buttonComponent.ReleasePrompts();


            font = content.Load<SpriteFont>("SortGamesFont");
            
            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // An 800 by 550 rectangle centred on the title-safe area; e.g. a safe-area centre of
            // (640, 360) gives X 240 and Y 85.
            screenRect = new Rectangle(safeRect.Center.X - screenWidth / 2, safeRect.Center.Y - screenHeight / 2, screenWidth, screenHeight);

            blank = content.Load<Texture2D>("blank");
        }

        // Gives back the prompts LoadContent saved.
        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
            foreach (ButtonPromptsComponent.Button button in prevButtons)
                ScreenManager.buttonComponent.AddPrompt(button);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            // Input is read only while this screen is active and at least 500 ms have passed since
            // TimeSinceStart; ControllingPlayer.Value throws if no controlling player was set.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500)
            {
                GamePadState gamePadState = GamePad.GetState(ControllingPlayer.Value);

                // Each press counts on the frame it goes down compared with prevGamePadState, so
                // holding the d-pad or stick moves the highlight only once.
                if ((gamePadState.IsButtonDown(Buttons.DPadDown) && prevGamePadState.IsButtonUp(Buttons.DPadDown)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)))
                {
                    Selection++;
                }
                if ((gamePadState.IsButtonDown(Buttons.DPadUp) && prevGamePadState.IsButtonUp(Buttons.DPadUp) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp))))
                {
                    Selection--;
                }

                // Wraps the six rows: down from 5 gives 6 and resets to 0, up from 0 gives -1 and
                // becomes 5.
                if (Selection < 0)
                    Selection = 5;
                if (Selection > 5)
                    Selection = 0;


                // Retries a keyboard request that case 5 deferred, once the Guide has closed.
                if (WaitingForKeyboard && !Guide.IsVisible)
                {
                    keyboardResult = Guide.BeginShowKeyboardInput(ControllingPlayer.Value, "Input your search terms", "", SearchTerms, null, null);
                    WaitingForKeyboard = false;
                }

                // Polled each frame rather than waited on, so the screen keeps updating while the
                // keyboard is open.
                if (keyboardResult != null && keyboardResult.IsCompleted)
                {
                    string result = Guide.EndShowKeyboardInput(keyboardResult);
                    // A cancelled keyboard gives null and keeps the terms.
                    if (result != null)
                        SearchTerms = result;
                    keyboardResult = null;
                }



                if (gamePadState.IsButtonDown(Buttons.A) && prevGamePadState.IsButtonUp(Buttons.A))
                {
                    // Opens the sub-screen for the highlighted row; the order matches the labels
                    // drawn in Draw.
                    switch (Selection)
                    {
                        case 0:
                            ScreenManager.AddScreen(new OrderGameScreen(IndexOfSortMethodToUse, IndexOfSortMethodToUse_Reversed), ControllingPlayer);
                            break;
                        case 1:
                            ScreenManager.AddScreen(new GenreSelectionScreen(), ControllingPlayer);
                            break;
                        case 2:
                            ScreenManager.AddScreen(new FeatureSelectionScreen(), ControllingPlayer);
                            break;
                        case 3:
                            ScreenManager.AddScreen(new PopularitySelectionScreen(), ControllingPlayer);
                            break;
                        case 4:
                            ScreenManager.AddScreen(new PriceSelectionScreen(), ControllingPlayer);
                            break;
                        case 5:
                            // The keyboard cannot be started while the Guide is showing, so the
                            // request is flagged instead and retried by the check above.
                            if (!Guide.IsVisible)
                            {
                                keyboardResult = Guide.BeginShowKeyboardInput(ControllingPlayer.Value, "Input your search terms", "", SearchTerms, null, null);
                            }
                            else
                                WaitingForKeyboard = true;


                            break;
                    }
                }

                // Search fires on the edge of X, so a held button starts only one search.
                if (gamePadState.IsButtonDown(Buttons.X) && prevGamePadState.IsButtonUp(Buttons.X))
                {
                    SortGames();
                }

                // B is checked with IsButtonDown only, not against prevGamePadState. Before
                // exiting, it restamps TimeSinceStart on every screen of the listed types in the
                // manager, this type included, and restores an NXEScreen's IsDetail from
                // prevIsDetail.
                if (gamePadState.IsButtonDown(Buttons.B))
                {

                    //update screens
                    foreach (GameScreen screen in ScreenManager.GetScreens())
                    {
                        if (screen is MainGameMenuScreen)
                        {
                            MainGameMenuScreen mainmenu = screen as MainGameMenuScreen;
                            mainmenu.TimeSinceStart = Environment.TickCount;
                        }
                        if (screen is GameplayScreen)
                        {
                            GameplayScreen mainmenu = screen as GameplayScreen;
                            mainmenu.TimeSinceStart = Environment.TickCount;
                        }

                        if (screen is ReviewGameScreen)
                        {
                            ReviewGameScreen mainmenu = screen as ReviewGameScreen;
                            mainmenu.TimeSinceStart = Environment.TickCount;
                        }

                        if (screen is SortGamesScreen)
                        {
                            SortGamesScreen mainmenu = screen as SortGamesScreen;
                            mainmenu.TimeSinceStart = Environment.TickCount;
                        }
                        if (screen is NXEScreen)
                        {
                            NXEScreen mainmenu = screen as NXEScreen;
                            mainmenu.TimeSinceStart = Environment.TickCount;
                            mainmenu.IsDetail = mainmenu.prevIsDetail;
                        }
                    }

                    ExitScreen();
                }







                // Stored only inside the gated block, so edges are measured against the last state
                // read while this screen was active.
                prevGamePadState = gamePadState;
            }
            
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);


            // The panel is 200 wide and 320 tall, centred on the title-safe area; DrawOutlinedBox
            // adds the transition offset itself, so r2 is passed without it.
            int w2 = 200;
            int h2 = 280;
            h2 += 40;
            Rectangle r2 = new Rectangle(safeRect.Center.X - w2 / 2, safeRect.Center.Y - h2 / 2, w2, h2);
            DrawOutlinedBox(spriteBatch, blank, r2, 1, 6, Color.CornflowerBlue, Color.White);

            int rx = r2.Left + 30;

            // Labels sit 40 px apart starting 20 px below the panel top, and each adds
            // TransitionCurrentPosition directly.
            DrawOutlinedString(spriteBatch, font, "Sort Mode", new Vector2(rx, r2.Top + 20) + TransitionCurrentPosition, Color.White, Color.Black);

            DrawOutlinedString(spriteBatch, font, "Genres", new Vector2(rx, r2.Top + 60) + TransitionCurrentPosition, Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, font, "Features", new Vector2(rx, r2.Top + 100) + TransitionCurrentPosition, Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, font, "Popularity", new Vector2(rx, r2.Top + 140) + TransitionCurrentPosition, Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, font, "Price", new Vector2(rx, r2.Top + 180) + TransitionCurrentPosition, Color.White, Color.Black);
            DrawOutlinedString(spriteBatch, font, "Keyword", new Vector2(rx, r2.Top + 220) + TransitionCurrentPosition, Color.White, Color.Black);

            int width = 120;

            rx = rx - 5 + (int)TransitionCurrentPosition.X;
            int ry = r2.Top + (int)TransitionCurrentPosition.Y;

            // The highlight box is 120 by 40 and its top is 15 + 40 * Selection below ry, e.g.
            // Selection 3 gives ry + 135.
            switch (Selection)
            {
                case 0:
                    DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rx, ry + 15, width, 40f);
                    break;
                case 1:
                    DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rx, ry + 55, width, 40f);
                    break;
                case 2:
                    DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rx, ry + 95, width, 40f);
                    break;
                case 3:
                    DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rx, ry + 135, width, 40f);
                    break;
                case 4:
                    DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rx, ry + 175, width, 40f);
                    break;
                case 5:
                    DrawRectangle(spriteBatch, blank, 1, Color.Yellow, rx, ry + 215, width, 40f);
                    break;
            }




            // Prompts form two lines above the panel bottom with a 10 px gap: A and LTS on the
            // left, B and X placed 100 px in from the right edge.
            int buttonSpaceSize = 10;

            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[A]Select", new Vector2(r2.Left + 3, r2.Bottom - buttonSpaceSize - font.LineSpacing * 2) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[LTS]Move", new Vector2(r2.Left + 3, r2.Bottom - buttonSpaceSize - font.LineSpacing) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));

            int buttonWidthPlusSpace = 100;


            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[B]Back", new Vector2(r2.Right - buttonWidthPlusSpace, r2.Bottom - buttonSpaceSize - font.LineSpacing * 2) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));

            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[X]Search!", new Vector2(r2.Right - buttonWidthPlusSpace, r2.Bottom - buttonSpaceSize - font.LineSpacing) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));



            spriteBatch.End();

            
        }

        /// <summary>
        /// SetData receives every filter before IsAvailable is set, and the SearchingScreen is
        /// pushed last.
        /// </summary>
        void SortGames()
        {
            GameBoxHolderForSortData.SetData(IndexOfSortMethodToUse_Reversed, IndexOfSortMethodToUse, SearchTerms, GenresToUse, Features_MinHD, Features_MaxHD, Features_MinPlayers, Features_MaxPlayers, Features_MinCoOp, Features_MaxCoOp, Features_MinSysLink, Features_MaxSysLink, Features_MinLIVE, Features_MaxLIVE, Features_MinLIVECoOp, Features_MaxLIVECoOp, Features_MinPop, Features_MaxPop, Price80, Price200, Price240, Price400, Price800);
            
            GameBoxHolderForSortData.IsAvailable = true;

            ScreenManager.AddScreen(new SearchingScreen(), ControllingPlayer);
        }
        #region StringUtils
        /// <summary>
        /// Greedy wrap on single spaces: a word joins the line if the running width plus its own
        /// width stays under maxLineWidth, otherwise it starts a new line, and every word gets a
        /// trailing space. Height counts only the added breaks, so one-line text gives 0. E.g. max
        /// 100, words 40 wide, space 5: the first two fit (40, then 85), the third reaches 130,
        /// breaks and restarts at 45.
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            string[] words = text.Split(' ');




            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;
            int heightAmount = 0;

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
                    heightAmount += spriteFont.LineSpacing;
                }
            }


            return new StringH(sb.ToString(), heightAmount);
        }



        /// <summary>
        /// Holds wrapped text and the pixel height WrapText added for its line breaks.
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



        #endregion

        #region Draw Methods
        /// <summary>
        /// Offsets the box by the transition position, then draws a black shadow shifted by
        /// ShadowSize, the fill, and four outline strips laid inside the box edges, each
        /// OutlineSize thick.
        /// </summary>
        void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;
            // The fill and outline fade with the transition but never exceed 0.85 alpha; the
            // shadow is capped at 0.3.
            BackgroundColor = new Color(BackgroundColor, GetAlpha(.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(.85f));

            //shadow
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(.3f)));

            //blank box
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);
            //Outline

            //sides
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);

            //top bottom
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        /// <summary>
        /// Draws the text twice, first as the shade and then as the text in the given colour.
        /// </summary>
        void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            // The shade is drawn 1 px down and right before the text, so the text sits on top of
            // it. Callers have added the transition offset.

            Vector2 shadePos = position;
            shadePos.X += 1;
            shadePos.Y += 1;
            spriteBatch.DrawString(font, text, shadePos, new Color(backColor, GetAlpha(.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1f)));
        }

        /// <summary>
        /// Scales TransitionAlpha from 0–255 to 0–1, then clamps to the range [0, maxAlpha]; e.g.
        /// 255 with max 0.85 gives 0.85, and 102 gives 0.4.
        /// </summary>
        float GetAlpha(float maxAlpha)
        {
            float a = (float)(TransitionAlpha) / (float)(255.0f);

            float alpha = a;
            if (alpha > maxAlpha)
                alpha = maxAlpha;
            if (alpha < 0)
                alpha = 0;

            return alpha;
        }

        /// <summary>
        /// Adds the transition offset to x and y, then draws four thickness-wide strips inside the
        /// given bounds.
        /// </summary>
        void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;
            // Draw top line
            spriteBatch.Draw(blank, new Rectangle((int)x, (int)y, (int)width, thickness), new Color(c, GetAlpha(c.A)));

            // Draw left line
            spriteBatch.Draw(blank, new Rectangle((int)x, (int)y, thickness, (int)height), new Color(c, GetAlpha(c.A)));

            // Draw right line
            spriteBatch.Draw(blank, new Rectangle((int)(x + width - thickness),
                                            (int)y,
                                            thickness,
                                            (int)height), new Color(c, GetAlpha(c.A)));
            // Draw bottom line
            spriteBatch.Draw(blank, new Rectangle((int)x,
                                            (int)(y + height - thickness),
                                            (int)width,
                                            thickness), new Color(c, GetAlpha(c.A)));
        }
        #endregion
    }
}
