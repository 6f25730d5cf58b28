#region File Description
//-----------------------------------------------------------------------------
// MessageBoxScreen.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameFinder
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        public string message;
        Texture2D gradientTexture;

        private string buttonAtext="";
        private string buttonBtext="";

        private bool NeedToDrawButtons = false;
        public bool ReduceSize = false;

        #endregion

        #region Events


        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;


        #endregion

        #region Initialization


        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message) : this(message, true) { }


        
        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                // Usage text becomes part of the message, so it is measured and centered along
                // with it.
                this.message = message + GameFinder.Resources.MessageBoxUsage;
            }
            else
            {
                this.message = message;
            }

            // Marks this screen as a popup so the screens beneath stay visible; Draw darkens them.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Takes button labels instead of usage text, so no usage text is appended here.
        /// </summary>
        public MessageBoxScreen(string message, string buttonA, string buttonB)
        {
            
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            
            // The two extra lines reserve room inside the measured text for the button prompt rows
            // drawn over them.
            this.message = message + "\n\n";
            this.NeedToDrawButtons = true;

            buttonAtext = buttonA;
            buttonBtext = buttonB;
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            gradientTexture = content.Load<Texture2D>("gradient");
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Select is tested first, so if select and cancel arrive in the same frame only
            // Accepted is raised.
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                {
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                }
                // The Accepted or Cancelled handlers have already run at this point, while the box
                // was still open.
                RefreshStartTimes();
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                {
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }
                RefreshStartTimes();
                ExitScreen();
            }
        }

        /// <summary>
        /// Sets TimeSinceStart to the current tick count on every menu, gameplay or review screen
        /// in the manager, so timing measured from it restarts when the popup closes.
        /// </summary>
        private void RefreshStartTimes()
        {
            foreach (var screen in ScreenManager.GetScreens())
            {
                if (screen is MainGameMenuScreen)
                {
                    var se = screen as MainGameMenuScreen;
                    se.TimeSinceStart = Environment.TickCount;
                }

                if (screen is GameplayScreen)
                {
                    var se = screen as GameplayScreen;
                    se.TimeSinceStart = Environment.TickCount;
                }

                if (screen is ReviewGameScreen)
                {
                    var se = screen as ReviewGameScreen;
                    se.TimeSinceStart = Environment.TickCount;
                }
            }
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // The measured size includes any appended usage text or blank lines, so centering
            // accounts for them.
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            if (NeedToDrawButtons && ReduceSize)
            {
                // With ReduceSize the background loses four line heights from its bottom, e.g.
                // LineSpacing 30 removes 120 pixels. This only applies when button rows are drawn.
                backgroundRectangle.Height = backgroundRectangle.Height - font.LineSpacing*4;
            }

            // Fade the popup alpha during transitions.
            Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);

            // Draw the background rectangle.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            // The gradient is stretched over the text bounds plus a 32-pixel border at the sides
            // and a 16-pixel border at top and bottom.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Draw the message box message.
            spriteBatch.DrawString(font, message, textPosition, color);

            // Draw the buttons text
            if (NeedToDrawButtons)
            {
                // Rows start on the first blank line after the message text, one line apart. For
                // a one-line message plus the added "\n\n" with LineSpacing 30, A lands on the
                // second line (Y+30) and B on the third (Y+60).
                int Position = (int)(textPosition.Y + font.MeasureString(message.TrimEnd('\n')).Y);

                // An empty label skips its row, and the B prompt then moves up into the A row.
                if (buttonAtext != "")
                {
                    ButtonPromptStringComponent.DrawString(spriteBatch, font,
                        "[a] " + buttonAtext, new Vector2(textPosition.X, Position), color);

                    Position = Position + font.LineSpacing;
                }

                if (buttonBtext != "")
                {
                    ButtonPromptStringComponent.DrawString(spriteBatch, font,
                        "[b] " + buttonBtext, new Vector2(textPosition.X, Position), color);
                }
            }

            spriteBatch.End();
        }

        #endregion

    }
}
