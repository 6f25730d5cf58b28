/*
 * Holds one flat game box's drawing state: its textures, position and scale, plus current and
 * target alpha values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder {
    class FlatGameBoxObject {
        public Texture2D texture;
        public Texture2D RatingsTexture;
        public Vector2 position;
        public float scale;
        
        public float alpha;
        public float destAlpha;
        public float prevDestAlpha;
    }
}
