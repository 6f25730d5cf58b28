/*
 * Each frame, Update pumps the session and switches to gameplay once the session is Playing,
 * HandleInput leaves the session on cancel, and Draw shows a waiting message. The session is
 * handed to NetworkSessionComponent on construction, so other code can reach it through that
 * static field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    /// <summary>
    /// Waits in a network session until its game starts, then loads the gameplay screen with it.
    /// Cancel leaves the session.
    /// </summary>
    class LobbyScreen : GameScreen
    {
        NetworkSession networkSession;

        public LobbyScreen(NetworkSession networkSession)
        {
            this.networkSession = networkSession;
            // Stored in a static field, so the session is shared through NetworkSessionComponent
            // rather than owned by this screen alone.
            NetworkSessionComponent.Session = networkSession;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // LoadingScreen.Load exits this screen with a 0.5 s off transition; skipping the rest
            // while exiting keeps a Playing session from calling Load again on every frame of that
            // slide-off.
            if (IsExiting)
                return;

            networkSession.Update();

            // Passing true shows "Loading..." while the gameplay screen is built.
            if (networkSession.SessionState == NetworkSessionState.Playing)
                LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(networkSession));
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Any player may cancel when ControllingPlayer is null; playerIndex names who pressed
            // it.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                NetworkSessionComponent.LeaveSession(ScreenManager, playerIndex);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Rectangle safeArea = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 position = new Vector2(safeArea.X, safeArea.Y) + TransitionCurrentPosition;

            spriteBatch.Begin();
            spriteBatch.DrawString(ScreenManager.Font, "Lobby\nWaiting for the game to start...", position,
                Color.White * (TransitionAlpha / 255f));
            spriteBatch.End();
        }
    }
}
