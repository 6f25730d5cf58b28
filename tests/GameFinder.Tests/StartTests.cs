using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GameFinder.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartGoesFromSplashThroughPressStartToInterfaceSelection()
        {
            Assert.NotNull(GameDriver.Game);
            string[] log = GameDriver.StartLog.ToArray();
            string all = string.Join(" | ", log);

            // Splash, A, the loader's tasks on the store's loading screen, a wait on "Press Start"
            // that only the Start press ends, then the interface selection screen.
            Assert.True(log[0] == "SplashScreen" && log[1] == "press A", all);
            int pressStart = Array.IndexOf(log, "GameplayScreen Press Start");
            Assert.True(pressStart > 1, all);
            Assert.Equal(new[] { "press Start", "InterfaceSelectionScreen" }, log.Skip(pressStart + 1));
            Assert.True(GameBox.GameBoxList.Count > 0, "no games loaded");
        }

        [Fact]
        public void InterfaceSelectionEntersEachInterface()
        {
            // The program shows the selection once, after "Press Start" (GameplayScreen.cs:394) and
            // has no way back to it; it is pushed here the same way for each choice.
            for (int choice = 0; choice < 3; choice++)
            {
                GameDriver.ToStore();
                GameplayScreen store = GameDriver.Store;
                GameDriver.Manager.AddScreen(new InterfaceSelectionScreen(), store.ControllingPlayer);
                GameDriver.RunUntil(() => GameDriver.Top is InterfaceSelectionScreen && GameDriver.Top.ScreenState == ScreenState.Active, 5, "the selection screen");
                for (int i = 0; i < choice; i++)
                    GameDriver.Tap(Buttons.DPadRight);
                // A counts 500 ms after the screen loads.
                GameDriver.Wait(0.5);
                GameDriver.Tap(Buttons.A);

                // Leaving shows the sign-in reminder above the chosen interface; B continues.
                GameDriver.RunUntil(() => GameDriver.Top is MessageBoxScreen && GameDriver.Top.ScreenState == ScreenState.Active, 5, "the sign-in reminder");
                GameDriver.Tap(Buttons.B);
                GameDriver.RunUntil(() => !(GameDriver.Top is MessageBoxScreen), 5, "the reminder to close");
                Assert.Null(GameDriver.Find<InterfaceSelectionScreen>());

                if (choice == 0)
                {
                    GameDriver.RunUntil(() => !store.IsPaused, 5, "the store to run");
                    Assert.Equal(new[] { store }, GameDriver.Screens);
                    Assert.True(store.HaveStarted);
                    continue;
                }
                Type expected = choice == 1 ? typeof(MainGameMenuScreen) : typeof(NXEScreen);
                Assert.IsType(expected, GameDriver.Top);
                Assert.True(store.IsPaused);

                // B leaves the game list and the carousel back to the store.
                GameDriver.Wait(0.6);
                GameDriver.Tap(Buttons.B);
                GameDriver.RunUntil(() => GameDriver.Screens.Length == 1 && !store.IsPaused, 5, "B to go back to the store from " + expected.Name);
            }
        }

        [Fact]
        public void CrashScreenStaysUntilEscapeThenEndsWithZero()
        {
            // A copy of the program without the splash texture: loading throws, Program.Main shows
            // the crash game (a second Game in the process), which stays until Escape (Back).
            string dir = Directory.CreateTempSubdirectory("gamefinder-crash").FullName;
            foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(dir, Path.GetRelativePath(AppContext.BaseDirectory, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            File.Delete(Path.Combine(dir, "Content", "splash.xnb"));
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "GameFinder.dll") { WorkingDirectory = dir, RedirectStandardError = true };
            start.Environment["GAMEFINDER_STORAGE"] = Path.Combine(dir, "storage");
            StringBuilder error = new StringBuilder();
            Func<string> errorText = () => { lock (error) return error.ToString(); };
            using (Process program = Process.Start(start))
            {
                try
                {
                    program.ErrorDataReceived += (sender, e) => { lock (error) error.AppendLine(e.Data); };
                    program.BeginErrorReadLine();
                    Stopwatch clock = Stopwatch.StartNew();
                    while (!errorText().Contains("ContentLoadException") && clock.Elapsed.TotalSeconds < 30 && !program.HasExited)
                        System.Threading.Thread.Sleep(100);
                    System.Threading.Thread.Sleep(5000);
                    Assert.False(program.HasExited, "ended with " + (program.HasExited ? program.ExitCode : 0) + ": " + errorText());
                    Assert.Contains("Could not load splash", errorText());

                    Process.Start("xdotool", "search --sync --pid " + program.Id + " --name GameFinder windowfocus --sync keydown Escape").WaitForExit();
                    Assert.True(program.WaitForExit(10000), "still running after Escape");
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    if (!program.HasExited)
                        program.Kill();
                    program.WaitForExit();
                    Directory.Delete(dir, true);
                }
            }
        }
    }
}
