/*
 * Runs SQL Server stored procedures and maps their results to model objects by reflection. mProcDS
 * opens a connection with the shared connection string and runs the procedure named after the eSP
 * value. Its parameters come from setProcParam: one input for each non-null public property of
 * each model, plus the @TotalQuery and @sVal outputs. After filling a DataSet, mProcDS copies the
 * outputs into the ref arguments. mProcDT keeps only the first table, and mDT2List copies each row
 * into a new T by matching column names to property names. Failures are recorded in _mSqlErrorMsg
 * and returned as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

namespace RenbeNor.LIB
{
    /// <summary>
    /// MS-SQL실행 LIBRARY
    /// </summary>
    public class DbMsSQL
    {
        /// <summary>
        /// Last error text of this class, shared by all callers. It is cleared at the start of
        /// mProcDS and mDT2List and set in their catch blocks and in GetNewObject.
        /// </summary>
        private static string _mSqlErrorMsg;

        /// <summary>
        /// Default connection string, used by every call until setConString replaces it.
        /// </summary>
        public static string _mConString = "Password=<password>; Persist Security Info=True;User ID=<user>;Initial Catalog=PopDatabase;Data Source=192.168.0.201";

        /// <summary>
        /// 연결문자열 셋팅
        /// </summary>
        /// <param name="Password">DB비밀번호</param>
        /// <param name="UserID">ID</param>
        /// <param name="Database">DB명</param>
        /// <param name="IP">접속주소</param>
        public static void setConString(string Password, string UserID, string Database, string IP)
        {
            // Replaces the shared string for all later calls; each call opens its own connection,
            // so no open connection is affected.
            _mConString = "Password=" + Password + "; Persist Security Info=True;User ID=" + UserID + "; Initial Catalog=" + Database + "; Data Source=" + IP;
        }

        /// <summary>
        /// SqlCommand를 DataTable로 반환
        /// </summary>
        /// <param name="procedure">프로시져명</param>
        /// <param name="ModelField">프로시져 파라미터(모델1)</param>
        /// <param name="CommonField">프로시져 파라미터(모델2)</param>
        /// <param name="strError">프로시져 sVal</param>
        /// <param name="TotalQuery">프로시져 TotalQuery</param>
        /// <returns></returns>
        public static DataTable mProcDT(eSP procedure, object ModelField, object CommonField, ref string strError, ref int? TotalQuery)
        {

            DataSet ds = mProcDS(procedure, ModelField, CommonField, ref strError, ref TotalQuery);

            // mProcDS returns null only from its catch block, and in that case strError already
            // holds the exception message.
            if (ds == null)
            {
                return null;
            }

            // A procedure that returns no result set leaves the DataSet with no tables, which is
            // reported as null like a failure.
            if (ds.Tables.Count == 0)
            {
                return null;
            }
            return ds.Tables[0];
        }

        /// <summary>
        /// SqlCommand를 DataSet으로 반환
        /// </summary>
        /// <param name="procedure">프로시져명</param>
        /// <param name="ModelField">프로시져 파라미터(모델1)</param>
        /// <param name="CommonField">프로시져 파라미터(모델2)</param>
        /// <param name="strError">프로시져 sVal</param>
        /// <param name="TotalQuery">프로시져 TotalQuery</param>
        /// <returns></returns>
        public static DataSet mProcDS(eSP procedure, object ModelField, object CommonField, ref string strError, ref int? TotalQuery)
        {
            // 예외가 나도 finally에서 연결을 풀에 돌려준다.
            SqlConnection conn = new SqlConnection();
            try
            {
                _mSqlErrorMsg = "";

                conn.ConnectionString = _mConString;
                conn.Open();

                // The enum member name is used as the procedure name, so eSP.WORKORDER_GET runs
                // the procedure WORKORDER_GET.
                SqlDataAdapter mCmd = new SqlDataAdapter(procedure.ToString(), conn);
                mCmd.SelectCommand.CommandType = CommandType.StoredProcedure;

                List<SqlParameter> paramItems = setProcParam(ModelField, CommonField);

                foreach (SqlParameter param in paramItems)
                {
                    mCmd.SelectCommand.Parameters.Add(param);
                }

                DataSet ds = new DataSet();

                mCmd.Fill(ds);
                // Output values are read after Fill has consumed the results. @sVal is the
                // procedure's error text, and DXProc.Set treats any non-empty value as failure. If
                // the procedure leaves @sVal unset, DBNull's ToString gives an empty string, which
                // counts as success.
                strError = mCmd.SelectCommand.Parameters["@sVal"].Value.ToString();
                object itotalQuery = mCmd.SelectCommand.Parameters["@TotalQuery"].Value;
                // 프로시져가 @TotalQuery를 채우지 않으면(DBNull) null로 돌려준다.
                TotalQuery = itotalQuery == DBNull.Value ? (int?)null : Convert.ToInt32(itotalQuery);

                return ds;


            }
            catch (Exception ex)
            {
                // Any exception, including a failed Open, becomes the error text, so DXProc.Set
                // reports failure even though no procedure ran.
                strError = "Exception :" + ex.Message;
                _mSqlErrorMsg = "Exception :" + ex.Message;
                return null;
            }
            finally
            {
                conn.Dispose();
            }

        }

        #region - SQL Proc Setting -

        //SQL에 넣어줄 파라메터 셋
        public static List<SqlParameter> setProcParam(object model1, object model2 = null)
        {
            List<SqlParameter> _modelList = new List<SqlParameter>();

            if (model1 != null)
            {
                // Each public property with a non-null value becomes an input named "@" plus the
                // property name, so property names must match the procedure's parameter names. For
                // WorkOrder, value-type properties such as idx are always sent, even when they are
                // 0.
                PropertyInfo[] fields = model1.GetType().GetProperties();
                foreach (var item in fields)
                {
                    var value = item.GetValue(model1, null);
                    if (value != null)
                    {
                        _modelList.Add(new SqlParameter(@"@" + item.Name, value));
                    }
                }
            }
            // The second model is read the same way. DXProc passes a new Common whose two
            // properties are still null, so it adds nothing here.
            if (model2 != null)
            {
                PropertyInfo[] fields = model2.GetType().GetProperties();
                foreach (var item in fields)
                {
                    var value = item.GetValue(model2, null);
                    if (value != null)
                    {
                        _modelList.Add(new SqlParameter(@"@" + item.Name, value));
                    }
                }
            }

            // These two outputs are added to every call, so each procedure run through this class
            // is expected to declare @TotalQuery and @sVal.
            SqlParameter outParam = new SqlParameter("@TotalQuery", SqlDbType.Int);
            outParam.Direction = ParameterDirection.Output;

            SqlParameter errorParam = new SqlParameter("@sVal", SqlDbType.VarChar, 200);
            errorParam.Direction = ParameterDirection.Output;

            _modelList.Add(outParam);
            _modelList.Add(errorParam);
            return _modelList;

        }

        //모델 인스턴스 생성
        private static T GetNewObject<T>()
        {
            try
            {
                // Needs a public parameterless constructor. Without one, GetConstructor returns
                // null, the call on it throws, and default(T) is returned.
                return (T)typeof(T).GetConstructor(new Type[0]).Invoke(new object[0]);
            }
            catch (Exception ex)
            {
                _mSqlErrorMsg = "Exception :" + ex.Message;
                // For a class type this is null, so the item.GetType() call in mDT2List then
                // throws and the whole conversion returns null.
                return default(T);
            }

        }

        //DB데이터를 모델리스트에 맞게 변환
        public static List<T> mDT2List<T>(DataTable dt)
        {
            try
            {
                _mSqlErrorMsg = "";
                List<T> List = new List<T>();

                // A null table from mProcDT makes this loop throw, so the method returns null;
                // DXProc.Get passes that on and the window reports a failed query.
                foreach (DataRow dr in dt.Rows)
                {
                    var item = GetNewObject<T>();

                    foreach (PropertyInfo property in item.GetType().GetProperties())
                    {
                        string columnName = property.Name;

                        // Columns without a matching property, and properties without a matching
                        // column, are skipped.
                        if (dr.Table.Columns.IndexOf(columnName) > -1)
                        {
                            // A DBNull value leaves the property at its default, for example 0 for
                            // an int.
                            if (dr[columnName] != DBNull.Value)
                            {

                                Type castType;

                                // For a generic type such as int?, the first type argument is
                                // used, so the value is converted to int before being set on the
                                // int? property.
                                if (property.PropertyType.GetGenericArguments().Count() > 0)
                                {
                                    castType = property.PropertyType.GetGenericArguments()[0];
                                }
                                else
                                {
                                    castType = property.PropertyType;
                                }

                                // A value that cannot be converted throws, and the list built so
                                // far is dropped in favor of null.
                                property.SetValue(item, Convert.ChangeType(dr[columnName], castType), null);
                            }
                        }
                    }
                    List.Add(item);
                }

                return List;
            }
            catch (Exception ex)
            {

                _mSqlErrorMsg = "Exception :" + ex.Message;
                return null;
            }
        }
        #endregion
    }
}
