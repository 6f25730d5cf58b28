/*
 * Keeps loading-progress values in static fields that any code can read or set, and draws a
 * 600-by-50 progress bar with a centred percentage label.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    public class LoadingState
    {
        static public string CurrentTask = "";
        static public int numGames = -1;
        static public int numGamesLoaded = -1;
        static public bool CanUseGraphicsDevice = true;

        public static void DrawProgBar(SpriteBatch spriteBatch, SpriteFont font, Vector2 position, Texture2D blank, int pos, int dest, float alpha)
        {
            // The fill width maps pos/dest onto 600 pixels: pos 3 of dest 4 gives 450, and
            // GetPercent then shows "75%".
            float l = (((float)pos / (float)dest) * 600f);
            Rectangle r = new Rectangle((int)position.X, (int)position.Y, 600, 50);
            string per = GetPercent(l/600f);
            spriteBatch.DrawString(font, per, new Vector2(r.Center.X - (font.MeasureString(per).X / 2f), r.Center.Y - (font.MeasureString(per).Y / 2f)), new Color(Color.Blue, alpha));
            int tempWidth = r.Width;
            // Inflating by 2 and then shrinking back leaves a 2-pixel gray border around the black
            // track.
            r.Inflate(2, 2);
            spriteBatch.Draw(blank, r, Color.Gray);
            r.Inflate(-2, -2);
            spriteBatch.Draw(blank, r, Color.Black);
            r.Width = (int)l;

            spriteBatch.Draw(blank, r, Color.Blue);
            // The width is restored so that the white label centres on the whole bar, not on the
            // fill.
            r.Width = tempWidth;
            spriteBatch.DrawString(font, per, new Vector2(r.Center.X - (font.MeasureString(per).X / 2f), r.Center.Y - (font.MeasureString(per).Y / 2f)), new Color(Color.White, alpha));
        }

        private static string GetPercent(float l)
        {
            // The cast truncates, so 0.999 shows as 99%.
            string str = ((int)(l * 100f)).ToString();

            string pre = "";
            pre = str;
            pre += "%";

            return pre;
        }
    }
}
