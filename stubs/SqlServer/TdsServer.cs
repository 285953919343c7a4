// Stand-in for Microsoft SQL Server: a TDS 7.4 server on 127.0.0.1 with just what Mono's
// System.Data.SqlClient uses (pre-login without encryption, login with any user, SQL batches
// answered with result sets, row counts and errors) over a SQLite database file. Statements
// pass to SQLite with the T-SQL they use made SQLite's: the dbo. prefix, WITH (NOLOCK) and
// TOP n (as LIMIT n) go; ISNULL is SQLite's IFNULL and CHARINDEX a function here.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

public class TdsServer : IDisposable
{
    readonly TcpListener listener;
    readonly SqliteConnection database;
    public readonly int Port;

    public TdsServer(int port, string databaseFile)
    {
        SqliteFunction.RegisterFunction(typeof(CharIndex));
        database = new SqliteConnection("Data Source=" + databaseFile);
        database.Open();
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public static int Main(string[] args)
    {
        using (var server = new TdsServer(args.Length > 1 ? int.Parse(args[1]) : 1433, args.Length > 0 ? args[0] : "evbevio.db"))
        {
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }

    public void Dispose() { listener.Stop(); database.Close(); }

    [SqliteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
    class CharIndex : SqliteFunction
    {
        /// <summary>
        /// The search is ordinal and so case-sensitive, whereas SQL Server under
        /// Latin1_General_CI_AS ignores case. A NULL argument becomes an empty string, so
        /// CHARINDEX(NULL, 'abc') gives 1 here but NULL in SQL Server. SQL Server's optional third
        /// argument, a start position, is not accepted.
        /// </summary>
        public override object Invoke(object[] args) { return (Convert.ToString(args[1]) ?? "").IndexOf(Convert.ToString(args[0]), StringComparison.Ordinal) + 1; }
    }

    void Accept()
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); } catch { return; }
            new Thread(() => { try { Serve(client); } catch (IOException) { } }) { IsBackground = true }.Start();
        }
    }

    /// <summary>Reads one message (packets up to the end-of-message status); null when the client has gone.</summary>
    static byte[] Read(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        type = 0;
        while (true)
        {
            byte[] header = ReadExactly(stream, 8);
            if (header == null) return null;
            type = header[0];
            byte[] body = ReadExactly(stream, ((header[2] << 8) | header[3]) - 8);
            if (body == null) return null;
            message.Write(body, 0, body.Length);
            if ((header[1] & 1) != 0) return message.ToArray();
        }
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] data = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = stream.Read(data, read, count - read)) <= 0) return null;
        return data;
    }

    /// <summary>Sends a tabular result (type 4) in packets of 4096 bytes.</summary>
    static void Send(Stream stream, byte[] payload)
    {
        int offset = 0;
        byte id = 1;
        do
        {
            int size = Math.Min(4088, payload.Length - offset);
            byte[] packet = new byte[size + 8];
            packet[0] = 4;
            packet[1] = (byte)(offset + size == payload.Length ? 1 : 0);
            packet[2] = (byte)((size + 8) >> 8);
            packet[3] = (byte)(size + 8);
            packet[6] = id++;
            Buffer.BlockCopy(payload, offset, packet, 8, size);
            stream.Write(packet, 0, packet.Length);
            offset += size;
        } while (offset < payload.Length);
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (Stream stream = client.GetStream())
        {
            byte type;
            byte[] message;
            while ((message = Read(stream, out type)) != null)
            {
                // Login7 (0x10) is acknowledged without checking the user or password, where SQL
                // Server authenticates it. Any message other than pre-login, login, SQL batch or
                // attention is refused with an error, RPC (0x03) included, which SQL Server would
                // run.
                if (type == 0x12) Send(stream, PreLogin());
                else if (type == 0x10) Send(stream, LoginAck());
                else if (type == 0x01)
                {
                    int headers = BitConverter.ToInt32(message, 0);
                    Send(stream, Batch(Encoding.Unicode.GetString(message, headers, message.Length - headers)));
                }
                else if (type == 0x06) Send(stream, Done(0x20, 0));
                else Send(stream, Error("Solo se aceptan lotes SQL en este servidor", Done(0x02, 0)));
            }
        }
    }

    /// <summary>Version 15.0, encryption not supported, default instance, no MARS.</summary>
    static byte[] PreLogin()
    {
        byte[] data = { 15, 0, 0, 0, 0, 0, 2, 0, 0 };
        var w = new MemoryStream();
        byte[][] options = { new byte[] { 0, 0, 6 }, new byte[] { 1, 6, 1 }, new byte[] { 2, 7, 1 }, new byte[] { 4, 8, 1 } };
        int start = options.Length * 5 + 1;
        foreach (byte[] o in options) w.Write(new byte[] { o[0], 0, (byte)(start + o[1]), 0, o[2] }, 0, 5);
        w.WriteByte(0xFF);
        w.Write(data, 0, data.Length);
        return w.ToArray();
    }

    static byte[] LoginAck()
    {
        var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
        // The current database is always reported as master and the packet size as 4096, whatever
        // the login asked for. SQL Server reports the login's database and the packet size it
        // agreed.
        EnvChange(w, 1, "master");
        EnvChange(w, 4, "4096");
        // Collation: Latin1_General_CI_AS (LCID 1033, sort 52).
        w.Write((byte)0xE3); w.Write((ushort)8); w.Write((byte)7); w.Write((byte)5); w.Write(new byte[] { 0x09, 0x04, 0xD0, 0x00, 0x34 }); w.Write((byte)0);
        string name = "Microsoft SQL Server";
        w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + name.Length * 2 + 4)); w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 });
        w.Write((byte)name.Length); w.Write(Encoding.Unicode.GetBytes(name)); w.Write(new byte[] { 15, 0, 0, 0 });
        w.Write(Done(0, 0));
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    static void EnvChange(BinaryWriter w, byte kind, string value)
    {
        w.Write((byte)0xE3); w.Write((ushort)(3 + value.Length * 2)); w.Write(kind);
        w.Write((byte)value.Length); w.Write(Encoding.Unicode.GetBytes(value)); w.Write((byte)0);
    }

    /// <summary>DONE: the status, the command (0xC1 SELECT, 0xC3 another statement) and its row count.</summary>
    static byte[] Done(ushort status, long rows, ushort command = 0xC1)
    {
        var w = new BinaryWriter(new MemoryStream());
        w.Write((byte)0xFD); w.Write(status); w.Write(command); w.Write(rows);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    static byte[] Error(string text, byte[] done)
    {
        var w = new BinaryWriter(new MemoryStream());
        string server = "EVBEVIO";
        w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + text.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        w.Write(50000); w.Write((byte)1); w.Write((byte)16);
        w.Write((ushort)text.Length); w.Write(Encoding.Unicode.GetBytes(text));
        w.Write((byte)server.Length); w.Write(Encoding.Unicode.GetBytes(server)); w.Write((byte)0); w.Write(1);
        w.Write(done);
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    /// <summary>The T-SQL of the program as SQLite takes it.</summary>
    internal static string ToSqlite(string sql)
    {
        sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        // Only a TOP n directly after the batch's first SELECT becomes LIMIT. TOP (n), TOP after
        // DISTINCT, or TOP in a subquery reaches SQLite unchanged, and SQLite has no TOP.
        Match top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
        if (top.Success) sql = "SELECT " + sql.Substring(top.Length).TrimEnd(' ', ';', '\r', '\n') + " LIMIT " + top.Groups[1].Value;
        return sql;
    }

    byte[] Batch(string sql)
    {
        var w = new BinaryWriter(new MemoryStream());
        if (sql.Trim() == "") return Done(0, 0);
        // All clients share one SQLite connection, one batch at a time. A transaction or temporary
        // table one client opens is therefore seen by all the others, unlike SQL Server, where
        // each connection is its own session.
        lock (database)
        {
            try
            {
                using (var command = new SqliteCommand(ToSqlite(sql), database))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount > 0)
                    {
                        var rows = new List<object[]>();
                        while (reader.Read())
                        {
                            object[] row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            rows.Add(row);
                        }
                        Rows(w, reader, rows);
                        w.Write(Done(0x10, rows.Count));
                    }
                    else
                    {
                        reader.Close();
                        using (var changes = new SqliteCommand("SELECT changes()", database))
                            w.Write(Done(0x10, Convert.ToInt64(changes.ExecuteScalar()), 0xC3));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is sent as error 50000, severity 16, with SQLite's message,
                // whereas SQL Server gives each error its own number and text.
                return Error(ex.Message, Done(0x02, 0));
            }
        }
        return ((MemoryStream)w.BaseStream).ToArray();
    }

    /// <summary>Column kinds by declared type (or by value when there is none).</summary>
    enum Kind { Byte, Short, Int, Long, Decimal, Double, Text }

    static Kind KindOf(string declared, List<object[]> rows, int column)
    {
        declared = (declared ?? "").ToLowerInvariant();
        if (declared.StartsWith("tinyint")) return Kind.Byte;
        if (declared.StartsWith("smallint")) return Kind.Short;
        if (declared.StartsWith("bigint")) return Kind.Long;
        if (declared.StartsWith("int")) return Kind.Int;
        if (declared.StartsWith("decimal") || declared.StartsWith("numeric") || declared.StartsWith("money")) return Kind.Decimal;
        if (declared.StartsWith("float") || declared.StartsWith("real")) return Kind.Double;
        // Other declared types, datetime and bit among them, go out as nvarchar(max) text, whereas
        // SQL Server sends them in their own types.
        if (declared != "") return Kind.Text;
        foreach (object[] row in rows)
        {
            // Untyped integers, such as COUNT(*), go out as bigint, whereas SQL Server types
            // COUNT(*) as int, so reading them with GetInt32 fails.
            if (row[column] is long || row[column] is int) return Kind.Long;
            if (row[column] is double) return Kind.Double;
            if (row[column] is decimal) return Kind.Decimal;
            if (row[column] is string) return Kind.Text;
        }
        return Kind.Text;
    }

    static void Rows(BinaryWriter w, SqliteDataReader reader, List<object[]> rows)
    {
        Kind[] kinds = new Kind[reader.FieldCount];
        w.Write((byte)0x81); w.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            kinds[i] = KindOf(reader.GetDataTypeName(i), rows, i);
            w.Write(0); w.Write((ushort)0x0001);
            switch (kinds[i])
            {
                case Kind.Byte: w.Write(new byte[] { 0x26, 1 }); break;
                case Kind.Short: w.Write(new byte[] { 0x26, 2 }); break;
                case Kind.Int: w.Write(new byte[] { 0x26, 4 }); break;
                case Kind.Long: w.Write(new byte[] { 0x26, 8 }); break;
                case Kind.Decimal: w.Write(new byte[] { 0x6A, 17, 38, 4 }); break;
                case Kind.Double: w.Write(new byte[] { 0x6D, 8 }); break;
                default: w.Write(new byte[] { 0xE7, 0xFF, 0xFF, 0x09, 0x04, 0xD0, 0x00, 0x34 }); break;
            }
            string name = reader.GetName(i);
            w.Write((byte)name.Length); w.Write(Encoding.Unicode.GetBytes(name));
        }
        foreach (object[] row in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object value = row[i] is DBNull ? null : row[i];
                switch (kinds[i])
                {
                    case Kind.Byte: if (value == null) w.Write((byte)0); else { w.Write((byte)1); w.Write(Convert.ToByte(value)); } break;
                    case Kind.Short: if (value == null) w.Write((byte)0); else { w.Write((byte)2); w.Write(Convert.ToInt16(value)); } break;
                    case Kind.Int: if (value == null) w.Write((byte)0); else { w.Write((byte)4); w.Write(Convert.ToInt32(value)); } break;
                    case Kind.Long: if (value == null) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToInt64(value)); } break;
                    case Kind.Double: if (value == null) w.Write((byte)0); else { w.Write((byte)8); w.Write(Convert.ToDouble(value)); } break;
                    case Kind.Decimal:
                        if (value == null) { w.Write((byte)0); break; }
                        decimal amount = Math.Round(Convert.ToDecimal(value, System.Globalization.CultureInfo.InvariantCulture), 4);
                        byte[] magnitude = new System.Numerics.BigInteger(Math.Abs(amount) * 10000m).ToByteArray();
                        w.Write((byte)17); w.Write((byte)(amount < 0 ? 0 : 1));
                        w.Write(magnitude, 0, Math.Min(magnitude.Length, 16)); w.Write(new byte[16 - Math.Min(magnitude.Length, 16)]);
                        break;
                    default:
                        if (value == null) { w.Write(ulong.MaxValue); break; }
                        byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                        w.Write((ulong)text.Length);
                        if (text.Length > 0) { w.Write(text.Length); w.Write(text); }
                        w.Write(0);
                        break;
                }
            }
        }
    }
}
