/*
 * Holds one catalogue entry built from five raw fields and pulls display details out of its
 * markup-like description text. The constructor stores the fields, runs ParseDescription, and then
 * appends the instance to the shared static GameDataList. ParseDescription calls five scanners.
 * Each one uses GetStringLocation to find a marker, then copies characters one at a time until it
 * reaches a terminating character. CreateReverseTexture works separately: it needs the static
 * spriteBatch and the texture field to be set by other code, and it renders a horizontally
 * mirrored copy into reverseTexture.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace GameFinder
{
    public class GameData
    {
        /// <summary>
        /// Shared by all instances and must be assigned before any call to CreateReverseTexture,
        /// which draws through it.
        /// </summary>
        public static SpriteBatch spriteBatch;
        /// <summary>
        /// Every constructed GameData adds itself here, and nothing in this class removes entries.
        /// </summary>
        public static List<GameData> GameDataList = new List<GameData>();
        public int ID;
        public string MarketplaceLink;
        public string Title;
        /// <summary>
        /// Raw description text, kept only for parsing; the parsed pieces are stored in the public
        /// fields that follow.
        /// </summary>
        private string Description;
        public string DateTimeApproved;

        //Here is the data fields that are extracted from the Description
        public string boxArtLocation;
        public string creatorLink;
        public string creatorName;
        public string genre;
        public string desc;
        /// <summary>
        /// Source image for CreateReverseTexture; this class never assigns it, so it must be set
        /// before that call.
        /// </summary>
        public Texture2D texture;
        public Texture2D reverseTexture;
        private GraphicsDevice graphicsDevice;
        public bool HaveCreatedReverseTexture = false;
        /// <summary>
        /// Parameters map in order to ID, MarketplaceLink, Title, the raw description and
        /// DateTimeApproved.
        /// </summary>
        public GameData
            (
            GraphicsDevice gd,
            int idx1,
            string idx2,
            string idx3,
            string idx4,
            string idx5
            )
        {
            graphicsDevice = gd;
            ID = idx1;
            MarketplaceLink = idx2;
            Title = idx3;
            Description = idx4;
            DateTimeApproved = idx5;
            // Parsing runs before registration, so a description that makes a scanner throw leaves
            // the instance out of GameDataList.
            ParseDescription();
            GameDataList.Add(this);
        }
        //Function used to generate reverse textures when needed        
        public void CreateReverseTexture(int width, int height)
        {
            // The render target carries a depth buffer of matching size.
            RenderTarget2D target = new RenderTarget2D(graphicsDevice, width, height,
                false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);

            // Saving the current bindings lets the method restore whatever target was bound
            // before, which may be none.
            RenderTargetBinding[] oldTarget = graphicsDevice.GetRenderTargets();

            graphicsDevice.SetRenderTarget(target);

            // Transparent parts of the source blend against this black because of the
            // NonPremultiplied blend state used below.
            graphicsDevice.Clear(ClearOptions.Target, Color.Black, 0f, 0);

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Stretches the whole texture to width by height and mirrors it left to right in a
            // single draw.
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), null, Color.White, 0,
                                Vector2.Zero, SpriteEffects.FlipHorizontally, 0);

            spriteBatch.End();            

            // The target must be unbound before it can be drawn as a texture.
            graphicsDevice.SetRenderTargets(oldTarget);
            
            // RenderTarget2D derives from Texture2D, so the target itself becomes the mirrored
            // image, and each call allocates a new target.
            reverseTexture = target;
        }

        //Function used to parse the description for game info
        private void ParseDescription()
        {
            boxArtLocation = ParseBoxArtLocation(Description);
            creatorLink = ParseCreatorLink(Description);
            creatorName = ParseCreatorName(Description);
            genre = ParseGenre(Description);
            desc = ParseDesc(Description);
        }
        private string ParseDesc(string s)
        {
            string returnStr = "";
            // Starts just after "genre:", skips past the next two double quotes, and copies up to
            // the next '<'. For genre:"x"Fun game< the first quote search returns 7, the second
            // returns 9, and the result is Fun game.
            int curIdx = GetStringLocation("genre:", s, 0);
            curIdx = (GetStringLocation(Quote.Mark, s, curIdx) + 1);
            curIdx = (GetStringLocation(Quote.Mark, s, curIdx) + 1);
            string curString = "";
            while (curString != "<")
            {
                // If no '<' follows the start, Substring runs past the end of s and throws
                // ArgumentOutOfRangeException; the other scanners behave the same way with their
                // terminators.
                curString = s.Substring(curIdx, 1);
                curIdx++;
                if (curString == "<")
                    break;
                returnStr += curString;
            }
            return returnStr;
        }
        private string ParseCreatorName(string s)
        {
            string returnStr = "";
            // Skips 11 characters past the end of "creator:", then past the next double quote, and
            // copies up to the next '<'.
            int curIdx = (GetStringLocation("creator:", s, 0) + 11);
            curIdx = (GetStringLocation(Quote.Mark, s, curIdx) + 1);
            string curString = "";
            while (curString != "<")
            {
                curString = s.Substring(curIdx, 1);
                curIdx++;
                if (curString == "<")
                    break;
                returnStr += curString;
            }
            return returnStr;
        }
        private string ParseCreatorLink(string s)
        {
            string returnStr = "";
            // Uses the same 11-character offset as ParseCreatorName but stops at the first double
            // quote, returning the text between that offset and the quote.
            int curIdx = (GetStringLocation("creator:", s, 0) + 11);
            string curString = "";
            while (curString != Quote.Mark)
            {
                curString = s.Substring(curIdx, 1);
                curIdx++;
                if (curString == Quote.Mark)
                    break;
                returnStr += curString;
            }
            return returnStr;
        }
        private string ParseGenre(string s)
        {
            string returnStr = "";
            // Starts one character after "genre:" and copies up to the next '<', so genre: Racing<
            // yields Racing.
            int curIdx = (GetStringLocation("genre:", s, 0) + 1);
            string curString = "";
            while (curString != "<")
            {
                curString = s.Substring(curIdx, 1);
                curIdx++;
                if (curString == "<")
                    break;
                returnStr += curString;
            }
            return returnStr;
        }
        private string ParseBoxArtLocation(string s)
        {
            string returnStr = "";
            // Skips one character past "<img src=" and copies up to the next double quote, so <img
            // src="a.png" yields a.png.
            int curIdx = (GetStringLocation("<img src=", s, 0) + 1);
            string curString = "";
            while (curString != Quote.Mark)
            {
                curString = s.Substring(curIdx, 1);
                curIdx++;
                if (curString == Quote.Mark)
                    break;
                returnStr += curString;
            }
            return returnStr;
        }
        /// <summary>
        /// Returns the index just past the first match of findString at or after startIndex, or -1
        /// when there is no match. Searching "genre:" in "a genre:b" matches at 2 and returns 8.
        /// The loop bound keeps each Substring inside mainString, and a findString longer than
        /// mainString returns -1 at once.
        /// </summary>
        private int GetStringLocation(string findString, string mainString, int startIndex)
        {
            for (int c = startIndex; c <= mainString.Length - findString.Length; c++)
            {
                string detectString = mainString.Substring(c, findString.Length);
                if (detectString == findString)
                {
                    return c + findString.Length;
                }
            }
            return -1;
        }
    }
}
