#region File Description
//-----------------------------------------------------------------------------
// SaveData.cs
//
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameFinder
{
    /// <summary>
    /// Holds two player settings as static state and stores them as two booleans in a storage
    /// container. When the device is not ready, Load and Save record themselves as pending, and
    /// Update retries the pending call.
    /// </summary>
    public class SaveData
    {
        #region Information
        /// <summary>
        /// These defaults stay in effect until Load reads the file or, when there is no file,
        /// copies the matching gamer's InvertYAxis.
        /// </summary>
        public static bool YaxisInverted = false;
        public static bool SightEnabled = true;
        #endregion

        #region Save and Load Settings for Storage Service, Microsoft

        /// <summary>
        /// controllingPlayer matters only when no settings file exists. It picks which signed-in
        /// gamer's Y-axis default to copy. With null, YaxisInverted is set to false, and
        /// SightEnabled keeps its current value in both cases.
        /// </summary>
        public static void Load(PlayerIndex? controllingPlayer)
        {
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
            {
                using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer(StorageContainerPath))
                {
                    string filename = System.IO.Path.Combine(container.Path, "settings.dat");
                    if (System.IO.File.Exists(filename))
                    {
                        using (System.IO.FileStream fs = System.IO.File.Open(filename, System.IO.FileMode.Open))
                        {

                            System.IO.BinaryReader br = new System.IO.BinaryReader(fs);

                            // Reads in the same order that Save writes, YaxisInverted first and
                            // then SightEnabled. Changing the order on one side alone would swap
                            // the two values.
                            YaxisInverted = br.ReadBoolean();
                            SightEnabled = br.ReadBoolean();

                            br.Close();
                            fs.Close();
                            container.Dispose();
                        }
                    }
                    else
                    {
                        if (controllingPlayer != null)
                        {
                            if (Gamer.SignedInGamers.Count > 0)
                            {
                                // With no gamer on the controlling index, YaxisInverted keeps its
                                // current value. If several entries matched, the last one would
                                // win.
                                for (int x = 0; x < Gamer.SignedInGamers.Count; x++)
                                {
                                    if (Gamer.SignedInGamers[x].PlayerIndex == (PlayerIndex)controllingPlayer)
                                    {
                                        YaxisInverted = Gamer.SignedInGamers[x].GameDefaults.InvertYAxis;
                                    }
                                }
                            }
                        }
                        else
                        {
                            YaxisInverted = false;
                        }
                    }
                }
                // If reach this point, operation succeeded.
                WaitingForStorage = false;
            }
            else
            {
                // Storage operation cannot be executed now, try again on Update 
                WaitingForStorage = true;
                // Only one pending operation is remembered, so a later deferred Save or Load
                // overwrites this one.
                storageType = WaitingForStorageType.Load;
            }
        }

        public static void Save()
        {
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
            {
                using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer(StorageContainerPath))
                {
                    string filename = System.IO.Path.Combine(container.Path, "settings.dat");

                    // File.Create truncates an existing file, so each save replaces both stored
                    // booleans.
                    using (System.IO.FileStream fs = System.IO.File.Create(filename))
                    {
                        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

                        bw.Write(YaxisInverted);
                        bw.Write(SightEnabled);
                        
                        bw.Close();
                        fs.Close();
                        container.Dispose();
                    }
                }
                // If reach this point, operation succeeded.
                WaitingForStorage = false;
            }
            else
            {
                // Storage operation cannot be executed now, try again on Update 
                WaitingForStorage = true;
                storageType = WaitingForStorageType.Save;
            }
        }

        /// <summary>
        /// Tries to execute the storage operation that could not be
        /// done when it was called, if any.
        /// </summary>
        public static void Update()
        {
            // Does nothing unless an earlier Load or Save was deferred. A successful retry clears
            // WaitingForStorage, and a retry that still finds the device not ready stays pending
            // for the next call.
            if (WaitingForStorage)
            {
                switch (storageType)
                {
                    case WaitingForStorageType.Save:
                        Save();
                    break;

                    case WaitingForStorageType.Load:
                        // Retried loads pass null. If the retry finds no file, YaxisInverted
                        // becomes false instead of a gamer default.
                        Load(null);
                    break;
                }
            }
        }

        #region WaitForStorage

        // Indicates if we are waiting for storage
        public static bool WaitingForStorage = false;

        // Indicates what should happen when storage device is ready
        private enum WaitingForStorageType { Save = 0, Load = 1 };
        /// <summary>
        /// This starts as Save (0), but Update only reads it while WaitingForStorage is true.
        /// Within this class, that flag is set to true only together with this field.
        /// </summary>
        private static WaitingForStorageType storageType;

        #endregion
        #endregion

        #region StorageContainerPath
        // The storage container path to store the settings to
        public static string StorageContainerPath = "Settings";
        #endregion
    }
}
