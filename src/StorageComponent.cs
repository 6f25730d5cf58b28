/*
 * Runs the platform's storage-device selector as a static state machine that any code can query.
 * BeginStorageDeviceSelection clears the previous outcome and opens the selector, or, if the Guide
 * is already showing, marks the opening for later. Update must be called every frame (for example
 * by adding an instance to the game's components). It opens a deferred selector once the Guide
 * closes, polls the asynchronous result, and stores the chosen device or records a cancel. It then
 * raises OnDisconnect or OnCancel once per selection.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameFinder
{
    public class StorageComponent : GameComponent
    {
        // We need to keep track of StorageDevice selection progress
        static bool StorageDeviceRequested = false;
        /// <summary>
        /// Handle from BeginShowStorageDeviceSelector, polled in Update until IsCompleted.
        /// </summary>
        static IAsyncResult result;
        static StorageDevice storageDevice;
        static bool UserCancelledSelection = false;

        // We also need to keep track of when the event has fired so we only fire it once
        static bool HasInitialized = false;
        /// <summary>
        /// Set when the selector could not open because the Guide was visible; Update opens it once
        /// the Guide closes.
        /// </summary>
        static bool WaitingForGuideToClose = false;
        /// <summary>
        /// Latches that make each event fire once; ResetState clears them for the next selection.
        /// </summary>
        static bool HaveFiredOnDisconnect = false;
        static bool HaveFiredOnCancel = false;

        public StorageComponent(Game g)
            : base(g)
        {
        }

        /// <summary>
        /// Both events are raised with a null sender and null arguments.
        /// </summary>
        public static event EventHandler OnDisconnect;
        public static event EventHandler OnCancel;

        /// <summary>
        /// Checks run in priority order: a pending request wins, then a recorded cancel, then the
        /// device's connection state, and IsNull when no device is held.
        /// </summary>
        public static StorageDeviceState GetStorageState()
        {
            if (StorageDeviceRequested)
                return StorageDeviceState.IsRequested;
            else if (UserCancelledSelection)
                return StorageDeviceState.IsCancelled;
            else if (storageDevice != null)
            {
                if (storageDevice.IsConnected)
                    return StorageDeviceState.IsReady;
                else
                    return StorageDeviceState.IsDisconnected;
            }
            else
                return StorageDeviceState.IsNull;
        }

        public static StorageDevice GetStorageDevice()
        {
            return storageDevice;
        }

        public static void BeginStorageDeviceSelection()
        {
            // Reset application state
            ResetState();

            // Set before the selector opens, so GetStorageState reports IsRequested even while it
            // waits for the Guide to close.
            StorageDeviceRequested = true;

            if (!Guide.IsVisible)
                result = Guide.BeginShowStorageDeviceSelector(null, null);
            else
                WaitingForGuideToClose = true;
        }

        /// <summary>
        /// HasInitialized is not cleared here, so once any selection has completed, the event
        /// checks in Update run on every later frame.
        /// </summary>
        private static void ResetState()
        {
            UserCancelledSelection = false;
            StorageDeviceRequested = false;

            result = null;
            storageDevice = null;

            HaveFiredOnCancel = false;
            HaveFiredOnDisconnect = false;

            WaitingForGuideToClose = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // The deferred-open branch and the polling branch are exclusive, so a result opened
            // this frame is polled from the next frame onward.
            if (WaitingForGuideToClose == true)
            {
                if (Guide.IsVisible == false)
                {
                    result = Guide.BeginShowStorageDeviceSelector(null, null);
                    WaitingForGuideToClose = false;
                }
            }
            // Check to see whether the user has selected a device yet
            else if (StorageDeviceRequested == true && result.IsCompleted)
            {
                // No long requesting from the user
                StorageDeviceRequested = false;

                // Get the selected storage device
                storageDevice = Guide.EndShowStorageDeviceSelector(result);

                // Was the user cancelled?
                if (storageDevice == null)
                    UserCancelledSelection = true;
                else
                    UserCancelledSelection = false;

                // The component has now initialized
                HasInitialized = true;
            }

            // Once the device is stored, a connected device raises nothing; a device reported as
            // not connected raises OnDisconnect a single time.
            if (HasInitialized == true)
            {
                if (UserCancelledSelection == false)
                {
                    // Has the user disconnected the StorageDevice?
                    if (GetStorageState() == StorageDeviceState.IsDisconnected && HaveFiredOnDisconnect == false)
                    {
                        if (OnDisconnect != null)
                            OnDisconnect(null, null);

                        HaveFiredOnDisconnect = true;
                    }
                }
                else
                {
                    // A cancelled selection raises OnCancel once, on the same frame the cancel is
                    // recorded, and then stays quiet until the next BeginStorageDeviceSelection.
                    if (HaveFiredOnCancel == false)
                    {
                        if (OnCancel != null)
                            OnCancel(null, null);

                        HaveFiredOnCancel = true;
                    }
                }
            }
        }
    }
}
