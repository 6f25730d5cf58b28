/*
 * Drives the shared running game frame by frame to check the store's first-person camera: the left
 * stick walks along the view, and collision keeps the camera out of a bookcase row and short of
 * the front wall. It also checks that the pause menu's Y-axis entry flips the right stick's
 * vertical look. Camera fetches the private camera by reflection after the store's snap, Place
 * pins position and view until no drift remains, and Forward recovers the view direction. Tests
 * release input in finally because later tests reuse the same game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace GameFinder.Tests
{
    public class CameraTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        // The store's camera, once the store has made its one-time snap to eye height.
        static FirstPersonCamera Camera()
        {
            GameDriver.ToStore();
            GameplayScreen store = GameDriver.Store;
            // Polls the private flag once per frame and fails the test after 10 s if the snap
            // never happens.
            GameDriver.RunUntil(() => (bool)typeof(GameplayScreen).GetField("HaveSnappedCam", Any).GetValue(store), 10, "the camera snap");
            return (FirstPersonCamera)typeof(GameplayScreen).GetField("camera", Any).GetValue(store);
        }

        // Puts the camera at position looking at target and lets any speed left from before die out.
        static void Place(FirstPersonCamera camera, Vector3 position, Vector3 target)
        {
            Vector3 last;
            do
            {
                // Position and view are reset every pass; if leftover velocity moved the camera
                // during the frame, Position differs from last and the loop repeats.
                camera.Position = last = position;
                camera.LookAt(target);
                GameDriver.Frame();
            }
            while (camera.Position != last);
        }

        static Vector3 Forward(FirstPersonCamera camera)
        {
            // The inverse of the view matrix is the camera's world transform, whose Forward is the
            // view direction.
            return Matrix.Invert(camera.ViewMatrix).Forward;
        }

        [Fact]
        public void LeftStickWalksAlongTheViewUntilABookcaseOrWallStops()
        {
            FirstPersonCamera camera = Camera();
            // The first row of bookcases; the aisle behind it lies on its +Z side.
            Collision.CollisionObject row = Collision.collisionObjects[0];
            Vector3 start = new Vector3(row.Position.X, 2, row.boundingBox.Max.Z + 4);
            // The (1, 0, -2) offset gives a level view angled toward +X and toward the row, so the
            // walk nears the row and then slides along it.
            Place(camera, start, start + new Vector3(1, 0, -2));
            Vector3 view = Forward(camera);
            try
            {
                VirtualGamePad.SetLeftStick(Vector2.UnitY);
                GameDriver.RunUntil(() => Vector3.Distance(camera.Position, start) > 0.5f, 10, "the camera to walk");
                Vector3 step = Vector3.Normalize(camera.Position - start);
                // Above 0.99 keeps the step within about 8 degrees of the view, as acos 0.99 is
                // about 8.1 degrees.
                Assert.True(Vector3.Dot(step, view) > 0.99f, "walked " + step + " looking " + view);

                // Sliding along the row, it stays out of the bookcases' box.
                GameDriver.RunUntil(() => camera.Position.X > start.X + 3, 10, "the camera to slide along the row");
                Assert.True(camera.Position.Z > row.boundingBox.Max.Z - 1, "walked into the bookcases to " + camera.Position);

                // Toward the front wall, it stops inside the room.
                Vector3 front = Environment.Matrix_Front.Translation;
                start = new Vector3(front.X, 2, front.Z - 6);
                VirtualGamePad.SetLeftStick(Vector2.Zero);
                // Vector3.Backward is +Z, so the camera faces the front wall 6 units ahead.
                Place(camera, start, start + Vector3.Backward);
                VirtualGamePad.SetLeftStick(Vector2.UnitY);
                Vector3 last = start;
                GameDriver.RunUntil(() =>
                {
                    // The last != start check keeps the frames before the walk starts from
                    // counting as a stop.
                    bool stopped = camera.Position == last && last != start;
                    last = camera.Position;
                    return stopped;
                }, 10, "the camera to stop at the wall");
                Assert.InRange(camera.Position.Z, front.Z - 3, front.Z - 1);
            }
            finally
            {
                GameDriver.ReleaseAll();
            }
        }

        [Fact]
        public void PauseMenuYAxisEntryInvertsTheLook()
        {
            FirstPersonCamera camera = Camera();
            try
            {
                Assert.False(SaveData.YaxisInverted);
                Assert.True(LookUpTurnsTo(camera) > 0.1f, "stick up should look up");
                ToggleYAxisInPauseMenu();
                Assert.True(SaveData.YaxisInverted);
                Assert.True(LookUpTurnsTo(camera) < -0.1f, "inverted stick up should look down");
                ToggleYAxisInPauseMenu();
                Assert.False(SaveData.YaxisInverted);
            }
            finally
            {
                GameDriver.ReleaseAll();
                // Turned off even when an assertion fails, since the flag lives on in the shared
                // game.
                SaveData.YaxisInverted = false;
            }
        }

        // Levels the view, holds the right stick up a moment, returns the view's new Y.
        static float LookUpTurnsTo(FirstPersonCamera camera)
        {
            Vector3 eye = camera.Position;
            Place(camera, eye, eye + Vector3.Right);
            VirtualGamePad.SetRightStick(Vector2.UnitY);
            // Waits on the size of Y, not its sign, so a downward tilt when inverted also ends the
            // wait.
            GameDriver.RunUntil(() => Math.Abs(Forward(camera).Y) > 0.2f, 10, "the view to tilt");
            VirtualGamePad.SetRightStick(Vector2.Zero);
            return Forward(camera).Y;
        }

        // Back opens the pause menu; the D-pad goes down to the "Y axis" entry, A toggles it, B closes.
        static void ToggleYAxisInPauseMenu()
        {
            GameDriver.ToStore();
            GameDriver.Tap(Buttons.Back);
            GameDriver.RunUntil(() => GameDriver.Top is PauseMenuScreen && GameDriver.Top.ScreenState == ScreenState.Active, 5, "the pause menu");
            PauseMenuScreen menu = (PauseMenuScreen)GameDriver.Top;
            List<MenuEntry> entries = (List<MenuEntry>)typeof(MenuScreen).GetField("menuEntries", Any).GetValue(menu);
            string before = entries.First(e => e.Text.StartsWith("Y axis")).Text;
            // From the first entry, one DPadDown per index reaches the Y-axis entry; index 0 needs
            // none.
            for (int i = entries.FindIndex(e => e.Text.StartsWith("Y axis")); i > 0; i--)
                GameDriver.Tap(Buttons.DPadDown);
            GameDriver.Tap(Buttons.A);
            Assert.NotEqual(before, entries.First(e => e.Text.StartsWith("Y axis")).Text);
            GameDriver.Tap(Buttons.B);
            // Closed once only the store is left and it is unpaused.
            GameDriver.RunUntil(() => GameDriver.Screens.Length == 1 && !GameDriver.Store.IsPaused, 5, "the pause menu to close");
        }
    }
}
