/*
 * Messages wait in a locked list, and only its head is shown. Update advances that message's timer
 * and drops it after ShowTime, then the next one starts from zero. Draw copies the head under the
 * lock, then draws it centred at the top of the safe area with a fade.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    /// <summary>
    /// Shows queued messages one at a time at the top of the screen, each for a few seconds.
    /// ShowMessage may be called from any thread.
    /// </summary>
    class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        /// <summary>
        /// With 3 s shown, alpha stays 1 until 2.5 s; at 2.75 s, (3 - 2.75) × 2 = 0.5.
        /// </summary>
        static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(3);

        List<string> messages = new List<string>();
        TimeSpan shownFor;
        SpriteBatch spriteBatch;
        SpriteFont font;

        public MessageDisplayComponent(Game game)
            : base(game)
        {
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Game.Content.Load<SpriteFont>("menufont");
        }

        /// <summary>
        /// Parameters are inserted with string.Format before queuing, so a message's braces are
        /// read as format items.
        /// </summary>
        public void ShowMessage(string message, params object[] parameters)
        {
            lock (messages)
                messages.Add(string.Format(message, parameters));
        }

        public override void Update(GameTime gameTime)
        {
            lock (messages)
            {
                if (messages.Count == 0)
                    return;

                // The timer runs only while a message is queued, so a new message after an empty
                // spell gets its full time.
                shownFor += gameTime.ElapsedGameTime;
                if (shownFor >= ShowTime)
                {
                    messages.RemoveAt(0);
                    // The reset gives the next queued message its own full ShowTime.
                    shownFor = TimeSpan.Zero;
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            string message;
            lock (messages)
            {
                if (messages.Count == 0)
                    return;
                // The head is copied so the lock is released before drawing, leaving ShowMessage
                // callers on other threads unblocked.
                message = messages[0];
            }

            // Fades out over the last half second.
            float alpha = MathHelper.Clamp((float)(ShowTime - shownFor).TotalSeconds * 2, 0, 1);
            Rectangle safeArea = GraphicsDevice.Viewport.TitleSafeArea;
            // Centred horizontally on the safe area, its top on the safe area's top edge.
            Vector2 position = new Vector2(safeArea.Center.X - font.MeasureString(message).X / 2, safeArea.Y);

            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, position, Color.White * alpha);
            spriteBatch.End();
        }
    }
}
