/*
 * Collects annual evaluation entries in HR_YearEvaluationFill. Save checks an entry against
 * System_Users before inserting it: the name and the PostTitle value must be filled in, the
 * PostTitle must exist, and both must belong to the same user. That user's UserID is then added to
 * the row. SaveTemp writes rows to HR_YearEvaluationFillTemp without checks. SaveAll runs
 * HR_YearEvaluationFillResult_Save for a task and GUID with the current user and returns the table
 * it produces.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using COSystemLib;
using System.Web;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 年度考核结果
    /// </summary>
    public class UserYearEvaluationResult : BusinessBase
    {
        public UserYearEvaluationResult()
            : base("HR_YearEvaluationFill")
        {
        }
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="TaskID"></param>
        /// <param name="GUID"></param>
        /// <returns></returns>
        public DataTable Query(string TaskID, string GUID)
        {
            DataTable dt = new DataTable();
            ParameterList p = new ParameterList();
            string Sql = @"select A.* from HR_YearEvaluationFill A with(nolock) 
 Where 1=1 
";
            // Only an empty string skips a filter; null differs from "", so it adds the filter and
            // binds "" through ?? "", matching TaskID = ''.
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                p.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                p.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            Sql += " Order by A.ID ";
            DataSource.Query(Sql, p, dt);
            return dt;
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Save(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            // ht must hold UserName and PostTitle; each rejection returns Code -100 with a message
            // and writes nothing.
            if (ht["UserName"].ToString() == "")
            {
                rc.Code = -100;
                rc.Summary = "姓名未填写";
                return rc;
            }
            if (ht["PostTitle"].ToString() == "")
            {
                rc.Code = -100;
                rc.Summary = "证件号码未填写";
                return rc;
            }
            DataTable dtUser = new DataTable();
            // Single quotes are doubled because the value sits inside a SQL string literal in
            // SystemUsers.Query's condition, e.g. O'Neil becomes O''Neil.
            string Condition = " AND A.PostTitle= '" + ht["PostTitle"].ToString().Replace("'", "''") + "'";
            dtUser = new SystemUsers().Query(Condition);
            if (dtUser.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "证件号码不存在";
                return rc;
            }
            dtUser = new DataTable();
            // The second lookup needs both PostTitle and UserName on the same row, which separates
            // an unknown PostTitle from a mismatched name.
            Condition = " AND A.PostTitle='" + ht["PostTitle"].ToString().Replace("'", "''") + "' AND A.UserName='" + ht["UserName"].ToString().Replace("'", "''") + "'";
            dtUser = new SystemUsers().Query(Condition);
            if (dtUser.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "证件号码和姓名不匹配";
                return rc;
            }
            // If several users match, the first row is used.
            string UserID = dtUser.Rows[0]["UserID"].ToString();
            ht.Add("UserID", UserID);
            ht.Add("CreateUserID", SystemUsers.UserID);
            ht.Add("CreateDate", DateTime.Now.ToString());
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_YearEvaluationFill"));
            rc = DataSource.Execute(sql.ToString(), null);
            // Code 100 is treated as success here, and only then is the success message set.
            if (rc.Code == 100)
            {
                rc.Summary = "保存成功！";
            }
            return rc;
        }

        /// <summary>
        /// 保存到临时表
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode SaveTemp(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            // No validation or audit fields are added; the row is inserted exactly as given.
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_YearEvaluationFillTemp"));
            rc = DataSource.Execute(sql.ToString(), null);
            if (rc.Code == 100)
            {
                rc.Summary = "保存成功！";
            }
            return rc;
        }
        /// <returns></returns>
        public DataTable SaveAll(string TaskID, string GUID)
        {
            ParameterList p = new ParameterList();
            // The current user is bound as a BigInt, next to the task and GUID strings.
            p.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            p.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID);
            p.addParameter("@GUID", SqlDbType.VarChar, 0, GUID);
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_YearEvaluationFillResult_Save", p, dt);
            return dt;
        }
    }
}
