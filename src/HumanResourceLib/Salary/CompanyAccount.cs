/*
 * Reads and writes HR_CompanyAccount rows, each carrying a year, a month, a PayCounts number and
 * an isClose flag, through the BusinessBase bound to that table. Query methods either build SQL
 * text that adds isCloseName and actionName labels and joins user and department names, or pass a
 * hashtable to a stored procedure; most procedure wrappers first put the current user into @UserID
 * when the caller left it out. The check methods pass the procedure's result table and return code
 * through Data2Code and hand back the ReturnCode. The add, delete and update methods stage values
 * and conditions in the inherited Parameters collection and then call base.submit with an
 * operation type, so staging and submit happen within the same call. A static, lazily read
 * system-parameter flag is exposed as isPayCounts.
 */
using System;
using System.Data;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 工资月结账期
    /// </summary>
    public class CompanyAccount : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Cache for parameter 10402010. Empty means it has not been read yet. Being static, it is
        /// shared by every instance, and after the first read it holds "1" or "0" for the life of
        /// the process.
        /// </summary>
        private static string _isPayCounts = string.Empty;

        /// <summary>
        /// 系统参数 10402010 的值为 1 时返回 true
        /// </summary>
        public static bool isPayCounts
        {
            get
            {
                // The first access reads parameter 10402010 with default "1". Any value other than
                // "1" is stored as "0", so the cache is never empty again and later calls skip the
                // lookup.
                if (_isPayCounts.Equals(string.Empty))
                {
                    _isPayCounts = new SystemParamValue().getParamValue("10402010", "1").Equals("1") ? "1" : "0";
                }
                return _isPayCounts.Equals("1");
            }
        }
        #region 构造函数
        /// <summary>
        /// Binds the base class to HR_CompanyAccount, which the base.submit(OperatorType...) calls
        /// below act on.
        /// </summary>
        public CompanyAccount()
            : base("HR_CompanyAccount")
        {
        }
        #endregion

        #region 查询月结数据
        /// <summary>
        /// 查询全部月结记录
        /// </summary>
        public override int findAll()
        {
            // isClose 1 gives the 已月结 label and the 取消月结 action, and 0 gives 未月结 and 月结. Any other
            // value leaves both columns NULL. Rows are sorted oldest first by year, then month.
            string cmdText = @"SELECT * ,case when isClose=1 then '已月结' when isClose=0 then '未月结' end as isCloseName, case when isClose=1 then '取消月结' when isClose=0 then '月结' end as actionName FROM HR_CompanyAccount WITH(NOLOCK)  " + "\n"
                + " ORDER BY Syear ,Smonth ";
            return submit(cmdText);
        }

        public System.Data.DataTable GetMaxAccount()
        {
            // Sorting by year, month and PayCounts, all descending, with TOP 1 returns the latest
            // pay run. The table is empty when no rows exist.
            string CmdText = @"Select Top 1 * from HR_CompanyAccount order by sYear desc ,Smonth desc ,PayCounts desc ";
            System.Data.DataTable dt = new System.Data.DataTable();
            COSystemLib.DataSource.Query(CmdText, null, dt);
            return dt;
        }
        /// <summary>
        /// 按年月区间查询
        /// </summary>
        public int findByYearAndMonth(int beginYear, int beginMonth, int endYear, int endMonth)
        {
            string cmdText = @"SELECT * ,case when isClose=1 then '已月结' when isClose=0 then '未月结' end as isCloseName, case when isClose=1 then '取消月结' when isClose=0 then '月结' end as actionName FROM HR_CompanyAccount WITH(NOLOCK)  " + "\n"
                + " where 1=1 ";

            // Year and month are folded into one number as year*100+month, computed in long.
            // Passing 0 and 0 gives 0, which is not greater than 0, so no lower bound is added.
            // The end bound below follows the same rule.
            if ((beginYear * 100L + beginMonth) > 0)
            {
                cmdText = cmdText + " and syear*100+smonth>=" + (beginYear * 100L + beginMonth);
            }
            if ((endYear * 100L + endMonth) > 0)
            {
                cmdText = cmdText + " and syear*100+smonth<=" + (endYear * 100L + endMonth);
            }

            // Newest first here, the opposite of findAll.
            cmdText += " ORDER BY (Syear*100+Smonth) desc";

            return submit(cmdText);
        }

        /// <summary>
        /// 查询月结数据
        /// </summary>
        public System.Data.DataTable QueryCA(System.Collections.Hashtable ht)
        {
            // Adds @UserID to the caller's own hashtable, so the key remains there after the call.
            // If the key is present with a null value, the indexer also returns null, and
            // Hashtable.Add then throws because the key already exists.
            if (ht["@UserID"] == null) ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dt = new DataTable();
            // The procedure's return code is not checked here; whatever rows it filled are
            // returned.
            COSystemLib.DataSource.RunProc("HR_Salary_QueryCA", pl, dt);
            return dt;
        }

        public System.Data.DataTable QuerySalaryCheckLog(System.Collections.Hashtable ht)
        {
            // Same @UserID defaulting as QueryCA, but runs HR_Salary_CheckQuery.
            if (ht["@UserID"] == null) ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dt = new DataTable();
            COSystemLib.DataSource.RunProc("HR_Salary_CheckQuery", pl, dt);
            return dt;
        }

        /// <summary>
        /// 检查部门是否存在未经审核的考勤数据
        /// </summary>
        public COSystemLib.Base.ReturnCode CheckWorkCheckDepartmentAudit(System.Collections.Hashtable ht)
        {
            if (ht["@UserID"] == null) ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dt = new DataTable();
            // rc is passed by ref to Data2Code together with dt, so the Code tested below is the
            // value left after that call.
            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.RunProc("HR_WorkCheck_CheckDepartmentAudit", pl, dt);
            COSystemLib.Base.PublicFunction.Data2Code(dt, ref rc);

            // Unless Code is 88, any returned row becomes error -100, with a message naming the
            // first row's AncestorName. For example, three rows give the first name followed by 等,
            // while one row gives the name alone.
            if (rc.Code != 88)
            {
                if (dt.Rows.Count > 0)
                {
                    rc.Code = -100;
                    rc.Summary = string.Format("\"{0}\"{1}部门存在未经审核的考勤数据！\n请先审核后再进行本操作！", dt.Rows[0]["AncestorName"].ToString(), dt.Rows.Count > 1 ? "等" : string.Empty);
                }
            }

            return rc;
        }

        /// <summary>
        /// 检查工资月份的人员数据
        /// </summary>
        public COSystemLib.Base.ReturnCode CheckSalaryMonth(System.Collections.Hashtable ht)
        {
            if (ht["@UserID"] == null) ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dt = new DataTable();
            // This is the same procedure QuerySalaryCheckUser runs; here only the resulting
            // ReturnCode is returned, not the table.
            COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.RunProc("HR_Salary_CheckSalaryUser", pl, dt);
            COSystemLib.Base.PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 查询检查日志明细
        /// </summary>
        public System.Data.DataTable QueryCheckLogList(long CheckID)
        {
            // The joins to param types 30, 10400501 and 27 are used only for ordering and add no
            // selected columns. When OrderByType is 1, user OrderID sorts first; otherwise
            // department OrderStr sorts first.
            string cmdText = @"Select A.UserName,D.DepartmentName,D.AncestorName,
	T.*  
	From HR_SalaryMonthCheckLogList T WITH(NOLOCK)  
	Left Join System_Users A WITH(NOLOCK)  On T.UserID=A.UserID
	Left Join System_Department D WITH(NOLOCK)  On A.DepartmentID=D.DepartmentID
	Left join System_ParamValue P WITH(NOLOCK)  on A.Post = P.ParamValue and P.ParamTypeId='30'
	Left join system_paramvalue f WITH(NOLOCK)  on A.Business = f.paramvalue and f.paramtypeid = '10400501'
	Left join system_paramvalue g WITH(NOLOCK)  on A.SalaryLevel = g.paramvalue and g.paramtypeid = '27'		
Where T.CheckID=@CheckID " + "\n" + (HumanInfo.FindUsers.OrderByType == 1 ? 
"	Order By A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate " : 
"	Order By d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate ");

            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@CheckID", SqlDbType.BigInt, 0, CheckID);
            DataTable dt = new DataTable();
            DataSource.Query(cmdText, pl, dt);
            return dt;
        }

        public System.Data.DataTable find(string condition)
        {
            // The actioning user's department is resolved through HR_Department_View to its
            // DDepartmentID, whose System_Department row supplies AncestorName and DepartmentName.
            string cmdText = " Select A.*,\n" +
                            "case when isClose=1 then '已月结' when isClose=0 then '未月结' end as isCloseName, case when isClose=1 then '取消月结' when isClose=0 then '月结' end as actionName, \n" +
                            "U.UserName ActionUserName ,D.AncestorName,D.DepartmentName \n" +
                            " From HR_CompanyAccount A  WITH(NOLOCK) \n" +
                            " Left Join  System_Users U WITH(NOLOCK)  On A.ActionUserID=U.UserID \n" +
                            " Left Join  HR_Department_View DV On U.DepartmentID=DV.DepartmentID \n" +
                            " Left Join  System_Department D WITH(NOLOCK)  On DV.DDepartmentID=D.DepartmentID \n";
            // When parameter 10402003 (default "1") equals "1", an inner join keeps only rows
            // whose ActionDepartmentID appears in the current user's System_UserDepartmentRight
            // entries.
            if (new COSystemLib.Ado.SystemParamValue().getParamValue("10402003", "1").Equals("1"))
            {
                cmdText = cmdText + " Inner Join System_UserDepartmentRight DR ON DR.UserID=" + COSystemLib.Ado.SystemUsers.UserID + " And A.ActionDepartmentID=DR.DepartmentID \n";
            }

            cmdText = cmdText + " WHERE 1=1 ";

            // condition is appended as-is after WHERE 1=1, so it must begin with AND or OR, for
            // example " AND A.SYear=2". An empty string adds nothing.
            if (condition != null)
            {
                cmdText = cmdText + condition + "\n";
            }

            cmdText = cmdText + " Order By A.SYear Desc,A.SMonth Desc ,A.PayCounts Desc ";
            System.Data.DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(cmdText, null, dt);
            return dt;
        }

        /// <summary>
        /// 按年、月和发薪次数查询
        /// </summary>
        public System.Data.DataTable Query(System.Collections.Hashtable ht)
        {
            // ht must provide @SYear, @SMonth and @PayCounts, because all three are bound in the
            // WHERE clause.
            string sql = " Select A.*,\n" +
                            "case when isClose=1 then '已月结' when isClose=0 then '未月结' end as isCloseName, case when isClose=1 then '取消月结' when isClose=0 then '月结' end as actionName, \n" +
                            "U.UserName ActionUserName \n" +
                            " From HR_CompanyAccount A WITH(NOLOCK) \n" +
                            " Left Join  System_Users U WITH(NOLOCK) On A.ActionUserID=U.UserID \n" +
                            " WHERE A.SYear=@SYear And A.SMonth=@SMonth And A.PayCounts=@PayCounts ";

            sql += " Order By A.SYear Desc,A.SMonth Desc ,A.PayCounts Desc ";

            System.Data.DataTable dt = new DataTable();
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            COSystemLib.DataSource.Query(sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 按条件查询
        /// </summary>
        public System.Data.DataTable Query(string Condition)
        {
            string sql = " Select A.*,\n" +
                            "case when isClose=1 then '已月结' when isClose=0 then '未月结' end as isCloseName, case when isClose=1 then '取消月结' when isClose=0 then '月结' end as actionName, \n" +
                            "U.UserName ActionUserName \n" +
                            " From HR_CompanyAccount A WITH(NOLOCK) \n" +
                            " Left Join System_Users U WITH(NOLOCK) On A.ActionUserID=U.UserID \n" +
                            " WHERE 1=1 ";
            // Condition follows the same rule as in find: it is appended as-is after WHERE 1=1,
            // and null or empty adds no filter.
            if (!string.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }

            sql += " Order By A.SYear Desc,A.SMonth Desc ,A.PayCounts Desc ";

            System.Data.DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        public int MaxPayCounts(string year, string month)
        {
            // MAX always yields one row, holding NULL when no record matches the year and month.
            // That value goes through CNullToInt, so the else branch is reached only if no row
            // comes back at all.
            string sql = "Select Max(PayCounts) From  HR_CompanyAccount WITH(NOLOCK) Where SYear=@SYear And SMonth=@SMonth";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@SYear", SqlDbType.VarChar, 20, year);
            pl.addParameter("@SMonth", SqlDbType.VarChar, 20, month);
            System.Data.DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            if (dt.Rows.Count > 0) return COSystemLib.Base.PublicFuction.CNullToInt(dt.Rows[0][0]);
            else return 0;
        }

        public System.Data.DataTable QuerySalaryNoUser(System.Collections.Hashtable ht)
        {
            System.Data.DataTable dt = new DataTable();
            try
            {
                COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
                // Every hashtable entry becomes a VarChar(2000) parameter named by its key, so
                // keys must carry the @ prefix. A null value throws on ToString.
                System.Collections.IDictionaryEnumerator em = ht.GetEnumerator();
                while (em.MoveNext())
                {
                    pl.addParameter(em.Key.ToString(), SqlDbType.VarChar, 2000, em.Value.ToString());
                }
                // @UserID is taken from the web session rather than SystemUsers, so this needs a
                // current HttpContext with UserID in the session, or a NullReferenceException
                // follows.
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, System.Web.HttpContext.Current.Session["UserID"].ToString());

                COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.RunProc("HR_Salary_QuerySalaryNoUser", pl, dt);
                // A negative return code is raised as an exception with the procedure's Summary.
                // Any other code returns the filled table.
                if (rc.Code < 0) throw new Exception(rc.Summary);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                // The bare throw rethrows with the original stack trace.
                throw;
            }
        }

        public System.Data.DataTable QuerySalaryCheckUser(System.Collections.Hashtable ht)
        {
            System.Data.DataTable dt = new DataTable();
            try
            {
                COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
                System.Collections.IDictionaryEnumerator em = ht.GetEnumerator();
                while (em.MoveNext())
                {
                    // Same parameter building and session @UserID as QuerySalaryNoUser.
                    pl.addParameter(em.Key.ToString(), SqlDbType.VarChar, 2000, em.Value.ToString());
                }
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, System.Web.HttpContext.Current.Session["UserID"].ToString());

                // This is the procedure CheckSalaryMonth also runs; here a negative code throws
                // instead of being returned.
                COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.RunProc("HR_Salary_CheckSalaryUser", pl, dt);
                if (rc.Code < 0) throw new Exception(rc.Summary);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 查询指定年月已完成的发薪次数
        /// </summary>
        public System.Data.DataTable QueryPayCounts(string SYear, string SMonth)
        {
            // When an active WF_Business row with BusinessCode '1015' exists, a run counts as done
            // when FlowStatus=2; otherwise it counts as done when IsClose=1. PayCounts come back
            // in ascending order.
            string sql = " IF EXISTS(Select 1 From WF_Business A WITH(NOLOCK) Where A.BusinessCode='1015' And A.Status=1) \n" +
                        " BEGIN \n" +
                        "     SELECT A.PayCounts \n" +
                        "     FROM dbo.HR_CompanyAccount A WITH(NOLOCK) \n" +
                        "     WHERE A.SYear=@SYear AND A.SMonth=@SMonth AND A.FlowStatus=2 \n" +
                        "     ORDER BY A.PayCounts \n" +
                        " END \n" +
                        " ELSE \n" +
                        " BEGIN \n" +
                        "     SELECT A.PayCounts \n" +
                        "     FROM dbo.HR_CompanyAccount A WITH(NOLOCK) \n" +
                        "     WHERE A.SYear=@SYear AND A.SMonth=@SMonth AND A.IsClose=1 \n" +
                        "     ORDER BY A.PayCounts \n" +
                        " END ";
            COSystemLib.Base.ParameterList pl = new COSystemLib.Base.ParameterList();
            pl.addParameter("@SYear", SqlDbType.VarChar, 20, SYear);
            pl.addParameter("@SMonth", SqlDbType.VarChar, 20, SMonth);
            System.Data.DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// 查询月结流程数据
        /// </summary>
        public System.Data.DataTable QueryProcessCA(System.Collections.Hashtable ht)
        {
            // Same @UserID defaulting as QueryCA, but runs HR_Salary_QueryProcessCA.
            if (ht["@UserID"] == null) ht.Add("@UserID", COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ParameterList pl = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            System.Data.DataTable dt = new DataTable();
            COSystemLib.DataSource.RunProc("HR_Salary_QueryProcessCA", pl, dt);
            return dt;
        }
        #endregion

        #region 增加月结记录

        /// <summary>
        /// 增加月结记录
        /// </summary>
        public int add(string SYear, string SMonth, string isClose)
        {
            // PayCounts is fixed to "1", and OpDate is the local current time formatted by
            // CDateToStr.
            Parameters.addParameter("@SYear", SYear);
            Parameters.addParameter("@SMonth", SMonth);
            Parameters.addParameter("@PayCounts", "1");
            Parameters.addParameter("@isClose", isClose);
            Parameters.addParameter("@OpDate", COSystemLib.Base.PublicFuction.CDateToStr(System.DateTime.Now));
            return base.submit(OperatorType.Add, LoggerType.NoLogger);
        }

        /// <summary>
        /// Same as the overload above, but with the caller's PayCounts instead of "1".
        /// </summary>
        public int add(string SYear, string SMonth, string PayCounts, string isClose)
        {
            Parameters.addParameter("@SYear", SYear);
            Parameters.addParameter("@SMonth", SMonth);
            Parameters.addParameter("@PayCounts", PayCounts);
            Parameters.addParameter("@isClose", isClose);
            Parameters.addParameter("@OpDate", COSystemLib.Base.PublicFuction.CDateToStr(System.DateTime.Now));
            return base.submit(OperatorType.Add, LoggerType.NoLogger);
        }
        #endregion

        #region 删除月结记录

        /// <summary>
        /// 删除月结记录
        /// </summary>
        public int delete(string Id)
        {
            long id;
            // A parseable Id such as "12" becomes ID=12. Text that is not a number becomes
            // ID=NULL, which matches no row in SQL, so nothing is deleted.
            Parameters.addConditions("AND", "ID=" + (long.TryParse(Id, out id) ? id.ToString() : "NULL"));
            return base.submit(OperatorType.Delete);
        }
        #endregion

        #region 修改月结状态

        /// <summary>
        /// 修改月结状态
        /// </summary>
        public int update(string isClose, string year, string month)
        {
            int yearValue;
            int monthValue;
            Parameters.addParameter("@isClose", isClose);
            // Both conditions match on year and month only, so isClose changes on every PayCounts
            // row of that month. A value that is not a number becomes =NULL and updates no row.
            Parameters.addConditions("AND", "SYear=" + (int.TryParse(year, out yearValue) ? yearValue.ToString() : "NULL"));
            Parameters.addConditions("AND", "SMonth=" + (int.TryParse(month, out monthValue) ? monthValue.ToString() : "NULL"));


            return base.submit(OperatorType.Update, LoggerType.NoLogger);
        }
        #endregion
    }
}
