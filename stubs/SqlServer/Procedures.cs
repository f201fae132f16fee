// SQL Server 대체(stand-in): PopDatabase.sql의 네 프로시저를 같은 매개변수 목록으로 메모리 테이블에서 실행한다.
using System;
using System.Collections.Generic;
using System.Data;

namespace SqlServer
{
    /// <summary>
    /// SQL Server가 돌려주는 오류 (ERROR 토큰이 된다)
    /// </summary>
    public class SqlServerError : Exception
    {
        public int Number { get; }

        public SqlServerError(int number, string message) : base(message)
        {
            Number = number;
        }
    }

    public class Procedures
    {
        /// <summary>
        /// 프로시저별 매개변수. '='로 끝나는 것은 NULL 기본값이 있다.
        /// </summary>
        private static readonly Dictionary<string, string[]> declared = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "COUNT_SET", new[] { "@idx", "@iot_ip", "@iot_port", "@cmd", "@packet", "@active_no", "@signal", "@recvdt", "@TotalQuery", "@sVal" } },
            { "WORKORDER_SET", new[] { "@idx", "@wo_dt", "@iot_ip", "@mc_nm", "@model_nm", "@ext", "@TotalQuery", "@sVal" } },
            { "WORKORDER_GET", new[] { "@idx", "@wo_dt", "@iot_ip=", "@mc_nm=", "@model_nm=", "@ext", "@TotalQuery", "@sVal" } },
            { "WORKORDER_DEL", new[] { "@idx", "@wo_dt=", "@iot_ip=", "@mc_nm=", "@model_nm=", "@ext", "@TotalQuery", "@sVal" } },
        };

        /// <summary>
        /// Both tables live only in this object's memory, so their rows are gone once it is
        /// discarded, whereas SQL Server keeps table rows on disk.
        /// </summary>
        private readonly DataTable iot_term_data = NewTable("iot_term_data", "iot_ip", "iot_port", "cmd", "packet", "active_no", "signal", "recvdt");
        private readonly DataTable work_order = NewTable("work_order", "wo_dt", "iot_ip", "mc_nm", "model_nm", "ext");

        private static DataTable NewTable(string name, params string[] columns)
        {
            DataTable table = new DataTable(name);
            DataColumn idx = table.Columns.Add("idx", typeof(int));
            idx.AutoIncrement = true;
            idx.AutoIncrementSeed = 1;
            foreach (string column in columns)
            {
                table.Columns.Add(column, column == "ext" ? typeof(int) : typeof(object));
            }
            return table;
        }

        /// <summary>
        /// 프로시저를 실행한다. args에는 보낸 매개변수가 이름으로 들어 있고, @TotalQuery와 @sVal이 채워진다.
        /// 결과 집합이 없으면 null.
        /// </summary>
        public DataTable Run(string procedure, Dictionary<string, object> args)
        {
            string[] parameters;
            if (!declared.TryGetValue(procedure, out parameters))
            {
                throw new SqlServerError(2812, "Could not find stored procedure '" + procedure + "'.");
            }
            foreach (string name in args.Keys)
            {
                if (Array.FindIndex(parameters, p => string.Equals(p.TrimEnd('='), name, StringComparison.OrdinalIgnoreCase)) < 0)
                {
                    throw new SqlServerError(8145, name + " is not a parameter for procedure " + procedure + ".");
                }
            }
            foreach (string p in parameters)
            {
                if (!p.EndsWith("=") && !args.ContainsKey(p))
                {
                    throw new SqlServerError(201, "Procedure or function '" + procedure + "' expects parameter '" + p + "', which was not supplied.");
                }
            }

            DataTable result = null;
            lock (this)
            {
                try
                {
                    switch (procedure.ToUpperInvariant())
                    {
                        case "COUNT_SET":
                            args["@TotalQuery"] = Insert(iot_term_data, args);
                            break;
                        case "WORKORDER_SET":
                            args["@TotalQuery"] = Insert(work_order, args);
                            break;
                        case "WORKORDER_GET":
                            result = work_order.Clone();
                            foreach (DataRow row in work_order.Rows)
                            {
                                if (Equals(row["wo_dt"], args["@wo_dt"])) { result.ImportRow(row); }
                            }
                            args["@TotalQuery"] = result.Rows.Count;
                            break;
                        case "WORKORDER_DEL":
                            int deleted = 0;
                            foreach (DataRow row in work_order.Select())
                            {
                                if (Equals(row["idx"], args["@idx"])) { work_order.Rows.Remove(row); deleted++; }
                            }
                            args["@TotalQuery"] = deleted;
                            break;
                    }
                    args["@sVal"] = "";
                }
                catch (Exception ex)
                {
                    args["@TotalQuery"] = 0;
                    args["@sVal"] = ex.Message.Length > 200 ? ex.Message.Substring(0, 200) : ex.Message;
                }
            }
            return result;
        }

        //idx는 자동 증가, 나머지는 같은 이름의 매개변수 값
        private static int Insert(DataTable table, Dictionary<string, object> args)
        {
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                if (column.ColumnName != "idx")
                {
                    object value;
                    row[column] = args.TryGetValue("@" + column.ColumnName, out value) && value != null ? value : DBNull.Value;
                }
            }
            table.Rows.Add(row);
            return 1;
        }
    }
}
