/*
 * Builds a popup filter panel for the game search. LoadContent lays out genre toggles, paired
 * minimum and maximum value rows, keyword and order triggers and price toggles as MenuItems, each
 * tagged with a row (Group) and a column within that row (GroupX). Update reads the controller and
 * moves currentSelection as a (column, row) pair, toggles items, or changes the value of the
 * selected pair while edit mode is on. UpdateMenuItemTexts renders changed values into DrawText,
 * and Draw paints the panel, each item and the selection frame. Pressing X gathers every value
 * through GetValue, GetSelection and GetSelectedGenres, hands them to GameBoxHolderForSortData and
 * opens a SearchingScreen.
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
using Microsoft.Xna.Framework.Media;
using static GameFinder.ButtonPromptsComponent;

namespace GameFinder
{
    /// <summary>
    /// All layout is computed once in LoadContent. After that only values, Enabled flags and the
    /// selection change, so items keep their positions for the life of the screen.
    /// </summary>
    public class SortGamesScreen_old : GameScreen
    {
        /// <summary>
        /// Size of the panel, which LoadContent centres on the title-safe area. With a width of
        /// 800, the 75% wrap limit for genre rows is 600 pixels.
        /// </summary>
        int screenWidth = 800;
        int screenHeight = 550;
        ContentManager content;
        Rectangle safeRect;
        Rectangle screenRect;

        /// <summary>
        /// Tick count in milliseconds taken at construction. Update accepts no input until 500 ms
        /// after this value.
        /// </summary>
        public int TimeSinceStart;

        SpriteFont font;
        Texture2D blank;
        /// <summary>
        /// Controller state from the last accepted frame. Comparing it with the current state makes
        /// each button act once per press.
        /// </summary>
        GamePadState prevGamePadState;

        /// <summary>
        /// Keyword text from the on-screen keyboard. It starts empty, is offered back as the
        /// default text on the next keyboard prompt, and is passed to SetData.
        /// </summary>
        string SearchTerms = "";

        /// <summary>
        /// Every item in creation order. AddValueToSelection relies on each minimum item being
        /// immediately followed by its maximum.
        /// </summary>
        List<MenuItem> menuItems = new List<MenuItem>();
        /// <summary>
        /// One entry per distinct Group value, in order of first appearance, holding its member
        /// count. Rows are numbered from 0 upward without gaps, so groups[i] describes row i.
        /// </summary>
        List<ItemGroup> groups = new List<ItemGroup>();
        /// <summary>
        /// Vertical pitch between rows in pixels for the flow layout. The explicit row positions
        /// below use 80 percent of it.
        /// </summary>
        int SpaceBetweenItems = 40;
        
        /// <summary>
        /// X is the column (GroupX) and Y is the row (Group) of the highlighted item. Both are
        /// whole numbers stored as floats.
        /// </summary>
        Vector2 currentSelection = Vector2.Zero;
        /// <summary>
        /// Edit mode. While true, directional input changes the selected item's value instead of
        /// moving the highlight, and Draw frames the highlight in red.
        /// </summary>
        bool SelectedSomething = false;

        /// <summary>
        /// Sort choice from 0 to 3, plus its reverse flag. Update reads both each frame for the
        /// Order label, and both are passed first to SetData.
        /// </summary>
        public int IndexOfSortMethodToUse;
        public bool IndexOfSortMethodToUse_Reversed;

        /// <summary>
        /// Slides in from 100 pixels above its rest position and fades in or out over half a second
        /// each way.
        /// </summary>
        public SortGamesScreen_old()
            : base()
        {
            IsPopup = true;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionStartPosition = new Vector2(0, -100);
            TransitionEndPosition = Vector2.Zero;
            TimeSinceStart = Environment.TickCount;
        }

        /// <summary>
        /// Copy of the prompt list taken on load and added back on unload.
        /// </summary>
        ButtonPromptsComponent.Button[] prevButtons;
        public override void LoadContent()
        {
            base.LoadContent();

            // Created only once, so a second load reuses the same ContentManager. UnloadContent
            // unloads it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The prompts are copied before ReleasePrompts runs, so UnloadContent can add them
            // back afterwards.
            prevButtons = new ButtonPromptsComponent.Button[this.ScreenManager.buttonComponent.buttonList.Count];
            this.ScreenManager.buttonComponent.buttonList.CopyTo(prevButtons);
            this.ScreenManager.buttonComponent.ReleasePrompts();

            font = content.Load<SpriteFont>("SortGamesFont");

            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            // Centres the panel on the title-safe area. For example, a safe area centred at (640,
            // 360) gives a panel at (240, 85), sized 800 by 550.
            screenRect = new Rectangle(safeRect.Center.X - (screenWidth / 2), safeRect.Center.Y - (screenHeight / 2), screenWidth, screenHeight);
            blank = content.Load<Texture2D>("blank");

            // Genre names flow into rows by accumulated text width. When the running width passes
            // 75% of the panel, the counter resets to zero and that name opens the next row. With
            // a 600-pixel limit and names 250, 250 and 150 wide, the third name brings the total
            // to 650 and starts row 1.
            int itemsAdded = 0;
            int currentGroup = 0;
            int width = 0;
            foreach (string item in Genres.list)
            {
                width += (int)font.MeasureString(item).X;
                if (width > screenRect.Width * 0.75f)
                {
                    width = 0;
                    currentGroup++;
                }

                menuItems.Add(new MenuItem(MenuItemTag.Genre, item, currentGroup));
                itemsAdded++;

            }
            // Moves past the last genre row so the fixed rows that follow get fresh row numbers.
            currentGroup++;
            
            // Generic craptons of type A
            #region Genre

            #region General Stuff

            int rowY = screenRect.Top + 30 + (currentGroup * SpaceBetweenItems);
            // Explicit left and right column positions for the paired rows. rowY starts at the
            // height the flow layout gives this row (panel top + 30 + row * 40), but then advances
            // by 32 pixels per row instead of 40.
            int leftX = screenRect.Left + 30;
            int rightX = screenRect.Left + 400;
            int rowSpacing = (int)(SpaceBetweenItems * 0.8f);

            // Minimum HD Mode
            menuItems.Add(new MenuItem(MenuItemTag.MinHD, "Minimum HD mode: ", currentGroup, 0, 6, 0, new Vector2(leftX, rowY)));
            // Maximum HD Mode
            menuItems.Add(new MenuItem(MenuItemTag.MaxHD, "Maximum HD mode: ", currentGroup, 0, 6, 6, new Vector2(rightX, rowY)));
            
            // Each pair occupies one row, with the minimum at GroupX 0 and the maximum at GroupX
            // 1. AddValueToSelection uses this layout to keep the minimum from rising above the
            // maximum.
            currentGroup++;
            rowY += rowSpacing;
            
            // Minimum Number of Players
            menuItems.Add(new MenuItem(MenuItemTag.MinPlayers, "Minimum players: ", currentGroup, 1, 4, 1, new Vector2(leftX, rowY)));
            // Maximum Number of Players
            menuItems.Add(new MenuItem(MenuItemTag.MaxPlayers, "Maximum players: ", currentGroup, 1, 4, 4, new Vector2(rightX, rowY)));

            currentGroup++;
            rowY += rowSpacing;

            // Minimum Number of Co-Op Players
            menuItems.Add(new MenuItem(MenuItemTag.MinCoOp, "Minimum Co-op players: ", currentGroup, 0, 4, 0, new Vector2(leftX, rowY)));
            // Maximum Number of Co-Op Players
            menuItems.Add(new MenuItem(MenuItemTag.MaxCoOp, "Maximum Co-op players: ", currentGroup, 0, 4, 4, new Vector2(rightX, rowY)));

            currentGroup++;
            rowY += rowSpacing;

            // Minimum Number of SysLink Players
            menuItems.Add(new MenuItem(MenuItemTag.MinSysLink, "Minimum System Link players: ", currentGroup, 0, 31, 0, new Vector2(leftX, rowY)));
            // Maximum Number of SysLink Players
            menuItems.Add(new MenuItem(MenuItemTag.MaxSysLink, "Maximum System Link players: ", currentGroup, 0, 31, 31, new Vector2(rightX, rowY)));

            currentGroup++;
            rowY += rowSpacing;

            // Minimum Number of LIVE Players
            menuItems.Add(new MenuItem(MenuItemTag.MinLIVE, "Minimum LIVE players: ", currentGroup, 0, 31, 0, new Vector2(leftX, rowY)));
            // Maximum Number of LIVE Players
            menuItems.Add(new MenuItem(MenuItemTag.MaxLIVE, "Maximum LIVE players: ", currentGroup, 0, 31, 31, new Vector2(rightX, rowY)));

            currentGroup++;
            rowY += rowSpacing;

            // Minimum Number of LIVE Co-Op Players
            menuItems.Add(new MenuItem(MenuItemTag.MinLIVECoOp, "Minimum LIVE Co-op: ", currentGroup, 0, 31, 0, new Vector2(leftX, rowY)));
            // Maximum Number of LIVE Co-Op Players
            menuItems.Add(new MenuItem(MenuItemTag.MaxLIVECoOp, "Maximum LIVE Co-Op: ", currentGroup, 0, 31, 31, new Vector2(rightX, rowY)));

            currentGroup++;
            rowY += rowSpacing;

            // Minimum Popularity
            menuItems.Add(new MenuItem(MenuItemTag.MinPop, "Minimum Popularity: ", currentGroup, 0, 100, 0, new Vector2(leftX, rowY)));
            // Maximum Popularity
            menuItems.Add(new MenuItem(MenuItemTag.MaxPop, "Maximum Popularity: ", currentGroup, 0, 100, 100, new Vector2(rightX, rowY)));

            currentGroup++;
            rowY += rowSpacing;
            // Five extra pixels separate the keyword and order row from the last pair.
            rowY += 5;
            #endregion


            // Text Search
            menuItems.Add(new MenuItem(MenuItemTag.TextSearch, "Keyword Search", currentGroup, new Vector2(leftX, rowY)));
            // Keyword Search and Order start disabled. Update treats them as one-shot triggers and
            // clears Enabled again as soon as A sets it.
            menuItems.Last().Enabled = false;

            // Order
            menuItems.Add(new MenuItem(MenuItemTag.Order, "Order: ", currentGroup, new Vector2(rightX - 100, rowY)));
            menuItems.Last().Enabled = false;

            // The price toggles get their own row number, but the positioning pass below draws
            // them one row higher.
            currentGroup++;
            
            // Price
            menuItems.Add(new MenuItem(MenuItemTag.Price200, "200 points (~$2.50)", currentGroup));
            menuItems.Add(new MenuItem(MenuItemTag.Price400, "400 points (~$5.00)", currentGroup));
            menuItems.Add(new MenuItem(MenuItemTag.Price800, "800 points (~$10.0)", currentGroup));

            // Leaves currentGroup one past the last row, so groups.Count ends up equal to it.
            currentGroup++;
            
            #endregion


            // determine number of members in groups
            foreach (MenuItem mi in menuItems)
            {
                // outer group loop
                bool MatchedAnotherItem = false;
                // Linear scan over the existing groups. A match gives the item the next column
                // index in its row, so GroupX numbers a row's items 0, 1, 2 in list order. For
                // example, the third genre in row 0 finds groupMembers at 2, takes GroupX 2 and
                // leaves the count at 3.
                for (int i = 0; i < groups.Count; i++)
                {
                    if (groups[i].groupID == mi.Group)
                    {
                        MatchedAnotherItem = true;
                        mi.GroupX = groups[i].groupMembers;
                        groups[i].groupMembers++;
                    }
                }
                // First item of a row: a new ItemGroup is added with this item at column 0 and a
                // member count of one.
                if (!MatchedAnotherItem)
                {
                    // this stuff hasnt been found in an obj compare - ie its new
                    ItemGroup newIG = new ItemGroup();
                    newIG.groupMembers = 0;
                    newIG.groupID = mi.Group;
                    newIG.curGroupIncrement = 0;
                    mi.GroupX = newIG.groupMembers;
                    newIG.groupMembers++;
                    groups.Add(newIG);
                }
            }
            //////////////////////////////////////////////////////////////////////////////////

            int xInc = 35;
            // A horizontal gap of 35 pixels between neighbours in a row, and the row pitch for y.
            int yInc = SpaceBetweenItems;
            //////////////////////////////////////////////////////////////////////////////////

            // detemine positioning of menu items
            int QueryID = 0;
            // Positions every item. The first item in a row starts 30 pixels inside the panel's
            // left edge. Each later item starts at the previous item's x plus the width of its
            // text plus 35. The y value is panel top + 30 + row * 40.
            foreach (MenuItem mi in menuItems)
            {
                foreach (ItemGroup ig in groups)
                {
                    if (ig.groupID == mi.Group)
                    {
                        int posX = screenRect.X + 30;

                        // if this isnt the first item in 
                        // involking group then inc xpos
                        if (QueryID > 0)
                        {
                            // QueryID is the index of mi in menuItems, so this compares mi with
                            // the item just before it. Rows were assigned in list order, so a
                            // match means that item is the left neighbour in the same row.
                            if (menuItems[QueryID - 1].Group == mi.Group)
                            {
                                // For example, a previous item at x 270 whose text measures 90
                                // pixels places this one at 270 + 90 + 35 = 395.
                                posX = (int)(menuItems[QueryID - 1].Position.X + (font.MeasureString(menuItems[QueryID - 1].text).X) + xInc);
                            }
                        }

                        // work out positioning of pos
                        mi.Position = new Vector2(posX,
                            screenRect.Y + 30 + (ig.groupID * (yInc))); // buffer + group * yspace

                        if(mi.menuItemTag == MenuItemTag.Price200 || mi.menuItemTag == MenuItemTag.Price400 || mi.menuItemTag == MenuItemTag.Price800)
                        {
                            // The price row is lifted by one row pitch, 40 pixels, so it takes the
                            // height the flow layout would give the row before it.
                            mi.Position.Y = mi.Position.Y - yInc;
                        }

                        ig.curGroupIncrement++;
                    }
                }
                QueryID++;
            }

            // Fills DrawText for the adjustable items before the first Draw.
            UpdateMenuItemTexts();
        }

        /// <summary>
        /// This method keeps the current selection in bounds
        /// </summary>
        void KeepSelectionInGroupRange(bool KeepAtEnds)
        {
            // Only the column is corrected, and only when it has run past the last member of the
            // current row. With KeepAtEnds false it wraps to 0, which is used when moving right.
            // With true it clamps to the last column, which is used when moving between rows of
            // different lengths. A negative column is left for the caller to handle.
            foreach (ItemGroup ig in groups)
            {
                if (ig.groupID == currentSelection.Y)
                {
                    if (currentSelection.X > ig.groupMembers - 1)
                    {
                        if (!KeepAtEnds)
                        {
                            currentSelection.X = 0;
                        }
                        else
                        {
                            currentSelection.X = ig.groupMembers - 1;
                        }

                    }
                }
            }
        }
        
        /// <summary>
        /// This method adds a value to the currently selected menu item
        /// so as to its value is picked up by the sorting algorithm
        /// </summary>
        /// <param name="what"></param>
        void AddValueToSelection(int what)
        {
           // Tracks the list position of mi, which is used below to reach the partner item of a
           // min/max pair.
           int IndexOfMenuItem = 0;
           foreach (MenuItem mi in menuItems)
           {
               // check selection
               if(currentSelection.Y == mi.Group && currentSelection.X == mi.GroupX)
               {
                   // Adjustable items change their value; any other item has its Enabled flag
                   // flipped instead. Update only calls this method in edit mode, and A enters
                   // edit mode only on adjustable items.
                   if (mi.CanChangeValue)
                   {
                       // dirty hack
                       // if the menu item is popularity then make this sucker move quicker
                       if (mi.text == "Minimum Popularity: " || mi.text == "Maximum Popularity: ")
                       {
                           // A step of 1 becomes 10, so popularity covers 0 to 100 in ten presses.
                           what *= 10;
                       }

                       // this item can be changed
                       mi.CurValue += what;
                       // Clamped to the item's own range first, then to its partner's value below.
                       if (mi.CurValue < mi.MinValue)
                           mi.CurValue = mi.MinValue;
                       if (mi.CurValue > mi.MaxValue)
                           mi.CurValue = mi.MaxValue;

                       // GroupX 0 takes its partner from the next list entry and GroupX 1 from the
                       // previous one. This holds because each pair is added minimum first, then
                       // maximum, alone in its row. For example, with both Minimum and Maximum
                       // players at 2, a +1 step on the minimum gives 3, which passes the 1..4
                       // range check and is then pulled back to 2.
                       if (mi.GroupX == 0)
                       {
                           // node is on the left hand side
                           // dont allow this node to go above its
                           // opposite half
                           int otherCurValue = menuItems[IndexOfMenuItem + 1].CurValue;
                           if (mi.CurValue > otherCurValue)
                               mi.CurValue = otherCurValue;
                       }
                       if (mi.GroupX == 1)
                       {
                           // node is on the right hand side
                           // dont allow this node to go below its
                           // opposite half
                           int otherCurValue = menuItems[IndexOfMenuItem - 1].CurValue;
                           if (mi.CurValue < otherCurValue)
                               mi.CurValue = otherCurValue;
                       }

                       // update text
                       UpdateMenuItemTexts();

                       // Returns right after the first match, so only the selected item changes.
                       return;
                   }
                   else
                   {
                       mi.Enabled = !mi.Enabled;
                       return;
                   }
               }

               IndexOfMenuItem++;
           }
        }

        /// <summary>
        /// Linear search for the item at the highlighted column and row. Returns the first match,
        /// or null when the highlight points at no item.
        /// </summary>
        MenuItem CurrentlySelectedMenuItem()
        {
            foreach (MenuItem mi in menuItems)
            {
                // check selection
                if (currentSelection.Y == mi.Group && currentSelection.X == mi.GroupX)
                {
                    return mi;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds DrawText from text and CurValue for every adjustable item. The two HD items are
        /// handled after that, so their resolution name replaces the number. Other items keep their
        /// DrawText unchanged.
        /// </summary>
        void UpdateMenuItemTexts()
        {
            foreach (MenuItem mi in menuItems)
            {
                if (mi.CanChangeValue)
                {
                    mi.DrawText = mi.text + mi.CurValue.ToString();
                }

                // dirty (and should be changed parameter name)
                // but black magic
                if (mi.text == "Maximum HD mode: " || mi.text == "Minimum HD mode: ")
                {
                    mi.DrawText = mi.text + GetHDResolutionFromIndex(mi.CurValue);
                }
            }
        }

        /// <summary>
        /// Turns an index into a resolution name by counting up from the r480i member of
        /// HDResoluton, then dropping the first character of the member name. For example, index 0
        /// gives "480i".
        /// </summary>
        string GetHDResolutionFromIndex(int index)
        {
            HDResoluton curBits = new HDResoluton();
            curBits = HDResoluton.r480i;
            for (int i = 0; i < index; i++)
            {
                curBits++;
            }
            string toSend = curBits.ToString();
            toSend = toSend.Substring(1, toSend.Length - 1);
            return toSend;
        }

        /// <summary>
        /// Starts the Sorting Games Proccess
        /// </summary>
        void SortGames()
        {
            // This screen offers no 80 or 240 point choice, so those prices stay in.
            GameBoxHolderForSortData.SetData(IndexOfSortMethodToUse_Reversed, IndexOfSortMethodToUse, SearchTerms, GetSelectedGenres(), GetValue(MenuItemTag.MinHD), GetValue(MenuItemTag.MaxHD), GetValue(MenuItemTag.MinPlayers), GetValue(MenuItemTag.MaxPlayers), GetValue(MenuItemTag.MinCoOp), GetValue(MenuItemTag.MaxCoOp), GetValue(MenuItemTag.MinSysLink), GetValue(MenuItemTag.MaxSysLink), GetValue(MenuItemTag.MinLIVE), GetValue(MenuItemTag.MaxLIVE), GetValue(MenuItemTag.MinLIVECoOp), GetValue(MenuItemTag.MaxLIVECoOp), GetValue(MenuItemTag.MinPop), GetValue(MenuItemTag.MaxPop), true, GetSelection(MenuItemTag.Price200), true, GetSelection(MenuItemTag.Price400), GetSelection(MenuItemTag.Price800));
            // Set after SetData, so the data is already stored by the time IsAvailable becomes
            // true.
            GameBoxHolderForSortData.IsAvailable = true;
            // The search screen is added on top of this one; this screen does not exit here.
            ScreenManager.AddScreen(new SearchingScreen(), ControllingPlayer);
        }

        /// <summary>
        /// gets the value from the given mit
        /// </summary>
        /// <param name="mit"></param>
        /// <returns></returns>
        int GetValue(MenuItemTag mit)
        {
            // Returns CurValue of the first item with the tag, or 0 when no item carries it. Each
            // range tag is used by exactly one item here.
            foreach (MenuItem mi in menuItems)
            {
                if (mi.menuItemTag == mit)
                {
                    return mi.CurValue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Gets the selection in a menu item keyed
        /// by identifying tag
        /// </summary>
        /// <param name="mit">Menu Item Tag</param>
        /// <returns>the bool whether it was selected or not</returns>
        bool GetSelection(MenuItemTag mit)
        {
            // Returns Enabled of the first item with the tag, or false when no item carries it.
            foreach (MenuItem mi in menuItems)
            {
                if (mi.menuItemTag == mit)
                {
                    return mi.Enabled;
                }
            }
            return false;
        }

        void MoveUpDown(int y)
        {
            // Any y other than 1 looks up upward overrides. Update calls this method only with -1
            // or 1.
            Vector2GPosDirection dirToGo = Vector2GPosDirection.UpMovement;
            if (y == 1)
                dirToGo = Vector2GPosDirection.DownMovement;

            // warping madness section
            Vector2GPos vgp = null;
            Vector2? vec = null;
            // MovementOverrides maps a (position, direction) pair to a target selection. The loop
            // does not break, so when several entries match, the last one wins.
            foreach (KeyValuePair<Vector2GPos, Vector2> kvp in Genres.MovementOverrides)
            {
                if (kvp.Key.Position == currentSelection && kvp.Key.Direction == dirToGo)
                {
                    vgp = kvp.Key;
                    vec = kvp.Value;
                }
            }

            // An override replaces the normal move entirely, including the wrap and the column
            // clamp below, so its target must be an existing column and row.
            if (vgp != null && vec != null)
            {
                // dirty teleportation fun 
                currentSelection = vec.Value;
                return; // do nothing else
            }
            
            // Without an override, rows wrap: up from row 0 goes to the last row, and down from
            // the last row goes to row 0. This relies on rows being numbered 0 to groups.Count -
            // 1.
            if (y == -1)
            {
                currentSelection.Y--;
                if (currentSelection.Y < 0)
                {
                    currentSelection.Y = groups.Count - 1;
                }

                // Clamping rather than wrapping keeps the highlight at the right end when the new
                // row is shorter. For example, column 4 of a genre row moving to a pair row
                // becomes column 1.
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

        List<string> GetSelectedGenres()
        {
            // Collects the text of each enabled genre item in list order. The list is empty when
            // no genre is enabled.
            List<string> strs = new List<string>();
            foreach (MenuItem mi in menuItems)
            {
                if (mi.menuItemTag == MenuItemTag.Genre && mi.Enabled == true)
                {
                    strs.Add(mi.text);
                }
            }

            return strs;
        }

        public override void UnloadContent()
        {
            // Releases the font and texture loaded through this screen's own ContentManager.
            base.UnloadContent();
            content.Unload();
            // Adds back the prompts copied in LoadContent.
            foreach (Button button in prevButtons)
            {
                ScreenManager.buttonComponent.AddPrompt(button);
            }

            // Sets TimeSinceStart to the current tick count on every open screen of the four
            // listed types.
            foreach (GameScreen gs in ScreenManager.GetScreens())
            {
                if (gs is MainGameMenuScreen)
                {
                    MainGameMenuScreen temp = gs as MainGameMenuScreen;
                    temp.TimeSinceStart = Environment.TickCount;
                }

                if (gs is GameplayScreen)
                {
                    GameplayScreen temp = gs as GameplayScreen;
                    temp.TimeSinceStart = Environment.TickCount;
                }

                if (gs is ReviewGameScreen)
                {
                    ReviewGameScreen temp = gs as ReviewGameScreen;
                    temp.TimeSinceStart = Environment.TickCount;
                }

                if (gs is SortGamesScreen)
                {
                    SortGamesScreen temp = gs as SortGamesScreen;
                    temp.TimeSinceStart = Environment.TickCount;
                }
            }
        }

        /// <summary>
        /// Set when the keyword item fires while the Guide is already showing. The keyboard then
        /// opens on the first frame after the Guide has closed.
        /// </summary>
        bool WaitingForKeyboard = false;
        /// <summary>
        /// Pending keyboard request, or null when none is outstanding.
        /// </summary>
        IAsyncResult keyboardResult;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Input is read only while the screen is active and at least 500 ms have passed since
            // TimeSinceStart. prevGamePadState is refreshed only inside this block. A button held
            // across a skipped stretch therefore counts as a new press if it was up on the last
            // accepted frame.
            if (IsActive && Environment.TickCount >= TimeSinceStart + 500)
            {
                // update order text
                GamePadState currentGamePadState = GamePad.GetState((PlayerIndex)ControllingPlayer);
                // Rewrites the Order item's label every frame from IndexOfSortMethodToUse, so a
                // value changed elsewhere appears without any extra call. Values outside 0 to 3
                // leave the name empty and show only the flag, as in "Order:  (reversed: False)".
                foreach (MenuItem mi in menuItems)
                {
                    if (mi.menuItemTag == MenuItemTag.Order)
                    {
                        string sortType = "";
                        switch (IndexOfSortMethodToUse)
                        {
                            case 0:
                                sortType = "Alphabetically by Title";
                                break;
                            case 1:
                                sortType = "Alphabetically by Developer";
                                break;
                            case 2:
                                sortType = "Popularity";
                                break;
                            case 3:
                                sortType = "Price";
                                break;
                        }

                        sortType += " (reversed: " + IndexOfSortMethodToUse_Reversed.ToString() + ")";
                        mi.DrawText = mi.text + sortType;
                        break;
                    }
                }
                // X starts the search on the press edge.
                if (currentGamePadState.IsButtonDown(Buttons.X) &&
                    prevGamePadState.IsButtonUp(Buttons.X))
                {
                    // start processing
                    SortGames();
                }

                // A toggles edit mode on an adjustable item, or flips Enabled on any other item.
                // For the keyword and order items, that Enabled flag is what the loop below reacts
                // to.
                if (currentGamePadState.IsButtonDown(Buttons.A) &&
                    prevGamePadState.IsButtonUp(Buttons.A))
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

                // handle menu item specific actions
                foreach (MenuItem mi in menuItems)
                {
                    // Keyword and Order act as buttons. Enabled is cleared at once, so each A
                    // press fires them once.
                    if (mi.menuItemTag == MenuItemTag.TextSearch && mi.Enabled)
                    {
                        mi.Enabled = false;
                        // BeginShowKeyboardInput is called only while the Guide is hidden.
                        // Otherwise the request waits in WaitingForKeyboard.
                        if (!Guide.IsVisible)
                            keyboardResult = Guide.BeginShowKeyboardInput(ControllingPlayer.Value, "Input your search terms", "", SearchTerms, null, null);
                        else
                            WaitingForKeyboard = true;
                    }

                    if (mi.menuItemTag == MenuItemTag.Order && mi.Enabled)
                    {
                        // Opens the order chooser with the current sort choice and reverse flag.
                        mi.Enabled = false;
                        // open up order stuff
                        ScreenManager.AddScreen(new OrderGameScreen(IndexOfSortMethodToUse, IndexOfSortMethodToUse_Reversed), ControllingPlayer);
                    }
                }

                // Deferred keyboard request from an earlier frame, opened once the Guide has
                // closed.
                if (WaitingForKeyboard && !Guide.IsVisible)
                {
                    keyboardResult = Guide.BeginShowKeyboardInput(ControllingPlayer.Value, "Input your comma separated search terms", "", SearchTerms, null, null);
                    WaitingForKeyboard = false;
                }
                
                // Polled each frame. The entered string replaces SearchTerms (a cancelled
                // keyboard gives null and keeps them), and the result is cleared so it is ended
                // only once.
                if (keyboardResult != null && keyboardResult.IsCompleted)
                {
                    string keyboardString = Guide.EndShowKeyboardInput(keyboardResult);
                    foreach (MenuItem mi in menuItems)
                    {
                        if (mi.menuItemTag == MenuItemTag.TextSearch && keyboardString != null)
                        {
                            SearchTerms = keyboardString;
                            break;
                        }
                    }
                    keyboardResult = null;
                }

                // B sets TimeSinceStart to now on the listed screens, as UnloadContent does. It
                // also restores an NXEScreen's IsDetail from prevIsDetail, then exits this screen.
                if (currentGamePadState.IsButtonDown(Buttons.B))
                {
                    foreach (GameScreen gs in ScreenManager.GetScreens())
                    {
                        if (gs is MainGameMenuScreen)
                        {
                            MainGameMenuScreen temp = gs as MainGameMenuScreen;
                            temp.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is GameplayScreen)
                        {
                            GameplayScreen temp = gs as GameplayScreen;
                            temp.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is ReviewGameScreen)
                        {
                            ReviewGameScreen temp = gs as ReviewGameScreen;
                            temp.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is SortGamesScreen)
                        {
                            SortGamesScreen temp = gs as SortGamesScreen;
                            temp.TimeSinceStart = Environment.TickCount;
                        }

                        if (gs is NXEScreen)
                        {
                            NXEScreen temp = gs as NXEScreen;
                            temp.TimeSinceStart = Environment.TickCount;
                            temp.IsDetail = temp.prevIsDetail;
                        }
                    }

                    ExitScreen();
                }

                #region Movement in Understood way

				// Right: outside edit mode the column advances and wraps to 0 past the row's end;
				// in edit mode it adds 1. The D-pad and the left stick count alike, each on its
				// own press edge.
				if (    (currentGamePadState.IsButtonDown(Buttons.DPadRight) &&
                        prevGamePadState.IsButtonUp(Buttons.DPadRight)) ||

                        (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) &&
                        prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight)))
                {
                    if (!SelectedSomething)
                    {
                        currentSelection.X++;
                        KeepSelectionInGroupRange(false);
                    }
                    else
                    {
                        AddValueToSelection(1);
                    }
                }

                // Left: the column wraps from 0 to the row's last member, found by scanning groups
                // for the current row. In edit mode it subtracts 1.
                if (    (currentGamePadState.IsButtonDown(Buttons.DPadLeft) &&
                        prevGamePadState.IsButtonUp(Buttons.DPadLeft)) ||

                        (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) &&
                        prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft)))
                {
                    if (!SelectedSomething)
                    {

                        currentSelection.X--;

                        if (currentSelection.X < 0)
                        {
                            foreach (ItemGroup ig in groups)
                            {
                                if (ig.groupID == currentSelection.Y)
                                {
                                    currentSelection.X = ig.groupMembers - 1;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        AddValueToSelection(-1);
                    }
                }

                // Up moves one row, or follows an override. In edit mode it adds 1, the same step
                // as right.
                if ((currentGamePadState.IsButtonDown(Buttons.DPadUp) &&
                     prevGamePadState.IsButtonUp(Buttons.DPadUp))  ||

                     (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickUp) &&
                     prevGamePadState.IsButtonUp(Buttons.LeftThumbstickUp)))
                {
                    if (!SelectedSomething)
                    {
                        MoveUpDown(-1);
                    }
                    else
                    {
                        AddValueToSelection(1);
                    }
                }
				
				// Down mirrors up, and in edit mode subtracts 1.
				if (    (currentGamePadState.IsButtonDown(Buttons.DPadDown) &&
                        prevGamePadState.IsButtonUp(Buttons.DPadDown)) ||

                        (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickDown) &&
                        prevGamePadState.IsButtonUp(Buttons.LeftThumbstickDown)))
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

				#endregion

                // Stored only on accepted frames; see the check at the top of this method.
                prevGamePadState = currentGamePadState;

            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending, so the colours built with alpha from GetAlpha fade as
            // straight alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Panel with a 3-pixel white outline and a 6-pixel drop shadow.
            DrawOutlinedBox(spriteBatch, blank, screenRect, 3, 6, Color.CornflowerBlue, Color.White);

            foreach (MenuItem item in menuItems)
            {
                Vector2 posToDrawString = item.Position;
                // Adjustable items and those flagged OverridePosOnly are drawn at OverridePosition
                // rather than at the flow-layout Position set in LoadContent.
                if (item.CanChangeValue || item.OverridePosOnly)
                {
                    posToDrawString = item.OverridePosition;
                }

                DrawOutlinedString(spriteBatch, font,
                    item.DrawText,
                    posToDrawString,
                    Color.White,
                    Color.Black);

                // Enabled items get a 3-pixel green frame placed 4 pixels outside the text bounds.
                if (item.Enabled)
                {
                    int bp = 4;
                    DrawRectangle(spriteBatch, blank, 3, Color.Green,
                        posToDrawString.X - bp,
                        posToDrawString.Y - bp,
                        (font.MeasureString(item.DrawText).X + bp * 2),
                        (font.MeasureString(item.DrawText).Y + bp * 2));
                }

                // The highlighted item gets a 2-pixel frame 3 pixels outside its text: yellow
                // normally, red in edit mode. It is drawn after the green frame, so it shows on
                // top where the two overlap.
                if (currentSelection.Y == item.Group)
                {
                    if (currentSelection.X == item.GroupX)
                    {
                        Color live = Color.Yellow;
                        if (SelectedSomething)
                        {
                            live = Color.Red;
                        }
                        int buffPixels = 3;
                        DrawRectangle(spriteBatch,
                            blank, 
                            2, 
                            live,
                            posToDrawString.X - buffPixels,
                            posToDrawString.Y - buffPixels,
                            (font.MeasureString(item.DrawText).X + buffPixels * 2),
                            (font.MeasureString(item.DrawText).Y + buffPixels * 2));
                    }
                }
            }
            
            //////////////////////////////////////////////////////////////////////////////////

            // draw prompts
            int aPixelsHigh = 10;
            // Prompts sit in two lines ending 10 pixels above the panel's bottom edge, at the left
            // side and 150 pixels in from the right. They add TransitionCurrentPosition themselves
            // because they do not go through the local drawing helpers.
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[A]Enable Feature / Select", (new Vector2(screenRect.Left + 3, screenRect.Bottom - aPixelsHigh - (font.LineSpacing * 2)) + TransitionCurrentPosition), new Color(Color.White, GetAlpha(1.0f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[LTS]Move Selection / Change Value of Selection", (new Vector2(screenRect.Left + 3, screenRect.Bottom - aPixelsHigh - (font.LineSpacing)) + TransitionCurrentPosition), new Color(Color.White, GetAlpha(1.0f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[B]Back", (new Vector2(screenRect.Right - 150, screenRect.Bottom - aPixelsHigh - (font.LineSpacing * 2)) + TransitionCurrentPosition), new Color(Color.White, GetAlpha(1.0f)));
            ButtonPromptStringComponent.DrawString(spriteBatch, font, "[X]Search!", (new Vector2(screenRect.Right - 150, screenRect.Bottom - aPixelsHigh - (font.LineSpacing)) + TransitionCurrentPosition), new Color(Color.White, GetAlpha(1.0f)));

            spriteBatch.End();
        }

        #region Locally Needed Function

        /// <summary>
        /// Result of WrapText: the wrapped string and the height its added lines take.
        /// </summary>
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

        /// <summary>
        /// Greedy word wrap. Words split on single spaces are appended with a trailing space while
        /// the line width plus the next word stays under maxLineWidth; otherwise the word starts a
        /// new line. The height adds LineSpacing once per inserted break, not for the first line.
        /// For example, with a limit of 100, a space of 5 and words 60 and 50 wide, 60 fits (line
        /// width 65), but 65 + 50 = 115 does not, so the second word wraps and the height is one
        /// LineSpacing.
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            string[] words = text.Split(' ');

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;
            int curHeight = 0;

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

                    curHeight += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), curHeight);
        }
    

        /// <summary>
        /// Shifts the rectangle by the transition offset. It then draws the shadow first, offset
        /// down-right by ShadowSize at alpha up to 0.3, so the filled box covers most of it. Four
        /// outline strips are drawn inside the box's edges; the box and outline both use alpha up
        /// to 0.85.
        /// </summary>
        void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;
            // overwrite colours with alpha 0.85 :3
            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            // draw drop shadow
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));

            // draw inner box
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height), BackgroundColor);

            // draw the on-edge thin rectangles
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        /// <summary>
        /// Draws the text twice: first a copy one pixel down-right in backColor at alpha up to
        /// 0.75, then the text itself on top. Both are shifted by the transition offset.
        /// </summary>
        void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, String text, Vector2 position, Color textColor, Color backColor)
        {
            position += TransitionCurrentPosition;
            Vector2 shadowpos = position;
            shadowpos.X += 1;
            shadowpos.Y += 1;
            spriteBatch.DrawString(font, text, shadowpos, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1f)));
        }

        /// <summary>
        /// Maps TransitionAlpha onto 0..1 by dividing by 255, then caps it at maxAlpha and floors
        /// it at 0. For example, TransitionAlpha 128 with maxAlpha 0.85 returns about 0.5.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float maxAlphaAllowed =  TransitionAlpha / 255.0f;
            float Alpha = maxAlphaAllowed;
            if(Alpha > maxAlpha)
            {
                Alpha = maxAlpha;
            }

            if(Alpha < 0)
            {
                Alpha = 0;
            }

            return Alpha;
        }

        /// <summary>
        /// Builds the outline from four strips of the given thickness inside the box bounds, offset
        /// by the transition. Position and size are truncated to whole pixels.
        /// </summary>
        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;
            Rectangle TopLine = new Rectangle((int)x, (int)y, (int)width, thickness);
            Rectangle LeftLine = new Rectangle((int)x, (int)y, thickness, (int)height);
            Rectangle RightLine = new Rectangle((int)(x + width - thickness), (int)y, thickness, (int)height);
            Rectangle BottomLine = new Rectangle((int)x, (int)(y + height - thickness), (int)width, thickness);
            
            // c.A is 255 for the opaque colours passed here, so the cap never binds and the strips
            // follow the transition fade alone.
            spriteBatch.Draw(blank, TopLine, new Color(c, GetAlpha(c.A * 1.0f)));
            spriteBatch.Draw(blank, LeftLine, new Color(c, GetAlpha(c.A * 1.0f)));
            spriteBatch.Draw(blank, RightLine, new Color(c, GetAlpha(c.A * 1.0f)));
            spriteBatch.Draw(blank, BottomLine, new Color(c, GetAlpha(c.A * 1.0f)));
        }
        #endregion

    }
}
