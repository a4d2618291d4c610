/*
 * Exposes the logged-in user from the ASP.NET session as static properties, and offers user
 * queries and department staffing checks. Session returns null when there is no HTTP context or no
 * session, so each property falls back to 0 or an empty string. The staffing checks call
 * System_Department_FixedQuery through DeptFixed and compare a count column with its limit via
 * Full.
 */
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using COSystemLib.Base;

namespace COSystemLib.Ado
{
    /// <summary>
    /// 系统用户：当前登录用户取自 Session（UserID、UserName、Account、DepartmentID、GradeLevel）
    /// </summary>
    public class SystemUsers
    {
        private static object Session(string key)
        {
            HttpContext context = HttpContext.Current;
            // Checks both the context and the session, because code running outside a request, or
            // a request without session state, has neither.
            return context == null || context.Session == null ? null : context.Session[key];
        }

        /// <summary>
        /// 当前用户编号，未登录为 0
        /// </summary>
        public static long UserID
        {
            // CNullToInt64 maps a missing or non-numeric value to 0, which is how "not logged in"
            // shows up.
            get { return PublicFuction.CNullToInt64(Session("UserID")); }
        }

        public static string UserName
        {
            get { return PublicFuction.CNullToStr(Session("UserName")); }
        }

        public static string Account
        {
            get { return PublicFuction.CNullToStr(Session("Account")); }
        }

        public static long DepartmentID
        {
            get { return PublicFuction.CNullToInt64(Session("DepartmentID")); }
        }

        public static string GradeLevel
        {
            get { return PublicFuction.CNullToStr(Session("GradeLevel")); }
        }

        public static string UserHostAddress
        {
            get
            {
                HttpContext context = HttpContext.Current;
                // Outside a request this returns an empty string; the session is not needed to
                // read the client address.
                return context == null ? string.Empty : PublicFuction.CNullToStr(context.Request.UserHostAddress);
            }
        }

        /// <summary>
        /// 查询用户，Condition 以 AND 开头（别名 A 为 System_Users）
        /// </summary>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            // Condition is appended after WHERE 1=1 as is, and with no ORDER BY the row order is
            // left to the database.
            DataSource.Query("SELECT A.* FROM System_Users A WITH(NOLOCK) WHERE 1=1 " + Condition, null, dt);
            return dt;
        }

        public DataTable findUser(string UserID)
        {
            ParameterList pl = new ParameterList();
            // Unlike queryRole, the string is passed as the BigInt value without CNullToInt64.
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            DataTable dt = new DataTable();
            DataSource.Query("SELECT A.* FROM System_Users A WITH(NOLOCK) WHERE A.UserID=@UserID", pl, dt);
            return dt;
        }

        /// <summary>
        /// 返回列表（逗号分隔）中不存在的用户编号，都存在时为空串
        /// </summary>
        public string CheckUserIDList(string UserIDs)
        {
            // Every entry is converted, so blanks and text become 0; for example, "5,x,7" gives
            // ids 5,0,7 and the query IN(5,0,7).
            long[] ids = (UserIDs ?? string.Empty).Split(',').Select(PublicFuction.CNullToInt64).ToArray();
            DataTable dt = Query(" AND A.UserID IN(" + string.Join(",", ids) + ")");
            var found = dt.Rows.Cast<DataRow>().Select(r => PublicFuction.CNullToInt64(r["UserID"]));
            // Except yields distinct ids in input order: if only user 5 exists, the result is
            // "0,7".
            return string.Join(",", ids.Except(found));
        }

        /// <summary>
        /// 工号是否已被其他用户使用
        /// </summary>
        public bool IsExistsWorkNo(string WorkNo, string UserID)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@certificateName", SqlDbType.VarChar, 50, WorkNo);
            DataTable dt = new DataTable();
            DataSource.Query("SELECT A.UserID FROM System_Users A WITH(NOLOCK) WHERE A.certificateName=@certificateName", pl, dt);
            // The work number is matched in certificateName, and rows belonging to UserID itself
            // are ignored, so re-saving a user with their own number is not a clash; an empty
            // UserID is compared as 0.
            return dt.Rows.Cast<DataRow>().Any(r => PublicFuction.CNullToInt64(r["UserID"]) != PublicFuction.CNullToInt64(UserID));
        }

        /// <summary>
        /// 部门定编情况（存储过程 System_Department_FixedQuery）：FixedPersons 编制、CntPersons 在职、
        /// WaitingJoinNum 待入职限额、CntWaitingJoin 待入职、PostFixedPersons 岗位编制、PostCntPersons 岗位在职（不含 UserID）
        /// </summary>
        public Hashtable GetDeptFixed(string DepartmentID)
        {
            Hashtable ht = new Hashtable();
            DataTable dt = DeptFixed(DepartmentID, string.Empty, string.Empty);
            // Copies only the first row, one Hashtable entry per column; an empty result gives an
            // empty Hashtable.
            if (dt.Rows.Count > 0)
                foreach (DataColumn column in dt.Columns)
                    ht[column.ColumnName] = dt.Rows[0][column];
            return ht;
        }

        private DataTable DeptFixed(string DepartmentID, string PostID, string UserID)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@DepartmentID", SqlDbType.BigInt, 0, PublicFuction.CNullToInt64(DepartmentID));
            pl.addParameter("@PostID", SqlDbType.VarChar, 50, PostID);
            pl.addParameter("@UserID", SqlDbType.VarChar, 50, UserID);
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.RunProc("System_Department_FixedQuery", pl, dt);
            // A negative procedure code is turned into an exception, so the checks below throw
            // instead of returning a failure.
            if (rc.Code < 0)
                throw new System.Exception(rc.Summary);
            return dt;
        }

        private static bool Full(DataTable dt, string count, string limit)
        {
            // Full means count >= limit on the first row; for example, CntPersons 10 with
            // FixedPersons 10 is full. With no rows it is not full, and a NULL limit reads as 0,
            // so any non-negative count is full.
            return dt.Rows.Count > 0 && PublicFuction.CNullToInt64(dt.Rows[0][count]) >= PublicFuction.CNullToInt64(dt.Rows[0][limit]);
        }

        /// <summary>
        /// 在职人数是否已达部门编制
        /// </summary>
        public bool OverDeptFixed(string DepartmentID, string PostID)
        {
            return Full(DeptFixed(DepartmentID, PostID, string.Empty), "CntPersons", "FixedPersons");
        }

        /// <summary>
        /// 待入职（WaitingJoin 为 1 时）人数是否已达限额：已满 Code 为 -100
        /// </summary>
        public ReturnCode OverDeptFixed(string DepartmentID, string PostID, string WaitingJoin)
        {
            ReturnCode rc = new ReturnCode { Code = 100 };
            // The procedure runs only when WaitingJoin is exactly "1"; any other value returns
            // Code 100 without touching the database.
            if (WaitingJoin == "1" && Full(DeptFixed(DepartmentID, PostID, string.Empty), "CntWaitingJoin", "WaitingJoinNum"))
            {
                rc.Code = -100;
                rc.Summary = "部门待入职人员已满";
            }
            return rc;
        }

        /// <summary>
        /// 部门岗位的在职人数（不含该用户）是否已达岗位编制
        /// </summary>
        public bool PostControl(string DepartmentID, string PostID, string UserID)
        {
            // Unlike OverDeptFixed, this forwards the user ID to the procedure.
            return Full(DeptFixed(DepartmentID, PostID, UserID), "PostCntPersons", "PostFixedPersons");
        }
    }
}
