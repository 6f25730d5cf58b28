using System;
using System.Linq;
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
    }
}
