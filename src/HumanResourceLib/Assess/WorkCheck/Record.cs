/*
 * Reads attendance punch rows from HR_WorkCheckRecord in several shapes: list queries with labels,
 * simple detail lists, calendar lookups, and stored-procedure loads and reports. Most methods
 * build a SQL string or a ParameterList, run it through DataSource, and return a DataTable or
 * DataSet. The rich list queries join System_UserDepartmentRight, and the calendar user query
 * joins F_GetUserDeparetmentRight, both keyed by SystemUsers.UserID, so callers only see rows in
 * departments the signed-in user may view. Caller-supplied condition strings are appended as they
 * are, while comma-separated ID lists are first rebuilt by ToIdList.
 */
using System;
using System.Collections;
using COSystemLib;
using COSystemLib.Base;
using System.Data;
using System.Text;
using COSystemLib.Ado;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// Data access for punch records, bound to table HR_WorkCheckRecord through the base
    /// constructor.
    /// </summary>
    public class Record : BusinessBase
    {
        public Record()
            : base("HR_WorkCheckRecord")
        {
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // StatusName maps 0 and 1 to fixed labels and everything else, including NULL, to the
            // third label. In LocationTypeName the CASE stops at the first match, so a non-zero
            // TaskID wins over PhoneType, and PhoneType wins over LocationType. A row with TaskID
            // 5 and PhoneType 2 is labelled by TaskID. CheckResultName gives the "not checked"
            // label only to PhoneType 1 rows with no result.
            string strSql = " Select A.*,\n" +
                " D.AncestorName,D.DepartmentName,U.UserName,U1.UserName DealUserName,WI.AppName,U.CertificateName, Case When A.Status=0 Then  '未处理' When  A.Status=1 Then  '已处理' Else '异常' End StatusName, \n" +
                " CASE WHEN IsNull(A.TaskID,0) <> 0 Then '补卡' \n" +
			    " WHEN ISNULL(A.PhoneType,0)=1 THEN 'IOS' \n" + 
                " WHEN ISNULL(A.PhoneType,0)=2 THEN '安卓'  \n" +
                " WHEN ISNULL(LocationType,0)=0 THEN '考勤机' WHEN ISNULL(LocationType,0)=1 THEN 'Wifi'  \n" +
                " WHEN ISNULL(LocationType,0)=2 THEN '经纬度' WHEN ISNULL(LocationType,0)=3 THEN '外勤' END AS LocationTypeName, \n" +
                " CASE WHEN A.CheckResult=1 THEN '抽查成功' \n" +
                " WHEN A.CheckResult=2 THEN '抽查失败' \n" +
                " WHEN ISNULL(A.PhoneType,0)=1 AND ISNULL(A.CheckResult,0)=0 THEN '未抽查' \n" +
                " ELSE '' END AS CheckResultName \n" +
                " From HR_WorkCheckRecord A WITH(NOLOCK)\n" +
                " Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID \n" +
                " Left Join System_Department D WITH(NOLOCK) On U.DepartmentID=D.DepartmentID \n" +
                " Left Join System_Users U1 WITH(NOLOCK) On A.DealUserID=U1.UserID \n" +
                " Left Join HR_WorkCheckInstallation WI WITH(NOLOCK) On A.AppID=WI.ID \n" +
                //加入公司过滤
                " INNER JOIN System_UserDepartmentRight DR WITH(NOLOCK) ON U.DepartmentID=DR.DepartmentID AND " +
                " DR.UserID=" + SystemUsers.UserID + " \n";

            // The SQL ends at the join with no WHERE, so a non-empty Condition must begin with its
            // own "Where" clause.
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql = strSql + Condition;
            }

            strSql = strSql + " Order By A.CheckTime Desc \n";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public DataTable Query(Hashtable ht)
        {
            // Parameters come from the caller's hashtable, plus @opUserID so the procedure can
            // apply the current user's rights.
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@opUserID", SystemUsers.UserID.ToString());
            DataSource.RunProc("HR_WorkCheckRecord_Query", pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询简化版
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QuerySmart(Hashtable ht)
        {
            // If @Users is present, it becomes an IN list of numeric IDs only. Unlike Query, this
            // SQL joins no rights table.
            string sql = string.Format(@"Select 
Convert(varchar(10),A.CheckTime,121) As CheckDate,
A.*
From HR_WorkCheckRecord A WITH(NOLOCK)
Where A.CheckTime>=@BeginDate And A.CheckTime<@EndDate
{0}", (ht["@Users"] != null ? string.Format(" And A.UserID IN({0})", ToIdList(ht["@Users"].ToString())) : string.Empty));
            // The end date is moved forward one day and written back into the caller's hashtable.
            // The filter "CheckTime < @EndDate" therefore covers the whole of the chosen end day:
            // an end date of the 31st becomes "< the 1st". The caller's hashtable is changed by
            // this step.
            ht["@EndDate"] = PublicFuction.CNullToDate(ht["@EndDate"]).AddDays(1).ToString("yyyy-MM-dd");
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            DataSource.Query(sql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 查询明细
        /// </summary>
        /// <returns></returns>
        public DataTable RecordList(string Condition)
        {
            // Ends with "Where 1=1", so Condition must begin with "And". Rows are restricted by
            // the same department-rights join as Query.
            string strSql = " Select A.*,\n" +
                 " D.AncestorName,D.DepartmentName,U.UserName,U1.UserName DealUserName, Case When A.Status=0 Then  '未处理' When  A.Status=1 Then  '已处理' Else '异常' End StatusName \n" +
                " From HR_WorkCheckRecord A WITH(NOLOCK) \n" +
                " Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID \n" +
                " Left Join System_Department D WITH(NOLOCK) On U.DepartmentID=D.DepartmentID \n" +
                " Left Join System_Users U1 WITH(NOLOCK) On A.DealUserID=U1.UserID \n" +
                //加入公司过滤
                " Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + 
                " And DR.DepartmentID=U.DepartmentID " + 
                " Where 1=1 \n" ;
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql = strSql + Condition;
            }

            // Ascending by time, where Query sorts descending.
            strSql = strSql + " Order By A.CheckTime \n";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }

         /// <summary>
        /// 查询明细简化版
        /// </summary>
        /// <returns></returns>
        public DataTable RecordSmartList(string Condition)
        {
            // No rights join, so Condition alone decides which users' rows come back. Condition is
            // appended without a check; a null Condition adds nothing in C# string concatenation.
            string strSql = " Select \r\n" + 
                "A.*,\r\n" + 
                "U.UserName          \r\n" + 
                " From HR_WorkCheckRecord A WITH(NOLOCK) \r\n" +
                " Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID\r\n" +
                " Where 1=1 ";
                
            strSql = strSql + Condition;

            strSql = strSql + " Order By A.CheckTime ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
        
        /// <summary>
        /// 加载原始记录
        /// </summary>
        /// <returns></returns>
        public  ReturnCode LoadRecord(Hashtable ht)
        {
            // Hashtable.Add throws if "@UserID" is already a key, so each hashtable can go through
            // this method only once.
            ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            return DataSource.RunProc("HR_WorkCheck_LoadRecord", pl);
        }
        /// <summary>
        /// 原始记录报表
        /// </summary>
        /// <returns></returns>
        public DataSet RecordReport(Hashtable ht)
        {
            // Same one-time "@UserID" rule as LoadRecord. A DataSet is filled so every result set
            // the report procedure returns is kept.
            ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            DataSource.RunProc("HumanResource_Report_WorkCheckRecord", pl, ds);
            return ds;
        }
        /// <summary>
        /// 查询人员考勤日历
        /// </summary>
        /// <returns></returns>
        public DataTable QueryRecordCalenderUser(Hashtable ht)
        {
            string strSql = string.Empty;
            // The right function takes a fixed code and the current user ID. Only departments it
            // returns pass the inner join.
            strSql = " select A.UserID from HR_WorkCheckRecord A WITH(NOLOCK)" +
                    " left join system_users U With(nolock) on U.userid=A.userid" +
                    "   left join System_Department C  With(nolock) on U.DepartmentID=C.DepartmentID" +
                    "  Inner Join F_GetUserDeparetmentRight('10401514','" + SystemUsers.UserID + "') DR" + 
                    " ON DR.DepartmentID=U.DepartmentID" + 
                    "  where 1=1 ";
            ParameterList pl = new ParameterList();
            // Indexing "StartDate", "UserIDs" and "DepartmentID" and calling ToString throws if
            // any key is missing. Only "UserName" goes through CNullToStr and may be absent. When
            // StartDate is set, EndDate must be present too.
            if (!string.IsNullOrEmpty(ht["StartDate"].ToString()))
            {
                strSql = strSql + " and A.checkTime >= @StartDate";
                strSql = strSql + " and A.checkTime < @EndDate ";
                pl.addParameter("@StartDate", ht["StartDate"].ToString());
                pl.addParameter("@EndDate", ht["EndDate"].ToString());
            }
            if (!string.IsNullOrEmpty(ht["UserIDs"].ToString()))
            {
                // Each ID list goes through ToIdList, so only numeric values reach the SQL.
                strSql = strSql + "and U.UserID in (" + ToIdList(ht["UserIDs"].ToString()) + ")";
            }
            if (!string.IsNullOrEmpty(PublicFuction.CNullToStr(ht["UserName"])))
            {
                strSql = strSql + "and U.UserName like '%' + @UserName + '%' ";
                pl.addParameter("@UserName", ht["UserName"].ToString());
            }
            if (!string.IsNullOrEmpty(ht["DepartmentID"].ToString()))
            {
                strSql = strSql + "and C.DepartmentID in (" + ToIdList(ht["DepartmentID"].ToString()) + ")";
            }
            // Grouping by user ID turns the punch rows into one row per user who has records in
            // range.
            strSql = strSql + " group by a.userid";
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;

        }
        /// <summary>
        /// 查询原始记录明细
        /// </summary>
        /// <returns></returns>
        public DataTable QueryRecordCalender(string Condition)
        {
            // Same as RecordSmartList, plus department ancestor name and certificate name; also
            // with no rights filter.
            string strSql = " Select \r\n" + 
                "A.*,\r\n" + 
                "U.UserName,C.AncestorName,U.CertificateName          \r\n" + 
                " From HR_WorkCheckRecord A WITH(NOLOCK) \r\n" +
                " Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID\r\n" +
                " left join System_Department C  With(nolock) on U.DepartmentID=C.DepartmentID\r\n" +
                " Where 1=1 ";
            strSql = strSql + Condition;

            strSql = strSql + " Order By A.CheckTime ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;

        }

        /// <summary>
        /// 整理编号列表
        /// </summary>
        /// <returns></returns>
        private static string ToIdList(string ids)
        {
            // Splits on commas, trims spaces and single quotes, and keeps only values that parse
            // as long. For "'12', 7,abc" the result is "12,7".
            StringBuilder sb = new StringBuilder();
            foreach (string item in ids.Split(','))
            {
                long id;
                if (long.TryParse(item.Trim().Trim('\''), out id))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(id);
                }
            }
            // If nothing parsed, for example an empty string that splits into one blank item, it
            // returns "NULL". "IN (NULL)" then matches no rows instead of producing invalid SQL.
            return sb.Length > 0 ? sb.ToString() : "NULL";
        }
    }
}
