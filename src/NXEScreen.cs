/*
 * Shows the current game list as a horizontally scrolling row of cover boxes with a description
 * panel, driven by gamepad input. LoadContent saves the existing button prompts, loads assets and
 * builds one FlatGameBoxObject per GameBox.CurrentGameBoxList entry. Update reads newly pressed
 * buttons and held directions, moves Selection and a pixel scroll target, fades each box's alpha
 * toward its target, and rebuilds the boxes whenever the list's count changes. Draw turns each box
 * into a BoxToDraw whose size and curve-based shift come from its scrolled X, then paints them
 * right to left, each with a flipped, faded reflection drawn through the Disappear effect.
 * gameboxes and GameBox.CurrentGameBoxList are indexed in parallel, so the code expects them to
 * line up entry for entry.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    /// <summary>
    /// Screen that hosts the cover row; TransitionAlpha, TransitionCurrentPosition and IsActive,
    /// used by GetAlpha, the draw helpers and input, are not declared here.
    /// </summary>
    class NXEScreen : GameScreen
    {
        /// <summary>
        /// Boxes are laid out BoxWidth + BoxGap = 200 pixels apart, and each scroll step moves
        /// destOffsetPos by that same 200, so one step shifts the row by exactly one box.
        /// </summary>
        int BoxWidth = 175;
        int BoxGap = 25;
        /// <summary>
        /// Size of the window of boxes that Move and DoDetail fade in and out around Selection;
        /// Draw also adds it to the RT hint's X as a pixel offset.
        /// </summary>
        private const int MaxGamesInView = 15;

        /// <summary>
        /// Parallel to GameBox.CurrentGameBoxList: box i shows list entry i, and Update, Draw and
        /// DoDetail index both lists with the same i.
        /// </summary>
        List<FlatGameBoxObject> gameboxes = new List<FlatGameBoxObject>();
        private int Selection = 0;
        /// <summary>
        /// Prompts that were on screen before this one opened; B puts them back when the screen
        /// exits.
        /// </summary>
        List<ButtonPromptsComponent.Button> prevButtons = new List<ButtonPromptsComponent.Button>();

        /// <summary>
        /// TimeSinceMove stamps the last fresh press of a direction for the 650 ms hold delay;
        /// speed is how many pixels offsetPos moves per update toward destOffsetPos.
        /// </summary>
        int TimeSinceMove = 0;
        int speed = 10;

        /// <summary>
        /// offsetPos is the scroll currently drawn and destOffsetPos is where Move wants it; Draw
        /// adds offsetPos to every box's X.
        /// </summary>
        int offsetPos = 0;
        int destOffsetPos = 0;

        /// <summary>
        /// Pad state from the last active update, used to detect presses as up-to-down transitions.
        /// </summary>
        GamePadState prevGamePadState;

        Rectangle back;
        Texture2D disappearTex;
        Effect disappearEffect;

        /// <summary>
        /// Viewport grown by 200 pixels on every side; Draw skips any box whose rectangle is not
        /// wholly inside it.
        /// </summary>
        Rectangle viewportToDrawRect;

        SpriteFont font;

        /// <summary>
        /// Tick at which this screen started taking input; Update ignores the pad for 500 ms after
        /// it.
        /// </summary>
        public int TimeSinceStart = 0;

        Rectangle safeRect = new Rectangle();

        Texture2D background;
        /// <summary>
        /// destAlpha and curAlpha fade the shoulder and trigger hints, not the boxes.
        /// </summary>
        float destAlpha = 1.0f;
        float curAlpha = 0.0f;
        ContentManager content;


        Texture2D blankTex;

        Curve curve;

        /// <summary>
        /// Reused every frame: cleared and refilled with one entry per box in Draw.
        /// </summary>
        List<BoxToDraw> drawObjs = new List<BoxToDraw>();

        /// <summary>
        /// Keeps the caller's ContentManager for every load and sets half-second transitions on and
        /// off.
        /// </summary>
        public NXEScreen(ContentManager cnt)
        {
            content = cnt;
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            Sound.Play(SoundID.SwitchMenus);
            viewportToDrawRect = new Rectangle(ScreenManager.GraphicsDevice.Viewport.X, ScreenManager.GraphicsDevice.Viewport.Y, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            viewportToDrawRect.Inflate(200, 200);

            base.LoadContent();

            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // The prompts are copied before ReleasePrompts clears them, so B can restore the same
            // set when this screen exits.
            prevButtons = ScreenManager.buttonComponent.buttonList.ToList();
            ScreenManager.buttonComponent.ReleasePrompts(true);


            curve = content.Load<Curve>("nxeCurve");

            back = new Rectangle(ScreenManager.GraphicsDevice.Viewport.X, ScreenManager.GraphicsDevice.Viewport.Y, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);

            font = content.Load<SpriteFont>("nxeDescFont");

            background = content.Load<Texture2D>("nxe_background");

            disappearTex = content.Load<Texture2D>("disTex");
            disappearEffect = content.Load<Effect>("Disappear");
            // Applying the effect binds its sampler from this parameter.
            disappearEffect.Parameters["disTex"].SetValue(disappearTex);

            blankTex = content.Load<Texture2D>("blank");

            LBtexture = content.Load<Texture2D>("xboxControllerLeftShoulder");
            RBtexture = content.Load<Texture2D>("xboxControllerRightShoulder");
            RTtexture = content.Load<Texture2D>("xboxControllerRightTrigger");

            // safeRect must be set before InitBoxes, because box X positions start at
            // safeRect.Left.
            InitBoxes();
            CreateButtonPrompts();

            GameBox.LoadGameRatings();
            TimeSinceStart = Environment.TickCount;

            // Matching prevNumGames to the list now keeps the first Update from rebuilding the
            // boxes just made.
            prevNumGames = GameBox.CurrentGameBoxList.Count;
        }

        /// <summary>
        /// Adds four prompts in a 2×2 grid near the safe area's bottom-right: A and X in the left
        /// column at Right − 360, B and Y at Right − 200, with the A/B row 40 pixels below X/Y.
        /// </summary>
        private void CreateButtonPrompts()
        {
            Vector2 newSize = new Vector2(40.0f, 40.0f);
            ScreenManager.buttonComponent.AddPrompt("a", "Details", newSize, ScreenManager.Font,
                new Vector2(safeRect.Right - (360), safeRect.Bottom - 60));
            ScreenManager.buttonComponent.AddPrompt("b", "Back", newSize, ScreenManager.Font, new Vector2(safeRect.Right - 200, safeRect.Bottom - 60));

            ScreenManager.buttonComponent.AddPrompt("x", "Review", newSize, ScreenManager.Font,
                new Vector2(safeRect.Right - (360), safeRect.Bottom - 100));
            ScreenManager.buttonComponent.AddPrompt("y", "All Reviews", newSize, ScreenManager.Font, new Vector2(safeRect.Right - 200, safeRect.Bottom - 100));
        }

        /// <summary>
        /// Redraws only the star-rating textures of existing boxes, leaving position, selection and
        /// alpha alone; it stops at whichever of the two lists is shorter.
        /// </summary>
        public void InitBoxes(bool NoSelectionMod)
        {
            for (int i = 0; i < gameboxes.Count; i++)
            {
                if (i < GameBox.CurrentGameBoxList.Count)
                {
                    FlatGameBoxObject box = gameboxes[i];
                    // SmoothStep maps a 0–100 rating into a 20–100 fill, so a rating of 0 still
                    // gets a fill of 20; a rating of 50 gives 60.
                    int renderFill = (int)MathHelper.SmoothStep(20.0f, 100.0f, (GameBox.CurrentGameBoxList[i].GlobalRating * 0.01f));
                    box.RatingsTexture = StarRatingRenderComponent.DrawStarRatingToRenderTarget(ScreenManager.GraphicsDevice, ScreenManager.SpriteBatch, new Rectangle(0, 0, 200, 40), renderFill, false, true, 1.0f);
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Rebuilds every box from the list and puts the scroll and the selection back to the
        /// start.
        /// </summary>
        public void InitBoxes()
        {
            offsetPos = 0;
            destOffsetPos = 0;
            Selection = 0;

            gameboxes.Clear();

            for (int i = 0; i < GameBox.CurrentGameBoxList.Count; i++)
            {
                if (i < GameBox.CurrentGameBoxList.Count)
                {
                    FlatGameBoxObject box = new FlatGameBoxObject();

                    // Before scrolling, box i sits at safeRect.Left + 200·i; with Left at 64, box
                    // 3 is at 664.
                    int posx = safeRect.Left + (i * (BoxWidth + BoxGap));

                    box.position = new Vector2(posx, GetYByXPos(posx));
                    box.scale = GetHeightByX(posx);

                    box.texture = GameBox.CurrentGameBoxList[i].Texture;

                    // Boxes start invisible and fade in through the alpha step in Update.
                    box.alpha = 0.0f;

                    int renderFill = (int)MathHelper.SmoothStep(20.0f, 100.0f, (GameBox.CurrentGameBoxList[i].GlobalRating * 0.01f));
                    box.RatingsTexture = StarRatingRenderComponent.DrawStarRatingToRenderTarget(ScreenManager.GraphicsDevice, ScreenManager.SpriteBatch, new Rectangle(0, 0, 200, 40), renderFill, false, true, 1.0f);

                    // Only boxes from Selection through Selection + MaxGamesInView (16 of them
                    // while Selection is 0) get a visible target here; the others keep whatever
                    // destAlpha the object starts with.
                    if (i >= Selection && i <= Selection + MaxGamesInView)
                        box.destAlpha = 1.0f;

                    gameboxes.Add(box);
                }
                else
                    break;
            }
        }

        private int prevNumGames = 0;

        /// <summary>
        /// Every box gets the same Y of 200, whatever x is passed.
        /// </summary>
        private int GetYByXPos(int x)
        {
            return 200;
        }

        int TimeSinceTexCheck = 0;

        /// <summary>
        /// Shifts Selection by one box and sets the fade targets at both ends of the visible
        /// window; the scroll itself is only the change to destOffsetPos, which Update animates.
        /// The sound plays on every call, even when Selection cannot change.
        /// </summary>
        private void Move(bool isLeft, bool isRight)
        {
            Sound.Play(SoundID.MoveSelection);
            if (isLeft)
            {
                // Moving left: the box before the selection is set to fade in and the box
                // MaxGamesInView past it to fade out, then Selection and the scroll target step
                // back by one box.
                if (Selection - 1 >= 0)
                {
                    gameboxes[Selection - 1].destAlpha = 1.0f;
                }

                if (Selection + MaxGamesInView < gameboxes.Count)
                {
                    gameboxes[Selection + MaxGamesInView].destAlpha = 0.0f;
                }

                if (Selection > 0)
                {
                    Selection--;
                    destOffsetPos += BoxWidth + BoxGap;
                }
            }

            if (isRight)
            {
                // Moving right needs a box after the current one; at the last box the call only
                // plays the sound.
                if (Selection < gameboxes.Count - 1)
                {
                    if (Selection >= 0)
                    {
                        // The box being scrolled past fades out and the one MaxGamesInView ahead
                        // fades in, sliding the visible window one box right.
                        gameboxes[Selection].destAlpha = 0.0f;
                    }

                    if (Selection + MaxGamesInView < gameboxes.Count)
                    {
                        gameboxes[Selection + MaxGamesInView].destAlpha = 1.0f;
                    }

                    if (Selection < gameboxes.Count - 1)
                    {
                        Selection++;
                        destOffsetPos -= BoxWidth + BoxGap;
                    }
                }
            }
        }

        /// <summary>
        /// Scale drops by 0.01 for each pixel that x lies to the right of the safe area's centre,
        /// then is quartered; at the centre the result is 0.25, and 10 pixels to the right it is
        /// 0.9 × 0.25 = 0.225.
        /// </summary>
        private float GetHeightByX(int x)
        {
            float scale = 1.0f;
            int center = (safeRect.Center.X);
            if (x >= center)
            {
                for (int i = 0; i < (x - center); i++)
                {
                    scale -= 0.01f;
                }
            }
            else
            {
                for (int i = 0; i < (x - center); i++)
                {
                    scale += 0.01f;
                }
            }

            return scale * 0.25f;
        }

        /// <summary>
        /// prevIsDetail records detail mode when the sort screen opens; IsDetail says whether the
        /// description panel is shown.
        /// </summary>
        public bool prevIsDetail = false;
        /// <summary>
        /// isMoving stays set until 650 ms after the last fresh move; HaveHeld says a direction has
        /// been held since that move.
        /// </summary>
        bool isMoving = false;
        bool HaveHeld = false;
        public bool IsDetail = false;

        int millisecs = 0;
        /// <summary>
        /// smallMoveDelay stamps the last held repeat, keeping repeats at least 175 ms apart.
        /// </summary>
        int smallMoveDelay = 0;

        /// <summary>
        /// Applies the current IsDetail: opening hides the boxes after the selection and shows the
        /// description; closing hides the description and puts back the fade targets saved on
        /// opening. Callers flip IsDetail first.
        /// </summary>
        public void DoDetail()
        {
            if (IsDetail)
            {
                Sound.Play(SoundID.SelectGame);

                for (int i = Selection; i < (Selection + MaxGamesInView); i++)
                {
                    if (i < gameboxes.Count && i >= 0)
                    {
                        // Saving destAlpha lets closing detail restore the row to the same fade
                        // targets.
                        gameboxes[i].prevDestAlpha = gameboxes[i].destAlpha;
                        if (i > Selection)
                        {
                            gameboxes[i].destAlpha = 0.0f;
                        }
                        else
                        {
                            gameboxes[i].destAlpha = 1.0f;

                            // The loop starts at Selection and larger indices took the other
                            // branch, so i equals Selection here; the selected game's data and
                            // lock flag are captured for the description in Draw.
                            if (GameBox.CurrentGameBoxList[i] != null)
                            {
                                curGameData = GameBox.CurrentGameBoxList[i].gameData;
                                gameDataLocked = GameBox.CurrentGameBoxList[i].Locked;
                            }
                        }
                    }
                }

                descDestAlpha = 1.0f;
            }
            else
            {
                descDestAlpha = 0.0f;
                // Puts back the saved fade targets over the same window of boxes that opening
                // used.
                for (int i = Selection; i < (Selection + MaxGamesInView); i++)
                {
                    if (i < gameboxes.Count && i > 0)
                    {
                        gameboxes[i].destAlpha = gameboxes[i].prevDestAlpha;
                    }
                }
            }
        }

        /// <summary>
        /// Copied from the selected list entry when detail opens; Draw reads these copies, not the
        /// live entry, for the description text.
        /// </summary>
        private GameData_XML curGameData;
        private bool gameDataLocked = false;

        /// <summary>
        /// descAlpha fades toward descDestAlpha at 0.03 per update, just like the boxes.
        /// </summary>
        private float descDestAlpha = 0.0f;
        private float descAlpha = 0.0f;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Prompts are rebuilt when none are showing, this screen is not exiting and exactly
            // two screens are on the stack.
            if (!IsExiting && ScreenManager.buttonComponent.buttonList.Count == 0 && ScreenManager.GetScreens().Length == 2)
                CreateButtonPrompts();

            // Any change in the list's count leaves detail mode, restores the fade targets, then
            // rebuilds every box with Selection back at 0.
            if (GameBox.CurrentGameBoxList.Count != prevNumGames)
            {
                prevIsDetail = false;
                IsDetail = false;
                DoDetail();
                InitBoxes();
            }

            prevNumGames = GameBox.CurrentGameBoxList.Count;

            // Copies each list entry's current texture onto its box, so a cover that changes in
            // the list shows on screen; this relies on gameboxes being no longer than the list,
            // which InitBoxes keeps.
            if (Environment.TickCount >= TimeSinceTexCheck + 500)
            {
                int index = 0;
                foreach (FlatGameBoxObject box in gameboxes)
                {
                    box.texture = GameBox.CurrentGameBoxList[index].Texture;
                    index++;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            millisecs = Environment.TickCount;

            // Input is read only while the screen is active and 500 ms have passed since
            // TimeSinceStart; prevGamePadState and the scroll animation also update only inside
            // this block.
            if (IsActive && millisecs >= TimeSinceStart + 500)
            {
                GamePadState currentGamePadState = GamePad.GetState(ControllingPlayer.Value);

                // A toggles the description panel.
                if (currentGamePadState.IsButtonDown(Buttons.A) && prevGamePadState.IsButtonUp(Buttons.A))
                {
                    IsDetail = !IsDetail;
                    DoDetail();
                }

                // X opens a review screen for the selected game.
                if (currentGamePadState.IsButtonDown(Buttons.X) && prevGamePadState.IsButtonUp(Buttons.X))
                    ScreenManager.AddScreen(new ReviewGameScreen(GameBox.CurrentGameBoxList[Selection].gameData, false), ControllingPlayer);

                // The detail state is saved in prevIsDetail before the sort screen opens.
                if (currentGamePadState.IsButtonDown(Buttons.RightShoulder) && prevGamePadState.IsButtonUp(Buttons.RightShoulder))
                {
                    prevIsDetail = IsDetail;
                    ScreenManager.AddScreen(new SortGamesScreen(), ControllingPlayer);
                }

                if (currentGamePadState.IsButtonDown(Buttons.Y) && prevGamePadState.IsButtonUp(Buttons.Y) && GameBox.CurrentGameBoxList[Selection] != null)
                    ScreenManager.AddScreen(new AllReviewsScreen(GameBox.CurrentGameBoxList[Selection].gameData), ControllingPlayer);

                // Tell a Friend opens only for an unlocked selection, with a message that names
                // the game's title and price.
                if (currentGamePadState.IsButtonDown(Buttons.LeftShoulder) && prevGamePadState.IsButtonUp(Buttons.LeftShoulder) && GameBox.CurrentGameBoxList[Selection] != null && !GameBox.CurrentGameBoxList[Selection].Locked)
                    TellAFriend.BeginPrompt(ControllingPlayer.Value, "Check out " + GameBox.CurrentGameBoxList[Selection].gameData.Title + "! " +
                        "It's available on the Indie Games channel for " + GameBox.CurrentGameBoxList[Selection].gameData.Price + " points!");

                if (currentGamePadState.IsButtonDown(Buttons.B) && prevGamePadState.IsButtonUp(Buttons.B))
                {
                    // Outside detail, B leaves the screen; inside detail it only closes the panel.
                    if (!IsDetail)
                    {
                        ScreenManager.buttonComponent.ReleasePrompts(true);
                        // Each underlying menu, gameplay, review or sort screen gets its
                        // TimeSinceStart reset to now, the same field this screen uses to hold off
                        // input for 500 ms after opening.
                        foreach (GameScreen screen in ScreenManager.GetScreens())
                        {
                            if (screen is MainGameMenuScreen)
                            {
                                MainGameMenuScreen mgms = screen as MainGameMenuScreen;
                                mgms.TimeSinceStart = Environment.TickCount;
                            }

                            if (screen is GameplayScreen)
                            {
                                GameplayScreen gps = screen as GameplayScreen;
                                gps.TimeSinceStart = Environment.TickCount;
                            }

                            if (screen is ReviewGameScreen)
                            {
                                ReviewGameScreen rs = screen as ReviewGameScreen;
                                rs.TimeSinceStart = Environment.TickCount;
                            }

                            if (screen is SortGamesScreen)
                            {
                                SortGamesScreen torn = screen as SortGamesScreen;
                                torn.TimeSinceStart = Environment.TickCount;
                            }
                        }
                        // The prompts saved in LoadContent go back after ReleasePrompts has
                        // removed this screen's own.
                        foreach (ButtonPromptsComponent.Button button in prevButtons)
                        {
                            ScreenManager.buttonComponent.AddPrompt(button);
                        }

                        ExitScreen();
                    }
                    else
                    {
                        IsDetail = !IsDetail;
                        DoDetail();
                    }
                }

                // Left and Right record whether the D-pad or stick is held in that direction;
                // doMove below marks a new press in this update.
                bool Left = false;
                if (currentGamePadState.IsButtonDown(Buttons.DPadLeft) || currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft))
                    Left = true;

                bool Right = false;
                if (currentGamePadState.IsButtonDown(Buttons.DPadRight) || currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight))
                    Right = true;

                // Scrolling is disabled while the description panel is open.
                if ((Left || Right) && !IsDetail)
                {
                    bool doMove = false;
                    if (Left)
                    {
                        if (currentGamePadState.IsButtonDown(Buttons.DPadLeft) && prevGamePadState.IsButtonUp(Buttons.DPadLeft))
                            doMove = true;
                        else if (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft))
                            doMove = true;
                    }
                    else if (Right)
                    {
                        if (currentGamePadState.IsButtonDown(Buttons.DPadRight) && prevGamePadState.IsButtonUp(Buttons.DPadRight))
                            doMove = true;
                        else if (currentGamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight))
                            doMove = true;
                    }
                    // A move happens at once when nothing is moving or on a new press; otherwise a
                    // held direction repeats. Holding right from rest gives one move at t = 0,
                    // then repeats once t ≥ 650 ms, at least 175 ms apart.
                    if (!isMoving || (doMove && isMoving))
                    {
                        isMoving = true;
                        TimeSinceMove = millisecs;

                        HaveHeld = true;

                        Move(Left, Right);

                        speed = 10;
                    }
                    else if (isMoving && millisecs >= (TimeSinceMove + 650) && HaveHeld && millisecs >= smallMoveDelay + 175)
                    {
                        // Held repeats scroll faster: speed 18 for one move, and the right trigger
                        // adds moves to each repeat, three more at speed 72 above 0.75 or one more
                        // at 36 above 0.3.
                        speed = 18;
                        Move(Left, Right);

                        smallMoveDelay = millisecs;

                        float axis = currentGamePadState.Triggers.Right;
                        if (axis > 0.75f)
                        {
                            speed = 72;
                            Move(Left, Right);
                            Move(Left, Right);
                            Move(Left, Right);
                        }
                        else if (axis > 0.3f)
                        {
                            speed = 36;
                            Move(Left, Right);
                        }
                    }
                }
                else
                {
                    // Letting go ends the hold; isMoving clears only 650 ms after the last fresh
                    // move, and a quick re-press still moves through doMove.
                    HaveHeld = false;
                    if (millisecs >= (TimeSinceMove + 650))
                    {
                        isMoving = false;
                    }
                }

                // offsetPos steps by speed toward destOffsetPos; at speed 10, a 200-pixel move
                // lands exactly after 20 updates.
                if (offsetPos < destOffsetPos)
                {
                    offsetPos += speed;
                }
                if (offsetPos > destOffsetPos)
                {
                    offsetPos -= speed;
                }

                // Stored only here, so transitions are measured against the last active update.
                prevGamePadState = currentGamePadState;
            }

            //Handle Alpha
            int index2 = 0;
            // Runs every update, active or not, so fades continue while other screens cover this
            // one.
            foreach (FlatGameBoxObject box in gameboxes)
            {
                // Outside detail, each box meant to be visible is set to 0.75 and the selected one
                // to 1.0, so the selection stands out; boxes with targets at or below 0.1 are left
                // to fade out.
                if (!IsDetail)
                {
                    if (box.destAlpha > 0.1f && index2 != Selection)
                        box.destAlpha = 0.75f;
                    else if (box.destAlpha > 0.1f)
                        box.destAlpha = 1.0f;
                }

                // alpha moves 0.03 per update toward its target, then is clamped to 0–1; a full
                // fade from 0 to 1 takes 34 updates.
                if (box.alpha > box.destAlpha)
                    box.alpha -= 0.03f;

                if (box.alpha < box.destAlpha)
                    box.alpha += 0.03f;

                if (box.alpha > 1.0f)
                    box.alpha = 1.0f;

                if (box.alpha < 0.0f)
                    box.alpha = 0.0f;

                index2++;
            }

            if (descAlpha < descDestAlpha)
                descAlpha += 0.03f;

            if (descAlpha > descDestAlpha)
                descAlpha -= 0.03f;

            if (descAlpha > 1.0f)
                descAlpha = 1.0f;

            if (descAlpha < 0.0f)
                descAlpha = 0.0f;
        }

        /// <summary>
        /// Wrapped text plus the height WrapText counted for its line breaks.
        /// </summary>
        private class StringH
        {
            public String str;
            public int height;

            public StringH(string st, int h)
            {
                str = st;
                height = h;
            }
        }

        /// <summary>
        /// Draws the background, the description, the controller hints, then every box with its
        /// title, stars and reflection.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager.GraphicsDevice.Clear(Color.Black);

            SpriteBatch batch = ScreenManager.SpriteBatch;

            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The background covers the cleared screen at the transition's alpha.
            batch.Draw(background, back, new Color(Color.White, GetAlpha(1.0f)));

            // The description is drawn from the moment detail opens until it closes, and only once
            // curGameData has been captured.
            if (descDestAlpha > 0.05f && curGameData != null)
            {
                StringH strH = WrapText(curGameData.Description, 650, font);

                // The info line reads creator | genre | price MSP (approximate dollars) | rating%
                // (rating count); the rating parts come from the live selected entry.
                String str = curGameData.creatorName + " | " + curGameData.genre + " | " + curGameData.Price.ToString() + " MSP " + "(" + GetDollars(curGameData.Price) + ") | " + GameBox.CurrentGameBoxList[Selection].GlobalRating.ToString() + "%" + " (" + GameBox.CurrentGameBoxList[Selection].GlobalNumberOfRatings.ToString() + ")";
                // A locked game replaces both the info line and the wrapped description.
                if (gameDataLocked)
                {
                    str = "Locked";

                    strH = WrapText("Purchase the full version to see this game, and all of the others! In the full version you can review games, and share reviews over Xbox LIVE to see what other gamers think about the game!", 650, font);
                }
                // The info line sits 220 pixels below the safe top and the description 30 pixels
                // under it, both 340 pixels in from the safe left edge.
                DrawOutlinedString(batch, font, str, new Vector2(safeRect.Left + 340, safeRect.Top + 220), new Color(Color.White, GetAlpha(descAlpha)), new Color(Color.Black, GetAlpha(descAlpha)));
                DrawOutlinedString(batch, font, strH.str, new Vector2(safeRect.Left + 340, safeRect.Top + 250), new Color(Color.White, GetAlpha(descAlpha)), new Color(Color.Black, GetAlpha(descAlpha)));
            }

            #region Button Prompts

            // The controller hints fade 0.02 per draw toward 1 while the screen is active and
            // toward 0 otherwise, apart from the transition alpha.
            if (IsActive)
                destAlpha = 1.0f;
            else
                destAlpha = 0.0f;

            if (curAlpha < destAlpha)
                curAlpha += 0.02f;

            if (curAlpha > destAlpha)
                curAlpha -= 0.02f;

            if (curAlpha > 1.0f)
                curAlpha = 1.0f;

            if (curAlpha < 0.0f)
                curAlpha = 0.0f;

            // Hints are drawn at 30% of their textures' size, starting 150 pixels in from the safe
            // right edge.
            float Scale = 0.3f;
            int InitMove = 150;

            // The RT hint is shifted right by MaxGamesInView pixels and drawn 30 pixels below the
            // RB hint.
            batch.Draw(RTtexture, new Rectangle(safeRect.Right - InitMove + MaxGamesInView, safeRect.Top + 40, (int)(RTtexture.Width * Scale), (int)(RTtexture.Height * Scale)), new Color(Color.White, curAlpha));
            batch.DrawString(ScreenManager.Font, "Speed", new Vector2(safeRect.Right - InitMove + MaxGamesInView + (RTtexture.Width * Scale) + 10, safeRect.Top + 38), new Color(Color.White, curAlpha));

            batch.Draw(RBtexture, new Rectangle(safeRect.Right - InitMove, safeRect.Top + 10, (int)(RBtexture.Width * Scale), (int)(RBtexture.Height * Scale)), new Color(Color.White, curAlpha));
            batch.DrawString(ScreenManager.Font, "Sort", new Vector2(safeRect.Right - InitMove + (RBtexture.Width * Scale) + 10, safeRect.Top), new Color(Color.White, curAlpha));

            // The LB hint sits at the safe area's top-left.
            batch.Draw(LBtexture, new Rectangle(safeRect.Left, safeRect.Top + 10, (int)(RBtexture.Width * Scale), (int)(RBtexture.Height * Scale)), new Color(Color.White, curAlpha));
            batch.DrawString(ScreenManager.Font, "Tell a Friend", new Vector2(safeRect.Left + (LBtexture.Width * Scale) + 10, safeRect.Top), new Color(Color.White, curAlpha));

            batch.End();
            #endregion

            int index = 0;

            drawObjs.Clear();

            foreach (FlatGameBoxObject gameobject in gameboxes)
            {
                // size = (1.5 − (x + 1)/(0.8·width))/2 with x the scrolled X, so boxes shrink to
                // the right; with width 1152, a box at x 63 gets about 0.715 and one at 863 about
                // 0.281, and size reaches 0 near x = 1.2·width − 1.
                float size = 1.0f - ((gameobject.position.X + offsetPos + 1) / (safeRect.Width * 0.8f));
                size += 0.5f;
                size *= 0.5f;

                //"Drooping Effect"
                float readx = ((gameobject.position.X + offsetPos) / ((float)1280)) * 0.45f;
                float result = (float)curve.Evaluate(readx);
                result *= 1000;
                result -= 40;


                // The box is size times the texture's width and 0.8·size times its height, with
                // its top at Y + 150 − 0.2·size·height; a 200×280 cover at size 0.5 becomes
                // 100×112 with its top at 322.
                Rectangle destRect = new Rectangle((int)gameobject.position.X + offsetPos + (int)result, (int)(gameobject.position.Y + 150 - (gameobject.texture.Height * ((size * 0.2f)) * 1.0f)), (int)(gameobject.texture.Width * size), (int)(gameobject.texture.Height * ((size * 0.8f))));

                Color boxColor = new Color(Color.White, GetAlpha(gameobject.alpha));

                BoxToDraw draw = new BoxToDraw();
                draw.color = boxColor;
                draw.dest = destRect;
                draw.tex = gameobject.texture;
                draw.size = size;

                // The title and rating come from list entry index, which matches the box's
                // position.
                if (GameBox.CurrentGameBoxList[index] != null)
                {
                    draw.rating = GameBox.CurrentGameBoxList[index].GlobalRating;
                    if (!GameBox.CurrentGameBoxList[index].Locked)
                        draw.title = GameBox.CurrentGameBoxList[index].gameData.Title;
                    else
                    {
                        // Locked boxes are drawn 65% taller, 10% wider and 20 pixels higher, with
                        // the title Locked.
                        draw.title = "Locked";
                        draw.dest.Height = (int)(draw.dest.Height * 1.65f);

                        draw.dest.Width = (int)(draw.dest.Width * 1.1f);


                        draw.dest.Y -= 20;
                    }
                }

                drawObjs.Add(draw);

                index++;
            }

            // Reversed so the rightmost, smallest boxes are drawn first and the boxes to their
            // left overlap them.
            drawObjs.Reverse();

            // Texture slot 1 holds the disappear mask before the loop; each box sets it to the
            // blank texture for the plain draw and back to the mask for its reflection.
            ScreenManager.GraphicsDevice.Textures[1] = disappearTex;

            // index counts down from the last box to stay matched with gameboxes, whose
            // RatingsTexture is drawn for each entry.
            index = gameboxes.Count - 1;
            foreach (BoxToDraw draw in drawObjs)
            {
                BoxToDraw bd = draw;

                // Boxes with no size left, or not wholly inside the inflated viewport, are skipped
                // entirely.
                if (bd.size > 0.0f && viewportToDrawRect.Contains(bd.dest))
                {
                    // Each box gets its own pair of batches because the cover and its reflection
                    // are drawn with different effects.
                    ScreenManager.GraphicsDevice.Textures[1] = blankTex;
                    batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    batch.Draw(bd.tex, bd.dest, bd.color);

                    // Title and stars sit above the cover, scaled by size: the title 100·size up,
                    // the stars 60·size up at 200×40 when size is 1.
                    batch.DrawString(ScreenManager.Font, bd.title, new Vector2(bd.dest.Left + (5 * bd.size), bd.dest.Top - (100 * bd.size)), bd.color, 0, Vector2.Zero, bd.size, SpriteEffects.None, 0f);

                    batch.Draw(gameboxes[index].RatingsTexture, new Rectangle(bd.dest.Left + (int)(30 * bd.size), bd.dest.Top - (int)(60 * bd.size), (int)(200 * bd.size), (int)(40 * bd.size)), bd.color);

                    batch.End();

                    // The batch draws the reflection through the custom effect.
                    batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, disappearEffect);

                    //"Disappear" effect, which is a texture slapped over the part of the cover that disappears
                    ScreenManager.GraphicsDevice.Textures[1] = disappearTex;

                    // The reflection keeps 40% of the box's alpha, so a fully opaque box gives
                    // 102.
                    byte alpha = (byte)(bd.color.A * 0.4f);

                    // The reflection uses the same rectangle moved down by its own height, so it
                    // starts where the cover ends, flipped vertically.
                    batch.Draw(bd.tex, new Rectangle(bd.dest.X, bd.dest.Y + bd.dest.Height, bd.dest.Width, bd.dest.Height), null, new Color(255, 255, 255, (int)alpha), 0.0f, Vector2.Zero, SpriteEffects.FlipVertically, 0.0f);

                    batch.End();
                }

                index--;
            }
        }

        /// <summary>
        /// Maps a few known point prices to approximate dollar strings; any other price yields "?".
        /// </summary>
        public string GetDollars(int price)
        {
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

        /// <summary>
        /// Greedy word wrap: splits on single spaces and measures each word with the font, starting
        /// a new line when the next word would reach maxLineWidth.
        /// </summary>
        private StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            string[] words = text.Split(' ');
            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;
            float spaceWidth = spriteFont.MeasureString(" ").X;

            int height = 0;

            foreach (string word in words)
            {
                Vector2 size = spriteFont.MeasureString(word);

                // A word stays on the current line if line plus word is under maxLineWidth;
                // otherwise it starts a new line, so a first word wider than the limit produces a
                // leading newline.
                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(word + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + word + " ");
                    lineWidth = size.X + spaceWidth;
                    // height counts line breaks only, so three lines give 2 × LineSpacing; every
                    // word keeps a trailing space.
                    height += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), height);
        }

        private Texture2D RTtexture;
        private Texture2D RBtexture;
        private Texture2D LBtexture;

        /// <summary>
        /// Draws a box shifted by the transition offset: a black shadow at 0.3 alpha offset by
        /// ShadowSize, the filled background, then four OutlineSize-thick bars along the inside of
        /// each edge. Both colors get their alpha replaced with GetAlpha(0.85f).
        /// </summary>
        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            spriteBatch.Draw(blankTexture2D,
                new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize
                , rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));
            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);
            spriteBatch.Draw(blankTexture2D,
                new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height),
                OutlineColor);
            spriteBatch.Draw(blankTexture2D,
                new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y,
                OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D,
                new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize),
                OutlineColor);
            spriteBatch.Draw(blankTexture2D,
                new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize,
                    rectangle.Width, OutlineSize), OutlineColor);
        }

        /// <summary>
        /// Draws text with a one-pixel dark shadow down and to the right, both shifted by the
        /// transition offset. Only the RGB of the passed colors is used; alpha comes from GetAlpha,
        /// capped at 0.75 for the shadow and 1.0 for the text.
        /// </summary>
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            position += TransitionCurrentPosition;

            Vector2 pos = position;
            pos.X += 1f;
            pos.Y += 1f;

            spriteBatch.DrawString(font, text, pos, new Color(backColor, GetAlpha(0.75f)));
            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1.0f)));
        }

        /// <summary>
        /// Turns the 0–255 TransitionAlpha into 0–1 and caps it at maxAlpha; at 128 with a cap of
        /// 0.75 it returns about 0.502, and at 255 it returns 0.75.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float alpha = TransitionAlpha / 255.0f;
            float newAlpha = alpha;
            if (newAlpha > maxAlpha)
                newAlpha = maxAlpha;
            if (newAlpha < 0.0f)
                newAlpha = 0.0f;
            return newAlpha;
        }
    }
}
