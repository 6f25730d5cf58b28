/*
 * Draws the room around the scene and provides the textured-model drawing routine that the
 * bookcases share. Load fetches the cube model and the floor, wall and ceiling textures. It then
 * builds six static world matrices that place scaled copies of the cube as floor, ceiling and four
 * walls. Draw renders the room with those matrices, so Load must come first. Both DrawModel
 * overloads set the same technique and parameters on every effect of every mesh before drawing it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    public class Environment
    {
        // The room class hides System.Environment in this namespace; the code's TickCount reads pass through.
        public static int TickCount { get { return System.Environment.TickCount; } }

        Model cube;

        Texture2D floorTex;
        Texture2D wallTex;
        Texture2D ceilTex;

        public static Matrix Matrix_Floor;
        public static Matrix Matrix_Ceiling;
        public static Matrix Matrix_Front;
        public static Matrix Matrix_Back;
        public static Matrix Matrix_Right;
        public static Matrix Matrix_Left;

        public void Load(ContentManager content)
        {
            cube = content.Load<Model>("box_effected");
            floorTex = content.Load<Texture2D>("Wood_Floor");
            wallTex = content.Load<Texture2D>("dp_metal");
            ceilTex = content.Load<Texture2D>("ceiling");
            
            
            CreateMatrices();
        }

        /// <summary>
        /// The room spans 35 units each way from a center offset by (5, 0, -25). The floor sits at
        /// Y -1 and the ceiling at Y 7. The front and back walls sit at Z 10 and -60, the side
        /// walls at X -30 and 40, and all walls are centered at half height 3.5.
        /// </summary>
        void CreateMatrices()
        {
            float scale = 1;
            float width = 35*scale;
            Vector3 offset = new Vector3(5, 0, -25);
            float height = 7*scale;

            Matrix_Floor = Matrix.CreateScale( new Vector3(width, 1, width)) * Matrix.CreateTranslation(
                new Vector3(0, -1, 0) +offset);

            
            Matrix_Ceiling = Matrix.CreateScale(new Vector3(width, 1, width)) * Matrix.CreateTranslation(
                new Vector3(0, height, 0)+offset);

            // Matrices multiply left to right, so the cube is rotated before it is scaled to 35 x
            // 7 x 1 and then moved into place.
            Matrix_Front = Matrix.CreateFromYawPitchRoll(0, MathHelper.ToRadians(90), 0) * Matrix.CreateScale(width, height, 1)
                * Matrix.CreateTranslation(new Vector3(0, height / 2, width) + offset);

            Matrix_Back = Matrix.CreateFromYawPitchRoll(0, MathHelper.ToRadians(90), 0) * Matrix.CreateScale(width, height, 1) 
                * Matrix.CreateTranslation(new Vector3(0, height / 2, -width) + offset);

            // Side walls add a 90 degree yaw and take the long 35 extent on Z instead of X.
            Matrix_Right = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(90), MathHelper.ToRadians(90), 0) * Matrix.CreateScale(1, height, width)
                * Matrix.CreateTranslation(new Vector3(-width, height / 2, 0) + offset);

            Matrix_Left = Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(90), MathHelper.ToRadians(90), 0) * Matrix.CreateScale(1, height, width) 
                * Matrix.CreateTranslation(new Vector3(width, height / 2, 0) + offset);
        }


        public void Draw(Matrix view, Matrix proj)
        {
            
            // The floor texture scale reuses the room width of 35; the ceiling uses 100 and the
            // walls 60 by 20.
            float scale = 1;
            float width = 35 * scale;

            
            DrawModel(cube, floorTex, width, view, proj, Matrix_Floor);
            DrawModel(cube, ceilTex, 100, view, proj, Matrix_Ceiling);
            DrawModel(cube, wallTex, new Vector2(60, 20), view, proj, Matrix_Front);
            DrawModel(cube, wallTex, new Vector2(60, 20), view, proj, Matrix_Back);
            DrawModel(cube, wallTex, new Vector2(60, 20), view, proj, Matrix_Right);
            DrawModel(cube, wallTex, new Vector2(60, 20), view, proj, Matrix_Left);
        }

        /// <summary>
        /// Each effect of each mesh gets technique Technique1 and the tex, scale, View, Projection
        /// and World parameters before the mesh draws, so the model's effect must define all of
        /// these names. This overload passes scale as a Vector2, as the walls' 60 by 20 does.
        /// </summary>
        public static void DrawModel(Model model, Texture2D tex, Vector2 texScale, Matrix view, Matrix proj, Matrix world)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {

                    currentEffect.CurrentTechnique = currentEffect.Techniques["Technique1"];
                    currentEffect.Parameters["tex"].SetValue(tex);
                    currentEffect.Parameters["scale"].SetValue(texScale);

                    currentEffect.Parameters["View"].SetValue(view);
                    currentEffect.Parameters["Projection"].SetValue(proj);
                    currentEffect.Parameters["World"].SetValue(world);

                }
                mesh.Draw();
            }
        }   

        /// <summary>
        /// Same as the Vector2 overload, except that scale is passed as one float; the floor,
        /// ceiling and bookcases use this form.
        /// </summary>
        public static void DrawModel(Model model, Texture2D tex, float texScale, Matrix view, Matrix proj, Matrix world)
        {
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {

                    currentEffect.CurrentTechnique = currentEffect.Techniques["Technique1"];
                    currentEffect.Parameters["tex"].SetValue(tex);
                    currentEffect.Parameters["scale"].SetValue(texScale);

                    currentEffect.Parameters["View"].SetValue(view);
                    currentEffect.Parameters["Projection"].SetValue(proj);
                    currentEffect.Parameters["World"].SetValue(world);

                }
                mesh.Draw();
            }
        }   
    }                                   // class Environment

}                                       // namespace GameFinder
