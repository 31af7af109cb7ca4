// Stand-in for the ENet library (managed port, namespace EnetCito): own wire format, used only
// between two ends that both run this stand-in.
//
// One UDP datagram carries one command:
//   offset 0  byte   magic 0xA7
//          1  byte   command (Command below)
//          2  byte   channel
//          3  byte   reserved (0)
//          4  uint32 connectId  (random per connection, chosen by the client)
//          8  uint32 sequence   (reliable / unreliable sequence on the channel; 0 otherwise)
//         12  uint32 time       (sender clock in ms; Ack, Pong and VerifyConnect echo the time of
//                                the datagram they answer, which yields the round-trip time)
//         16  ...    payload
// All integers are little-endian.
using System;
using System.Buffers.Binary;
using System.Diagnostics;

namespace EnetCito
{
    internal enum Command : byte
    {
        Connect = 1,        // payload: uint32 data, byte channelCount
        VerifyConnect = 2,  // payload: byte channelCount
        Reliable = 3,       // payload: user data
        Unreliable = 4,     // payload: user data
        Unsequenced = 5,    // payload: user data
        Ack = 6,            // acknowledges Reliable (channel, sequence)
        Ping = 7,
        Pong = 8,
        Disconnect = 9,     // payload: uint32 data
        DisconnectAck = 10,
    }

    internal struct Header
    {
        public Command command;
        public byte channel;
        public uint connectId;
        public uint sequence;
        public uint time;
        public int payloadOffset;
        public int payloadLength;
    }

    internal static class Wire
    {
        public const byte Magic = 0xA7;
        public const int HeaderSize = 16;
        public const int MaxDatagram = 65507;
        public const int MaxPayload = MaxDatagram - HeaderSize;

        public static byte[] Build(Command command, byte channel, uint connectId, uint sequence, uint time,
            byte[] payload, int offset, int length)
        {
            byte[] buf = new byte[HeaderSize + length];
            buf[0] = Magic;
            buf[1] = (byte)command;
            buf[2] = channel;
            buf[3] = 0;
            BinaryPrimitives.WriteUInt32LittleEndian(buf.AsSpan(4), connectId);
            BinaryPrimitives.WriteUInt32LittleEndian(buf.AsSpan(8), sequence);
            BinaryPrimitives.WriteUInt32LittleEndian(buf.AsSpan(12), time);
            if (length > 0)
            {
                Buffer.BlockCopy(payload, offset, buf, HeaderSize, length);
            }
            return buf;
        }

        public static bool TryParse(byte[] buf, int length, out Header header)
        {
            header = default(Header);
            if (length < HeaderSize || buf[0] != Magic)
            {
                return false;
            }
            header.command = (Command)buf[1];
            header.channel = buf[2];
            header.connectId = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(4));
            header.sequence = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(8));
            header.time = BinaryPrimitives.ReadUInt32LittleEndian(buf.AsSpan(12));
            header.payloadOffset = HeaderSize;
            header.payloadLength = length - HeaderSize;
            return header.command >= Command.Connect && header.command <= Command.DisconnectAck;
        }
    }

    /// <summary>Monotonic millisecond clock shared by all hosts.</summary>
    internal static class Clock
    {
        static readonly Stopwatch _watch = Stopwatch.StartNew();

        public static long NowMs
        {
            get { return _watch.ElapsedMilliseconds; }
        }

        /// <summary>Low 32 bits of NowMs, as sent in the header's time field.</summary>
        public static uint WireTime(long ms)
        {
            return unchecked((uint)ms);
        }
    }
}
