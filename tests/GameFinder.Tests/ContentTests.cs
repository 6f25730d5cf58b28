/*
 * Checks the running game's content. GameBox.LoadList must build 48 boxes whose IDs match their
 * positions and that share the given box art. The first and last records must carry known field
 * values, and boxes from index 32 on must be locked only in trial mode. Every asset name the
 * program loads must then load from Content. The catalogue test puts back the static lists,
 * shelves and trial flag afterwards, and the asset test loads through its own ContentManager so
 * unloading it leaves the game's assets alone.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GameFinder.Tests
{
    public class ContentTests
    {
        [Fact]
        public void CatalogueLoadsInFileOrderAndLocksTheTailOnlyInTrial()
        {
            GameDriver.ToStore();
            // Saved because LoadList replaces GameBoxList, and restored in finally for the tests
            // that follow.
            List<GameBox> savedAll = GameBox.GameBoxList, savedCurrent = GameBox.CurrentGameBoxList;
            // A 1x1 texture is passed as box art so each box's Texture can be checked by
            // reference.
            Texture2D boxArt = new Texture2D(GameDriver.Game.GraphicsDevice, 1, 1);
            try
            {
                // Loads twice, trial first, so both lock rules are checked on a freshly built
                // list.
                foreach (bool trial in new[] { true, false })
                {
                    Guide.SimulateTrialMode = trial;
                    // Rebuilds GameBoxList from the catalogue with boxArt on every box; the trial
                    // flag decides the locks.
                    GameBox.LoadList(GameDriver.Game.Content, boxArt);
                    List<GameBox> list = GameBox.GameBoxList;
                    Assert.Equal(48, list.Count);
                    for (int i = 0; i < list.Count; i++)
                    {
                        Assert.True(list[i].ID == i && list[i].Texture == boxArt, "box " + i);
                        // Locked exactly when in trial and at index 32 or more: box 31 is never
                        // locked, box 32 only in trial.
                        Assert.True(list[i].Locked == (trial && i >= 32), "box " + i + " trial " + trial);
                    }

                    // The first and last records of gamedatalist.gdl: a field read out of order
                    // shifts everything after it.
                    GameData_XML first = list[0].gameData, last = list[47].gameData;
                    Assert.Equal(("Mossgate Studio", "3/2/2009", "Action & Adventure", HDResoluton.r720p, 240, "Lantern Keeper", "LanternKeeper"),
                        (first.creatorName, first.DateTimeApproved, first.genre, first.MaxHDResolution, first.Price, first.Title, first.UrlTitle));
                    Assert.Equal((1, 0, 1, 1), (first.Ratings_MatureContent_FearHorror, first.Ratings_Violence_Cruelty, first.Ratings_Violence_Blood, first.Ratings_Violence_Injuries));
                    Assert.Equal(("Beat Hollow", "Puzzle & Trivia", HDResoluton.r576i, 80, "Radio Tower Trivia", "RadioTowerTrivia"),
                        (last.creatorName, last.genre, last.MaxHDResolution, last.Price, last.Title, last.UrlTitle));
                    Assert.Equal((4, 1, 8, 2, true), (last.GameplayCapabilites_Local_MaxPlayers, last.GameplayCapabilites_Local_MinPlayers,
                        last.XboxLIVECapabilites_MaxPlayers, last.XboxLIVECapabilites_MinPlayers, last.XboxLIVECapabilites_Players));
                    Assert.StartsWith("Answer music and movie trivia", last.Description);
                }
            }
            finally
            {
                // Trial mode is set on again, whatever the loop left.
                Guide.SimulateTrialMode = true;
                GameBox.GameBoxList = savedAll;
                GameBox.CurrentGameBoxList = savedCurrent;
                // Shelves are emptied and refilled from the restored current list so they match it
                // again.
                Bookcase.ResetRacks();
                Bookcase.FillRacks(savedCurrent);
                // The box art was made by this test, so it is disposed here once the restored
                // lists no longer refer to it.
                boxArt.Dispose();
            }
        }

        // Every name src/ passes to Load<T>, by type.
        static readonly string[] Textures =
        {
            "background", "black", "blank", "cursor", "arrow", "arrow2", "sight1", "sight2", "splash", "boxart_locked",
            "boxart_blank", "gradient", "gradientbar1", "nxe_background", "nxe_poster", "gamemenu_poster", "disTex",
            "stars_full", "stars_small", "small_screen1", "small_screen2", "small_screen3", "roughwall_3c", "Wood_Floor",
            "dp_metal", "ceiling", "Tank", "Turret", "xboxControllerButtonA", "xboxControllerButtonB", "xboxControllerButtonX",
            "xboxControllerButtonY", "xboxControllerDPad", "xboxControllerLeftThumbstick", "xboxControllerRightThumbstick",
            "xboxControllerBack", "xboxControllerButtonGuide", "xboxControllerLeftShoulder", "xboxControllerLeftTrigger",
            "xboxControllerRightShoulder", "xboxControllerRightTrigger", "xboxControllerStart",
        };
        static readonly string[] Fonts = { "menufont", "Font", "DescFont", "LoadingFont", "SortGamesFont", "SplashScreenFont", "nxeDescFont" };

        [Fact]
        public void EveryAssetTheProgramLoadsIsThere()
        {
            GameDriver.ToStore();
            // Rooted at the Content folder; a missing asset makes Load throw, which fails the
            // test.
            ContentManager content = new ContentManager(GameDriver.Game.Services, "Content");
            try
            {
                // Box art by the path GameplayScreen's texture thread builds, for every game.
                foreach (string name in Textures.Concat(GameBox.GameBoxList.Select(b => "RSSGameData\\" + b.gameData.UrlTitle + "\\boxart")))
                    content.Load<Texture2D>(name);
                foreach (string name in Fonts)
                    content.Load<SpriteFont>(name);
                content.Load<Model>("box_effected");
                content.Load<Model>("box_unwrapped");
                content.Load<Curve>("nxeCurve");
                content.Load<Effect>("Disappear");
            }
            finally
            {
                // Runs even when a load throws, releasing every asset this manager loaded.
                content.Unload();
            }

            // The XACT files by SoundComponent's paths, and the cues SoundComponent.Play names.
            using (AudioEngine engine = new AudioEngine("Content\\Audio\\audio.xgs"))
            using (WaveBank waves = new WaveBank(engine, "Content\\Audio\\Wave Bank.xwb"))
            using (SoundBank sounds = new SoundBank(engine, "Content\\Audio\\Sound Bank.xsb"))
                foreach (string cue in new[] { "Scroll", "Select", "Switch" })
                    sounds.GetCue(cue).Dispose();
        }
    }
}
