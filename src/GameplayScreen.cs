/*
 * Shows the 3D room where games are browsed as boxes on bookcases. A background loading thread
 * loads game data, the room and the posters, then waits for a pad to press A or Start. It starts a
 * second thread that queues box art under a lock, and Update copies that art onto boxes by ID.
 * Once loading ends, Update runs one-time setup and then handles looking, picking up, turning and
 * menu actions by casting a ray from the screen centre. Draw renders into a kept render target so
 * the last frame can be shown while paused, and fades on-screen prompts. An optional network
 * session exchanges Tank packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace GameFinder
{
    /// <summary>
    /// State is shared across three threads. The loading thread writes environment, the posters,
    /// ControllingPlayer and the shoulder textures. The texture thread appends to
    /// gameBoxTextureBufferList. Update and Draw read all of these once the loading thread has
    /// cleared loadingContentThread.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Passed to every Tank built in GamerJoinedEventHandler; they are fixed values and are not
        /// read from the graphics device.
        /// </summary>
        const int screenWidth = 1280;
        const int screenHeight = 720;
        const int maxGamers = 16;
        const int maxLocalGamers = 4;

        /// <summary>
        /// Carries one loaded texture from the texture thread to Update. Update pairs it with a box
        /// by matching ID against GameBox.GameBoxList, not by list position.
        /// </summary>
        struct GameBoxTextureBuffer
        {
            public Texture2D texture;
            public int ID;
        }
        /// <summary>
        /// Without a session this is the base screen's active flag. With a session it stays true
        /// until the screen starts exiting, even while another screen covers it.
        /// </summary>
        private bool IsActive { get { return (networkSession == null) ? base.IsActive : !IsExiting; } }
        /// <summary>
        /// True while no box is held. Pressing the pick-up action over a box sets it false, and the
        /// next press puts every box down and sets it true again.
        /// </summary>
        private bool CanPickSomethingUp = true;
        private Texture2D splashImage, arrow;
        private GraphicsDeviceManager graphics;
        private FirstPersonCamera camera;
        private Environment environment;
        private PickingComponent pickingComponent;
        private int Total_Games;
        private ContentManager content;
        // The texture thread loads box art with its own manager: ContentManager is not thread-safe.
        private ContentManager textureContent;
        private SpriteBatch spriteBatch;
        private NetworkSession networkSession;
        private PacketWriter packetWriter = new PacketWriter();
        private PacketReader packetReader = new PacketReader();
        private String errorMessage;
        private NetworkQuality networkQuality = NetworkQuality.Typical;
        private int framesSinceLastSend;
        /// <summary>
        /// A packet is sent once every 6 frames; DrawOptions reports this as 60 / 6 = 10 packets
        /// per second.
        /// </summary>
        private int framesBetweenPackets = 6;
        private bool enablePrediction = true;
        private bool enableSmoothing = true;
        private SpriteFont font;
        private Texture2D blank;
        /// <summary>
        /// The loading thread sets this to null as its last step, and Update treats null as
        /// "loading finished".
        /// </summary>
        Thread loadingContentThread = null;
        GamePadState prevGamePadState = new GamePadState();
        private SpriteFont loadingFont;
        /// <summary>
        /// Tick count taken when post-load setup runs. Input is ignored for 100 ms after it, and
        /// gameplay input for 500 ms.
        /// </summary>
        public int TimeSinceStart = 0;
        private Texture2D sight, sightSelected;
        /// <summary>
        /// Crosshair opacity; Draw moves it 0.03 per frame toward destSightAlpha and clamps it to
        /// the range 0 to 1.
        /// </summary>
        private float sightAlpha, destSightAlpha = 1f;
        public bool HaveInitializedAfterThreadExit = false;
        int max = -1;
        int min = -1;
        Texture2D lockTexture;
        private Thread TextureLoadingThread = null;
        // Set when the screen unloads; the texture thread loads no more box art after it.
        volatile bool textureLoadingStopped = false;
        bool StartedInTrialMode = false;
        /// <summary>
        /// Guarded by locking the list object itself. The texture thread appends one entry per box,
        /// and Update drains and clears the list each frame.
        /// </summary>
        List<GameBoxTextureBuffer> gameBoxTextureBufferList = new List<GameBoxTextureBuffer>();
        /// <summary>
        /// The two wall posters are hit-tested with the cursor ray. Pressing the pick-up action on
        /// one of them opens a screen instead of picking up a box.
        /// </summary>
        Poster NXEPoster, GameMenuPoster;
        public bool IsPaused = false;
        public bool HaveStarted = false;
        bool CrosshairOnBox = false;
        /// <summary>
        /// Despite its name, this holds the previous frame's IsPaused value, and Update compares it
        /// with the current one to detect unpausing.
        /// </summary>
        bool prevIsActive = false;
        bool haveStartedNewGameCount = false;
        int TimeSinceStartedFullGame = 0;
        bool HaveShownFullGameRestartMsg = false;
        bool HaveGoneToInterfaceSelectionScreen = false;
        bool HaveCreatedButtonPrompts = false;
        /// <summary>
        /// Tick count of the last ratings load. It starts at 0, so the first check in Update passes
        /// as soon as TickCount reaches 5000.
        /// </summary>
        int TimeSinceLoadedRatings = 0;
        /// <summary>
        /// The first ratings reload needs the 5 s gap. Every later one needs 30 s since the
        /// previous load. The camera snap also measures its 2.5 s from the last ratings load.
        /// </summary>
        TimeSpan TimeBetweenRatingsLoad = TimeSpan.FromSeconds(5);
        TimeSpan TimeBetweenRatingsLoad_Long = TimeSpan.FromSeconds(30);
        TimeSpan TimeToHoldCamera = TimeSpan.FromSeconds(2.5);
        bool didFirstRatingLoad = false;
        bool HaveSnappedCam = false;
        bool didCheckForNoButtonPrompts = false;
        int TimeSinceCheckedForButtonPrompts = 0;
        /// <summary>
        /// Rotation, scale and alpha of the loading-screen arrow. Once the task reads "Press
        /// Start", scale and alpha shrink toward 0, and the "Press Start" text grows and brightens
        /// by the complementary amount.
        /// </summary>
        float tsscale = 1f, tsalpha = 1f, tsrot = 0f;
        /// <summary>
        /// Render target sized to the viewport. Unpaused frames are drawn into it, and while paused
        /// its contents are drawn again instead of the 3D scene.
        /// </summary>
        RenderTarget2D lastFrame = null;
        string posterString = "Go to menu";
        /// <summary>
        /// Each cur/dest pair is a fade: Draw steps the cur value by a fixed amount toward dest
        /// every frame, so changing dest produces a gradual fade.
        /// </summary>
        float curPosterAlpha = 0f, destPosterAlpha = 0f;
        float curBackAlpha, destBackAlpha = 1f;
        float curButtonAlpha, destButtonAlpha = 1f;
        bool HaveAddedTAFPrompt = false;
        float curTAFAlpha = 0f, destTAFAlpha = 0f;
        /// <summary>
        /// The Tell a Friend prompt slides between 50 pixels above the title-safe top and that top,
        /// one pixel per frame, so a full slide takes 50 frames.
        /// </summary>
        int TAFPositionOffset = 50;
        int curTAFPosition = 0, destTAFPosition = 0;
        Texture2D LBtexture, RBtexture;
        #endregion

        #region Initialization
        /// <summary>
        /// The main game constructor.
        /// </summary>
        public GameplayScreen(NetworkSession networkSession2)
        {
            // The session may be null for single-player play; LoadContent, Update and Draw each
            // check for null before using it.
            networkSession = networkSession2;

            // Used by the base screen for its transition in and out.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Adds six prompts in a fixed order. Update later rewrites buttonList[2] between "Pick Up
        /// Game" and "Put Down Game", so the A prompt must remain the third one added.
        /// </summary>
        public void CreateButtonPrompts()
        {
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("rightthumbstick", "Look", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);

            Viewport viewPort = ScreenManager.GraphicsDevice.Viewport;

            Rectangle title_safe = viewPort.TitleSafeArea;

            int xButtons = title_safe.Center.X;
            int yButtons = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Bottom;

            ScreenManager.buttonComponent.AddPrompt("A", "Pick Up Game", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("B", "Turn Game", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomLeft);
            ScreenManager.buttonComponent.AddPrompt("X", "Rate Game", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
            ScreenManager.buttonComponent.AddPrompt("Start", "Game List", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
        }

        /// <summary>
        /// Runs on TextureLoadingThread, which the loading thread starts after the box list is
        /// filled and sorted. Box art for each box is loaded through the separate textureContent
        /// manager, or the shared lock texture is used for locked boxes. Each result is queued
        /// under the list lock, and the loop ends early once textureLoadingStopped is set.
        /// </summary>
        private void ThreadedTextureLoading()
        {
            string folderName = "RSSGameData";
            int nFolderNameLength = 0;
                nFolderNameLength = (content.RootDirectory + "\\" + folderName).Length;

            for (int i = 0; i < GameBox.GameBoxList.Count && !textureLoadingStopped; i++)
            {
                string titleOfGame = GameBox.GameBoxList[i].gameData.UrlTitle;
                GameBoxTextureBuffer textureBuffer = new GameBoxTextureBuffer();
                textureBuffer.ID = GameBox.GameBoxList[i].ID;

                if (GameBox.GameBoxList[i].Locked == false)
                {
                    // The asset path is RSSGameData\<UrlTitle>\boxart under the Content root, so
                    // each unlocked game needs its own folder named by UrlTitle.
                    textureBuffer.texture = textureContent.Load<Texture2D>(folderName + "\\" + titleOfGame + "\\boxart");
                }
                else
                {
                    textureBuffer.texture = lockTexture;
                }
                // Only the append is locked, so Update can drain the buffer between loads and
                // boxes receive their art a few at a time.
                lock (gameBoxTextureBufferList)
                {
                    gameBoxTextureBufferList.Add(textureBuffer);
                }

            }
        }

        /// <summary>
        /// The flag is raised before either manager unloads, so the texture thread starts no new
        /// loads once unloading begins; a load already in progress can still complete.
        /// </summary>
        public override void UnloadContent()
        {
            textureLoadingStopped = true;
            content.Unload();
            textureContent.Unload();

            base.UnloadContent();
        }

        /// <summary>
        /// Loads graphics for the background screen.
        /// </summary>
        public override void LoadContent()
        {
            // Records whether the game began in trial mode; Guide.IsTrialMode can change later if
            // the game is bought.
            if (Guide.IsTrialMode)
                StartedInTrialMode = true;

            // Each manager is created only on the first call, so a repeated LoadContent reuses the
            // same managers.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            if (textureContent == null)
                textureContent = new ContentManager(ScreenManager.Game.Services, "Content");

            // The Tell a Friend prompt rests at the title-safe top and starts hidden 50 pixels
            // above it.
            destTAFPosition = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Top;
            curTAFPosition = destTAFPosition - TAFPositionOffset;

            spriteBatch = ScreenManager.SpriteBatch;
            arrow = content.Load<Texture2D>("arrow");
            sight = content.Load<Texture2D>("sight1");
            sightSelected = content.Load<Texture2D>("sight2");
            font = content.Load<SpriteFont>("Font");
            blank = content.Load<Texture2D>("black");
            loadingFont = content.Load<SpriteFont>("LoadingFont");
            lockTexture = content.Load<Texture2D>("boxart_locked");
            splashImage = content.Load<Texture2D>("splash");
            // Rays are cast through the viewport centre, for example (640, 360) on a 1280×720
            // viewport. That matches the point where the crosshair is centred in Draw, since the
            // title-safe area is centred.
            pickingComponent = new PickingComponent(ScreenManager.GraphicsDevice, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2));
            GameData.spriteBatch = spriteBatch;

            // The thread is created here but started only by the loading thread, once the box list
            // it walks exists and is sorted.
            TextureLoadingThread = new Thread(ThreadedTextureLoading);
            // Background threads cannot keep the process alive if the game exits while they load.
            TextureLoadingThread.IsBackground = true;

            // Loads everything gameplay needs, in order, and reports each stage through
            // LoadingState.CurrentTask, which Draw shows on the splash screen. It finishes by
            // waiting for a controlling player, loading that player's save data, and clearing
            // loadingContentThread.
            loadingContentThread = new Thread(delegate()
            {
                LBtexture = content.Load<Texture2D>("xboxControllerLeftShoulder");
                RBtexture = content.Load<Texture2D>("xboxControllerRightShoulder");

                LoadingState.numGamesLoaded = 0;

                LoadingState.CurrentTask = "Loading Data";

                // The boxart_blank texture is passed into GameBox.LoadList before any box art from
                // the texture thread exists.
                Texture2D blank2 = content.Load<Texture2D>("boxart_blank");

                    GameBox.LoadList(content, blank2);
                // Sorts by Title with string.Compare, which is culture-sensitive. Because the
                // texture thread then walks the list in this order, box art arrives
                // alphabetically.
                GameBox.GameBoxList.Sort(delegate(GameBox x, GameBox y)
                    {
                        return string.Compare(x.gameData.Title, y.gameData.Title);
                    });

                // Starting the texture thread only after LoadList and the sort keeps it from
                // walking a list that is still being filled or reordered.
                TextureLoadingThread.Start();

                min = 50;

                LoadingState.CurrentTask = "Initializing Graphics";
                Bookcase.SetupBookcases(content);
                LoadingState.CurrentTask = "Loading 3D Content";

                environment = new Environment();

                environment.Load(content); //load in environment

                NXEPoster = new Poster();
                NXEPoster.Load(content);
                NXEPoster.texture = content.Load<Texture2D>("nxe_poster");
                // Yaw 90° and roll 180° orient the poster, the scale (0.1, 2, 3) makes it thin,
                // and the translation places it at x 39, y 3, z -38. The game menu poster below
                // uses the same matrix shifted to z -28.
                NXEPoster.World = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(90), 0, MathHelper.ToRadians(180)) * Matrix.CreateScale(new Vector3(0.1f, 2f, 3f)) * Matrix.CreateTranslation(new Vector3(39, 3, -38));

                GameMenuPoster = new Poster();
                GameMenuPoster.Load(content);
                GameMenuPoster.texture = content.Load<Texture2D>("gamemenu_poster");
                GameMenuPoster.World = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(90), 0, MathHelper.ToRadians(180)) * Matrix.CreateScale(new Vector3(0.1f, 2f, 3f)) * Matrix.CreateTranslation(new Vector3(39, 3, -28));
                
                // The ratings are loaded once here during loading; Update reloads them on its own
                // timer afterwards.
                GameBox.LoadGameRatings();

                // Draw compares this text case-insensitively with "press start" to begin fading
                // out the spinning arrow.
                LoadingState.CurrentTask = "Press Start";

                bool selectedPlayer = false;

                // Polls all four pads about once a millisecond until any pad holds A or Start. If
                // several do in the same pass, the highest index wins, because the loop does not
                // break on a match. Until a press comes, the thread does not move on.
                do
                {
                    for (int i = 0; i < 4; i++)
                    {
                        GamePadState pad = GamePad.GetState((PlayerIndex)i);

                        if (pad.IsButtonDown(Buttons.A) || pad.IsButtonDown(Buttons.Start))
                        {
                            selectedPlayer = true;
                            ControllingPlayer = (PlayerIndex)i;
                        }
                    }
                    Thread.Sleep(1);
                } while (!selectedPlayer);

                // Save data is loaded for the player who pressed, so SaveData.SightEnabled and
                // similar settings belong to that player.
                SaveData.Load(ControllingPlayer);
                
                // This must stay the last step: Update reads null as "finished", so it must not
                // see null before ControllingPlayer and SaveData are set.
                loadingContentThread = null;
            });

            loadingContentThread.Name = "Loading Thread";
            // As a background thread it does not keep the process alive if the game closes while
            // it is still waiting for a button press.
            loadingContentThread.IsBackground = true;
            loadingContentThread.Priority = ThreadPriority.Normal;

            loadingContentThread.Start();

            // Event handlers are attached only when a session was passed in.
            if (networkSession != null)
                HookSessionEvents();

            // Stops the time spent in LoadContent from being reported as one very long frame.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Called once from Update after loading ends. The camera is added to the game's
        /// components, so the game updates it. Its aspect ratio comes from half the display mode
        /// size, which gives the same ratio as the full size, for example 640 / 360 ≈ 1.78 for
        /// 1280×720.
        /// </summary>
        void SetupCamera()
        {
            camera = new FirstPersonCamera(ScreenManager.Game, ScreenManager);
            ScreenManager.Game.Components.Add(camera);

            int proj_w = ScreenManager.GraphicsDevice.DisplayMode.Width / 2;
            int proj_h = ScreenManager.GraphicsDevice.DisplayMode.Height / 2;
            float aspectRatio = (float)proj_w / (float)proj_h;
            camera.Perspective(90f, aspectRatio, .01f, 1000f);

            // With speed 0.1, acceleration is 20 and walking velocity is 5 on each axis, and
            // running velocity is double that at 10.
            float speed = (float)0.1;
            float accel = 200f * speed;
            float vel = 50f * speed;
            camera.Acceleration = new Vector3(accel, accel, accel);
            camera.VelocityWalking = new Vector3(vel, vel, vel);
            camera.VelocityRunning = camera.VelocityWalking * 2f;
            // The camera starts at height 1 looking along +x. Update later raises both the
            // position and the look-at point to height 2, once.
            camera.Position = new Vector3(0, 1, -42);
            camera.LookAt(new Vector3(10, 1, -42));
            camera.EyeHeightStanding = 2f;
            camera.HaveStarted = true;
            camera.TimeSinceStart = System.Environment.TickCount;
        }

        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Plays the menu switch sound on the one frame where IsPaused changes from true to
            // false.
            if (!IsPaused && IsPaused != prevIsActive)
            {
                Sound.Play(SoundID.SwitchMenus);
            }

            prevIsActive = IsPaused;

            // The outer test uses the 5 s gap, which lets the first reload run early. After that,
            // the inner test also needs 30 s since the previous load, so later reloads come about
            // every 30 s.
            if (System.Environment.TickCount >= TimeSinceLoadedRatings + TimeBetweenRatingsLoad.TotalMilliseconds)
            {
                if (!didFirstRatingLoad)
                {
                    TimeSinceLoadedRatings = System.Environment.TickCount;
                    GameBox.LoadGameRatings();
                    didFirstRatingLoad = true;
                }
                else if (System.Environment.TickCount >= TimeSinceLoadedRatings + TimeBetweenRatingsLoad_Long.TotalMilliseconds)
                {
                    TimeSinceLoadedRatings = System.Environment.TickCount;
                    GameBox.LoadGameRatings();
                }
            }

            // Drains the texture thread's queue: each texture is copied onto the box with the same
            // ID, then the queue is cleared. An ID with no matching box is dropped. The textures
            // are assigned here rather than on the loader thread, and the lock keeps the thread
            // from appending mid-iteration.
            lock (gameBoxTextureBufferList)
            {
                if (gameBoxTextureBufferList.Count > 0)
                {
                    foreach (GameBoxTextureBuffer a in gameBoxTextureBufferList)
                    {
                        foreach (GameBox gb in GameBox.GameBoxList)
                        {
                            if (gb.ID == a.ID)
                            {
                                gb.Texture = a.texture;
                                break;
                            }
                        }
                    }
                    gameBoxTextureBufferList.Clear();
                }
            }
            // Depends on prompt index 2 being the A prompt from CreateButtonPrompts. The Count > 2
            // check skips the frames before any prompts exist.
            if (IsActive && !IsPaused && ScreenManager.buttonComponent.buttonList.Count > 2)
            {
                if (CanPickSomethingUp)
                {
                    ScreenManager.buttonComponent.buttonList[2].text = "Pick Up Game";
                }
                else
                {
                    ScreenManager.buttonComponent.buttonList[2].text = "Put Down Game";
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // loadingContentThread becomes null only after a player has pressed A or Start. The
            // interface selection screen is then pushed exactly once, guarded by the flag.
            if (loadingContentThread == null) // Make sure the content is loaded
            {
                if (!HaveGoneToInterfaceSelectionScreen)
                {
                    ScreenManager.AddScreen(new InterfaceSelectionScreen(), ControllingPlayer);
                    HaveGoneToInterfaceSelectionScreen = true;
                }
            }
            else
            {
                // While the loading thread still exists, HaveStarted is held false, so none of the
                // gameplay code below can run early.
                HaveStarted = false;
            }

            // One-time setup once HaveStarted is true: it initialises Graphics, creates the
            // camera, sets TransitionPosition to 1 and sorts the games. The flag keeps it from
            // running again.
            if (HaveStarted && !HaveInitializedAfterThreadExit)
            {
                TimeSinceStart = System.Environment.TickCount;
                Graphics.Initialize(spriteBatch, ScreenManager.Font, blank, content, ScreenManager.GraphicsDevice);
                SetupCamera();
                TransitionPosition = 1;

                GameBox.SortGames(true);

                HaveInitializedAfterThreadExit = true;
            }

            // Moves the camera from height 1 to height 2 once, when 2.5 s have passed since the
            // last ratings load.
            if (HaveInitializedAfterThreadExit && System.Environment.TickCount >= TimeSinceLoadedRatings + TimeToHoldCamera.TotalMilliseconds && !HaveSnappedCam)
            {
                camera.Position = new Vector3(0, 2, -42);
                camera.LookAt(new Vector3(10, 2, -42));
                HaveSnappedCam = true;
            }

            // When, after startup, no prompts exist and this is the only screen, the time is
            // noted. The prompts are recreated only if the same condition still holds 750 ms
            // later.
            if (ScreenManager.buttonComponent.buttonList.Count == 0 && HaveStarted && ScreenManager.GetScreens().Length == 1 && !didCheckForNoButtonPrompts)
            {
                didCheckForNoButtonPrompts = true;
                TimeSinceCheckedForButtonPrompts = System.Environment.TickCount;
            }

            if (didCheckForNoButtonPrompts && System.Environment.TickCount >= TimeSinceCheckedForButtonPrompts + 750)
            {
                didCheckForNoButtonPrompts = false;
                if (ScreenManager.buttonComponent.buttonList.Count == 0 && HaveStarted && ScreenManager.GetScreens().Length == 1 )
                {
                    CreateButtonPrompts();
                }
            }

            // If the game has loaded so that ControllingPlayer is set:
            if (HaveStarted && System.Environment.TickCount >TimeSinceStart+500)
            {
                // With no other screen on the stack, the pause flag clears. Screens opened below
                // set IsPaused, and play resumes when they close.
                if (ScreenManager.GetScreens().Length == 1)
                {
                    IsPaused = false;
                }
                camera.ControllingPlayer = (PlayerIndex)(ControllingPlayer);

                // The camera stops responding to movement while paused but keeps its position and
                // view.
                camera.Enabled = !IsPaused;
                GamePadState pad = GamePad.GetState((PlayerIndex)(ControllingPlayer));
                // Edge-triggered: prevGamePadState is updated at the end of this block, so holding
                // Back opens only one pause menu.
                if (pad.IsButtonDown(Buttons.Back) && prevGamePadState.IsButtonUp(Buttons.Back))
                {
                    ScreenManager.AddScreen(new PauseMenuScreen(null), ControllingPlayer);
                    IsPaused = true;
                }

                if (IsActive && !IsPaused)
                {
                    // The ray goes through the picking point at the viewport centre, using the
                    // current camera matrices.
                    Ray CursorRay = pickingComponent.CalculateCursorRay(camera.ProjectionMatrix, camera.ViewMatrix);
                    //run this code only if the crosshair isn't on a gamebox:
                    if (!CrosshairOnBox)
                    {
                        // The posters are tested only when the previous frame found no box under
                        // the crosshair, so a box in view takes priority. While a box is under the
                        // crosshair, the posters keep their last Selected values.
                        BoundingSphere posterSphere = new BoundingSphere(NXEPoster.World.Translation, 3f);
                        BoundingSphere gameMenuSphere = new BoundingSphere(GameMenuPoster.World.Translation, 3f);

                        float? distance = CursorRay.Intersects(posterSphere);
                        if (distance != null)
                            NXEPoster.Selected = true;
                        else
                            NXEPoster.Selected = false;

                        distance = CursorRay.Intersects(gameMenuSphere);
                        if (distance != null)
                            GameMenuPoster.Selected = true;
                        else
                            GameMenuPoster.Selected = false;

                    }

                    // Every box the ray hits starts bouncing, not only the nearest one.
                    // CrosshairOnBox then drives the next frame's poster test and the choice of
                    // crosshair texture.
                    CrosshairOnBox = false;
                    foreach (GameBox gb in GameBox.CurrentGameBoxList)
                    {
                        BoundingSphere sphere = new BoundingSphere(gb.Position, 0.5f);
                        float? distance = CursorRay.Intersects(sphere);
                        if (distance != null)
                        {
                            CrosshairOnBox = true;
                            gb.StartBounce();
                        }
                        else
                        {
                            gb.EndBounce();
                        }
                    }
                    // Every visible box is updated each unpaused frame, whether or not it is held.
                    foreach (GameBox gb in GameBox.CurrentGameBoxList)
                    {
                        gb.Update();
                    }
                    // Uses the first held box that is not locked; if no box is held, the button
                    // does nothing.
                    if (pad.IsButtonDown(Buttons.LeftShoulder) && prevGamePadState.IsButtonUp(Buttons.LeftShoulder))
                    {
                        foreach (GameBox gb in GameBox.CurrentGameBoxList)
                        {
                            if (gb.IsPickedUp && !gb.Locked)
                            {
                                TellAFriend.BeginPrompt((PlayerIndex)ControllingPlayer, "Check out " + gb.gameData.Title + "! It's available on the Indie Games channel for " + gb.gameData.Price + " points!");
                                break;
                            }
                        }
                    }
                    // Pauses and opens the sort screen on the press edge of the right shoulder
                    // button.
                    if (pad.IsButtonDown(Buttons.RightShoulder) && prevGamePadState.IsButtonUp(Buttons.RightShoulder))
                    {
                        IsPaused = true;
                        ScreenManager.AddScreen(new SortGamesScreen(), ControllingPlayer);
                    }
                    // The review screen opens only while a box is held, for that box's game data.
                    if (Controls.IsButtonHit(ControlActions.ReviewGameWhileWalking, pad, prevGamePadState))
                    {
                        GameData_XML gd = null;
                        foreach (GameBox box in GameBox.CurrentGameBoxList)
                        {
                            if (box.IsPickedUp)
                            {
                                gd = box.gameData;
                                break;
                            }
                        }
                        if (gd != null)
                        {
                            IsPaused = true;
                            ScreenManager.AddScreen(new ReviewGameScreen(gd, true), ControllingPlayer);
                        }
                    }
                    // Opens the main game menu with the held box's data, or with null when nothing
                    // is held.
                    if (Controls.IsButtonDown(ControlActions.BringUpMainMenu, pad) && Controls.IsButtonUp(ControlActions.BringUpMainMenu, prevGamePadState))
                    {
                        IsPaused = true;
                        GameData_XML gd = null;
                        foreach (GameBox box in GameBox.CurrentGameBoxList)
                        {
                            if (box.IsPickedUp)
                            {
                                gd = box.gameData;
                                break;
                            }
                        }
                        ScreenManager.AddScreen(new MainGameMenuScreen(gd), ControllingPlayer);
                    }

                    // Checked in priority order: the NXE poster, then the game menu poster, then
                    // picking up a box, then putting down. The poster branches apply only when
                    // nothing is held and no box is under the crosshair.
                    if (Controls.IsButtonDown(ControlActions.PickUpGame, pad) && Controls.IsButtonUp(ControlActions.PickUpGame, prevGamePadState))
                    {
                        // Open the NXE menu if it's selected
                        if (NXEPoster.Selected && CanPickSomethingUp && !CrosshairOnBox)
                        {
                            IsPaused = true;
                            ScreenManager.AddScreen(new NXEScreen(content), ControllingPlayer);
                        }
                        // Open the game menu if it's selected
                        else if (GameMenuPoster.Selected && CanPickSomethingUp && !CrosshairOnBox)
                        {
                            IsPaused = true;
                            GameData_XML gd = null;
                            foreach (GameBox box in GameBox.CurrentGameBoxList)
                            {
                                if (box.IsPickedUp)
                                {
                                    gd = box.gameData;
                                    break;
                                }
                            }
                            ScreenManager.AddScreen(new MainGameMenuScreen(gd), ControllingPlayer);

                        }
                        else if (CanPickSomethingUp)
                        {
                            // Chooses the hit box closest to the camera by centre distance. For
                            // example, boxes hit at 3.2 and 1.8 units give the 1.8 one. With no
                            // hit, nothing changes and CanPickSomethingUp stays true.
                            CursorRay = pickingComponent.CalculateCursorRay(camera.ProjectionMatrix, camera.ViewMatrix);

                            GameBox gbToPickUp = null;
                            float minDist = float.PositiveInfinity;
                            foreach (GameBox gb in GameBox.CurrentGameBoxList)
                            {
                                BoundingSphere sphere = new BoundingSphere(gb.Position, 0.5f);
                                float? distance = CursorRay.Intersects(sphere);
                                if (distance != null)
                                {
                                    float distFromPlayer = Vector3.Distance(camera.Position, gb.Position);

                                    if (distFromPlayer < minDist)
                                    {
                                        minDist = distFromPlayer;

                                        gbToPickUp = gb;
                                    }
                                }
                            }

                            if (gbToPickUp != null)
                            {
                                gbToPickUp.IsPickedUp = true;
                                CanPickSomethingUp = false;
                            }
                        }
                        else
                        {
                            // Every box in the current list is reset, not only the held one.
                            // Rotation and position return to their stored previous values, the
                            // turn state goes back to MinRotation, and any description texture is
                            // disposed and cleared.
                            CanPickSomethingUp = true;

                            foreach (GameBox gb in GameBox.CurrentGameBoxList)
                            {
                                gb.Rotation = gb.prevRotation;
                                gb.Position = gb.prevPosition;
                                gb.RotationDest = GameBox.MinRotation;
                                gb.YRot = GameBox.MinRotation;
                                gb.ShowDescTexture = false;
                                gb.IsPickedUp = false;
                                if (gb.descriptionTexture != null)
                                    gb.descriptionTexture.Dispose();
                                gb.descriptionTexture = null;
                            }
                        }
                    }

                    // Applies only while a box is held. A target of exactly 0 switches to
                    // MaxRotation, any other target switches to MinRotation, and
                    // HasChangedTextures is reset so the next half-turn can swap faces again.
                    if (Controls.IsButtonDown(ControlActions.TurnOverGame, pad) && Controls.IsButtonUp(ControlActions.TurnOverGame, prevGamePadState))
                    {
                        if (!CanPickSomethingUp)
                        {
                            foreach (GameBox gb in GameBox.CurrentGameBoxList)
                            {
                                if (gb.IsPickedUp)
                                {
                                    gb.HasChangedTextures = false;
                                    if (gb.RotationDest == 0)
                                    {
                                        gb.RotationDest = GameBox.MaxRotation;
                                    }
                                    else
                                    {
                                        gb.RotationDest = GameBox.MinRotation;
                                    }
                                }
                            }
                        }
                    }


                    foreach (GameBox gb in GameBox.CurrentGameBoxList)
                    {
                        if (gb.IsPickedUp)
                        {

                            // YRot moves 2.5 degrees per frame toward RotationDest; for example, a
                            // 180-degree turn takes 72 frames.
                            if (gb.YRot < gb.RotationDest)
                            {
                                gb.YRot += 2.5f;
                            }
                            if (gb.YRot > gb.RotationDest)
                            {
                                gb.YRot -= 2.5f;
                            }
                            // Within 4% of MaxRotation on either side of the halfway angle, the
                            // box switches once between front art and its description face. With
                            // MaxRotation 180, that window is 82.8 to 97.2 degrees. The
                            // description texture is created on first display and reused until the
                            // box is put down.
                            if (!gb.HasChangedTextures && gb.YRot > GameBox.MaxRotation / 2 - GameBox.MaxRotation * 0.04f && gb.YRot < GameBox.MaxRotation / 2 + GameBox.MaxRotation * 0.04f)
                            {
                                gb.HasChangedTextures = true;
                                gb.ShowDescTexture = !gb.ShowDescTexture;
                                if (gb.ShowDescTexture && gb.descriptionTexture == null)
                                    gb.CreateDescriptionTexture(ScreenManager.GraphicsDevice, spriteBatch);
                            }
                            // The held box is scaled to 90%, turned by YRot, flipped 180° about Z,
                            // and attached 2 units in front of the camera through
                            // WeaponWorldMatrix, so it follows the view.
                            gb.World = Matrix.CreateScale(GameBox.Size * 0.9f) * Matrix.CreateRotationY(MathHelper.ToRadians(gb.YRot)) * Matrix.CreateRotationZ(MathHelper.ToRadians(180)) * camera.WeaponWorldMatrix(0f, 0f, 2f);
                        }
                    }
                }


                // Stored here so the edge tests in the next frame compare against this frame's pad
                // state.
                prevGamePadState = pad;

                // If there is a network session, update it and manage
                // any changes that might have happened.
                if (networkSession != null)
                {
                    UpdateNetworkSession(gameTime);
                }
            }

            // If there is a network session in the lobby,
            // go ahead and load the lobby screens.
            if (networkSession != null)
            {
                // Runs every frame while the session is in the lobby and the screen is not
                // exiting.
                if (!IsExiting && networkSession.SessionState == NetworkSessionState.Lobby)
                {
                    LoadingScreen.Load(ScreenManager, true, null,
                                       new BackgroundScreen(),
                                       new LobbyScreen(networkSession));
                }
            }
        }

        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Are we already attached to a player?
            if ((ControllingPlayer != null) && (System.Environment.TickCount > TimeSinceStart + 100))
            {
                // Read input from whichever player screen we are using.
                HandlePlayerInput(input, (PlayerIndex)((PlayerIndex)ControllingPlayer));
            }
            // Otherwise scan through all the players looking for one providing input:
            else if (networkSession != null)
            {
                // Stops at the first gamer whose pad has just been unplugged, after a pause menu
                // has been pushed for that gamer.
                foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
                {
                    if (!HandlePlayerInput(input, gamer.SignedInGamer.PlayerIndex))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and pushes a pause menu when the pad was connected last frame and is not
        /// now; in every other case it returns true.
        /// </summary>
        bool HandlePlayerInput(InputState input, PlayerIndex playerIndex)
        {
            KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];

            // Has the pad been unplugged? If so, pause the game.
            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[(int)playerIndex];

            if (gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(networkSession), playerIndex);
                return false;
            }
            return true;
        }

        void HookSessionEvents()
        {
            networkSession.GamerJoined += GamerJoinedEventHandler;
            networkSession.SessionEnded += SessionEndedEventHandler;
        }

        /// <summary>
        /// Each joining gamer gets a Tank stored in Tag, numbered by its index in AllGamers. The
        /// update, read and draw code all cast Tag back to Tank.
        /// </summary>
        void GamerJoinedEventHandler(object sender, GamerJoinedEventArgs e)
        {
            int gamerIndex = networkSession.AllGamers.IndexOf(e.Gamer);
            e.Gamer.Tag = new Tank(gamerIndex, content, screenWidth, screenHeight);
        }

        /// <summary>
        /// Keeps the end reason as a message, then disposes the session and clears the field, so
        /// the per-frame null checks stop all session work.
        /// </summary>
        void SessionEndedEventHandler(object sender, NetworkSessionEndedEventArgs e)
        {
            errorMessage = e.EndReason.ToString();

            networkSession.Dispose();
            networkSession = null;
        }

        /// <summary>
        /// Each frame runs in this order: local tanks update and may send, the session pumps,
        /// incoming packets are read, remote tanks are advanced, and the options are applied.
        /// </summary>
        void UpdateNetworkSession(GameTime gameTime)
        {
            bool sendPacketThisFrame = false;
            // With framesBetweenPackets 6, the counter reaches 6 on every sixth call, sends that
            // frame and resets to 0.
            framesSinceLastSend++;
            if (framesSinceLastSend >= framesBetweenPackets)
            {
                sendPacketThisFrame = true;
                framesSinceLastSend = 0;
            }

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                UpdateLocalGamer(gamer, gameTime, sendPacketThisFrame);
            }

            // A failing pump keeps the exception message, disposes the session, and skips the rest
            // of this frame.
            try
            {
                networkSession.Update();
            }
            catch (Exception e)
            {
                errorMessage = e.Message;

                networkSession.Dispose();
                networkSession = null;

                return;
            }

            // SessionEnded can fire during Update and clear the session, so this check stops reads
            // from a disposed session.
            if (networkSession == null)
                return;

            foreach (LocalNetworkGamer gamer in networkSession.LocalGamers)
            {
                ReadIncomingPackets(gamer, gameTime);
            }

            // Remote tanks are advanced between packets, using the send interval and the
            // prediction setting.
            foreach (NetworkGamer gamer in networkSession.RemoteGamers)
            {
                Tank tank = gamer.Tag as Tank;

                tank.UpdateRemote(framesBetweenPackets, enablePrediction);
            }

            UpdateOptions();
        }

        /// <summary>
        /// Reads this gamer's own pad and keyboard, moves the local tank, and writes and sends its
        /// state only on packet frames.
        /// </summary>
        void UpdateLocalGamer(LocalNetworkGamer gamer, GameTime gameTime, bool sendPacketThisFrame)
        {
            Tank tank = gamer.Tag as Tank;

            PlayerIndex playerIndex = gamer.SignedInGamer.PlayerIndex;

            Vector2 tankInput;
            Vector2 turretInput;
            ReadTankInputs(playerIndex, out tankInput, out turretInput);

            tank.UpdateLocal(tankInput, turretInput);

            if (sendPacketThisFrame)
            {
                tank.WriteNetworkPacket(packetWriter, gameTime);
                // InOrder delivery drops packets that arrive after a newer one, so stale state is
                // not applied.
                gamer.SendData(packetWriter, SendDataOptions.InOrder);
            }
        }

        /// <summary>
        /// Reads all pending packets for this local gamer. Packets from other machines update the
        /// sender's tank, with latency estimated as the simulated latency plus half the round trip;
        /// for example, 100 ms plus a 80 ms round trip gives 140 ms.
        /// </summary>
        void ReadIncomingPackets(LocalNetworkGamer gamer, GameTime gameTime)
        {
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(packetReader, out sender);

                // Packets from gamers on this same machine are skipped, since their tanks were
                // already updated locally.
                if (!sender.IsLocal)
                {
                    Tank tank = sender.Tag as Tank;

                    TimeSpan latency = networkSession.SimulatedLatency +
                                       TimeSpan.FromTicks(sender.RoundtripTime.Ticks / 2);

                    tank.ReadNetworkPacket(packetReader, gameTime, latency,
                                           enablePrediction, enableSmoothing);
                }
            }
        }

        /// <summary>
        /// The host publishes its settings in session properties 0 to 3. Every machine applies the
        /// latency and packet loss simulation from its own networkQuality field.
        /// </summary>
        void UpdateOptions()
        {
            if (networkSession.IsHost)
            {
                networkSession.SessionProperties[0] = (int)networkQuality;
                networkSession.SessionProperties[1] = framesBetweenPackets;
                networkSession.SessionProperties[2] = enablePrediction ? 1 : 0;
                networkSession.SessionProperties[3] = enableSmoothing ? 1 : 0;
            }
            // Typical simulates 100 ms latency and 10% loss, Poor 200 ms and 20%, and Perfect
            // none.
            switch (networkQuality)
            {
                case NetworkQuality.Typical:
                    {
                        networkSession.SimulatedLatency = TimeSpan.FromMilliseconds(100);
                        networkSession.SimulatedPacketLoss = 0.1f;
                        break;
                    }
                case NetworkQuality.Poor:
                    {
                        networkSession.SimulatedLatency = TimeSpan.FromMilliseconds(200);
                        networkSession.SimulatedPacketLoss = 0.2f;
                        break;
                    }
                case NetworkQuality.Perfect:
                    {
                        networkSession.SimulatedLatency = TimeSpan.Zero;
                        networkSession.SimulatedPacketLoss = 0f;
                        break;
                    }
            }
        }

        enum NetworkQuality
        {
            Typical,
            Poor,
            Perfect
        };
        #endregion
        #region Drawing

        /// <summary>
        /// Draws the options text and every gamer's tank with its gamertag in one sprite batch, on
        /// top of whatever else Draw renders this frame.
        /// </summary>
        void DrawNetworkSession()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawOptions();

            foreach (NetworkGamer gamer in networkSession.AllGamers)
            {
                Tank tank = gamer.Tag as Tank;
                tank.Draw(spriteBatch);
                // The origin (100, 150) at scale 0.6 shifts the gamertag up and to the left of the
                // tank position.
                spriteBatch.DrawString(ScreenManager.Font, gamer.Gamertag, tank.Position, Color.Black, 0, new Vector2(100, 150), 0.6f, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }

        void DrawOptions()
        {

            // SimulatedPacketLoss is a fraction, so 0.1 is shown as 10%.
            string str = string.Format("Network simulation = {0} ms, {1}% packet loss",
                                       networkSession.SimulatedLatency.TotalMilliseconds,
                                       networkSession.SimulatedPacketLoss * 100);

            // Integer division: 60 / 6 gives 10, and a value of 7 would show 8.
            string message = string.Format("Packets per second = {0}",
                                           60 / framesBetweenPackets);

            string prediction = string.Format("Prediction = {0}",
                                              enablePrediction ? "on" : "off");

            string smoothing = string.Format("Smoothing = {0}",
                                             enableSmoothing ? "on" : "off");



            // Only the host's text gets the button hints.
            if (networkSession.IsHost)
            {
                str += " (A to change)";
                message += " (B to change)";
                prediction += " (X to toggle)";
                smoothing += " (Y to toggle)";
            }

            string str2 = str + "\n" + message + "\n" + prediction + "\n" + smoothing;

            // The black copy drawn one pixel down and right acts as a drop shadow under the white
            // text.
            spriteBatch.DrawString(ScreenManager.Font, str2, new Vector2(161, 321), Color.Black);
            spriteBatch.DrawString(ScreenManager.Font, str2, new Vector2(160, 320), Color.White);
        }

        void DrawMessage(string message)
        {
            ScreenManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            spriteBatch.DrawString(ScreenManager.Font, message, new Vector2(161, 161), Color.Black);
            spriteBatch.DrawString(ScreenManager.Font, message, new Vector2(160, 160), Color.White);

            spriteBatch.End();
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Reads input for driving the tank and turret.
        /// </summary>
        static void ReadTankInputs(PlayerIndex playerIndex, out Vector2 tankInput, out Vector2 turretInput)
        {
            // Each keyboard key overrides only its own axis of the stick value. Either vector
            // longer than 1 is normalised; for example, Right and Up give (1, 1), length about
            // 1.414, which becomes about (0.707, 0.707).
            GamePadState gamePadState = GamePad.GetState(playerIndex);

            tankInput = gamePadState.ThumbSticks.Left;
            turretInput = gamePadState.ThumbSticks.Right;

            KeyboardState keyboardState = Keyboard.GetState(playerIndex);

            if (keyboardState.IsKeyDown(Keys.Left))
                tankInput.X = -1;
            else if (keyboardState.IsKeyDown(Keys.Right))
                tankInput.X = 1;

            if (keyboardState.IsKeyDown(Keys.Up))
                tankInput.Y = 1;
            else if (keyboardState.IsKeyDown(Keys.Down))
                tankInput.Y = -1;

            if (keyboardState.IsKeyDown(Keys.K))
                turretInput.X = -1;
            else if (keyboardState.IsKeyDown(Keys.OemSemicolon))
                turretInput.X = 1;

            if (keyboardState.IsKeyDown(Keys.O))
                turretInput.Y = 1;
            else if (keyboardState.IsKeyDown(Keys.L))
                turretInput.Y = -1;

            if (tankInput.Length() > 1)
                tankInput.Normalize();

            if (turretInput.Length() > 1)
                turretInput.Normalize();
        }
        #endregion

        /// <summary>
        /// Before loading ends this shows the splash screen with loading text. Afterwards it draws
        /// the 3D room into lastFrame, or shows the kept frame while paused, then adds the fading
        /// prompts and crosshair. The network view and the transition fade are drawn on top.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Drawn before the room, so the room's clears cover it once gameplay has started.
            if (networkSession != null)
                DrawNetworkSession();
            Viewport viewPort = ScreenManager.GraphicsDevice.Viewport;

            Rectangle title_safe = viewPort.TitleSafeArea;

            if (!HaveStarted)
            {
                // The splash screen is drawn only once LoadingState allows use of the graphics
                // device.
                if (LoadingState.CanUseGraphicsDevice)
                {
                    String loadscreenString = "Welcome to Game Finder!\n\nA note about review sharing:\nDue to limitations of the XNA framework, we do not have access to the general internet.\nTo exchange reviews, the game must create network sessions in the background,\nand sync up with any other console running the game at the same time.\nAs with any game that uses LIVE online features, this will require a GOLD membership.";

                    if (Guide.IsTrialMode)
                        loadscreenString += "\n\nUnfortunately, the framework disables all LIVE features in the Trial mode.";

                    if (Guide.IsTrialMode)
                        loadscreenString += "\n\nThe trial version contains only a small subset of the available games.\nPurchase the full version to see all of the games, and share reviews of them!";

                    loadscreenString += "\n\nCurrent Task: " + LoadingState.CurrentTask;

                    ScreenManager.GraphicsDevice.Clear(Color.Black);

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    int yPos = title_safe.Bottom;

                    spriteBatch.Draw(splashImage, Vector2.Zero, Color.White);

                    int width = arrow.Width;
                    int height = arrow.Height;

                    tsrot += 0.25f;

                    // After "Press Start" appears, alpha falls by 0.015 per frame, reaching 0 in
                    // about 67 frames, and scale by 0.025, reaching 0 in 40 frames.
                    if (LoadingState.CurrentTask.ToLower() == "press start")
                    {
                        tsalpha -= 0.015f;
                        if (tsalpha < 0)
                            tsalpha = 0;
                        tsscale -= 0.025f;
                        if (tsscale < 0)
                            tsscale = 0;
                    }

                    // The text fades and grows in step with the arrow shrinking, so the text is
                    // fully shown once the arrow is gone.
                    float font_alpha = 1f - tsalpha;
                    float font_scale = 1f - tsscale;

                    // The arrow spins 0.25 radians per frame about a point at 75% of its size,
                    // drawn at half of tsscale, one arrow height above the title-safe bottom.
                    spriteBatch.Draw(arrow, new Vector2((float)title_safe.Center.X, title_safe.Bottom - height), null, new Color(Color.White, tsalpha), tsrot, new Vector2((float)(int)(width * 0.75f), (float)(int)(height * 0.75f)), tsscale * 0.5f, SpriteEffects.None, 0f);

                    string pressStartString = "Press Start";

                    // The origin is half the measured text size, so the "Press Start" text is
                    // centred on the arrow's position.
                    spriteBatch.DrawString(font, pressStartString, new Vector2((float)title_safe.Center.X, title_safe.Bottom - height), new Color(Color.White, font_alpha), 0, new Vector2(font.MeasureString(pressStartString).X / 2, font.MeasureString(pressStartString).Y / 2), font_scale, SpriteEffects.None, 0f);

                    spriteBatch.End();
                }
            }
            else
            {
                // The target is created once, at viewport size, on the first drawn frame; an unpaused
                // frame is drawn into it and kept for use while paused.
                if (lastFrame == null)
                    lastFrame = new RenderTarget2D(ScreenManager.GraphicsDevice, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                // Only unpaused frames are drawn into lastFrame. While paused, drawing goes
                // straight to the back buffer and reuses the kept frame.
                if (!IsPaused)
                    ScreenManager.GraphicsDevice.SetRenderTarget(lastFrame);
                ScreenManager.GraphicsDevice.Clear(Color.Black);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

                // When paused, the 3D scene is skipped and the kept frame is drawn as a backdrop
                // instead.
                if (!IsPaused)
                {
                    environment.Draw(camera.ViewMatrix, camera.ProjectionMatrix); //draw environment    
                    Bookcase.Draw(camera.ViewMatrix, camera.ProjectionMatrix);

                    Ray CursorRay = pickingComponent.CalculateCursorRay(camera.ProjectionMatrix, camera.ViewMatrix);
                    foreach (GameBox gb in GameBox.CurrentGameBoxList)
                    {
                        gb.Draw(camera.ViewMatrix, camera.ProjectionMatrix);
                        BoundingSphere sphere = new BoundingSphere(gb.Position, 0.5f);
                        float? distance = CursorRay.Intersects(sphere);
                        if (distance != null)
                        {
                            String title = gb.gameData.Title;
                        }
                    }
                    NXEPoster.Draw(camera.ViewMatrix, camera.ProjectionMatrix);
                    GameMenuPoster.Draw(camera.ViewMatrix, camera.ProjectionMatrix);
                    
                }
                else
                {
                    if (lastFrame != null)
                        spriteBatch.Draw((Texture2D)lastFrame, Vector2.Zero, Color.White);
                }

                // While a box is held, the Tell a Friend prompt slides down one pixel per frame
                // and fades in. Otherwise it slides back up and fades out.
                if (!CanPickSomethingUp)
                {
                    if (!HaveAddedTAFPrompt)
                    {
                        HaveAddedTAFPrompt = true;
                        destTAFAlpha = 1f;
                        curTAFPosition = destTAFPosition - TAFPositionOffset;
                    }
                    destTAFAlpha = 1f;
                    if (curTAFPosition < destTAFPosition)
                        curTAFPosition += 1;
                }
                else
                {
                    HaveAddedTAFPrompt = false;
                    destTAFAlpha = 0f;
                    if(curTAFPosition > destTAFPosition-TAFPositionOffset)
                        curTAFPosition -= 1;
                }
                // Pausing or losing focus hides the Tell a Friend prompt regardless of the held
                // box.
                if (!IsActive || IsPaused)
                {
                    destTAFAlpha = 0f;
                }
                // Fades in at 0.02 per frame (50 frames) and out at 0.03 per frame (about 34
                // frames).
                if (curTAFAlpha < destTAFAlpha)
                {
                    curTAFAlpha += 0.02f;
                }
                if (curTAFAlpha > destTAFAlpha)
                {
                    curTAFAlpha -= 0.03f;
                }
                float scaleTAF = 0.4f;
                // The shoulder icon is drawn at 40% of its texture size, with the label starting
                // right after it.
                spriteBatch.Draw(LBtexture, new Rectangle(title_safe.X, curTAFPosition + 5, (int)(LBtexture.Width * scaleTAF), (int)(LBtexture.Height * scaleTAF)), new Color(Color.White, curTAFAlpha));
                spriteBatch.DrawString(ScreenManager.Font, "Tell a Friend", new Vector2(title_safe.X + LBtexture.Width * scaleTAF, curTAFPosition), new Color(Color.White, curTAFAlpha));

                // The Sort Games prompt fades out while paused or inactive, and back in otherwise.
                if (!IsActive || IsPaused)
                {
                    destButtonAlpha = 0f;
                }
                else
                {
                    destButtonAlpha = 1f;
                }
                if (curButtonAlpha < destButtonAlpha)
                {
                    curButtonAlpha += 0.02f;
                }
                if (curButtonAlpha > destButtonAlpha)
                {
                    curButtonAlpha -= 0.03f;
                }
                float alpha = curButtonAlpha;
                
                // The prompt's width (icon at 40%, plus 5 pixels, plus the label width)
                // right-aligns it to the title-safe edge.
                int x_ctr = (int)(RBtexture.Width * scaleTAF+5 + ScreenManager.Font.MeasureString("Sort Games").X);
                spriteBatch.Draw(RBtexture, new Rectangle(title_safe.Right - x_ctr, title_safe.Y + 4, (int)(RBtexture.Width * scaleTAF), (int)(RBtexture.Height * scaleTAF)), new Color(Color.White, alpha));
                spriteBatch.DrawString(ScreenManager.Font, "Sort Games", new Vector2(title_safe.Right - x_ctr + RBtexture.Width * scaleTAF + 5, title_safe.Y), new Color(Color.White, alpha));

                // The Back prompt shows only while active, unpaused and holding nothing; the
                // poster check below can hide it again.
                if (!IsActive || IsPaused)
                {
                    destBackAlpha = 0f;
                }
                else if (CanPickSomethingUp)
                {
                    destBackAlpha = 1f;
                }
                else
                {
                    destBackAlpha = 0f;
                }

                // The crosshair hides while a box is held, paused or inactive.
                if (!IsActive || IsPaused || !CanPickSomethingUp)
                {
                    destSightAlpha = 0f;
                }
                else
                {
                    destSightAlpha = 1f;
                }
                if (sightAlpha < destSightAlpha)
                {
                    sightAlpha += 0.03f;
                }
                if (sightAlpha > destSightAlpha)
                {
                    sightAlpha -= 0.03f;
                }
                if (sightAlpha > 1)
                    sightAlpha = 1;
                if (sightAlpha < 0)
                    sightAlpha = 0;

                // The crosshair is drawn only when the player's save data enables it. It switches
                // to the selected texture over a box or a poster.
                if (SaveData.SightEnabled == true)
                {
                    Texture2D tex = sight;
                    if (NXEPoster.Selected || GameMenuPoster.Selected || CrosshairOnBox)
                        tex = sightSelected;

                    spriteBatch.Draw(tex, new Vector2(title_safe.Center.X - (sight.Width / 2), title_safe.Center.Y - (sight.Height / 2)), new Color(Color.White, sightAlpha));
                }

                // When a poster is aimed at, its prompt replaces the Back prompt. Both prompts
                // share the same position, so they cross-fade.
                if (NXEPoster.Selected || GameMenuPoster.Selected)
                {
                    if (!IsActive || IsPaused)
                    {
                        destPosterAlpha = 0f;
                    }
                    else
                    {
                        destPosterAlpha = 1f;
                        destBackAlpha = 0f;
                    }
                }
                else
                {
                    destPosterAlpha = 0f;
                }

                // The poster prompt stays hidden while a box is held, even if a poster is
                // selected.
                if (!CanPickSomethingUp)
                {
                    destPosterAlpha = 0f;
                }

                

                // Poster and Back prompts fade at 0.05 per frame, so a full fade takes 20 frames.
                if (curPosterAlpha < destPosterAlpha)
                {
                    curPosterAlpha += 0.05f;
                }
                if (curPosterAlpha > destPosterAlpha)
                {
                    curPosterAlpha -= 0.05f;
                }
                // It is centred on the width of the label with one leading space, and drawn 60
                // pixels above the title-safe bottom.
                ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[a]" + posterString, new Vector2(title_safe.Center.X - ScreenManager.Font.MeasureString(" " + posterString).X/2, title_safe.Bottom - 60), new Color(Color.White, curPosterAlpha));

                if (curBackAlpha < destBackAlpha)
                {
                    curBackAlpha += 0.05f;
                }
                if (curBackAlpha > destBackAlpha)
                {
                    curBackAlpha -= 0.05f;
                }
                ButtonPromptStringComponent.DrawString(spriteBatch, ScreenManager.Font, "[back]Menu", new Vector2(title_safe.Center.X - ScreenManager.Font.MeasureString(" Menu").X / 2, title_safe.Bottom - 60), new Color(Color.White, curBackAlpha));
                spriteBatch.End();
                // The frame just drawn into lastFrame is drawn to the back buffer. While paused,
                // this copy is skipped because drawing already went straight to the back buffer.
                if (!IsPaused)
                {
                    // The frame drawn into lastFrame is drawn to the back buffer.
                    ScreenManager.GraphicsDevice.SetRenderTarget(null);
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    spriteBatch.Draw((Texture2D)lastFrame, Vector2.Zero, Color.White);
                    spriteBatch.End();
                }
            }
            // Any remaining screen transition darkens the back buffer by the inverse of the
            // transition alpha.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);

        }
    }
}
