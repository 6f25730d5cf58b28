/*
 * Unit checks of game rules. Highscore's text form (Encode, Decode) and packet form (Write, Read)
 * must round-trip, keep times across cultures, refuse malformed input and cut long gamer names.
 * Controls must report a hit only for a newly pressed bound button, GameBox.SortGames must filter
 * and order a four-game list, and a ScrollBar must not scroll content that fits. The assembly
 * attribute turns off parallel runs, so test classes take turns with the one shared game.
 * SortGamesTests swaps the game's static lists in its constructor and puts them back in Dispose,
 * and xUnit makes a new instance for each test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameFinder;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameFinder.Tests
{
    public class HighscoreFormTests
    {
        /// <summary>
        /// A fresh record each call, so a test may change it without affecting the expected copy;
        /// its two ratings differ in title, rating, anonymity and time.
        /// </summary>
        static Highscore Sample()
        {
            Highscore h = new Highscore();
            h.When = new DateTime(2009, 5, 1, 12, 30, 0);
            h.Gamer = "Reviewer";
            h.userRatings.Add(new UserRating { gameTitle = "Star Rally", Rating = 80, IsAnonymous = true, timeSubmitted = new DateTime(2009, 4, 30, 8, 0, 0) });
            h.userRatings.Add(new UserRating { gameTitle = "Moss Garden", Rating = 5, IsAnonymous = false, timeSubmitted = new DateTime(2009, 4, 29, 9, 15, 0) });
            return h;
        }

        static void AssertSame(Highscore expected, Highscore actual)
        {
            Assert.Equal(expected.When, actual.When);
            Assert.Equal(expected.Gamer, actual.Gamer);
            // Ratings are compared as tuples in list order, so a reordering fails too.
            Assert.Equal(expected.userRatings.Select(r => (r.gameTitle, r.Rating, r.IsAnonymous, r.timeSubmitted)),
                actual.userRatings.Select(r => (r.gameTitle, r.Rating, r.IsAnonymous, r.timeSubmitted)));
        }

        [Fact]
        public void TextAndPacketFormsRoundTrip()
        {
            Highscore text = new Highscore();
            // Decode reports success with true and fills the record it is called on.
            Assert.True(text.Decode(Sample().Encode()));
            AssertSame(Sample(), text);

            PacketWriter writer = new PacketWriter();
            Assert.True(Sample().Write(writer));
            PacketReader reader = ReaderOver(writer);
            Highscore packet = new Highscore();
            Assert.True(packet.Read(reader));
            AssertSame(Sample(), packet);
            // Position at Length means Read consumed exactly the bytes Write produced.
            Assert.Equal(reader.Length, reader.Position);
        }

        internal static PacketReader ReaderOver(PacketWriter writer)
        {
            PacketReader reader = new PacketReader();
            // A new reader over a copy of everything written so far.
            reader.Fill(((System.IO.MemoryStream)writer.BaseStream).ToArray());
            return reader;
        }

        [Fact]
        public void PacketTimesReadTheSameInAnotherCulture()
        {
            // Written where the day comes first, read where the month does, to the tick.
            Highscore sent = Sample();
            // 1234567 ticks is 0.1234567 s, a fraction of a second that only an exact time
            // encoding keeps.
            sent.userRatings[0].timeSubmitted = sent.userRatings[0].timeSubmitted.AddTicks(1234567);
            CultureInfo culture = CultureInfo.CurrentCulture;
            PacketWriter writer = new PacketWriter();
            Highscore read = new Highscore();
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                sent.Write(writer);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Assert.True(read.Read(ReaderOver(writer)));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            AssertSame(sent, read);
        }

        [Fact]
        public void MalformedFormsAreRefused()
        {
            // The first input has two ;-separated parts, the second a non-numeric first field, and
            // the third a rating of 999, too big for the byte that Rating holds.
            Assert.False(new Highscore().Decode("123;only two parts"));
            Assert.False(new Highscore().Decode("x;gamer;"));
            Assert.False(new Highscore().Decode("1;gamer;Title#999#a" + DateTime.Now + "$"));

            // A rating count larger than the bytes left in the packet is refused before reading.
            PacketWriter writer = new PacketWriter();
            writer.Write(DateTime.Now.Ticks);
            writer.Write("gamer");
            // Nothing is written after this count of 1000.
            writer.Write(1000);
            PacketReader reader = ReaderOver(writer);
            Assert.False(new Highscore().Read(reader));
        }

        [Fact]
        public void GamerNameIsCutTo32InPackets()
        {
            Highscore h = Sample();
            h.Gamer = new string('g', 40);
            PacketWriter writer = new PacketWriter();
            h.Write(writer);
            Highscore read = new Highscore();
            Assert.True(read.Read(ReaderOver(writer)));
            // The 40-character name comes back 32 long, and Read still succeeds.
            Assert.Equal(32, read.Gamer.Length);
        }
    }

    public class ControlsTests
    {
        static GamePadState Pad(params Buttons[] buttons)
        {
            // Both sticks centred, both triggers at 0, and only the given buttons down.
            return new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
        }

        [Fact]
        public void HitNeedsABoundButtonNewlyDown()
        {
            // Init sets up the bindings that the action checks below look up.
            Controls.Init();
            // Current state first, previous second: Start down now and up before counts as a hit.
            Assert.True(Controls.IsButtonHit(ControlActions.BringUpMainMenu, Pad(Buttons.Start), Pad()));
            // A button held in both states is no hit.
            Assert.False(Controls.IsButtonHit(ControlActions.BringUpMainMenu, Pad(Buttons.Start), Pad(Buttons.Start)));
            // Y held, then Start pressed: the action was already down.
            Assert.False(Controls.IsButtonHit(ControlActions.BringUpMainMenu, Pad(Buttons.Y, Buttons.Start), Pad(Buttons.Y)));
            Assert.False(Controls.IsButtonHit(ControlActions.PickUpGame, Pad(Buttons.B), Pad()));
            // Y alone counts as down for BringUpMainMenu, which is why the held Y above kept
            // Start's press from being a new hit.
            Assert.True(Controls.IsButtonDown(ControlActions.BringUpMainMenu, Pad(Buttons.Y)));
            Assert.False(Controls.IsButtonUp(ControlActions.BringUpMainMenu, Pad(Buttons.Y)));
        }
    }

    public class SortGamesTests : IDisposable
    {
        // The running game's lists and shelves are put back after each test.
        readonly List<GameBox> savedList, savedCurrent;

        /// <summary>
        /// Restores the saved lists and rebuilds the shelves from the current one so the shared
        /// game's store matches its lists again.
        /// </summary>
        public void Dispose()
        {
            GameBox.GameBoxList = savedList;
            GameBox.CurrentGameBoxList = savedCurrent;
            Bookcase.ResetRacks();
            Bookcase.FillRacks(savedCurrent);
        }

        static GameBox Game(int id, string title, string creator, string genre, int price, int rating, HDResoluton hd, int players)
        {
            GameBox box = new GameBox(id);
            box.ID = id;
            box.GlobalRating = rating;
            box.gameData = new GameData_XML
            {
                Title = title, creatorName = creator, genre = genre, Price = price, Description = title + " by " + creator,
                MaxHDResolution = hd, GameplayCapabilites_Local_MaxPlayers = players
            };
            return box;
        }

        /// <summary>
        /// Only these eight settings vary between calls; the remaining SortGames arguments are
        /// fixed in the call below, and the result is read back as titles in order.
        /// </summary>
        static List<string> Sort(int method, bool reversed, string search, List<string> genres, int minHD = 0, int maxPlayers = 4, bool price800 = true, int minPopularity = 0)
        {
            GameBox.SortGames(reversed, method, search, genres, minHD, 6, 1, maxPlayers, 0, 4, 0, 31, 0, 31, 0, 31, minPopularity, 100, true, true, true, true, price800);
            return GameBox.CurrentGameBoxList.Select(b => b.gameData.Title).ToList();
        }

        public SortGamesTests()
        {
            // The game runs first, as the ratings come from its highscores.
            Assert.NotNull(GameDriver.Game);
            savedList = GameBox.GameBoxList;
            savedCurrent = GameBox.CurrentGameBoxList;
            // Four games with distinct creators, prices, ratings, HD levels and player counts, so
            // each sort method gives its own order.
            GameBox.GameBoxList = new List<GameBox>
            {
                Game(0, "Zap Zone", "Alpha", "Shooter", 400, 90, HDResoluton.r720p, 2),
                Game(1, "Brick Town", "Gamma", "Puzzle & Trivia", 80, 20, HDResoluton.r480p, 1),
                Game(2, "Mole Rush", "Beta", "Shooter", 800, 60, HDResoluton.r1080p, 4),
                Game(3, "Ant Hill", "Delta", "Racing & Flying", 200, 40, HDResoluton.r720p, 1),
            };
            // Emptied so the titles read back come only from SortGames.
            GameBox.CurrentGameBoxList = new List<GameBox>();
        }

        [Fact]
        public void FiltersKeepOnlyMatchingGames()
        {
            List<string> all = new List<string>(Genres.list);
            // Method 0 orders by title, A to Z.
            Assert.Equal(new[] { "Ant Hill", "Brick Town", "Mole Rush", "Zap Zone" }, Sort(0, false, "", all));
            Assert.Equal(new[] { "Mole Rush", "Zap Zone" }, Sort(0, false, "", new List<string> { "Shooter" }));
            // Brick Town's 480p fails minHD 2, and Mole Rush's price of 800 fails with price800
            // off, leaving the two 720p games.
            Assert.Equal(new[] { "Ant Hill", "Zap Zone" }, Sort(0, false, "", all, minHD: 2, price800: false));
            // Zap Zone's 2 players exceed maxPlayers 1, leaving Ant Hill.
            Assert.Equal(new[] { "Ant Hill" }, Sort(0, false, "", all, minHD: 2, maxPlayers: 1, price800: false));
            // Search terms match title, creator or description, whatever the case.
            Assert.Equal(new[] { "Mole Rush" }, Sort(0, false, "BETA", all));
            // An empty genre list keeps nothing, even with no search text.
            Assert.Empty(Sort(0, false, "", new List<string>()));
        }

        [Fact]
        public void SortOrders()
        {
            List<string> all = new List<string>(Genres.list);
            Assert.Equal(new[] { "Zap Zone", "Mole Rush", "Brick Town", "Ant Hill" }, Sort(0, true, "", all));
            // Method 1 follows the creators Alpha, Beta, Delta, Gamma.
            Assert.Equal(new[] { "Zap Zone", "Mole Rush", "Ant Hill", "Brick Town" }, Sort(1, false, "", all));
            // Popularity lists the highest rated first; reversed, the lowest.
            Assert.Equal(new[] { "Zap Zone", "Mole Rush", "Ant Hill", "Brick Town" }, Sort(2, false, "", all));
            // Ratings 20, 40, 60 and 90, from the lowest up.
            Assert.Equal(new[] { "Brick Town", "Ant Hill", "Mole Rush", "Zap Zone" }, Sort(2, true, "", all));
            // Method 3 follows price: 80, 200, 400, 800.
            Assert.Equal(new[] { "Brick Town", "Ant Hill", "Zap Zone", "Mole Rush" }, Sort(3, false, "", all));
        }

        [Fact]
        public void ShowingAllGamesTwiceKeepsThemAll()
        {
            // Called twice with true, the list stays four games long and the shown list becomes
            // the full list itself, not a copy.
            GameBox.SortGames(true);
            GameBox.SortGames(true);
            Assert.Equal(4, GameBox.GameBoxList.Count);
            Assert.Same(GameBox.GameBoxList, GameBox.CurrentGameBoxList);
        }

        [Fact]
        public void RatingsReloadReachGamesOutsideTheShownList()
        {
            // Reloaded while one game is shown, every game gets its ratings: none are stored for
            // these titles, so all read 50 and a popularity filter from 50 keeps them all.
            GameBox.CurrentGameBoxList = GameBox.GameBoxList.Take(1).ToList();
            // Reloaded with only Zap Zone in the shown list.
            GameBox.LoadGameRatings();
            Assert.Equal(4, Sort(0, false, "", new List<string>(Genres.list), minPopularity: 50).Count);
        }
    }

    public class ScrollBarTests
    {
        [Fact]
        public void ContentThatFitsNeverScrolls()
        {
            // 100 px of content in a 200 px bar, pushed down: still no offset.
            ScrollBar bar = new ScrollBar(new Rectangle(0, 0, 15, 200), 100, null);
            bar.Scroll(5);
            Assert.Equal(0, bar.Offset);
        }
    }
}
