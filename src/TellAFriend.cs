/*
 * Lets any code open the Guide's message-compose dialog for a player through a static entry point,
 * signing the player in to LIVE first when needed. Constructing TellAFriendComponent stores the
 * game and the component in TellAFriend's static fields, so TellAFriend.BeginPrompt works only
 * after that. BeginPrompt records the message and player, then either shows the dialog now or
 * leaves flags that the component's per-frame Update acts on once the Guide closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace GameFinder
{
    public class TellAFriend
    {
        public static Game game;
        public static TellAFriendComponent tafc;

        public static void BeginPrompt(PlayerIndex idx, String Message)
        {
            tafc.BeginPrompt(idx, Message);
        }
    }

    public class TellAFriendComponent : GameComponent
    {
        public String Message = "";
        int numberOfTries = 0;

        PlayerIndex? curControllingPlayer = null;

        /// <summary>
        /// showFriendPrompt marks a compose dialog still owed; needToSignIn asks Update to open the
        /// sign-in panel when the Guide is free. Both are set only after curControllingPlayer holds
        /// a value.
        /// </summary>
        bool showFriendPrompt = false;
        bool needToSignIn = false;

        public TellAFriendComponent(Game g)
            : base(g)
        {
            TellAFriend.game = g;
            TellAFriend.tafc = this;
        }



        public void BeginPrompt(PlayerIndex idx, String msg)
        {
            Message = msg;

            curControllingPlayer = idx;

            // The Guide can show one dialog at a time, so while it is open the request is parked
            // in showFriendPrompt and Update retries once it closes, first opening the sign-in
            // panel for a player not signed in to LIVE.
            if (Guide.IsVisible == false)
                ShowMessage(idx);
            else
            {
                showFriendPrompt = true;
                needToSignIn = true;
            }
        }

        /// <summary>
        /// A null player does nothing. A player not on LIVE gets an online-only, one-pane sign-in
        /// panel, or a deferred one if the Guide is busy, and the compose dialog stays pending.
        /// </summary>
        void ShowMessage(PlayerIndex? idx)
        {
            if (idx.HasValue == true)
            {
                if (idx.Value.IsSignedIntoLive() == false)
                {
                    showFriendPrompt = true;
                    if (Guide.IsVisible == false)
                        Guide.ShowSignIn(1, true);
                    else
                    {
                        numberOfTries++;
                        needToSignIn = true;
                    }
                    return;
                }
                Guide.ShowComposeMessage(idx.Value, Message, null);
                showFriendPrompt = false;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Once the player is signed in, any queued sign-in panel is cancelled.
            if (curControllingPlayer.HasValue == true &&
                curControllingPlayer.Value.IsSignedIntoLive() == true)
            {
                needToSignIn = false;
            }

            if (needToSignIn == true &&
                Guide.IsVisible == false)
            {
                numberOfTries++;
                Guide.ShowSignIn(1, true);
                needToSignIn = false;
            }

            // Runs once the player is on LIVE and the Guide is closed. ShowMessage then clears
            // showFriendPrompt, so the dialog opens only once.
            if (showFriendPrompt == true &&
                curControllingPlayer.Value.IsSignedIntoLive() == true &&
                Guide.IsVisible == false)
            {
                ShowMessage(curControllingPlayer);
            }
        }
    }
}
