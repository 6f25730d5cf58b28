/*
 * Keeps a static list of box-shaped obstacles and stops a camera point from moving into them, with
 * helpers to draw the boxes as wireframes. Each obstacle is built from a centre and size into its
 * own axis-aligned box plus four thinner side boxes placed against its +Z, -Z, +X and -X faces.
 * UpdateCamera tests a radius-1 sphere around the camera against those side boxes and clamps one
 * coordinate of the position to that box's stop plane. AddColisionObject fills the shared list
 * that UpdateCamera and DrawCollisionObjects both walk in insertion order. Init rewrites the
 * static index tables from one-based to zero-based in place, so it must run once before they are
 * read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameFinder
{
    public class Collision
    {

        /// <summary>
        /// Flat triangle-list index buffer holding three shorts per entry of BoundingBoxTriList. It
        /// stays null until Init fills it with 36 indices for the 12 triangles.
        /// </summary>
        public static short[] BBTriListIndex;
        /// <summary>
        /// Twelve triangles, two per cube face, written as one-based corner numbers. Init subtracts
        /// one from each component in place so they index an eight-corner array from zero.
        /// </summary>
        public static Vector3[] BoundingBoxTriList = {
            new Vector3(1,2,3), new Vector3(1,4,3), new Vector3(7,6,5), new Vector3(7,5,8),
            new Vector3(3,2,6),new Vector3(3,6,7),new Vector3(8,5,1),new Vector3(8,1,4),
            new Vector3(6,2,1),new Vector3(6,1,5),new Vector3(4,3,7),new Vector3(4,7,8)
        };

        /// <summary>
        /// Four faces given as one-based corner quadruples, shifted to zero-based in place by Init.
        /// </summary>
        public static Vector4[] BoundingBoxQuadList = {
            new Vector4(1,2,3,4), new Vector4(5,1,4,8), new Vector4(7,6,5,8), new Vector4(3,2,6,7)
        };

        public static Vector3[] BoundingBoxDirections = { Vector3.Forward, Vector3.Right, Vector3.Backward, Vector3.Left };

        /// <summary>
        /// Tags which face of an obstacle a side box guards. UpdateCamera switches on it to pick
        /// the axis and the sign of the clamp.
        /// </summary>
        public enum CollisionDirection
        {
            Forward,
            Backward,
            Left,
            Right
        }

        /// <summary>
        /// Records which horizontal axis an obstacle is longer along. Init sets it by comparing
        /// Scale.X with Scale.Z.
        /// </summary>
        public enum CollisionObjectType
        {
            AlignedX, AlignedZ
        }

        /// <summary>
        /// One obstacle: its own box derived from Position and Scale, plus four side boxes that
        /// UpdateCamera tests against. All boxes are derived only in Init, so changing Position or
        /// Scale afterwards needs another Init call to rebuild them.
        /// </summary>
        public class CollisionObject
        {
            public Vector3 Min;
            public Vector3 Max;
            public Vector3 Position;
            public Vector3 Scale;
            public BoundingBox boundingBox;
            public CollisionObjectType cObjType;
            public InverseBoundingBox[] inverseBoundingBoxes;

            /// <summary>
            /// Leaves every field at its default and inverseBoundingBoxes null. Init must be called
            /// after setting Position and Scale, before UpdateCamera or DrawCollisionObjects loop
            /// over this object's inverseBoundingBoxes.
            /// </summary>
            public CollisionObject()
            {
            }

            public CollisionObject(Vector3 pos, Vector3 scale)
            {
                Position = pos;
                Scale = scale;
                Init();
            }

            /// <summary>
            /// Derives every box from Position and Scale. Scale is treated as full edge lengths, so
            /// each half-extent is Scale/2.
            /// </summary>
            public void Init()
            {
                // For example, Position (0,0,0) with Scale (10,4,6) gives Min (-5,-2,-3) and Max
                // (5,2,3).
                Min = new Vector3(Position.X - Scale.X / 2, Position.Y - Scale.Y / 2, Position.Z - Scale.Z / 2);
                Max = new Vector3(Position.X + Scale.X / 2, Position.Y + Scale.Y / 2, Position.Z + Scale.Z / 2);
                boundingBox = new BoundingBox(Min, Max);
                // When the X and Z sizes are equal, the object falls to AlignedZ.
                if (Scale.X > Scale.Z)
                {
                    cObjType = CollisionObjectType.AlignedX;
                }
                else
                {
                    cObjType = CollisionObjectType.AlignedZ;
                }

                // Min and Max are reused as scratch for each side box below. After Init they hold
                // the last side box's corners, while boundingBox keeps the obstacle's own extents.
                inverseBoundingBoxes = new InverseBoundingBox[4];
                {
                    // The array elements are structs, so assigning fields through
                    // inverseBoundingBoxes[i] updates the stored element; copying one to a local
                    // first would change only the copy.
                    int i = 0;
                    //forward 
                    inverseBoundingBoxes[i] = new InverseBoundingBox();
                    inverseBoundingBoxes[i].collisionDirection = CollisionDirection.Forward;
                    // The +Z box sits Scale.Z/1.5 beyond the centre, is half as deep and 0.8 as
                    // wide. With Scale (10,4,6) its centre is at z 4 and it spans z 2.5 to 5.5,
                    // overlapping the obstacle's face at z 3.
                    inverseBoundingBoxes[i].Position = Position + new Vector3(0, 0, Scale.Z / 1.5f);
                    inverseBoundingBoxes[i].Scale = new Vector3(Scale.X * 0.8f, Scale.Y, Scale.Z / 2);
                    Min = new Vector3(inverseBoundingBoxes[i].Position.X - inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y - inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z - inverseBoundingBoxes[i].Scale.Z / 2);
                    Max = new Vector3(inverseBoundingBoxes[i].Position.X + inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y + inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z + inverseBoundingBoxes[i].Scale.Z / 2);
                    inverseBoundingBoxes[i].boundingBox = new BoundingBox(Min, Max);

                    // The stop plane is the side box's face nearer the obstacle, which is 4 - 1.5
                    // = 2.5 in the example.
                    inverseBoundingBoxes[i].PositionToStop = inverseBoundingBoxes[i].Position.Z - inverseBoundingBoxes[i].Scale.Z / 2;

                    //left
                    i = 1;
                    inverseBoundingBoxes[i] = new InverseBoundingBox();
                    inverseBoundingBoxes[i].collisionDirection = CollisionDirection.Left;
                    // The box tagged Left lies on +X, at full depth and half the width. For
                    // Scale.X 10 its centre is x 6.67 and it spans 4.17 to 9.17, so its stop plane
                    // is 4.17.
                    inverseBoundingBoxes[i].Position = Position + new Vector3(Scale.X / 1.5f, 0, 0);
                    inverseBoundingBoxes[i].Scale = new Vector3(Scale.X / 2, Scale.Y, Scale.Z);
                    Min = new Vector3(inverseBoundingBoxes[i].Position.X - inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y - inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z - inverseBoundingBoxes[i].Scale.Z / 2);
                    Max = new Vector3(inverseBoundingBoxes[i].Position.X + inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y + inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z + inverseBoundingBoxes[i].Scale.Z / 2);
                    inverseBoundingBoxes[i].boundingBox = new BoundingBox(Min, Max);
                    inverseBoundingBoxes[i].PositionToStop = inverseBoundingBoxes[i].Position.X - inverseBoundingBoxes[i].Scale.X / 2;

                    //backward
                    i = 2;
                    inverseBoundingBoxes[i] = new InverseBoundingBox();
                    inverseBoundingBoxes[i].collisionDirection = CollisionDirection.Backward;
                    // Mirror of the +Z box on -Z. Its stop plane is its larger Z face, -2.5 in the
                    // example.
                    inverseBoundingBoxes[i].Position = Position - new Vector3(0, 0, Scale.Z / 1.5f);
                    inverseBoundingBoxes[i].Scale = new Vector3(Scale.X * 0.8f, Scale.Y, Scale.Z / 2);
                    Min = new Vector3(inverseBoundingBoxes[i].Position.X - inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y - inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z - inverseBoundingBoxes[i].Scale.Z / 2);
                    Max = new Vector3(inverseBoundingBoxes[i].Position.X + inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y + inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z + inverseBoundingBoxes[i].Scale.Z / 2);
                    inverseBoundingBoxes[i].boundingBox = new BoundingBox(Min, Max);
                    inverseBoundingBoxes[i].PositionToStop = inverseBoundingBoxes[i].Position.Z + inverseBoundingBoxes[i].Scale.Z / 2;

                    //right
                    i = 3;
                    inverseBoundingBoxes[i] = new InverseBoundingBox();
                    inverseBoundingBoxes[i].collisionDirection = CollisionDirection.Right;
                    // Mirror of the Left box on -X. Its stop plane is its larger X face, -4.17 in
                    // the example.
                    inverseBoundingBoxes[i].Position = Position - new Vector3(Scale.X / 1.5f, 0, 0);
                    inverseBoundingBoxes[i].Scale = new Vector3(Scale.X / 2, Scale.Y, Scale.Z);
                    Min = new Vector3(inverseBoundingBoxes[i].Position.X - inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y - inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z - inverseBoundingBoxes[i].Scale.Z / 2);
                    Max = new Vector3(inverseBoundingBoxes[i].Position.X + inverseBoundingBoxes[i].Scale.X / 2, inverseBoundingBoxes[i].Position.Y + inverseBoundingBoxes[i].Scale.Y / 2, inverseBoundingBoxes[i].Position.Z + inverseBoundingBoxes[i].Scale.Z / 2);
                    inverseBoundingBoxes[i].boundingBox = new BoundingBox(Min, Max);
                    inverseBoundingBoxes[i].PositionToStop = inverseBoundingBoxes[i].Position.X + inverseBoundingBoxes[i].Scale.X / 2;
                }
            }
        }
        /// <summary>
        /// Shared static list that AddColisionObject appends to; UpdateCamera and
        /// DrawCollisionObjects read it in insertion order.
        /// </summary>
        public static List<CollisionObject> collisionObjects = new List<CollisionObject>();

        /// <summary>
        /// Converts the tables to zero-based indices and builds BBTriListIndex. It must run once,
        /// since each call subtracts one again.
        /// </summary>
        public static void Init()
        {
            BBTriListIndex = new short[BoundingBoxTriList.Length * 3];
            for (int i = 0; i < BoundingBoxTriList.Length; i++)
            {
                BoundingBoxTriList[i].X--;
                BoundingBoxTriList[i].Y--;
                BoundingBoxTriList[i].Z--;
                // For example, (1,2,3) becomes (0,1,2) and lands in BBTriListIndex[0] to [2].
                BBTriListIndex[i * 3] = (short)BoundingBoxTriList[i].X;
                BBTriListIndex[i * 3 + 1] = (short)BoundingBoxTriList[i].Y;
                BBTriListIndex[i * 3 + 2] = (short)BoundingBoxTriList[i].Z;
            }
            for (int i = 0; i < BoundingBoxQuadList.Length; i++)
            {
                BoundingBoxQuadList[i].X--;
                BoundingBoxQuadList[i].Y--;
                BoundingBoxQuadList[i].Z--;
                BoundingBoxQuadList[i].W--;
            }
        }

        /// <summary>
        /// Builds the obstacle's boxes at once through the two-argument constructor, then appends
        /// it. Duplicates are kept, so the same box added twice is tested twice.
        /// </summary>
        public static void AddColisionObject(Vector3 position, Vector3 scale)
        {
            CollisionObject cobj = new CollisionObject(position, scale);
            collisionObjects.Add(cobj);
        }

        /// <summary>
        /// Clamps curPosition in place against every side box of every obstacle, in list order.
        /// Only the coordinate on a touched box's axis changes, and Y is never changed.
        /// </summary>
        public static void UpdateCamera(ref Vector3 curPosition, Vector3 prevPosition)
        {
            BoundingSphere bSphere = new BoundingSphere(curPosition, 1);
            foreach (CollisionObject cObj in collisionObjects)
            {
                foreach (InverseBoundingBox invBox in cObj.inverseBoundingBoxes)
                {
                    // Only side boxes the sphere touches take part; the obstacle's own boundingBox
                    // is not tested. In the example, a camera at x 0, y 0, z 2 reaches the +Z box
                    // (z 2.5 to 5.5), and because 2 lies below 2.5 it is set to 2.5.
                    if (bSphere.Intersects(invBox.boundingBox))
                    {
                        switch (invBox.collisionDirection)
                        {
                            case CollisionDirection.Forward:
                                // A Z below the stop plane means the point has moved inward past
                                // it, so it is pulled back to the plane. Points with Z above the
                                // plane are left alone.
                                if (curPosition.Z < invBox.PositionToStop)
                                {
                                    curPosition.Z = invBox.PositionToStop;
                                    // The sphere is rebuilt after each clamp so that later boxes
                                    // in the loop test the corrected position.
                                    bSphere = new BoundingSphere(curPosition, bSphere.Radius);
                                }
                                break;
                            case CollisionDirection.Left:
                                // The Left box guards +X, so an X below its stop plane is raised
                                // to it.
                                if (curPosition.X < invBox.PositionToStop)
                                {
                                    curPosition.X = invBox.PositionToStop;
                                    bSphere = new BoundingSphere(curPosition, bSphere.Radius);
                                }
                                break;
                            case CollisionDirection.Backward:
                                // The -Z box guards the back, so a Z above its stop plane is
                                // lowered to it.
                                if (curPosition.Z > invBox.PositionToStop)
                                {
                                    curPosition.Z = invBox.PositionToStop;
                                    bSphere = new BoundingSphere(curPosition, bSphere.Radius);
                                }
                                break;
                            case CollisionDirection.Right:
                                // The Right box guards -X, so an X above its stop plane is lowered
                                // to it.
                                if (curPosition.X > invBox.PositionToStop)
                                {
                                    curPosition.X = invBox.PositionToStop;
                                    bSphere = new BoundingSphere(curPosition, bSphere.Radius);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests a 2D circle against an axis-aligned rectangle. On overlap it reports the unit
        /// direction from the box toward the circle and how far the circle must move along it to
        /// clear. The centre is classed into one of nine regions: corners use the nearest corner,
        /// edges use one axis, and a centre inside the box is pushed out through the nearest edge.
        /// Touching counts as a hit because the tests use &lt;=, and circlePos is not modified.
        /// </summary>
        static bool IntersectAABBCircle(Vector2 boxMin, Vector2 boxMax, ref Vector2 circlePos, float circleRadius, out Vector2 collideDir, out float collideAmt)
        {
            // Squared distance from the centre to the box, summed per axis so the hit test needs
            // no square root.
            float distanceSquared = 0f;
            float dx, dy;

            // AABB-circle distance algorithm.
            if (circlePos.X < boxMin.X)
            {
                dx = boxMin.X - circlePos.X;
                distanceSquared += dx * dx;

                if (circlePos.Y < boxMin.Y) // top-left corner
                {
                    dy = boxMin.Y - circlePos.Y;
                    distanceSquared += dy * dy;

                    if (distanceSquared <= circleRadius * circleRadius)
                    {
                        // Direction from the corner to the centre. For a box corner at (0,0),
                        // centre (-3,-4) and radius 6, the distance is 5, so collideAmt is 1 and
                        // collideDir normalises to (-0.6,-0.8).
                        collideDir = circlePos - boxMin;
                        collideAmt = circleRadius - collideDir.Length();

                        if (collideDir == Vector2.Zero)
                            collideDir = new Vector2(-1f, -1f);

                        collideDir.Normalize();

                        return true;
                    }
                }
                else if (circlePos.Y > boxMax.Y) // bottom-left corner
                {
                    dy = circlePos.Y - boxMax.Y;
                    distanceSquared += dy * dy;

                    if (distanceSquared <= circleRadius * circleRadius)
                    {
                        collideDir = circlePos - new Vector2(boxMin.X,boxMax.Y);
                        collideAmt = circleRadius - collideDir.Length();

                        if (collideDir == Vector2.Zero)
                            collideDir = new Vector2(-1f, 1f);

                        collideDir.Normalize();

                        return true;
                    }
                }
                else // left side
                {
                    // Only X lies outside the box, so the distance is dx and the push is straight
                    // along -X by radius minus dx.
                    if (distanceSquared <= circleRadius * circleRadius)
                    {
                        collideDir = -Vector2.UnitX;
                        collideAmt = circleRadius - dx;

                        return true;
                    }
                }
            }
            else if (circlePos.X > boxMax.X)
            {
                dx = circlePos.X - boxMax.X;
                distanceSquared += dx * dx;

                if (circlePos.Y < boxMin.Y) // top-right corner
                {
                    dy = boxMin.Y - circlePos.Y;
                    distanceSquared += dy * dy;

                    if (distanceSquared <= circleRadius * circleRadius)
                    {
                        collideDir = circlePos - new Vector2(boxMax.X, boxMin.Y);
                        collideAmt = circleRadius - collideDir.Length();

                        if (collideDir == Vector2.Zero)
                            collideDir = new Vector2(1f, -1f);

                        collideDir.Normalize();

                        return true;
                    }
                }
                else if (circlePos.Y > boxMax.Y) // bottom-right corner
                {
                    dy = circlePos.Y - boxMax.Y;
                    distanceSquared += dy * dy;

                    if (distanceSquared <= circleRadius * circleRadius)
                    {
                        collideDir = circlePos - boxMax;
                        collideAmt = circleRadius - collideDir.Length();

                        if (collideDir == Vector2.Zero)
                            collideDir = new Vector2(1f, 1f);

                        collideDir.Normalize();

                        return true;
                    }
                }
                else // right side
                {
                    if (distanceSquared <= circleRadius * circleRadius)
                    {
                        collideDir = Vector2.UnitX;
                        collideAmt = circleRadius - dx;

                        return true;
                    }
                }
            }
            else if (circlePos.Y < boxMin.Y) // top
            {
                // The centre lies within the X span and below boxMin.Y, so only the Y gap counts.
                dy = boxMin.Y - circlePos.Y;
                distanceSquared += dy * dy;

                if (distanceSquared <= circleRadius * circleRadius)
                {
                    collideDir = -Vector2.UnitY;
                    collideAmt = circleRadius - dy;

                    return true;
                }
            }
            else if (circlePos.Y > boxMax.Y) // bottom
            {
                dy = circlePos.Y - boxMax.Y;
                distanceSquared += dy * dy;

                if (distanceSquared <= circleRadius * circleRadius)
                {
                    collideDir = Vector2.UnitY;
                    collideAmt = circleRadius - dy;

                    return true;
                }
            }
            else // inside
            {
                // Inside the box: on each axis, pick the nearer edge and its outward sign, then
                // use the axis with the smaller gap. For box (0,0)-(10,10), centre (2,5) and
                // radius 1, dx is 2 with dirX -1 and dy is 5, giving collideDir (-1,0) and
                // collideAmt 3, which moves the whole circle past the left edge.
                Vector2 boxCenter = boxMin + ((boxMax - boxMin) / 2);

                float dirX = 1f;
                float dirY = 1f;

                if (circlePos.X < boxCenter.X)
                {
                    dx = circlePos.X - boxMin.X;
                    dirX = -1f;
                }
                else
                    dx = boxMax.X - circlePos.X;

                if (circlePos.Y < boxCenter.Y)
                {
                    dy = circlePos.Y - boxMin.Y;
                    dirY = -1f;
                }
                else
                    dy = boxMax.Y - circlePos.Y;

                // When the two gaps are equal, the Y axis is chosen.
                if (dx < dy)
                {
                    collideDir = dirX * Vector2.UnitX;
                    collideAmt = dx + circleRadius;
                }
                else
                {
                    collideDir = dirY * Vector2.UnitY;
                    collideAmt = dy + circleRadius;
                }

                return true;
            }

            // Out parameters must be assigned on every path, so a miss returns UnitX and 0
            // alongside false.
            collideDir = Vector2.UnitX;
            collideAmt = 0f;
            return false;
        }

        /// <summary>
        /// Side box data. As a value type, foreach loops over inverseBoundingBoxes work on copies
        /// and cannot change the stored boxes.
        /// </summary>
        public struct InverseBoundingBox
        {
            public Vector3 Position;
            public Vector3 Scale;
            public CollisionDirection collisionDirection;
            public BoundingBox boundingBox;
            /// <summary>
            /// The coordinate on the box's own axis (Z for Forward and Backward, X for Left and
            /// Right) that UpdateCamera clamps to.
            /// </summary>
            public float PositionToStop;
        }

        private struct Vector6
        {
            public Vector3 Position;
            public Vector3 Direction;
            public bool selected;
        }

        /// <summary>
        /// Draws each obstacle's own box in red and its four side boxes in blue. Every listed
        /// object needs its inverseBoundingBoxes built by Init first.
        /// </summary>
        public static void DrawCollisionObjects(GraphicsDevice gd, Matrix view, Matrix projection)
        {
            foreach (CollisionObject cObj in collisionObjects)
            {
                Collision.BoundingBoxRenderer.Render(cObj.boundingBox, gd, view, projection, Color.Red);
                foreach (Collision.InverseBoundingBox invBoundBox in cObj.inverseBoundingBoxes)
                    Collision.BoundingBoxRenderer.Render(invBoundBox.boundingBox, gd, view, projection, Color.Blue);
            }
        }


        /// <summary>
        /// This class renders a BoundingBox as a wireframe. 
        /// </summary>
        static public class BoundingBoxRenderer
        {

            /// <summary>
            /// Shared scratch vertex array, refilled from the box corners on every Render call
            /// before drawing.
            /// </summary>
            static VertexPositionColor[] verts = new VertexPositionColor[8];
            /// <summary>
            /// 24 indices forming 12 line pairs. These are the edges among the first four
            /// GetCorners corners, four edges joining them to the last four, and the edges among
            /// the last four.
            /// </summary>
            static int[] indices = new int[]		// indices needed to render a cube with LineList
            {
                0, 1, 1, 2, 2, 3, 3, 0,
                0, 4, 1, 5, 2, 6, 3, 7,
                4, 5, 5, 6, 6, 7, 7, 4
            };

            /// <summary>
            /// Creates one BasicEffect on the first call and keeps it for later calls, so it stays
            /// bound to the first graphicsDevice passed in. World is never set, so box corners are
            /// drawn as world coordinates under the given view and projection.
            /// </summary>
            public static void Render(BoundingBox box, GraphicsDevice graphicsDevice, Matrix view, Matrix projection, Color color)
            {
                if (effect == null)
                {
                    effect = new BasicEffect(graphicsDevice);
                    effect.VertexColorEnabled = true;
                    effect.LightingEnabled = false;
                }

                Vector3[] corners = box.GetCorners();
                for (int i = 0; i < 8; i++)
                {
                    verts[i].Position = corners[i];
                    verts[i].Color = color;
                }

                effect.View = view;
                effect.Projection = projection;

                foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    // indices.Length / 2 gives 12 lines from the 24 indices over vertices 0 to 7.
                    graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.LineList, verts, 0, 8, indices, 0, indices.Length / 2);
                }
            }

            /// <summary>
            /// Null until the first Render call creates it.
            /// </summary>
            static BasicEffect effect;
        }


    }
}
