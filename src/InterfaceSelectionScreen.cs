/*
 * Shows three interface choices as side-by-side images, lets the controlling player move a pulsing
 * yellow highlight between them, and acts on the choice in UnloadContent. LoadContent loads the
 * textures, registers two button prompts and starts the input delay. Update reads the gamepad,
 * moves and wraps Selection, and exits on Start or A. Draw lays out the images, the highlight and
 * a two-row picture of how to switch. UnloadContent finds the gameplay screen, marks it started,
 * may stack a follow-up screen, and then adds a sign-in message box; every draw fades with the
 * screen transition through GetAlpha.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;
using System.Linq;
using System.Text;
using System.Timers;
using System;


namespace GameFinder
{
    public class InterfaceSelectionScreen : GameScreen
    {
        ContentManager content;

        /// <summary>
        /// Pad state from the last active frame, so a held direction repeats only on a fresh press
        /// or after the repeat delay; it is not updated while the screen lacks focus.
        /// </summary>
        GamePadState prevGamePadState;

        /// <summary>
        /// Index of the highlighted image: 0 left, 1 middle, 2 right. Update keeps it within 0..2,
        /// and UnloadContent reads it to pick the next screen.
        /// </summary>
        int Selection = 0;

        /// <summary>
        /// Environment.TickCount readings in milliseconds: the last left move, the last right move,
        /// and when LoadContent ran.
        /// </summary>
        int TimeSinceLeft = 0;
        int TimeSinceRight = 0;
        int TimeSinceStart = 0;

        Texture2D blank;
        Texture2D big_store;
        Texture2D big_list;
        Texture2D big_nxe;

        Texture2D arrow;
        Texture2D button_start;
        Texture2D button_a;
        Texture2D button_lt;

        SpriteFont font;

        /// <summary>
        /// Pulse value for the highlight. It moves 0.02 per Draw between 0.2 and 1.5, starting at
        /// the top and heading down.
        /// </summary>
        float ColorPercent = 1.5f;
        bool ColorPercentGoingUp = false;

        public InterfaceSelectionScreen()
        {
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Created only once, so a later LoadContent reuses the same manager.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            blank = content.Load<Texture2D>("blank");

            arrow = content.Load<Texture2D>("arrow2");
            button_start = content.Load<Texture2D>("xboxControllerStart");
            button_a = content.Load<Texture2D>("xboxControllerButtonA");
            button_lt = content.Load<Texture2D>("xboxControllerLeftShoulder");

            big_store = content.Load<Texture2D>("small_screen1");
            big_list = content.Load<Texture2D>("small_screen2");
            big_nxe = content.Load<Texture2D>("small_screen3");

            Rectangle titleSafeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;

            // Both prompts sit at the left edge of the title-safe area, 235 and 275 px below its
            // top, each with a 40 by 40 icon.
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move", new Vector2(40, 40), ScreenManager.Font, new Vector2(titleSafeArea.Left, titleSafeArea.Top + 235));
            ScreenManager.buttonComponent.AddPrompt("a", "Select", new Vector2(40, 40), ScreenManager.Font, new Vector2(titleSafeArea.Left, titleSafeArea.Top + 275));

            // Starts the 500 ms window during which Update ignores Start and A.
            TimeSinceStart = Environment.TickCount;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
            // The NXE view, if chosen, loads anew into this manager below.
            content.Unload();
            // Only the first GameplayScreen found is handled; the break after the switch ends the
            // loop.
            foreach(GameScreen gs in ScreenManager.GetScreens())
            {
                if (gs is GameplayScreen)
                {
                    GameplayScreen gpScreen = gs as GameplayScreen;
                    gpScreen.HaveStarted = true;
                    // Selection 0 adds no screen and leaves the gameplay screen unpaused. 1 and 2
                    // pause it and stack either a menu or the NXE screen over it for the same
                    // player.
                    switch (Selection)
                    {
                        case 1:
                            gpScreen.IsPaused = true;
                            ScreenManager.AddScreen(new MainGameMenuScreen(null), ControllingPlayer);
                            break;
                        case 2:
                            gpScreen.IsPaused = true;
                            ScreenManager.AddScreen(new NXEScreen(content), ControllingPlayer);
                            break;
                    }
                    break;
                }

            }

            // Added after the switch in every case, so it sits above any screen pushed there.
            MessageBoxScreen messageBox = new MessageBoxScreen("If you want to review games, you must be signed in\nwith a non-Guest, LIVE-enabled account.", "Sign In", "Continue");
            messageBox.Accepted += (a, b) => {
                                        // Opens a one-pane sign-in panel that is not limited to
                                        // online profiles, and only when the Guide is not already
                                        // showing.
                                        if (Guide.IsVisible == false)
                                            Guide.ShowSignIn(1, false);
            };

            messageBox.message += "\n\n";

            ScreenManager.AddScreen(messageBox, ControllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Input is read only while this screen has focus.
            if (IsActive)
            {
                GamePadState gamePadState = GamePad.GetState(ControllingPlayer.Value);

                // Repeat delay in milliseconds for a held direction.
                int timeThresh = 300;

                // Moves left on a fresh D-pad or thumbstick press, or again once 300 ms have
                // passed since the last left move. For example, if held from tick 1000, moves
                // happen on the first frames at or after 1000, 1300, 1600 and so on.
                if ((gamePadState.IsButtonDown(Buttons.DPadLeft) && (prevGamePadState.IsButtonUp(Buttons.DPadLeft) || Environment.TickCount >= TimeSinceLeft + timeThresh)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickLeft) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickLeft) || Environment.TickCount >= TimeSinceLeft + timeThresh)))
                {
                    TimeSinceLeft = Environment.TickCount;
                    Selection--;
                }
                if ((gamePadState.IsButtonDown(Buttons.DPadRight) && (prevGamePadState.IsButtonUp(Buttons.DPadRight) || Environment.TickCount >= TimeSinceRight + timeThresh)) || (gamePadState.IsButtonDown(Buttons.LeftThumbstickRight) && (prevGamePadState.IsButtonUp(Buttons.LeftThumbstickRight) || Environment.TickCount >= TimeSinceRight + timeThresh)))
                {
                    TimeSinceRight = Environment.TickCount;
                    Selection++;
                }

                // Wraps around: one step left from 0 gives 2, and one step right from 2 gives 0.
                if (Selection < 0)
                    Selection = 2;
                if (Selection > 2)
                    Selection = 0;

                // Ignored for the first 500 ms after LoadContent, so a Start or A held as the
                // screen appears cannot pick at once.
                if (Environment.TickCount >= TimeSinceStart + 500)
                    if (gamePadState.IsButtonDown(Buttons.Start) || gamePadState.IsButtonDown(Buttons.A))
                    {
                        // The prompts added in LoadContent are released before the screen begins
                        // exiting.
                        ScreenManager.buttonComponent.ReleasePrompts(true);
                        ExitScreen();
                    }

                prevGamePadState = gamePadState;
            }
        }
       
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            Rectangle screenRec = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // NonPremultiplied blending is used because every colour carries a separate alpha from
            // GetAlpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            font = ScreenManager.Font;

            string ChooseInterface = "Choose an interface";
            spriteBatch.DrawString(font, ChooseInterface, new Vector2(screenRec.Center.X - font.MeasureString(ChooseInterface).X / 2, screenRec.Top), new Color(Color.White, GetAlpha(1)));

            // Width and height come from big_store and are used to place and frame all three
            // images.
            int bigWidth = big_store.Width;
            int bigHeight = big_store.Height;

            // middlePos centres one image in the title-safe area. The other two sit 350 px to its
            // left and right, and all three are 50 px below the safe top.
            int middlePos = screenRec.Center.X - bigWidth / 2;
            int middleCompare = 350;
            int tabTop = 50;

            spriteBatch.Draw(big_store, new Vector2(middlePos - middleCompare, screenRec.Top + tabTop), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(big_list, new Vector2(middlePos, screenRec.Top + tabTop), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(big_nxe, new Vector2(middlePos + middleCompare, screenRec.Top + tabTop), new Color(Color.White, GetAlpha(1)));

            // Each Draw steps the pulse by 0.02, so a sweep from 1.5 down to 0.2 takes about 65
            // frames; the direction flips at either end.
            if (ColorPercentGoingUp)
                ColorPercent += 0.02f;
            else
                ColorPercent -= 0.02f;
            if (ColorPercent >= 1.5f)
                ColorPercentGoingUp = false;
            if (ColorPercent <= 0.2f)
                ColorPercentGoingUp = true;
            float colorPercent = ColorPercent;
            if (colorPercent > 1)
                colorPercent = 1;
            if (colorPercent < 0)
                colorPercent = 0;
            Color CurrentHighlight = Color.Lerp(Color.Black, Color.Yellow, ColorPercent);

            // The 2 px frame is drawn one pixel outside the chosen image on each side. For
            // example, a 200 by 150 image gets a 202 by 152 frame starting at x - 1, y - 1.
            switch (Selection)
            {
                case 0:
                    DrawRectangle(spriteBatch, blank, 2, new Color(CurrentHighlight, GetAlpha(1)), middlePos - middleCompare - 1, screenRec.Top + tabTop - 1, bigWidth + 2, bigHeight + 2);
                    break;
                case 1:
                    DrawRectangle(spriteBatch, blank, 2, new Color(CurrentHighlight, GetAlpha(1)), middlePos - 1, screenRec.Top + tabTop - 1, bigWidth + 2, bigHeight + 2);
                    break;
                case 2:
                    DrawRectangle(spriteBatch, blank, 2, new Color(CurrentHighlight, GetAlpha(1)), middlePos + middleCompare - 1, screenRec.Top + tabTop - 1, bigWidth + 2, bigHeight + 2);
                    break;

            }

            string Instruction = "You can switch interfaces at any time!";
            int descTop = 100;

            // Placed bigHeight + 100 below the safe top; since the images start 50 px down, this
            // leaves a 50 px gap under them.
            spriteBatch.DrawString(font, Instruction, new Vector2(screenRec.Center.X - font.MeasureString(Instruction).X / 2, screenRec.Top + bigHeight + descTop), new Color(Color.White, GetAlpha(1)));

            // descTop becomes 140 for the first illustrated row and 290 for the second. Each row
            // shows a 75%-scaled image, an arrow, a button icon, an arrow and another 75%-scaled
            // image.
            int extraInstYDiff = 40;
            descTop += extraInstYDiff;

            // First row: left image, Start button, then middle image.
            spriteBatch.Draw(big_store, new Rectangle(middlePos - middleCompare + 50, screenRec.Top + bigHeight + descTop + 20, (int)(bigWidth * 0.75f), (int)(bigHeight * 0.75f)), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(arrow, new Vector2(middlePos - 20, screenRec.Top + bigHeight + descTop + 70), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(button_start, new Vector2(middlePos + 100, screenRec.Top + bigHeight + descTop + 50), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(arrow, new Vector2(middlePos + 220, screenRec.Top + bigHeight + descTop + 70), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(big_list, new Rectangle(middlePos + middleCompare + 50, screenRec.Top + bigHeight + descTop + 20, (int)(bigWidth * 0.75f), (int)(bigHeight * 0.75f)), new Color(Color.White, GetAlpha(1)));

            descTop += 150;

            // Second row: middle image, half-size left shoulder button, then right image.
            spriteBatch.Draw(big_list, new Rectangle(middlePos - middleCompare + 50, screenRec.Top + bigHeight + descTop + 20, (int)(bigWidth * 0.75f), (int)(bigHeight * 0.75f)), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(arrow, new Vector2(middlePos - 20, screenRec.Top + bigHeight + descTop + 70), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(button_lt, new Rectangle(middlePos + 90, screenRec.Top + bigHeight + descTop + 70, (int)(button_lt.Width * 0.5f), (int)(button_lt.Height * 0.5f)), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(arrow, new Vector2(middlePos + 220, screenRec.Top + bigHeight + descTop + 70), new Color(Color.White, GetAlpha(1)));
            spriteBatch.Draw(big_nxe, new Rectangle(middlePos + middleCompare + 50, screenRec.Top + bigHeight + descTop + 20, (int)(bigWidth * 0.75f), (int)(bigHeight * 0.75f)), new Color(Color.White, GetAlpha(1)));

            spriteBatch.End();
        }

        /// <summary>
        /// Pairs wrapped text with the pixel height that WrapText counted for it.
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

        /// <summary>
        /// Greedy word wrap on spaces. For example, with maxLineWidth 100, word widths 40, 40, 40
        /// and a space width of 10: the first two words fit (line width 50, then 100), and the
        /// third fails 100 + 40 &lt; 100, so it starts a new line. Every word keeps a trailing
        /// space.
        /// </summary>
        StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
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
                    // Height grows only on breaks, so single-line text reports 0. A first word
                    // wider than maxLineWidth also gets a leading break.
                    height += spriteFont.LineSpacing;
                }
            }
            return new StringH(sb.ToString(), height);
        }

        /// <summary>
        /// Shifts the box by the transition offset and caps both colours at 85% of the transition
        /// alpha before drawing.
        /// </summary>
        private void DrawOutlinedBox(SpriteBatch spriteBatch, Texture2D blankTexture2D, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor)
        {
            rectangle.X += (int)TransitionCurrentPosition.X;
            rectangle.Y += (int)TransitionCurrentPosition.Y;

            BackgroundColor = new Color(BackgroundColor, GetAlpha(0.85f));
            OutlineColor = new Color(OutlineColor, GetAlpha(0.85f));

            // The shadow is drawn first, offset down and right by ShadowSize at up to 30% opacity,
            // so the fill covers all of it except the offset edge.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, GetAlpha(0.3f)));

            spriteBatch.Draw(blankTexture2D, rectangle, BackgroundColor);

            // The four outline bars lie inside the rectangle, each OutlineSize thick.
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(blankTexture2D, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }

        /// <summary>
        /// Draws the text over a 1 px down-right copy in backColor at up to 75% opacity, both
        /// shifted by the transition offset.
        /// </summary>
        private void DrawOutlinedString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color textColor, Color backColor)
        {
            position += TransitionCurrentPosition;

            Vector2 shadowPosition = position;
            shadowPosition.X += 1;
            shadowPosition.Y += 1;
            spriteBatch.DrawString(font, text, shadowPosition, new Color(backColor, GetAlpha(0.75f)));

            spriteBatch.DrawString(font, text, position, new Color(textColor, GetAlpha(1)));
        }

        /// <summary>
        /// Maps TransitionAlpha onto 0..1 by dividing by 255, then clamps to 0..maxAlpha. For
        /// example, 204 with maxAlpha 0.85 gives 0.8, and 255 with maxAlpha 0.85 gives 0.85.
        /// </summary>
        private float GetAlpha(float maxAlpha)
        {
            float unclampedalpha = TransitionAlpha / 255.0f;

            float clampedalpha = unclampedalpha;

            if (clampedalpha > maxAlpha)
                clampedalpha = maxAlpha;
            if (clampedalpha < 0)
                clampedalpha = 0;

            return clampedalpha;
        }

        /// <summary>
        /// Draws four bars of the given thickness inside the box at (x, y). The transition offset
        /// is truncated to whole pixels before being added, and the float coordinates are cast to
        /// int.
        /// </summary>
        private void DrawRectangle(SpriteBatch spriteBatch, Texture2D blank, int thickness, Color c, float x, float y, float width, float height)
        {
            x += (int)TransitionCurrentPosition.X;
            y += (int)TransitionCurrentPosition.Y;

            Rectangle horizontalBar = new Rectangle((int)x, (int)y, (int)width, thickness);
            Rectangle verticalBar = new Rectangle((int)x, (int)y, thickness, (int)height);
            Rectangle verticalBar2 = new Rectangle((int)((x + width) - thickness), (int)y, thickness, (int)height);
            Rectangle horizontalBar2 = new Rectangle((int)x, (int)((y + height) - thickness), (int)width, thickness);

            spriteBatch.Draw(blank, horizontalBar, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, verticalBar, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, verticalBar2, new Color(c, GetAlpha(c.A)));
            spriteBatch.Draw(blank, horizontalBar2, new Color(c, GetAlpha(c.A)));
        }
    }
}
