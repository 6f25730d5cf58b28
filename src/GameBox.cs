/*
 * Loads a catalogue of games from a binary list file into GameBox objects, attaches community
 * ratings from the global highscore component, and filters and sorts the catalogue into
 * CurrentGameBoxList, which is handed to Bookcase to fill its racks. Each GameBox also draws
 * itself as a textured 3D box model and can render its details into a description texture shown
 * when the box is picked up. LoadList must run first, because it creates every box and its
 * gameData. LoadGameRatings then fills GlobalRating, which the popularity filter and sort in
 * SortGames read. GameBoxHolderForSortData keeps a full set of filter settings in static fields so
 * that a search can be replayed later through SortGames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

namespace GameFinder
{
    //This is used to store game data that the user is attempting to sort when GameBox is null.  If the user is viewing the Check
    //related ratings part of JadedReviewGame, then this stores the data that the user has inputted, and just hands it to GameBox
    //who then sorts everything with it ASAP.
    public class GameBoxHolderForSortData
    {
        public static bool IsAvailable = false;

        #region data
        /// <summary>
        /// Whether the chosen sort order is flipped; see the popularity case in SortGames for how
        /// this combines with sort index 2.
        /// </summary>
        public static bool IndexOfSortMethodToUse_Reversed;
        /// <summary>
        /// Sort index as SortGames reads it: 0 title, 1 creator, 2 popularity, 3 price, any other
        /// value keeps filter order.
        /// </summary>
        public static int IndexOfSortMethodToUse;
        public static string SearchTerms;
        public static List<string> Genres = new List<string>();
        public static int MinHD;
        public static int MaxHD;
        public static int MinPlayers;
        public static int MaxPlayers;
        public static int MinCoOp;
        public static int MaxCoOp;
        public static int MinSysLink;
        public static int MaxSysLink;
        public static int MinLIVE;
        public static int MaxLIVE;
        public static int MinLIVECoOp;
        public static int MaxLIVECoOp;
        public static int MinPopularity;
        public static int MaxPopularity;
        public static bool Price80;
        public static bool Price200;
        public static bool Price240;
        public static bool Price400;
        public static bool Price800;
        #endregion

        public static void SetData(
            bool nReversed, int nSortMethod, string nSearchTerms, List<string> nGenres,
            int nMinHD, int nMaxHD,
            int nMinPlayers, int nMaxPlayers,
            int nMinCoOp, int nMaxCoOp,
            int nMinSysLink, int nMaxSysLink,
            int nMinLIVE, int nMaxLIVE,
            int nMinLIVECoOp, int nMaxLIVECoOp,
            int nMinPopularity, int nMaxPopularity,
            bool nPrice80,
            bool nPrice200,
            bool nPrice240,
            bool nPrice400,
            bool nPrice800
            )
        {
            IndexOfSortMethodToUse_Reversed = nReversed;
            IndexOfSortMethodToUse = nSortMethod;
            SearchTerms = nSearchTerms;
            // Only the list reference is stored, so later changes the caller makes to that list
            // show up in the next SendToGameBoxAndSearch.
            Genres = nGenres;
            MinHD = nMinHD;
            MaxHD = nMaxHD;
            MinPlayers = nMinPlayers;
            MaxPlayers = nMaxPlayers;
            MinCoOp = nMinCoOp;
            MaxCoOp = nMaxCoOp;
            MinSysLink = nMinSysLink;
            MaxSysLink = nMaxSysLink;
            MinLIVE = nMinLIVE;
            MaxLIVE = nMaxLIVE;
            MinLIVECoOp = nMinLIVECoOp;
            MaxLIVECoOp = nMaxLIVECoOp;
            MinPopularity = nMinPopularity;
            MaxPopularity = nMaxPopularity;
            Price80 = nPrice80;
            Price200 = nPrice200;
            Price240 = nPrice240;
            Price400 = nPrice400;
            Price800 = nPrice800;
        }

        /// <summary>
        /// Replays the stored settings through the full SortGames overload, which rebuilds
        /// CurrentGameBoxList and refills the bookcase racks. SetData must have run first, or
        /// SearchTerms is still null and SortGames throws when it lowercases it.
        /// </summary>
        public static void SendToGameBoxAndSearch()
        {
            GameBox.SortGames(
                IndexOfSortMethodToUse_Reversed, IndexOfSortMethodToUse, SearchTerms, Genres,
                MinHD, MaxHD, MinPlayers, MaxPlayers, MinCoOp, MaxCoOp, MinSysLink, MaxSysLink,
                MinLIVE, MaxLIVE, MinLIVECoOp, MaxLIVECoOp, MinPopularity, MaxPopularity,
                Price80, Price200, Price240, Price400, Price800
                );
        }
    }

    /// <summary>
    /// One game in the catalogue: its loaded data, its place and pose in the 3D scene, its rating
    /// figures, and the textures used to draw it. The static lists and helpers hold the whole
    /// catalogue and the filter and sort logic.
    /// </summary>
    public class GameBox
    {
        /// <summary>
        /// Pairs word-wrapped text with the extra pixel height its added line breaks take, so
        /// DrawDesc can move its cursor past the whole block.
        /// </summary>
        private class StringH
        {
            public string str;
            public int height;
            public StringH(string st, int h)
            {
                str = st;
                height = h;
            }
        }

        /// <summary>
        /// Every box read by LoadList, in file order; filtering never removes entries from it.
        /// </summary>
        public static List<GameBox> GameBoxList = new List<GameBox>();

        /// <summary>
        /// The filtered and sorted subset given to Bookcase.FillRacks. The parameterless-filter
        /// SortGames overload makes it the same list object as GameBoxList.
        /// </summary>
        public static List<GameBox> CurrentGameBoxList = new List<GameBox>();

        /// <summary>
        /// Scale applied to the box model in every Draw path: width, height and depth.
        /// </summary>
        public static Vector3 Size = new Vector3(0.4f, 0.56f, 0.06f);        

        public Vector3 Position = Vector3.Zero;

        public Matrix Rotation = Matrix.Identity;

        public Matrix World = Matrix.Identity;

        public static float MaxRotation = 180f;

        public static float MinRotation = 0f;

        /// <summary>
        /// Set in LoadList for trial mode; a locked box gets a purchase message instead of its
        /// details in CreateDescriptionTexture.
        /// </summary>
        public bool Locked = false;

        /// <summary>
        /// Set to the record's position in the list file, the same value as GameDataIndex.
        /// </summary>
        public int ID = 0;

        #region Display
        private static SpriteFont DescFont;
        public Model model;
        public Vector3 prevPosition;
        public Matrix prevRotation;
        public Texture2D Thumbnail;
        public Texture2D Texture;
        public BookcaseDirection myBookcaseDirection;
        public Texture2D reverseTexture;
        public Texture2D descriptionTexture;
        public bool ShowDescTexture = false;
        public bool HasChangedTextures = false;
        #endregion

        #region Extra Data
        public float RotationDest;
        public float YRot;
        public int GameDataIndex;
        public int GlobalNumberOfRatings = 0;
        /// <summary>
        /// Reset to 0 for every box by LoadGameRatings.
        /// </summary>
        public int YourRating = 50;
        /// <summary>
        /// Average rating of the box, or 50 when it has none; the popularity filter and sort read
        /// it.
        /// </summary>
        public int GlobalRating = 50;
        public bool IsPickedUp = false;
        #endregion

        //Gamedata
        public GameData_XML gameData;

        /// <summary>
        /// Set by Load; both Draw overloads draw nothing until it is true, because model is null
        /// before then.
        /// </summary>
        public bool hasLoaded = false;

        #region ToTopBounce

        public float minHeight;
        public float maxHeight;
        public float curHeight;
        public bool Bouncing = false;
        public bool HasSetBounce = false;
        public bool bounceUp = true;
        private int LastTimeSinceBounce = 0;

        #endregion

        /// <summary>
        /// Stores only the record index; textures, model and gameData are attached afterwards by
        /// LoadList.
        /// </summary>
        public GameBox(int gameDataIndex)
        {
            GameDataIndex = gameDataIndex;
        }

        /// <summary>
        /// Rebuilds both static lists from gamedatalist.gdl. The file holds a 32-bit game count
        /// followed by one fixed-layout record per game.
        /// </summary>
        public static void LoadList(ContentManager content, Texture2D defaultBoxArtTexture)
        {
            // This font is used only to strip unsupported characters from descriptions at load
            // time. Drawing uses DescFont, which WrapText strips against again.
            SpriteFont font = content.Load<SpriteFont>("Font");
            CurrentGameBoxList = new List<GameBox>();
            GameBoxList = new List<GameBox>();

            //load the gamedata list file
            Stream gameDataFile = TitleContainer.OpenStream(content.RootDirectory + "\\RSSGameData\\gamedatalist.gdl");
            BinaryReader binaryReader = new BinaryReader(gameDataFile);
            // The loop reads exactly this many records. A file with fewer records makes
            // BinaryReader throw EndOfStreamException partway through.
            int numOfGames = binaryReader.ReadInt32();

            //Read in all the gameboxes, and load them.
            for (int index = 0; index < numOfGames; index++)
            {
                //Read data
                GameBox newGameBox = new GameBox(index);

                // Every box starts with the same shared default art; no per-game texture is loaded
                // here.
                newGameBox.Texture = defaultBoxArtTexture;

                //load the actual game box
                newGameBox.Load(content);

                newGameBox.ID = index;

                //If the game is in trial mode, then lock all games over the allowed amount of 32 games
                if (Guide.IsTrialMode && index >= 32)
                {
                    // Locked boxes stay in the list and are drawn, but their description texture
                    // shows a purchase message instead.
                    newGameBox.Locked = true;
                }

                GameData_XML gData = new GameData_XML();                

                // The reads below must follow the file's field order exactly, since nothing in a
                // record marks where a field starts. Strings are BinaryReader length-prefixed
                // strings.
                gData.creatorName = binaryReader.ReadString();
                gData.CustomSoundtracks = binaryReader.ReadBoolean();
                gData.DateTimeApproved = binaryReader.ReadString();
                gData.Description = binaryReader.ReadString();

                //First things are first; we need to make sure that the string is not missing any data that will crash our font.
                StripTextOfCrappyCharacters(ref gData.Description, font);

                gData.GameplayCapabilites_CooperativePlay = binaryReader.ReadBoolean();
                gData.GameplayCapabilites_CooperativePlay_MaxPlayers = binaryReader.ReadByte();
                gData.GameplayCapabilites_CooperativePlay_MinPlayers = binaryReader.ReadByte();
                gData.GameplayCapabilites_Local_MaxPlayers = binaryReader.ReadByte();
                gData.GameplayCapabilites_Local_MinPlayers = binaryReader.ReadByte();
                gData.GameplayCapabilites_SystemLink = binaryReader.ReadBoolean();
                gData.GameplayCapabilites_SystemLink_MaxPlayers = binaryReader.ReadByte();
                gData.GameplayCapabilites_SystemLink_MinPlayers = binaryReader.ReadByte();
                gData.genre = binaryReader.ReadString();
                // Stored as a one-byte index into the resolution enum; an index outside 0 to 6
                // decodes as r480i.
                gData.MaxHDResolution = GetHDResolutionFromIndex(binaryReader.ReadByte());
                // Price as a 16-bit number. SortGames filters it against 80, 200, 240, 400 and
                // 800, and CreateDescriptionTexture shows it with an MSP suffix.
                gData.Price = binaryReader.ReadInt16();
                gData.Ratings_MatureContent_Crime = binaryReader.ReadByte();
                gData.Ratings_MatureContent_FearHorror = binaryReader.ReadByte();
                gData.Ratings_MatureContent_Gambling = binaryReader.ReadByte();
                gData.Ratings_MatureContent_OffensiveLanguage = binaryReader.ReadByte();
                gData.Ratings_MatureContent_SubstanceUse = binaryReader.ReadByte();
                gData.Ratings_Sex_PartialNudity = binaryReader.ReadByte();
                gData.Ratings_Sex_SexualOvertones = binaryReader.ReadByte();
                gData.Ratings_Violence_Blood = binaryReader.ReadByte();
                gData.Ratings_Violence_Cruelty = binaryReader.ReadByte();
                gData.Ratings_Violence_Injuries = binaryReader.ReadByte();
                gData.Title = binaryReader.ReadString();
                gData.UrlTitle = binaryReader.ReadString();
                gData.XboxLIVECapabilites_CooperativePlay = binaryReader.ReadBoolean();
                gData.XboxLIVECapabilites_CooperativePlay_MaxPlayers = binaryReader.ReadByte();
                gData.XboxLIVECapabilites_CooperativePlay_MinPlayers = binaryReader.ReadByte();
                gData.XboxLIVECapabilites_MaxPlayers = binaryReader.ReadByte();
                gData.XboxLIVECapabilites_MinPlayers = binaryReader.ReadByte();
                gData.XboxLIVECapabilites_Players = binaryReader.ReadBoolean();

                newGameBox.gameData = gData;

                GameBoxList.Add(newGameBox);
            }
            binaryReader.Close();
            gameDataFile.Close();
            gameDataFile.Dispose();
        }

        #region ReviewRatingCrapFromXbla

        /// <summary>
        /// Averages every player's rating for each game across all highscore entries and stores the
        /// count and the average on the box. Games are matched by Title, so two boxes with the same
        /// title get the same figures.
        /// </summary>
        public static void LoadGameRatings()
        {
            // Slots that GetHighscores does not fill stay null; both loops below rely on that.
            Highscore[] highscores = new Highscore[1000000];
            HighscoreComponent.Global.RemoveDuplicates();
            HighscoreComponent.Global.GetHighscores(highscores, "");

            //Remove all the duplicate ratings
            foreach (var item in highscores)
            {
                if (item == null)
                    continue;
                // Clears repeat ratings inside each player's own list, so one player does not
                // count twice for the same game within one entry.
                HighscoreComponent.Global.RemoveDuplicatesFromUserRatings(ref item.userRatings);
            }

            // Every game gets its ratings, shown or not, as the popularity filter in SortGames
            // reads them all.
            foreach (var item in GameBoxList)
            {
                item.GlobalNumberOfRatings = 0;
                item.GlobalRating = 50;
                item.YourRating = 0;

                //Reset the ratings
                int numOfRatings = 0;
                int ratingColTotal = 0;

                // Stops at the first null slot, so entries placed after a gap are not counted here
                // even though the loop above visited them.
                foreach (var highscore in highscores)
                {
                    //If its null then we are done;
                    if (highscore == null)
                        break;

                    //Go thru all the UserRatings
                    foreach (var uRating in highscore.userRatings)
                    {
                        //if their ratings are for this game:
                        if (uRating.gameTitle == item.gameData.Title)
                        {
                            ratingColTotal += uRating.Rating;
                            numOfRatings++;
                            // Only the first matching rating in an entry counts, so each highscore
                            // entry adds at most one rating per game.
                            break;
                        }
                    }
                }

                item.GlobalNumberOfRatings = numOfRatings;

                //Give it our global rating if there are any global ratings for that game
                if (numOfRatings > 0)
                    item.GlobalRating = ratingColTotal / (numOfRatings);
                else
                    item.GlobalRating = 50;
            }         
        }

        #endregion

        /// <summary>
        /// Case-insensitive test that every space-separated term occurs somewhere in the text as a
        /// substring. For example, "space war" matches "Space Warriors" because both "space" and
        /// "war" are found. An empty term left by two spaces in a row always counts as found.
        /// </summary>
        private static bool StringContains(string what, string SearchTerms)
        {
            what = what.ToLower();
            SearchTerms = SearchTerms.ToLower();
            string[] sSearch = SearchTerms.Split(" ".ToCharArray());

            int want = sSearch.Length;
            int found = 0;
            foreach (string item in sSearch)
            {
                if (what.Contains(item))
                    found++;
            }

            if (found >= want)
                return true;
            return false;
        }

        /// <summary>
        /// Shows the whole catalogue unfiltered and in file order.
        /// </summary>
        public static void SortGames(bool def)
        {
            // Clear runs first on the old current list, and after that the current list becomes
            // the full GameBoxList itself rather than a copy. If the current list already is
            // GameBoxList, it is left as it is.
            if (CurrentGameBoxList != GameBoxList)
                CurrentGameBoxList.Clear();
            CurrentGameBoxList = GameBoxList;
            Bookcase.ResetRacks();
            Bookcase.FillRacks(CurrentGameBoxList);
        }

        /// <summary>
        /// Rebuilds CurrentGameBoxList from GameBoxList. A game is kept only if its genre is
        /// listed, every numeric range check passes, its price is one of the ticked prices, and,
        /// when search terms are given, all terms occur in its title, its creator name or its
        /// description. The list is then sorted and refilled into the bookcase racks.
        /// </summary>
        public static void SortGames(bool IndexOfSortMethodToUse_Reversed, int IndexOfSortMethodToUse, string SearchTerms, List<string> Genres, int MinHD, int MaxHD, int MinPlayers, int MaxPlayers, int MinCoOp, int MaxCoOp, int MinSysLink, int MaxSysLink, int MinLIVE, int MaxLIVE, int MinLIVECoOp, int MaxLIVECoOp, int MinPopularity, int MaxPopularity, bool Price80, bool Price200, bool Price240, bool Price400, bool Price800)
        {
            CurrentGameBoxList = null;
            CurrentGameBoxList = new List<GameBox>();
            // Lowercasing here only affects the empty-string check below; StringContains
            // lowercases both sides itself.
            SearchTerms = SearchTerms.ToLower();

            // Only the ticked price points go in the list. With no price ticked, no game can pass
            // the price check below.
            List<int> Prices = new List<int>();
            if (Price80)
                Prices.Add(80);
            if (Price200)
                Prices.Add(200);
            if (Price240)
                Prices.Add(240);
            if (Price400)
                Prices.Add(400);
            if (Price800)
                Prices.Add(800);


            foreach (var item in GameBoxList)
            {
                //If the game matches the genre
                foreach (var genre in Genres)
                {
                    // Genre must equal a listed genre exactly, including case.
                    if (item.gameData.genre == genre)
                    {
                        //then stuff:
                        int hd = GetHDResolutionIndex(item.gameData.MaxHDResolution);

                        // A game is dropped if its HD index is outside MinHD to MaxHD, or if its
                        // local max players is outside the player range. The co-op, system link,
                        // LIVE and LIVE co-op checks compare each game's minimum against the lower
                        // bound and its maximum against the upper bound. GlobalRating must fall
                        // within the popularity range. Any failure breaks out of the genre loop,
                        // so the game is skipped.
                        if (
                            hd < MinHD || hd > MaxHD ||
                            item.gameData.GameplayCapabilites_Local_MaxPlayers < MinPlayers ||
                            item.gameData.GameplayCapabilites_Local_MaxPlayers > MaxPlayers ||
                            item.gameData.GameplayCapabilites_CooperativePlay_MinPlayers < MinCoOp ||
                            item.gameData.GameplayCapabilites_CooperativePlay_MaxPlayers > MaxCoOp ||
                            item.gameData.GameplayCapabilites_SystemLink_MinPlayers < MinSysLink ||
                            item.gameData.GameplayCapabilites_SystemLink_MaxPlayers > MaxSysLink ||
                            item.gameData.XboxLIVECapabilites_MinPlayers < MinLIVE ||
                            item.gameData.XboxLIVECapabilites_MaxPlayers > MaxLIVE ||
                            item.gameData.XboxLIVECapabilites_CooperativePlay_MinPlayers < MinLIVECoOp ||
                            item.gameData.XboxLIVECapabilites_CooperativePlay_MaxPlayers > MaxLIVECoOp ||
                            item.GlobalRating < MinPopularity ||
                            item.GlobalRating > MaxPopularity
                            )
                            break;

                        // A game is added only when its price equals one of the ticked price
                        // points. A failed search check breaks out of this price loop, so the game
                        // is not added.
                        foreach (int i in Prices)
                        {
                            if (i == item.gameData.Price)
                            {
                                //If there isn't anything in the search terms then don't check it
                                if (SearchTerms != "")
                                {
                                    //Check the search critera
                                    if (!StringContains(item.gameData.Title, SearchTerms) && !StringContains(item.gameData.creatorName, SearchTerms) && !StringContains(item.gameData.Description, SearchTerms))
                                        break;                                    

                                    //I made it past all the checks.  Add it to list!
                                    CurrentGameBoxList.Add(item);
                                    break;
                                }
                                else
                                {
                                    CurrentGameBoxList.Add(item);
                                    break;
                                }
                            }
                        }
                        // Stops after the first matching genre, so a game is considered once even
                        // if its genre appears twice in Genres.
                        break;
                    }
                }
            }
            
            // Sorts run after filtering. List.Sort is not stable, so games that tie on the key can
            // end up in any order relative to each other.
            switch (IndexOfSortMethodToUse)
            {
                case 0:
                    //Title
                    CurrentGameBoxList.Sort(delegate(GameBox x, GameBox y)
                    {
                        return string.Compare(x.gameData.Title, y.gameData.Title);
                    });
                    break;
                case 1:
                    //Creator
                    CurrentGameBoxList.Sort(delegate(GameBox x, GameBox y)
                    {
                        return string.Compare(x.gameData.creatorName, y.gameData.creatorName);
                    });
                    break;
                case 2:
                    //Popularity
                    CurrentGameBoxList.Sort(delegate(GameBox x, GameBox y)
                    {
                        // Ascending by rating here; the extra reverse below turns this into
                        // highest-first by default.
                        return x.GlobalRating.CompareTo(y.GlobalRating);
                    });
                    break;
                case 3:
                    //Price
                    CurrentGameBoxList.Sort(delegate(GameBox x, GameBox y)
                    {
                        return x.gameData.Price.CompareTo(y.gameData.Price);
                    });
                    break;
                default:
                    break;
            }

            //Just reverse it if needed
            if (IndexOfSortMethodToUse_Reversed)
                CurrentGameBoxList.Reverse();

            // Popularity is reversed once more, so it ends highest-first when the reversed flag is
            // off and lowest-first when it is on.
            if (IndexOfSortMethodToUse == 2)
                CurrentGameBoxList.Reverse();

            // The racks are reset before refilling, so boxes from the previous result are not left
            // on them.
            Bookcase.ResetRacks();
            Bookcase.FillRacks(CurrentGameBoxList);
        }

        /// <summary>
        /// Counts enum steps from r480i up to the given value, so r480i gives 0 and the value two
        /// steps above it gives 2. A value not reached within seven steps gives 0, the same as
        /// r480i.
        /// </summary>
        public static int GetHDResolutionIndex(HDResoluton hdr)
        {
            HDResoluton hdr2 = HDResoluton.r480i;

            for (int i = 0; i < 7; i++)
            {
                if (hdr2 == hdr)
                    return i;
                hdr2 = (HDResoluton)(int)(hdr2 + 1);
            }

            return 0;
        }

        /// <summary>
        /// Inverse of GetHDResolutionIndex: returns r480i plus index steps. An index below 0 or
        /// above 6 falls back to r480i.
        /// </summary>
        public static HDResoluton GetHDResolutionFromIndex(int index)
        {
            HDResoluton hdr2 = HDResoluton.r480i;

            for (int i = 0; i < 7; i++)
            {
                if (i == index)
                    return hdr2;
                hdr2 = (HDResoluton)(int)(hdr2 + 1);
            }

            return HDResoluton.r480i;
        }

        #region To Top Bounce
        /// <summary>
        /// Records bounce limits from the current Y and marks the box ready; UpdateBounce does
        /// nothing until this has run once.
        /// </summary>
        public void SetHeight()
        {
            minHeight = Position.Y + 0.2f;
            maxHeight = minHeight + 1f;
            curHeight = Position.Y;
            HasSetBounce = true;
        }

        public void StartBounce()
        {
            // At most one new bounce per 500 ms of Environment.TickCount; calls inside that window
            // are ignored.
            if (Environment.TickCount >= (LastTimeSinceBounce + 500))
            {
                LastTimeSinceBounce = Environment.TickCount;
                Bouncing = true;
                bounceUp = true;
            }
        }

        public void EndBounce()
        {
            Bouncing = false;
            bounceUp = false;
        }

        /// <summary>
        /// Called every frame through Update. It moves Position.Y toward a target relative to
        /// prevPosition, not toward minHeight or maxHeight.
        /// </summary>
        public void UpdateBounce()
        {
            if (!HasSetBounce)
                return;
            if (Bouncing)
            {
                // Rises 0.02 per call while below prevPosition.Y + 0.1; the last step can
                // overshoot that height by up to 0.02.
                if (Position.Y < (prevPosition.Y + 0.1f))
                {
                    Position.Y += 0.02f;
                }
            }
            else
            {
                // Falls 0.03 per call until it is no longer above prevPosition.Y, and can end up
                // to 0.03 below it.
                if (Position.Y > prevPosition.Y)
                    Position.Y -= 0.03f;
            }
        }
        #endregion
        
        public void Update()
        {
            UpdateBounce();
        }

        /// <summary>
        /// ContentManager returns its cached asset for a name it has already loaded, so all boxes
        /// share one DescFont and one model. That is why each Draw resets every effect setting
        /// before drawing.
        /// </summary>
        public void Load(ContentManager content)
        {
            DescFont = content.Load<SpriteFont>("DescFont");
            model = content.Load<Model>("box_unwrapped");
            // Rolls the model by pi about its forward axis, turning it upside down to match the
            // box mesh's base pose.
            Rotation = Matrix.CreateFromYawPitchRoll(0, 0, MathHelper.Pi);

            hasLoaded = true;
        }

        /// <summary>
        /// Draws the box at its shelf pose, or at the World matrix when picked up. Effect settings
        /// are written on every call because the model's effects are shared with every other box.
        /// </summary>
        public void Draw(Matrix view, Matrix proj)
        {
            if(hasLoaded)
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.TextureEnabled = true;
                    effect.PreferPerPixelLighting = true;

                    // Picks the description texture only when the box is picked up and
                    // ShowDescTexture is set; otherwise it uses the cover texture.
                    effect.Texture = GetTexture();

                    if (!IsPickedUp)
                    {
                        Matrix rot = Rotation;
                        // Boxes on the back bookcase are turned 180 degrees about Y so that they
                        // face the other way.
                        if (myBookcaseDirection == BookcaseDirection.Back)
                            rot = Rotation * Matrix.CreateRotationY(MathHelper.ToRadians(180));
                        // XNA multiplies row vectors, so the box is rotated first, then scaled by
                        // Size, then moved to Position.
                        effect.World = rot * Matrix.CreateScale(Size) * Matrix.CreateTranslation(Position);
                    }
                    else
                        effect.World = World;

                    effect.Projection = proj;
                    effect.View = view;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws the box unrotated at an explicit position, ignoring Position, Rotation and
        /// IsPickedUp except in the texture choice.
        /// </summary>
        public void Draw(Matrix view, Matrix proj, Vector3 pos)
        {
            if (hasLoaded)
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.TextureEnabled = true;
                        effect.PreferPerPixelLighting = true;

                        effect.Texture = GetTexture();

                        effect.World = Matrix.CreateScale(Size) * Matrix.CreateTranslation(pos);
                        effect.Projection = proj;
                        effect.View = view;
                    }
                    mesh.Draw();
                }
        }

        private Texture2D GetTexture()
        {
            if(!IsPickedUp)
                return Texture;
            
            if (ShowDescTexture)
                return descriptionTexture;
            return Texture;
        }

        /// <summary>
        /// Renders the box's details into a 600 by 800 texture and stores it in descriptionTexture.
        /// The render targets bound before the call are restored before it returns. DescFont must
        /// already be loaded by Load.
        /// </summary>
        public void CreateDescriptionTexture(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
        {
            int width = 600;
            int height = 800;

            // Initialize the render	target
            var newRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // Get the current render target
            RenderTargetBinding[] lastRenderTarget = graphicsDevice.GetRenderTargets();

            // Change the current render target
            graphicsDevice.SetRenderTarget(newRenderTarget);

            // Clears only the colour target to black, leaving depth and stencil untouched.
            graphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);            

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Resets the per-box vertical cursor that DrawDesc advances after each line.
            CurDrawDescPos = 0;

            //Do all the drawings:
            if (!Locked)
            {
                DrawDesc(spriteBatch, gameData.Title, 10);

                DrawDesc(spriteBatch, "Creator: " + gameData.creatorName, 0);

                DrawDesc(spriteBatch, "Released: " + gameData.DateTimeApproved, 0);

                DrawDesc(spriteBatch, "Genre: " + gameData.genre, 0);

                // The extra 10 pixels separate the price from the rating block that follows.
                DrawDesc(spriteBatch, "Price: " + gameData.Price.ToString() + " MSP  (" + GetDollars(gameData.Price) + ")", 10);

                spriteBatch.DrawString(DescFont, "Rating:               " + GlobalRating.ToString() + "% (" + GlobalNumberOfRatings.ToString() + ")", new Vector2(10, CurDrawDescPos), Color.White);
                // SmoothStep eases the 0 to 100 rating into a 20 to 100 star value: 50 gives 60,
                // and 75 gives 20 + 80 × 0.84375 = 87.5, truncated to 87.
                int star = (int)MathHelper.SmoothStep(20, 100, (float)GlobalRating * 0.01f);
                StarRatingRenderComponent.DrawStarRating(graphicsDevice, spriteBatch, new Rectangle(104, CurDrawDescPos + 6, 100, 40), star, false, true, 1.0f);
                // The rating line is drawn directly, not through DrawDesc, so the cursor is moved
                // by a fixed 50 pixels to clear the star graphic.
                CurDrawDescPos += 50;

                //Ratings
                DrawDesc(spriteBatch, "Violence: " + gameData.Ratings_Violence.ToString() + "/3", 0);
                DrawDesc(spriteBatch, "Sex: " + gameData.Ratings_Sex.ToString() + "/3", 0);
                DrawDesc(spriteBatch, "Mature Content: " + gameData.Ratings_MatureContent.ToString() + "/3", 10);

                DrawDesc(spriteBatch, gameData.Description, 0);
            }
            else
            {
                // Starts the locked message 50 pixels down from the top.
                CurDrawDescPos = 50;

                DrawDesc(spriteBatch, "Purchase the full version to see this game, and all of the others! \n\n  In the full version you can review games, and share reviews over Xbox LIVE to see what other gamers think about the game!", 0);
            }

            spriteBatch.End();

            graphicsDevice.SetRenderTargets(lastRenderTarget);
            descriptionTexture = newRenderTarget;

            // A second pass draws the finished text mirrored into a second target, as a target
            // cannot be drawn into itself. Texture coordinates on the box mesh appear reversed,
            // and the flip makes the text read correctly.
            newRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
            graphicsDevice.SetRenderTarget(newRenderTarget);

            graphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
            
            spriteBatch.Draw(descriptionTexture, new Rectangle(0, 0, newRenderTarget.Width, newRenderTarget.Height), null, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            spriteBatch.End();

            graphicsDevice.SetRenderTargets(lastRenderTarget);

            // The first target was only the mirror pass's source.
            descriptionTexture.Dispose();
            descriptionTexture = newRenderTarget;
        }

        /// <summary>
        /// Maps the five price points used by the filter to approximate dollar text; any other
        /// price shows "?".
        /// </summary>
        public string GetDollars(int price)
        {
            switch (price)
            {
                case 80:
                    return "~$1.00";
                case 200:
                    return "~$2.50";
                case 240:
                    return "~$3.00";
                case 400:
                    return "~$5.00";
                case 800:
                    return "~$10.0";
                default:
                    break;
            }
            return "?";
        }

        /// <summary>
        /// Draws wrapped text at x = 10 and the current cursor, then moves the cursor down by one
        /// line, plus the wrapped lines, plus height_space. For example, with a LineSpacing of 20,
        /// text that wraps to three lines, and height_space 10, the cursor moves 20 + 40 + 10 = 70.
        /// </summary>
        void DrawDesc(SpriteBatch spriteBatch, string what, int height_space)
        {
            Color col = Color.White;
            // 590 pixels keeps text that starts at x = 10 inside the 600-pixel target.
            StringH text = WrapText(what, 590f, DescFont);
            spriteBatch.DrawString(DescFont, text.str, new Vector2(10, CurDrawDescPos), col);
            CurDrawDescPos += DescFont.LineSpacing + (text.height + height_space);
        }
        /// <summary>
        /// Vertical draw position inside the description texture, kept per box and reset at the
        /// start of CreateDescriptionTexture.
        /// </summary>
        int CurDrawDescPos = 0;

        #region JunkHasToBeDoneForReasons

        /// <summary>
        /// Greedy word wrap on spaces only. Each word is added with a trailing space, and a break
        /// goes before any word that would reach maxLineWidth. A word wider than the limit still
        /// gets its own line; if it is the first word, the result starts with a line break.
        /// </summary>
        StringH WrapText(string text, float maxLineWidth, SpriteFont spriteFont)
        {
            //First things are first; we need to make sure that the string is not missing any data that will crash our font.
            StripTextOfCrappyCharacters(ref text, spriteFont);

            string[] words = text.Split(new char[] { ' ' });

            StringBuilder sb = new StringBuilder();

            float lineWidth = 0f;

            float spaceWidth = spriteFont.MeasureString(" ").X;

            int yLineUpByThisMuch = 0;

            foreach (var item in words)
            {
                Vector2 size = spriteFont.MeasureString(item);

                if (lineWidth + size.X < maxLineWidth)
                {
                    sb.Append(item + " ");
                    lineWidth += size.X + spaceWidth;
                }
                else
                {
                    sb.Append("\n" + item + " ");
                    lineWidth = size.X + spaceWidth;
                    // The returned height counts only breaks added here, which DrawDesc adds to
                    // one line of spacing.
                    yLineUpByThisMuch += spriteFont.LineSpacing;
                }
            }

            return new StringH(sb.ToString(), yLineUpByThisMuch);
        }

        /// <summary>
        /// Replaces each character the font cannot draw with a space, because SpriteFont throws on
        /// characters missing from its set. For example, "café" becomes "caf " if é is not in the
        /// font. The length never changes, so the index loop stays valid.
        /// </summary>
        private static void StripTextOfCrappyCharacters(ref string str, SpriteFont font)
        {
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (!font.Characters.Contains(c))
                {
                    string pre = str.Substring(0, i);
                    string post = str.Substring(i + 1, str.Length - (i + 1));
                    str = pre + " " + post;
                }
            }
        }

        #endregion

        /// <summary>
        /// Create a reverse texture of the Texture2D
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="spriteBatch"></param>
        public void CreateReverseTexture(GraphicsDevice graphicsDevice, SpriteBatch spriteBatch, int width, int height)
        {
            // Initialize the render	target
            var newRenderTarget = new RenderTarget2D(graphicsDevice, width, height, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // Get the current render target
            RenderTargetBinding[] lastRenderTarget = graphicsDevice.GetRenderTargets();

            // Change the current render target
            graphicsDevice.SetRenderTarget(newRenderTarget);

            graphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);
            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Draws a horizontally mirrored copy of the cover texture, scaled to the requested
            // size, into the new target; the result is kept as reverseTexture.
            spriteBatch.Draw(Texture, new Rectangle(0, 0, width, height), null, Color.White, 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            spriteBatch.End();

            graphicsDevice.SetRenderTargets(lastRenderTarget);
            reverseTexture = newRenderTarget;
        }

        #region A HACKETY HACK HACK

        /// <summary>
        /// Draws any model with a given pose and texture, using the same rotate, scale, translate
        /// order as the instance Draw. Like that method, it rewrites the shared effect settings on
        /// every call.
        /// </summary>
        public static void DrawModel(Model model, Matrix rotation, Vector3 scale, Vector3 pos, Texture2D tex, Matrix view, Matrix proj)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.TextureEnabled = true;
                    effect.PreferPerPixelLighting = true;

                    effect.Texture = tex;

                    effect.World = rotation * Matrix.CreateScale(scale) * Matrix.CreateTranslation(pos);

                    effect.Projection = proj;
                    effect.View = view;
                }
                mesh.Draw();
            }
        }

        #endregion
    }
}
