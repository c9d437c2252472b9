// Part of a small replacement for Lidgren.Network (the real library is not served by the package registries here).

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace Lidgren.Network
{
    /// <summary>A UDP peer: discovery, connections, and reliable or unreliable messages.</summary>
    public class NetPeer
    {
        private enum PacketType : byte
        {
            DiscoveryRequest, DiscoveryResponse, Connect, ConnectResponse,
            ConnectionEstablished, Data, Ack, Heartbeat, Disconnect,
        }

        private const double ConnectResendInterval = 0.5;
        private const double ReliableResendInterval = 0.2;
        private const double HeartbeatInterval = 1.0;

        private readonly object sync = new object();
        private readonly Dictionary<IPEndPoint, NetConnection> connections = new Dictionary<IPEndPoint, NetConnection>();
        private readonly ConcurrentQueue<NetIncomingMessage> incoming = new ConcurrentQueue<NetIncomingMessage>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private Socket socket;
        private Thread thread;
        private volatile bool running;

        /// <summary>Creates a peer; call Start to open its socket.</summary>
        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config ?? throw new ArgumentNullException(nameof(config));
            long id = 0;
            while (id == 0)
                id = BitConverter.ToInt64(RandomNumberGenerator.GetBytes(8), 0);
            UniqueIdentifier = id;
        }

        /// <summary>The configuration this peer was made with.</summary>
        public NetPeerConfiguration Configuration { get; }

        /// <summary>A random identifier for this peer.</summary>
        public long UniqueIdentifier { get; }

        /// <summary>The number of Connected connections.</summary>
        public int ConnectionsCount
        {
            get { lock (sync) return connections.Values.Count(c => c.Status == NetConnectionStatus.Connected); }
        }

        /// <summary>A copy of the list of Connected connections.</summary>
        public List<NetConnection> Connections
        {
            get { lock (sync) return connections.Values.Where(c => c.Status == NetConnectionStatus.Connected).ToList(); }
        }

        private double Now => clock.Elapsed.TotalSeconds;

        /// <summary>Binds the UDP socket and starts the network thread.</summary>
        public void Start()
        {
            lock (sync)
            {
                if (running)
                    return;
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.EnableBroadcast = true;
                socket.ReceiveTimeout = 50;
                socket.Bind(new IPEndPoint(IPAddress.Any, Configuration.Port));
                running = true;
                thread = new Thread(Run) { IsBackground = true, Name = "Lidgren.Network " + Configuration.AppIdentifier };
                thread.Start();
            }
        }

        /// <summary>Disconnects every connection, closes the socket and stops the thread.</summary>
        public void Shutdown(string bye)
        {
            Thread worker;
            lock (sync)
            {
                foreach (NetConnection conn in connections.Values.ToList())
                {
                    byte[] packet = Packet(PacketType.Disconnect, w => w.Write(bye ?? string.Empty));
                    SendRaw(packet, conn.RemoteEndPoint);
                    SendRaw(packet, conn.RemoteEndPoint);
                    Drop(conn, bye);
                }
                running = false;
                worker = thread;
                thread = null;
            }
            // Shutdown blocks here until the network thread has stopped. Lidgren's Shutdown
            // returns at once and finishes shutting down on its network thread.
            if (worker != null && worker != Thread.CurrentThread)
                worker.Join();
            lock (sync)
            {
                socket?.Close();
                socket = null;
            }
        }

        /// <summary>Broadcasts a discovery request to the given port.</summary>
        public void DiscoverLocalPeers(int serverPort)
        {
            lock (sync)
                SendRaw(Packet(PacketType.DiscoveryRequest, null), new IPEndPoint(Configuration.BroadcastAddress, serverPort));
        }

        /// <summary>Answers a discovery request.</summary>
        public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient)
        {
            byte[] payload = msg.Data;
            lock (sync)
                SendRaw(Packet(PacketType.DiscoveryResponse, w => WriteBytes(w, payload)), recipient);
        }

        /// <summary>Starts connecting to a remote peer, sending the hail with the request.</summary>
        public NetConnection Connect(string host, int remotePort, NetOutgoingMessage hailMessage)
        {
            if (!IPAddress.TryParse(host, out IPAddress address))
                address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            IPEndPoint remote = new IPEndPoint(address, remotePort);
            lock (sync)
            {
                if (!running)
                    throw new InvalidOperationException("Must call Start() first");
                if (connections.TryGetValue(remote, out NetConnection existing))
                    return existing;
                NetConnection conn = new NetConnection(remote, Now)
                {
                    Status = NetConnectionStatus.InitiatedConnect,
                    Hail = hailMessage?.Data ?? new byte[0],
                };
                connections[remote] = conn;
                SendConnect(conn);
                return conn;
            }
        }

        /// <summary>Creates an empty message.</summary>
        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        /// <summary>Creates a message holding the given string.</summary>
        public NetOutgoingMessage CreateMessage(string content)
        {
            NetOutgoingMessage msg = new NetOutgoingMessage();
            msg.Write(content);
            return msg;
        }

        /// <summary>Returns the next received message, or null if there is none.</summary>
        public NetIncomingMessage ReadMessage()
        {
            return incoming.TryDequeue(out NetIncomingMessage msg) ? msg : null;
        }

        /// <summary>Gives a read message back; nothing to do here.</summary>
        public void Recycle(NetIncomingMessage msg)
        {
        }

        /// <summary>Sends a message to one connection.</summary>
        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method)
        {
            if (recipient == null)
                return;
            byte[] payload = msg.Data;
            lock (sync)
            {
                if (!running || recipient.Status != NetConnectionStatus.Connected)
                    return;
                if (method == NetDeliveryMethod.Unreliable)
                {
                    SendRaw(Packet(PacketType.Data, w => { w.Write((byte)method); WriteBytes(w, payload); }), recipient.RemoteEndPoint);
                    return;
                }
                // Every method other than Unreliable is treated here as reliable and ordered: it
                // gets a sequence number, is resent until acked and is released in order. Lidgren
                // differs: UnreliableSequenced drops late messages without resending, and
                // ReliableUnordered delivers without waiting for order.
                int sequence = recipient.NextSendSequence++;
                byte[] packet = Packet(PacketType.Data, w => { w.Write((byte)method); w.Write(sequence); WriteBytes(w, payload); });
                recipient.Unacked[sequence] = packet;
                recipient.UnackedSentAt[sequence] = Now;
                SendRaw(packet, recipient.RemoteEndPoint);
            }
        }

        /// <summary>Sends a message to several connections.</summary>
        public void SendMessage(NetOutgoingMessage msg, IList<NetConnection> recipients, NetDeliveryMethod method, int sequenceChannel)
        {
            // The sequenceChannel argument is ignored, so all reliable traffic to a connection
            // shares one sequence. Lidgren orders each channel on its own.
            foreach (NetConnection recipient in recipients.ToList())
                SendMessage(msg, recipient, method);
        }

        private void Run()
        {
            byte[] buffer = new byte[65536];
            double lastTick = 0;
            while (running)
            {
                try
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int length = socket.ReceiveFrom(buffer, ref from);
                    Receive(buffer, length, (IPEndPoint)from);
                }
                catch (SocketException)
                {
                    // Timeouts, and port-unreachable from a peer that went away.
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (Now - lastTick >= 0.01)
                {
                    lastTick = Now;
                    Tick();
                }
            }
        }

        private void Receive(byte[] buffer, int length, IPEndPoint from)
        {
            using BinaryReader r = new BinaryReader(new MemoryStream(buffer, 0, length, false));
            try
            {
                if (r.ReadString() != Configuration.AppIdentifier)
                    return;
                PacketType type = (PacketType)r.ReadByte();
                lock (sync)
                {
                    if (running)
                        Handle(type, r, from);
                }
            }
            catch (Exception e) when (e is IOException || e is FormatException)
            {
                // A malformed datagram; ignore it.
            }
        }

        private void Handle(PacketType type, BinaryReader r, IPEndPoint from)
        {
            if (type == PacketType.DiscoveryRequest)
            {
                Enqueue(NetIncomingMessageType.DiscoveryRequest, new byte[0], null, from);
                return;
            }
            if (type == PacketType.DiscoveryResponse)
            {
                Enqueue(NetIncomingMessageType.DiscoveryResponse, ReadBytes(r), null, from);
                return;
            }
            connections.TryGetValue(from, out NetConnection conn);
            if (type == PacketType.Connect)
            {
                long remoteId = r.ReadInt64();
                byte[] hail = ReadBytes(r);
                if (conn != null && conn.Status != NetConnectionStatus.InitiatedConnect && conn.RemoteUniqueIdentifier != remoteId)
                {
                    Drop(conn, "Replaced by a new connection");
                    conn = null;
                }
                // Any Connect from an unknown endpoint is accepted at once. Lidgren, when
                // ConnectionApproval messages are enabled, waits for the application to approve
                // and also enforces MaximumConnections.
                if (conn == null)
                {
                    conn = new NetConnection(from, Now)
                    {
                        Status = NetConnectionStatus.RespondedConnect,
                        RemoteUniqueIdentifier = remoteId,
                        RemoteHailMessage = new NetIncomingMessage(NetIncomingMessageType.Data, hail, null, from),
                    };
                    connections[from] = conn;
                    EnqueueStatus(conn, "Remote connecting");
                }
                conn.LastHeard = Now;
                if (conn.Status != NetConnectionStatus.InitiatedConnect)
                    SendRaw(Packet(PacketType.ConnectResponse, w => w.Write(UniqueIdentifier)), from);
                return;
            }
            if (conn == null)
                return;
            conn.LastHeard = Now;
            switch (type)
            {
                case PacketType.ConnectResponse:
                    long id = r.ReadInt64();
                    if (conn.Status == NetConnectionStatus.InitiatedConnect)
                    {
                        conn.RemoteUniqueIdentifier = id;
                        conn.Status = NetConnectionStatus.Connected;
                        EnqueueStatus(conn, "Connected");
                    }
                    SendRaw(Packet(PacketType.ConnectionEstablished, null), from);
                    break;
                case PacketType.ConnectionEstablished:
                case PacketType.Heartbeat:
                    EstablishIfResponded(conn);
                    break;
                case PacketType.Data:
                    EstablishIfResponded(conn);
                    if (conn.Status == NetConnectionStatus.Connected)
                        ReceiveData(conn, r);
                    break;
                case PacketType.Ack:
                    int acked = r.ReadInt32();
                    conn.Unacked.Remove(acked);
                    conn.UnackedSentAt.Remove(acked);
                    break;
                case PacketType.Disconnect:
                    Drop(conn, r.ReadString());
                    break;
            }
        }

        private void ReceiveData(NetConnection conn, BinaryReader r)
        {
            NetDeliveryMethod method = (NetDeliveryMethod)r.ReadByte();
            if (method == NetDeliveryMethod.Unreliable)
            {
                Enqueue(NetIncomingMessageType.Data, ReadBytes(r), conn, conn.RemoteEndPoint);
                return;
            }
            int sequence = r.ReadInt32();
            byte[] payload = ReadBytes(r);
            SendRaw(Packet(PacketType.Ack, w => w.Write(sequence)), conn.RemoteEndPoint);
            if (sequence < conn.NextReceiveSequence)
                return;
            conn.OutOfOrder[sequence] = payload;
            while (conn.OutOfOrder.Remove(conn.NextReceiveSequence, out byte[] next))
            {
                conn.NextReceiveSequence++;
                Enqueue(NetIncomingMessageType.Data, next, conn, conn.RemoteEndPoint);
            }
        }

        private void Tick()
        {
            lock (sync)
            {
                if (!running)
                    return;
                double now = Now;
                foreach (NetConnection conn in connections.Values.ToList())
                {
                    if (conn.Status == NetConnectionStatus.InitiatedConnect)
                    {
                        if (now - conn.StartTime > Configuration.ConnectionTimeout)
                            Drop(conn, "Failed to establish connection - no response from remote host");
                        else if (now - conn.LastConnectSent >= ConnectResendInterval)
                            SendConnect(conn);
                        continue;
                    }
                    if (now - conn.LastHeard > Configuration.ConnectionTimeout)
                    {
                        Drop(conn, "Connection timed out");
                        continue;
                    }
                    if (now - conn.LastHeartbeatSent >= HeartbeatInterval)
                    {
                        conn.LastHeartbeatSent = now;
                        SendRaw(Packet(PacketType.Heartbeat, null), conn.RemoteEndPoint);
                    }
                    foreach (KeyValuePair<int, byte[]> pending in conn.Unacked)
                    {
                        if (now - conn.UnackedSentAt[pending.Key] >= ReliableResendInterval)
                        {
                            conn.UnackedSentAt[pending.Key] = now;
                            SendRaw(pending.Value, conn.RemoteEndPoint);
                        }
                    }
                }
            }
        }

        private void EstablishIfResponded(NetConnection conn)
        {
            if (conn.Status != NetConnectionStatus.RespondedConnect)
                return;
            conn.Status = NetConnectionStatus.Connected;
            EnqueueStatus(conn, "Connected");
        }

        private void SendConnect(NetConnection conn)
        {
            conn.LastConnectSent = Now;
            SendRaw(Packet(PacketType.Connect, w => { w.Write(UniqueIdentifier); WriteBytes(w, conn.Hail); }), conn.RemoteEndPoint);
        }

        private void Drop(NetConnection conn, string reason)
        {
            connections.Remove(conn.RemoteEndPoint);
            if (conn.Status == NetConnectionStatus.Disconnected)
                return;
            conn.Status = NetConnectionStatus.Disconnected;
            conn.Unacked.Clear();
            conn.UnackedSentAt.Clear();
            EnqueueStatus(conn, reason);
        }

        private void EnqueueStatus(NetConnection conn, string reason)
        {
            using MemoryStream stream = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(stream))
            {
                w.Write((byte)conn.Status);
                w.Write(reason ?? string.Empty);
            }
            Enqueue(NetIncomingMessageType.StatusChanged, stream.ToArray(), conn, conn.RemoteEndPoint);
        }

        private void Enqueue(NetIncomingMessageType type, byte[] payload, NetConnection conn, IPEndPoint from)
        {
            if (Configuration.IsMessageTypeEnabled(type))
                incoming.Enqueue(new NetIncomingMessage(type, payload, conn, from));
        }

        private byte[] Packet(PacketType type, Action<BinaryWriter> body)
        {
            using MemoryStream stream = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(stream))
            {
                w.Write(Configuration.AppIdentifier);
                w.Write((byte)type);
                body?.Invoke(w);
            }
            return stream.ToArray();
        }

        private void SendRaw(byte[] packet, IPEndPoint to)
        {
            if (!running || socket == null)
                return;
            try
            {
                socket.SendTo(packet, to);
            }
            catch (SocketException)
            {
                // The remote end is gone; timeouts deal with it.
            }
        }

        private static void WriteBytes(BinaryWriter w, byte[] bytes)
        {
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        private static byte[] ReadBytes(BinaryReader r)
        {
            int length = r.ReadInt32();
            byte[] bytes = r.ReadBytes(length);
            if (bytes.Length != length)
                throw new EndOfStreamException();
            return bytes;
        }
    }
}
