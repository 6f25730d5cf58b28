using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace GameFinder
{
    class BackgroundScreen:GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen()
        {
            // Fades in and out over half a second each.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Loads graphics content for this screen. 
        /// </summary>
        public override void LoadContent()
        {
            // Created once and kept, so reloading reuses the same manager rooted at "Content".
            if(content==null)
                content=new ContentManager(ScreenManager.Game.Services,"Content");
            backgroundTexture=content.Load<Texture2D>("background");
        }

        /// <summary>
        /// Unloads graphics content for this screen.
        /// </summary>
        public override void UnloadContent()
        {
            // Releases everything loaded through this manager, including backgroundTexture;
            // LoadContent must have run first.
            content.Unload();
        }

        /// <summary>
        /// Updates the background screen. Unlike most screens, this should not
        /// transition off even if it has been covered by another screen: it is
        /// supposed to be covered, after all! This overload forces the
        /// coveredByOtherScreen parameter to false in order to stop the base
        /// GameScreen class from transitioning off.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }


        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch=ScreenManager.SpriteBatch;
            Viewport viewport=ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen=new Rectangle(0,0,
                viewport.Width,viewport.Height);

            // Used as a grey tint on all three colour channels, so the image fades from black; 128
            // gives about half brightness.
            byte fade=TransitionAlpha;

            // No blending, so the texture overwrites whatever is already in the frame, including
            // its own alpha.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

            spriteBatch.Draw(backgroundTexture,fullscreen,
                             new Color(fade,fade,fade));

            spriteBatch.End();
        }
        
    }
}
