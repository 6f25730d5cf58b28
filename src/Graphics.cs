/*
 * Wraps a shared SpriteBatch, font and blank texture in static drawing helpers that use the
 * current colour, alpha and scale set by earlier calls. Initialize must run first to supply those
 * objects. Every draw call must fall between Begin and End on the batch, and this class never
 * calls them itself. Lines, rectangles and points are drawn by placing or stretching the blank
 * texture, and 3D text is projected to screen coordinates before it is drawn.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;


namespace GameFinder
{
    public class Graphics
    {
        /// <summary>
        /// Channels are stored as floats and passed to Color's float constructor, which reads 0 to
        /// 1, so SetColor(255, 0, 0) gives full red and any value of 1 or more saturates the
        /// channel.
        /// </summary>
        static Vector3 color;
        /// <summary>
        /// Defaults to 0, so text and shapes are fully transparent until SetAlpha is called.
        /// </summary>
        static float alpha;
        /// <summary>
        /// Scale also defaults to 0, so DrawImage draws nothing visible before SetScale is called.
        /// </summary>
        static float scaleX;
        static float scaleY;
        static float rotation;
        static ContentManager content;
        public static SpriteBatch spriteBatch;
        static SpriteFont font;
        static Texture2D blank;
        static int lineWidth = 1;
        public static void SetColor(int r, int g, int b)
        {
            color.X = r;
            color.Y = g;
            color.Z = b;
        }
        public static void SetAlpha(double a)
        {
            alpha = (float)a;
        }
        public static float GetAlpha()
        {
            return alpha;
        }
        public static void SetScale(float x, float y)
        {
            scaleX = x;
            scaleY = y;
        }
        public static void SetRotation(float r)
        {
            rotation = r;
        }
        public static void SetLineWidth(int wid)
        {
            lineWidth = wid;
        }
        public static int TextWidth(string txt)
        {
            // Width in pixels of txt in the current font, ignoring scale.
            return (int)font.MeasureString(txt).X;
        }
        public static void DrawText(string txt, float x, float y)
        {
            spriteBatch.DrawString(font, txt,
              new Vector2(x, y), new Color(color.X, color.Y, color.Z, alpha));
        }
        public static void DrawLine(float x, float y, float ex, float ey, bool drawEnd)
        {
            Vector2 start = new Vector2(x, y);
            Vector2 end = new Vector2(ex, ey);
            float distance = Vector2.Distance(start, end);
            // For (0,0) to (3,4) the distance is 5 and the angle is about 0.93 radians. The 1x1
            // source pixel is scaled to 5 by 1 and rotated about its top-left corner, which gives
            // a line one pixel thick.
            float angle = (float)Math.Atan2(end.Y - start.Y, end.X - start.X); 
            spriteBatch.Draw(blank, start, new Rectangle(0, 0, 1, 1), new Color(color.X, color.Y, color.Z, alpha), angle,
                Vector2.Zero, new Vector2(distance, 1), SpriteEffects.None, 0f);
        }
        public static void DrawRect(float x, float y, float width, float height)
        {
            // Float bounds are truncated to int, so a rectangle at (1.9, 2.7) starts at (1, 2).
            spriteBatch.Draw(blank, new Rectangle((int)x, (int)y, (int)width, (int)height),
                new Color(color.X, color.Y, color.Z, alpha));
        }
        public static void Plot(float x, float y)
        {
            spriteBatch.Draw(blank, new Vector2(x, y), getColor());
        }
        public static void DrawOval(float x, float y, float xSize, float ySize)
        {
            DrawRect(x, y, xSize, ySize);
        }
        public static void DrawImage(Texture2D img, float x, float y)
        {
            // Tinted white with the current alpha, so SetColor has no effect on images.
            spriteBatch.Draw(img, new Vector2(x, y), null,
                new Color(Color.White, alpha), 0f, Vector2.Zero,
                new Vector2(scaleX, scaleY), SpriteEffects.None, 0f);
        }
        public static void DrawTextIn3D(string text, Vector3 Position, float xOffset, float YOffset, Matrix view, Matrix proj)
        {

                // Viewport.Project takes projection, then view, then world; the identity world
                // means Position is already in world space, and the depth result is dropped.
                Vector3 screenSpace = graphicsDevice.Viewport.Project(Position, proj, view, Matrix.Identity);
                DrawText(text, screenSpace.X + xOffset, screenSpace.Y + YOffset);            
        }
        static Color getColor()
        {
            return new Color(color.X, color.Y, color.Z, alpha);
        }
        private static GraphicsDevice graphicsDevice;
        public static void Initialize(SpriteBatch batch, SpriteFont fnt, Texture2D blk, ContentManager cnt, GraphicsDevice gd)
        {
            graphicsDevice = gd;
            spriteBatch = batch;
            font = fnt;
            blank = blk;
            content = cnt;
        }
    }
}
