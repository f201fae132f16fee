/*
 * Runs DbMsSQL against an in-process TdsServer. xUnit builds a new instance for each test, so each
 * test starts its own server on a free loopback port with empty in-memory tables, points the
 * connection string at it, and Dispose stops the listener. Call resets the out values before
 * calling mProcDT, and Search turns a WORKORDER_GET result into WorkOrder objects through
 * mDT2List.
 */
using RenbeNor.ENTITIES;
using RenbeNor.LIB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace RenbeNor.Tests
{
    /// <summary>
    /// DXProc가 부르는 대로 DbMsSQL을 부른다 (stubs/SqlServer 대체 서버에 연결).
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        private readonly SqlServer.TdsServer server;

        public DatabaseTests()
        {
            int port = FreePort();
            server = new SqlServer.TdsServer(port);
            server.Start();
            DbMsSQL.setConString("pw", "sa", "PopDatabase", "127.0.0.1," + port);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Binding to port 0 lets the system choose an unused port. The listener is released at
        /// once, so the port is free for the server, or is left with nothing listening as the
        /// no-server test needs.
        /// </summary>
        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private static DataTable Call<T>(eSP esp, T item, out string strError, out int? TotalQuery)
        {
            strError = string.Empty;
            TotalQuery = 0;
            return DbMsSQL.mProcDT(esp, item, new Common(), ref strError, ref TotalQuery);
        }

        private static List<WorkOrder> Search(string wo_dt)
        {
            string strError;
            int? TotalQuery;
            return DbMsSQL.mDT2List<WorkOrder>(Call(eSP.WORKORDER_GET, new WorkOrder { wo_dt = wo_dt }, out strError, out TotalQuery));
        }

        [Fact]
        public void CollectedPacketIsStored()
        {
            // socket_OnSDataReceiveString의 '100' 처리와 같이 만든다
            string packet = "$10003A20261213101530          #";
            string DataID = "127.0.0.1(40001)";
            IOTPacket m = new IOTPacket();
            m.iot_ip = DataID.Split('(')[0];
            m.iot_port = DataID.Split('(')[1].Split(')')[0];
            m.packet = packet;
            m.cmd = packet.Substring(1, 3);
            m.active_no = Convert.ToInt16(packet.Substring(4, 2));
            m.signal = packet[6];
            // Traced on this packet: cmd is "100", active_no is 3, signal is 'A', and the next 14
            // characters are parsed as yyyyMMddHHmmss. The text before '(' in DataID becomes
            // iot_ip, and the digits inside the parentheses become iot_port.
            m.recvdt = DateTime.ParseExact(packet.Substring(7, 14), "yyyyMMddHHmmss", new System.Globalization.CultureInfo("ko-KR", true));

            string strError;
            int? TotalQuery;
            Call(eSP.COUNT_SET, m, out strError, out TotalQuery);

            Assert.Equal("", strError);
            // The stub's Insert always returns 1, and that comes back through the @TotalQuery
            // output parameter.
            Assert.Equal(1, TotalQuery);
        }

        [Fact]
        public void WorkOrderIsFoundByItsDateAndGoneAfterDelete()
        {
            string strError;
            int? TotalQuery;
            Call(eSP.WORKORDER_SET, new WorkOrder { wo_dt = "2026-12-13", iot_ip = "127.0.0.1", mc_nm = "127.0.0.1", model_nm = "MODEL-A", ext = 90 }, out strError, out TotalQuery);
            Assert.Equal("", strError);
            Call(eSP.WORKORDER_SET, new WorkOrder { wo_dt = "2026-12-14", iot_ip = "127.0.0.2", mc_nm = "127.0.0.2", model_nm = "MODEL-B", ext = 30 }, out strError, out TotalQuery);

            List<WorkOrder> found = Search("2026-12-13");

            WorkOrder wo = Assert.Single(found);
            // idx comes from the table's AutoIncrement column seeded at 1, so any stored row has a
            // positive value.
            Assert.True(wo.idx > 0);
            Assert.Equal("2026-12-13", wo.wo_dt);
            Assert.Equal("127.0.0.1", wo.iot_ip);
            Assert.Equal("127.0.0.1", wo.mc_nm);
            Assert.Equal("MODEL-A", wo.model_nm);
            Assert.Equal(90, wo.ext);

            // Only idx is set here; the stub's WORKORDER_DEL removes the rows whose idx equals
            // @idx and reports their count.
            Call(eSP.WORKORDER_DEL, new WorkOrder { idx = wo.idx }, out strError, out TotalQuery);
            Assert.Equal("", strError);
            Assert.Equal(1, TotalQuery);
            Assert.Empty(Search("2026-12-13"));
            // The second order, with the other date, still being found shows that the delete
            // touched only the matching idx.
            Assert.Single(Search("2026-12-14"));
        }

        [Fact]
        public void NoServerGivesNullTableAndExceptionText()
        {
            // A fresh free port has no listener, so opening the connection fails; mProcDT then
            // returns null and puts the exception text in strError.
            DbMsSQL.setConString("pw", "sa", "PopDatabase", "127.0.0.1," + FreePort());
            string strError;
            int? TotalQuery;

            DataTable dt = Call(eSP.WORKORDER_GET, new WorkOrder { wo_dt = "2026-12-13" }, out strError, out TotalQuery);

            Assert.Null(dt);
            Assert.StartsWith("Exception :", strError);
        }

        [Fact]
        public void ProcedureErrorGivesTheConnectionBack()
        {
            // 풀에 연결이 하나뿐이면, 오류 뒤에 돌려주지 않은 연결 때문에 다음 호출이 실패한다
            DbMsSQL._mConString += ";Max Pool Size=1;Connect Timeout=3";
            string strError;
            int? TotalQuery;

            // A WorkOrder's properties do not fit COUNT_SET's parameter list, so Procedures.Run
            // raises an error that reaches the client as an ERROR token.
            Assert.Null(Call(eSP.COUNT_SET, new WorkOrder { wo_dt = "2026-12-13" }, out strError, out TotalQuery));
            Assert.StartsWith("Exception :", strError);

            // With one pooled connection and a three-second connect timeout, this call can only
            // succeed if the failed call above gave its connection back to the pool.
            Call(eSP.WORKORDER_SET, new WorkOrder { wo_dt = "2026-12-13", iot_ip = "127.0.0.1", mc_nm = "127.0.0.1", model_nm = "MODEL-A", ext = 1 }, out strError, out TotalQuery);
            Assert.Equal("", strError);
        }

        [Fact]
        public void DT2ListSkipsNullColumnsAndFailsWholeOnBadValue()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("idx", typeof(object));
            dt.Columns.Add("mc_nm", typeof(object));
            dt.Rows.Add(7, DBNull.Value);

            // The DBNull in mc_nm leaves that property at its default null instead of failing the
            // row.
            WorkOrder wo = Assert.Single(DbMsSQL.mDT2List<WorkOrder>(dt));
            Assert.Equal(7, wo.idx);
            Assert.Null(wo.mc_nm);

            dt.Rows.Add("칠", "A");
            // "칠" cannot become the int idx, so the whole call returns null and even the earlier
            // valid row is not returned.
            Assert.Null(DbMsSQL.mDT2List<WorkOrder>(dt));
        }
    }
}
