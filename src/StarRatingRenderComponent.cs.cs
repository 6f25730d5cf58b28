/*
 * Draws a star-rating bar by cropping a star strip texture horizontally to the rating percentage.
 * The bar goes either into the caller's open sprite batch or into a new render target that is
 * returned as a texture. LoadContent must run first so that both static strip textures are set. An
 * optional full-width black copy underneath shows the unfilled stars as an outline.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    public class StarRatingRenderComponent
    {
        static Texture2D stars_full;
        static Texture2D stars_small;

        public static void LoadContent(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            stars_full = content.Load<Texture2D>("stars_full");
            stars_small = content.Load<Texture2D>("stars_small");
        }

        /// <summary>
        /// Draws into whatever Begin/End pair the caller has open on spriteBatch. graphicsDevice is
        /// not used here.
        /// </summary>
        public static void DrawStarRating(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, 
            Rectangle FullDestRect, int Rating, bool isBig, bool ShowOutline, float alpha)
        {
            Texture2D sectionToDraw = stars_full;

            if (isBig == false)
            {
                sectionToDraw = stars_small;
            }

            // Rating is a percentage of the strip width. For a 200-pixel strip, Rating 75 gives
            // (int)(200 * 0.75) = 150 source pixels, and Rating 0 gives an empty crop.
            Rectangle SourceRect = new Rectangle(0, 0, (int)(sectionToDraw.Width * (Rating * 0.01f)), sectionToDraw.Height);

            // The destination takes the crop's size, so the stars draw unscaled at FullDestRect's
            // X and Y. The incoming width and height are ignored.
            FullDestRect.Width = SourceRect.Width;
            FullDestRect.Height = SourceRect.Height;

            if (ShowOutline)
            {
                spriteBatch.Draw(sectionToDraw, new Rectangle(FullDestRect.X, FullDestRect.Y,
                    sectionToDraw.Width, sectionToDraw.Height), new Color(Color.Black, alpha));
            }
            
            spriteBatch.Draw(sectionToDraw, FullDestRect, SourceRect, new Color(Color.White,alpha));
        }

        public static Texture2D DrawStarRatingToRenderTarget(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, 
            Rectangle FullDestRect, int Rating, bool isBig, bool ShowOutline, float alpha)
        {
            Texture2D sectionToDraw = stars_full;

            if (isBig == false)
            {
                sectionToDraw = stars_small;
            }

            // The target has the size of the whole strip, and the caller receives it as the return
            // value.
            RenderTarget2D renderTarget = new RenderTarget2D(graphicsDevice, 
                sectionToDraw.Width, sectionToDraw.Height, false, SurfaceFormat.Color, DepthFormat.None);

            graphicsDevice.SetRenderTarget(renderTarget);

            // Clearing to transparent keeps the part of the target not covered by stars
            // see-through. FullDestRect's X and Y act as offsets inside this target.
            graphicsDevice.Clear(Color.Transparent);

            Rectangle SourceRect = new Rectangle(0, 0, (int)(sectionToDraw.Width * (Rating * 0.01f)), sectionToDraw.Height);

            FullDestRect.Width = SourceRect.Width;
            FullDestRect.Height = SourceRect.Height;

            // This method begins and ends its own batch, so it must not be called while the same
            // spriteBatch is already between Begin and End.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            if (ShowOutline)
            {
                spriteBatch.Draw(sectionToDraw, new Rectangle(FullDestRect.X, FullDestRect.Y,
                   sectionToDraw.Width, sectionToDraw.Height), new Color(Color.Black, alpha));
            }

            spriteBatch.Draw(sectionToDraw, FullDestRect, SourceRect, new Color(Color.White, alpha));

            spriteBatch.End();
            
            // Unbinding the target sends drawing back to the back buffer.
            graphicsDevice.SetRenderTarget(null);

            return renderTarget;
        }
    }
}
