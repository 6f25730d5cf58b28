using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    /// <summary>
    /// The player's eye in the store. The left stick walks on the floor (pressing it in runs), the
    /// right stick turns and looks up and down. Bookcases stop the player through Collision and the
    /// room's walls keep him inside.
    /// </summary>
    public class FirstPersonCamera : GameComponent
    {
        /// <summary>
        /// The highest the view tilts up or down.
        /// </summary>
        static readonly float MaxPitch = MathHelper.ToRadians(80);

        /// <summary>
        /// Turn rate in radians per second at full stick.
        /// </summary>
        const float LookSpeed = 2.5f;

        /// <summary>
        /// Distance kept from a wall's centre plane: half the wall's thickness plus the radius 1
        /// that Collision gives the camera.
        /// </summary>
        const float WallMargin = 2f;

        public Vector3 Position;
        /// <summary>
        /// Units per second per second; X is for strafing, Z for walking forward and back.
        /// </summary>
        public Vector3 Acceleration;
        public Vector3 VelocityWalking;
        public Vector3 VelocityRunning;
        /// <summary>
        /// The Y the camera takes once the player moves; Position keeps its own Y until then.
        /// </summary>
        public float EyeHeightStanding;
        public bool HaveStarted;
        /// <summary>
        /// TickCount when the game started; the pad is read only 500 ms later, once the screen has
        /// handed over ControllingPlayer.
        /// </summary>
        public int TimeSinceStart;
        public PlayerIndex ControllingPlayer;

        public Matrix ProjectionMatrix { get; private set; }

        float yaw;
        float pitch;
        /// <summary>
        /// In the camera's own axes: X to the right, Z forward.
        /// </summary>
        Vector3 velocity;

        public FirstPersonCamera(Game game, ScreenManager screenManager)
            : base(game)
        {
        }

        Matrix Orientation
        {
            get { return Matrix.CreateFromYawPitchRoll(yaw, pitch, 0); }
        }

        public Matrix ViewMatrix
        {
            get
            {
                Matrix o = Orientation;
                return Matrix.CreateLookAt(Position, Position + o.Forward, o.Up);
            }
        }

        public void Perspective(float fovDegrees, float aspect, float near, float far)
        {
            ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fovDegrees), aspect, near, far);
        }

        /// <summary>
        /// Turns the camera toward target; a yaw of 0 looks down -Z.
        /// </summary>
        public void LookAt(Vector3 target)
        {
            Vector3 dir = target - Position;
            yaw = (float)Math.Atan2(-dir.X, -dir.Z);
            pitch = MathHelper.Clamp((float)Math.Atan2(dir.Y, Math.Sqrt(dir.X * dir.X + dir.Z * dir.Z)), -MaxPitch, MaxPitch);
        }

        /// <summary>
        /// World matrix for an object held at (xOffset, yOffset, zDistance) in the camera's
        /// right/up/forward axes. It is turned half round so that a box which faces -Z (as on the
        /// front shelves) faces the player.
        /// </summary>
        public Matrix WeaponWorldMatrix(float xOffset, float yOffset, float zDistance)
        {
            Matrix o = Orientation;
            return Matrix.CreateRotationY(MathHelper.Pi) * o
                * Matrix.CreateTranslation(Position + o.Right * xOffset + o.Up * yOffset + o.Forward * zDistance);
        }

        public override void Update(GameTime gameTime)
        {
            if (!HaveStarted || System.Environment.TickCount < TimeSinceStart + 500)
                return;

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            GamePadState pad = GamePad.GetState(ControllingPlayer);

            // Look: the stick pushed up looks up unless the Y axis is inverted.
            Vector2 look = pad.ThumbSticks.Right;
            if (SaveData.YaxisInverted)
                look.Y = -look.Y;
            yaw -= look.X * LookSpeed * dt;
            pitch = MathHelper.Clamp(pitch + look.Y * LookSpeed * dt, -MaxPitch, MaxPitch);

            // Move: the speed eases toward the stick's target at Acceleration, also when slowing.
            Vector3 max = pad.IsButtonDown(Buttons.LeftStick) ? VelocityRunning : VelocityWalking;
            Vector2 move = pad.ThumbSticks.Left;
            velocity.X = Approach(velocity.X, move.X * max.X, Acceleration.X * dt);
            velocity.Z = Approach(velocity.Z, move.Y * max.Z, Acceleration.Z * dt);

            if (velocity != Vector3.Zero)
            {
                // Walking ignores pitch, so looking up or down does not slow the player.
                Matrix turn = Matrix.CreateRotationY(yaw);
                Vector3 previous = Position;
                Position += (turn.Right * velocity.X + turn.Forward * velocity.Z) * dt;
                Position.Y = EyeHeightStanding;

                Collision.UpdateCamera(ref Position, previous);

                // The side walls are the room's X bounds, the front and back walls its Z bounds.
                Position.X = MathHelper.Clamp(Position.X, Environment.Matrix_Right.Translation.X + WallMargin, Environment.Matrix_Left.Translation.X - WallMargin);
                Position.Z = MathHelper.Clamp(Position.Z, Environment.Matrix_Back.Translation.Z + WallMargin, Environment.Matrix_Front.Translation.Z - WallMargin);
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Moves value toward target by at most step.
        /// </summary>
        static float Approach(float value, float target, float step)
        {
            if (value < target)
                return Math.Min(value + step, target);
            return Math.Max(value - step, target);
        }
    }
}
