// Part of the SQL Server stand-in (see Program.cs): one client connection, in the part of TDS 7.4
// that System.Data.SqlClient uses: PRELOGIN without encryption, LOGIN7, SQLBatch, and RPC of
// sp_executesql or of the procedure P_GetNewTaskNo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    public class TdsSession
    {
        private const int PacketSize = 4096;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly Database database;
        private readonly MemoryStream output = new MemoryStream();
        private readonly BinaryWriter writer;

        public TdsSession(TcpClient client, Database database)
        {
            this.client = client;
            // Each packet goes out as two writes, header and body: without NoDelay the second one
            // waits for the client's delayed ACK.
            this.client.NoDelay = true;
            this.stream = client.GetStream();
            this.database = database;
            this.writer = new BinaryWriter(output);
        }

        public void Run()
        {
            using (client)
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(out type)) != null)
                    {
                        Handle(type, new BinaryReader(new MemoryStream(message)));
                        Send();
                    }
                }
                catch (Exception e)
                {
                    // The client has gone, or sent what this stand-in does not speak: only this
                    // connection ends.
                    Console.WriteLine(e.Message);
                }
            }
        }

        private void Handle(byte type, BinaryReader request)
        {
            switch (type)
            {
                case 0x12:
                    // PRELOGIN: version 15.0, encryption 0x02 (not supported), no instance, no MARS.
                    writer.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF });
                    writer.Write(new byte[] { 15, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 });
                    break;
                case 0x10:
                    WriteToken(0xE3, w => { w.Write((byte)1); WriteBVarChar(w, "MiveNex"); WriteBVarChar(w, "master"); });
                    WriteToken(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(Collation); w.Write((byte)0); });
                    WriteToken(0xE3, w => { w.Write((byte)4); WriteBVarChar(w, "4096"); WriteBVarChar(w, "4096"); });
                    WriteToken(0xAD, w => { w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); WriteBVarChar(w, "SQL Server stand-in"); w.Write(new byte[] { 15, 0, 0, 0 }); });
                    WriteDone(0xFD, 0, 0);
                    break;
                case 0x01:
                    SkipAllHeaders(request);
                    Execute(Encoding.Unicode.GetString(request.ReadBytes((int)(request.BaseStream.Length - request.BaseStream.Position))), null, false);
                    break;
                case 0x03:
                    Rpc(request);
                    break;
                case 0x06:
                    // ATTENTION: acknowledged with DONE_ATTN.
                    WriteDone(0xFD, 0x20, 0);
                    break;
                default:
                    throw new IOException("TDS packet type " + type + " is not supported");
            }
        }

        private void Rpc(BinaryReader request)
        {
            SkipAllHeaders(request);
            int nameLength = request.ReadUInt16();
            string procName = nameLength == 0xFFFF ? "#" + request.ReadUInt16() : ReadUnicode(request, nameLength);
            request.ReadUInt16();
            var parameters = new List<SqliteParameter>();
            var outputs = new List<bool>();
            while (request.BaseStream.Position < request.BaseStream.Length)
            {
                string name = ReadUnicode(request, request.ReadByte());
                outputs.Add((request.ReadByte() & 1) != 0);
                parameters.Add(new SqliteParameter(name, ReadValue(request)));
            }
            if (procName == "#10")
            {
                // sp_executesql: the statement, its declarations, then the values.
                Execute((string)parameters[0].Value, parameters.GetRange(2, parameters.Count - 2), true);
            }
            else if (procName.Equals("P_GetNewTaskNo", StringComparison.OrdinalIgnoreCase))
            {
                object newCode;
                lock (database)
                {
                    newCode = database.GetNewTaskNo(Find(parameters, "@CodeId"), Find(parameters, "@OrganId"));
                }
                for (int i = 0; i < parameters.Count; i++)
                {
                    // Every output parameter receives the same new code, whatever its name or
                    // declared type, where SQL Server returns each parameter's own value.
                    if (outputs[i])
                    {
                        // RETURNVALUE, as nvarchar(4000)
                        writer.Write((byte)0xAC);
                        writer.Write((ushort)i);
                        WriteBVarChar(writer, parameters[i].ParameterName);
                        writer.Write((byte)1);
                        writer.Write(0u);
                        writer.Write((ushort)1);
                        WriteTypeInfo("NVARCHAR");
                        WriteValue("NVARCHAR", newCode);
                    }
                }
                WriteEnd(true, 0, 0);
            }
            else
            {
                // Unknown procedures get this message under error number 50000, not SQL Server's
                // own 2812.
                WriteError("Could not find stored procedure '" + procName + "'.");
                WriteEnd(true, DoneError, 0);
            }
        }

        private void Execute(string sql, List<SqliteParameter> parameters, bool rpc)
        {
            try
            {
                int affected;
                // All sessions share one SQLite connection and take turns on this lock, so
                // statements from different clients run strictly one at a time on that single
                // connection.
                lock (database)
                {
                    using (var command = database.Command(sql))
                    {
                        if (parameters != null)
                        {
                            command.Parameters.AddRange(parameters);
                        }
                        using (var reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                {
                                    WriteResultSet(reader, rpc ? (byte)0xFF : (byte)0xFD);
                                }
                            }
                            while (reader.NextResult());
                            // One total count for the whole text ends the reply, where SQL Server
                            // sends a DONE for each statement.
                            affected = Math.Max(reader.RecordsAffected, 0);
                        }
                    }
                }
                WriteEnd(rpc, DoneCount, affected);
            }
            catch (Exception e)
            {
                // Whatever the statement wrote so far is dropped; the caller gets a SqlException.
                output.SetLength(0);
                WriteError(e.Message);
                WriteEnd(rpc, DoneError, 0);
            }
        }

        private void WriteResultSet(SqliteDataReader reader, byte doneToken)
        {
            var kinds = new string[reader.FieldCount];
            writer.Write((byte)0x81);
            writer.Write((ushort)kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                kinds[i] = Kind(reader.GetDataTypeName(i));
                writer.Write(0u);
                writer.Write((ushort)1);
                WriteTypeInfo(kinds[i]);
                WriteBVarChar(writer, reader.GetName(i));
            }
            long rows = 0;
            while (reader.Read())
            {
                writer.Write((byte)0xD1);
                for (int i = 0; i < kinds.Length; i++)
                {
                    WriteValue(kinds[i], reader.GetValue(i));
                }
                rows++;
            }
            WriteDone(doneToken, DoneMore | DoneCount, rows);
        }

        /// <summary>
        /// The TDS type of a column from SQLite's declared type: INT, BIT, UNIQUEIDENTIFIER and
        /// DATETIME as themselves, anything else as NVARCHAR.
        /// </summary>
        private static string Kind(string declaredType)
        {
            string name = declaredType.ToUpperInvariant();
            if (name.StartsWith("INT"))
            {
                return "INT";
            }
            // Columns of other types, such as decimal or float, reach the client as text, where
            // SQL Server would send them in their own types.
            return name == "BIT" || name == "UNIQUEIDENTIFIER" || name == "DATETIME" ? name : "NVARCHAR";
        }

        private void WriteTypeInfo(string kind)
        {
            switch (kind)
            {
                case "INT": writer.Write(new byte[] { 0x26, 4 }); break;
                case "BIT": writer.Write(new byte[] { 0x68, 1 }); break;
                case "UNIQUEIDENTIFIER": writer.Write(new byte[] { 0x24, 16 }); break;
                case "DATETIME": writer.Write(new byte[] { 0x6F, 8 }); break;
                default:
                    writer.Write((byte)0xE7);
                    writer.Write((ushort)8000);
                    writer.Write(Collation);
                    break;
            }
        }

        private void WriteValue(string kind, object value)
        {
            if (value is DBNull)
            {
                if (kind == "NVARCHAR")
                {
                    writer.Write((ushort)0xFFFF);
                }
                else
                {
                    writer.Write((byte)0);
                }
                return;
            }
            switch (kind)
            {
                case "INT":
                    writer.Write((byte)4);
                    writer.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case "BIT":
                    writer.Write((byte)1);
                    writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0);
                    break;
                case "UNIQUEIDENTIFIER":
                    writer.Write((byte)16);
                    writer.Write(Guid.Parse(Convert.ToString(value, CultureInfo.InvariantCulture)).ToByteArray());
                    break;
                case "DATETIME":
                    // days since 1900-01-01, then the time of day in 1/300 s
                    var date = DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    long ticks = (long)Math.Round((date - BaseDate).TotalMilliseconds * 0.3);
                    writer.Write((byte)8);
                    writer.Write((int)(ticks / 25920000));
                    writer.Write((uint)(ticks % 25920000));
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                    writer.Write((ushort)text.Length);
                    writer.Write(text);
                    break;
            }
        }

        /// <summary>
        /// One RPC parameter value, in the types that SqlClient sends for Dapper's parameters.
        /// </summary>
        private static object ReadValue(BinaryReader request)
        {
            byte type = request.ReadByte();
            if (type == 0xE7)
            {
                request.ReadUInt16();
                request.ReadBytes(Collation.Length);
                int length = request.ReadUInt16();
                return length == 0xFFFF ? DBNull.Value : (object)Encoding.Unicode.GetString(request.ReadBytes(length));
            }
            request.ReadByte();
            int size = request.ReadByte();
            if (size == 0)
            {
                return DBNull.Value;
            }
            switch (type)
            {
                case 0x26:
                    return size == 8 ? request.ReadInt64() : size == 4 ? request.ReadInt32() : size == 2 ? request.ReadInt16() : request.ReadByte();
                case 0x68:
                    return request.ReadByte() != 0 ? 1 : 0;
                case 0x24:
                    return new Guid(request.ReadBytes(16)).ToString();
                case 0x6F:
                    int days = request.ReadInt32();
                    return Database.FormatDate(BaseDate.AddDays(days).AddMilliseconds(Math.Round(request.ReadUInt32() / 0.3)));
                default:
                    // Parameters of other TDS types, such as decimal or float, end the whole
                    // connection here, where SQL Server would accept them.
                    throw new IOException("TDS type 0x" + type.ToString("X2") + " is not supported");
            }
        }

        private static object Find(List<SqliteParameter> parameters, string name)
        {
            var parameter = parameters.Find(p => p.ParameterName.Equals(name, StringComparison.OrdinalIgnoreCase));
            return parameter == null ? DBNull.Value : parameter.Value;
        }

        private void WriteError(string message)
        {
            WriteToken(0xAA, w =>
            {
                // Every error goes out as number 50000, state 1, class 16 with SQLite's own
                // message, not with SQL Server's number for the failure.
                w.Write(50000);
                w.Write((byte)1);
                w.Write((byte)16);
                w.Write((ushort)message.Length);
                w.Write(Encoding.Unicode.GetBytes(message));
                WriteBVarChar(w, "SQL Server stand-in");
                WriteBVarChar(w, string.Empty);
                w.Write(1);
            });
        }

        /// <summary>
        /// The end of a reply: DONE after a batch; RETURNSTATUS and DONEPROC after an RPC.
        /// </summary>
        private void WriteEnd(bool rpc, ushort status, long count)
        {
            if (rpc)
            {
                writer.Write((byte)0x79);
                // The return status is always 0, whereas SQL Server sends the value the procedure
                // returned.
                writer.Write(0);
            }
            WriteDone(rpc ? (byte)0xFE : (byte)0xFD, status, count);
        }

        private void WriteDone(byte token, ushort status, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(count);
        }

        private void WriteToken(byte token, Action<BinaryWriter> body)
        {
            var buffer = new MemoryStream();
            body(new BinaryWriter(buffer));
            writer.Write(token);
            writer.Write((ushort)buffer.Length);
            writer.Write(buffer.ToArray());
        }

        private static void WriteBVarChar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }

        private static string ReadUnicode(BinaryReader request, int length)
        {
            return Encoding.Unicode.GetString(request.ReadBytes(length * 2));
        }

        private static void SkipAllHeaders(BinaryReader request)
        {
            request.ReadBytes(request.ReadInt32() - 4);
        }

        private byte[] ReadMessage(out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                try
                {
                    stream.ReadExactly(header);
                }
                catch (EndOfStreamException)
                {
                    type = 0;
                    return null;
                }
                type = header[0];
                var body = new byte[(header[2] << 8 | header[3]) - header.Length];
                stream.ReadExactly(body);
                message.Write(body);
                if ((header[1] & 1) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        /// <summary>
        /// Sends the reply written so far as type 4 packets of at most PacketSize bytes.
        /// </summary>
        private void Send()
        {
            byte[] data = output.ToArray();
            output.SetLength(0);
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
                stream.Write(data, offset, length);
                offset += length;
            }
            while (offset < data.Length);
        }
    }
}
