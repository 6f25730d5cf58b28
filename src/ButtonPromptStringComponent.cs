/*
 * Draws text in which bracketed tags such as "[A]" or "[START]" appear as controller button
 * images. LoadContent must run once before DrawString: it loads the fourteen textures and builds
 * the static tag-to-texture dictionary. DrawString has ParseString swap each tag for four spaces
 * and record the pixel offset where the tag began. It then draws the rewritten text and lays each
 * texture over its gap.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    public class ButtonPromptStringComponent
    {   
        static Texture2D xboxButtonA;
        static Texture2D xboxButtonB;
        static Texture2D xboxButtonX;
        static Texture2D xboxButtonY;
        static Texture2D xboxDPad;
        static Texture2D xboxLeftThumbstick;
        static Texture2D xboxRightThumbstick;
        static Texture2D xboxBack;
        static Texture2D xboxGuide;
        static Texture2D xboxLeftShoulder;
        static Texture2D xboxLeftTrigger;
        static Texture2D xboxRightShoulder;
        static Texture2D xboxRightTrigger;
        static Texture2D xboxStart;

        /// <summary>
        /// Keys are uppercase tags, and a substring is uppercased before comparison, so "[a]" also
        /// matches "[A]". Null until LoadContent calls CreateTextureKey.
        /// </summary>
        static Dictionary<string, Texture2D> TextureKey;

        /// <summary>
        /// One tag found in the text: PositionX is the measured width of the text before it,
        /// texture is the image drawn there.
        /// </summary>
        private class ButtonPosition
        {
            public int PositionX;
            public Texture2D texture;
        }

        public static void LoadContent(ContentManager content)
        {
            xboxButtonA = content.Load<Texture2D>("xboxControllerButtonA");
            xboxButtonB = content.Load<Texture2D>("xboxControllerButtonB");
            xboxButtonX = content.Load<Texture2D>("xboxControllerButtonX");
            xboxButtonY = content.Load<Texture2D>("xboxControllerButtonY");
            xboxDPad = content.Load<Texture2D>("xboxControllerDPad");
            xboxLeftThumbstick = content.Load<Texture2D>("xboxControllerLeftThumbstick");
            xboxBack = content.Load<Texture2D>("xboxControllerBack");
            xboxGuide = content.Load<Texture2D>("xboxControllerButtonGuide");
            xboxLeftShoulder = content.Load<Texture2D>("xboxControllerLeftShoulder");
            xboxLeftTrigger = content.Load<Texture2D>("xboxControllerLeftTrigger");
            xboxRightShoulder = content.Load<Texture2D>("xboxControllerRightShoulder");
            xboxRightThumbstick = content.Load<Texture2D>("xboxControllerRightThumbstick");
            xboxRightTrigger = content.Load<Texture2D>("xboxControllerRightTrigger");
            xboxStart = content.Load<Texture2D>("xboxControllerStart");

            CreateTextureKey();
        }

        private static void CreateTextureKey()
        {
            // A fresh dictionary is made on each call, so calling LoadContent again does not hit
            // Add's duplicate-key exception.
            TextureKey = new Dictionary<string, Texture2D>();

            TextureKey.Add("[A]", xboxButtonA);
            TextureKey.Add("[B]", xboxButtonB);
            TextureKey.Add("[X]", xboxButtonX);
            TextureKey.Add("[Y]", xboxButtonY);
            TextureKey.Add("[DPAD]", xboxDPad);
            TextureKey.Add("[LTS]", xboxLeftThumbstick);
            TextureKey.Add("[RTS]", xboxRightThumbstick);
            TextureKey.Add("[BACK]", xboxBack);
            TextureKey.Add("[GUIDE]", xboxGuide);
            TextureKey.Add("[LB]", xboxLeftShoulder);
            TextureKey.Add("[LT]", xboxLeftTrigger);
            TextureKey.Add("[RB]", xboxRightShoulder);
            TextureKey.Add("[RT]", xboxRightTrigger);
            TextureKey.Add("[START]", xboxStart);


        }

        public static void DrawString(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color)
        {
            // ParseString rewrites only this method's copy of text; the caller's string is
            // unchanged.
            ButtonPosition[] positions = ParseString(ref text, font);
            
            spriteBatch.DrawString(font, text, position, color);

            for (int i = 0; i < positions.Length; i++)
            {
                // Each icon is a square whose side is font.LineSpacing, shifted 2 pixels down,
                // drawn white but with the text colour's alpha so it fades along with the text.
                spriteBatch.Draw(positions[i].texture, new Rectangle((int)(position.X + positions[i].PositionX), (int)position.Y + 2, font.LineSpacing, font.LineSpacing), new Color(Color.White, color.A));
            }
        }

        private static ButtonPosition[] ParseString(ref string text, SpriteFont font)
        {
            List<ButtonPosition> textureRectangles = new List<ButtonPosition>();

            for (int i = 0; i < text.Length; i++)
            {
                foreach (var textureKey in TextureKey)
                {
                    // The length check keeps Substring from throwing near the end. For "Press [A]"
                    // (length 9) at i=6, 6+3=9 is within bounds and "[A]" matches.
                    if (i + textureKey.Key.Length <= text.Length && text.Substring(i, textureKey.Key.Length).ToUpper() == textureKey.Key)
                    {
                        ButtonPosition position = new ButtonPosition();
                        //Measures the length of the string before the point the prompt will be drawn
                        position.PositionX = (int)font.MeasureString(text.Substring(0, i)).X;
                        position.texture = textureKey.Value;
                        textureRectangles.Add(position);

                        //replaces the prompt with spaces
                        string oldString = text.Substring(0, i);
                        string oldString2 = text.Substring(i + textureKey.Key.Length, text.Length - (i + textureKey.Key.Length));
                        // Any tag length becomes exactly four spaces, so "Press [A]" becomes
                        // "Press" followed by five spaces, and the loop continues over the shorter
                        // text.
                        text = oldString + "    " + oldString2;
                    }
                }
            }

            return textureRectangles.ToArray();
        }
    }
}
