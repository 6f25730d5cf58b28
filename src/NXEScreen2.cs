/*
 * Draws the current game boxes in 3D on a black background and tracks a left/right selection
 * index. LoadContent copies each entry of GameBox.CurrentGameBoxList into a GameBoxObject with its
 * texture and a position that steps 10 units in X and 2 in Z per box. Draw builds one perspective
 * projection and a camera at z = -10 looking at the origin, then has each GameBox draw itself at
 * the position of the object with the same index, so both lists must keep the same order and
 * length. Update only changes Selection, at most once per second.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion 

namespace GameFinder
{
    class NXEScreen2 : GameScreen
    {
        private int BoxWidth = 175;
        private int BoxGap = 25;
        private int Selection;
        private int TimeSinceMove;
        List<GameBoxObject> gameboxes = new List<GameBoxObject>();
        private Rectangle safeRect;
        private int offsetPos = 0;
        public NXEScreen2()
        {
            TransitionOffTime = TimeSpan.FromSeconds(0.5f);
            TransitionOnTime = TimeSpan.FromSeconds(0.5f);
        }
        public override void LoadContent()
        {
            base.LoadContent();
            // Cached once at load; GetHeightByX uses its horizontal center.
            safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            int i = 0;
            foreach (GameBox gb in GameBox.CurrentGameBoxList)
            {
                GameBoxObject gbo = new GameBoxObject();
                gbo.texture = gb.Texture;
                // Box i is placed at (10i, 0, 2i); for example the third box gets (20, 0, 4).
                gbo.position = new Vector3(i * 10, 0, i * 2);
                gameboxes.Add(gbo);
                i++;
            }
        }
        private int GetYByXPos(int x)
        {
            // Returns 200 for any x.
            return 200;
        }
        private float GetHeightByX(int x)
        {
            // Height falls by 0.01 for each pixel right of the safe-area center and rises by 0.01
            // for each pixel left of it, then is scaled by 0.25. Example with center 640: x = 540
            // gives 2.0 × 0.25 = 0.5, and x = 740 gives about 0; the repeated float steps make the
            // results approximate.
            float y = 1f;
            int center = safeRect.Center.X;
            if (x >= center)
            {
                for (int i = 0; i < x - center; i++)
                {
                    y -= 0.01f;
                }
            }
            else
            {
                for (int i = 0; i < center - x; i++)
                {
                    y += 0.01f;
                }
            }
            return (y*0.25f);
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            int curr = Environment.TickCount;
            if (IsActive)
            {
                GamePadState gamepadState = GamePad.GetState(ControllingPlayer.Value);
                // TimeSinceMove starts at 0, so a move is accepted once the tick count is 1000 ms
                // past the last move; holding a direction repeats once per second.
                if (Environment.TickCount >= TimeSinceMove + 1000)
                {
                    if (gamepadState.IsButtonDown(Buttons.LeftThumbstickLeft) || gamepadState.IsButtonDown(Buttons.DPadLeft))
                    {
                        Selection--;
                        TimeSinceMove = curr;
                    }
                    // Left and right held together both apply and leave Selection unchanged.
                    if (gamepadState.IsButtonDown(Buttons.LeftThumbstickRight) || gamepadState.IsButtonDown(Buttons.DPadRight))
                    {
                        Selection++;
                        TimeSinceMove = curr;
                    } 
                }
            }
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // 45-degree field of view with near and far planes at 1 and 100. Example: from the
            // camera at z = -10, box 46 sits at z = 92, 102 units away, which is beyond the far
            // plane.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), ScreenManager.GraphicsDevice.Viewport.AspectRatio, 1f, 100f);
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, -10.0f), Vector3.Zero, Vector3.Up);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            int i = 0;
            foreach (GameBoxObject gamebox in gameboxes)
            {
                // Indexes CurrentGameBoxList by position in gameboxes, so that list must not
                // shrink or be reordered after LoadContent.
                GameBox.CurrentGameBoxList[i].Draw(view, projection, gamebox.position);
                i++;
            }
            spriteBatch.End();
        }
    }
}
