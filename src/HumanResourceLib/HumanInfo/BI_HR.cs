/*
 * Serves the monthly HR BI data. Query and GetLastMonth read BI_HR_Month, Cal runs the
 * BI_HR_ComplexCalc procedure, and Report runs BI_HR_Report; both procedures receive the current
 * user id along with the caller's values.
 */
using System.Data;
using COSystemLib.Base;
using System.Data.SqlClient;
using COSystemLib.Ado;
using COSystemLib.Log;
using System.Collections;
namespace HumanResourceLib.HumanInfo
{
    public class BI_HR:COSystemLib.BusinessBase
    {
        public BI_HR()
            : base("BI_HR")
        { 
        
        }

        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            string strSql = @"Select A.*,U.UserName From BI_HR_Month A WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK) On A.CreateUserID=U.UserID 
Where 1=1";

            // Condition is appended unchecked after "Where 1=1"; a null string concatenates as
            // empty and returns every month.
            strSql += Condition;

            strSql += " Order By A.ID Desc \n";

            COSystemLib.DataSource.Query(strSql, null, dt);
            return dt;
        }

        public string GetLastMonth()
        {
            DataTable dt = new DataTable();
            string strSql = @"Select top 1 A.[Month] From BI_HR_Month A WITH(NOLOCK)  Order By A.ID Desc 
";

            COSystemLib.DataSource.Query(strSql, null, dt);

            string LastM = string.Empty;
            // The row with the highest ID counts as the latest month; an empty table yields an
            // empty string.
            if (dt.Rows.Count > 0) LastM = dt.Rows[0][0].ToString();

            return LastM;
        }

        /// <summary>
        /// 数据计算
        /// </summary>
        public ReturnCode Cal(System.Collections.Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // The procedure's own ReturnCode is passed straight back to the caller.
            return COSystemLib.DataSource.RunProc("BI_HR_ComplexCalc", pl );
        }

        /// <summary>
        /// 报表查询
        /// </summary>
        public  DataSet Report(long MonthID)
        {
            Hashtable ht = new Hashtable();
            ht.Add("@MonthID", MonthID);
            ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            // A DataSet holds every result table the procedure returns.
            COSystemLib.DataSource.RunProc("BI_HR_Report", pl, ds);
            return ds;
        }
    }
}
