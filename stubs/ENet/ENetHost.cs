// Stand-in for the ENet library (managed port, namespace EnetCito): own wire format over UDP
// (see Wire.cs). A host owns one non-blocking UDP socket and all its peers; everything happens
// inside ENet.enet_host_service, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace EnetCito
{
    /// <summary>A local UDP endpoint with its peers. Created with an address it accepts
    /// connections (server); created with a null address it only connects out (client).</summary>
    public class ENetHost
    {
        internal const int PingIntervalMs = 500;
        const int MaxDatagramsPerPump = 4096;
        const int MaxPollSliceMs = 5;

        struct PendingEvent
        {
            public ENetEventType type;
            public ENetPeer peer;
            public byte channelID;
            public uint data;
            public ENetPacket packet;
        }

        readonly ENet _owner;
        readonly Socket _socket;
        readonly bool _acceptsConnections;
        readonly int _peerLimit;
        readonly int _channelLimit;
        readonly Dictionary<EndPoint, ENetPeer> _peers = new Dictionary<EndPoint, ENetPeer>();
        readonly Queue<PendingEvent> _events = new Queue<PendingEvent>();
        readonly byte[] _receiveBuffer = new byte[65536];
        readonly List<ENetPeer> _scratch = new List<ENetPeer>();
        bool _destroyed;

        ENetHost(ENet owner, Socket socket, bool acceptsConnections, int peerLimit, int channelLimit)
        {
            _owner = owner;
            _socket = socket;
            _acceptsConnections = acceptsConnections;
            _peerLimit = peerLimit;
            _channelLimit = channelLimit;
        }

        internal bool Destroyed
        {
            get { return _destroyed; }
        }

        internal static ENetHost Create(ENet owner, ENetAddress address, int peerCount, int channelLimit, int connectionType)
        {
            IPAddress bindAddress;
            if (address != null && address.host != null)
            {
                bindAddress = address.host;
            }
            else
            {
                bindAddress = connectionType == 1 ? IPAddress.IPv6Any : IPAddress.Any;
            }

            Socket socket = null;
            try
            {
                socket = new Socket(bindAddress.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                if (bindAddress.Equals(IPAddress.IPv6Any))
                {
                    socket.DualMode = true;
                }
                if (OperatingSystem.IsWindows())
                {
                    // Keep ICMP "port unreachable" from surfacing as errors on later receives.
                    const int SIO_UDP_CONNRESET = unchecked((int)0x9800000C);
                    try { socket.IOControl(SIO_UDP_CONNRESET, new byte[] { 0, 0, 0, 0 }, null); }
                    catch (Exception) { }
                }
                socket.Blocking = false;
                socket.ReceiveBufferSize = Math.Max(socket.ReceiveBufferSize, 256 * 1024);
                socket.Bind(new IPEndPoint(bindAddress, address != null ? address.port : 0));
            }
            catch (Exception e)
            {
                owner.Debug("enet_host_create failed: " + e.Message);
                if (socket != null)
                {
                    socket.Dispose();
                }
                return null;
            }

            int peers = peerCount <= 0 ? 1 : peerCount;
            int channels = channelLimit <= 0 || channelLimit > 255 ? 255 : channelLimit;
            return new ENetHost(owner, socket, address != null, peers, channels);
        }

        internal ENetPeer Connect(ENetAddress address, int channelCount, uint data)
        {
            if (_destroyed || address == null || address.host == null)
            {
                return null;
            }
            IPAddress ip = address.host;
            if (_socket.AddressFamily == AddressFamily.InterNetworkV6 && ip.AddressFamily == AddressFamily.InterNetwork)
            {
                ip = ip.MapToIPv6();
            }
            else if (_socket.AddressFamily == AddressFamily.InterNetwork && ip.AddressFamily == AddressFamily.InterNetworkV6)
            {
                if (!ip.IsIPv4MappedToIPv6)
                {
                    _owner.Debug("enet_host_connect: IPv6 address on an IPv4 host");
                    return null;
                }
                ip = ip.MapToIPv4();
            }
            EndPoint endPoint = new IPEndPoint(ip, address.port);
            // This stub keeps at most one peer per remote address and port, so a second connect to
            // the same endpoint returns null; ENet only needs a free peer slot and allows several
            // peers to one address.
            if (_peers.Count >= _peerLimit || _peers.ContainsKey(endPoint))
            {
                _owner.Debug("enet_host_connect: no free peer for " + endPoint);
                return null;
            }

            uint connectId;
            do
            {
                connectId = (uint)Random.Shared.Next(1, int.MaxValue);
            } while (connectId == 0);

            long now = Clock.NowMs;
            var peer = new ENetPeer(this, endPoint, connectId, Math.Min(Math.Max(channelCount, 1), _channelLimit), now);
            peer.state = ENetPeer.PeerState.Connecting;
            peer.connectData = data;
            _peers.Add(endPoint, peer);

            byte[] payload = new byte[5];
            BinaryPrimitives.WriteUInt32LittleEndian(payload, data);
            payload[4] = (byte)peer.channelCount;
            peer.control = new ENetPeer.Outgoing { command = Command.Connect, payload = payload };
            Transmit(peer, peer.control, now);
            return peer;
        }

        internal int Send(ENetPeer peer, byte channelID, ENetPacket packet)
        {
            if (_destroyed || peer.state != ENetPeer.PeerState.Connected || channelID >= peer.channelCount)
            {
                return -1;
            }
            int length = packet.data == null ? 0 : Math.Min(packet.dataLength, packet.data.Length);
            // Packets longer than Wire.MaxPayload are refused here with -1, whereas ENet splits a
            // large packet into fragments and reassembles it on the other side.
            if (length < 0 || length > Wire.MaxPayload)
            {
                return -1;
            }
            ENetPeer.Channel channel = peer.channels[channelID];
            long now = Clock.NowMs;
            if ((packet.flags & (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE) != 0)
            {
                byte[] payload = new byte[length];
                if (length > 0)
                {
                    Buffer.BlockCopy(packet.data, 0, payload, 0, length);
                }
                var outgoing = new ENetPeer.Outgoing
                {
                    command = Command.Reliable,
                    channel = channelID,
                    sequence = unchecked(++channel.outgoingReliableSequence),
                    payload = payload,
                };
                peer.reliableOut.Add(outgoing);
                Transmit(peer, outgoing, now);
            }
            else if ((packet.flags & (int)ENetPacketFlag.ENET_PACKET_FLAG_UNSEQUENCED) != 0)
            {
                SendDatagram(peer.endPoint, Wire.Build(Command.Unsequenced, channelID, peer.connectId, 0,
                    Clock.WireTime(now), packet.data, 0, length));
            }
            else
            {
                uint sequence = unchecked(++channel.outgoingUnreliableSequence);
                SendDatagram(peer.endPoint, Wire.Build(Command.Unreliable, channelID, peer.connectId, sequence,
                    Clock.WireTime(now), packet.data, 0, length));
            }
            return 0;
        }

        internal void Disconnect(ENetPeer peer, uint data)
        {
            if (_destroyed)
            {
                return;
            }
            long now = Clock.NowMs;
            switch (peer.state)
            {
                // For a connected peer this stub holds the Disconnect command back until every
                // queued reliable packet is acknowledged, as ENet's enet_peer_disconnect_later
                // does; ENet's enet_peer_disconnect instead drops the queued packets and sends the
                // disconnect at once.
                case ENetPeer.PeerState.Connected:
                    // Graceful: the Disconnect command goes out once every queued reliable packet
                    // has been acknowledged (see UpdatePeer).
                    peer.state = ENetPeer.PeerState.Disconnecting;
                    peer.stateStartTime = now;
                    peer.disconnectData = data;
                    UpdatePeer(peer, now);
                    break;
                // A peer that is still connecting stays in Disconnecting here until a
                // DisconnectAck or a timeout, and then a Disconnect event is reported; ENet resets
                // such a peer at once and reports no event.
                case ENetPeer.PeerState.Connecting:
                    peer.state = ENetPeer.PeerState.Disconnecting;
                    peer.stateStartTime = now;
                    peer.disconnectData = data;
                    peer.ClearQueues();
                    SendDisconnectCommand(peer, now);
                    break;
            }
        }

        internal void Reset(ENetPeer peer)
        {
            RemovePeer(peer);
        }

        internal void Destroy()
        {
            if (_destroyed)
            {
                return;
            }
            _destroyed = true;
            foreach (ENetPeer peer in _peers.Values)
            {
                peer.state = ENetPeer.PeerState.Disconnected;
                peer.ClearQueues();
            }
            _peers.Clear();
            _events.Clear();
            _socket.Dispose();
        }

        /// <summary>Returns 1 with an event, 0 when timeoutMs passed without one, -1 on error.</summary>
        internal int Service(ENetEvent ev, int timeoutMs)
        {
            if (_destroyed)
            {
                return -1;
            }
            long deadline = Clock.NowMs + Math.Max(timeoutMs, 0);
            while (true)
            {
                if (PopEvent(ev))
                {
                    return 1;
                }
                ReceiveDatagrams();
                if (_destroyed)
                {
                    return -1;
                }
                UpdatePeers(Clock.NowMs);
                if (PopEvent(ev))
                {
                    return 1;
                }
                long now = Clock.NowMs;
                if (now >= deadline)
                {
                    return 0;
                }
                int waitMs = (int)Math.Min(deadline - now, MaxPollSliceMs);
                try
                {
                    _socket.Poll(waitMs * 1000, SelectMode.SelectRead);
                }
                catch (Exception e)
                {
                    _owner.Debug("enet_host_service poll failed: " + e.Message);
                    return -1;
                }
            }
        }

        bool PopEvent(ENetEvent ev)
        {
            if (ev == null || _events.Count == 0)
            {
                return false;
            }
            PendingEvent pending = _events.Dequeue();
            ev.type = pending.type;
            ev.peer = pending.peer;
            ev.channelID = pending.channelID;
            ev.data = pending.data;
            ev.packet = pending.packet;
            return true;
        }

        void QueueEvent(ENetEventType type, ENetPeer peer, byte channelID, uint data, ENetPacket packet)
        {
            _events.Enqueue(new PendingEvent { type = type, peer = peer, channelID = channelID, data = data, packet = packet });
        }

        void QueueDisconnect(ENetPeer peer, uint data)
        {
            QueueEvent(ENetEventType.Disconnect, peer, 0, data, null);
            RemovePeer(peer);
        }

        void RemovePeer(ENetPeer peer)
        {
            ENetPeer known;
            if (_peers.TryGetValue(peer.endPoint, out known) && ReferenceEquals(known, peer))
            {
                _peers.Remove(peer.endPoint);
            }
            peer.state = ENetPeer.PeerState.Disconnected;
            peer.ClearQueues();
        }

        #region sending

        void SendDatagram(EndPoint to, byte[] datagram)
        {
            try
            {
                _socket.SendTo(datagram, SocketFlags.None, to);
            }
            catch (SocketException)
            {
                // Treated as a lost datagram; reliable commands are resent.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        void Transmit(ENetPeer peer, ENetPeer.Outgoing outgoing, long now)
        {
            bool resend = outgoing.attempts > 0;
            if (!resend)
            {
                outgoing.firstSent = now;
            }
            peer.CountTransmission(resend);
            outgoing.nextSend = now + peer.RetransmitDelay(outgoing.attempts);
            outgoing.attempts++;
            byte[] payload = outgoing.payload;
            SendDatagram(peer.endPoint, Wire.Build(outgoing.command, outgoing.channel, peer.connectId, outgoing.sequence,
                Clock.WireTime(now), payload, 0, payload == null ? 0 : payload.Length));
        }

        void SendDisconnectCommand(ENetPeer peer, long now)
        {
            byte[] payload = new byte[4];
            BinaryPrimitives.WriteUInt32LittleEndian(payload, peer.disconnectData);
            peer.control = new ENetPeer.Outgoing { command = Command.Disconnect, payload = payload };
            peer.disconnectSent = true;
            Transmit(peer, peer.control, now);
        }

        void Reply(EndPoint to, Command command, byte channel, uint connectId, uint sequence, uint echoedTime, byte[] payload)
        {
            SendDatagram(to, Wire.Build(command, channel, connectId, sequence, echoedTime, payload, 0, payload == null ? 0 : payload.Length));
        }

        #endregion

        #region timers

        void UpdatePeers(long now)
        {
            _scratch.Clear();
            _scratch.AddRange(_peers.Values);
            foreach (ENetPeer peer in _scratch)
            {
                UpdatePeer(peer, now);
            }
            _scratch.Clear();
        }

        void UpdatePeer(ENetPeer peer, long now)
        {
            if (peer.state == ENetPeer.PeerState.Disconnected)
            {
                return;
            }

            long timeout = peer.TimeoutMs();
            bool timedOut = peer.state == ENetPeer.PeerState.Connecting
                ? now - peer.stateStartTime > timeout
                : now - peer.lastReceiveTime > timeout;
            long oldest = peer.OldestUnansweredSendTime();
            if (oldest != long.MaxValue && now - oldest > timeout)
            {
                timedOut = true;
            }
            if (timedOut)
            {
                _owner.Debug("enet: peer " + peer.endPoint + " timed out");
                QueueDisconnect(peer, 0);
                return;
            }

            if (peer.control != null && now >= peer.control.nextSend)
            {
                Transmit(peer, peer.control, now);
            }
            for (int i = 0; i < peer.reliableOut.Count; i++)
            {
                ENetPeer.Outgoing outgoing = peer.reliableOut[i];
                if (now >= outgoing.nextSend)
                {
                    Transmit(peer, outgoing, now);
                }
            }

            if (peer.state == ENetPeer.PeerState.Disconnecting && !peer.disconnectSent && peer.reliableOut.Count == 0)
            {
                SendDisconnectCommand(peer, now);
            }

            if (peer.state == ENetPeer.PeerState.Connected && now - peer.lastPingTime >= PingIntervalMs)
            {
                peer.lastPingTime = now;
                // Pings here are sent once, unacknowledged, and a Pong reply gives the round-trip
                // sample; in ENet a ping is a reliable command that is acknowledged and resent
                // like any other.
                Reply(peer.endPoint, Command.Ping, 0, peer.connectId, 0, Clock.WireTime(now), null);
            }

            peer.UpdatePacketLoss(now);
        }

        #endregion

        #region receiving

        void ReceiveDatagrams()
        {
            for (int count = 0; count < MaxDatagramsPerPump && !_destroyed; count++)
            {
                int length;
                EndPoint from = new IPEndPoint(
                    _socket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                try
                {
                    if (_socket.Available <= 0)
                    {
                        return;
                    }
                    length = _socket.ReceiveFrom(_receiveBuffer, ref from);
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode == SocketError.ConnectionReset || e.SocketErrorCode == SocketError.MessageSize)
                    {
                        continue;
                    }
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                Header header;
                if (Wire.TryParse(_receiveBuffer, length, out header))
                {
                    HandleDatagram(from, header, _receiveBuffer);
                }
            }
        }

        byte[] CopyPayload(Header header, byte[] buffer)
        {
            byte[] payload = new byte[header.payloadLength];
            Buffer.BlockCopy(buffer, header.payloadOffset, payload, 0, header.payloadLength);
            return payload;
        }

        void HandleDatagram(EndPoint from, Header header, byte[] buffer)
        {
            long now = Clock.NowMs;
            ENetPeer peer;
            _peers.TryGetValue(from, out peer);

            if (header.command == Command.Connect)
            {
                HandleConnect(from, peer, header, buffer, now);
                return;
            }

            if (peer == null || peer.connectId != header.connectId)
            {
                // Unknown connection: only answer a Disconnect, so its sender can finish.
                if (header.command == Command.Disconnect && peer == null)
                {
                    Reply(from, Command.DisconnectAck, 0, header.connectId, 0, header.time, null);
                }
                return;
            }

            peer.lastReceiveTime = now;
            switch (header.command)
            {
                case Command.VerifyConnect:
                    if (peer.state == ENetPeer.PeerState.Connecting && peer.control != null && peer.control.command == Command.Connect)
                    {
                        peer.control = null;
                        if (header.payloadLength >= 1)
                        {
                            peer.SetChannelCount(Math.Min(peer.channelCount, Math.Max(1, (int)buffer[header.payloadOffset])));
                        }
                        peer.OnRoundTripSample(RoundTrip(now, header.time));
                        peer.state = ENetPeer.PeerState.Connected;
                        peer.stateStartTime = now;
                        peer.lastPingTime = now;
                        _owner.Debug("enet: connected to " + peer.endPoint);
                        QueueEvent(ENetEventType.Connect, peer, 0, peer.connectData, null);
                    }
                    break;

                case Command.Reliable:
                    if ((peer.state == ENetPeer.PeerState.Connected || peer.state == ENetPeer.PeerState.Disconnecting)
                        && header.channel < peer.channelCount)
                    {
                        Reply(from, Command.Ack, header.channel, peer.connectId, header.sequence, header.time, null);
                        HandleReliable(peer, header, buffer);
                    }
                    break;

                case Command.Unreliable:
                case Command.Unsequenced:
                    if ((peer.state == ENetPeer.PeerState.Connected || peer.state == ENetPeer.PeerState.Disconnecting)
                        && header.channel < peer.channelCount)
                    {
                        HandleUnreliable(peer, header, buffer);
                    }
                    break;

                case Command.Ack:
                    for (int i = 0; i < peer.reliableOut.Count; i++)
                    {
                        ENetPeer.Outgoing outgoing = peer.reliableOut[i];
                        if (outgoing.channel == header.channel && outgoing.sequence == header.sequence)
                        {
                            peer.reliableOut.RemoveAt(i);
                            peer.OnRoundTripSample(RoundTrip(now, header.time));
                            break;
                        }
                    }
                    break;

                case Command.Ping:
                    Reply(from, Command.Pong, 0, peer.connectId, 0, header.time, null);
                    break;

                case Command.Pong:
                    peer.OnRoundTripSample(RoundTrip(now, header.time));
                    break;

                case Command.Disconnect:
                    Reply(from, Command.DisconnectAck, 0, peer.connectId, 0, header.time, null);
                    uint data = header.payloadLength >= 4
                        ? BinaryPrimitives.ReadUInt32LittleEndian(buffer.AsSpan(header.payloadOffset))
                        : 0u;
                    _owner.Debug("enet: " + peer.endPoint + " disconnected");
                    QueueDisconnect(peer, data);
                    break;

                case Command.DisconnectAck:
                    if (peer.state == ENetPeer.PeerState.Disconnecting && peer.disconnectSent)
                    {
                        peer.OnRoundTripSample(RoundTrip(now, header.time));
                        QueueDisconnect(peer, peer.disconnectData);
                    }
                    break;
            }
        }

        static long RoundTrip(long now, uint echoedTime)
        {
            return unchecked(Clock.WireTime(now) - echoedTime);
        }

        void HandleConnect(EndPoint from, ENetPeer peer, Header header, byte[] buffer, long now)
        {
            if (!_acceptsConnections)
            {
                return;
            }
            if (peer != null)
            {
                if (peer.connectId == header.connectId)
                {
                    // Our VerifyConnect was lost and the client asks again.
                    peer.lastReceiveTime = now;
                    if (peer.state == ENetPeer.PeerState.Connected)
                    {
                        Reply(from, Command.VerifyConnect, 0, peer.connectId, 0, header.time, new byte[] { (byte)peer.channelCount });
                    }
                    return;
                }
                // A new connection from the same address and port replaces the old one.
                QueueDisconnect(peer, 0);
            }

            // When the host is full, ENet ignores the connect request and leaves the client to
            // time out; this stub answers with a Disconnect carrying data 0.
            if (_peers.Count >= _peerLimit || header.payloadLength < 5)
            {
                // Refused: tell the client, whose Connecting peer then reports Disconnect.
                Reply(from, Command.Disconnect, 0, header.connectId, 0, header.time, new byte[4]);
                return;
            }

            uint data = BinaryPrimitives.ReadUInt32LittleEndian(buffer.AsSpan(header.payloadOffset));
            int requestedChannels = buffer[header.payloadOffset + 4];
            var newPeer = new ENetPeer(this, from, header.connectId, Math.Min(Math.Max(requestedChannels, 1), _channelLimit), now);
            // The accepting side marks the peer Connected and queues its Connect event as soon as
            // the request arrives; ENet waits until the client acknowledges VerifyConnect before
            // it reports the connection.
            newPeer.state = ENetPeer.PeerState.Connected;
            newPeer.connectData = data;
            _peers.Add(from, newPeer);
            Reply(from, Command.VerifyConnect, 0, newPeer.connectId, 0, header.time, new byte[] { (byte)newPeer.channelCount });
            _owner.Debug("enet: accepted " + from);
            QueueEvent(ENetEventType.Connect, newPeer, 0, data, null);
        }

        void HandleReliable(ENetPeer peer, Header header, byte[] buffer)
        {
            ENetPeer.Channel channel = peer.channels[header.channel];
            uint ahead = unchecked(header.sequence - channel.incomingReliableSequence);
            if (ahead == 0 || ahead > ENetPeer.ReliableWindow)
            {
                return; // duplicate of something already delivered (or far out of range)
            }
            if (ahead > 1)
            {
                if (!channel.pendingReliable.ContainsKey(header.sequence))
                {
                    channel.pendingReliable.Add(header.sequence, CopyPayload(header, buffer));
                }
                return;
            }

            DeliverPacket(peer, header.channel, CopyPayload(header, buffer), (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE);
            channel.incomingReliableSequence = header.sequence;
            byte[] next;
            while (channel.pendingReliable.TryGetValue(unchecked(channel.incomingReliableSequence + 1), out next))
            {
                channel.incomingReliableSequence = unchecked(channel.incomingReliableSequence + 1);
                channel.pendingReliable.Remove(channel.incomingReliableSequence);
                DeliverPacket(peer, header.channel, next, (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE);
            }
        }

        void HandleUnreliable(ENetPeer peer, Header header, byte[] buffer)
        {
            if (header.command == Command.Unreliable)
            {
                ENetPeer.Channel channel = peer.channels[header.channel];
                int ahead = unchecked((int)(header.sequence - channel.incomingUnreliableSequence));
                if (ahead <= 0)
                {
                    return; // older than (or same as) the newest one delivered
                }
                channel.incomingUnreliableSequence = header.sequence;
                DeliverPacket(peer, header.channel, CopyPayload(header, buffer), (int)ENetPacketFlag.ENET_PACKET_FLAG_UNRELIABLE_FRAGMENT);
            }
            else
            {
                DeliverPacket(peer, header.channel, CopyPayload(header, buffer), (int)ENetPacketFlag.ENET_PACKET_FLAG_UNSEQUENCED);
            }
        }

        void DeliverPacket(ENetPeer peer, byte channelID, byte[] payload, int flags)
        {
            var packet = new ENetPacket { data = payload, dataLength = payload.Length, flags = flags };
            QueueEvent(ENetEventType.Receive, peer, channelID, 0, packet);
        }

        #endregion
    }
}
