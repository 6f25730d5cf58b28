using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GameFinder.Tests
{
    /// <summary>
    /// Runs the real program frame by frame under Xvfb, with the stand-in pad as player one. One game
    /// serves the whole test run (a second one in the process throws in ReviewRatings.Init, and
    /// Collision.Init and the static lists are once-only); tests call ToStore first. The game runs with
    /// its fixed time step with no catching up, so a frame is one Update of 1/60 s and one Draw, and a
    /// one-frame tap reaches one Update.
    /// </summary>
    static class GameDriver
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static NetworkStateManagementGame game;
        static ScreenManager screenManager;
        static object platform;
        static MethodInfo pumpEvents, runQueued;
        static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>What the start showed, in order: each new top screen (with the loading task) and each press.</summary>
        public static readonly List<string> StartLog = new List<string>();

        /// <summary>The running game, started on first use and taken through the start to the interface selection screen.</summary>
        public static NetworkStateManagementGame Game { get { if (game == null) Start(); return game; } }

        /// <summary>The screens, bottom first.</summary>
        public static GameScreen[] Screens { get { return Manager.GetScreens(); } }

        /// <summary>The top screen.</summary>
        public static GameScreen Top { get { return Screens.LastOrDefault(); } }

        /// <summary>The game's screen manager.</summary>
        public static ScreenManager Manager { get { if (game == null) Start(); return screenManager; } }

        /// <summary>The 3D store screen (always at the bottom once the start is done).</summary>
        public static GameplayScreen Store { get { return Find<GameplayScreen>(); } }

        /// <summary>The topmost screen of type T, or null.</summary>
        public static T Find<T>() where T : GameScreen { return Screens.OfType<T>().LastOrDefault(); }

        /// <summary>The stack as text for messages, e.g. "GameplayScreen(Hidden) MainGameMenuScreen(Active)".</summary>
        public static string Describe()
        {
            return string.Join(" ", Screens.Select(s => s.GetType().Name + "(" + s.ScreenState + ")")) + " task=" + LoadingState.CurrentTask;
        }

        /// <summary>Runs one frame (events, Update, Draw, queued GL work) and lets ~16 ms of real time pass.</summary>
        public static void Frame()
        {
            long start = clock.ElapsedMilliseconds;
            pumpEvents.Invoke(platform, null);
            game.RunOneFrame();
            runQueued.Invoke(null, null);
            Thread.Sleep((int)Math.Max(1, 16 - (clock.ElapsedMilliseconds - start)));
        }

        /// <summary>Runs frames for the given number of seconds.</summary>
        public static void Wait(double seconds)
        {
            long end = clock.ElapsedMilliseconds + (long)(seconds * 1000);
            while (clock.ElapsedMilliseconds < end)
                Frame();
        }

        /// <summary>Runs frames until the condition holds; fails naming what was awaited and the screens.</summary>
        public static void RunUntil(Func<bool> condition, double seconds, string what)
        {
            long end = clock.ElapsedMilliseconds + (long)(seconds * 1000);
            while (!condition())
            {
                if (clock.ElapsedMilliseconds > end)
                    Assert.Fail("Waited " + seconds + " s for " + what + "; screens: " + Describe());
                Frame();
            }
        }

        /// <summary>Holds the buttons for the given frames (one frame = one Update), then releases them for one frame.</summary>
        public static void Tap(Buttons buttons, int frames = 1)
        {
            VirtualGamePad.Press(buttons);
            for (int i = 0; i < frames; i++)
                Frame();
            VirtualGamePad.Release(buttons);
            Frame();
        }

        /// <summary>Lets go of every button, stick and trigger.</summary>
        public static void ReleaseAll()
        {
            VirtualGamePad.Release((Buttons)~0);
            VirtualGamePad.SetLeftStick(Vector2.Zero);
            VirtualGamePad.SetRightStick(Vector2.Zero);
            VirtualGamePad.SetTriggers(0, 0);
        }

        static void Start()
        {
            System.Environment.SetEnvironmentVariable("GAMEFINDER_STORAGE", System.IO.Directory.CreateTempSubdirectory("gamefinder-tests").FullName);
            game = new NetworkStateManagementGame();
            game.MaxElapsedTime = game.TargetElapsedTime;
            screenManager = (ScreenManager)typeof(NetworkStateManagementGame).GetField("screenManager", Any).GetValue(game);
            platform = typeof(Game).GetField("Platform", Any).GetValue(game);
            pumpEvents = platform.GetType().GetMethod("SdlRunLoop", Any);
            runQueued = typeof(Game).Assembly.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", Any);

            // The splash leaves on A; the catalogue loads on a thread, then waits for Start.
            Func<bool> pressStart = () => Top is GameplayScreen && LoadingState.CurrentTask == "Press Start";
            LogUntil(() => Top is SplashScreen && Top.ScreenState == ScreenState.Active, 20);
            StartLog.Add("press A");
            Tap(Buttons.A);
            LogUntil(pressStart, 60);
            // Stays on "Press Start" until Start is pressed.
            long end = clock.ElapsedMilliseconds + 500;
            LogUntil(() => clock.ElapsedMilliseconds > end, 5);
            StartLog.Add("press Start");
            Tap(Buttons.Start, 3);
            LogUntil(() => Top is InterfaceSelectionScreen && Top.ScreenState == ScreenState.Active, 20);
        }

        // RunUntil, adding each new top screen and loading task to StartLog.
        static void LogUntil(Func<bool> condition, double seconds)
        {
            RunUntil(() =>
            {
                string state = Top == null ? "none" : Top.GetType().Name + (Top is GameplayScreen ? " " + LoadingState.CurrentTask : "");
                if (StartLog.LastOrDefault() != state)
                    StartLog.Add(state);
                return condition();
            }, seconds, "the start");
        }

        /// <summary>
        /// Brings the game to the known state: start done, only the 3D store on the stack, unpaused,
        /// its prompts shown and its input open. Screens above are exited top first, as the program
        /// closes them (the carousel draws with the list's content); the interface selection
        /// screen's choice stays the store, pad released. Camera and a held box are left as they are.
        /// </summary>
        public static void ToStore()
        {
            ReleaseAll();
            if (game == null)
                Start();
            RunUntil(() =>
            {
                GameScreen[] screens = Screens;
                if (screens.Length == 1)
                    return screens[0] is GameplayScreen && Store.HaveStarted && !Store.IsPaused && Store.ScreenState == ScreenState.Active
                        && screenManager.buttonComponent.buttonList.Count > 0 && System.Environment.TickCount > Store.TimeSinceStart + 500;
                GameScreen top = screens.Last();
                if (!top.IsExiting)
                {
                    top.ExitScreen();
                    // Prompts of the exited screens go; the store makes its own when alone.
                    screenManager.buttonComponent.ReleasePrompts(true);
                }
                return false;
            }, 20, "the store alone");
        }
    }
}
