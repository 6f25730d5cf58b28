using System;
using Microsoft.Xna.Framework;

namespace GameFinder
{
    /// <summary>
    /// A layer of the screen stack. Screens fade and slide on when added and off when exiting;
    /// TransitionPosition runs from 1 (hidden) to 0 (fully on).
    /// </summary>
    public abstract class GameScreen
    {
        bool otherScreenHasFocus;

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// Null means any player may control the screen.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }

        public float TransitionPosition { get; protected set; } = 1;

        /// <summary>
        /// 255 when fully on, 0 when hidden.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// Where the screen is drawn offset when hidden (Start) and when on (End).
        /// </summary>
        public Vector2 TransitionStartPosition { get; protected set; }
        public Vector2 TransitionEndPosition { get; protected set; }

        public Vector2 TransitionCurrentPosition
        {
            get { return Vector2.Lerp(TransitionEndPosition, TransitionStartPosition, TransitionPosition); }
        }

        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// A popup leaves the screens beneath it drawn and updating.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public bool IsExiting { get; protected internal set; }

        /// <summary>
        /// True while the screen is on (or coming on) and has the input focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                    (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Moves the transition. Runs every frame, whatever the screen's state.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!Transition(gameTime, TransitionOffTime, 1))
                    ScreenManager.RemoveScreen(this);
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = Transition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = Transition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Steps TransitionPosition toward the end given by direction; false once it is there.
        /// </summary>
        bool Transition(GameTime gameTime, TimeSpan time, int direction)
        {
            float step = time == TimeSpan.Zero ? 1 : (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            float position = TransitionPosition + step * direction;

            TransitionPosition = MathHelper.Clamp(position, 0, 1);
            return direction < 0 ? position > 0 : position < 1;
        }

        /// <summary>
        /// Only called on the top active screen.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Starts the off transition, or removes the screen at once if it has none.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
                ScreenManager.RemoveScreen(this);
            else
                IsExiting = true;
        }
    }
}
