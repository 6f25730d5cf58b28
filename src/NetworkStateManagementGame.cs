using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GameFinder
{
    public class NetworkStateManagementGame : Game
    {
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        SoundComponent soundComponent;
        public bool StartedInTrialMode = false; //game started in trial mode
        public bool HaveShownFullGameRestartMsg = false;//if we have tried to notified the player to reboot the game
        public int TimeSinceStart;//when did the game start
        public bool UpdateTrail = false; //should the update check trial mode yet

        public NetworkStateManagementGame()
        {
            // Start time in milliseconds, used in Update to hold off the restart message for the
            // first second.
            TimeSinceStart = Environment.TickCount;
            // Create the device manager and wait for a device to be chosen.
            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
            // Fixed 720p back buffer with a 24-bit depth and 8-bit stencil format.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8;

            // Create the screen manager component.
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            // Create and add the controller disconnect component
            Components.Add(new MessageDisplayComponent(this));
            Components.Add(new GamerServicesComponent(this));

            Controls.Init();

            // Must be added after GamerServicesComponent, since the gamer services are needed by
            // components that read profiles.
            Components.Add(new HighscoreComponent(this, null, "GameFinder"));

            // Create and add the prompt screen
            ButtonPromptsComponent buttonComponent = new ButtonPromptsComponent(this, screenManager, this.Content, screenManager.SpriteBatch);
            Components.Add(buttonComponent);
            screenManager.buttonComponent = buttonComponent;

            Components.Add(new TellAFriendComponent(this));

            // Add the storage component
            Components.Add(new StorageComponent(this));

            // Create and add the sound component
            soundComponent = new SoundComponent(this);
            Components.Add(soundComponent);

            Collision.Init();

            ReviewRatings.Init();

            // When the program starts, the SplashScreen appears first.
            screenManager.AddScreen(new SplashScreen(), null);
            
            // force this 
            IsFixedTimeStep = true;

            // When the game initiates a storage device selection and the player selects don't save
            // display a message.
            StorageComponent.OnCancel += (a, b) =>
            {
                // Shown each time the player cancels storage selection; accepting asks for a
                // device again, and the other button goes on with no saving.
                MessageBoxScreen message = new MessageBoxScreen("If you do not select a storage device,\nyou will not be able to save your reviews\nor any reviews you recieve online.",
                    "Select storage device",
                    "Continue without saving");

                // Trailing blank lines make room in the box for the button prompts drawn below the
                // text.
                message.message += "\n\n\n\n";

                message.Accepted += (c, d) =>
                {
                    StorageComponent.BeginStorageDeviceSelection();
                };

                screenManager.AddScreen(message, null);
            };
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            ButtonPromptStringComponent.LoadContent(this.Content);
            StarRatingRenderComponent.LoadContent(this.Content);

            soundComponent.Load();
            // The sound component is loaded before it is hooked, so Sound never holds one whose
            // content is not yet loaded.
            Sound.HookSoundComponent(soundComponent);
        }

        /// <summary>
        /// Trial state is read once here; UpdateTrail keeps Update from checking for a purchase
        /// until this has run.
        /// </summary>
        public void InitTrial()
        {
            //figure out what mode we are in.
            if (Guide.IsTrialMode)
            {
                StartedInTrialMode = true;
            } 

            UpdateTrail = true;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            SaveData.Update();

            if (UpdateTrail)
            {
                if (StartedInTrialMode)
                {
                    // Only a game that started as a trial and has since become a full game shows
                    // this, at most once, and only after at least one second has passed since
                    // start.
                    if (Environment.TickCount >= TimeSinceStart + 1000 && Guide.IsTrialMode == false && !HaveShownFullGameRestartMsg)
                    {
                        HaveShownFullGameRestartMsg = true;
                        GameScreen[] screens;

                        screens = screenManager.GetScreens();
                        // Pause menus are exited before removal, and every other screen is removed
                        // outright, so nothing is left under the thank-you box.
                        for (int i = 0; i < screens.Length; i++)
                        {
                            if(screens[i] is PauseMenuScreen)
                                screens[i].ExitScreen();
                            screenManager.RemoveScreen(screens[i]);
                        }

                        // Clears the prompts the removed screens left behind.
                        screenManager.buttonComponent.ReleasePrompts();

                        MessageBoxScreen message = new MessageBoxScreen("Thank you for buying GameFinder!\n" +
                        "GameFinder will now restart,\nso you can fully enjoy all of the great features available!", "Continue", "");
                        // pad the message to fit the guide buttons
                        message.message += "\n\n\n\n";
                        message.ReduceSize = true;
                        message.Accepted += (a, b) =>
                        {
                            // Accepting reloads from the splash screen, which acts as the restart
                            // in full mode.
                            LoadingScreen.Load(screenManager, false, null, new SplashScreen());
                        };
                        screenManager.AddScreen(message, null);
                    }
                }
            }

        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }

    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            try
            {
                using (NetworkStateManagementGame game = new NetworkStateManagementGame())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                // Any exception escaping the game shows it in a separate crash game instead of
                // ending the process silently.
                using (CrashDebugGame crash = new CrashDebugGame(e))
                {
                    crash.Run();
                }
            }
        }
    }
}
