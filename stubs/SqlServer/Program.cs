// Stand-in for SQL Server, which does not run here: a small TDS 7.4 server for Mono's SqlClient
// that hands each statement to SQLite (Mono.Data.Sqlite), one file per database named at login,
// after rewriting only the T-SQL forms that the project's own SQL uses. A new database loads
// <name>.sql from beside this program when there is one (DNN.sql: the sample DNN database).
// Usage: mono SqlServer.exe <port> <data folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string dataFolder = Directory.CreateDirectory(args[1]).FullName;
            // SQL Server listens on the addresses it is configured for; here only the loopback
            // address is bound, and each accepted connection runs on its own background thread.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1,{0}, data in {1}", port, dataFolder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsConnection(client, dataFolder).Run()) { IsBackground = true }.Start();
            }
        }
    }

    internal class TdsConnection
    {
        private const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, Reply = 0x04, Login7 = 0x10, PreLogin = 0x12;
        private const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        // LCID 1033 with SQL_Latin1_General_CP1_CI_AS (sort id 52): non-Unicode text is code page 1252.
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        private static readonly object createLock = new object();

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly string dataFolder;
        private SqliteConnection database;
        private int packetSize = 4096;

        public TdsConnection(TcpClient client, string dataFolder)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.dataFolder = dataFolder;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case PreLogin: SendPreLogin(); break;
                        case Login7: Login(message); break;
                        case SqlBatch: Execute(Ucs2(message, HeadersLength(message), message.Length - HeadersLength(message)), null, false); break;
                        case Rpc: ExecuteRpc(message); break;
                        // SQL Server stops the running batch on an attention; here a batch has
                        // already finished before the next message is read, so only the
                        // acknowledgement is sent.
                        case Attention: Send(DoneToken(new TokenWriter(), Done, DoneAttention, 0)); break;
                        // SQL Server also answers other message types, such as bulk load and
                        // transaction manager requests; here they end the connection.
                        default: throw new NotSupportedException("TDS message type " + type);
                    }
                }
            }
            catch (Exception ex)
            {
                if (!(ex is IOException))
                    Console.Error.WriteLine(ex);
            }
            finally
            {
                if (database != null)
                    database.Dispose();
                client.Close();
            }
        }

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(header))
                    return null;
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(payload))
                    return null;
                message.Write(payload, 0, payload.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadFully(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            }
            return true;
        }

        private void Send(TokenWriter tokens)
        {
            byte[] data = tokens.ToArray();
            int chunk = packetSize - 8;
            byte packetId = 1;
            for (int offset = 0; offset == 0 || offset < data.Length; offset += chunk)
            {
                int length = Math.Min(chunk, data.Length - offset);
                bool last = offset + length >= data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = Reply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
            }
        }

        private void SendPreLogin()
        {
            // Options VERSION, ENCRYPTION (not supported: no TLS), INSTOPT, THREADID, MARS.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            TokenWriter writer = new TokenWriter();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                writer.Write((byte)i);
                writer.Write((byte)(offset >> 8));
                writer.Write((byte)offset);
                writer.Write((byte)0);
                writer.Write((byte)options[i].Length);
                offset += options[i].Length;
            }
            writer.Write((byte)0xFF);
            foreach (byte[] option in options)
                writer.Write(option);
            Send(writer);
        }

        private void Login(byte[] message)
        {
            // The login's user name and password are never read, so any login succeeds, where SQL
            // Server checks them; the packet size is the client's request, raised to at least 512.
            packetSize = Math.Max(512, BitConverter.ToInt32(message, 8));
            string name = Ucs2(message, BitConverter.ToUInt16(message, 68), BitConverter.ToUInt16(message, 70) * 2);
            // With no database named, SQL Server uses the login's default database; here it is
            // always master.
            if (name.Length == 0)
                name = "master";
            OpenDatabase(name);

            TokenWriter writer = new TokenWriter();
            EnvChange(writer, 1, BVarChar(name), BVarChar("master"));
            byte[] collation = new byte[Collation.Length + 1];
            collation[0] = (byte)Collation.Length;
            Buffer.BlockCopy(Collation, 0, collation, 1, Collation.Length);
            EnvChange(writer, 7, collation, new byte[] { 0 });
            EnvChange(writer, 4, BVarChar(packetSize.ToString()), BVarChar("4096"));
            byte[] programName = BVarChar("SQL Server stand-in");
            writer.Write((byte)0xAD);
            writer.Write((ushort)(1 + 4 + programName.Length + 4));
            writer.Write((byte)1);
            writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            writer.Write(programName);
            writer.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            Send(DoneToken(writer, Done, 0, 0));
        }

        /// <summary>
        /// SQL Server refuses a login to a database that does not exist; here a missing database
        /// file is created, and seeded once from its .sql file under createLock, so that two first
        /// logins do not both run the seed.
        /// </summary>
        private void OpenDatabase(string name)
        {
            string path = Path.Combine(dataFolder, name + ".db");
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".sql");
            lock (createLock)
            {
                bool created = !File.Exists(path);
                database = new SqliteConnection("Data Source=" + path);
                database.Open();
                if (created && File.Exists(seed))
                {
                    using (SqliteCommand command = new SqliteCommand(File.ReadAllText(seed), database))
                        command.ExecuteNonQuery();
                }
            }
        }

        private static void EnvChange(TokenWriter writer, byte type, byte[] newValue, byte[] oldValue)
        {
            writer.Write((byte)0xE3);
            writer.Write((ushort)(1 + newValue.Length + oldValue.Length));
            writer.Write(type);
            writer.Write(newValue);
            writer.Write(oldValue);
        }

        private void ExecuteRpc(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message, HeadersLength(message), message.Length - HeadersLength(message)), Encoding.Unicode);
            ushort nameLength = reader.ReadUInt16();
            string procedure = nameLength == 0xFFFF ? "#" + reader.ReadUInt16() : new string(reader.ReadChars(nameLength));
            reader.ReadUInt16();
            // SQL Server runs any procedure named in an RPC request; here every other one gets an
            // error answer.
            if (procedure != "#10" && !procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                SendError("Only sp_executesql is supported by the SQL Server stand-in, not " + procedure, DoneProc);
                return;
            }

            string statement = null;
            List<SqliteParameter> parameters = new List<SqliteParameter>();
            for (int index = 0; reader.BaseStream.Position < reader.BaseStream.Length; index++)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                reader.ReadByte();
                object value = ReadValue(reader);
                // Of sp_executesql's parameters, the first is the statement and the second, the
                // declaration list, is dropped, so declared types are not checked as SQL Server
                // does; the rest are bound by name.
                if (index == 0)
                    statement = (string)value;
                else if (index > 1)
                    parameters.Add(new SqliteParameter(name, value));
            }
            Execute(statement, parameters, true);
        }

        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            // Only these parameter types are read; any other throws, which closes the connection,
            // where SQL Server accepts every TDS type.
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6F: // DATETIMN
                    reader.ReadByte();
                    byte length = reader.ReadByte();
                    if (length == 0)
                        return DBNull.Value;
                    if (type == 0x68)
                        return reader.ReadByte() != 0;
                    if (type == 0x6F)
                        return new DateTime(1900, 1, 1).AddDays(reader.ReadInt32()).AddMilliseconds(Math.Round(reader.ReadUInt32() * 10 / 3.0));
                    return length == 1 ? reader.ReadByte() : length == 2 ? reader.ReadInt16() : length == 4 ? reader.ReadInt32() : reader.ReadInt64();
                case 0xA7: // VARCHAR
                case 0xE7: // NVARCHAR
                    ushort maxLength = reader.ReadUInt16();
                    reader.ReadBytes(Collation.Length);
                    return Text(type, maxLength == 0xFFFF ? ReadPlp(reader) : ReadBytes(reader, reader.ReadUInt16(), 0xFFFF));
                case 0x23: // TEXT
                case 0x63: // NTEXT
                    reader.ReadInt32();
                    reader.ReadBytes(Collation.Length);
                    return Text(type, ReadBytes(reader, reader.ReadInt32(), -1));
                default:
                    throw new NotSupportedException("TDS parameter type 0x" + type.ToString("X2"));
            }
        }

        private static byte[] ReadBytes(BinaryReader reader, int length, int nullLength)
        {
            return length == nullLength ? null : reader.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader reader)
        {
            if (reader.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream data = new MemoryStream();
            for (int chunk; (chunk = reader.ReadInt32()) != 0;)
                data.Write(reader.ReadBytes(chunk), 0, chunk);
            return data.ToArray();
        }

        private static object Text(byte type, byte[] data)
        {
            if (data == null)
                return DBNull.Value;
            return (type == 0xE7 || type == 0x63 ? Encoding.Unicode : Ansi).GetString(data);
        }

        private void Execute(string sql, List<SqliteParameter> parameters, bool rpc)
        {
            TokenWriter writer = new TokenWriter();
            try
            {
                using (SqliteCommand command = new SqliteCommand(Rewrite(sql), database))
                {
                    if (parameters != null)
                        command.Parameters.AddRange(parameters.ToArray());
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        bool results = false;
                        do
                        {
                            if (reader.FieldCount > 0)
                            {
                                WriteResult(writer, reader, rpc ? DoneInProc : Done);
                                results = true;
                            }
                        } while (reader.NextResult());
                        if (!results && reader.RecordsAffected >= 0)
                            DoneToken(writer, rpc ? DoneInProc : Done, (ushort)(DoneCount | (rpc ? DoneMore : 0)), reader.RecordsAffected);
                    }
                }
                Send(DoneToken(writer, rpc ? DoneProc : Done, 0, 0));
            }
            catch (SqliteException ex)
            {
                SendError(ex.Message, rpc ? DoneProc : Done);
            }
        }

        /// <summary>
        /// SQLite's forms of the T-SQL that the project's own statements use.
        /// </summary>
        internal static string Rewrite(string sql)
        {
            RegexOptions ignoreCase = RegexOptions.IgnoreCase;
            sql = Regex.Replace(sql, @"IF\s+NOT\s+EXISTS\s*\(\s*SELECT\s+\*\s+FROM\s+(dbo\.)?sysobjects\b.*?=\s*1\s*\)\s*CREATE\s+TABLE", "CREATE TABLE IF NOT EXISTS", ignoreCase | RegexOptions.Singleline);
            sql = Regex.Replace(sql, @"\bdbo\.", "", ignoreCase);
            sql = Regex.Replace(sql, @"\[([^\]]*)\]", "\"$1\"");
            sql = Regex.Replace(sql, @"\bN'", "'");
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "datetime('now', 'localtime')", ignoreCase);
            return Regex.Replace(sql, @"(?<='\s*)\+|\+(?=\s*')", "||");
        }

        private static void WriteResult(TokenWriter writer, SqliteDataReader reader, byte doneToken)
        {
            List<object[]> rows = new List<object[]>();
            while (reader.Read())
            {
                object[] row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
            }

            // SQLite's types are per value: a column takes the type its values share, else text.
            Type[] types = new Type[reader.FieldCount];
            for (int i = 0; i < types.Length; i++)
            {
                foreach (object[] row in rows)
                {
                    if (row[i] is DBNull)
                        continue;
                    Type type = row[i] is bool || row[i] is DateTime ? row[i].GetType()
                        : row[i] is long || row[i] is int || row[i] is short || row[i] is byte ? typeof(long)
                        : row[i] is double || row[i] is float || row[i] is decimal ? typeof(double) : typeof(string);
                    types[i] = types[i] == null || types[i] == type ? type : typeof(string);
                }
                // SQL Server reports each column's declared type; here it is taken from the
                // values, so a column with no non-null value, as in an empty result, or with
                // values of mixed kinds, goes out as Unicode text.
                types[i] = types[i] ?? typeof(string);
            }

            writer.Write((byte)0x81);
            writer.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                writer.Write(0u);
                writer.Write((ushort)0x0001);
                if (types[i] == typeof(string))
                {
                    writer.Write((byte)0xE7);
                    writer.Write((ushort)0xFFFF);
                    writer.Write(Collation);
                }
                else
                {
                    writer.Write(types[i] == typeof(long) ? (byte)0x26 : types[i] == typeof(bool) ? (byte)0x68 : types[i] == typeof(double) ? (byte)0x6D : (byte)0x6F);
                    writer.Write((byte)(types[i] == typeof(bool) ? 1 : 8));
                }
                writer.Write(BVarChar(reader.GetName(i)));
            }

            foreach (object[] row in rows)
            {
                writer.Write((byte)0xD1);
                for (int i = 0; i < types.Length; i++)
                    WriteValue(writer, types[i], row[i]);
            }
            DoneToken(writer, doneToken, DoneCount | DoneMore, rows.Count);
        }

        private static void WriteValue(TokenWriter writer, Type type, object value)
        {
            if (type == typeof(string))
            {
                if (value is DBNull)
                {
                    writer.Write(ulong.MaxValue);
                    return;
                }
                byte[] data = Encoding.Unicode.GetBytes(Convert.ToString(value));
                writer.Write((ulong)data.Length);
                if (data.Length > 0)
                {
                    writer.Write(data.Length);
                    writer.Write(data);
                }
                writer.Write(0);
            }
            else if (value is DBNull)
                writer.Write((byte)0);
            else if (type == typeof(bool))
            {
                writer.Write((byte)1);
                writer.Write((bool)value);
            }
            else
            {
                writer.Write((byte)8);
                if (type == typeof(long))
                    writer.Write(Convert.ToInt64(value));
                else if (type == typeof(double))
                    writer.Write(Convert.ToDouble(value));
                else
                {
                    TimeSpan sinceBase = (DateTime)value - new DateTime(1900, 1, 1);
                    writer.Write((int)Math.Floor(sinceBase.TotalDays));
                    writer.Write((uint)Math.Round((sinceBase - TimeSpan.FromDays(Math.Floor(sinceBase.TotalDays))).TotalMilliseconds * 3 / 10));
                }
            }
        }

        private void SendError(string message, byte doneToken)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = BVarChar("SqlServerStandIn");
            TokenWriter writer = new TokenWriter();
            writer.Write((byte)0xAA);
            writer.Write((ushort)(4 + 1 + 1 + 2 + text.Length + server.Length + 1 + 4));
            // Every error goes out with the same number, state and class, whatever SQLite
            // reported, where SQL Server gives each error its own.
            writer.Write(50000);
            writer.Write((byte)1);
            writer.Write((byte)16);
            writer.Write((ushort)message.Length);
            writer.Write(text);
            writer.Write(server);
            writer.Write((byte)0);
            writer.Write(1);
            Send(DoneToken(writer, doneToken, DoneError, 0));
        }

        private static TokenWriter DoneToken(TokenWriter writer, byte token, ushort status, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(count);
            return writer;
        }

        private static int HeadersLength(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static string Ucs2(byte[] data, int offset, int length)
        {
            return Encoding.Unicode.GetString(data, offset, length);
        }

        private static byte[] BVarChar(string value)
        {
            byte[] data = new byte[1 + value.Length * 2];
            data[0] = (byte)value.Length;
            Encoding.Unicode.GetBytes(value, 0, value.Length, data, 1);
            return data;
        }
    }

    internal class TokenWriter : BinaryWriter
    {
        public TokenWriter() : base(new MemoryStream(), Encoding.Unicode) { }

        public byte[] ToArray()
        {
            return ((MemoryStream)BaseStream).ToArray();
        }
    }
}
