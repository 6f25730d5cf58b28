using System;

namespace GameFinder
{
    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    class MenuEntry
    {
        #region Fields


        /// <summary>
        /// Tracks a fading selection effect on the entry.
        /// </summary>
        /// <remarks>
        /// The entries transition out of the selection effect when they are deselected.
        /// </remarks>
        float selectionFade;

        #endregion

        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        string text;

        #endregion

        #region Events


        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;


        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Handlers receive the index of the player who made the selection.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }


        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected,
                                                 Microsoft.Xna.Framework.GameTime gameTime)
        {
            // When the menu selection changes, entries gradually fade between
            // their selected and deselected appearance, rather than instantly
            // popping to the new state.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            // Multiplying elapsed seconds by 4 makes a full fade take a quarter second; the value
            // stays clamped to 0..1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }


        /// <summary>
        /// Draws the menu entry. This can be overridden to customize the appearance.
        /// </summary>
        public virtual void Draw(MenuScreen screen, Microsoft.Xna.Framework.Vector2 position,
                                           bool isSelected, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Draw the selected entry in yellow, otherwise white.
            Microsoft.Xna.Framework.Color color = isSelected ? 
                Microsoft.Xna.Framework.Color.Yellow : Microsoft.Xna.Framework.Color.White;

            double time = gameTime.TotalGameTime.TotalSeconds;

            // Adding 1 keeps pulsate in 0..2, cycling about once a second (period 2π/6 ≈ 1.05 s).
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // Scale grows only with selectionFade: fully selected it swings between 1.0 and 1.1,
            // and deselected it stays at 1.0.
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Modify the alpha to fade text out during transitions.
            color = new Microsoft.Xna.Framework.Color(color.R, color.G, color.B, screen.TransitionAlpha);

            // Draw text, centered on the middle of each line.
            ScreenManager screenManager = screen.ScreenManager;
            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = screenManager.SpriteBatch;
            Microsoft.Xna.Framework.Graphics.SpriteFont font = screenManager.Font;
            
            // Origin at half the line height makes position.Y the vertical middle of the text,
            // e.g. LineSpacing 30 gives origin Y 15.
            Microsoft.Xna.Framework.Vector2 origin = new Microsoft.Xna.Framework.Vector2(0, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position, color, 0,
                                   origin, scale, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0);
        }


        /// <summary>
        /// Queries how much space this menu entry requires.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            // One line of the screen font, whatever the text or pulse scale, so pulsing does not
            // change the layout.
            return screen.ScreenManager.Font.LineSpacing;
        }


        #endregion
    }
}
