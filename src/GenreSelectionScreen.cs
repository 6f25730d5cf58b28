/*
 * Shows a popup panel listing every genre from Genres.list and lets the player choose which ones
 * are enabled. LoadContent copies the current choice from an open SortGamesScreen, then lays the
 * items out in rows and gives each a group and an index within that group. Update reads the
 * gamepad and moves currentSelection, where Y is a group id and X is an index within that group. A
 * toggles an item or enters value editing, X writes the enabled genres back to SortGamesScreen and
 * closes, and B closes without writing. Draw renders the panel, the items and their highlight
 * frames, and ReviewRatings holds a fixed table that maps rating labels to scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    /// <summary>
    /// A popup screen whose layout is built once in LoadContent and whose selection state is then
    /// changed only by Update.
    /// </summary>
    public class GenreSelectionScreen : GameScreen
    {
        #region s

        /// <summary>
        /// Created in LoadContent only if it is still null, and emptied in UnloadContent.
        /// </summary>
        ContentManager content;
        SpriteFont font;

        /// <summary>
        /// A millisecond stamp from Environment.TickCount; Update ignores all input until 500 ms
        /// after it.
        /// </summary>
        public int TimeSinceStart;

        /// <summary>
        /// The 800x250 panel centred in the title-safe area; every item position and button prompt
        /// is placed relative to it.
        /// </summary>
        Rectangle screenRect;
        Rectangle safeRect;

        /// <summary>
        /// The state from the previous accepted frame, so that A and the directions act once per
        /// press rather than on every frame the button is held.
        /// </summary>
        GamePadState prevGamePadState;

        /// <summary>
        /// True while a value item is being edited; directions then change its value instead of
        /// moving the selection, and its frame is drawn red.
        /// </summary>
        bool SelectedSomething = false;

        Texture2D blank;

        /// <summary>
        /// Kept in insertion order; AddValueToSelection and the layout pass depend on neighbouring
        /// indices in this list.
        /// </summary>
        List<MenuItem> menuItems = new List<MenuItem>();
        List<ItemGroup> groups = new List<ItemGroup>();
        /// <summary>
        /// X is the index within a group (GroupX) and Y is the group id; it starts on the first
        /// item of group 0.
        /// </summary>
        Vector2 currentSelection = Vector2.Zero;

        /// <summary>
        /// Vertical pixel step between groups: an item's Y is the panel top plus 30 plus its group
        /// id times this value.
        /// </summary>
        int SpaceBetweenItems = 40;


        public GenreSelectionScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            TransitionStartPosition = new Vector2(0, -100);
            TransitionEndPosition = Vector2.Zero;

            // Starts the 500 ms input delay from the moment the screen is built.
            TimeSinceStart = Environment.TickCount;
        }

        #endregion

        public override void LoadContent()
        {
            base.LoadContent();

            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            // Assets are loaded through this screen's own ContentManager, so UnloadContent can
            // release them without touching other screens.
            font = content.Load<SpriteFont>("SortGamesFont");

            blank = content.Load<Texture2D>("blank");

            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            int guiWidth = 800;
            int guiHeight = 250;

            // With guiWidth 800 and guiHeight 250, the panel's top-left corner is the safe-area
            // centre minus (400, 125).
            screenRect = new Rectangle(safeRect.Center.X - guiWidth / 2, safeRect.Center.Y - guiHeight / 2, guiWidth, guiHeight);

            // totalMenuItems is only counted here; the row counter and the running width decide
            // where each genre wraps.
            int totalMenuItems = 0;
            int row = 0;
            int SpaceBetweenColumn = 0;

            List<String> GenresToUse = new List<String>();
            // Takes the genre list of the first SortGamesScreen on the stack; if there is none,
            // GenresToUse stays empty and every genre starts disabled.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is SortGamesScreen)
                {
                    SortGamesScreen sortScreen = screen as SortGamesScreen;
                    GenresToUse = sortScreen.GenresToUse;
                    break;
                }
            }



            //init game genres
            foreach (String gen in Genres.list)
            {
                // Only text widths are summed here, with no gaps between items, and the total is
                // compared with 75% of the panel width, which is 600 px.
                SpaceBetweenColumn += (int)font.MeasureString(gen).X;

                //take care of going to the next row
                if (SpaceBetweenColumn > screenRect.Width * 0.75f)
                {
                    SpaceBetweenColumn = 0;
                    row++;
                }

                menuItems.Add(new MenuItem(MenuItemTag.Genre, gen, row));
                totalMenuItems++;
            }

            //Define in boolean, if genres should be enabled
            foreach (MenuItem item in menuItems)
            {
                // Only Genre items are enabled or disabled here; other tags keep whatever Enabled
                // value they had.
                if ((MenuItemTag)item.menuItemTag == MenuItemTag.Genre)
                {
                    bool foundInEnabledList = false;
                    foreach (String gen in GenresToUse)
                    {
                        // Matching is an exact, case-sensitive string comparison against the
                        // item's text.
                        if (gen == item.text)
                        {
                            foundInEnabledList = true;
                            break;
                        }
                    }

                    item.Enabled = foundInEnabledList;
                }
            }

            //Count how many each group has
            foreach (MenuItem item in menuItems)
            {
                // Gives each item its index within its group (GroupX) in list order and counts the
                // members. Groups are added to the list in the order they are first seen, and
                // MoveUpDown's wrap-around assumes their ids run from 0 to groups.Count - 1.
                bool groupexists = false;
                for (int i = 0; i < groups.Count; i++)
                {
                    if (groups[i].groupID == item.Group)
                    {
                        groupexists = true;
                        item.GroupX = groups[i].groupMembers;
                        groups[i].groupMembers++;
                    }
                }
                if (!groupexists)
                {
                    ItemGroup newGroup = new ItemGroup();
                    newGroup.groupMembers = 0;
                    newGroup.groupID = item.Group;
                    newGroup.curGroupIncrement = 0;

                    item.GroupX = newGroup.groupMembers;
                    newGroup.groupMembers++;
                    groups.Add(newGroup);
                }
            }
            //Sort out positions
            int SpaceBetweenGroupItems = 35;
            foreach (MenuItem item in menuItems)
            {
                foreach (ItemGroup itemgroup in groups)
                {
                    if (itemgroup.groupID == item.Group)
                    {
                        // The first item of a group starts 30 px inside the panel's left edge.
                        int curX = screenRect.X+30;
                        // The previous list entry is read only when this group has already placed
                        // an item, so the very first entry never reads index -1. The entry must
                        // also be in the same group; otherwise the item starts again at the left
                        // margin.
                        if (itemgroup.curGroupIncrement > 0 && menuItems[menuItems.IndexOf(item) - 1].Group == item.Group)
                        {
                            // Example: if the previous item sits at X 130 and its text is 90 px
                            // wide, this item is placed at 130 + 90 + 35 = 255.
                            curX = (int)(menuItems[menuItems.IndexOf(item) - 1].Position.X + font.MeasureString(menuItems[menuItems.IndexOf(item) - 1].text).X + SpaceBetweenGroupItems);
                        }

                        // Example: an item in group 2 sits at Y = screenRect.Y + 30 + 2 * 40 =
                        // screenRect.Y + 110.
                        item.Position = new Vector2(curX, screenRect.Y + 30 + (itemgroup.groupID * SpaceBetweenItems));

                        if ((MenuItemTag)item.menuItemTag == MenuItemTag.Price200 || (MenuItemTag)item.menuItemTag == MenuItemTag.Price400 || (MenuItemTag)item.menuItemTag == MenuItemTag.Price800)
                        {
                            // Price items are drawn one group-step higher than their group id
                            // would place them.
                            item.Position.Y -= SpaceBetweenItems;
                        }

                        // Counts the items already placed in this group, so the next member is
                        // placed to the right of this one.
                        itemgroup.curGroupIncrement++;
                    }
                }
            }
        }

        /// <summary>
        /// Only the upper bound is checked: if X is past the last member of group Y, it wraps to 0
        /// when KeepAtEnds is false and is clamped to the last member when it is true. Negative X
        /// is handled by the callers.
        /// </summary>
        void KeepSelectionInGroupRange(bool KeepAtEnds)
        {
            foreach (ItemGroup group in groups)
            {
                if (group.groupID == currentSelection.Y)
                {
                    if (currentSelection.X > group.groupMembers - 1)
                    {
                        if (!KeepAtEnds)
                        {
                            currentSelection.X = 0;
                        }
                        else
                        {
                            currentSelection.X = group.groupMembers - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the selected item while ID tracks its index in menuItems. A value item is shifted
        /// by what, clamped, updated against its partner, and then all texts are refreshed. Any
        /// other item has Enabled toggled. The loop stops after the first match.
        /// </summary>
        void AddValueToSelection(int what)
        {
            int ID = 0;
            foreach (MenuItem item in menuItems)
            {
                if (currentSelection.Y == item.Group)
                {
                    if (currentSelection.X == item.GroupX)
                    {
                        if (item.CanChangeValue)
                        {
                            // Popularity values move in steps of 10, so one press changes them by
                            // ±10 instead of ±1.
                            if (item.text == "Minimum Popularity: " || item.text == "Maximum Popularity: ")
                            {
                                what *= 10;
                            }

                            item.CurValue += what;
                            if (item.CurValue < item.MinValue)
                            {
                                item.CurValue = item.MinValue;
                            }
                            if (item.CurValue > item.MaxValue)
                            {
                                item.CurValue = item.MaxValue;
                            }

                            // The item at GroupX 0 is treated as the lower bound of a pair and may
                            // not exceed the next entry in the list. Example: with the upper value
                            // at 60, raising the lower one from 60 to 70 sets it back to 60.
                            if (item.GroupX == 0)
                            {
                                int maxValue = menuItems[ID+1].CurValue;
                                if (item.CurValue > maxValue)
                                {
                                    item.CurValue = maxValue;
                                } 
                            }

                            // The item at GroupX 1 is the upper bound and may not fall below the
                            // entry before it, so the pair can never cross.
                            if (item.GroupX == 1)
                            {
                                int maxValue = menuItems[ID -1].CurValue;
                                if (item.CurValue < maxValue)
                                {
                                    item.CurValue = maxValue;
                                }
                            }


                            //update texts
                            UpdateMenuItemTexts();

                            break;
                        }
                        else
                        {
                            //Genre clickin'
                            item.Enabled = !item.Enabled;
                            break;
                        }
                    }
                }

                // ID is incremented only for items that did not match, so at the match it is the
                // index of the selected item.
                ID++;
            }
        }

        /// <summary>
        /// Returns the first item whose group and GroupX equal the current selection, or null if
        /// none does.
        /// </summary>
        MenuItem CurrentlySelectedMenuItem()
        {
            foreach (MenuItem item in menuItems)
            {
                if (currentSelection.Y == item.Group)
                {
                    if (currentSelection.X == item.GroupX)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Value items show their label followed by the current number; the two HD-mode items then
        /// replace that number with a resolution name.
        /// </summary>
        void UpdateMenuItemTexts()
        {
            foreach (MenuItem item in menuItems)
            {
                if (item.CanChangeValue)
                {
                    item.DrawText = item.text + item.CurValue;
                }

                if (item.text == "Maximum HD mode: " || item.text == "Minimum HD mode: ")
                {
                    item.DrawText = item.text + GetHDResolutionFromIndex(item.CurValue);
                }
            }
        }

        /// <summary>
        /// Steps the HDResoluton enum up from r480i once per index value, then drops the name's
        /// first character. Example: index 0 gives r480i, which becomes "480i".
        /// </summary>
        string GetHDResolutionFromIndex(int index)
        {
            HDResoluton HDResolutionString = HDResoluton.r480i;
            for (int i = 0; i < index; i++)
            {
                HDResolutionString += 1;
            }

            String str = HDResolutionString.ToString();
            str = str.Substring(1, str.Length - 1);
            return str;
        }

        /// <summary>
        /// y is -1 for up and 1 for down. Any other value is treated as up when searching the
        /// overrides, but the selection moves only for -1 or 1.
        /// </summary>
        void MoveUpDown(int y)
        {
            Vector2GPosDirection direction = Vector2GPosDirection.UpMovement;
            if (y == 1)
            {
                direction = Vector2GPosDirection.DownMovement;
            }

            Vector2GPos Overridekey = null;
            Vector2? OverrideValue = null;
            // Genres.MovementOverrides can send the cursor from a given position and direction
            // straight to another position, which skips both the normal one-group step and the
            // range clamp.
            foreach (KeyValuePair<Vector2GPos, Vector2> ovrepair in Genres.MovementOverrides)
            {
                if (ovrepair.Key.Position == currentSelection)
                {
                    if (ovrepair.Key.Direction == direction)
                    {
                        Overridekey = ovrepair.Key;
                        OverrideValue = ovrepair.Value;
                        break;
                    }
                }
            }

            if (Overridekey != null && OverrideValue != null)
            {
                currentSelection = OverrideValue.Value;
                return;
            }

            if (y == -1)
            {
                currentSelection.Y--;
                if (currentSelection.Y < 0)
                {
                    // Moving up from group 0 wraps around to the last group; for example, with 3
                    // groups, Y goes from 0 to 2.
                    currentSelection.Y = groups.Count - 1;
                }
                // After a vertical move, X is clamped to the last member so the cursor lands on
                // the nearest item of a shorter row instead of wrapping to its start.
                KeepSelectionInGroupRange(true);


            }
            else if (y == 1)
            {
                currentSelection.Y++;
                if (currentSelection.Y > groups.Count - 1)
                {
                    currentSelection.Y = 0;
                }
                KeepSelectionInGroupRange(true);
            }
        }

        /// <summary>
        /// Returns the text of every enabled Genre item in list order; this becomes
        /// SortGamesScreen's GenresToUse when X is pressed.
        /// </summary>
        List<String> GetSelectedGenres()
        {
            List<String> genres = new List<String>();
            foreach (MenuItem item in menuItems)
            {
                //genre
                if ((MenuItemTag)item.menuItemTag == MenuItemTag.Genre)
                {
                    if (item.Enabled)
                    {
                        genres.Add(item.text);
                    }
                }
            }

            return genres;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // Releases the font and texture loaded through this screen's ContentManager.
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Input is read only while this screen is active, and only from the controlling
            // player's pad.
            if (IsActive)
            {
                GamePadState state = GamePad.GetState(ControllingPlayer.Value);
                // prevGamePadState is updated only inside this block, so during the first 500 ms
                // it keeps its earlier value.
                if (Environment.TickCount >= TimeSinceStart + 500)
                {
                    //PerformSelection
                    if (state.IsButtonDown(Buttons.A) && prevGamePadState.IsButtonUp(Buttons.A))
                    {
                        // A on a value item switches edit mode on or off; on any other item it
                        // toggles Enabled directly.
                        if (CurrentlySelectedMenuItem().CanChangeValue)
                        {
                            SelectedSomething = !SelectedSomething;
                        }
                        else
                        {
                            CurrentlySelectedMenuItem().Enabled = !CurrentlySelectedMenuItem().Enabled;
                        }
                    }

                    //PerformAcceptance
                    if (state.IsButtonDown(Buttons.X))
                    {
                        //Global Screen Handler
                        foreach (GameScreen screen in ScreenManager.GetScreens())
                        {
                            if (screen is MainGameMenuScreen)
                            {
                                MainGameMenuScreen mScreen = screen as MainGameMenuScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is GameplayScreen)
                            {
                                GameplayScreen mScreen = screen as GameplayScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is ReviewGameScreen)
                            {
                                ReviewGameScreen mScreen = screen as ReviewGameScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is SortGamesScreen)
                            {
                                SortGamesScreen mScreen = screen as SortGamesScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                                // Only the accept path copies the chosen genres back; cancelling
                                // leaves SortGamesScreen's list unchanged.
                                mScreen.GenresToUse = GetSelectedGenres();
                            }
                            if (screen is NXEScreen)
                            {
                                NXEScreen mScreen = screen as NXEScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                        }

                        ExitScreen();
                    }

                    //PerformCancellation
                    if (state.IsButtonDown(Buttons.B))
                    {
                        //Global Screen Handler
                        foreach (GameScreen screen in ScreenManager.GetScreens())
                        {
                            if (screen is MainGameMenuScreen)
                            {
                                MainGameMenuScreen mScreen = screen as MainGameMenuScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is GameplayScreen)
                            {
                                GameplayScreen mScreen = screen as GameplayScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is ReviewGameScreen)
                            {
                                ReviewGameScreen mScreen = screen as ReviewGameScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is SortGamesScreen)
                            {
                                SortGamesScreen mScreen = screen as SortGamesScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                            if (screen is NXEScreen)
                            {
                                NXEScreen mScreen = screen as NXEScreen;
                                mScreen.TimeSinceStart = Environment.TickCount;
                            }
                        }

                        ExitScreen();
                    }

                    //Right - Dpad Or LThumbStick(right)
                    if ((state.IsButtonDown(Buttons.DPadRight) && prevGamePadState.IsButtonUp(Buttons.DPadRight)) || (state.IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight)))
                    {
                        if (!SelectedSomething)
                        {
                            currentSelection.X++;
                            // Passing false makes moving right past the last item wrap to the
                            // first item of the group.
                            KeepSelectionInGroupRange(false);
                        }
                        else
                        {
                            AddValueToSelection(1);
                        }
                    }

                    //Left - Dpad Or LThumbStick(left)
                    if ((state.IsButtonDown(Buttons.DPadLeft) && prevGamePadState.IsButtonUp(Buttons.DPadLeft)) || (state.IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft)))
                    {
                        if (!SelectedSomething)
                        {
                            currentSelection.X--;
                            // Moving left past index 0 wraps to the last member of the current
                            // group.
                            if (currentSelection.X < 0)
                            {
                                foreach (ItemGroup group in groups)
                                {
                                    if (group.groupID == currentSelection.Y)
                                    {
                                        currentSelection.X = group.groupMembers - 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            AddValueToSelection(-1);
                        }
                    }

                    //Up - Dpad Or LThumbStick(up)
                    if ((state.IsButtonDown(Buttons.DPadUp) && prevGamePadState.IsButtonUp(Buttons.DPadUp)) || (state.IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)))
                    {
                        if (!SelectedSomething)
                        {
                            MoveUpDown(-1);
                        }
                        else
                        {
                            // In edit mode, up adds 1 like right does, and down subtracts 1 like
                            // left does.
                            AddValueToSelection(1);
                        }
                    }

                    //Down - Dpad Or LThumbStick(down)
                    if ((state.IsButtonDown(Buttons.DPadDown) && prevGamePadState.IsButtonUp(Buttons.DPadDown)) || (state.IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)))
                    {
                        if (!SelectedSomething)
                        {
                            MoveUpDown(1);
                        }
                        else
                        {
                            AddValueToSelection(-1);
                        }

                    }



                    // Storing the state here is what makes the next frame's press checks work on
                    // edges.
                    prevGamePadState = state;
                }
            }
        }

        /// <summary>
        /// A piece of text together with the extra height its inserted line breaks add, as returned
        /// by WrapText.
        /// </summary>
        private class StringH
        {
            public StringH(String st, int h)
            {
                str = st;
                height = h;
            }

            public string str;
            public int height;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Non-premultiplied blending lets the colours built from an alpha value in GetAlpha
            // fade correctly.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawOutlinedBox(spriteBatch, blank, screenRect, 3, 6, Color.CornflowerBlue, Color.White);

            foreach (MenuItem item in menuItems)
            {
                Vector2 drawPos = item.Position;
                // Value items, and items flagged OverridePosOnly, are drawn at OverridePosition
                // instead of their laid-out Position, and both frames below follow that choice.
                if (item.CanChangeValue || item.OverridePosOnly)
                {
                    drawPos = item.OverridePosition;
                }


                DrawOutlinedString(spriteBatch, font, item.DrawText, drawPos, Color.White, Color.Black);
                
                //draw enabled box
                if (item.Enabled)
                {
                    int itemBackgroundExpandThic = 4;
                    // Enabled items get a 3 px green frame 4 px outside the text bounds on each
                    // side.
                    DrawRectangle(spriteBatch, blank, 3, Color.Green, drawPos.X - itemBackgroundExpandThic, drawPos.Y - itemBackgroundExpandThic, font.MeasureString(item.DrawText).X + itemBackgroundExpandThic*2, font.MeasureString(item.DrawText).Y + itemBackgroundExpandThic*2);
                }
                
                //draw currently selected box
                if (currentSelection.Y == item.Group)
                {
                    if (currentSelection.X == item.GroupX)
                    {
                        // The selected item gets a 2 px frame 3 px outside the text, inside the
                        // green one; it is yellow while browsing and red while editing.
                        Color boxColor = Color.Yellow;
                        if (SelectedSomething)
                        {
                            boxColor = Color.Red;
                        }

                        int thic = 3;
                        DrawRectangle(spriteBatch, blank, 2, boxColor, drawPos.X - thic, drawPos.Y - thic, font.MeasureString(item.DrawText).X + thic * 2, font.MeasureString(item.DrawText).Y + thic * 2);
                    }
                }

            }




            //end button prompts
            {
                int y = 10;
                // Prompts sit in two lines above the panel's bottom edge, on the left and right,
                // and move with the transition offset.
                ButtonPromptStringComponent.DrawString(spriteBatch, font, "[A]Add / Remove", new Vector2(screenRect.Left + 3, screenRect.Bottom - y - font.LineSpacing * 2) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));
                ButtonPromptStringComponent.DrawString(spriteBatch, font, "[LTS]Move", new Vector2(screenRect.Left+3, screenRect.Bottom - y - font.LineSpacing) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));

                ButtonPromptStringComponent.DrawString(spriteBatch, font, "[B]Cancel", new Vector2(screenRect.Right - 150, screenRect.Bottom - y - font.LineSpacing * 2) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));
                ButtonPromptStringComponent.DrawString(spriteBatch, font, "[X]Accept", new Vector2(screenRect.Right - 150, screenRect.Bottom - y - font.LineSpacing) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1.0f)));
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Greedy word wrap: each word is added to the current line while the line stays under
        /// maxLineWidth, otherwise it starts a new line. Every word, the last one too, is followed
        /// by a space. The height counts only the inserted breaks, so text that fits on one line
        /// gives 0, and a first word that is too wide is itself preceded by a break.
        /// </summary>
        private StringH WrapText(String text, float maxLineWidth, SpriteFont spriteFont)
        {
            String[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;

            int height = 0;
            foreach (String word in words)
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

        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            // Rectangle is a struct passed by value, so applying the transition offset here does
            // not move the caller's screenRect.
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            // A 30% black copy offset by ShadowSize on both axes is drawn first so the panel
            // covers all of it except the lower-right edges.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.30f)));

            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);
            // The four outline strips lie inside the rectangle along its left, right, top and
            // bottom edges.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            // A copy of the text offset by 1 px down and right is drawn first in the back colour,
            // giving a drop shadow under the main text.
            position += TransitionCurrentPosition;

            Vector2 shadowPos = position;
            shadowPos.X += 1;
            shadowPos.Y += 1;

            spriteBatch.DrawString(font, text, shadowPos, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1.0f)));
        }

        /// <summary>
        /// Turns TransitionAlpha into 0..1 by dividing by 255 and then clamps it to [0, maxAlpha].
        /// Example: if TransitionAlpha is 255 and maxAlpha is 0.85, the result is 0.85.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float alpha = TransitionAlpha / 255f;

            if (alpha > maxAlpha)
                alpha = maxAlpha;

            if (alpha < 0)
                alpha = 0;

            return alpha;
        }

        /// <summary>
        /// Draws only the four frame edges, all inside the given bounds. Offsets and sizes are cut
        /// to whole pixels.
        /// </summary>
        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;

            Rectangle top = new Rectangle((int)x, (int)y, (int)width, thickness);
            Rectangle left = new Rectangle((int)x, (int)y, thickness, (int)height);
            Rectangle right = new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height);
            Rectangle bottom = new Rectangle((int)(x), (int)(y + height - thickness), (int)width, thickness);
            // c.A is the colour's byte alpha, so for the opaque colours passed here the cap is 255
            // and only the transition fade limits the alpha.
            spriteBatch.Draw(blank, top, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, left, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, right, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, bottom, new Color(c, GetAlpha(c.A)));
        }

    }

    /// <summary>
    /// A fixed mapping from rating labels to scores from 0 to 100 in steps of 25.
    /// </summary>
    public static class ReviewRatings
    {
        public static Dictionary<string, int> Key = new Dictionary<string, int>();
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so calling Init a second time raises an
        /// exception.
        /// </summary>
        public static void Init()
        {
            Key.Add("Terrible", 0);
            Key.Add("Bad", 25);
            Key.Add("Okay", 50);
            Key.Add("Good", 75);
            Key.Add("Awesome", 100);
        }
    }
}
