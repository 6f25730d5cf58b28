/*
 * Draws controller-button prompts, each a button icon followed by a text label, that fade in when
 * added and fade out when released. Callers add prompts either to one of four title-safe corners
 * or at an explicit screen position. Draw runs once per frame and does several jobs in turn: it
 * advances each prompt's alpha, stacks corner prompts by their order in buttonList, draws them,
 * and then removes prompts that have fully faded out. LoadContent must run before prompts become
 * visible, because drawing is skipped until the textures and font are loaded.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace GameFinder {
    public class ButtonPromptsComponent : DrawableGameComponent {
        /// <summary>
        /// NULL marks a prompt placed at its overridePosition instead of in a corner stack.
        /// </summary>
        public enum ButtonPromptPosition { TopLeft, TopRight, BottomRight, BottomLeft, NULL }

        Texture2D xboxButtonA, xboxButtonB, xboxButtonX, xboxButtonY;
        Texture2D xboxDPad;
        Texture2D xboxLeftThumbstick, xboxRightThumbstick;

        Texture2D xboxBack, xboxGuide, xboxLeftShoulder, xboxLeftTrigger;
        Texture2D xboxRightShoulder, xboxRightTrigger, xboxStart;

        /// <summary>
        /// Overwritten in Draw with each prompt's own size.Y, so the last prompt drawn sets the
        /// value left here.
        /// </summary>
        int HEIGHT = 32;
        ContentManager content;
        public List<Button> buttonList;
        public SpriteBatch spriteBatch;

        /// <summary>
        /// Only the TopRight and BottomRight X offsets read this public field; every Y coordinate
        /// and the left-side X offsets use the viewport's TitleSafeArea instead.
        /// </summary>
        public Rectangle safeRect;

        SpriteFont defaultFont;

        Game game;
        ScreenManager screenManager;

        /// <summary>
        /// Draw tests this flag so that nothing is drawn with null textures or font before
        /// LoadContent has finished.
        /// </summary>
        bool ContentHasLoaded = false;

        public ButtonPromptsComponent(Game game, ScreenManager sc, ContentManager content, SpriteBatch sp)
            : base(game) {
            this.content = content;
            this.game = game;
            spriteBatch = sp;
            screenManager = sc;
            buttonList = new List<Button>();
        }

        protected override void LoadContent() {
            base.LoadContent();
            xboxButtonA = content.Load<Texture2D>("xboxControllerButtonA");
            xboxButtonB = content.Load<Texture2D>("xboxControllerButtonB");
            xboxButtonX = content.Load<Texture2D>("xboxControllerButtonX");
            xboxButtonY = content.Load<Texture2D>("xboxControllerButtonY");

            xboxDPad = content.Load<Texture2D>("xboxControllerDPad");

            xboxLeftThumbstick = content.Load<Texture2D>("xboxControllerLeftThumbstick");

            xboxBack = content.Load<Texture2D>("xboxControllerBack");
            xboxGuide = content.Load<Texture2D>("xboxControllerButtonGuide");
            xboxLeftShoulder = content.Load<Texture2D>("xboxControllerLeftShoulder");
            xboxLeftTrigger = content.Load<Texture2D>("xboxControllerLeftTrigger");
            xboxRightShoulder = content.Load<Texture2D>("xboxControllerRightShoulder");
            xboxRightThumbstick = content.Load<Texture2D>("xboxControllerRightThumbstick");
            xboxRightTrigger = content.Load<Texture2D>("xboxControllerRightTrigger");
            xboxStart = content.Load<Texture2D>("xboxControllerStart");

            defaultFont = content.Load<SpriteFont>("menufont");

            ContentHasLoaded = true;
        }

        /// <summary>
        /// Adds a prebuilt prompt without calling FillButtonInfo, so its icon comes only from
        /// b.kind when Draw resolves it.
        /// </summary>
        public void AddPrompt(Button b) {
            // Starting at zero alpha with Alive set makes the prompt fade in over the following
            // frames.
            b.Alpha = 0.0f;
            b.Alive = true;
            buttonList.Add(b);
        }
        public void AddPrompt(string button, string text, Vector2 size, SpriteFont font, ButtonPromptPosition pos) {
            Button buttonPrompt = new Button();
            // The id is the list count at the moment of adding and is not renumbered when earlier
            // prompts are removed.
            buttonPrompt.id = buttonList.Count;
            buttonPrompt.text = text;
            buttonPrompt.position = pos;
            buttonPrompt.size = size;
            buttonPrompt.font = font;
            FillButtonInfo(buttonPrompt, button);
            buttonList.Add(buttonPrompt);
        }
        public void AddPrompt(string button, string text, Vector2 size, SpriteFont font, Vector2 position) {
            Button buttonPrompt = new Button();
            buttonPrompt.id = buttonList.Count;
            buttonPrompt.text = text;
            buttonPrompt.position = ButtonPromptPosition.NULL;
            buttonPrompt.size = size;
            buttonPrompt.font = font;
            // The NULL position set above makes Draw use this coordinate directly instead of
            // stacking the prompt in a corner.
            buttonPrompt.overridePosition = position;
            FillButtonInfo(buttonPrompt, button);
            buttonList.Add(buttonPrompt);
        }
        /// <summary>
        /// Maps a case-insensitive button name to a kind code and icon, for example "lb" becomes
        /// "LB" and gives kind 8; a name that matches no case leaves kind at 0.
        /// </summary>
        private void FillButtonInfo(Button b, string button) {
            b.Alive = true;b.Alpha = 0f;
            switch (button.ToUpper()) {
                case "A":
                    b.kind = 1;
                    // If this runs before LoadContent the texture is null, but Draw looks the
                    // texture up again from kind on every frame, so prompts added early still get
                    // their icon.
                    b.texture = xboxButtonA;
                    break;
                case "B":
                    b.kind = 2;
                    b.texture = xboxButtonB;
                    break;
                case "X":
                    b.kind = 3;
                    b.texture = xboxButtonX;
                    break;
                case "Y":
                    b.kind = 4;
                    b.texture = xboxButtonY;
                    break;
                case "LEFTTHUMBSTICK":
                    b.kind = 5;
                    b.texture = xboxLeftThumbstick;
                    break;
                case "RIGHTTHUMBSTICK":
                    b.kind = 6;
                    b.texture = xboxRightThumbstick;
                    break;
                case "DPAD":
                    b.kind = 7;
                    b.texture = xboxDPad;
                    break;
                case "LB":
                    b.kind = 8;
                    b.texture = xboxLeftShoulder;
                    break;
                case "RB":
                    b.kind = 9;
                    b.texture = xboxRightShoulder;
                    break;
                case "LT":
                    b.kind = 10;
                    b.texture = xboxLeftTrigger;
                    break;
                case "RT":
                    b.kind = 11;
                    b.texture = xboxRightTrigger;
                    break;
                case "START":
                    b.kind = 12;
                    b.texture = xboxStart;
                    break;
                case "BACK":
                    b.kind = 13;
                    b.texture = xboxBack;
                    break;
                case "GUIDE":
                    b.kind = 14;
                    b.texture = xboxGuide;
                    break;
            }
        }

        /// <summary>
        /// Only marks the prompts as dead; Draw then fades each one out and removes it once its
        /// alpha reaches zero.
        /// </summary>
        public void ReleasePrompts() {
            foreach (Button b in buttonList) {
                b.Alive = false;
            }
        }
        /// <summary>
        /// Empties the list at once, so prompts disappear without a fade; the argument is not read.
        /// </summary>
        public void ReleasePrompts(bool NOW) {
            buttonList.Clear();
        }

        /// <summary>
        /// Holds the state of one prompt; Alpha and Alive are changed both by the outer component
        /// and by Draw on every frame.
        /// </summary>
        public class Button {
            public ButtonPromptPosition position;
            public string text;
            public int kind;
            public int id;
            public Vector2 size;
            public SpriteFont font;

            public Texture2D texture;

            public Vector2 overridePosition;

            public float Alpha;
            public bool Alive;
        }

        public override void Draw(GameTime gameTime) {
            // Each corner counter starts at -1 and is incremented before use, so the first prompt
            // in a corner gets slot 0.
            int tl = -1, tr = -1, bl = -1, br = -1, NULL = -1;

            foreach (Button b in buttonList) {
                if (b != null) {
                    if (b.Alive) {
                        // The alpha rises by 0.03 per frame, so a full fade-in takes 34 frames: 33
                        // steps reach 0.99 and the 34th is clamped to 1.
                        b.Alpha += 0.03f;
                        if (b.Alpha > 1.0f) {
                            b.Alpha = 1.0f;
                        }
                    } else {
                        // The alpha falls faster, by 0.05 per frame, so a prompt at full alpha
                        // fades out in about 20 frames.
                        b.Alpha -= 0.05f;
                        if (b.Alpha <= 0.0f) {
                            // Clamping to exactly zero matters, because the removal loop below
                            // tests Alpha == 0.0f and would never match a small negative value.
                            b.Alpha = 0.0f;
                        }
                    }

                    Rectangle safeRect = screenManager.GraphicsDevice.Viewport.TitleSafeArea;

                    HEIGHT = (int)b.size.Y;

                    Vector2 rectangleCoord = Vector2.Zero;

                    switch (b.position) {
                        case (ButtonPromptPosition.TopLeft):
                            tl++;
                            rectangleCoord.X = safeRect.X;
                            rectangleCoord.Y = safeRect.Y + (tl * HEIGHT);
                            break;
                        case (ButtonPromptPosition.TopRight):
                            tr++;
                            // Takes the widest TopRight prompt (icon plus label) away from the
                            // right edge, so all TopRight prompts share one left edge and the
                            // widest one ends at the edge.
                            rectangleCoord.X = this.safeRect.X + this.safeRect.Width - GetMaxTR();
                            rectangleCoord.Y = safeRect.Y + (tr * HEIGHT);
                            break;
                        case (ButtonPromptPosition.BottomLeft):
                            bl++;
                            rectangleCoord.X = safeRect.X;
                            // Stacks the group upward from the bottom edge: with safe Y 36, height
                            // 648, two prompts and HEIGHT 32, the first lands at 36+648-64 = 620
                            // and the second at 652, which ends flush at 684.
                            rectangleCoord.Y = safeRect.Y + (safeRect.Height) - (TotalBLs() * HEIGHT) + (bl * HEIGHT);
                            break;
                        case (ButtonPromptPosition.BottomRight):
                            br++;
                            rectangleCoord.X = this.safeRect.X + this.safeRect.Width - GetMaxBR();
                            rectangleCoord.Y = safeRect.Y + (safeRect.Height) - (TotalBRs() * HEIGHT) + (br * HEIGHT);
                            break;
                        case (ButtonPromptPosition.NULL):
                            rectangleCoord.X = b.overridePosition.X;
                            rectangleCoord.Y = b.overridePosition.Y;
                            break;
                    }

                    Rectangle rect = new Rectangle(
                        (int)rectangleCoord.X, (int)rectangleCoord.Y,
                        (int)b.size.X, (int)b.size.Y);

                    // Resolving the texture from kind on every frame covers prompts built before
                    // content loaded, and kind 0 falls back to the A icon.
                    b.texture = GetTextureFromChar(b.kind);

                    if (ContentHasLoaded) {
                        if (spriteBatch != null) {
                            // Each prompt gets its own Begin/End pair, and NonPremultiplied
                            // blending lets the alpha in the color fade the icon and the text.
                            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                            spriteBatch.Draw(b.texture, rect, new Color(Color.White, b.Alpha));
                            // The label starts at the icon's right edge and shares its top Y.
                            spriteBatch.DrawString(b.font, b.text, new Vector2(rectangleCoord.X + b.size.X, rectangleCoord.Y), new Color(Color.White, b.Alpha));
                            spriteBatch.End();
                        }
                    }
                }
            }
            // Removal happens after the foreach because a List cannot be changed while it is being
            // enumerated; the i-- keeps the index on the element that shifts into the removed
            // slot.
            for (int i = 0; i < buttonList.Count; i++) {
                if (buttonList[i].Alpha == 0.0f && !buttonList[i].Alive) {
                    buttonList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Draw calls this only while handling a TopRight prompt, so the list always has at least
        /// one entry when Last() takes the largest width after sorting.
        /// </summary>
        private int GetMaxTR() {
            List<int> ret = new List<int>();
            foreach (Button b in buttonList) {
                if (b.position == ButtonPromptPosition.TopRight) {
                    int length = GetTotalLength(b);
                    ret.Add(length);
                }
            }
            ret.Sort();
            return ret.Last();
        }
        /// <summary>
        /// Works the same way for BottomRight prompts, and Draw likewise calls it only when at
        /// least one of them exists.
        /// </summary>
        private int GetMaxBR() {
            List<int> ret = new List<int>();
            foreach (Button b in buttonList) {
                if (b.position == ButtonPromptPosition.BottomRight) {
                    int length = GetTotalLength(b);
                    ret.Add(length);
                }
            }
            ret.Sort();
            return ret.Last();
        }

        /// <summary>
        /// Any kind outside 1 to 14, including the default 0, keeps the initial A texture.
        /// </summary>
        private Texture2D GetTextureFromChar(int kind) {
            Texture2D ret = xboxButtonA;
            switch (kind) {
                case 1:
                    ret = xboxButtonA;
                    break;
                case 2:
                    ret = xboxButtonB;
                    break;
                case 3:
                    ret = xboxButtonX;
                    break;
                case 4:
                    ret = xboxButtonY;
                    break;
                case 5:
                    ret = xboxLeftThumbstick;
                    break;
                case 6:
                    ret = xboxRightThumbstick;
                    break;
                case 7:
                    ret = xboxDPad;
                    break;
                case 8:
                    ret = xboxLeftShoulder;
                    break;
                case 9:
                    ret = xboxRightShoulder;
                    break;
                case 10:
                    ret = xboxLeftTrigger;
                    break;
                case 11:
                    ret = xboxRightTrigger;
                    break;
                case 12:
                    ret = xboxStart;
                    break;
                case 13:
                    ret = xboxBack;
                    break;
                case 14:
                    ret = xboxGuide;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The width is the icon's size.X plus the measured label width, truncated to int.
        /// </summary>
        private int GetTotalLength(Button b) {
            return (int)((b.size.X) + (b.font.MeasureString(b.text).X));
        }
        /// <summary>
        /// Counts BottomLeft prompts, including any that are still fading out, so prompts that are
        /// dying still take a slot in the stack.
        /// </summary>
        private int TotalBLs() {
            int ret = 0;
            foreach (Button b in buttonList) {
                if (b.position == ButtonPromptPosition.BottomLeft) {
                    ret++;
                }
            }
            return ret;
        }
        /// <summary>
        /// Counts BottomRight prompts, fading ones included, and this count decides how high the
        /// BottomRight stack begins.
        /// </summary>
        private int TotalBRs() {
            int ret = 0;
            foreach (Button b in buttonList) {
                if (b.position == ButtonPromptPosition.BottomRight) {
                    ret++;
                }
            }
            return ret;
        }
    }
}
