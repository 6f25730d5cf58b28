using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GameFinder
{
    public class Bookcase
    {
        struct pivot
        {
            public Vector3 pos;
            public int id;

            public pivot(Vector3 p, int i) {
                pos = p;
                id = i;
            }
        }

        static Texture2D bookcaseTexture;

        /// <summary>
        /// Stays 50 until ComputeSpaceREquirements runs.
        /// </summary>
        public static int XSpaceRequirements = 50;

        static Model cube;

        public static List<Bookcase> bookcaseList = new List<Bookcase>();

        static List<pivot> pivs = new List<pivot> ();


        public int SlotsUsed;

        public int id;

        public BookcaseDirection bookcaseDirection;

        /// <summary>
        /// One column per eight games, rounded up, ten units each. So 20 games give 3 columns and
        /// 30.
        /// </summary>
        public static void ComputeSpaceREquirements(int numGames) {
            int columns = MathExtensions.RoundUp( numGames/8.0);
            XSpaceRequirements = 10*columns;
        }

        /// <summary>
        /// Appends without clearing, so a second call adds another 24 cases. Per row, four front
        /// then four back cases get ids 0-23, and that list order is the fill order. X runs 20.8,
        /// 10.6, 0.4, -9.8 and Z is -40, -27, -14.
        /// </summary>
        public static void SetupBookcases(ContentManager content)
        {
            bookcaseTexture = content.Load<Texture2D>("roughwall_3c");
            cube = content.Load<Model>("box_effected");

            int cum = 0;

            Vector3 size = new Vector3(14, 4, 7.5f);
            Vector3 offs = new Vector3(0, 1, 2.2f);
            float spacing = 13f;
            
            for (int i = 0; i < 3; i++)
            {
                for (int j = 4; j > 0; j--)
                {
                    Bookcase newCase = new Bookcase(content);

                    newCase.Position = new Vector3(-20 + j * 10.2f, 0, -40 + i * spacing);
                    newCase.bookcaseDirection = BookcaseDirection.Front;
                    newCase.id = cum;
                    bookcaseList.Add(newCase);
                    cum ++;
                }

                for (int j = 4; j > 0; j--)
                {
                    Bookcase newCase = new Bookcase(content);

                    newCase.Position = new Vector3(-20 + j * 10.2f, 0, -40 + i * spacing);
                    newCase.Position = newCase.Position + new Vector3(0, 0, .75f);
                    newCase.bookcaseDirection = BookcaseDirection.Back;
                    newCase.id = cum;
                    bookcaseList.Add(newCase);
                    cum ++;
                }

                // One collision box per row covers both faces: centre (5, 1, -37.8 + 13i), size 56
                // x 4 x 7.5.
                Collision.AddColisionObject(new Vector3(5, 0, -40 + i * spacing) + offs, new Vector3(size.X*4, size.Y, size.Z));
            }
        }



        private void Drawb(Matrix view, Matrix proj)
        {

            float texScale = 10;
            float height = 2;
            float width = 5;
            float depth = .1f;
            // wall
            Environment.DrawModel(cube, bookcaseTexture, texScale, view, proj, 
                    Matrix.CreateFromYawPitchRoll(0, MathHelper.ToRadians(90), 0) * Matrix.CreateScale(
                    new Vector3(width, height, depth)) * Matrix.CreateTranslation(this.Position + new Vector3(0, height / 2, 2)));
            
            // Front shelves sit at z + 1.75 and back ones at z + 2.25, either side of the panel at
            // z + 2.
            float lung = 1.75f;
            if (bookcaseDirection == BookcaseDirection.Back)
                lung = 2.25f;

            // shelfs
            Environment.DrawModel(cube, bookcaseTexture, texScale, view, proj,
                    Matrix.CreateScale(new Vector3(width, depth, .25f)) 
                    * Matrix.CreateTranslation(this.Position + new Vector3(0, 0, lung)));

            Environment.DrawModel(cube, bookcaseTexture, texScale, view, proj,
                    Matrix.CreateScale(new Vector3(width, depth, .25f))
                    * Matrix.CreateTranslation(this.Position + new Vector3(0, 1.5f, lung)));
        }

        /// <summary>
        /// Call before FillRacks, or placement carries on from the slots the last fill used.
        /// </summary>
        public static void ResetRacks()
        {
            for (int i = 0; i < bookcaseList.Count; i++)
            {
                Bookcase c = bookcaseList[i];
                if (c != null)
                {
                    c.SlotsUsed = 0;
                }
            }

        }

        /// <summary>
        /// First fit in list order, 16 boxes per case, 384 in all. A box that finds no room keeps
        /// its old position, and null entries take no slot.
        /// </summary>
        public static void FillRacks(List<GameBox> boxes)
        {
            for (int i = 0; i < boxes.Count; i++)
            {
                GameBox b = boxes[i];
                if (b != null)
                {
                    for (int j = 0; j < bookcaseList.Count; j++)
                    {
                        Bookcase bc = bookcaseList[j];
                        if (bc != null)
                        {
                            if (bc.SlotsUsed < 16)
                            {
                                // place box in this shelf
                                bc.SlotsUsed++;
                                b.myBookcaseDirection = bc.bookcaseDirection;
                                b.Position = bc.GetSlotPosition();
                                b.prevPosition = b.Position;
                                b.prevRotation = b.Rotation;
                                b.SetHeight();
                                break;
                            }
                        }
                    }
                }
            }
        }


        // return an empty slot
        public Vector3 GetSlotPosition()
        {
            // Returns slot number SlotsUsed, counted from 1, so FillRacks increments first; 0 and
            // 1 both give slot 1. Slots 1-8 step from X+4.5 down by 1.28 to. Slot 9 goes
            // back to X+4.5, 1.5 lower, and slots 9-16 repeat.
            float offset = 1.65f;
            if (this.bookcaseDirection == BookcaseDirection.Back)
                offset = 2.3f;
            Vector3 x = Position + new Vector3(4.5f, 2.15f, offset);

            for (int i = 0; i < SlotsUsed; i++)
            {
                float width = 1.28f;
                if (i != 0)
                {
                    x.X = x.X - width;
                }

                if (i == 8)
                {
                    x.Y = x.Y - 1.5f;
                    x.X = x.X + i * width;
                }
            }


            return x;
        }


        

        public static void Draw(Matrix view, Matrix proj)
        {
            foreach(Bookcase x in bookcaseList)
                x.Drawb( view, proj);
        }


        public Vector3 Position = new Vector3(0, 0, 0);
        public Matrix Rotation = Matrix.Identity;

        public Bookcase(ContentManager content)
        {

        }
    }
}
