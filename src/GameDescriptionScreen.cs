/*
 * Shows a popup panel that slides in at the right of the title-safe area and lists one game's
 * details, or shows a purchase notice when the data is marked locked. Update keeps a word-wrapped
 * copy of the description, rebuilt when the title changes. It also moves the shared scroll offset
 * from the right thumbstick and keeps it within limits. Draw lays lines out from top to bottom
 * through DrawText, which advances a shared pen position, fades lines near the panel's edges and
 * records the lowest point reached. Draw then turns that point into the scroll limit that Update
 * uses on the next frame. All drawn alpha is capped by the screen's transition alpha through
 * GetAlpha.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace GameFinder
{
    public class GameDescriptionScreen : GameScreen
    {

        #region variables

        /// <summary>
        /// Highest allowed scroll offset, also reused as the extra gap in pixels after the last
        /// line of each group of lines.
        /// </summary>
        const int topScrolly = 10;

        float Alpha;

        /// <summary>
        /// Vertical offset added to every line's y in DrawText; Update keeps it between -lowestYpos
        /// and topScrolly.
        /// </summary>
        int scrolly = topScrolly;
        /// <summary>
        /// When false the thumbstick is ignored, but the reset animation and the clamping in Update
        /// still run.
        /// </summary>
        public bool CanScroll = true;
        /// <summary>
        /// Scroll limit derived in Draw from the lowest line position minus half the panel height;
        /// Update reads the value left by the previous frame.
        /// </summary>
        int lowestYpos = 0;

        public bool Enabled;

        Texture2D blank;
        ContentManager content;

        public GameData_XML gameData;

        /// <summary>
        /// When true Draw shows only the purchase notice instead of the game's details.
        /// </summary>
        public bool gameDataLocked;

        Rectangle safeRect;

        /// <summary>
        /// Set by ResetScrolly; while true Update raises scrolly by 9 per call until it reaches
        /// topScrolly.
        /// </summary>
        bool isResetting;

        /// <summary>
        /// Pen position for the next line, reset at the start of each Draw and advanced by each
        /// DrawText call, so lines must be drawn in top to bottom order.
        /// </summary>
        int y;

        /// <summary>
        /// Panel height, also used by DrawText to place the lower fade line.
        /// </summary>
        int dRectHeight = 440;

        /// <summary>
        /// Together with prevGameDataTitle, decides when the wrapped description in curStringList
        /// must be rebuilt; rebuilding is keyed on the title alone.
        /// </summary>
        bool HaveLoadedNewData;

        StringList curStringList;

        string prevGameDataTitle = "";

        #endregion

        #region functions

        /// <summary>
        /// Resets the scrolly location
        /// </summary>
        public void ResetScrolly()
        {
            // The scroll goes back in steps inside Update rather than here, so the text returns to
            // the top over several frames.
            isResetting = true;
        }

        /// <summary>
        /// Creates a GameDescriptionScreen
        /// </summary>
        /// <param name="gdxml">is the game data will be displayed on the screen</param>
        public GameDescriptionScreen(GameData_XML gdxml, bool locked)
        {
            gameDataLocked = locked;

            gameData = gdxml;
            TransitionOnTime = TimeSpan.FromSeconds(0.75);
            TransitionOffTime = TimeSpan.FromSeconds(0.75);
            // The panel starts 200 pixels to the right of its final place and slides in as the
            // transition runs; Draw and DrawText add TransitionCurrentPosition to every position.
            TransitionStartPosition = new Vector2(200, 0.0f);
            TransitionEndPosition = Vector2.Zero;

            IsPopup = true;
        }

        public override void LoadContent()
        {
            // The content manager is created only once, so a later LoadContent call reuses it.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            // This texture is stretched over rectangles to fill the box, its shadow and its
            // outline.
            blank = content.Load<Texture2D>("black");

            base.LoadContent();

            // Every position in Draw and DrawText is relative to the title-safe area captured
            // here, so LoadContent must run before Draw.
            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // Releases the assets loaded through this content manager, including the blank
            // texture.
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (gameData != null)
            {
                // Rewrapping measures every word, so it is done once per new title rather than
                // every frame.
                if (gameData.Title != prevGameDataTitle)
                {
                    HaveLoadedNewData = false;
                    prevGameDataTitle = gameData.Title;
                }

                if (HaveLoadedNewData == false)
                {
                    HaveLoadedNewData = true;
                    // Lines wrap at 400 pixels, which fits the 450-pixel panel since text is drawn
                    // 20 pixels in from its left edge.
                    curStringList = WrapTextToList(gameData.Description, 400, ScreenManager.Font);
                }
            }


            if (Enabled == true)
            {
                Alpha += .02f;
            }
            else
            {
                Alpha -= .03f;
            }

            // Example: from scrolly 5 one step gives 14, which the clamp below lowers to 10; the
            // next call sees scrolly at topScrolly and clears the flag.
            if (isResetting == true)
            {
                if (scrolly < topScrolly)
                {
                    scrolly += 9;
                }
                else
                {
                    isResetting = false;
                }
            }

            // ControllingPlayer must have a value here, because reading Value of an empty nullable
            // throws.
            GamePadState gps = GamePad.GetState(ControllingPlayer.Value);

            // A full push of the right stick moves the text 4 pixels per update; pushing up
            // increases scrolly and so moves the text down.
            if (CanScroll)
                scrolly += (int)(gps.ThumbSticks.Right.Y * 4);

            // The upper clamp runs after the reset step and the stick input, so neither can leave
            // scrolly above topScrolly.
            if (scrolly > topScrolly)
            {
                scrolly = topScrolly;
            }

            // The lower clamp uses the limit computed in the previous Draw.
            if (scrolly < -lowestYpos)
            {
                scrolly = -lowestYpos;
            }

        }

        /// <summary>
        /// Largest pen position reached during the current Draw, reset before layout and raised by
        /// DrawText.
        /// </summary>
        int lowest = 0;

        /// <summary>
        /// Draws the Game Description Screen
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Dims whatever is behind the popup to two thirds of the transition alpha.
            ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);

            SpriteBatch sb = ScreenManager.SpriteBatch;

            // NonPremultiplied blending matches the colors built with new Color(color, alpha),
            // which are not premultiplied; Deferred keeps submission order, so later sprites cover
            // earlier ones.
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // The panel is 450 pixels wide, flush with the right edge of the safe area and shifted
            // by the slide-in transition.
            Rectangle dRect = new Rectangle(safeRect.Right - 450 + (int)TransitionCurrentPosition.X, safeRect.Y + (int)TransitionCurrentPosition.Y, 450, dRectHeight);

            DrawOutlinedBox(sb, blank, dRect, 2, 6, Color.CornflowerBlue, Color.Wheat);

            // Restarting the pen here makes each frame lay out the same lines from the top again.
            y = safeRect.Y + 20;

            if (gameData != null)
            {
                lowest = 0;

                if (gameDataLocked == false)
                {
                    // seperate Title so it can fit on the screen, and wrap downwards if too large

                    string txt = gameData.Title;
                    int txtLen = gameData.Title.Length;
                    int count = 0;

                    // Counts characters and inserts a newline at index i whenever the count
                    // reaches 25, giving lines of 24 characters; a 30-character title becomes 24
                    // characters, a line break, then 6.
                    for (int i = 0; i < txtLen; i++)
                    {
                        count++;

                        if (count >= 25)
                        {
                            count = 0;
                            txt = txt.Substring(0, i) + "\n" + txt.Substring(i, txt.Length - i);
                        }
                    }

                    string[] txtSplit = txt.Split("\n".ToCharArray());
                    for (int i = 0; i < txtSplit.Length; i++)
                    {
                        int extraspace = 0;
                        // Only the last line of a group gets the topScrolly gap, separating the
                        // title block from the creator line.
                        if (i == txtSplit.Length - 1)
                            extraspace = topScrolly;
                        DrawText(txtSplit[i], extraspace);
                    }


                    txt = "Creator: " + gameData.creatorName;
                    txtLen = gameData.creatorName.Length;
                    count = 1;

                    int lastLoc = 1;
                    bool xboxText = true;

                    for (int i = 0; i < txtLen; i++)
                    {
                        count++;

                        // Measures the span starting at lastLoc with count characters; each time
                        // it passes 200 pixels the counters restart, and from the second time on a
                        // newline is inserted at i.
                        if (ScreenManager.Font.MeasureString(txt.Substring(lastLoc, count)).X > 200)
                        {
                            lastLoc = i - 1;
                            count = 1;

                            if (xboxText == false)
                                txt = txt.Substring(0, i) + "\n" + txt.Substring(i, txt.Length - i);

                            xboxText = false;
                            // The string grows with each inserted newline, so the loop bound is
                            // refreshed to the new length.
                            txtLen = txt.Length;
                        }
                    }

                    txtSplit = txt.Split("\n".ToCharArray());
                    for (int i = 0; i < txtSplit.Length; i++)
                    {
                        int extraspace = 0;
                        if (i == txtSplit.Length - 1)
                            extraspace = topScrolly;
                        DrawText(txtSplit[i], extraspace);
                    }


                    DrawText("Released: " + gameData.DateTimeApproved, 0);
                    DrawText("Genre: " + gameData.genre.ToString(), 0);
                    // The dollar label comes from GetDollars, which knows only a few fixed prices
                    // and shows "?" for others.
                    DrawText("Price: " + gameData.Price.ToString() + " MSP  (" + GetDollars(gameData.Price) + ")", topScrolly);

                    DrawText("Violence: " + gameData.Ratings_Violence.ToString() + "/3", 0);
                    DrawText("Sex: " + gameData.Ratings_Sex.ToString() + "/3", 0);
                    DrawText("Mature Content: " + gameData.Ratings_MatureContent.ToString() + "/3", topScrolly);

                    DrawText("Players: " + gameData.GameplayCapabilites_Local_MinPlayers.ToString() + "-" + gameData.GameplayCapabilites_Local_MaxPlayers.ToString(), 0);

                    if (gameData.GameplayCapabilites_CooperativePlay == true)
                    {
                        DrawText("Local Co-Op: " + GetNumPlayers(gameData.GameplayCapabilites_CooperativePlay_MinPlayers, gameData.GameplayCapabilites_CooperativePlay_MaxPlayers) + " players", 0);
                    }

                    if (gameData.GameplayCapabilites_SystemLink == true)
                    {
                        DrawText("System Link: " + GetNumPlayers(gameData.GameplayCapabilites_SystemLink_MinPlayers, gameData.GameplayCapabilites_SystemLink_MaxPlayers), 0);
                    }

                    if (gameData.XboxLIVECapabilites_Players == true)
                    {
                        DrawText("Xbox LIVE: " + GetNumPlayers(gameData.XboxLIVECapabilites_MinPlayers, gameData.XboxLIVECapabilites_MaxPlayers), 0);
                    }

                    if (gameData.XboxLIVECapabilites_CooperativePlay == true)
                    {
                        DrawText("LIVE Co-Op: " + GetNumPlayers(gameData.XboxLIVECapabilites_CooperativePlay_MinPlayers, gameData.XboxLIVECapabilites_CooperativePlay_MaxPlayers), 0);
                    }

                    // Drops the first character of the resolution's text, so a value named like
                    // r720p shows as 720p.
                    DrawText("Resolution: " + gameData.MaxHDResolution.ToString().Substring(1, gameData.MaxHDResolution.ToString().Length - 1), topScrolly);

                    if (curStringList != null)
                    {
                        StringList sl = curStringList;
                        for (int i = 0; i < sl.str.Count; i++)
                        {
                            // Only the last description line gets extra space, the stored wrap
                            // height divided by the line count; a height of 80 over 5 lines adds
                            // 16 pixels.
                            if( i == sl.str.Count - 1)
                                DrawText(sl.str[i], sl.height / sl.str.Count);
                            else
                                DrawText(sl.str[i], 0);
                        }
                    }
                }
                else
                {
                    
                    // The locked view shows fixed text instead of any field of gameData; its
                    // layout still feeds the scroll limit below.
                    DrawText("Purchase the full version", 0);
                    DrawText("to see this game, and all", 0);
                    DrawText("of the others!", topScrolly);

                    DrawText("In the full version, you", 0);
                    DrawText("can review games, and share", 0);
                    DrawText("reviews over Xbox LIVE to", 0);
                    DrawText("see what other gamers think", 0);
                    DrawText("about the games!", 0);
                }

                // Update keeps scrolly at or above -lowestYpos, so the lowest drawn point, lowest
                // plus scrolly, never rises above half the panel height in screen y.
                lowestYpos = lowest - dRect.Height / 2;
            }

            sb.End();
        }

        string GetNumPlayers(int min, int max)
        {
            string s = min.ToString() + "-" + max.ToString();

            // When both bounds match, a single number is shown: (2, 2) gives "2" while (1, 4)
            // gives "1-4".
            if (max == min)
                s = max.ToString();

            return s;
        }

        /// <summary>
        /// Draws text on the screen
        /// </summary>
        /// <param name="txt">text to draw</param>
        /// <param name="SpaceToAddAfter">spacing to add after draw</param>
        void DrawText(string txt, int SpaceToAddAfter)
        {
            // Fading out

            int yCenter = y + scrolly;
            float Fade = 1.0f;
            int start = 50;

            // The top fade line sits 30 pixels below the safe-area top and the bottom one 100
            // pixels above the panel's bottom; text fades over 50 pixels beyond whichever line is
            // nearer.
            int Fadexy = safeRect.Y - 20 + start;
            int Fadey = safeRect.Y + dRectHeight - 50 - start;

            if (MathHelper.Distance((float)yCenter, (float)Fadey) < MathHelper.Distance((float)yCenter, (float)Fadexy))
            {
                Fade = 1.0f - ((yCenter - Fadey) / (float)start);
            }
            else
            {
                Fade = 1.0f - ((Fadexy - yCenter) / (float)start);
            }


            // reset the fade
            if (Fade < 0.0f)
            {
                Fade = 0.0f;
            }

            if (Fade > 1.0f)
            {
                Fade = 1.0f;
            }

            // The fade caps the transition alpha through GetAlpha, so text is never more opaque
            // than the screen's transition allows.
            Color color = new Color(Color.White, GetAlpha(Fade));
            Color backColor = new Color(Color.Black, GetAlpha(Fade));

            // Draw
            DrawOutlinedString(ScreenManager.SpriteBatch, ScreenManager.Font, txt, new Vector2(safeRect.Right - 430 + TransitionCurrentPosition.X, y + scrolly + TransitionCurrentPosition.Y), color, backColor);

            // The pen advances by one font line plus the requested gap, and lowest records the
            // deepest point for the scroll limit.
            y += ScreenManager.Font.LineSpacing + SpaceToAddAfter;

            if (y > lowest)
            {
                lowest = y;
            }
        }

        StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            //Get the words in the paragraph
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

        private class StringH
        {
            public string str;
            public int height;

            public StringH(string st, int h)
            {
                this.str = st;
                this.height = h;
            }
        }

        private class StringList
        {
            public List<string> str = new List<string>();
            public int height = 0;

            public StringList()
            {
            }
        }

        StringList WrapTextToList(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            // Characters the font lacks are turned into spaces first, so the measuring below only
            // sees characters the font has.
            StripTextOfCrappyCharacters(ref text, spriteFont);

            //Get the words in the paragraph
            string[] words = text.Split(' ');

            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;
            int height = 0;

            StringList strl = new StringList();
            string Str = string.Empty;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);

                // Greedy fill: a word joins the current line while the running width plus the word
                // stays under maxLineWidth; otherwise the line is stored, the word starts the next
                // one and height grows by one LineSpacing.
                if (lineWidth + size.X < maxLineWidth)
                {
                    Str += word + " ";
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    strl.str.Add(Str);
                    Str = word + " ";
                    lineWidth = size.X + spaceWidth;
                    height += spriteFont.LineSpacing;
                }
            }

            // The final partial line is added here because the loop stores a line only when a
            // later word overflows.
            if (Str != "")
                strl.str.Add(Str);

            // go through each str to check size
            for (int i = 0; i < strl.str.Count; i++)
            {
                string curStr = strl.str[i];

                // A single long word can still leave a line wider than the limit; lines more than
                // 50 pixels over are cut where a prefix first exceeds maxLineWidth.
                if (spriteFont.MeasureString(curStr).X > maxLineWidth + 50)
                {
                    int stopLoc = 0;

                    for (int x = 0; x < strl.str[i].Length; x++)
                    {
                        if (spriteFont.MeasureString(strl.str[i].Substring(0, x)).X > maxLineWidth)
                        {
                            // stopLoc is one less than the first prefix length that is too wide,
                            // so the kept part fits.
                            stopLoc = x - 1;
                            break;
                        }
                    }


                    string curStrSplit = strl.str[i].Substring(0, stopLoc);
                    string restStrSplit = strl.str[i].Substring(stopLoc, strl.str[i].Length - stopLoc);

                    strl.str[i] = curStrSplit;

                    // The cut-off text is prepended to the next line or becomes a new last line;
                    // either way the loop reaches it next and cuts it again if it is still too
                    // wide.
                    if (i < strl.str.Count - 1)
                    {
                        strl.str[i + 1] = restStrSplit + strl.str[i + 1];

                    }
                    else
                        strl.str.Insert(i + 1, restStrSplit);
                }
            }

            // height counts only the breaks from the greedy pass, not lines added by the cutting
            // pass.
            strl.height = height;

            return strl;

        }

        public string GetDollars(int price)
        {
            // Maps each known price value to an approximate dollar label; any other value gives
            // "?".
            switch (price)
            {
                case 80:
                    return "~$1.00";
                case 200:
                    return "~$2.50";
                case 240:
                    return "~$3.00";
                case 400:
                    return "~$5.00";
                case 800:
                    return "~$10.0";
                default:
                    return "?";
            }
        }

        //taking out characters that don't exist in the font

        void StripTextOfCrappyCharacters(ref string str, SpriteFont font)
        {
            // Each missing character is replaced by a space rather than removed, so the string
            // length stays the same and index i stays valid.
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];

                if (!font.Characters.Contains(c))
                {
                    string firstBit = str.Substring(0, i);
                    string secondBit = str.Substring(i + 1, str.Length - (i + 1));

                    str = firstBit + " " + secondBit;
                }
            }

        }

        void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            // Both colors are capped at 0.85 and the shadow at 0.3 by GetAlpha, so the box fades
            // in and out with the screen.
            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            // Draw order matters under Deferred sorting: the shadow, offset by ShadowSize, goes
            // first, the background covers it, and the four outline strips, each OutlineSize thick
            // along the inside of an edge, go on top.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {

            Vector2 offsetPos = position;

            offsetPos.X += 1;
            offsetPos.Y += 1;

            // The dark copy is drawn first, 1 pixel down and right, so the text drawn after it
            // sits on a drop shadow.
            spriteBatch.DrawString(font, text, offsetPos, backColor);

            spriteBatch.DrawString(font, text, position, textColor);
        }


        //gets the current alpha value of the AlphaFade and then returns
        //a value to use as an Alpha for Color or other things
        float GetAlpha(float maxAlpha)
        {
            // TransitionAlpha is divided by 255 and clamped into 0 to maxAlpha; a TransitionAlpha
            // of 204 gives 0.8, which a maxAlpha of 0.6 lowers to 0.6.
            float alpha = TransitionAlpha / 255f;

            float alphaAsUpdated = alpha;

            if (alphaAsUpdated > maxAlpha)
            {
                alphaAsUpdated = maxAlpha;
            }

            if (alphaAsUpdated < 0.0f)
            {
                alphaAsUpdated = 0.0f;
            }

            return alphaAsUpdated;
        }

        #endregion
    }
}
