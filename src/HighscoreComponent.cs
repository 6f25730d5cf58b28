#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace GameFinder
{
    /// <summary>
    /// Keeps one Highscore record per gamer (that gamer's reviews), newest first. The records are
    /// saved as Encode lines in "highscores.txt" of the container named after the game, and shared
    /// with a network session while a gamer is signed in to LIVE. Callers on the loading thread and
    /// the main thread share the list, so every access locks it.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        public static HighscoreComponent Global;
        public static string HostType = "Local";

        public event HighscoresChanged HighscoresChanged;

        const string FileName = "highscores.txt";
        string gameName;
        List<Highscore> highscores = new List<Highscore>();
        StorageDevice loadedFrom;
        bool dirty, send, networkTried;
        NetworkSession session;
        PacketWriter writer = new PacketWriter();
        PacketReader reader = new PacketReader();

        internal HighscoreComponent(Game game, IMessageDisplay messages, string gameName)
            : base(game)
        {
            this.gameName = gameName;
            Global = this;
        }

        /// <summary>
        /// Fills dest from index 0 with the records holding a rating of the game titled filter
        /// (every record when filter is empty) and clears the rest.
        /// </summary>
        public void GetHighscores(Highscore[] dest, string filter)
        {
            GetHighscores(dest, null, filter);
        }

        /// <summary>
        /// The same, limited to the record of the gamer signed in on player.
        /// </summary>
        public void GetHighscores(Highscore[] dest, PlayerIndex player, string filter)
        {
            GetHighscores(dest, player.NameFromPlayer(), filter);
        }

        void GetHighscores(Highscore[] dest, string gamer, string filter)
        {
            int n = 0;
            lock (highscores)
            {
                foreach (Highscore h in highscores)
                {
                    if (n == dest.Length)
                        break;
                    if ((gamer == null || h.Gamer == gamer) && (string.IsNullOrEmpty(filter) ||
                        h.userRatings.Exists(delegate(UserRating r) { return r.gameTitle == filter; })))
                        dest[n++] = h;
                }
            }
            Array.Clear(dest, n, dest.Length - n);
        }

        /// <summary>
        /// Stores the gamer's ratings as their record, stamped with the local time now.
        /// </summary>
        public void SetNewScore(PlayerIndex player, string gamer, List<UserRating> ratings, out DateTime when)
        {
            when = DateTime.Now;
            Highscore h = new Highscore();
            h.When = when;
            h.Gamer = gamer;
            h.IsLocal = true;
            h.userRatings = ratings;
            RemoveDuplicatesFromUserRatings(ref h.userRatings);
            Merge(h);
            send = true;
        }

        /// <summary>
        /// Keeps the newest record of each gamer.
        /// </summary>
        public void RemoveDuplicates()
        {
            HashSet<string> seen = new HashSet<string>();
            lock (highscores)
            {
                highscores.Sort();
                highscores.RemoveAll(delegate(Highscore h) { return !seen.Add(h.Gamer); });
            }
        }

        /// <summary>
        /// Keeps the newest rating of each game, so a new review replaces the earlier one.
        /// </summary>
        public void RemoveDuplicatesFromUserRatings(ref List<UserRating> ratings)
        {
            List<UserRating> kept = new List<UserRating>();
            foreach (UserRating r in ratings)
            {
                int i = kept.FindIndex(delegate(UserRating k) { return k.gameTitle == r.gameTitle; });
                if (i < 0)
                    kept.Add(r);
                else if (r.timeSubmitted >= kept[i].timeSubmitted)
                    kept[i] = r;
            }
            ratings = kept;
        }

        /// <summary>
        /// Puts the record in place of an older one of the same gamer.
        /// </summary>
        void Merge(Highscore h)
        {
            Highscore top;
            lock (highscores)
            {
                int i = highscores.FindIndex(delegate(Highscore o) { return o.Gamer == h.Gamer; });
                if (i >= 0)
                {
                    if (highscores[i].When > h.When)
                        return;
                    highscores.RemoveAt(i);
                }
                highscores.Add(h);
                highscores.Sort();
                dirty = true;
                top = highscores[0];
            }
            if (HighscoresChanged != null)
                HighscoresChanged(this, top);
        }

        public override void Update(GameTime gameTime)
        {
            // Storage: read the file once the device is ready, write it when the records change.
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
            {
                StorageDevice device = StorageComponent.GetStorageDevice();
                if (device != loadedFrom)
                {
                    loadedFrom = device;
                    Load(device);
                }
                if (dirty)
                    Save(device);
            }

            // Network: one session, made once a gamer is signed in to LIVE.
            if (session == null && !networkTried)
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    if (gamer.IsSignedInToLive)
                        networkTried = true;
                if (networkTried)
                    CreateSession();
            }
            if (session != null)
            {
                try
                {
                    UpdateSession();
                }
                catch (NetworkException e)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", HostType, e.Message));
                    session.Dispose();
                    session = null;
                }
            }
            base.Update(gameTime);
        }

        void Load(StorageDevice device)
        {
            using (StorageContainer container = device.OpenContainer(gameName))
            {
                string path = Path.Combine(container.Path, FileName);
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        Highscore h = new Highscore();
                        if (h.Decode(line))
                            Merge(h);
                    }
                }
            }
            // Records made before the device was ready get written too.
            dirty = true;
        }

        void Save(StorageDevice device)
        {
            List<string> lines;
            lock (highscores)
            {
                lines = highscores.ConvertAll(delegate(Highscore h) { return h.Encode(); });
                dirty = false;
            }
            using (StorageContainer container = device.OpenContainer(gameName))
                File.WriteAllLines(Path.Combine(container.Path, FileName), lines);
        }

        void CreateSession()
        {
            try
            {
                session = NetworkSession.Create(NetworkSessionType.PlayerMatch, 1, 8);
                session.GamerJoined += delegate { send = true; };
                HostType = session.IsHost ? "Host" : "Client";
            }
            catch (NetworkException e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", HostType, e.Message));
            }
            catch (GamerPrivilegeException e)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", HostType, e.Message));
            }
        }

        /// <summary>
        /// Sends every record when a gamer joins or a score changes, and merges the records the
        /// other gamers of the session send.
        /// </summary>
        void UpdateSession()
        {
            if (send && session.LocalGamers.Count > 0)
            {
                send = false;
                lock (highscores)
                    foreach (Highscore h in highscores)
                        h.Write(writer);
                session.LocalGamers[0].SendData(writer, SendDataOptions.ReliableInOrder);
            }
            session.Update();
            foreach (LocalNetworkGamer gamer in session.LocalGamers)
            {
                while (gamer.IsDataAvailable)
                {
                    NetworkGamer sender;
                    gamer.ReceiveData(reader, out sender);
                    while (reader.Position < reader.Length)
                    {
                        Highscore h = new Highscore();
                        if (!h.Read(reader))
                            break;
                        h.IsLocal = false;
                        Merge(h);
                    }
                }
            }
        }
    }
}
