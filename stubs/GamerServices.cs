// Stand-in for the Xbox 360 GamerServices (XNA 3.1): the Guide, sign-in and gamer profiles, served
// on this computer. One local profile (the OS user) signs in on request, the game stays a trial
// unless a test turns SimulateTrialMode off, and text goes in and out through the console.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public abstract class Gamer
    {
        static SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return signedInGamers; } }

        public string Gamertag { get; internal set; }
        public object Tag { get; set; }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection()
            : base(new List<T>())
        {
        }

        internal void Add(T gamer)
        {
            Items.Add(gamer);
        }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        /// <summary>
        /// The gamer on this controller, or null when nobody is signed in there.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                    if (gamer.PlayerIndex == index)
                        return gamer;
                return null;
            }
        }
    }

    public class SignedInGamer : Gamer
    {
        GamerPrivileges privileges = new GamerPrivileges();
        GameDefaults gameDefaults = new GameDefaults();

        public PlayerIndex PlayerIndex { get; internal set; }
        public bool IsGuest { get { return false; } }
        public bool IsSignedInToLive { get { return true; } }
        public GamerPrivileges Privileges { get { return privileges; } }
        public GameDefaults GameDefaults { get { return gameDefaults; } }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return true; } }
    }

    public class GameDefaults
    {
        public bool InvertYAxis { get { return false; } }
    }

    public class GamerPrivilegeException : Exception
    {
    }

    public static class Guide
    {
        static volatile bool isVisible;

        /// <summary>
        /// The game is unpaid unless this is set false; only a test's own call may set it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>
        /// True while the keyboard input waits for its line.
        /// </summary>
        public static bool IsVisible { get { return isVisible; } }

        /// <summary>
        /// Nothing can be bought here.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>
        /// Signs the OS user in on controller one, to LIVE, at once.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
            {
                SignedInGamer gamer = new SignedInGamer();
                gamer.Gamertag = System.Environment.UserName;
                gamer.PlayerIndex = PlayerIndex.One;
                Gamer.SignedInGamers.Add(gamer);
            }
        }

        /// <summary>
        /// The message goes to standard output.
        /// </summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Reads one line of standard input on a background thread.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title,
            string description, string defaultText, AsyncCallback callback, object state)
        {
            isVisible = true;
            Task<string> task = Task.Factory.StartNew(s =>
            {
                string line = Console.ReadLine();
                isVisible = false;
                return line;
            }, state, TaskCreationOptions.LongRunning);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        /// <summary>
        /// The line read, or null at the end of input (cancelled).
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }

        /// <summary>
        /// Picks the one storage device, a folder on disk, at once.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            Task<StorageDevice> task = new Task<StorageDevice>(s => new StorageDevice(), state);
            task.RunSynchronously();
            if (callback != null)
                callback(task);
            return task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }
}
