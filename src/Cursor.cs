/*
 * Moves an on-screen cursor with the left thumbstick or D-pad of player one, draws it centred on
 * its position, and turns that screen point into a world-space picking ray. Initialize places the
 * cursor in the middle of the viewport. Update moves it and keeps it inside the viewport, and
 * CalculateCursorRay uses the position together with the caller's view and projection matrices.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameFinder {
    public class Cursor : DrawableGameComponent {
        /// <summary>
        /// Speed in pixels per second, which comes to about 4.2 pixels per frame at 60 frames per
        /// second.
        /// </summary>
        private const float CursorSpeed = 250f;
        
        private SpriteBatch spriteBatch;
        private Texture2D cursorTexture;
        private Vector2 textureCenter;
        
        private Vector2 position;
        public Vector2 Position {
            get { return position; }
        }
        
        public Cursor(Game game)
            : base(game) {
        }
        
        public override void Initialize() {
            base.Initialize();

            Viewport viewport = GraphicsDevice.Viewport;
            position.X = viewport.X + viewport.Width / 2;
            position.Y = viewport.Y + viewport.Height / 2;
        }
        
        protected override void LoadContent() {
            cursorTexture = Game.Content.Load<Texture2D>("cursor");
            // Used as the draw origin so that the texture's centre, not its top-left corner, sits
            // on Position.
            textureCenter = new Vector2(cursorTexture.Width / 2, cursorTexture.Height / 2);

            spriteBatch = new SpriteBatch(GraphicsDevice);

            base.LoadContent();
        }
        
        public override void Draw(GameTime gameTime) {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            spriteBatch.Draw(cursorTexture, Position, null, Color.White, 0f, textureCenter, 1f, SpriteEffects.None, 0f);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime) {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");
            
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);
            Vector2 thumbstick = gamePadState.ThumbSticks.Left;
            // The thumbstick's Y axis is positive when pushed up, while screen Y grows downward,
            // so the value is negated.
            thumbstick.Y *= -1;

            // A pressed D-pad direction replaces the stick value on that axis.
            if (gamePadState.DPad.Up == ButtonState.Pressed) {
                thumbstick.Y = -1;
            }

            if (gamePadState.DPad.Down == ButtonState.Pressed) {
                thumbstick.Y = 1;
            }

            if (gamePadState.DPad.Left == ButtonState.Pressed) {
                thumbstick.X = -1;
            }

            if (gamePadState.DPad.Right == ButtonState.Pressed) {
                thumbstick.X = 1;
            }

            // Normalising makes diagonal movement no faster than straight movement, and also turns
            // any non-zero stick tilt into full speed; the check avoids normalising a zero vector.
            if (thumbstick != Vector2.Zero) {
                thumbstick.Normalize();
            }
            
            position += thumbstick * CursorSpeed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            Viewport viewport = GraphicsDevice.Viewport;
            // Clamping after the move keeps the cursor within the viewport bounds.
            position.X = MathHelper.Clamp(position.X, viewport.X, viewport.X + viewport.Width);
            position.Y = MathHelper.Clamp(position.Y, viewport.Y, viewport.Y + viewport.Height);

            base.Update(gameTime);
        }

        public Ray CalculateCursorRay(Matrix projectionMatrix, Matrix viewMatrix) {
            // Screen depth 0 and 1 map to the near and far clip planes, so unprojecting both
            // points gives two world points on the line under the cursor.
            Vector3 nearPoint = new Vector3(Position, 0);
            Vector3 farPoint = new Vector3(Position, 1);

            // An identity world matrix means the ray comes out in world coordinates.
            Vector3 nearPointWorld = GraphicsDevice.Viewport.Unproject(nearPoint, projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 farPointWorld = GraphicsDevice.Viewport.Unproject(farPoint, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farPointWorld - nearPointWorld;
            direction.Normalize();
            
            return new Ray(nearPointWorld, direction);
        }
    }
}
