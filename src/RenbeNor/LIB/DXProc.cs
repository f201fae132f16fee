using RenbeNor.ENTITIES;
using System;
using System.Collections.Generic;
using System.Data;

namespace RenbeNor.LIB
{
    /// <summary>
    /// DB 프로시져 실행 클래스
    /// </summary>
    static public class DXProc
    {
        /// <summary>
        /// SET 실행프로시져
        /// </summary>
        /// <typeparam name="T">모델명</typeparam>
        /// <param name="esp">실행 SP</param>
        /// <param name="item">SP에 들어갈 파라미터</param>
        /// <returns>1 : 성공, 0 : 실패</returns>
        static public int Set<T>(eSP esp, T item)
        {
            try
            {
                int? TotalQuery = 0;
                string strError = string.Empty;
                Common cm = new Common();

                // The returned table is ignored; only the @sVal output decides the result, and any
                // non-empty text means failure.
                DbMsSQL.mProcDT(esp, item, cm, ref strError, ref TotalQuery);

                if (strError != "")
                {
                    DXMainWindow.lp_errorlog.Write("프로시져 SET ERROR: " + strError);
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                DXMainWindow.lp_errorlog.Write("프로시져 EXCEPTION: " + ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// GET 실행프로시져
        /// </summary>
        /// <typeparam name="T">모델명</typeparam>
        /// <param name="esp">실행 SP</param>
        /// <param name="item">SP에 들어갈 파라미터</param>
        /// <returns></returns>
        static public List<T> Get<T>(eSP esp, T item)
        {
            try
            {
                int? TotalQuery = 0;
                string strError = string.Empty;
                Common cm = new Common();

                // The error text and TotalQuery are not checked, so a procedure error or exception
                // gives a null table.
                DataTable dt = DbMsSQL.mProcDT(esp, item, cm, ref strError, ref TotalQuery);

                // With a null table the row loop in mDT2List throws, its catch returns null, and
                // callers read null as a failed query while an empty list means no rows.
                return DbMsSQL.mDT2List<T>(dt);
            }
            catch
            {
                return null;
            }

        }
    }
}
