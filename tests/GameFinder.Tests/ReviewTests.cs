using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace GameFinder.Tests
{
    /// <summary>
    /// Reviews through the game's own screens: the list (Y in the store) rates with A and shows
    /// All Reviews with Y; the carousel (LB in the list) rates with X. Everything goes through
    /// HighscoreComponent.Global, which saves to the storage stand-in and shares in a session.
    /// </summary>
    public class ReviewTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        static bool After500(int since) { return System.Environment.TickCount >= since + 500; }

        // Signed in as the game's own sign-in prompt does; the store alone.
        static void ToStoreSignedIn()
        {
            GameDriver.ToStore();
            Guide.ShowSignIn(1, false);
        }

        static MainGameMenuScreen OpenList()
        {
            GameDriver.Tap(Buttons.Y);
            GameDriver.RunUntil(() => GameDriver.Top is MainGameMenuScreen m && m.ScreenState == ScreenState.Active && After500(m.TimeSinceStart), 10, "the game list");
            GameDriver.Wait(0.1);
            return (MainGameMenuScreen)GameDriver.Top;
        }

        // The list's A opens the review form; the D-pad moves from "Okay" (50) and A submits.
        static void Rate(MainGameMenuScreen list, Buttons move)
        {
            GameDriver.Tap(Buttons.A);
            GameDriver.RunUntil(() => GameDriver.Top is ReviewGameScreen r && r.ScreenState == ScreenState.Active && After500(r.TimeSinceStart), 10, "the review form");
            GameDriver.Tap(move);
            GameDriver.Tap(Buttons.A);
            GameDriver.RunUntil(() => GameDriver.Top == list && list.IsActive && After500(list.TimeSinceStart), 10, "the list after the review");
            // The list compares with the pad it saw before the form opened (A down): one frame first.
            GameDriver.Wait(0.1);
        }

        static Highscore Mine(string title)
        {
            Highscore[] h = new Highscore[1];
            HighscoreComponent.Global.GetHighscores(h, PlayerIndex.One, title);
            return h[0];
        }

        static GameBox Box(string title)
        {
            GameBox.LoadGameRatings();
            return GameBox.CurrentGameBoxList.First(b => b.gameData.Title == title);
        }

        [Fact]
        public void RatingIsStoredCountedListedReplacedAndSaved()
        {
            NetworkStateManagementGame game = GameDriver.Game;
            bool shown = game.HaveShownFullGameRestartMsg;
            HighscoreComponent global = HighscoreComponent.Global;
            try
            {
                // Buying the game otherwise restarts it from the splash.
                game.HaveShownFullGameRestartMsg = true;
                Guide.SimulateTrialMode = false;
                ToStoreSignedIn();
                MainGameMenuScreen list = OpenList();
                string title = list.backupGameData.Title;
                int before = Box(title).GlobalNumberOfRatings;

                Rate(list, Buttons.DPadRight);
                Assert.Equal(75, Mine(title).userRatings.Single(r => r.gameTitle == title).Rating);
                GameBox box = Box(title);
                Assert.Equal(before + 1, box.GlobalNumberOfRatings);
                int first = box.GlobalRating;

                // A second review of the same game replaces the first.
                Rate(list, Buttons.DPadLeft);
                Assert.Equal(25, Mine(title).userRatings.Single(r => r.gameTitle == title).Rating);
                box = Box(title);
                Assert.Equal(before + 1, box.GlobalNumberOfRatings);
                Assert.True(box.GlobalRating < first, box.GlobalRating + " after " + first);

                // All Reviews lists it once, under the gamertag.
                GameDriver.Tap(Buttons.Y);
                GameDriver.RunUntil(() => GameDriver.Top is AllReviewsScreen, 10, "All Reviews");
                IList reviews = (IList)typeof(AllReviewsScreen).GetField("reviews", Any).GetValue(GameDriver.Top);
                object mine = reviews.Cast<object>().Single(o => (string)o.GetType().GetField("owner").GetValue(o) == System.Environment.UserName);
                Assert.Equal("Bad (25%)", mine.GetType().GetField("rating").GetValue(mine));

                // The saved file is read back by a new component once storage is ready.
                GameDriver.RunUntil(() => File.Exists(SavedFile()) && File.ReadAllText(SavedFile()).Contains(title + "#25#"), 10, "the saved file");
                HighscoreComponent reread = new HighscoreComponent(game, null, "GameFinder");
                reread.Update(new GameTime());
                Assert.Equal(25, Mine(title).userRatings.Single(r => r.gameTitle == title).Rating);
            }
            finally
            {
                HighscoreComponent.Global = global;
                Guide.SimulateTrialMode = true;
                game.HaveShownFullGameRestartMsg = shown;
            }
        }

        static string SavedFile()
        {
            return Path.Combine(System.Environment.GetEnvironmentVariable("GAMEFINDER_STORAGE"), "GameFinder", "highscores.txt");
        }

        [Fact]
        public void RecordFromTheSessionIsMergedCountedAndSaved()
        {
            ToStoreSignedIn();
            FieldInfo field = typeof(HighscoreComponent).GetField("session", Any);
            GameDriver.RunUntil(() => field.GetValue(HighscoreComponent.Global) != null, 5, "the session");
            NetworkSession session = (NetworkSession)field.GetValue(HighscoreComponent.Global);
            string title = GameBox.CurrentGameBoxList.Last().gameData.Title;
            int before = Box(title).GlobalNumberOfRatings;

            // One packet with the gamer's newer record, then an older one that must not win.
            PacketWriter writer = new PacketWriter();
            foreach (int rating in new[] { 100, 0 })
            {
                Highscore h = new Highscore();
                h.When = DateTime.Now.AddMinutes(rating - 100);
                h.Gamer = "Far Reviewer";
                h.userRatings.Add(new UserRating { gameTitle = title, Rating = (byte)rating, timeSubmitted = h.When });
                h.Write(writer);
            }
            session.LocalGamers[0].Deliver(new NetworkGamer(), ((MemoryStream)writer.BaseStream).ToArray());

            Highscore[] found = new Highscore[10];
            GameDriver.RunUntil(() => { HighscoreComponent.Global.GetHighscores(found, title); return found.Any(h => h != null && h.Gamer == "Far Reviewer"); }, 5, "the merge");
            Highscore far = found.Single(h => h != null && h.Gamer == "Far Reviewer");
            Assert.False(far.IsLocal);
            Assert.Equal(100, far.userRatings.Single().Rating);
            Assert.Equal(before + 1, Box(title).GlobalNumberOfRatings);
            GameDriver.RunUntil(() => File.Exists(SavedFile()) && File.ReadAllText(SavedFile()).Contains("Far Reviewer"), 10, "the save");
        }

        [Fact]
        public void TrialRefusesToRateAndOffersThePurchase()
        {
            ToStoreSignedIn();
            OpenList();
            int count = Mine("")?.userRatings.Count ?? 0;

            // The carousel's X opens the review form, which in the trial gives way to the offer.
            GameDriver.Tap(Buttons.LeftShoulder);
            GameDriver.RunUntil(() => GameDriver.Top is NXEScreen n && n.ScreenState == ScreenState.Active && After500(n.TimeSinceStart), 10, "the carousel");
            GameDriver.Tap(Buttons.X);
            GameDriver.RunUntil(() => GameDriver.Top is MessageBoxScreen m && m.ScreenState == ScreenState.Active, 10, "the purchase offer");
            Assert.Contains("Purchase the full version", ((MessageBoxScreen)GameDriver.Top).message);
            Assert.Null(GameDriver.Find<ReviewGameScreen>());
            GameDriver.Tap(Buttons.B);
            GameDriver.RunUntil(() => GameDriver.Top is NXEScreen, 5, "the offer to close");
            Assert.Equal(count, Mine("")?.userRatings.Count ?? 0);
        }
    }
}
