/*
 * Shows a popup panel of paired minimum and maximum feature filters (HD mode, players, co-op,
 * System Link, LIVE, LIVE co-op) that a gamepad user edits before returning to the game-sorting
 * screen. LoadContent seeds the twelve values from the first SortGamesScreen on the stack, builds
 * the MenuItem list, numbers each item within its row (group) and lays the rows out inside a
 * centred panel. Update reads the controlling player's pad and, on button edges, moves
 * currentSelection, toggles edit mode, or changes the selected value while keeping each row's
 * minimum no greater than its maximum. Accepting copies the values back to SortGamesScreen, and
 * both accept and cancel restamp TimeSinceStart on other known screens before exiting. Draw
 * renders everything shifted by the transition position and faded by the transition alpha.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameFinder;

namespace GameFinder
{
    public class FeatureSelectionScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Holds twelve entries after LoadContent, in min/max pairs; AddValueToSelection relies on
        /// each row's minimum sitting directly before its maximum in this list.
        /// </summary>
        private List<MenuItem> menuItems = new List<MenuItem>();
        /// <summary>
        /// Holds one ItemGroup per distinct MenuItem.Group value; groupMembers is the row's item
        /// count, used to wrap and clamp currentSelection.X.
        /// </summary>
        private List<ItemGroup> groups = new List<ItemGroup>();
        
        ContentManager content;
        SpriteFont font;

        /// <summary>
        /// Vertical pitch in pixels between rows; the final layout puts row n at screenRect.Y + 30
        /// + n * 40.
        /// </summary>
        int SpaceBetweenItems = 40;

        /// <summary>
        /// Environment.TickCount stamp taken at construction; Update ignores all pad input until
        /// 500 ms after it.
        /// </summary>
        public int TimeSinceStart = 0;

        /// <summary>
        /// X is the item's slot within its row (matched against GroupX), Y is the row (matched
        /// against Group); both are compared with integer item fields.
        /// </summary>
        Vector2 currentSelection = Vector2.Zero;

        Rectangle screenRect;
        Rectangle safeRect;

        GamePadState prevGamePadState;

        /// <summary>
        /// Edit mode: while true, stick and D-pad presses change the selected value instead of
        /// moving the selection, and the selection frame is drawn red instead of yellow.
        /// </summary>
        bool SelectedSomething;

        /// <summary>
        /// Texture stretched into every filled box and outline strip drawn by the helpers below.
        /// </summary>
        Texture2D blank;

        #endregion

        /// <summary>
        /// Pairs wrapped text with the extra height, in pixels, that WrapText counted for its line
        /// breaks.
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

        #region Initialization

        public FeatureSelectionScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // The transition starts 100 pixels above the final spot; every draw helper adds
            // TransitionCurrentPosition to its coordinates.
            TransitionStartPosition = new Vector2(0.0f, -100f);
            TransitionEndPosition = Vector2.Zero;

            // Start of the 500 ms input delay checked in Update.
            TimeSinceStart = Environment.TickCount;
        }

        #endregion

        #region Load Content

        public override void LoadContent()
        {
            base.LoadContent();

            // The ContentManager is created once and reused if LoadContent runs again;
            // UnloadContent releases everything loaded through it.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            font = content.Load<SpriteFont>("SortGamesFont");

            blank = content.Load<Texture2D>("blank");

            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            const int s_width = 750;
            const int s_height = 300;
            
            // Centres a 750 by 300 panel on the title-safe area; for a safe area centred at (640,
            // 360) the panel is (265, 210, 750, 300).
            screenRect = new Rectangle(safeRect.Center.X - (s_width / 2), safeRect.Center.Y - (s_height / 2), s_width, s_height);
            
            int groupID_current = 0;
            int displayElement_Y = screenRect.Top + 30 + (groupID_current) * SpaceBetweenItems;
            int displayElement_Left = screenRect.Left + 30;
            int displayElement_Right = screenRect.Left + 400;
            // item_height is 32 (40 * 0.8); it only advances the starting positions passed to each
            // MenuItem, and the layout loop at the end reassigns every Position.
            int item_height = (int)((float)SpaceBetweenItems * 0.8f);
            
            //these are the actual values that appear in the displayed elements

            int current_Min_HD = 1;
            // Defaults used when no SortGamesScreen is on the stack; each matches the limits given
            // to its item below, except the HD minimum of 1 against a lower limit of 0.
            int current_Max_HD = 6;
            int current_Min_Players = 1;
            int current_Max_Players = 4;
            int current_Min_CoOp = 0;
            int current_Max_CoOp = 4;
            int current_Min_SystemLink = 0;
            int current_Max_SystemLink = 31;
            int current_Min_LIVE = 0;
            int current_Max_LIVE = 31;
            int current_Min_LIVE_CoOp = 0;
            int current_Max_LIVE_CoOp = 31;

            // Takes the current filter from the first SortGamesScreen found; accepting this popup
            // writes these same twelve values back to it.
            foreach (GameScreen gs in ScreenManager.GetScreens())
            {
                if (gs is SortGamesScreen)
                {
                    var sgs = gs as SortGamesScreen;
                    current_Max_CoOp = sgs.Features_MaxCoOp;
                    current_Max_HD = sgs.Features_MaxHD;
                    current_Max_LIVE = sgs.Features_MaxLIVE;
                    current_Max_LIVE_CoOp = sgs.Features_MaxLIVECoOp;
                    current_Max_Players = sgs.Features_MaxPlayers;
                    current_Max_SystemLink = sgs.Features_MaxSysLink;
                    current_Min_CoOp = sgs.Features_MinCoOp;
                    current_Min_HD = sgs.Features_MinHD;
                    current_Min_LIVE = sgs.Features_MinLIVE;
                    current_Min_LIVE_CoOp = sgs.Features_MinLIVECoOp;
                    current_Min_Players = sgs.Features_MinPlayers;
                    current_Min_SystemLink = sgs.Features_MinSysLink;
                    break;
                }
            }
            // HD
            menuItems.Add(new MenuItem(MenuItemTag.MinHD, "Minimum HD mode: ", groupID_current, 0, 6, current_Min_HD, new Vector2(displayElement_Left, displayElement_Y)));
            // Each MenuItem gets a tag, label, row, lower limit, upper limit, current value and
            // starting position; the HD values 0 to 6 are indexes that GetHDResolutionFromIndex
            // turns into names.
            menuItems.Add(new MenuItem(MenuItemTag.MaxHD, "Maximum HD mode: ", groupID_current, 0, 6, current_Max_HD, new Vector2(displayElement_Right, displayElement_Y)));

            groupID_current++;
            displayElement_Y += item_height;

            // PLAYERS
            menuItems.Add(new MenuItem(MenuItemTag.MinPlayers, "Minimum players: ", groupID_current, 1, 4, current_Min_Players, new Vector2(displayElement_Left, displayElement_Y)));
            menuItems.Add(new MenuItem(MenuItemTag.MaxPlayers, "Maximum players: ", groupID_current, 1, 4, current_Max_Players, new Vector2(displayElement_Right, displayElement_Y)));

            groupID_current++;
            displayElement_Y += item_height;

            // CO-OP
            menuItems.Add(new MenuItem(MenuItemTag.MinCoOp, "Minimum Co-op players: ", groupID_current, 0, 4, current_Min_CoOp, new Vector2(displayElement_Left, displayElement_Y)));
            menuItems.Add(new MenuItem(MenuItemTag.MaxCoOp, "Maximum Co-op players: ", groupID_current, 0, 4, current_Max_CoOp, new Vector2(displayElement_Right, displayElement_Y)));

            groupID_current++;
            displayElement_Y += item_height;

            // System Link
            menuItems.Add(new MenuItem(MenuItemTag.MinSysLink, "Minimum System Link players: ", groupID_current, 0, 31, current_Min_SystemLink, new Vector2(displayElement_Left, displayElement_Y)));
            menuItems.Add(new MenuItem(MenuItemTag.MaxSysLink, "Maximum System Link players: ", groupID_current, 0, 31, current_Max_SystemLink, new Vector2(displayElement_Right, displayElement_Y)));

            groupID_current++;
            displayElement_Y += item_height;
            
            // LIVE
            menuItems.Add(new MenuItem(MenuItemTag.MinLIVE, "Minimum LIVE players: ", groupID_current, 0, 31, current_Min_LIVE, new Vector2(displayElement_Left, displayElement_Y)));
            menuItems.Add(new MenuItem(MenuItemTag.MaxLIVE, "Maximum LIVE players: ", groupID_current, 0, 31, current_Max_LIVE, new Vector2(displayElement_Right, displayElement_Y)));

            groupID_current++;
            displayElement_Y += item_height;

            // LIVE CO-OP
            menuItems.Add(new MenuItem(MenuItemTag.MinLIVECoOp, "Minimum LIVE Co-op: ", groupID_current, 0, 31, current_Min_LIVE_CoOp, new Vector2(displayElement_Left, displayElement_Y)));
            menuItems.Add(new MenuItem(MenuItemTag.MaxLIVECoOp, "Maximum LIVE Co-Op: ", groupID_current, 0, 31, current_Max_LIVE_CoOp, new Vector2(displayElement_Right, displayElement_Y)));

            groupID_current++;
            displayElement_Y += item_height;

            // Builds DrawText before layout; the layout loop itself measures the plain label text,
            // not DrawText.
            UpdateMenuItemTexts();

            // Numbers each item within its row in list order: the first item of a row creates its
            // ItemGroup and gets GroupX 0, the next finds that group and gets 1, and so on. With
            // this list, each of the six rows ends with groupMembers 2.
            Boolean bGroupFound = false;
            foreach (MenuItem mi in menuItems)
            {
                bGroupFound = false;
                for (int ig = 0; ig < groups.Count; ig++)
                {
                    if (groups[ig].groupID == mi.Group)
                    {
                        bGroupFound = true;
                        mi.GroupX = groups[ig].groupMembers;
                        groups[ig].groupMembers += 1;
                    }
                }

                if (bGroupFound == false)
                {
                    var ig = new ItemGroup();
                    ig.groupMembers = 0;
                    ig.groupID = mi.Group;
                    ig.curGroupIncrement = 0;
                    mi.GroupX = ig.groupMembers;
                    ig.groupMembers += 1;
                    groups.Add(ig);
                }
            }

            // So we don't have separate calcs for menu items that go on the same line (a group)
            int spaceBetweenGroupedItems = 35;

            // Recomputes every Position: the first item of a row starts 30 pixels inside the
            // panel's left edge, and each following item in the same row starts after the previous
            // label's measured width plus 35 pixels. For example, with the panel at X 265 and a
            // minimum label 180 pixels wide, the maximum lands at 265 + 30 + 180 + 35 = 510.
            for (int i = 0; i < menuItems.Count; i++)
            {
                // The inner loop only finds the item's own group, which supplies groupID for the
                // row's Y.
                foreach (ItemGroup ig in groups)
                {
                    if (ig.groupID == menuItems[i].Group)
                    {
                        int spaceBetweenRows = SpaceBetweenItems;
                        // GEnerate X and Y values and apply to display elements
                        int X_value = screenRect.X + 30;

                        if (i > 0)
                        {
                            if (menuItems[i - 1].Group == menuItems[i].Group)
                            {
                                X_value = (int)menuItems[i - 1].Position.X + (int)font.MeasureString(menuItems[i - 1].text).X + spaceBetweenGroupedItems;
                            }
                        }

                        menuItems[i].Position = new Vector2(X_value, screenRect.Y + 30 + ((ig.groupID) * spaceBetweenRows));

                        // Items carrying one of the price tags are lifted one row above their
                        // group's row.
                        if (menuItems[i].menuItemTag == MenuItemTag.Price200 || menuItems[i].menuItemTag == MenuItemTag.Price400 || menuItems[i].menuItemTag == MenuItemTag.Price800)
                        {
                            menuItems[i].Position.Y -= spaceBetweenRows;
                        }

                        // Counts how many of the group's items have been placed.
                        ig.curGroupIncrement += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Clamps currentSelection.X to the current row's member count. With KeepAtEnds false an
        /// overshoot wraps to slot 0, which moving right uses; with true it snaps to the last slot,
        /// which row changes use, so moving from slot 1 into a one-item row lands on slot 0. Values
        /// below 0 are not touched here.
        /// </summary>
        void KeepSelectionInGroupRange(bool KeepAtEnds)
        {
            foreach (ItemGroup i in groups)
            {
                if (i.groupID == currentSelection.Y)
                {
                    if (currentSelection.X > i.groupMembers - 1)
                    {
                        if (KeepAtEnds == false)
                        {
                            currentSelection.X = 0;
                        }
                        else
                        {
                            currentSelection.X = i.groupMembers - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes the selected value by what, clamps it into the item's limits, then keeps the
        /// pair ordered: a slot-0 item can't exceed the item after it and a slot-1 item can't fall
        /// below the item before it. For example, with players 2 to 3, two presses up on the
        /// minimum give 3, then 4, which is clamped to the limit 4 and then down to 3. Items whose
        /// value can't change toggle Enabled instead.
        /// </summary>
        void AddValueToSelection(int what)
        {
            // i tracks the list index of mi so its partner can be read at i + 1 or i - 1.
            int i = 0;
            foreach (MenuItem mi in menuItems)
            {
                if (currentSelection.Y == mi.Group)
                {
                    if (currentSelection.X == mi.GroupX)
                    {
                        if (mi.CanChangeValue)
                        {
                            // Items with the popularity labels move ten per press.
                            if (mi.text == "Minimum Popularity: " || mi.text == "Maximum Popularity: ")
                            {
                                what = what * 10;
                            }
                            mi.CurValue += what;
                            if (mi.CurValue < mi.MinValue)
                            {
                                mi.CurValue = mi.MinValue;
                            }
                            if (mi.CurValue > mi.MaxValue)
                            {
                                mi.CurValue = mi.MaxValue;
                            }

                            if (mi.GroupX == 0)
                            {
                                int other = menuItems[i + 1].CurValue;
                                if (mi.CurValue > other)
                                {
                                    mi.CurValue = other;
                                }
                            }
                            if (mi.GroupX == 1)
                            {
                                int other = menuItems[i - 1].CurValue;
                                if (mi.CurValue < other)
                                {
                                    mi.CurValue = other;
                                }
                            }

                            // Refreshes the labels and stops at the first matching item.
                            UpdateMenuItemTexts();
                            break;
                        }
                        else
                        {
                            mi.Enabled = !mi.Enabled;
                            break;
                        }
                    }
                }

                i++;
            }
        }
        /// <summary>
        /// Returns the first item at the selection's row and slot, or null when none matches.
        /// </summary>
        MenuItem CurrentlySelectedMenuItem()
        {
            foreach (MenuItem mi in menuItems)
            {
                if (currentSelection.Y == mi.Group)
                {
                    if (currentSelection.X == mi.GroupX)
                    {
                        return mi;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds DrawText for value items as label plus number; the two HD items then get label
        /// plus resolution name instead. Other items keep whatever DrawText they already have.
        /// </summary>
        void UpdateMenuItemTexts()
        {
            foreach (MenuItem mi in menuItems)
            {
                if (mi.CanChangeValue)
                {
                    mi.DrawText = mi.text + mi.CurValue.ToString();
                }
                if (mi.text == "Maximum HD mode: " || mi.text == "Minimum HD mode: ")
                {
                    mi.DrawText = mi.text + GetHDResolutionFromIndex(mi.CurValue);
                }
            }
        }

        /// <summary>
        /// Steps the HDResoluton enum index times from r480i and drops the first character of the
        /// value's name, so index 0 gives "480i".
        /// </summary>
        string GetHDResolutionFromIndex(int index)
        {
            HDResoluton this_one = HDResoluton.r480i;

            for (int i = 0; i < index; i++)
            {
                this_one++;
            }

            string res = this_one.ToString();
            res = res.Substring(1, res.Length - 1);

            return res;
        }

        /// <summary>
        /// Moves the selection one row up (y == -1) or down (y == 1). An entry in
        /// Genres.MovementOverrides matching the current position and direction sends the selection
        /// straight to its mapped position; otherwise the row wraps at either end and X is clamped
        /// into the new row.
        /// </summary>
        void MoveUpDown(int y)
        {
            Vector2GPosDirection dir = Vector2GPosDirection.UpMovement;
            if (y == 1)
            {
                dir = Vector2GPosDirection.DownMovement;
            }

            Vector2GPos gPosTemp = null;
            Vector2? vectorResult = null;

            // If several entries match, the last one seen wins.
            foreach (KeyValuePair<Vector2GPos, Vector2> kvp in Genres.MovementOverrides)
            {
                if (kvp.Key.Position == currentSelection && kvp.Key.Direction == dir)
                {
                    gPosTemp = kvp.Key;
                    vectorResult = kvp.Value;
                }
            }

            if (gPosTemp != null && vectorResult != null)
            {
                currentSelection = (Vector2)vectorResult;
            }
            else
            {
                if (y == -1)
                {
                    currentSelection.Y -= 1;
                    if (currentSelection.Y < 0)
                    {
                        currentSelection.Y = groups.Count - 1;
                    }

                    KeepSelectionInGroupRange(true);
                }
                if (y == 1)
                {
                    currentSelection.Y += 1;
                    if (currentSelection.Y > groups.Count - 1)
                    {
                        currentSelection.Y = 0;
                    }

                    KeepSelectionInGroupRange(true);
                }
            }
        }

        /// <summary>
        /// Collects the labels of enabled items tagged Genre, in list order.
        /// </summary>
        List<string> GetSelectedGenres()
        {
            List<string> retVal = new List<string>();

            foreach (MenuItem mi in menuItems)
            {
                if (mi.menuItemTag == MenuItemTag.Genre)
                {
                    if (mi.Enabled)
                    {
                        retVal.Add(mi.text);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the value of the first item with the tag, or 0 when no item has it.
        /// </summary>
        int GetValue(MenuItemTag mit)
        {
            foreach(MenuItem mi in menuItems)
            {
                if(mi.menuItemTag == mit)
                {
                    return mi.CurValue;
                }
            }

            return 0;
        }

        #endregion

        #region Update and Draw

        public override void UnloadContent()
        {
            base.UnloadContent();
            // Releases every asset loaded through this screen's own ContentManager.
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Pad input is read only while the screen is active and at least 500 ms have passed
            // since TimeSinceStart.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500)
            {
                // ControllingPlayer must hold a value here; reading Value from an empty nullable
                // throws InvalidOperationException.
                PlayerIndex playerIndex = ControllingPlayer.Value;

                GamePadState gamePadState = GamePad.GetState(playerIndex);

                // A acts on the press edge only: for a value item it toggles edit mode, for any
                // other item it toggles Enabled.
                if (gamePadState.IsButtonDown(Buttons.A))
                {
                    if (prevGamePadState.IsButtonUp(Buttons.A))
                    {
                        if (CurrentlySelectedMenuItem().CanChangeValue)
                        {
                            SelectedSomething = !SelectedSomething;
                        }
                        else
                        {
                            CurrentlySelectedMenuItem().Enabled = !CurrentlySelectedMenuItem().Enabled;
                        }
                    }
                }

                // Accept restamps TimeSinceStart on each listed screen type, writes all twelve
                // values back to every SortGamesScreen on the stack through GetValue, then closes
                // this popup.
                if (gamePadState.IsButtonDown(Buttons.X))//accept
                {
                    foreach (GameScreen gs in ScreenManager.GetScreens())
                    {
                        if (gs is MainGameMenuScreen)
                        {
                            var mgms = gs as MainGameMenuScreen;
                            mgms.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is GameplayScreen)
                        {
                            var mgms = gs as GameplayScreen;
                            mgms.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is ReviewGameScreen)
                        {
                            var rgs = gs as ReviewGameScreen;
                            rgs.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is SortGamesScreen)
                        {
                            var sgs = gs as SortGamesScreen;
                            sgs.TimeSinceStart = Environment.TickCount;
                            sgs.Features_MaxCoOp = GetValue(MenuItemTag.MaxCoOp);
                            sgs.Features_MaxHD = GetValue(MenuItemTag.MaxHD);
                            sgs.Features_MaxLIVE = GetValue(MenuItemTag.MaxLIVE);
                            sgs.Features_MaxLIVECoOp = GetValue(MenuItemTag.MaxLIVECoOp);
                            sgs.Features_MaxPlayers = GetValue(MenuItemTag.MaxPlayers);
                            sgs.Features_MaxSysLink = GetValue(MenuItemTag.MaxSysLink);
                            sgs.Features_MinCoOp = GetValue(MenuItemTag.MinCoOp);
                            sgs.Features_MinHD = GetValue(MenuItemTag.MinHD);
                            sgs.Features_MinLIVE = GetValue(MenuItemTag.MinLIVE);
                            sgs.Features_MinLIVECoOp = GetValue(MenuItemTag.MinLIVECoOp);
                            sgs.Features_MinPlayers = GetValue(MenuItemTag.MinPlayers);
                            sgs.Features_MinSysLink = GetValue(MenuItemTag.MinSysLink);
                        }

                        if (gs is NXEScreen)
                        {
                            var sgs = gs as NXEScreen;
                            sgs.TimeSinceStart = Environment.TickCount;
                        }
                    }
                    ExitScreen();
                }

                // Cancel leaves the sort screen's values as they were.
                if (gamePadState.IsButtonDown(Buttons.B)) //cancel
                {
                    // Restamps TimeSinceStart on the same screen types as accept, then closes the
                    // popup.
                    foreach (GameScreen gs in ScreenManager.GetScreens())
                    {
                        if (gs is MainGameMenuScreen)
                        {
                            var mgms = gs as MainGameMenuScreen;
                            mgms.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is GameplayScreen)
                        {
                            var mgms = gs as GameplayScreen;
                            mgms.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is ReviewGameScreen)
                        {
                            var rgs = gs as ReviewGameScreen;
                            rgs.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is SortGamesScreen)
                        {
                            var sgs = gs as SortGamesScreen;
                            sgs.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is NXEScreen)
                        {
                            var sgs = gs as NXEScreen;
                            sgs.TimeSinceStart = Environment.TickCount;
                        }
                    }
                    ExitScreen();
                }

                // Right: in navigation mode moves one slot along the row, wrapping past the last
                // slot to 0; in edit mode adds 1 to the value. Stick and D-pad are each
                // edge-detected against the previous state.
                if (gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) || 
                    gamePadState.IsButtonDown(Buttons.DPadRight) && prevGamePadState.IsButtonUp(Buttons.DPadRight))
                {
                    if (!SelectedSomething)
                    {
                        currentSelection.X += 1;
                        KeepSelectionInGroupRange(false);
                    }
                    else
                    {
                        AddValueToSelection(1);
                    }
                }
                // Left: in navigation mode a slot below 0 wraps to the row's last slot; in edit
                // mode subtracts 1.
                if (gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) ||
                    gamePadState.IsButtonDown(Buttons.DPadLeft) && prevGamePadState.IsButtonUp(Buttons.DPadLeft))
                {
                    if (!SelectedSomething)
                    {
                        currentSelection.X -= 1;
                        if (currentSelection.X < 0)
                        {
                            foreach (ItemGroup ig in groups)
                            {
                                if (ig.groupID == currentSelection.Y)
                                {
                                    currentSelection.X = (ig.groupMembers - 1);
                                }
                            }
                        }
                    }
                    else
                    {
                        AddValueToSelection(-1);
                    }
                }

                // Up: rows wrap from 0 to the last row and X snaps into the new row; in edit mode
                // up adds 1, the same as right.
                if (gamePadState.IsButtonDown(Buttons.LeftThumbstickUp) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp) ||
                    gamePadState.IsButtonDown(Buttons.DPadUp) && prevGamePadState.IsButtonUp(Buttons.DPadUp))
                {
                    if (!SelectedSomething)
                    {
                        currentSelection.Y -= 1;
                        if (currentSelection.Y < 0)
                        {
                            currentSelection.Y = groups.Count - 1;
                        }

                        KeepSelectionInGroupRange(true);
                    }
                    else
                    {
                        AddValueToSelection(1);
                    }
                }

                // Down: wraps past the last row back to 0; in edit mode subtracts 1, the same as
                // left.
                if (gamePadState.IsButtonDown(Buttons.LeftThumbstickDown) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown) ||
                    gamePadState.IsButtonDown(Buttons.DPadDown) && prevGamePadState.IsButtonUp(Buttons.DPadDown))
                {
                    if (!SelectedSomething)
                    {
                        currentSelection.Y += 1;
                        if (currentSelection.Y > groups.Count - 1)
                        {
                            currentSelection.Y = 0;
                        }

                        KeepSelectionInGroupRange(true);
                    }
                    else
                    {
                        AddValueToSelection(-1);
                    }
                }

                // Stored only when input was processed, so edges are measured against the last
                // processed frame.
                prevGamePadState = gamePadState;
            }
        }


        /// <summary>
        /// Draws the panel, then each item with an optional green enabled frame and a yellow
        /// selection frame (red in edit mode), then the four button prompts along the panel's
        /// bottom.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            #region Outline
            DrawOutlinedBox(spriteBatch, blank, screenRect, 3, 6, Color.CornflowerBlue, Color.White);
            #endregion

            foreach (MenuItem mi in menuItems)
            {
                Vector2 pos = mi.Position;
                // Value items, and items with OverridePosOnly set, are drawn at OverridePosition
                // instead of the Position set by LoadContent's layout.
                if (mi.CanChangeValue || mi.OverridePosOnly)
                {
                    pos = mi.OverridePosition;
                }

                DrawOutlinedString(spriteBatch, font, mi.DrawText, pos, Color.White, Color.Black);

                if (mi.Enabled)
                {
                    int offset = 4;//4 pixels spare around all enabled elements.
                    DrawRectangle(spriteBatch, blank, 3, Color.Green, pos.X - offset, pos.Y - offset, font.MeasureString(mi.DrawText).X + (offset * 2), font.MeasureString(mi.DrawText).Y + (offset * 2));
                }

                if (currentSelection.Y == mi.Group)
                {
                    if (currentSelection.X == mi.GroupX)
                    {
                        Color clr = Color.Yellow;
                        if (SelectedSomething)
                        {
                            clr = Color.Red;
                        }

                        int offset = 3;//3 pixels spare around all selected elements.
                        DrawRectangle(spriteBatch, blank, 2, clr, pos.X - offset, pos.Y - offset, font.MeasureString(mi.DrawText).X + (offset * 2),font.MeasureString(mi.DrawText).Y + (offset*2));
                    }
                }
            }

            // Prompts fill the last two font lines above a 10-pixel bottom margin: the left pair
            // sits 3 pixels in from the panel's left edge, the right pair 150 pixels in from its
            // right edge. These calls add TransitionCurrentPosition themselves.
            int verticalOffsetFromBottom = 10;
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[A]Select / Deselect", new Vector2(screenRect.Left + 3, screenRect.Bottom - verticalOffsetFromBottom - (font.LineSpacing*2)) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[LTS]Move / Change Selection Value", new Vector2(screenRect.Left + 3, (screenRect.Bottom - verticalOffsetFromBottom - font.LineSpacing)) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[B]Cancel", new Vector2(screenRect.Right - 150, screenRect.Bottom - verticalOffsetFromBottom - (font.LineSpacing*2)) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[X]Accept", new Vector2(screenRect.Right - 150, screenRect.Bottom - verticalOffsetFromBottom - (font.LineSpacing)) + TransitionCurrentPosition, new Color(Color.White, GetAlpha(1f)));

            spriteBatch.End();
        }

        /// <summary>
        /// Greedy word wrap: a word stays on the current line while the line width plus the word's
        /// width is below maxLineWidth; otherwise a newline goes before it. Every word, including
        /// the last, is followed by a space. Height adds one LineSpacing per inserted break, so
        /// text that fits on one line returns 0, and a first word at least maxLineWidth wide gets a
        /// leading newline that counts as one break.
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;

            int Height = 0;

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
                    Height += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), Height);
        }
        #endregion

        #region DrawOutlinedBox
        /// <summary>
        /// Draws a translucent panel: a black shadow offset by ShadowSize at up to 30% alpha, the
        /// background, then four OutlineSize strips lying inside the rectangle's edges. Background
        /// and outline are capped at 85% alpha.
        /// </summary>
        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            // Rectangle is a struct passed by value, so this shift does not alter screenRect.
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(.85f));

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(.3f))); // Shadow
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor); //Background

            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);//left line (siting down)
            spriteBatch.Draw(blankTexture2D, new Rectangle((rectangle.X + rectangle.Width) - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);//right line (siting down)
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);//top line (sitting right)
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, (rectangle.Y + rectangle.Height) - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);//bottom line (sitting right)
        }

        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            // Applies the slide transition to the caller's position.
            position += TransitionCurrentPosition;

            // Shade
            Vector2 shadePosition = position;
            // The shade copy sits one pixel right and down at up to 75% alpha and is drawn first,
            // so the text covers it.
            shadePosition.X += 1;
            shadePosition.Y += 1;
            spriteBatch.DrawString(font, text, shadePosition, new Color(backColor, GetAlpha(.75f)));

            //Type
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1)));
        }

        /// <summary>
        /// Divides TransitionAlpha by 255 and clamps the result to [0, maxAlpha]; for example,
        /// TransitionAlpha 255 with maxAlpha .85 returns .85.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float alpha = TransitionAlpha / 255.0f;
            float maxTransitionAlpha = alpha;

            if (maxTransitionAlpha > maxAlpha)
            {
                maxTransitionAlpha = maxAlpha;
            }
            if (maxTransitionAlpha < 0)
            {
                maxTransitionAlpha = 0.0f;
            }

            return maxTransitionAlpha;
        }

        /// <summary>
        /// Draws a hollow frame of four strips, each thickness pixels wide, lying inside (x, y,
        /// width, height). The cap passed to GetAlpha is c.A, a byte, so for opaque colours (A 255)
        /// only the transition alpha limits it. For example, a 100-pixel-wide label framed with
        /// offset 4 and thickness 3 puts the right strip at pos.X - 4 + 108 - 3 = pos.X + 101.
        /// </summary>
        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            // The transition offset is truncated to whole pixels before it is added, and each edge
            // is truncated again when the rectangles are built.
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;

            Rectangle top = new Rectangle((int)x, (int)y, (int)width, thickness);
            Rectangle left = new Rectangle((int)x, (int)y, thickness, (int)height);
            Rectangle right = new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height);
            Rectangle bottom = new Rectangle((int)x, (int)(y + height - thickness), (int)width, thickness);

            spriteBatch.Draw(blank, top, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, left, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, right, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, bottom, new Color(c, GetAlpha(c.A)));
        }

        #endregion
    }
}
