// Stand-in for the ENet library (managed port, namespace EnetCito): own wire format over UDP
// (see Wire.cs); per-peer state of that protocol.
using System;
using System.Collections.Generic;
using System.Net;

namespace EnetCito
{
    /// <summary>One end of a connection, as seen from the local host.</summary>
    public class ENetPeer
    {
        internal const int DefaultRoundTripTime = 500;
        internal const int MinRetransmitMs = 30;
        internal const int MaxRetransmitMs = 2000;
        /// <summary>
        /// The packet-loss interval is 1000 ms in this stub, while real ENet measures packet loss
        /// over 10000 ms intervals. Here each UpdatePacketLoss sample covers a tenth of that time,
        /// so packetLoss moves about ten times faster after loss starts or stops.
        /// </summary>
        internal const int LossIntervalMs = 1000;
        internal const uint ReliableWindow = 4096;

        /// <summary>Smoothed round-trip time in ms (500 until the first measurement).</summary>
        public int roundTripTime { get; internal set; } = DefaultRoundTripTime;

        /// <summary>Lowest round-trip time in ms measured on this connection (500 until the first
        /// measurement).</summary>
        public int lowestRoundTripTime { get; internal set; } = DefaultRoundTripTime;

        /// <summary>Share of reliable transmissions that had to be resent, as a fixed-point
        /// fraction where 65536 means all; smoothed over 1 s intervals.</summary>
        public int packetLoss { get; internal set; }

        internal enum PeerState { Connecting, Connected, Disconnecting, Disconnected }

        internal sealed class Channel
        {
            public uint outgoingReliableSequence;
            public uint outgoingUnreliableSequence;
            public uint incomingReliableSequence;   // last delivered
            public uint incomingUnreliableSequence; // last delivered
            public readonly Dictionary<uint, byte[]> pendingReliable = new Dictionary<uint, byte[]>();
        }

        internal sealed class Outgoing
        {
            public Command command;
            public byte channel;
            public uint sequence;
            public byte[] payload;
            public long firstSent;
            public long nextSend;
            public int attempts;
        }

        internal readonly ENetHost host;
        internal readonly EndPoint endPoint;
        internal readonly uint connectId;
        internal PeerState state;
        internal int channelCount;
        internal Channel[] channels;
        internal uint connectData;
        internal uint disconnectData;
        internal bool disconnectSent;

        /// <summary>Connect or Disconnect command waiting for its answer.</summary>
        internal Outgoing control;
        /// <summary>Reliable packets sent and not acknowledged yet, oldest first.</summary>
        internal readonly List<Outgoing> reliableOut = new List<Outgoing>();

        internal long stateStartTime;
        internal long lastReceiveTime;
        internal long lastPingTime;

        internal uint timeoutLimit = 32;
        internal uint timeoutMinimum = 5000;
        internal uint timeoutMaximum = 30000;

        double _smoothedRtt = DefaultRoundTripTime;
        double _rttVariance;
        bool _hasRttSample;
        int _lossSent;
        int _lossLost;
        long _lossIntervalStart;

        internal ENetPeer(ENetHost host, EndPoint endPoint, uint connectId, int channelCount, long now)
        {
            this.host = host;
            this.endPoint = endPoint;
            this.connectId = connectId;
            SetChannelCount(channelCount);
            stateStartTime = now;
            lastReceiveTime = now;
            lastPingTime = now;
            _lossIntervalStart = now;
        }

        internal void SetChannelCount(int count)
        {
            channelCount = Math.Clamp(count, 1, 255);
            channels = new Channel[channelCount];
            for (int i = 0; i < channelCount; i++)
            {
                channels[i] = new Channel();
            }
        }

        internal void OnRoundTripSample(long sampleMs)
        {
            if (sampleMs < 0 || sampleMs > 60000)
            {
                return;
            }
            if (!_hasRttSample)
            {
                _hasRttSample = true;
                _smoothedRtt = sampleMs;
                _rttVariance = sampleMs / 2.0;
                lowestRoundTripTime = (int)sampleMs;
            }
            else
            {
                _rttVariance += (Math.Abs(sampleMs - _smoothedRtt) - _rttVariance) / 4.0;
                _smoothedRtt += (sampleMs - _smoothedRtt) / 8.0;
                if (sampleMs < lowestRoundTripTime)
                {
                    lowestRoundTripTime = (int)sampleMs;
                }
            }
            roundTripTime = (int)Math.Round(_smoothedRtt);
        }

        /// <summary>Delay before the first resend of a reliable command; doubled per attempt.</summary>
        internal long RetransmitDelay(int attempts)
        {
            long rto = Math.Clamp((long)(_smoothedRtt + 4 * _rttVariance), MinRetransmitMs, MaxRetransmitMs);
            return Math.Min(rto << Math.Min(attempts, 6), 10000);
        }

        /// <summary>Silence (or an unanswered command) longer than this ends the connection.</summary>
        internal long TimeoutMs()
        {
            long byRtt = (long)timeoutLimit * Math.Max(roundTripTime, 1);
            long min = timeoutMinimum;
            long max = Math.Max(timeoutMaximum, timeoutMinimum);
            return Math.Clamp(byRtt, min, max);
        }

        internal void CountTransmission(bool resend)
        {
            _lossSent++;
            if (resend)
            {
                _lossLost++;
            }
        }

        internal void UpdatePacketLoss(long now)
        {
            if (now - _lossIntervalStart < LossIntervalMs)
            {
                return;
            }
            if (_lossSent > 0)
            {
                int sample = (int)((long)_lossLost * 65536 / _lossSent);
                packetLoss = (packetLoss * 3 + sample) / 4;
                if (packetLoss == 0 && sample > 0)
                {
                    packetLoss = 1;
                }
            }
            _lossSent = 0;
            _lossLost = 0;
            _lossIntervalStart = now;
        }

        internal long OldestUnansweredSendTime()
        {
            long oldest = long.MaxValue;
            if (control != null)
            {
                oldest = control.firstSent;
            }
            if (reliableOut.Count > 0 && reliableOut[0].firstSent < oldest)
            {
                oldest = reliableOut[0].firstSent;
            }
            return oldest;
        }

        internal void ClearQueues()
        {
            control = null;
            reliableOut.Clear();
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].pendingReliable.Clear();
            }
        }
    }
}
