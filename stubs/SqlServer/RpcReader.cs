// Stand-in for SQL Server: reads the procedure name and the parameters of a TDS RPC request.
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Reads one RPC request. Each parameter value comes back as invariant text (a bit as 1 or 0), or
/// null for NULL.
/// </summary>
public sealed class RpcReader
{
    private readonly byte[] _data;
    private int _position;

    public RpcReader(byte[] payload)
    {
        _data = payload;
        _position = BinaryPrimitives.ReadInt32LittleEndian(payload);
    }

    public string ProcedureName()
    {
        var length = UInt16();
        if (length == 0xFFFF)
            throw new NotSupportedException("Procedures called by id (" + UInt16() + ") are not supported");
        var name = Unicode(length * 2);
        UInt16();
        return name;
    }

    public bool HasParameter()
    {
        return _position < _data.Length && _data[_position] != 0x80 && _data[_position] != 0xFF;
    }

    public (string Name, string Value) Parameter()
    {
        var name = Unicode(Byte() * 2);
        Byte();
        return (name, Value());
    }

    private string Value()
    {
        var type = Byte();
        switch (type)
        {
            case 0x30: return Integer(1);
            case 0x32: return Integer(1);
            case 0x34: return Integer(2);
            case 0x38: return Integer(4);
            case 0x7F: return Integer(8);
            case 0x3B: return Float(4);
            case 0x3E: return Float(8);
            case 0x3D: return DateTimeValue(8);
            case 0x26:
            case 0x68:
            case 0x6D:
            case 0x6F:
            {
                Byte();
                var length = Byte();
                if (length == 0) return null;
                return type == 0x26 || type == 0x68 ? Integer(length) : type == 0x6D ? Float(length) : DateTimeValue(length);
            }
            case 0x6A:
            case 0x6C:
            {
                Byte();
                Byte();
                var scale = Byte();
                var length = Byte();
                if (length == 0) return null;
                var positive = Byte() == 1;
                var magnitude = new BigInteger(Bytes(length - 1), true);
                // A magnitude above about 7.9e28, or a scale above 28, overflows decimal and
                // throws here, where SQL Server takes values of up to 38 digits.
                var value = (decimal)magnitude / (decimal)Math.Pow(10, scale);
                return (positive ? value : -value).ToString(CultureInfo.InvariantCulture);
            }
            case 0xE7:
            case 0xEF:
            case 0xA7:
            case 0xAF:
            {
                var maxLength = UInt16();
                Bytes(5);
                var bytes = maxLength == 0xFFFF ? PartiallyLengthPrefixed() : ShortLengthPrefixed();
                if (bytes == null) return null;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
            }
            default:
                // Any parameter type not handled above throws NotSupportedException and fails the
                // whole call, while SQL Server accepts more types than this list.
                throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported");
        }
    }

    private string Integer(int length)
    {
        var bytes = Bytes(length);
        long value = length switch
        {
            1 => bytes[0],
            2 => BinaryPrimitives.ReadInt16LittleEndian(bytes),
            4 => BinaryPrimitives.ReadInt32LittleEndian(bytes),
            _ => BinaryPrimitives.ReadInt64LittleEndian(bytes)
        };
        return value.ToString(CultureInfo.InvariantCulture);
    }

    private string Float(int length)
    {
        var bytes = Bytes(length);
        var value = length == 4 ? BinaryPrimitives.ReadSingleLittleEndian(bytes) : BinaryPrimitives.ReadDoubleLittleEndian(bytes);
        return value.ToString("R", CultureInfo.InvariantCulture);
    }

    private string DateTimeValue(int length)
    {
        var bytes = Bytes(length);
        var value = length == 4
            ? new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(bytes)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(2)))
            : new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(bytes)).AddMilliseconds(BinaryPrimitives.ReadUInt32LittleEndian(bytes.AsSpan(4)) * 10 / 3.0);
        return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
    }

    private byte[] ShortLengthPrefixed()
    {
        var length = UInt16();
        return length == 0xFFFF ? null : Bytes(length);
    }

    private byte[] PartiallyLengthPrefixed()
    {
        var total = BinaryPrimitives.ReadUInt64LittleEndian(Bytes(8));
        if (total == ulong.MaxValue) return null;
        var value = new MemoryStream();
        int chunk;
        while ((chunk = BinaryPrimitives.ReadInt32LittleEndian(Bytes(4))) > 0) value.Write(Bytes(chunk));
        return value.ToArray();
    }

    private byte Byte()
    {
        return _data[_position++];
    }

    private ushort UInt16()
    {
        return BinaryPrimitives.ReadUInt16LittleEndian(Bytes(2));
    }

    private byte[] Bytes(int count)
    {
        var bytes = _data.AsSpan(_position, count).ToArray();
        _position += count;
        return bytes;
    }

    private string Unicode(int byteCount)
    {
        return Encoding.Unicode.GetString(Bytes(byteCount));
    }
}
