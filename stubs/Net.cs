// Stand-in for the Xbox 360 networking (XNA 3.1 Microsoft.Xna.Framework.Net): packets, and a
// session that lives in this process only. There are no other consoles: its gamers are the
// signed-in local ones, and what one of them sends, the other local gamers receive.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
        Ranked,
    }

    public enum NetworkSessionState
    {
        Creating,
        Lobby,
        Playing,
        Ended,
    }

    public enum NetworkSessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
        RemovedByHost,
        Disconnected,
    }

    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionNotJoinable,
        SessionFull,
    }

    [Flags]
    public enum SendDataOptions
    {
        None = 0,
        Reliable = 1,
        InOrder = 2,
        ReliableInOrder = 3,
    }

    public class NetworkException : Exception
    {
    }

    public class NetworkNotAvailableException : NetworkException
    {
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinError JoinError { get; private set; }
    }

    /// <summary>
    /// Writes a packet with BinaryWriter's encoding; SendData empties it.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }
    }

    /// <summary>
    /// Reads the packet that ReceiveData put in it.
    /// </summary>
    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }

        public int Length { get { return (int)BaseStream.Length; } }

        public int Position
        {
            get { return (int)BaseStream.Position; }
            set { BaseStream.Position = value; }
        }

        public Vector2 ReadVector2()
        {
            float x = ReadSingle();
            return new Vector2(x, ReadSingle());
        }

        internal void Fill(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }

    public class NetworkGamer : Gamer
    {
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        /// <summary>
        /// Always zero in this stub, unlike XNA, which reports the measured round trip to that
        /// gamer.
        /// </summary>
        public TimeSpan RoundtripTime { get { return TimeSpan.Zero; } }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        NetworkSession session;
        Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, SignedInGamer signedInGamer)
        {
            this.session = session;
            SignedInGamer = signedInGamer;
            Gamertag = signedInGamer.Gamertag;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>
        /// Queues the packet for the other gamers of the session (delivered by Update) and empties
        /// the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // The options argument is ignored here: every packet arrives, in order, at the next
            // Update, whereas XNA may drop or reorder packets sent without Reliable or InOrder.
            session.Send(this, ((MemoryStream)data.BaseStream).ToArray());
            data.BaseStream.SetLength(0);
        }

        /// <summary>
        /// Fills the reader with the oldest packet; returns its size in bytes.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }

        internal void Deliver(NetworkGamer sender, byte[] data)
        {
            inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndReason EndReason { get; private set; }
    }

    public class NetworkSessionProperties
    {
        int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    public class AvailableNetworkSession
    {
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection()
            : base(new List<AvailableNetworkSession>())
        {
        }

        public void Dispose()
        {
        }
    }

    public class NetworkSession : IDisposable
    {
        GamerCollection<LocalNetworkGamer> localGamers = new GamerCollection<LocalNetworkGamer>();
        GamerCollection<NetworkGamer> remoteGamers = new GamerCollection<NetworkGamer>();
        GamerCollection<NetworkGamer> allGamers = new GamerCollection<NetworkGamer>();
        NetworkSessionProperties sessionProperties = new NetworkSessionProperties();
        List<NetworkGamer> joined = new List<NetworkGamer>();
        List<KeyValuePair<LocalNetworkGamer, byte[]>> outbox = new List<KeyValuePair<LocalNetworkGamer, byte[]>>();

        /// <summary>
        /// Hosts a session in this process whose gamers are the signed-in local ones (at most
        /// maxLocalGamers). GamerJoined is raised for them by the first Update.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            NetworkSession session = new NetworkSession();
            session.SessionType = sessionType;
            session.MaxGamers = maxGamers;
            foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
            {
                if (session.localGamers.Count == maxLocalGamers)
                    break;
                LocalNetworkGamer gamer = new LocalNetworkGamer(session, signedInGamer);
                session.localGamers.Add(gamer);
                session.allGamers.Add(gamer);
                session.joined.Add(gamer);
            }
            session.SessionState = NetworkSessionState.Lobby;
            return session;
        }

        /// <summary>
        /// There are no other consoles, so nothing is ever found.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType,
            int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            // In XNA, Find searches the network for sessions matching the type and properties;
            // here every argument goes unused.
            return new AvailableNetworkSessionCollection();
        }

        public NetworkSessionType SessionType { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public int MaxGamers { get; private set; }
        /// <summary>
        /// Always true in this stub; in XNA only the machine that created the session is host, and
        /// machines that joined it read false.
        /// </summary>
        public bool IsHost { get { return true; } }
        public bool IsDisposed { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get { return localGamers; } }
        public GamerCollection<NetworkGamer> RemoteGamers { get { return remoteGamers; } }
        public GamerCollection<NetworkGamer> AllGamers { get { return allGamers; } }
        public NetworkSessionProperties SessionProperties { get { return sessionProperties; } }
        /// <summary>
        /// The stub only stores SimulatedLatency and SimulatedPacketLoss; no packet is delayed or
        /// dropped here, unlike XNA, which applies both to the traffic it sends.
        /// </summary>
        public TimeSpan SimulatedLatency { get; set; }
        public float SimulatedPacketLoss { get; set; }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        /// <summary>
        /// Nothing ends a session that has no other consoles, so this is never raised.
        /// </summary>
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded
        {
            add { }
            remove { }
        }

        public void EndGame()
        {
            SessionState = NetworkSessionState.Lobby;
        }

        /// <summary>
        /// Raises GamerJoined for new gamers and delivers the data sent since the last Update.
        /// </summary>
        public void Update()
        {
            List<NetworkGamer> newGamers = joined;
            joined = new List<NetworkGamer>();
            foreach (NetworkGamer gamer in newGamers)
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs(gamer));

            List<KeyValuePair<LocalNetworkGamer, byte[]>> packets = outbox;
            outbox = new List<KeyValuePair<LocalNetworkGamer, byte[]>>();
            foreach (KeyValuePair<LocalNetworkGamer, byte[]> packet in packets)
                foreach (LocalNetworkGamer gamer in localGamers)
                    if (gamer != packet.Key)
                        gamer.Deliver(packet.Key, packet.Value);
        }

        internal void Send(LocalNetworkGamer sender, byte[] data)
        {
            outbox.Add(new KeyValuePair<LocalNetworkGamer, byte[]>(sender, data));
        }

        public void Dispose()
        {
            IsDisposed = true;
            SessionState = NetworkSessionState.Ended;
        }
    }
}
