// Stand-in for Microsoft SQL Server: TDS 7.4 packet framing, token writing and RPC value reading, for running AutoUpdate2 on machines without SQL Server.
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Frames TDS messages over a stream, builds reply token streams and reads typed RPC parameter
/// values. TdsConnection joins packets until the end-of-message status bit and splits replies into
/// PacketSize packets. TdsWriter appends little-endian tokens to one buffer that FinishBatch
/// closes, and TdsReader walks a payload by Position, throwing SqlFault for types it lacks.
/// </summary>
internal sealed class SqlFault : Exception
{
    public SqlFault(int number, string message, byte severity = 16) : base(message)
    {
        Number = number;
        Severity = severity;
    }

    public int Number { get; }

    public byte Severity { get; }
}

internal sealed class TdsMessage
{
    public byte Type { get; init; }

    public byte Status { get; init; }

    public byte[] Payload { get; set; }
}

internal sealed class TdsConnection
{
    public const byte Reply = 0x04;

    private readonly Stream _stream;

    public TdsConnection(Stream stream)
    {
        _stream = stream;
    }

    public int PacketSize { get; set; } = 4096;

    public int Spid { get; set; }

    public TdsMessage Read()
    {
        var header = new byte[8];
        var body = new MemoryStream();
        TdsMessage message = null;
        while (true)
        {
            if (!ReadExactly(header))
            {
                return null;
            }
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            if (length < 8)
            {
                throw new InvalidDataException("Bad TDS packet length " + length);
            }
            var data = new byte[length - 8];
            if (!ReadExactly(data))
            {
                return null;
            }
            message ??= new TdsMessage { Type = header[0], Status = header[1] };
            body.Write(data);
            if ((header[1] & 0x01) != 0)
            {
                message.Payload = body.ToArray();
                return message;
            }
        }
    }

    public void Send(byte type, byte[] payload)
    {
        int chunk = PacketSize - 8;
        int offset = 0;
        byte packetId = 1;
        do
        {
            int size = Math.Min(chunk, payload.Length - offset);
            var packet = new byte[size + 8];
            packet[0] = type;
            packet[1] = (byte)(offset + size >= payload.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(4), (ushort)Spid);
            packet[6] = packetId++;
            Buffer.BlockCopy(payload, offset, packet, 8, size);
            _stream.Write(packet);
            offset += size;
        }
        while (offset < payload.Length);
        _stream.Flush();
    }

    private bool ReadExactly(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int n = _stream.Read(buffer, read, buffer.Length - read);
            if (n == 0)
            {
                return false;
            }
            read += n;
        }
        return true;
    }
}

internal sealed class TdsWriter
{
    public const int DoneMore = 0x01;
    public const int DoneError = 0x02;
    public const int DoneCount = 0x10;
    public const int DoneAttention = 0x20;

    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    private readonly MemoryStream _buffer = new();
    private long _lastDoneStatus = -1;

    public void Byte(int value) => _buffer.WriteByte((byte)value);

    public void UShort(int value)
    {
        Byte(value);
        Byte(value >> 8);
    }

    public void Int(int value)
    {
        Span<byte> b = stackalloc byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(b, value);
        _buffer.Write(b);
    }

    public void Long(long value)
    {
        Span<byte> b = stackalloc byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(b, value);
        _buffer.Write(b);
    }

    public void Double(double value) => Long(BitConverter.DoubleToInt64Bits(value));

    public void Bytes(ReadOnlySpan<byte> value) => _buffer.Write(value);

    public void Unicode(string value) => Bytes(Encoding.Unicode.GetBytes(value));

    public void BVarChar(string value)
    {
        Byte(value.Length);
        Unicode(value);
    }

    public void UsVarChar(string value)
    {
        UShort(value.Length);
        Unicode(value);
    }

    public byte[] ToArray() => _buffer.ToArray();

    public void Done(byte token, int status, int curCmd, long rows)
    {
        Byte(token);
        _lastDoneStatus = _buffer.Position;
        UShort(status);
        UShort(curCmd);
        Long(rows);
    }

    public void FinishBatch()
    {
        if (_lastDoneStatus < 0 || _lastDoneStatus + 12 != _buffer.Position)
        {
            Done(0xFD, 0, 0, 0);
            return;
        }
        var bytes = _buffer.GetBuffer();
        bytes[_lastDoneStatus] &= unchecked((byte)~DoneMore);
    }

    /// <summary>
    /// The state byte is always 1, the procedure name always empty and the line number always 1
    /// here, whereas SQL Server reports the real state and the line of the batch where the message
    /// arose.
    /// </summary>
    public void Message(bool error, int number, byte severity, string text, string server)
    {
        var body = new TdsWriter();
        body.Int(number);
        body.Byte(1);
        body.Byte(severity);
        body.UsVarChar(text.Length > 4000 ? text[..4000] : text);
        body.BVarChar(server);
        body.BVarChar("");
        body.Int(1);
        Token(error ? 0xAA : 0xAB, body);
    }

    public void EnvChange(int type, byte[] newValue, byte[] oldValue)
    {
        var body = new TdsWriter();
        body.Byte(type);
        body.Byte(newValue.Length);
        body.Bytes(newValue);
        body.Byte(oldValue.Length);
        body.Bytes(oldValue);
        Token(0xE3, body);
    }

    public void EnvChange(int type, string newValue, string oldValue)
    {
        var body = new TdsWriter();
        body.Byte(type);
        body.BVarChar(newValue);
        body.BVarChar(oldValue);
        Token(0xE3, body);
    }

    public void LoginAck()
    {
        var body = new TdsWriter();
        body.Byte(1);
        body.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        body.BVarChar("Microsoft SQL Server");
        body.Bytes(new byte[] { 13, 0, 0x0F, 0xA0 });
        Token(0xAD, body);
    }

    private void Token(int token, TdsWriter body)
    {
        var bytes = body.ToArray();
        Byte(token);
        UShort(bytes.Length);
        Bytes(bytes);
    }
}

internal sealed class TdsReader
{
    private static readonly DateTime BaseDate = new(1900, 1, 1);

    private readonly byte[] _data;

    public TdsReader(byte[] data, int position = 0)
    {
        _data = data;
        Position = position;
    }

    public int Position { get; set; }

    public bool AtEnd => Position >= _data.Length;

    public byte Peek() => _data[Position];

    public byte Byte() => _data[Position++];

    public ushort UShort() => BinaryPrimitives.ReadUInt16LittleEndian(Take(2));

    public int Int() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));

    public long Long() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));

    public string Unicode(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    public byte[] Bytes(int count) => Take(count).ToArray();

    public static int HeadersLength(byte[] payload)
    {
        if (payload.Length < 4)
        {
            return 0;
        }
        int total = BinaryPrimitives.ReadInt32LittleEndian(payload);
        return total >= 4 && total <= payload.Length ? total : 0;
    }

    public object TypedValue()
    {
        byte type = Byte();
        switch (type)
        {
            case 0x30:
                return (long)Byte();
            case 0x34:
                return (long)(short)UShort();
            case 0x38:
                return (long)Int();
            case 0x7F:
                return Long();
            case 0x32:
                return Byte() != 0;
            case 0x3B:
                return (double)BitConverter.Int32BitsToSingle(Int());
            case 0x3E:
                return BitConverter.Int64BitsToDouble(Long());
            case 0x3D:
                return DateTime8();
            case 0x3A:
                return SmallDateTime();
            case 0x3C:
                return Money8();
            case 0x7A:
                return Int() / 10000m;
            case 0x26:
            case 0x68:
            case 0x6D:
            case 0x6F:
            case 0x6E:
            case 0x24:
                Byte();
                return FixedN(type, Byte());
            case 0x6A:
            case 0x6C:
                return Decimal();
            case 0x28:
                return Byte() == 0 ? null : Date3();
            case 0x29:
            case 0x2A:
            case 0x2B:
                return Temporal(type);
            case 0xA7:
            case 0xAF:
            case 0xE7:
            case 0xEF:
            case 0xA5:
            case 0xAD:
                return Variable(type);
            case 0x23:
            case 0x63:
            case 0x22:
                return LongText(type);
            // SQL Server also accepts parameter types such as xml and sql_variant; here every type
            // code without a case above fails with error 8016.
            default:
                throw new SqlFault(8016, $"Parameter data type 0x{type:X2} is not supported by this server.");
        }
    }

    private ReadOnlySpan<byte> Take(int count)
    {
        if (Position + count > _data.Length)
        {
            throw new InvalidDataException("Truncated TDS message");
        }
        var span = _data.AsSpan(Position, count);
        Position += count;
        return span;
    }

    private object FixedN(byte type, int length)
    {
        if (length == 0)
        {
            return null;
        }
        return type switch
        {
            0x26 => length switch { 1 => Byte(), 2 => (short)UShort(), 4 => Int(), _ => Long() },
            0x68 => Byte() != 0,
            0x6D => length == 4 ? BitConverter.Int32BitsToSingle(Int()) : BitConverter.Int64BitsToDouble(Long()),
            0x6F => length == 4 ? SmallDateTime() : DateTime8(),
            0x6E => length == 4 ? Int() / 10000m : Money8(),
            _ => new Guid(Take(16)).ToString(),
        };
    }

    private DateTime DateTime8()
    {
        int days = Int();
        uint ticks = (uint)Int();
        return BaseDate.AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3));
    }

    private DateTime SmallDateTime()
    {
        int days = UShort();
        return BaseDate.AddDays(days).AddMinutes(UShort());
    }

    private decimal Money8()
    {
        long high = (uint)Int();
        long low = (uint)Int();
        return ((high << 32) | low) / 10000m;
    }

    private DateTime Date3()
    {
        var b = Take(3);
        return DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
    }

    private object Decimal()
    {
        Byte();
        Byte();
        byte scale = Byte();
        int length = Byte();
        if (length == 0)
        {
            return null;
        }
        bool positive = Byte() == 1;
        var magnitude = new BigInteger(Take(length - 1), isUnsigned: true);
        // Values beyond the range of decimal, about 28 digits, make this cast throw
        // OverflowException, while a SQL Server decimal holds up to 38 digits.
        decimal value = (decimal)magnitude / (decimal)BigInteger.Pow(10, scale);
        return positive ? value : -value;
    }

    private object Temporal(byte type)
    {
        byte scale = Byte();
        int length = Byte();
        if (length == 0)
        {
            return null;
        }
        int timeLength = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
        var timeBytes = Take(timeLength);
        long units = 0;
        for (int i = timeLength - 1; i >= 0; i--)
        {
            units = (units << 8) | timeBytes[i];
        }
        var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
        // For time the fractional seconds are cut from the returned string, while SQL Server keeps
        // as many fractional digits as the scale gives.
        if (type == 0x29)
        {
            return time.ToString(@"hh\:mm\:ss");
        }
        var value = Date3().Add(time);
        // For datetimeoffset the offset is folded into the date and time and then lost, whereas
        // SQL Server keeps the offset as part of the value.
        if (type == 0x2B)
        {
            value = value.AddMinutes((short)UShort());
        }
        return value;
    }

    private object Variable(byte type)
    {
        int max = UShort();
        if (type != 0xA5 && type != 0xAD)
        {
            Take(5);
        }
        byte[] raw;
        if (max == 0xFFFF)
        {
            raw = Plp();
        }
        else
        {
            int length = UShort();
            raw = length == 0xFFFF ? null : Bytes(length);
        }
        return Decode(type, raw);
    }

    private object LongText(byte type)
    {
        Int();
        if (type != 0x22)
        {
            Take(5);
        }
        int length = Int();
        return Decode(type, length < 0 ? null : Bytes(length));
    }

    private byte[] Plp()
    {
        ulong total = (ulong)Long();
        if (total == ulong.MaxValue)
        {
            return null;
        }
        var data = new MemoryStream();
        while (true)
        {
            int chunk = Int();
            if (chunk == 0)
            {
                return data.ToArray();
            }
            data.Write(Take(chunk));
        }
    }

    private static object Decode(byte type, byte[] raw)
    {
        if (raw == null)
        {
            return null;
        }
        return type switch
        {
            0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(raw),
            0xA7 or 0xAF or 0x23 => Encoding.Latin1.GetString(raw),
            _ => raw,
        };
    }
}
