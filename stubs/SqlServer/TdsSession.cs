// Stand-in for SQL Server (see README): one client connection over TDS 7.4. It answers PRELOGIN
// (encryption not supported), accepts any LOGIN7, runs SQL batches and RPCs (sp_executesql, or a
// stored procedure of StoredProcedures), and sends rows with the types of Database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Norrania.Stubs.SqlServer
{
    public class TdsSession
    {
        private const int PacketSize = 4096;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient _client;
        private readonly Database _database;
        private readonly StoredProcedures _procedures;
        private Stream _stream;

        public TdsSession(TcpClient client, Database database, StoredProcedures procedures)
        {
            _client = client;
            _database = database;
            _procedures = procedures;
        }

        public void Run()
        {
            using (_client)
            using (_stream = _client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while (ReadMessage(out type, out message))
                    {
                        var response = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                        switch (type)
                        {
                            case 0x12: PreLogin(response); break;
                            case 0x10: Login(response); break;
                            case 0x01: Batch(new BinaryReader(new MemoryStream(message), Encoding.Unicode), response); break;
                            case 0x03: Rpc(new BinaryReader(new MemoryStream(message), Encoding.Unicode), response); break;
                            default: Done(response, 0xFD, type == 0x06 ? DoneAttention : (ushort)0, 0); break;
                        }
                        WriteMessage(((MemoryStream)response.BaseStream).ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        #region Packets
        private bool ReadMessage(out byte type, out byte[] message)
        {
            var body = new MemoryStream();
            type = 0;
            var header = new byte[8];
            while (true)
            {
                if (!ReadExactly(header, 8))
                {
                    message = null;
                    return false;
                }
                type = header[0];
                var payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(payload, payload.Length))
                {
                    message = null;
                    return false;
                }
                body.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    break;
            }
            message = body.ToArray();
            return true;
        }

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        private void WriteMessage(byte[] message)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + length == message.Length;
                var packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // Bytes 4 and 5 stay zero, so no session id is reported in the packet header,
                // whereas SQL Server puts the session's SPID there.
                packet[6] = packetId++;
                Buffer.BlockCopy(message, offset, packet, 8, length);
                _stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < message.Length);
            _stream.Flush();
        }
        #endregion

        #region Login
        private static void PreLogin(BinaryWriter w)
        {
            // Options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, then their data.
            byte[][] data = { new byte[] { 12, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.Write((byte)i);
                WriteBigEndian(w, (ushort)offset);
                WriteBigEndian(w, (ushort)data[i].Length);
                offset += data[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in data)
                w.Write(option);
        }

        private static void Login(BinaryWriter w)
        {
            EnvChange(w, 1, "Norrania", "master");
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + Collation.Length + 1));
            w.Write((byte)7);
            w.Write((byte)Collation.Length);
            w.Write(Collation);
            w.Write((byte)0);

            const string serverName = "Norrania SQL Server stand-in";
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + serverName.Length * 2 + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(w, serverName);
            w.Write(new byte[] { 12, 0, 0, 0 });

            // The packet size is always 4096, whatever the client asked for in LOGIN7, whereas SQL
            // Server negotiates it from the client's request.
            EnvChange(w, 4, PacketSize.ToString(), PacketSize.ToString());
            Done(w, 0xFD, 0, 0);
        }

        private static void EnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
            w.Write(type);
            WriteBVarChar(w, newValue);
            WriteBVarChar(w, oldValue);
        }
        #endregion

        #region Requests
        private static void SkipAllHeaders(BinaryReader r)
        {
            int totalLength = r.ReadInt32();
            r.BaseStream.Position += totalLength - 4;
        }

        private void Batch(BinaryReader r, BinaryWriter w)
        {
            SkipAllHeaders(r);
            var text = Encoding.Unicode.GetString(r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)));
            try
            {
                int recordsAffected;
                List<Result> results = _database.Execute(text, null, out recordsAffected);
                foreach (Result result in results)
                {
                    WriteResult(w, result);
                    Done(w, 0xFD, DoneCount | DoneMore, result.Rows.Count);
                }
                Done(w, 0xFD, recordsAffected >= 0 ? DoneCount : (ushort)0, Math.Max(recordsAffected, 0));
            }
            catch (Exception exc)
            {
                Error(w, exc.Message);
                Done(w, 0xFD, DoneError, 0);
            }
        }

        private void Rpc(BinaryReader r, BinaryWriter w)
        {
            try
            {
                SkipAllHeaders(r);
                string name;
                ushort nameLength = r.ReadUInt16();
                if (nameLength == 0xFFFF)
                {
                    ushort procId = r.ReadUInt16();
                    // Only procedure id 10 (sp_executesql) is recognised; other special procedures
                    // such as sp_prepare or sp_execute become names that StoredProcedures.Call
                    // does not know, so the call fails, unlike SQL Server, which runs them.
                    name = procId == 10 ? "sp_executesql" : "proc " + procId;
                }
                else
                {
                    name = Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
                }
                r.ReadUInt16(); // option flags
                var parameters = new List<KeyValuePair<string, object>>();
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    byte b = r.ReadByte();
                    if (b == 0x80 || b == 0xFF) break; // SqlClient's callers here send one RPC a request
                    string paramName = Encoding.Unicode.GetString(r.ReadBytes(b * 2));
                    r.ReadByte(); // status flags
                    parameters.Add(new KeyValuePair<string, object>(paramName, ReadValue(r)));
                }

                int status = 0;
                if (string.Equals(name, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    int recordsAffected;
                    // The second parameter, the parameter declaration string, is skipped unread:
                    // values keep the types they were sent with, whereas SQL Server converts each
                    // value to its declared type.
                    List<Result> results = _database.Execute((string)parameters[0].Value, parameters.Skip(2), out recordsAffected);
                    WriteResults(w, results, recordsAffected);
                }
                else
                {
                    var results = new List<Result>();
                    status = _procedures.Call(name, parameters.ToDictionary(p => p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase), results);
                    WriteResults(w, results, -1);
                }
                // Only the return status is sent; output parameters get no RETURNVALUE tokens, so
                // a caller reading them back gets nothing, unlike SQL Server.
                w.Write((byte)0x79);
                w.Write(status);
                Done(w, 0xFE, 0, 0);
            }
            catch (Exception exc)
            {
                Error(w, exc.Message);
                Done(w, 0xFE, DoneError, 0);
            }
        }

        private static void WriteResults(BinaryWriter w, List<Result> results, int recordsAffected)
        {
            foreach (Result result in results)
            {
                WriteResult(w, result);
                Done(w, 0xFF, DoneCount | DoneMore, result.Rows.Count);
            }
            if (recordsAffected >= 0)
                Done(w, 0xFF, DoneCount | DoneMore, recordsAffected);
        }

        private static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            switch (type)
            {
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6F:
                {
                    r.ReadByte(); // max length
                    int length = r.ReadByte();
                    if (length == 0) return null;
                    byte[] bytes = r.ReadBytes(length);
                    switch (type)
                    {
                        case 0x24: return new Guid(bytes);
                        case 0x68: return bytes[0] != 0;
                        case 0x6D: return length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
                        case 0x6F:
                            return length == 4
                                ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(bytes, 0)).AddMinutes(BitConverter.ToUInt16(bytes, 2))
                                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(bytes, 4) * 10 / 3.0));
                        default:
                            return length == 1 ? bytes[0] : length == 2 ? BitConverter.ToInt16(bytes, 0) : length == 4 ? BitConverter.ToInt32(bytes, 0) : (object)BitConverter.ToInt64(bytes, 0);
                    }
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    ushort maxLength = r.ReadUInt16();
                    r.ReadBytes(5); // collation
                    // Non-Unicode varchar values are decoded as UTF-8 whatever the collation says,
                    // whereas SQL Server uses the code page of the sent collation.
                    Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.UTF8;
                    byte[] bytes = maxLength == 0xFFFF ? ReadPlp(r) : ReadShortValue(r);
                    return bytes == null ? null : encoding.GetString(bytes);
                }
                case 0x63: case 0x23:
                {
                    r.ReadInt32(); // max length
                    r.ReadBytes(5); // collation
                    int length = r.ReadInt32();
                    if (length == -1) return null;
                    return (type == 0x63 ? Encoding.Unicode : Encoding.UTF8).GetString(r.ReadBytes(length));
                }
                // Parameter types other than those above, such as decimal or varbinary, are
                // rejected here, though SQL Server accepts them.
                default:
                    throw new InvalidOperationException(string.Format("Type de paramètre non géré : 0x{0:X2}", type));
            }
        }

        private static byte[] ReadShortValue(BinaryReader r)
        {
            ushort length = r.ReadUInt16();
            return length == 0xFFFF ? null : r.ReadBytes(length);
        }

        private static byte[] ReadPlp(BinaryReader r)
        {
            if (r.ReadUInt64() == ulong.MaxValue) return null;
            var bytes = new MemoryStream();
            for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
                bytes.Write(r.ReadBytes(chunk), 0, chunk);
            return bytes.ToArray();
        }
        #endregion

        #region Tokens
        private static void WriteResult(BinaryWriter w, Result result)
        {
            w.Write((byte)0x81);
            w.Write((ushort)result.Names.Length);
            for (int i = 0; i < result.Names.Length; i++)
            {
                w.Write(0); // user type
                // Every column is declared nullable, and text columns are declared nvarchar with a
                // byte length of 8000, whatever the real column's nullability and length.
                w.Write((ushort)0x0001); // nullable
                switch (result.Types[i])
                {
                    case TdsType.Guid: w.Write(new byte[] { 0x24, 16 }); break;
                    case TdsType.Int: w.Write(new byte[] { 0x26, 4 }); break;
                    case TdsType.BigInt: w.Write(new byte[] { 0x26, 8 }); break;
                    case TdsType.Bit: w.Write(new byte[] { 0x68, 1 }); break;
                    case TdsType.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
                    case TdsType.Float: w.Write(new byte[] { 0x6D, 8 }); break;
                    default:
                        w.Write((byte)0xE7);
                        w.Write((ushort)8000);
                        w.Write(Collation);
                        break;
                }
                WriteBVarChar(w, result.Names[i]);
            }

            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                    WriteValue(w, result.Types[i], row[i]);
            }
        }

        private static void WriteValue(BinaryWriter w, TdsType type, object value)
        {
            if (value == null)
            {
                if (type == TdsType.NVarChar) w.Write((ushort)0xFFFF); else w.Write((byte)0);
                return;
            }
            switch (type)
            {
                case TdsType.Guid:
                    w.Write((byte)16);
                    w.Write(value is Guid ? ((Guid)value).ToByteArray() : new Guid(value.ToString()).ToByteArray());
                    break;
                case TdsType.Int:
                    w.Write((byte)4);
                    w.Write(Convert.ToInt32(value));
                    break;
                case TdsType.BigInt:
                    w.Write((byte)8);
                    w.Write(Convert.ToInt64(value));
                    break;
                case TdsType.Bit:
                    w.Write((byte)1);
                    w.Write((byte)(Convert.ToBoolean(value) ? 1 : 0));
                    break;
                case TdsType.Float:
                    w.Write((byte)8);
                    w.Write(Convert.ToDouble(value));
                    break;
                case TdsType.DateTime:
                    var date = Convert.ToDateTime(value);
                    TimeSpan time = date - new DateTime(1900, 1, 1);
                    w.Write((byte)8);
                    w.Write((int)Math.Floor(time.TotalDays));
                    w.Write((uint)Math.Round(date.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                default:
                    byte[] bytes = Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    w.Write((ushort)bytes.Length);
                    w.Write(bytes);
                    break;
            }
        }

        private static void Done(BinaryWriter w, byte token, ushort status, long rowCount)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rowCount);
        }

        private static void Error(BinaryWriter w, string message)
        {
            const string serverName = "Norrania";
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + serverName.Length * 2 + 1 + 4));
            w.Write(50000);
            w.Write((byte)1); // state
            w.Write((byte)16); // class
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(w, serverName);
            WriteBVarChar(w, string.Empty);
            w.Write(1); // line number
        }

        private static void WriteBVarChar(BinaryWriter w, string value)
        {
            w.Write((byte)value.Length);
            w.Write(Encoding.Unicode.GetBytes(value));
        }

        private static void WriteBigEndian(BinaryWriter w, ushort value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }
        #endregion
    }
}
