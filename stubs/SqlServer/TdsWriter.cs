// Stand-in for SQL Server: writes the tokens of a TDS reply.
using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// The TDS type a PostgreSQL column goes back as: bit, int, bigint, float, or nvarchar(max) text.
/// </summary>
public sealed class TdsColumn
{
    public const byte Bit = 0x68, Int = 0x26, Float = 0x6D, NVarChar = 0xE7;

    public string Name { get; private set; }
    public byte Type { get; private set; }
    public byte Length { get; private set; }

    public static TdsColumn From(string name, Type type)
    {
        // Any other type, such as DateTime, Guid or TimeSpan, goes as nvarchar text, and decimal
        // goes as float. A real SQL Server sends such columns with their own date, time,
        // uniqueidentifier and decimal types.
        var column = new TdsColumn { Name = name, Type = NVarChar };
        if (type == typeof(bool)) { column.Type = Bit; column.Length = 1; }
        else if (type == typeof(short) || type == typeof(int)) { column.Type = Int; column.Length = 4; }
        else if (type == typeof(long)) { column.Type = Int; column.Length = 8; }
        else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) { column.Type = Float; column.Length = 8; }
        return column;
    }
}

/// <summary>
/// Builds the tokens of one reply in order.
/// </summary>
public sealed class TdsWriter
{
    public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private readonly MemoryStream _buffer = new MemoryStream();
    private readonly BinaryWriter _writer;

    public TdsWriter()
    {
        _writer = new BinaryWriter(_buffer);
    }

    public byte[] ToArray()
    {
        _writer.Flush();
        return _buffer.ToArray();
    }

    public TdsWriter Byte(byte value)
    {
        _buffer.WriteByte(value);
        return this;
    }

    public TdsWriter Bytes(byte[] value)
    {
        _buffer.Write(value);
        return this;
    }

    public TdsWriter UInt16BigEndian(ushort value)
    {
        Span<byte> bytes = stackalloc byte[2];
        BinaryPrimitives.WriteUInt16BigEndian(bytes, value);
        _buffer.Write(bytes);
        return this;
    }

    private TdsWriter UInt16(int value)
    {
        _writer.Write((ushort)value);
        return this;
    }

    private TdsWriter Int32(int value)
    {
        _writer.Write(value);
        return this;
    }

    private TdsWriter Int64(long value)
    {
        _writer.Write(value);
        return this;
    }

    /// <summary>
    /// A text with a one-byte length in characters.
    /// </summary>
    private TdsWriter ShortText(string value)
    {
        Byte((byte)value.Length);
        return Bytes(Encoding.Unicode.GetBytes(value));
    }

    /// <summary>
    /// A token whose body is written by <paramref name="body"/>, behind its two-byte length.
    /// </summary>
    private TdsWriter Token(byte token, Action<TdsWriter> body)
    {
        var inner = new TdsWriter();
        body(inner);
        var bytes = inner.ToArray();
        return Byte(token).UInt16(bytes.Length).Bytes(bytes);
    }

    public TdsWriter EnvChange(byte type, string newValue, string oldValue)
    {
        return Token(0xE3, t => t.Byte(type).ShortText(newValue).ShortText(oldValue));
    }

    public TdsWriter CollationChange()
    {
        return Token(0xE3, t => t.Byte(7).Byte((byte)Collation.Length).Bytes(Collation).Byte(0));
    }

    public TdsWriter LoginAck()
    {
        // Every login is acknowledged with the same fixed bytes, where a real server reports its
        // own values.
        return Token(0xAD, t => t.Byte(1).Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }).ShortText("Microsoft SQL Server").Bytes(new byte[] { 16, 0, 0, 0 }));
    }

    public TdsWriter Error(int number, byte severity, string message)
    {
        return Token(0xAA, t =>
        {
            t.Int32(number).Byte(1).Byte(severity).UInt16(message.Length).Bytes(Encoding.Unicode.GetBytes(message));
            // The server and procedure names go out empty and the line number is always 1, where a
            // real server fills these in.
            t.ShortText("").ShortText("").Int32(1);
        });
    }

    public TdsWriter ReturnStatus(int status)
    {
        return Byte(0x79).Int32(status);
    }

    public TdsWriter Done(byte token, ushort status, long rows)
    {
        // The current-command field is the same for every Done token whatever statement ran, where
        // a real server sets it by the statement.
        return Byte(token).UInt16(status).UInt16(0xC1).Int64(rows);
    }

    public TdsWriter ColumnMetadata(TdsColumn[] columns)
    {
        Byte(0x81).UInt16(columns.Length);
        foreach (var column in columns)
        {
            Int32(0).UInt16(0x0001).Byte(column.Type);
            if (column.Type == TdsColumn.NVarChar) UInt16(0xFFFF).Bytes(Collation);
            else Byte(column.Length);
            ShortText(column.Name);
        }
        return this;
    }

    public TdsWriter Row(TdsColumn[] columns, object[] values)
    {
        Byte(0xD1);
        for (var i = 0; i < columns.Length; i++)
        {
            var value = values[i];
            var column = columns[i];
            if (column.Type == TdsColumn.NVarChar)
            {
                if (value == null) { Int64(-1); continue; }
                var bytes = Encoding.Unicode.GetBytes(Text(value));
                Int64(bytes.Length);
                if (bytes.Length > 0) Int32(bytes.Length).Bytes(bytes);
                Int32(0);
                continue;
            }
            if (value == null) { Byte(0); continue; }
            Byte(column.Length);
            if (column.Type == TdsColumn.Bit) Byte((bool)value ? (byte)1 : (byte)0);
            else if (column.Type == TdsColumn.Float) Int64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
            else if (column.Length == 4) Int32(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            else Int64(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }
        return this;
    }

    /// <summary>
    /// Any other column as text: a date as yyyy-MM-dd HH:mm:ss, a time as HH:mm:ss.
    /// </summary>
    private static string Text(object value)
    {
        switch (value)
        {
            case DateTime dateTime: return dateTime.ToString(dateTime.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            case DateOnly date: return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            case TimeSpan time: return time.ToString("c", CultureInfo.InvariantCulture);
            case Guid guid: return guid.ToString();
            default: return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
