using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static GameFinder.Tests.GameDriver;

namespace GameFinder.Tests
{
    // Game list, carousel, sort and search, pause menu, credits and Tell a Friend, reached from the store.
    public class ScreenTests : IDisposable
    {
        readonly List<GameBox> shown;

        public ScreenTests()
        {
            ToStore();
            shown = GameBox.CurrentGameBoxList;
        }

        // A search changes the shown games and the shelves for the rest of the run: put them back.
        public void Dispose()
        {
            ReleaseAll();
            GameBox.CurrentGameBoxList = shown;
            Bookcase.ResetRacks();
            Bookcase.FillRacks(shown);
        }

        // Runs until a T is the active top screen, then waits out its 500 ms input delay.
        static void Reach<T>() where T : GameScreen
        {
            RunUntil(() => Top is T && Top.ScreenState == ScreenState.Active, 10, typeof(T).Name);
            Wait(0.55);
        }

        static void Press<T>(Buttons button, int taps = 1) where T : GameScreen
        {
            for (int i = 0; i < taps; i++)
                Tap(button);
            Reach<T>();
        }

        // X on the sort screen searches a second after the result opens; A closes the result.
        static void Search()
        {
            Press<SearchingScreen>(Buttons.X);
            Wait(0.6);
            Tap(Buttons.A);
            RunUntil(() => Find<SearchingScreen>() == null, 5, "the result to close");
        }

        // A on the Keyword row opens the keyboard, which reads a line; no line cancels it.
        static void Type(string line)
        {
            TextReader input = Console.In;
            Console.SetIn(new StringReader(line == null ? "" : line + "\n"));
            Tap(Buttons.A);
            RunUntil(() => !Guide.IsVisible, 5, "the keyboard to close");
            Console.SetIn(input);
            Wait(0.1);
        }

        static void StoreRuns()
        {
            RunUntil(() => GameDriver.Screens.Length == 1 && !Store.IsPaused, 5, "the store alone, running");
        }

        // The shown titles equal the matching games' titles in order.
        static void AssertShown(Func<GameData_XML, bool> match)
        {
            var expected = GameBox.GameBoxList.Where(b => match(b.gameData)).Select(b => b.gameData.Title).OrderBy(t => t).ToList();
            Assert.NotEmpty(expected);
            Assert.Equal(expected, GameBox.CurrentGameBoxList.Select(b => b.gameData.Title));
        }

        [Fact]
        public void GameListScrollsAndDescribesTheSelectedGame()
        {
            // Start opens the list over a description panel and pauses the store.
            Press<MainGameMenuScreen>(Buttons.Start);
            GameDescriptionScreen description = Find<GameDescriptionScreen>();
            Assert.True(Store.IsPaused);
            List<GameBox> games = GameBox.CurrentGameBoxList;
            GameData_XML first = description.gameData;
            int index = games.FindIndex(b => b.gameData == first);

            // Holding the D-pad down (the right trigger speeds it) scrolls to the next game.
            VirtualGamePad.Press(Buttons.DPadDown);
            VirtualGamePad.SetTriggers(0, 0.5f);
            RunUntil(() => description.gameData != first, 20, "the selection to move");
            ReleaseAll();
            Assert.Same(games[index + 1].gameData, description.gameData);
        }

        // A picks up the box under the crosshair: the shown game at index.
        static GameBox PickUp(int index)
        {
            Game.Components.OfType<FirstPersonCamera>().First().LookAt(GameBox.CurrentGameBoxList[index].Position);
            Wait(0.2);
            Tap(Buttons.A);
            return GameBox.CurrentGameBoxList.Single(b => b.IsPickedUp);
        }

        [Fact]
        public void GameListOpensOnTheHeldGame()
        {
            // Start opens the list on the held box; B, A put it back.
            GameBox held = PickUp(10);
            Press<MainGameMenuScreen>(Buttons.Start);
            GameData_XML described = Find<GameDescriptionScreen>().gameData;
            Tap(Buttons.B);
            StoreRuns();
            Wait(0.55);
            Tap(Buttons.A);
            Assert.False(held.IsPickedUp);
            Assert.Equal(held.gameData.Title, described.Title);
        }

        [Fact]
        public void TurnedBoxShowsItsDescriptionUntilPutDown()
        {
            // B turns the held box to its description; A puts it down, and the description's
            // target goes with it.
            GameBox held = PickUp(12);
            Tap(Buttons.B);
            RunUntil(() => held.ShowDescTexture && held.descriptionTexture != null, 5, "the description side");
            Texture2D description = held.descriptionTexture;
            Assert.False(description.IsDisposed);
            Tap(Buttons.A);
            Assert.False(held.IsPickedUp);
            Assert.True(description.IsDisposed);
        }

        [Fact]
        public void CarouselMovesAndTellsAFriendAboutTheSelectedGame()
        {
            // LB in the list opens the carousel on the first game; right moves to the next, whose
            // title LB sends to a friend (signing in if needed): the stand-in prints it.
            Press<MainGameMenuScreen>(Buttons.Start);
            Press<NXEScreen>(Buttons.LeftShoulder);
            Tap(Buttons.DPadRight);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Tap(Buttons.LeftShoulder);
            try
            {
                RunUntil(() => output.ToString().Contains("Check out"), 5, "the message");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Check out " + GameBox.CurrentGameBoxList[1].gameData.Title + "! It's", output.ToString());
        }

        [Fact]
        public void GenreAndPriceChoicesFilterTheSearch()
        {
            // RB in the store opens the sort screen. Genres (second row): A turns the first genre
            // off, X keeps it. Price (fifth row): A turns 80 points off, X keeps it.
            Press<SortGamesScreen>(Buttons.RightShoulder);
            Tap(Buttons.DPadDown);
            Press<GenreSelectionScreen>(Buttons.A);
            Tap(Buttons.A);
            Press<SortGamesScreen>(Buttons.X);
            Press<SortGamesScreen>(Buttons.DPadDown, 3);
            Press<PriceSelectionScreen>(Buttons.A);
            Tap(Buttons.A);
            Press<SortGamesScreen>(Buttons.X);

            // The search keeps the other genres and prices, by title, and closes the sort screen.
            Search();
            AssertShown(g => g.genre != Genres.list[0] && g.Price != 80);
            StoreRuns();
        }

        [Fact]
        public void OrderChoiceSortsTheGameList()
        {
            // RB in the list opens the sort screen, whose first row opens the orders: down three
            // times is Price, Y reverses it, A keeps it.
            Press<MainGameMenuScreen>(Buttons.Start);
            Press<SortGamesScreen>(Buttons.RightShoulder);
            Press<OrderGameScreen>(Buttons.A);
            Press<OrderGameScreen>(Buttons.DPadDown, 3);
            Tap(Buttons.Y);
            Press<SortGamesScreen>(Buttons.A);
            Search();

            // Every game, dearest first; back in the list the first of them is described.
            List<int> prices = GameBox.CurrentGameBoxList.Select(b => b.gameData.Price).ToList();
            Assert.Equal(GameBox.GameBoxList.Count, prices.Count);
            Assert.Equal(prices.OrderByDescending(p => p), prices);
            Assert.NotEqual(prices.First(), prices.Last());
            RunUntil(() => Top is MainGameMenuScreen
                && Find<GameDescriptionScreen>().gameData == GameBox.CurrentGameBoxList[0].gameData, 5, "the new first game");
        }

        [Fact]
        public void SortScreenGivesBackThePromptsOnceEach()
        {
            // The sort screen (RB) hides the prompts below it; B gives them back, none doubled: in
            // the store, the list (Start) and the carousel (LB in the list).
            List<string> SortAndBack<T>() where T : GameScreen
            {
                Press<SortGamesScreen>(Buttons.RightShoulder);
                Press<T>(Buttons.B);
                Wait(1);
                List<string> prompts = Manager.buttonComponent.buttonList.Select(b => b.text).OrderBy(t => t).ToList();
                Assert.Equal(prompts.Distinct(), prompts);
                return prompts;
            }
            Assert.Equal(6, SortAndBack<GameplayScreen>().Count);
            Press<MainGameMenuScreen>(Buttons.Start);
            Assert.NotEmpty(SortAndBack<MainGameMenuScreen>());
            Press<NXEScreen>(Buttons.LeftShoulder);
            Assert.Equal(new[] { "All Reviews", "Back", "Details", "Review" }, SortAndBack<NXEScreen>());
        }

        [Fact]
        public void FeaturesCancelLeavesTheSortValuesAndAcceptKeepsThem()
        {
            // Features is the third row; down once is Minimum players, A edits it, up raises it to 2.
            Press<SortGamesScreen>(Buttons.RightShoulder);
            Tap(Buttons.DPadDown);
            Tap(Buttons.DPadDown);
            SortGamesScreen sort = Find<SortGamesScreen>();
            foreach (Buttons close in new[] { Buttons.B, Buttons.X })
            {
                Press<FeatureSelectionScreen>(Buttons.A);
                Tap(Buttons.DPadDown);
                Tap(Buttons.A);
                Tap(Buttons.DPadUp);
                Press<SortGamesScreen>(close);
                Assert.Equal(close == Buttons.B ? 1 : 2, sort.Features_MinPlayers);
            }
        }

        [Fact]
        public void KeywordSearchKeepsTheTypedWord()
        {
            // Up from the first row wraps to Keyword. A word nothing has: "No matches", the shown
            // games and the sort screen stay.
            Press<SortGamesScreen>(Buttons.RightShoulder);
            Tap(Buttons.DPadUp);
            List<GameBox> before = GameBox.CurrentGameBoxList;
            Type("zzqx");
            Search();
            Assert.Same(before, GameBox.CurrentGameBoxList);

            // A word, then the keyboard again, cancelled: the search keeps the word (in title,
            // creator or description, any case).
            Reach<SortGamesScreen>();
            Type("LANTERN");
            Type(null);
            Search();
            Func<string, bool> has = s => s.IndexOf("lantern", StringComparison.OrdinalIgnoreCase) >= 0;
            AssertShown(g => has(g.Title) || has(g.creatorName) || has(g.Description));
        }

        [Fact]
        public void PauseMenuShowsCreditsAndResumes()
        {
            // Back pauses the store under the menu: (Buy, in a trial), Y axis, Crosshair, Tell a
            // Friend, Credits, Resume, Quit. Any button ends the credits; Resume runs the store.
            Press<PauseMenuScreen>(Buttons.Back);
            Assert.True(Store.IsPaused);
            Press<PauseMenuScreen>(Buttons.DPadDown, Guide.IsTrialMode ? 4 : 3);
            Press<CreditScreen>(Buttons.A);
            Press<PauseMenuScreen>(Buttons.B);
            Tap(Buttons.DPadDown);
            Tap(Buttons.A);
            StoreRuns();
        }
    }
}
