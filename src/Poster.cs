/*
 * Draws one textured model at a set world transform. Load must run before Draw, since Draw walks
 * model.Meshes, and the caller assigns texture and World beforehand; each Draw pushes those and
 * the given view and projection into every mesh effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    public class Poster
    {
        public Texture2D texture;

        public Model model;

        public Matrix World;

        public bool Selected = false;

        public Poster()
        {

        }

        public void Load(ContentManager content)
        {
            model = content.Load<Model>("box_unwrapped");

        }

        public void Draw(Matrix view, Matrix projection)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach cast means every effect on the model must be a BasicEffect, or the
                // loop throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.TextureEnabled = true;
                    effect.PreferPerPixelLighting = true;
                    effect.Texture = texture;
                    effect.World = World;
                    effect.Projection = projection;
                    effect.View = view;
                }

                mesh.Draw();
            }
        }


    }
}
