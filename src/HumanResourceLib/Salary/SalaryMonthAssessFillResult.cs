/*
 * Reads and writes HR_SalaryMonthAssessFill rows, which are keyed by TaskID and GUID and carry
 * Score and Reward values. Save checks the submitted UserName and PostTitle against System_Users,
 * resolves the UserID and inserts one row. SaveTemp inserts into HR_SalaryMonthAssessFillTemp
 * without checks, and SaveAll hands TaskID and GUID to a stored procedure. Query, QueryTotal and
 * Delete filter on the same TaskID/GUID pair. The Condition overload of Query joins the workflow
 * database with the same dynamic-SQL pattern used for the monthly assessment header.
 */
using System;
using System.Data;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Salary
{
    /// <summary>HR_SalaryMonthAssessFill的摘要说明</summary>
    public class SalaryMonthAssessFillResult : BusinessBase
    {
        public SalaryMonthAssessFillResult()
            : base("HR_SalaryMonthAssessFill")
        {

        }


        #region 查询
        /// <summary>查询</summary>
        /// <returns>填报项表结构</returns>
        public DataTable Query(string TaskID,string GUID)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            string Sql = "select A.* from HR_SalaryMonthAssessFill A with(nolock) \n Where 1=1 \n";
            // An empty TaskID or GUID drops that filter, and with both empty every row comes back.
            // A null passes the != "" test and is bound as an empty string through ??.
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            Sql += " Order by A.ID ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;

        }

        /// <summary>
        /// Same quoting rules as the header query: Condition ends up inside a doubled-quote
        /// literal. Here the user is joined by UserID and the department goes through the user's
        /// own DepartmentID, returned as UserDepartmentName. No ORDER BY is added.
        /// </summary>
        public DataTable Query(string Condition)
        {
            DataTable returnData = new DataTable();
            string Sql = "Declare @BPMDB	varchar(200) "
                        + "Declare @Sql	varchar(max) "
                        + "Select @BPMDB=ParamValue From System_ParamValue WITH(NOLOCK) where ParamTypeID='100801' and ParamValueID=2  "
                        + "SELECT @Sql='"
                        + "SELECT A.*,C.UserName,D.DepartmentName AS UserDepartmentName,D.AncestorName, "
                        + " CASE WHEN B.State =''Running'' THEN ''审批中'' ELSE ''已完成'' END StateName "
                        + " FROM HR_SalaryMonthAssessFill A WITH(NOLOCK) "
                        + " INNER JOIN '+@BPMDB+'..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN(''Running'',''Approved'') "
                        + " LEFT JOIN System_Users C WITH(NOLOCK) ON A.UserID=C.UserID "
                        + " LEFT JOIN System_Department D WITH(NOLOCK) ON C.DepartmentID=D.DepartmentID "
                        + " WHERE 1=1 ";
            if (Condition != "")
            {
                Sql = Sql + Condition;
            }
            Sql += "' exec(@Sql)";
            DataSource.Query(Sql, null, returnData);
            return returnData;
        }
        #endregion

        #region 保存表
        public ReturnCode Save(System.Collections.Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            // Each failed check returns Code -100 with a message and writes nothing. A missing
            // UserName or PostTitle key makes ToString throw before any check runs.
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

            DataTable dt = new DataTable();
            // First confirms that some user has this PostTitle, then that the same user also has
            // this UserName. This lets the two messages tell an unknown PostTitle apart from a
            // name mismatch. Single quotes are doubled before the values go into the filter.
            string strWhere = " AND A.PostTitle= '" + ht["PostTitle"].ToString().Replace("'", "''") + "'";
            dt = new SystemUsers().Query(strWhere);
            if (dt.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "证件号码不存在";
                return rc;
            }
            DataTable dtUser = new DataTable();
            strWhere = " AND A.PostTitle='" + ht["PostTitle"].ToString().Replace("'", "''") + "' AND A.UserName='" + ht["UserName"].ToString().Replace("'", "''") + "'";
            dtUser = new SystemUsers().Query(strWhere);
            if (dtUser.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "证件号码和姓名不匹配";
                return rc;
            }
            // If several users match both values, the first row's UserID is used.
            string UserID = dtUser.Rows[0]["UserID"].ToString();
            // Hashtable.Add throws if ht already holds UserID, CreateUserID or CreateDate, so
            // callers must not pass those keys.
            ht.Add("UserID", UserID);
            ht.Add("CreateUserID", SystemUsers.UserID);
            ht.Add("CreateDate", System.DateTime.Now.ToString());
            StringBuilder strBuild = new StringBuilder();
            strBuild.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryMonthAssessFill"));
            rc = DataSource.Execute(strBuild.ToString(), null);

            // Only Code 100 gets the success summary. Any other code keeps what Execute returned.
            if (rc.Code == 100)
            {
                rc.Summary = "保存成功！";
            }
            return rc;
        }

        /// <summary>
        /// Unlike Save, this does no validation and adds no keys: ht goes straight into the temp
        /// table.
        /// </summary>
        public ReturnCode SaveTemp(System.Collections.Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            StringBuilder strBuild = new StringBuilder();
            strBuild.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryMonthAssessFillTemp"));
            rc = DataSource.Execute(strBuild.ToString(), null);

            if (rc.Code == 100)
            {
                rc.Summary = "保存成功！";
            }
            return rc;
        }


        #endregion

        #region 提交数据
        /// <summary>
        /// Passes the current user's ID together with TaskID and GUID, exactly as given, to
        /// HR_SalaryMonthAssessFillResult_Save, and returns whatever table the procedure fills.
        /// </summary>
        public DataTable SaveAll(string TaskID, string GUID)
        {

            ParameterList list = new ParameterList();
            list.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            list.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID);
            list.addParameter("@GUID", SqlDbType.VarChar, 0, GUID);

            DataTable dt = new DataTable();
            DataSource.RunProc("HR_SalaryMonthAssessFillResult_Save", list, dt);
            return dt;
        }


        #endregion

        #region 删除
        /// <summary>
        /// TaskID takes precedence, so a non-empty TaskID means GUID is ignored. With both empty,
        /// AND 1=0 makes the delete match no rows instead of emptying the table.
        /// </summary>
        public ReturnCode Delete(string TaskID, string GUID)
        {
            ParameterList pl = new ParameterList();
            string strSql = "Delete from HR_SalaryMonthAssessFill Where 1=1";
            if (TaskID != "")
            {
                strSql = strSql + " AND TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            else if (GUID != "")
            {
                strSql = strSql + " AND GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            else
            {
                strSql = strSql + " AND 1=0 ";
            }
            ReturnCode rc = DataSource.Execute(strSql, pl);
            return rc;
        }


        #endregion

        /// <summary>QueryTotal</summary>
        /// <returns>结果表结构</returns>
        public DataTable QueryTotal(string TaskID, string GUID)
        {
            DataTable returnData = new DataTable();
            ParameterList pl = new ParameterList();
            // Gives one row per GUID and TaskID pair, with Score and Reward summed and NULL
            // counted as 0. For example, rows with Score 3, NULL and 5 under one TaskID give Score
            // 8.
            string Sql = "select TaskID,GUID,Sum(ISNULL(Score,0)) Score,Sum(ISNULL(Reward,0)) Reward from HR_SalaryMonthAssessFill A with(nolock) \n Where 1=1 \n";
            if (TaskID != "")
            {
                Sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", SqlDbType.VarChar, 0, TaskID ?? "");
            }
            if (GUID != "")
            {
                Sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", SqlDbType.VarChar, 0, GUID ?? "");
            }
            Sql += " Group By A.GUID,A.TaskID ";
            DataSource.Query(Sql, pl, returnData);

            return returnData;

        }

    }

}
