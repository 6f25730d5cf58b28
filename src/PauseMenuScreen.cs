/*
 * Shows a popup menu over the game. It offers a purchase entry in trial mode, Y-axis and crosshair
 * toggles saved through SaveData, Tell a Friend, Credits and Resume, plus either Quit or network
 * session entries. The toggle indexes are static, so all pause menus share them, and each
 * constructor reloads them from SaveData. Update closes extra pause menus and finishes a purchase
 * that had to wait for sign-in. Cancelling the menu stamps a fresh start time on the listed screen
 * types beneath it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace GameFinder
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields

        NetworkSession networkSession;

        /// <summary>
        /// Index 0 and 1 in each array match the saved bool false and true, so the index doubles as
        /// the setting.
        /// </summary>
        private static string[] YaxisOptions = { "Normal", "Inverted" };
        private static int curYaxisOption = 0;
        private static string[] SightEnabled = { "Disabled", "Enabled" };
        private static int curSightEnabled = 1;

        /// <summary>
        /// Kept as fields so SetText can rewrite their labels after each toggle.
        /// </summary>
        private MenuEntry yaxisMenuEntry;
        private MenuEntry sightEnabledMenuEntry;

        /// <summary>
        /// Changes menu entry texts before displaying them
        /// </summary>
        private void SetText()
        {
            // Both entries must already exist, which is why the constructor calls this only after
            // creating them.
            yaxisMenuEntry.Text = "Y axis: " + YaxisOptions[curYaxisOption];
            sightEnabledMenuEntry.Text = "Crosshair: " + SightEnabled[curSightEnabled];
        }
        private void YaxisOptionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles 0 to 1 to 0. For example, (0 + 1) % 2 = 1 means inverted, and the choice is
            // saved at once rather than when the menu closes.
            curYaxisOption = (curYaxisOption + 1) % YaxisOptions.Length;
            bool val = false;
            if (curYaxisOption == 1) val = true;
            SaveData.YaxisInverted = val;
            SaveData.Save();
            SetText();
        }
        private void SightEnabledMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Same cycle as the Y-axis entry, and the setting is also saved at once.
            curSightEnabled = (curSightEnabled + 1) % SightEnabled.Length;
            bool val = false;
            if (curSightEnabled == 1) val = true;
            SaveData.SightEnabled = val;
            SaveData.Save();
            SetText();
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(NetworkSession networkSession)
            : base(Resources.Paused)
        {
            this.networkSession = networkSession;
            IsPopup = true;
            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.ResumeGame);
            // Only in trial mode does the purchase entry appear, and it is added first so it sits
            // at the top.
            if (Guide.IsTrialMode)
            {
                MenuEntry buyFullGameMenuEntry = new MenuEntry("Buy full version!");
                MenuEntries.Add(buyFullGameMenuEntry);
                buyFullGameMenuEntry.Selected += BuyMeMenuEntrySelected;
            }

            // Created with empty text; SetText fills in the label once the saved setting has been
            // read.
            yaxisMenuEntry = new MenuEntry(string.Empty);
            yaxisMenuEntry.Selected += YaxisOptionMenuEntrySelected;
            MenuEntries.Add(yaxisMenuEntry);
            // Copies the saved setting into the shared index so the label and the next toggle
            // start from what is stored.
            int curSelection = 0;
            if (SaveData.YaxisInverted) curSelection = 1;
            curYaxisOption = curSelection;
            sightEnabledMenuEntry = new MenuEntry(string.Empty);
            sightEnabledMenuEntry.Selected += SightEnabledMenuEntrySelected;
            MenuEntries.Add(sightEnabledMenuEntry);
            curSelection = 0;
            if (SaveData.SightEnabled) curSelection = 1;
            curSightEnabled = curSelection;
            SetText();
            
            // Entries appear in the order they are added. Resume is added after Credits, so it is
            // not the first entry.
            MenuEntry tellFriendMenuEntry = new MenuEntry("Tell a Friend");
            MenuEntries.Add(tellFriendMenuEntry);

            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntries.Add(creditsMenuEntry);
            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            tellFriendMenuEntry.Selected += TellAFriendMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);

            // A null session means a single-player game, which gets a Quit entry. Otherwise only
            // the host gets Return to Lobby.
            if (networkSession == null)
            {
                // For single player games, just provide a simple quit game entry.
                MenuEntry quitGameMenuEntry = new MenuEntry(Resources.QuitGame);
                quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
                MenuEntries.Add(quitGameMenuEntry);
            }
            else
            {
                // For network games, offer lobby and session entries.
                if (networkSession.IsHost)
                {
                    MenuEntry systemLinkLobbyMenuEntry =
                        new MenuEntry(Resources.ReturnToLobby);

                    systemLinkLobbyMenuEntry.Selected +=
                        ReturnToLobbyMenuEntrySelected;

                    MenuEntries.Add(systemLinkLobbyMenuEntry);
                }

                // The host is offered End Session and other players Leave Session. Both go to the
                // same handler.
                string leaveText = networkSession.IsHost ?
                                        Resources.EndSession :
                                        Resources.LeaveSession;

                MenuEntry leaveSessionMenuEntry = new MenuEntry(leaveText);

                leaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;

                MenuEntries.Add(leaveSessionMenuEntry);
            }
        }

        /// <summary>
        /// Set when a purchase had to wait on a message box or sign-in; Update reads it once the
        /// guide has closed.
        /// </summary>
        bool WaitingToBuy = false;
        bool JustWentToMarketplace = false;

        void BuyMeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // If the account may buy, the marketplace opens unless the guide is already showing.
            // Otherwise a message box offers sign-in and the purchase is marked as waiting.
            if (e.PlayerIndex.CanBuyGame())
            {
                if (!Guide.IsVisible)
                {
                    {
                        JustWentToMarketplace = true;
                        Guide.ShowMarketplace(e.PlayerIndex);
                    }
                }
            }
            else
            {
                MessageBoxScreen MBS = new MessageBoxScreen("You aren't allowed to make purchases with this account!", "Sign In", "Cancel");
                MBS.message += "\n\n";
                MBS.Accepted += new EventHandler<PlayerIndexEventArgs>(SignIn2);
                WaitingToBuy = true;
                ScreenManager.AddScreen(MBS, ControllingPlayer);
            }
        }
        /// <summary>
        /// Opens the guide's sign-in panel with one pane, not restricted to online profiles. Update
        /// picks up the waiting purchase after the guide closes.
        /// </summary>
        void SignIn2(object sender, PlayerIndexEventArgs e)
        {
            WaitingToBuy = true;
            Guide.ShowSignIn(1, false);
        }
        /// <summary>
        /// Overridden OnCancel so that we can refresh highlighted/selected item times.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // The menu starts to exit before the start times are refreshed.
            base.OnCancel(playerIndex);

            // Set highlighted item times
            RefreshStartTimes();
        }
        /// <summary>
        /// Refreshes starting times for each relevant screen 
        /// specifically for drawing highlighed results.
        /// </summary>
        private void RefreshStartTimes()
        {
            // Sets TimeSinceStart to Environment.TickCount, the milliseconds since system start,
            // on every screen in the list that matches one of these types. The checks are separate
            // ifs, so a screen matching more than one type is set once per match.
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen is MainGameMenuScreen)
                {
                    MainGameMenuScreen SOrtGamesScreen = screen as MainGameMenuScreen;
                    SOrtGamesScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is GameplayScreen)
                {
                    GameplayScreen SOrtGamesScreen = screen as GameplayScreen;
                    SOrtGamesScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is ReviewGameScreen)
                {
                    ReviewGameScreen SOrtGamesScreen = screen as ReviewGameScreen;
                    SOrtGamesScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is SortGamesScreen)
                {
                    SortGamesScreen SOrtGamesScreen = screen as SortGamesScreen;
                    SOrtGamesScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is PopularitySelectionScreen)
                {
                    PopularitySelectionScreen popularityScreen = screen as PopularitySelectionScreen;
                    popularityScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is FeatureSelectionScreen)
                {
                    FeatureSelectionScreen featureScreen = screen as FeatureSelectionScreen;
                    featureScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is GenreSelectionScreen)
                {
                    GenreSelectionScreen genreScreen = screen as GenreSelectionScreen;
                    genreScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is PriceSelectionScreen)
                {
                    PriceSelectionScreen pScreen = screen as PriceSelectionScreen;
                    pScreen.TimeSinceStart = Environment.TickCount;
                }
                if (screen is NXEScreen)
                {
                    NXEScreen pScreen = screen as NXEScreen;
                    pScreen.TimeSinceStart = Environment.TickCount;
                }
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the pause menu screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //check if there are multiple menus open (happens with certain people for some unknown reason)
            GameScreen[] screens = ScreenManager.GetScreens();
            int menucount = 0;
            foreach (GameScreen gs in screens)
            {
                if (gs is PauseMenuScreen)
                {
                    menucount++;
                    if (menucount > 1)
                    {
                        ExitScreen();
                    }
                }
            }

            // Runs only while this menu is active, a purchase is waiting and the guide is closed.
            // It opens the marketplace if the account may now buy, and clears the waiting flag
            // either way, so it makes one attempt.
            if (this.IsActive && WaitingToBuy && !Guide.IsVisible)
            {
                if (ControllingPlayer.Value.CanBuyGame())
                {
                    WaitingToBuy = false;
                    Guide.ShowMarketplace(ControllingPlayer.Value);
                }
                else
                {
                    WaitingToBuy = false;
                }
            }
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        void TellAFriendMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            TellAFriend.BeginPrompt(e.PlayerIndex, "Check out GameFinder on the Indie Games channel! You can rate and review games online for only 80 points!");
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditScreen(e.PlayerIndex), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Nothing happens if the player declines; only Accepted is handled, and it exits the
            // whole game.
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(Resources.ConfirmQuitGame, "Yes", "No");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Event handler for when the Return To Lobby menu entry is selected.
        /// </summary>
        void ReturnToLobbyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // EndGame is called only while a round is being played; in any other session state the
            // entry does nothing.
            if (networkSession.SessionState == NetworkSessionState.Playing)
            {
                networkSession.EndGame();
            }
        }

        /// <summary>
        /// Event handler for when the Leave Session menu entry is selected.
        /// </summary>
        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            NetworkSessionComponent.LeaveSession(ScreenManager, e.PlayerIndex);
        }

        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Drawn after the fade, so the menu appears over the darkened screens.
            base.Draw(gameTime);
        }


        #endregion
    }
}
