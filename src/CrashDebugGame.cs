using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    /// <summary>
    /// Run when the game throws: shows the exception (also written to standard error) until
    /// Back or Escape is pressed.
    /// </summary>
    public class CrashDebugGame : Game
    {
        string text;
        SpriteBatch spriteBatch;
        SpriteFont font;

        public CrashDebugGame(Exception exception)
        {
            text = exception.ToString();
            Console.Error.WriteLine(text);

            // MonoGame DesktopGL deletes a disposed game's GL context from the next game's loop, after
            // SDL_Quit: that crashes. The context went with SDL, so the failed game's is dropped.
            ((System.Collections.IList)typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();

            GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("menufont");

            // The font cannot draw characters it lacks.
            text = new string(text.Select(c => c == '\n' || c == '\r' || font.Characters.Contains(c) ? c : '?').ToArray());
        }

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back) || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            Rectangle safeArea = GraphicsDevice.Viewport.TitleSafeArea;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, "CRASH (press Back or Escape to exit)", new Vector2(safeArea.X, safeArea.Y), Color.Red);
            spriteBatch.DrawString(font, text, new Vector2(safeArea.X, safeArea.Y + font.LineSpacing), Color.White,
                0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
