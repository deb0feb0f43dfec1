// Stand-in for SQL Server: one TDS connection, served by one PostgreSQL connection.
using System.Buffers.Binary;
using System.Data;
using System.Globalization;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

/// <summary>
/// Reads the client's TDS messages (PRELOGIN, LOGIN7, SQL batch, RPC, attention) and answers them
/// with what PostgreSQL returns.
/// </summary>
public sealed class TdsSession
{
    private const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;

    private readonly Stream _stream;
    private readonly string _postgres;
    private int _packetSize = 4096;
    private NpgsqlConnection _connection;
    private string _connectionString;

    public TdsSession(Stream stream, string postgres)
    {
        _stream = stream;
        _postgres = postgres;
    }

    public async Task RunAsync()
    {
        try
        {
            while (true)
            {
                var (type, payload) = await ReadMessageAsync();
                switch (type)
                {
                    case PreLogin:
                        await SendAsync(PreLoginReply());
                        break;
                    case Login7:
                        if (!await LoginAsync(payload)) return;
                        break;
                    case SqlBatch:
                        await SendAsync(await RunBatchAsync(payload));
                        if (Broken) return;
                        break;
                    case Rpc:
                        await SendAsync(await RunRpcAsync(payload));
                        if (Broken) return;
                        break;
                    case Attention:
                        await SendAsync(new TdsWriter().Done(TdsWriter.DoneToken, TdsWriter.DoneAttention, 0));
                        break;
                    default:
                        // Other message types, such as bulk load or transaction manager requests,
                        // throw and end the connection; SQL Server serves them.
                        throw new InvalidDataException("Unsupported TDS message type " + type);
                }
            }
        }
        finally
        {
            if (_connection != null) await _connection.DisposeAsync();
        }
    }

    /// <summary>
    /// True once the PostgreSQL connection is lost; the TDS connection then ends too, as it would
    /// when a server stops.
    /// </summary>
    private bool Broken
    {
        get { return _connection.FullState.HasFlag(ConnectionState.Broken) || _connection.State == ConnectionState.Closed; }
    }

    #region Messages

    private async Task<(byte Type, byte[] Payload)> ReadMessageAsync()
    {
        var payload = new MemoryStream();
        var header = new byte[8];
        byte type;
        byte status;
        do
        {
            await _stream.ReadExactlyAsync(header);
            type = header[0];
            status = header[1];
            var length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[length - 8];
            await _stream.ReadExactlyAsync(body);
            payload.Write(body);
        } while ((status & 0x01) == 0);
        return (type, payload.ToArray());
    }

    /// <summary>
    /// Sends a reply split into packets of the negotiated size.
    /// </summary>
    private async Task SendAsync(TdsWriter reply)
    {
        var data = reply.ToArray();
        var chunk = _packetSize - 8;
        byte packetId = 1;
        var offset = 0;
        do
        {
            var size = Math.Min(chunk, data.Length - offset);
            var packet = new byte[size + 8];
            packet[0] = Reply;
            packet[1] = (byte)(offset + size >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, size);
            await _stream.WriteAsync(packet);
            offset += size;
        } while (offset < data.Length);
        await _stream.FlushAsync();
    }

    #endregion

    #region Login

    /// <summary>
    /// Answers PRELOGIN: version, encryption not supported, no instance, no MARS.
    /// </summary>
    private static TdsWriter PreLoginReply()
    {
        var options = new (byte Token, byte[] Data)[]
        {
            (0x00, new byte[] { 16, 0, 0, 0, 0, 0 }),
            (0x01, new byte[] { 0x02 }),
            (0x02, new byte[] { 0x00 }),
            (0x03, new byte[0]),
            (0x04, new byte[] { 0x00 }),
        };
        var reply = new TdsWriter();
        var offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            reply.Byte(token).UInt16BigEndian((ushort)offset).UInt16BigEndian((ushort)data.Length);
            offset += data.Length;
        }
        reply.Byte(0xFF);
        foreach (var (_, data) in options) reply.Bytes(data);
        return reply;
    }

    /// <summary>
    /// Opens the PostgreSQL connection with the LOGIN7 user, password and database. A refused
    /// login becomes a TDS login error and ends the connection.
    /// </summary>
    private async Task<bool> LoginAsync(byte[] login)
    {
        var packetSize = BinaryPrimitives.ReadInt32LittleEndian(login.AsSpan(8));
        string Field(int at, bool password = false)
        {
            var offset = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at));
            var length = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at + 2)) * 2;
            var bytes = login.AsSpan(offset, length).ToArray();
            if (password)
                for (var i = 0; i < bytes.Length; i++)
                {
                    var b = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
                }
            return Encoding.Unicode.GetString(bytes);
        }
        var user = Field(40);
        var password = Field(44, true);
        var database = Field(68);

        var builder = new NpgsqlConnectionStringBuilder(_postgres) { Username = user, Password = password, Database = database, Pooling = false };
        try
        {
            _connectionString = builder.ConnectionString;
            _connection = new NpgsqlConnection(_connectionString);
            await _connection.OpenAsync();
        }
        catch (Exception e) when (e is NpgsqlException || e is InvalidOperationException)
        {
            _connection = null;
            await SendAsync(new TdsWriter().Error(18456, 14, "Login failed for user '" + user + "'. " + e.Message)
                .Done(TdsWriter.DoneToken, TdsWriter.DoneError, 0));
            return false;
        }

        if (packetSize >= 512 && packetSize <= 32767) _packetSize = packetSize;
        var size = _packetSize.ToString(CultureInfo.InvariantCulture);
        await SendAsync(new TdsWriter()
            .EnvChange(1, database, database)
            .CollationChange()
            .EnvChange(4, size, size)
            .LoginAck()
            .Done(TdsWriter.DoneToken, 0, 0));
        return true;
    }

    #endregion

    #region Batches and procedures

    /// <summary>
    /// A SQL batch is passed to PostgreSQL as it is.
    /// </summary>
    private async Task<TdsWriter> RunBatchAsync(byte[] payload)
    {
        var start = BinaryPrimitives.ReadInt32LittleEndian(payload);
        // The batch text goes to PostgreSQL unchanged, so T-SQL that PostgreSQL does not accept
        // comes back as an error reply where SQL Server would run it.
        var sql = Encoding.Unicode.GetString(payload, start, payload.Length - start);
        var command = new NpgsqlCommand(sql, _connection);
        return await ExecuteAsync(command, TdsWriter.DoneToken, false);
    }

    /// <summary>
    /// A procedure call becomes a call of the PostgreSQL function of the same name, its
    /// parameters named arguments sent as text of unknown type.
    /// </summary>
    private async Task<TdsWriter> RunRpcAsync(byte[] payload)
    {
        var reader = new RpcReader(payload);
        var name = reader.ProcedureName();
        var command = new NpgsqlCommand { Connection = _connection };
        var arguments = new List<string>();
        while (reader.HasParameter())
        {
            var (parameter, value) = reader.Parameter();
            var placeholder = "$" + (command.Parameters.Count + 1);
            command.Parameters.Add(new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = (object)value ?? DBNull.Value });
            arguments.Add(parameter.Length == 0 ? placeholder : Quote(parameter) + " => " + placeholder);
        }
        // dbo.FindCalls with @UserNum becomes SELECT * FROM "findcalls"("usernum" => $1); the dbo
        // part is dropped, so the function is found through PostgreSQL's search path rather than
        // in a dbo schema as on SQL Server.
        var procedure = string.Join(".", name.Split('.').Where(part => part.Length > 0 && !part.Equals("dbo", StringComparison.OrdinalIgnoreCase)).Select(Quote));
        command.CommandText = "SELECT * FROM " + procedure + "(" + string.Join(", ", arguments) + ")";
        return await ExecuteAsync(command, TdsWriter.DoneProcToken, true);
    }

    private static string Quote(string name)
    {
        return "\"" + name.TrimStart('@').Trim('[', ']').ToLowerInvariant().Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Runs a command; when the PostgreSQL connection was lost (the database restarted), it opens
    /// it again and runs the command once more.
    /// </summary>
    private async Task<TdsWriter> ExecuteAsync(NpgsqlCommand command, byte doneToken, bool procedure)
    {
        var reply = await RunCommandAsync(command, doneToken, procedure);
        if (!Broken) return reply;
        var connection = new NpgsqlConnection(_connectionString);
        try
        {
            await connection.OpenAsync();
        }
        catch (NpgsqlException)
        {
            return reply;
        }
        await _connection.DisposeAsync();
        _connection = connection;
        command.Connection = connection;
        return await RunCommandAsync(command, doneToken, procedure);
    }

    /// <summary>
    /// Runs a command and writes each result set as COLMETADATA and ROW tokens, or the
    /// PostgreSQL error as an ERROR token.
    /// </summary>
    private static async Task<TdsWriter> RunCommandAsync(NpgsqlCommand command, byte doneToken, bool procedure)
    {
        var reply = new TdsWriter();
        long total = 0;
        try
        {
            await using var reader = await command.ExecuteReaderAsync();
            do
            {
                if (reader.FieldCount == 0) continue;
                var columns = Enumerable.Range(0, reader.FieldCount).Select(i => TdsColumn.From(reader.GetName(i), reader.GetFieldType(i))).ToArray();
                reply.ColumnMetadata(columns);
                long rows = 0;
                while (await reader.ReadAsync())
                {
                    reply.Row(columns, Enumerable.Range(0, columns.Length).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                    rows++;
                }
                total += rows;
                reply.Done(procedure ? TdsWriter.DoneInProcToken : TdsWriter.DoneToken, TdsWriter.DoneMore | TdsWriter.DoneCount, rows);
            } while (await reader.NextResultAsync());
            if (reader.RecordsAffected > 0 && total == 0) total = reader.RecordsAffected;
        }
        catch (NpgsqlException e)
        {
            // Every PostgreSQL error becomes error 50000 at severity 16, so callers never see the
            // error numbers SQL Server would report.
            reply.Error(50000, 16, e is PostgresException postgres ? postgres.MessageText : e.Message);
            if (procedure) reply.ReturnStatus(-6);
            return reply.Done(doneToken, TdsWriter.DoneError, 0);
        }
        // No RETURNVALUE tokens are written, so output parameters come back unset, unlike on SQL
        // Server, and a call that succeeds returns status 0 whatever the function did.
        if (procedure) reply.ReturnStatus(0);
        return reply.Done(doneToken, TdsWriter.DoneCount, total);
    }

    #endregion
}
