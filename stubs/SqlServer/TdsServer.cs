// SQL Server 대체(stand-in): System.Data.SqlClient가 쓰는 만큼의 TDS 7.4 (PRELOGIN, LOGIN7, RPC)를 말한다.
// 암호화는 지원하지 않는다고 답하고, 어떤 로그인이든 받는다.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    public class TdsServer
    {
        private const int PacketSize = 4096;
        // Latin1_General_CI_AS (LCID 0x0409, 코드 페이지 1252)
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpListener listener;
        private readonly Procedures procedures = new Procedures();

        public TdsServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(object state)
        {
            using (TcpClient client = (TcpClient)state)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply);
                        switch (type)
                        {
                            case 0x12: PreLogin(w); break;
                            case 0x10: Login(w, message); break;
                            case 0x03: Rpc(w, message); break;
                            // Any other message, including an SQL batch (0x01) or an attention
                            // (0x06), gets an error here, whereas SQL Server runs batches and
                            // acknowledges attentions.
                            default: Error(w, 0xFD, 50000, "Unsupported TDS message 0x" + type.ToString("X2")); break;
                        }
                        WriteMessage(stream, reply.ToArray());
                    }
                }
                catch (IOException) { }
            }
        }

        //패킷 헤더(8바이트)를 떼고 마지막 패킷(status 0x01)까지 이어 붙인다. 연결이 끝나면 null.
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header, 8)) { return null; }
                type = header[0];
                byte[] data = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, data, data.Length)) { return null; }
                message.Write(data, 0, data.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0) { return false; }
            }
            return true;
        }

        //응답(type 0x04)을 PacketSize 단위 패킷으로 나누어 보낸다.
        private static void WriteMessage(Stream stream, byte[] data)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length == data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            } while (offset < data.Length);
        }

        private static void PreLogin(BinaryWriter w)
        {
            // 옵션: 토큰, 오프셋(BE), 길이(BE). VERSION, ENCRYPTION(0x02 지원 안 함), INSTOPT, THREADID, MARS
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[0], new byte[] { 0x00 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.Write((byte)i);
                w.Write((byte)(offset >> 8));
                w.Write((byte)offset);
                w.Write((byte)0);
                w.Write((byte)options[i].Length);
                offset += options[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] option in options) { w.Write(option); }
        }

        private static void Login(BinaryWriter w, byte[] login)
        {
            // LOGIN7의 ibDatabase/cchDatabase
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            // The database named in LOGIN7 is reported back without any check that it exists,
            // whereas SQL Server refuses a login to an unknown database.
            Token(w, 0xE3, t => { t.Write((byte)1); BVarChar(t, database); BVarChar(t, "master"); });
            Token(w, 0xE3, t => { t.Write((byte)7); t.Write((byte)Collation.Length); t.Write(Collation); t.Write((byte)0); });
            // The packet size is always reported as 4096, whatever LOGIN7 asked for, whereas SQL
            // Server agrees to the size the client requests within its limits.
            Token(w, 0xE3, t => { t.Write((byte)4); BVarChar(t, PacketSize.ToString()); BVarChar(t, PacketSize.ToString()); });
            Token(w, 0xAD, t =>
            {
                t.Write((byte)1);
                t.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(t, "SQL Server stand-in");
                t.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            Done(w, 0xFD, 0, 0);
        }

        /// <summary>
        /// 프로시저 이름과 매개변수를 읽어 실행하고 결과 집합, RETURNSTATUS, 출력 매개변수, DONEPROC을 쓴다.
        /// </summary>
        private void Rpc(BinaryWriter w, byte[] m)
        {
            int pos = BitConverter.ToInt32(m, 0);
            // Only the named form of the procedure is read; SQL Server also accepts a numeric
            // procedure ID, marked by a name length of 0xFFFF.
            int nameLength = BitConverter.ToUInt16(m, pos);
            string procedure = Encoding.Unicode.GetString(m, pos + 2, nameLength * 2);
            pos += 2 + nameLength * 2 + 2;

            Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<string> outputs = new List<string>();
            Dictionary<string, byte[]> typeInfos = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            DataTable result;
            try
            {
                while (pos < m.Length)
                {
                    string name = Encoding.Unicode.GetString(m, pos + 1, m[pos] * 2);
                    pos += 1 + m[pos] * 2;
                    if ((m[pos++] & 0x01) != 0) { outputs.Add(name); }
                    byte[] typeInfo;
                    args[name] = ReadValue(m, ref pos, out typeInfo);
                    typeInfos[name] = typeInfo;
                }
                result = procedures.Run(procedure, args);
            }
            catch (Exception ex)
            {
                Error(w, 0xFE, ex is SqlServerError ? ((SqlServerError)ex).Number : 50000, ex.Message);
                return;
            }

            if (result != null)
            {
                w.Write((byte)0x81);
                w.Write((ushort)result.Columns.Count);
                foreach (DataColumn column in result.Columns)
                {
                    w.Write(0);
                    w.Write((ushort)0x0001);
                    w.Write(ColumnType(column));
                    BVarChar(w, column.ColumnName);
                }
                foreach (DataRow row in result.Rows)
                {
                    w.Write((byte)0xD1);
                    foreach (DataColumn column in result.Columns)
                    {
                        WriteValue(w, ColumnType(column), row[column] == DBNull.Value ? null : row[column]);
                    }
                }
                Done(w, 0xFF, 0x0011, result.Rows.Count);
            }
            w.Write((byte)0x79);
            w.Write(0);
            for (int i = 0; i < outputs.Count; i++)
            {
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                BVarChar(w, outputs[i]);
                w.Write((byte)0x01);
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(typeInfos[outputs[i]]);
                WriteValue(w, typeInfos[outputs[i]], args[outputs[i]]);
            }
            Done(w, 0xFE, 0, 0);
        }

        private static byte[] ColumnType(DataColumn column)
        {
            if (column.DataType == typeof(int)) { return new byte[] { 0x26, 4 }; }
            // Every column that is not int goes out as NVARCHAR text built by Convert.ToString, so
            // a date stored here reaches the client as a string, whereas SQL Server sends the
            // column's own type.
            return new byte[] { 0xE7, 0x40, 0x1F, Collation[0], Collation[1], Collation[2], Collation[3], Collation[4] };
        }

        /// <summary>
        /// TYPE_INFO와 값을 읽는다: INTN, DATETIMN, NVARCHAR, BIGVARCHR (SqlClient가 보내는 형식)
        /// </summary>
        private static object ReadValue(byte[] m, ref int pos, out byte[] typeInfo)
        {
            int start = pos;
            byte type = m[pos++];
            int length;
            object value = null;
            switch (type)
            {
                case 0x26:
                case 0x6F:
                    pos++;
                    typeInfo = Slice(m, start, pos - start);
                    length = m[pos++];
                    if (length == 1) { value = m[pos]; }
                    else if (length == 2) { value = BitConverter.ToInt16(m, pos); }
                    else if (length == 4 && type == 0x26) { value = BitConverter.ToInt32(m, pos); }
                    else if (length == 8 && type == 0x26) { value = BitConverter.ToInt64(m, pos); }
                    else if (length == 8) { value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, pos)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(m, pos + 4) * 10 / 3.0)); }
                    else if (length != 0) { throw new NotSupportedException("Unsupported length " + length + " of type 0x" + type.ToString("X2")); }
                    break;
                case 0xE7:
                case 0xA7:
                    if (BitConverter.ToUInt16(m, pos) == 0xFFFF) { throw new NotSupportedException("(max) parameters are not supported"); }
                    pos += 2 + 5;
                    typeInfo = Slice(m, start, pos - start);
                    length = BitConverter.ToUInt16(m, pos);
                    pos += 2;
                    if (length == 0xFFFF) { length = 0; }
                    else { value = (type == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(m, pos, length); }
                    break;
                default:
                    // Any other parameter type, such as BIT or DECIMAL, reaches Rpc's catch and
                    // becomes error 50000 for the client, though SQL Server accepts those types.
                    throw new NotSupportedException("Unsupported parameter type 0x" + type.ToString("X2"));
            }
            pos += length;
            return value;
        }

        private static void WriteValue(BinaryWriter w, byte[] typeInfo, object value)
        {
            //INTN: 형식의 길이만큼 리틀 엔디언
            if (typeInfo[0] == 0x26)
            {
                if (value == null) { w.Write((byte)0); return; }
                w.Write(typeInfo[1]);
                w.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, typeInfo[1]);
            }
            else
            {
                if (value == null) { w.Write((ushort)0xFFFF); return; }
                byte[] bytes = (typeInfo[0] == 0xE7 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetBytes(Convert.ToString(value));
                w.Write((ushort)bytes.Length);
                w.Write(bytes);
            }
        }

        private static byte[] Slice(byte[] m, int start, int length)
        {
            byte[] slice = new byte[length];
            Array.Copy(m, start, slice, 0, length);
            return slice;
        }

        //ERROR 토큰(심각도 16)과 오류 비트가 선 DONE
        private static void Error(BinaryWriter w, byte done, int number, string message)
        {
            Token(w, 0xAA, t =>
            {
                t.Write(number);
                t.Write((byte)1);
                t.Write((byte)16);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                BVarChar(t, "RenbeNor");
                BVarChar(t, "");
                t.Write(1);
            });
            Done(w, done, 0x0002, 0);
        }

        private static void Done(BinaryWriter w, byte token, ushort status, long rowCount)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(rowCount);
        }

        //USHORT 길이가 앞에 붙는 토큰
        private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            MemoryStream data = new MemoryStream();
            body(new BinaryWriter(data));
            w.Write(token);
            w.Write((ushort)data.Length);
            w.Write(data.ToArray());
        }

        private static void BVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }
    }
}
