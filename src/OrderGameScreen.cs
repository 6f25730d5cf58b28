#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GameFinder
{
    /// <summary>
    /// The sort menu comes up over the top of the game list,
    /// letting the player choose how the games are ordered.
    /// </summary>
    public class OrderGameScreen : GameScreen
    {
        #region Fields

        ContentManager content;

        Texture2D blank; // used for rectangular drawing

        Rectangle safeRect; // holds the title safe area of the screen

        Rectangle dRect; // the window's position

        /// <summary>
        /// The window is centred on the title safe area in LoadContent, so at 500 by 300 it reaches
        /// 250 px either side of that centre and 150 px above and below it.
        /// </summary>
        int width = 500, height = 300; // the dimensions of the window

        /// <summary>
        /// Tick count taken in LoadContent. Update ignores all input until 500 ms after it, so
        /// nothing is acted on in the first half second after the screen loads.
        /// </summary>
        int TimeSinceStart;

        SpriteFont font;

        #region Option struct
        //we can make a struct-class that handles all the strings, and their position,
        //so we do not need to do everything by hand, we just atack a bunch of strings
        //on a list of "OptionS", and they are handled for us!
        private class Option
        {
            /// <summary>
            /// Selected marks the committed sort method and is drawn with the green box. The moving
            /// cursor is curSelection, drawn in yellow, and the two can differ.
            /// </summary>
            public bool Selected = false;
            public string text = "";

            public Option(string what)
            {
                this.text = what;
            }
            public Option(string what, bool sel)
            {
                this.text = what;
                this.Selected = sel;
            }

        }
        #endregion


        // we just create a list that will handle all our strings!
        List<Option> options = new List<Option>();
        // this is to prevent the main game from moving while in the menu!
        GamePadState prevGamePadState;

        // this is just like the above Option class, but for my wrapped text function!
        private class StringH
        {
            public string str; // the wrapped text
            /// <summary>
            /// Only lines after the first are counted. Text that fits on one line gives 0, and
            /// three lines give 2 * LineSpacing.
            /// </summary>
            public int height; // the height of the text block, based on the number of lines we need.
            public StringH(string st, int h)
            {
                str = st;
                height = h;
            }
        }

        // The current selection from the menu!
        int curSelection = new int();

        /// <summary>
        /// Written back to SortGamesScreen only when A is pressed. Closing with B leaves the stored
        /// value as it was.
        /// </summary>
        bool Reversed = false; // sorts a-z or z-a

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OrderGameScreen(int selection, bool reversed)
        {
            IsPopup = true;

            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // add our strings...
            options.Add(new Option("Alphabetically by Title", true)); // lets default to sorting alphabetically!
            // List position is the sort index stored in SortGamesScreen: title is 0 (added above),
            // then developer 1, popularity 2 and price 3. Reordering these changes which sort a
            // stored index selects.
            options.Add(new Option("Alphabetically by Developer"));
            options.Add(new Option("Popularity"));
            options.Add(new Option("Price"));

            // so we can keep track of our current selection when reopen the menu!
            curSelection = selection;
            // Both values are only a fallback. LoadContent replaces them with the
            // SortGamesScreen's settings when one is among the screens.
            Reversed = reversed;
        }


        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Create our content manager to load content.

            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            font = content.Load<SpriteFont>("SortGamesFont");
            blank = content.Load<Texture2D>("blank");

             // Read once, so the window position is fixed at load time.
             safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

             // get our window position
            dRect = new Rectangle(safeRect.Center.X - width / 2, safeRect.Center.Y - height / 2, width, height);

            // If more than one SortGamesScreen is present, the last one enumerated supplies the
            // values.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is SortGamesScreen)
                {
                    SortGamesScreen s = screen as SortGamesScreen;
                    // lets grab our last selection so we can re-enter the option box with it highlighted...
                    curSelection = s.IndexOfSortMethodToUse;
                    Reversed = s.IndexOfSortMethodToUse_Reversed;
                }
            }


            // cycles through our options and see which one is our current selection, and select it!
            int index = 0;
            // Exactly one option ends up marked, the one at curSelection. An index outside 0 to 3
            // marks none.
            foreach (Option op in options)
            {
                op.Selected = false;
                if (index == curSelection)
                    op.Selected = true;
                index++;
            }

            // set the time we entered...
            TimeSinceStart = Environment.TickCount;

        }


        public override void UnloadContent()
        {
            base.UnloadContent();
            content.Unload();
        }

        #endregion

        #region Update and Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (IsActive)
            {
                // Edge checks below compare against prevGamePadState, which is only stored inside
                // this block. ControllingPlayer.Value throws if the screen has no controlling
                // player, so one must be set when it is added.
                if (Environment.TickCount >= (TimeSinceStart + 500))
                {
                    // Move to the previous menu entry?
                    GamePadState gpstate = GamePad.GetState(ControllingPlayer.Value);
                    // && binds tighter than ||, so the pad test and the stick test are
                    // independent. Each fires once per press: down now and up in the last stored
                    // state.
                    if (gpstate.IsButtonDown(Buttons.DPadUp) && (prevGamePadState.IsButtonUp(Buttons.DPadUp)) || gpstate.IsButtonDown(Buttons.LeftThumbstickUp) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)))
                    {
                        curSelection--;

                        // Wraps around, so with four options, up from 0 goes to 3.
                        if (curSelection < 0) // we went above the first button
                            curSelection = options.Count - 1; // so select our last button
                    }

                    // Move to the next menu entry?
                    if (gpstate.IsButtonDown(Buttons.DPadDown) && (prevGamePadState.IsButtonUp(Buttons.DPadDown)) || gpstate.IsButtonDown(Buttons.LeftThumbstickDown) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)))
                    {
                        curSelection++;

                        // Down from 3 wraps back to 0.
                        if (curSelection > (options.Count - 1)) // we went past the last button
                            curSelection = 0; // so select our first button
                    }

                    // lets select our option and exit! (Also, selects our option while not exiting, """""""TOGGLES"""""""""")
                    if (gpstate.IsButtonDown(Buttons.B) || gpstate.IsButtonDown(Buttons.A))
                    {
                        // A and B both close the menu, but only A, checked below, saves the
                        // choice. The Selected flags are moved to the cursor either way for the
                        // closing frames.
                        int index = 0;
                        // Cycle's through our list to find the one we selected, and highlight it!
                        foreach (Option op in options)
                        {
                            op.Selected = false;
                            if (index == curSelection)
                                op.Selected = true;
                            index++;
                        }


                        // lets find our screens and set some info...
                        foreach (GameScreen screen in ScreenManager.GetScreens())
                        {
                            // Every screen that has its own TimeSinceStart delay gets it reset
                            // here, so the press that closed this menu is not also taken by the
                            // screen beneath.
                            if (screen is MainGameMenuScreen)
                            {
                                MainGameMenuScreen m = screen as MainGameMenuScreen;
                                m.TimeSinceStart = Environment.TickCount; // so the user cant back out right away when coming back...
                            }
                            if (screen is GameplayScreen)
                            {
                                GameplayScreen g = screen as GameplayScreen;
                                g.TimeSinceStart = Environment.TickCount; // so the user cant back out right away when coming back...
                            }
                            if (screen is ReviewGameScreen)
                            {
                                ReviewGameScreen r = screen as ReviewGameScreen;
                                r.TimeSinceStart = Environment.TickCount; // so the user cant back out right away when coming back...
                            }
                            if (screen is SortGamesScreen)
                            {
                                SortGamesScreen s = screen as SortGamesScreen;
                                s.TimeSinceStart = Environment.TickCount; // so the user cant back out right away when coming back...

                                // Only A commits the index and the reverse flag. B discards the
                                // cursor move and any Y toggles made while open.
                                if (gpstate.IsButtonDown(Buttons.A)) // this is where we update our settings...
                                {
                                    s.IndexOfSortMethodToUse = curSelection;
                                    s.IndexOfSortMethodToUse_Reversed = Reversed;
                                }
                            }
                        }

                        ExitScreen(); // and exit...


                    }
                    // Y is edge-checked, so holding it flips the flag once rather than every
                    // frame.
                    if (gpstate.IsButtonDown(Buttons.Y) && (prevGamePadState.IsButtonUp(Buttons.Y))) // for reversing the order...
                    {
                        Reversed = !Reversed;
                    }

                    // Stored only after the 500 ms wait, so each press is compared with the last
                    // frame in which input was read.
                    prevGamePadState = gpstate; // so the screen doesnt move!

                }

            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            base.Draw(gameTime);

            //// Tables and Data! ////

            // Our Screen...
            SpriteBatch sp = ScreenManager.SpriteBatch;
            sp.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // drawing our window
            DrawOutlinedBox(sp, blank, dRect, 3, 6, Color.CornflowerBlue, Color.White);


            //drawing our options...
            Rectangle textRect = new Rectangle();
            for (int i = 0; i < options.Count; i++)
            {

                // Rows are 40 px apart, starting 10 px below the window top. With four options the
                // last row starts at dRect.Y + 130.
                textRect = new Rectangle((int)(dRect.Center.X - font.MeasureString(options[i].text).X / 2), dRect.Y + 10 + i * 40, (int)font.MeasureString(options[i].text).X,(int)font.MeasureString(options[i].text).Y);
                DrawOutlinedString(sp, font, options[i].text, new Vector2(textRect.X, textRect.Y), Color.White, Color.Black);

                // Grown by 14 by 8 around its centre for the green box, then shrunk by 2 for the
                // yellow one. Both stay visible when the committed option and the cursor share a
                // row.
                InflateRect(ref textRect, 14, 8);
                // if the option is selected, draw a green rectangle around it!
                if (options[i].Selected)
                {
                    DrawRectangle(sp, blank, 4, Color.Green, textRect.X, textRect.Y, textRect.Width, textRect.Height);
                }

                InflateRect(ref textRect, -2, -2);

                // draw a rectangle around our actual selection!
                if( i == curSelection)
                    DrawRectangle(sp, blank,  2, Color.Yellow, textRect.X, textRect.Y, textRect.Width, textRect.Height);
            }

            // what button do what...
            string heh = "Reversed: " + Reversed.ToString();
            // At 130 px above the bottom of the 300 px window this sits at dRect.Y + 170, below
            // the last option row.
            DrawOutlinedString(sp, font, heh, new Vector2(dRect.Center.X - font.MeasureString(heh).X / 2, dRect.Bottom - 130), Color.White, Color.Black);

            // These prompts fade with the transition alpha but do not take the transition offset,
            // unlike the box and the option text.
            ButtonPromptStringComponent.DrawString(sp, font, "[lts]Move", new Vector2(dRect.X + 10, dRect.Bottom - 70), new Color(Color.White, GetAlpha(1.0f)));
            ButtonPromptStringComponent.DrawString(sp, font, "[y]Toggle Reverse", new Vector2(dRect.X + 10, dRect.Bottom - 40), new Color(Color.White, GetAlpha(1.0f)));

            ButtonPromptStringComponent.DrawString(sp, font, "[a]Select", new Vector2(dRect.Right - font.MeasureString("      Continue").X, dRect.Bottom - 70), new Color(Color.White, GetAlpha(1.0f)));

            ButtonPromptStringComponent.DrawString(sp, font, "[b]Back", new Vector2(dRect.Right - font.MeasureString("      Back").X, dRect.Bottom - 40), new Color(Color.White, GetAlpha(1.0f)));

            sp.End();
        }
        #endregion

        #region Drawing Functions

        // modify a rectangle to make it bigger/smaller
        private void InflateRect(ref Rectangle r, int width, int height)
        {
            // Growth is split by integer division. Width 14 moves X left 7 and widens by 14, and
            // width -2 moves X right 1 and narrows by 2. An odd amount leaves the extra pixel on
            // the right.
            r.X -= width / 2;
            r.Y -= height / 2;
            r.Width += width;
            r.Height += height;
        }

        // wraps text so it stays in box, when used with the DrawOutlinedString Function
        // returns a struct to get the wrapped text, and how many lines it had to draw
        // needed to dynamically size a rectangle around the string...
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            // Split the given string into seperate words
            string[] words = text.Split(' ');

            // Start off with an empty StringBuilder
            StringBuilder sb = new StringBuilder();

            // Keep track of the current line width
            float lineWidth = 0f;

            // How wide is a space ?
            float spaceWidth = spriteFont.MeasureString(" ").X;
            // Counts line breaks only, so the result excludes the first line.
            int height = 0;

            // Loop through our split words
            foreach (string word in words)
            {
                // Get the width of the current string
                Vector2 size = spriteFont.MeasureString(word);

                // If the width of the line and the current string is less than the given max width then...
                if (lineWidth + size.X < maxLineWidth)
                {
                    // Append the current string, plus a space
                    sb.Append(word + " ");

                    // The width of the line is now it's current width, plus the width of the processed string, plus the width of a space
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    // Otherwise, the current string would be too wide, so start a new line with it appended
                    sb.Append("\n" + word + " ");

                    // The width of the current line now becomes the width of the current string plus the width of a space
                    lineWidth = size.X + spaceWidth;

                    height += spriteFont.LineSpacing; // we need to iterate the number of lines we need
                }
            }

            // Return our new wrapped string and the height of the lines we created, so we can dynamically style our window
            return new StringH(sb.ToString(), height);
        }

        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            // Offset the rectangle by the captions current position (if there is one).
            rectangle.X += (int)TransitionCurrentPosition.X;
            // Shifted by the transition position so the box moves with the screen while it
            // transitions on or off.
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            // So we can fade it in/out!
            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            // Capped at 0.85, so the window stays slightly see-through even when fully shown.
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            //first draw a black box just south and east of the dialog box to act as a shadow.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));

            //draw the outline box behind the other box
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);

            //draw the outline parts over the box and make them as thick as requested
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        // draws the string with a shadow, kinda like an outline
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            // Offset the Vector2 position with the captions current position (if there is one).
            position += TransitionCurrentPosition;
            // The shadow is the same text drawn 1 px right and down, underneath the main text.
            Vector2 backPosition = position;
            backPosition.X += 1;
            backPosition.Y += 1;

            // So we can fade it in and out!
            spriteBatch.DrawString(font, text, backPosition, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1.0f)));
        }

        // used to get our fade in/out
        private float GetAlpha(float maxAlpha)
        {
            float result; // what we actually use
            // TransitionAlpha is treated as 0 to 255: 255 gives 1.0 and 128 about 0.5. The result
            // is then capped at maxAlpha and floored at 0.
            float compressedAlpha = TransitionAlpha / 255f; // our local "Alpha" value
            result = compressedAlpha;
            if (result > maxAlpha)
                result = maxAlpha;
            if (result < 0f)
                result = 0f;
            return result;
        }

        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;

            Rectangle rect = new Rectangle((int)x, (int)y, (int)width, thickness);
            // c.A is 0 to 255, so for any colour with non-zero alpha the cap is at least 1. The
            // result is then just the transition fade.
            spriteBatch.Draw(blank, rect, new Color(c, this.GetAlpha((float)c.A)));
            rect = new Rectangle((int)x, (int)y, thickness, (int)height);
            spriteBatch.Draw(blank, rect, new Color(c, this.GetAlpha((float)c.A)));
            // The right and bottom edges start thickness pixels before the far edge, so the whole
            // outline lies inside the given box.
            rect = new Rectangle((int)((x + width) - (float)thickness), (int)y, thickness, (int)height);
            spriteBatch.Draw(blank, rect, new Color(c, this.GetAlpha((float)c.A)));
            rect = new Rectangle((int)x, (int)((y + height) - (float)thickness), (int)width, thickness);
            spriteBatch.Draw(blank, rect, new Color(c, this.GetAlpha((float)c.A)));
        }
        #endregion
    }
}
