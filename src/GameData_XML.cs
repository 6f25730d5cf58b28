/*
 * Holds the details of one game listing as public fields that an XML serializer can fill or write.
 * The fields cover text details, price, resolution, local, system link and Xbox LIVE player
 * counts, and separate content ratings. Three read-only properties fold each group of content
 * ratings into a single category level by taking the largest value through MathFunctions.Max.
 * Those totals are computed on every read and are not stored.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    [Serializable]
    public class GameData_XML
    {
        public string Title;
        public string Description;
        public string creatorName;
        public string DateTimeApproved;
        public string genre;
        public int Price;
        public string UrlTitle;
        public HDResoluton MaxHDResolution;
        public bool CustomSoundtracks;
        /* GameplayCapabilites */
        public int GameplayCapabilites_Local_MinPlayers;
        public int GameplayCapabilites_Local_MaxPlayers;
        public bool GameplayCapabilites_SystemLink;
        public int GameplayCapabilites_SystemLink_MinPlayers;
        public int GameplayCapabilites_SystemLink_MaxPlayers;
        public bool GameplayCapabilites_CooperativePlay;
        public int GameplayCapabilites_CooperativePlay_MinPlayers;
        public int GameplayCapabilites_CooperativePlay_MaxPlayers;
        /* XboxLIVECapabilites */
        public bool XboxLIVECapabilites_Players;
        public int XboxLIVECapabilites_MinPlayers;
        public int XboxLIVECapabilites_MaxPlayers;
        public bool XboxLIVECapabilites_CooperativePlay;
        public int XboxLIVECapabilites_CooperativePlay_MinPlayers;
        public int XboxLIVECapabilites_CooperativePlay_MaxPlayers;
        /* Ratings */
        public int Ratings_Violence_Blood;
        public int Ratings_Violence_Cruelty;
        public int Ratings_Violence_Injuries;
        public int Ratings_Sex_PartialNudity;
        public int Ratings_Sex_SexualOvertones;
        public int Ratings_MatureContent_Crime;
        public int Ratings_MatureContent_FearHorror;
        public int Ratings_MatureContent_Gambling;
        public int Ratings_MatureContent_OffensiveLanguage;
        public int Ratings_MatureContent_SubstanceUse;

        /* Grand total ratings */
        public int Ratings_Violence
        {
            get
            {
                // The category level is the worst of its parts. For example, Blood 2, Cruelty 0
                // and Injuries 3 give 3. Because MathFunctions.Max starts from 0, negative ratings
                // count as 0.
                return MathFunctions.Max(Ratings_Violence_Blood,
                    Ratings_Violence_Cruelty, Ratings_Violence_Injuries);
            }
        }
        /// <summary>
        /// Same rule over the two sexual-content ratings. For example, PartialNudity 1 and
        /// SexualOvertones 0 give 1.
        /// </summary>
        public int Ratings_Sex
        {
            get
            {
                return MathFunctions.Max(Ratings_Sex_PartialNudity,
                    Ratings_Sex_SexualOvertones);
            }
        }
        /// <summary>
        /// Same rule over the five mature-content ratings. If all five are 0, the result is 0.
        /// </summary>
        public int Ratings_MatureContent
        {
            get
            {
                return MathFunctions.Max(Ratings_MatureContent_Crime,
                    Ratings_MatureContent_FearHorror, Ratings_MatureContent_Gambling,
                    Ratings_MatureContent_OffensiveLanguage,
                    Ratings_MatureContent_SubstanceUse);
            }
        }
    }
}
