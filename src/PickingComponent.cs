/*
 * Builds a world-space ray from a screen position that is fixed at construction, then tests that
 * ray against a model. The ray comes from unprojecting the position at the nearest and farthest
 * depth. Hits are tested against each mesh's bounding sphere, so a hit means the ray passes within
 * a sphere, not that it touches a triangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace GameFinder
{
    /// <summary>
    /// Component for picking in 3D
    /// </summary>
    public class PickingComponent
    {
        Vector2 Position;
        GraphicsDevice graphicsDevice;

        public PickingComponent(GraphicsDevice gd, Vector2 pos)
        {
            this.Position = pos;
            this.graphicsDevice = gd;
        }

        /// <summary>
        /// Unprojects at depth 0 and 1 with an identity world matrix, so both points and the
        /// normalized direction lie in world space.
        /// </summary>
        public Ray CalculateCursorRay(Matrix projectionMatrix, Matrix viewMatrix)
        {
            Vector3 nearScreenPoint = new Vector3(Position, 0);
            Vector3 farScreenPoint = new Vector3(Position, 1);

            Vector3 nearPoint = graphicsDevice.Viewport.Unproject(nearScreenPoint, projectionMatrix, viewMatrix, Matrix.Identity);
            Vector3 farPoint = graphicsDevice.Viewport.Unproject(farScreenPoint, projectionMatrix, viewMatrix, Matrix.Identity);

            Vector3 direction = farPoint - nearPoint;
            direction.Normalize();

            return new Ray(nearPoint, direction);
        }
        /// <summary>
        /// Stops at the first mesh whose sphere the ray crosses. absoluteBoneTransforms must be
        /// indexed by bone index, and ParentBone.Index picks each mesh's own transform.
        /// </summary>
        public bool RayIntersectsModel(Ray ray, Model model, Matrix worldTransform, Matrix[] absoluteBoneTransforms)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix transform = absoluteBoneTransforms[mesh.ParentBone.Index] * worldTransform;
                BoundingSphere meshSphere = TransformBoundingSphere(mesh.BoundingSphere, transform);

                if (meshSphere.Intersects(ray) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Translation does not affect the radius: it is scaled by the longest of the transform's
        /// axes, whatever the rotation.
        /// </summary>
        BoundingSphere TransformBoundingSphere(BoundingSphere sphere, Matrix transform)
        {
            BoundingSphere transformedSphere;

            // For example, radius 2 with axis lengths 1, 3 and 1 gives 2, 6 and 2, so the new
            // radius is 6.
            Vector3 scale = new Vector3(sphere.Radius, sphere.Radius, sphere.Radius);
            scale *= new Vector3(transform.Right.Length(), transform.Up.Length(), transform.Backward.Length());
            transformedSphere.Radius = Math.Max(scale.X, Math.Max(scale.Y, scale.Z));
            transformedSphere.Center = Vector3.Transform(sphere.Center, transform);

            return transformedSphere;
        }
    }
}
