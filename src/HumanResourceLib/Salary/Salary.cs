using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Web;
using System.Threading.Tasks;
using COSystemLib.Tools;
using System.Linq;
using HumanResourceLib.HumanInfo;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 工资登记
    /// </summary>
    public class Salary : BusinessBase
    {
        /// <summary>
        /// Records whether the user table last passed to the four-argument Salary2FMT had a PayID
        /// column; it starts true, is assigned only there, and persists between calls on the same
        /// instance.
        /// </summary>
        private bool IsPayID = true;

        /// <summary>
        /// Hands "HR_Salary", the same name the inline SQL below uses for the salary detail table,
        /// to the BusinessBase constructor; the inherited DataSource is what every method here runs
        /// its SQL through.
        /// </summary>
        public Salary()
            : base("HR_Salary")
        {
        }

        /// <summary>
        /// 人工成本日志查询
        /// </summary>
        /// <returns></returns>
        public DataTable QueryCheckLog(Hashtable ht)
        {
            // Keys of ht become procedure parameters by way of Hashtable2Pl.
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // The ReturnCode from RunProc is dropped, so a failing procedure shows up only as an
            // empty or partly filled table.
            DataSource.RunProc("HR_Salary_QueryCheckSalary", pl, dt);
            return dt;
        }

        /// <summary>
        /// 检查人工成本
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode CheckSalary(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // The procedure's own ReturnCode is kept as the default result.
            ReturnCode rc = DataSource.RunProc("HR_Salary_CheckSalary", pl, dt);
            if (dt.Rows.Count > 0)
            {
                // When the procedure returns rows, the first cell of the first row replaces
                // rc.Code: a first cell of 3 yields Code 3 whatever RunProc reported; with no rows
                // the RunProc code goes back untouched.
                rc.Code = PublicFuction.CNullToInt(dt.Rows[0][0]);
            }
            return rc;
        }

        /// <summary>
        /// -1 marks the setting as not yet read; any value from 0 up is a cached result. The field
        /// is static, so the first read in the process fills it for every instance.
        /// </summary>
        private static int _IsFireSalary = -1;
        /// <summary>
        /// 是否计算离职个税(0不计算1计算)
        /// </summary>
        public static bool IsFireSalary
        {
            get
            {
                // Only a negative cached value triggers the lookup, so once the parameter converts
                // to 0 or more it is not read again even if the stored setting changes later; a
                // conversion that yields a negative number is retried on every access.
                if (_IsFireSalary < 0)
                {
                    _IsFireSalary = PublicFuction.CNullToInt(new SystemParamValue().getParamValue
                        ("10402025", "1"));
                }
                // Only an exact 1 counts as enabled; 0, 2 or any other cached value reads as
                // false.
                return _IsFireSalary == 1;
            }
        }
        /// <summary>
        /// Cached salary item name for the fire-tax item; string.Empty means not yet loaded.
        /// </summary>
        private static string _FireSalaryID = string.Empty;
        /// <summary>
        /// 离职个税对应的工资计算项目ID
        /// </summary>
        public static string FireSalaryID
        {
            get
            {
                // Only a non-empty value is cached, so when the parameter lookup comes back empty
                // the query repeats on every access.
                if (!string.IsNullOrEmpty(_FireSalaryID)) return _FireSalaryID;
                _FireSalaryID = new SystemParamValue().getParamValue
                    ("10402025", "2");
                return _FireSalaryID;
            }
        }

        /// <summary>
        /// 计算离职人员个税
        /// </summary>
        /// <returns></returns>
        public ReturnCode SalaryFire(Hashtable ht,out long CAID)
        {
            // The caller's Hashtable is modified in place. The test is true both when the key is
            // absent and when it maps to null; in the second case Add throws, because
            // Hashtable.Add rejects a key that already exists.
            if (ht["@UserID"] == null)
            {
                ht.Add("@UserID", SystemUsers.UserID);
            }
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // HR_Salary_FireAdd runs with the merged parameters; its ReturnCode is passed back
            // unchanged.
            ReturnCode rc = DataSource.RunProc("HR_Salary_FireAdd", pl, dt);
            // CAID is assigned before the row check so the out parameter has a value even when the
            // procedure returns no rows.
            CAID = 0;
            if (dt.Rows.Count > 0)
            {
                // The first cell of the first result row is read as a 64-bit id and handed back
                // through CAID.
                CAID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            return rc;
        }

        /// <summary>
        /// 删除员工未关账的工资数据
        /// </summary>
        /// <param name="UserID"></param>
        /// <returns></returns>
        public ReturnCode DeleteIsCloseSalary(string UserID)
        {
            // The batch runs two deletes for one employee in fixed order: first the
            // HR_SalaryPayRelation rows whose company account has IsClose = 0, then the HR_Salary
            // rows whose CaID points at an account with IsClose = 0. Rows belonging to accounts
            // with any other IsClose value stay. Because the IsClose test of the first delete sits
            // in its WHERE clause, relation rows without a matching HR_CompanyAccount row are not
            // selected.
            string strSql = " begin transaction \n" +
            "     DELETE sp FROM HR_SalaryPayRelation SP \n" +
            "     WHERE Sp.ID IN(  \n" +
            "         SELECT A.ID FROM dbo.HR_SalaryPayRelation A  \n" +
            "         LEFT JOIN dbo.HR_CompanyAccount B ON A.CAID = B.ID  \n" +
            "         WHERE UserId = @UserID AND B.IsClose = 0  \n" +
            "     )  \n" +
            "     if @@Error<>0  \n" +
            "     begin  \n" +
            "         rollback transaction   \n" +
            "     end   \n" +
            "     Delete A  FROM dbo.HR_Salary A WHERE A.UserID = @UserID   \n" +
            "     AND A.CaID IN (   \n" +
            "         SELECT B.ID FROM dbo.HR_CompanyAccount B  \n" +
            "     WHERE  B.IsClose = 0 ) \n" +
            "     if @@Error<>0  \n" +
            "     begin  \n" +
            "         rollback transaction   \n" +
            "     end   \n" +
            " commit transaction ";
            // UserID is the only value passed as a parameter; the batch text itself is fixed.
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", UserID);
            // Execute runs the whole batch in one call and its ReturnCode goes straight to the
            // caller.
            return DataSource.Execute(strSql, pl);
        }

        /// <summary>
        /// 检查工资预警
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode CheckSalaryWarning(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // The table filled by the warning procedure is handed to Data2Code together with rc by
            // reference, and the value Data2Code returns becomes the result, so the outcome can
            // depend on both the procedure's code and its rows.
            ReturnCode rc = DataSource.RunProc("HR_Salary_CheckSalaryWarning", pl, dt);
            rc = PublicFunction.Data2Code(dt, ref rc);
            return rc;
        }

        /// <summary>
        /// 查询工资数据
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            // Condition is appended verbatim after 'Where 1=1 ', so it must start with a connector
            // such as ' And A.UserID=...'; an empty string returns every salary row. HR_Salary is
            // aliased A and HR_CompanyAccount CA. ISNULL makes IsAnnualBonus 0 for salary rows
            // whose CAID has no account row, and WITH(NOLOCK) lets the read see uncommitted data.
            string strSql = "Select A.*,ISNULL(CA.IsAnnualBonus,0) AS IsAnnualBonus From HR_Salary A WITH(NOLOCK)  LEFT JOIN HR_CompanyAccount CA WITH(NOLOCK) ON A.CAID=CA.ID  Where 1=1 " + Condition;
            // No parameter list is passed, so every value must already be inside the text.
            DataSource.Query(strSql, null, dt);
            return dt;
        }

        /// <summary>
        /// 工资合并报表
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable ReportUnion(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // Same pattern as QueryCheckLog: parameters from ht, ReturnCode ignored, only the
            // filled table is returned.
            DataSource.RunProc("HR_Salary_Report_Union", pl, dt);
            return dt;
        }

        /// <summary>
        /// 我的工资
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataSet MySalary(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSet ds = new DataSet();
            // Filling a DataSet lets each result set of HR_Salary_MySalary arrive as its own
            // table, in the order the procedure returns them.
            DataSource.RunProc("HR_Salary_MySalary", pl, ds);
            return ds;
        }

        /// <summary>
        /// 获取离职人员个税金额
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public decimal GetFireSalaryMoney(Hashtable ht)
        {
            DataTable dt = new DataTable();
            decimal money = 0;
            // Adds @SalaryName to the caller's Hashtable, so ht must already hold @UserID and
            // @CAID and must not contain @SalaryName; Add throws on a repeated key, which also
            // means the same Hashtable cannot be passed in twice.
            ht.Add("@SalaryName", FireSalaryID);
            // The S.SalaryName test in WHERE drops salary rows with no matching HR_SalarySet
            // entry, so only rows of the item named by FireSalaryID in that account are found.
            string strSql = @"Select A.* From HR_Salary A WITH(NOLOCK) 
Left Join HR_SalarySet S WITH(NOLOCK) On A.SalaryID=S.SalaryID 
Where A.UserID=@UserID And A.CAID=@CAID And S.SalaryName=@SalaryName ";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSource.Query(strSql, pl, dt);
            if (dt.Rows.Count > 0)
            {
                // Only the first matching row counts; with no match the result stays 0. Further
                // matching rows are ignored, not added.
                money = PublicFuction.CNullToDec(dt.Rows[0]["PersonMoney"]);
            }
            return money;
        }

        /// <summary>
        /// 获取离职人员本月与上个月个税金额
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public string GetUserFireSalaryMoney(Hashtable ht)
        {
            DataTable dt = new DataTable();
            string money = string.Empty;
            // Like GetFireSalaryMoney this writes @SalaryName into ht, so @UserID and @CAID must
            // be present and @SalaryName absent.
            ht.Add("@SalaryName", FireSalaryID);
            // The batch first stores in @PayMonth the PayMonth of a fire-tax row in this account;
            // with several matches one of them ends up in the variable, and with none it stays ''.
            // It then unions the account's fire-tax rows with the same user's fire-tax rows whose
            // SalaryMonth equals that PayMonth. UNION drops exact duplicates, and ORDER BY ID desc
            // applies to the whole union, so the highest ID comes first.
            string strSql = @"declare @PayMonth varchar(20)=''
            Select @PayMonth=PayMonth From HR_Salary A WITH(NOLOCK) 
            Left Join HR_SalarySet S WITH(NOLOCK) On A.SalaryID=S.SalaryID 
            Where A.UserID=@UserID And A.CAID=@CAID And S.SalaryName=@SalaryName

            Select A.* From HR_Salary A WITH(NOLOCK)
            Left Join HR_SalarySet S WITH(NOLOCK) On A.SalaryID=S.SalaryID 
            Where A.UserID=@UserID And A.CAID=@CAID And S.SalaryName=@SalaryName 
            union 
            Select A.* From HR_Salary A WITH(NOLOCK)
            Left Join HR_SalarySet S WITH(NOLOCK) On A.SalaryID=S.SalaryID 
            Where A.UserID=@UserID and A.SalaryMonth=@PayMonth And S.SalaryName=@SalaryName order by ID desc";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataSource.Query(strSql, pl, dt);
            if (dt.Rows.Count > 0)
            {
                // Up to two amounts are packed into one string with § after the first: rows whose
                // PersonMoney values are a and b give "a§b", a single row gives "a§", and no rows
                // give "§", so a caller splitting on § gets two parts.
                money = PublicFuction.CNullToStr(dt.Rows[0]["PersonMoney"])+"§";
                if (dt.Rows.Count > 1)
                {
                    money += PublicFuction.CNullToStr(dt.Rows[1]["PersonMoney"]);
                }
            }
            else
            {
                money = "§";
            }
            return money;
        }

        /// <summary>
        /// 判断员工是否已经存在离职计税
        /// </summary>
        /// <param name="UserID"></param>
        /// <param name="FireDate"></param>
        /// <returns></returns>
        public bool IsExistsFireSalary(long UserID,DateTime FireDate)
        {
            // A fire-tax record exists when an HR_SalaryPayRelation row for the user and month
            // links to an HR_CompanyAccount row whose FlowStatus is -1; the FlowStatus test in
            // WHERE also excludes relation rows whose CAID has no account.
            string strSql = @"
Select S.* From HR_SalaryPayRelation S WITH(NOLOCK)
Left Join HR_CompanyAccount A WITH(NOLOCK) On S.CAID=A.ID 
Where S.UserId=@UserID And S.PayMonth=@PayMonth And A.FlowStatus=-1
";
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            // PayMonth is matched as six characters, four-digit year then two-digit month, built
            // from FireDate; the day part of FireDate plays no role.
            pl.addParameter("@PayMonth", SqlDbType.VarChar, 10, FireDate.ToString("yyyyMM"));
            DataSource.Query(strSql, pl, dt);

            // Any matching row answers true; the row contents are not inspected.
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// 岗位工资发放名单
        /// </summary>
        public DataTable getSalaryPers()
        {
            DataTable dt = new DataTable();
            try
            {
                // Reads HR_SalaryTotalTemp for every creator, with no filter, and attaches user
                // name, department names and post name; the parameter-value joins f and g serve
                // only the ordering. FindUsers.OrderByType 1 puts the users' own OrderID first;
                // any other value sorts by department order string first and user OrderID later.
                string strSql =
                    "Select A.UserName,D.DepartmentName,D.AncestorName,P.ParamValueName As PostName,A.Post As PostID,\n" +
                    "	S.*  \n" +
                    "	From HR_SalaryTotalTemp S WITH(NOLOCK) \n" +
                    "	Left Join System_Users A WITH(NOLOCK) On S.UserID=A.UserID\n" +
                    "	Left Join System_Department D WITH(NOLOCK) On S.DepartmentID=D.DepartmentID\n" +
                    "	Left join System_ParamValue P WITH(NOLOCK) on A.Post = P.ParamValue and P.ParamTypeId='30'\n" +
                    "	Left join system_paramvalue f WITH(NOLOCK) on A.Business = f.paramvalue and f.paramtypeid = '10400501'\n" +
                    "	Left join system_paramvalue g WITH(NOLOCK) on a.SalaryLevel = g.paramvalue and g.paramtypeid = '27'\t\t\n" +
                    (FindUsers.OrderByType == 1
                    ? "	Order By A.OrderID,d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.workDate "
                    : "	Order By d.OrderStr,P.OrderId,f.OrderID,g.OrderID,A.OrderID,A.workDate ");
                // A failing query is swallowed by the catch below, which hands back the same,
                // possibly empty, table, so callers cannot tell an error from an empty list.
                DataSource.Query(strSql, null, dt);
                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 删除工资登记数据
        /// </summary>
        /// <returns></returns>
        public ReturnCode DeleteSalary(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // The current user id comes from the ASP.NET session, so this needs a live request
            // whose session holds UserID; otherwise HttpContext.Current or the session entry is
            // null and ToString throws before the procedure runs.
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
            ReturnCode rc = DataSource.RunProc("HR_Salary_DeleteSalary", pl);
            // clareParameters empties the list after the call; the ReturnCode has already been
            // captured.
            pl.clareParameters();
            return rc;

        }

        /// <summary>
        /// 查询工资登记数据
        /// </summary>
        /// <returns></returns>
        public DataTable QuerySetSalaryPers(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                // Any exception, including a missing session, is caught below and turns into an
                // empty or partly filled table.
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
                DataSource.RunProc("HR_Salary_QuerySalaryTemp", pl, dt);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                return dt;
            }
        }


        /// <summary>
        /// 查询员工工资登记数据
        /// </summary>
        /// <returns></returns>
        public DataTable QuerySetSalaryUserPers(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                // Unlike the neighbouring session-based queries, this takes the user id from
                // SystemUsers.
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, SystemUsers.UserID);
                DataSource.RunProc("HR_Salary_QuerySalaryUser", pl, dt);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 从存储里面拷贝数据给当前登陆者使用
        /// </summary>
        /// <returns></returns>
        public DataTable AddUser(Hashtable ht)
        {
            // Defaults @UserID to the current user only when the caller did not supply one, and
            // writes that default back into the caller's Hashtable.
            if(ht["@UserID"] == null)
                ht.Add("@UserID", SystemUsers.UserID);
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            // The table returned by HR_Salary_AddUser is the result; its ReturnCode is not
            // checked.
            DataSource.RunProc("HR_Salary_AddUser", pl, dt);
            return dt;
        }

        /// <summary>
        /// 输出岗位工资发放名单
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable getSalaryPers(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // This overload passes ht to the export procedure, unlike the parameterless
            // getSalaryPers that reads HR_SalaryTotalTemp directly.
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
            ReturnCode rc = DataSource.RunProc("HR_Salary_ExpSalary", pl, dt);
            // A negative code is turned into an exception carrying Summary; zero or positive codes
            // return the table. On the throw path clareParameters is not reached.
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            pl.clareParameters();
            return dt;
        }

        /// <summary>
        /// 查询员工工资登记数据
        /// </summary>
        /// <returns></returns>
        public DataTable getSalaryUserPers(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
            // Same contract as getSalaryPers(ht) for the per-user export procedure: a negative
            // code throws with Summary.
            ReturnCode rc =  DataSource.RunProc("HR_Salary_ExpSalaryUser", pl, dt);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            pl.clareParameters();
            return dt;
        }

        /// <summary>
        /// 用户选择个别员工工资
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryOneUser(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            DataTable dt = new DataTable();

            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // The session user id is declared VarChar(20), narrower than the 2000 used by several
            // neighbouring methods.
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, HttpContext.Current.Session["UserID"].ToString());

            // The ReturnCode is held in rc but not acted on; callers only get the table.
            rc =  DataSource.RunProc("HR_Salary_QuerySalaryOneUser", pl, dt);
            return dt;
        }

        /// <summary>
        /// 重算工资
        /// </summary>
        /// <returns></returns>
        public ReturnCode Again(Hashtable ht)
        {
            DataTable dt = new DataTable();
            // Delegates to the overload below, which already runs Data2Code and throws on a
            // negative code.
            ReturnCode rc=Again(ht, out dt);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            if (dt.Rows.Count > 0)
                rc.Code = PublicFuction.CNullToInt(dt.Rows[0][0]);
            return rc;
        }

        /// <summary>
        /// 重算工资
        /// </summary>
        /// <returns></returns>
        public ReturnCode Again(Hashtable ht, out DataTable dt)
        {
            ReturnCode rc = new ReturnCode();
            dt = new DataTable();
            
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // The current user comes from SystemUsers, not from the session as in Batch.
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID);

            rc = DataSource.RunProc("HR_Salary_AgainExpSalary", pl, dt);
            // Data2Code combines the result table with rc by reference before the sign check, so a
            // negative code it leaves in rc also raises an exception.
            PublicFunction.Data2Code(dt, ref rc);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            // Reached only when no exception was thrown; the table stays available to the caller
            // through dt.
            pl.clareParameters();
            return rc;
        }


        /// <summary>
        /// 批量重算工资
        /// </summary>
        /// <returns></returns>
        public DataTable Batch(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, HttpContext.Current.Session["UserID"].ToString());
            // Runs the same recalculation procedure as Again but returns the table and takes the
            // user id from the session; there is no Data2Code step, so only the procedure's own
            // code is checked.
            ReturnCode rc=DataSource.RunProc("HR_Salary_AgainExpSalary", pl, dt);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            pl.clareParameters();
            return dt;
        }


        /// <summary>
        /// 修改员工工资登记数据
        /// </summary>
        /// <returns></returns>
        public DataTable EditSalaryPers(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ReturnCode rc = new ReturnCode();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
            // The procedure is picked by the @SalaryMonth key: a non-null value runs
            // HR_Salary_EditExpSalary, a missing key or null value runs HR_Salary_ExpSalaryEdit.
            // Both get the same parameter list, including @SalaryMonth when present.
            if (ht["@SalaryMonth"] != null)
            {
                rc = DataSource.RunProc("HR_Salary_EditExpSalary", pl, dt);
            }
            else
            {
                rc = DataSource.RunProc("HR_Salary_ExpSalaryEdit", pl, dt);
            }
            // Either procedure failing with a negative code throws with its Summary.
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            pl.clareParameters();
            return dt;
        }

        /// <summary>
        /// 保存工资登记数据
        /// </summary>
        /// <returns></returns>
        public ReturnCode Save(Hashtable ht)
        {
            // rc starts as a fresh ReturnCode so the catch block has something to return if an
            // exception occurs before RunProc assigns it.
            ReturnCode rc = new ReturnCode();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
                // HR_Salary_Save runs synchronously; only a positive code counts as saved and
                // starts the follow-up.
                rc = DataSource.RunProc("HR_Salary_Save", pl);
                if (rc.Code > 0)
                { //保存成功
                    // A separate ParameterList is built for the follow-up so that clearing pl
                    // below does not touch the parameters the background task reads.
                    ParameterList pl1 = new ParameterList();
                    pl1.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
                    // The report refresh is started through Task.Factory.StartNew with its own
                    // Database object and is not awaited: Save returns without waiting for it, and
                    // the task's ReturnCode or any exception it raises does not reach this caller.
                    var task = Task<ReturnCode>.Factory.StartNew(() =>
                    {
                        Database dbTask = new Database();
                        return dbTask.RunProc("HR_Salary_ReportDetailUpdate", pl1);
                    });

                }
                pl.clareParameters();
                return rc;
            }
            catch
            {
                // Any exception lands here and returns whatever rc held at that point: the fresh
                // instance, or the procedure's result if the failure came afterwards.
                return rc;
            }
        }

        /// <summary>
        /// 查询发放名单
        /// </summary>
        public DataTable QuerySalary(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                // The current user comes from SystemUsers; errors are swallowed below like the
                // other query wrappers.
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, SystemUsers.UserID);
                DataSource.RunProc("HR_Salary_QuerySalary", pl, dt);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 查询发放名单
        /// </summary>
        public DataTable QueryPayUser(Hashtable ht)
        {
            // Three timestamps are taken: dtNow before the procedure, dt1 and dt2 around the
            // formatting, so the log below can split elapsed time into query and formatting parts.
            DateTime dtNow = DateTime.Now;
            DataSet dsQuery = new DataSet();
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, SystemUsers.UserID);
            // HR_Salary_QuerySalaryUser may return one or more result sets; the branches below
            // choose how to shape them.
            DataSource.RunProc("HR_Salary_QuerySalaryUser", pl, dsQuery);
            pl.clareParameters();
            // Dispatch order: @ShowDate equal to "1" formats for Excel, then exactly one table is
            // returned as is, then two or more go through QueryPayUserFmt. With no tables and no
            // @ShowDate of "1", the empty dt is returned.
            if (ht.ContainsKey("@ShowDate") && ht["@ShowDate"].ToString() == "1")
            {
                DateTime dt1 = DateTime.Now;
                // UserSalaryFmt uses the account, calculate-set and CAID values in ht to choose
                // and lay out the salary columns.
                dt = UserSalaryFmt(dsQuery, ht);
                DateTime dt2 = DateTime.Now;
                // Placeholders are filled out of order: {3} is the number of formatted rows, {5}
                // the query seconds (dt1 - dtNow), {2} the formatting seconds (dt2 - dt1), and the
                // brackets list start, format start and format end as HH:mm:ss. For a 2.5 second
                // query and 1.2 seconds of formatting over 300 rows the message carries 300, 2.5
                // and 1.2. The count includes the 合计 row the two-table format path appends.
                new SystemOperationLog().add(string.Format(
                        "工资导出{3}人，查询耗时{5},Excel格式化耗时{2}[{4},{0},{1}]",
                        dt1.ToString("HH:mm:ss"),
                        dt2.ToString("HH:mm:ss"),
                        (dt2 - dt1).TotalSeconds.ToString(),
                        dt.Rows.Count.ToString(),
                        dtNow.ToString("HH:mm:ss"),
                        (dt1 - dtNow).TotalSeconds.ToString()));
            }
            else if (dsQuery.Tables.Count == 1)
            {
                dt = dsQuery.Tables[0];
            }
            else if (dsQuery.Tables.Count > 1)
            {
                // QueryPayUserFmt keeps the first table's rows and fills each PayID with the
                // matching ids from the second table.
                dt = QueryPayUserFmt(dsQuery);
            }
            return dt;
        }

        /// <summary>
        /// 查询发放名单
        /// </summary>
        public DataTable QueryPayUserUnusual(Hashtable ht)
        {
            DateTime dtNow = DateTime.Now;
            DataSet dsQuery = new DataSet();
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, SystemUsers.UserID);
            DataSource.RunProc("HR_Salary_QuerySalaryUserUnusual", pl, dsQuery);
            pl.clareParameters();
            // The checks run in a different order from QueryPayUser: a single table is returned
            // raw even when @ShowDate is set, and formatting needs two or more tables plus only
            // the presence of the @ShowDate key, whatever its value, so "0" also formats.
            if (dsQuery.Tables.Count == 1)
                dt = dsQuery.Tables[0];
            else if (dsQuery.Tables.Count > 1 && ht.ContainsKey("@ShowDate"))
            {
                DateTime dt1 = DateTime.Now;
                dt = UserSalaryFmt(dsQuery, ht);
                DateTime dt2 = DateTime.Now;
                // Same placeholder order as in QueryPayUser: {3} rows, {5} query seconds, {2}
                // formatting seconds, then the three clock times.
                new SystemOperationLog().add(string.Format(
                        "工资导出{3}人，查询耗时{5},Excel格式化耗时{2}[{4},{0},{1}]",
                        dt1.ToString("HH:mm:ss"),
                        dt2.ToString("HH:mm:ss"),
                        (dt2 - dt1).TotalSeconds.ToString(),
                        dt.Rows.Count.ToString(),
                        dtNow.ToString("HH:mm:ss"),
                        (dt1 - dtNow).TotalSeconds.ToString()));
            }
            else if (dsQuery.Tables.Count > 1)
            {
                // Reached with two or more tables and no @ShowDate key.
                dt = QueryPayUserFmt(dsQuery);
            }
            return dt;
        }

        /// <summary>
        /// 查询发放名单
        /// </summary>
        public DataSet QueryPayUserUnusualToExcel(Hashtable ht)
        {
            DateTime dtNow = DateTime.Now;
            DataSet dsQuery = new DataSet();
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, SystemUsers.UserID);
            // Same procedure and parameters as QueryPayUserUnusual, but the whole DataSet goes
            // back without any shaping, leaving formatting to the caller.
            DataSource.RunProc("HR_Salary_QuerySalaryUserUnusual", pl, dsQuery);
            pl.clareParameters();
            return dsQuery;
        }

        /// <summary>
        /// 生成临时表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateTempTable(DataTable salaryItems)
        {
            // Builds an empty grid whose column order is the export order: fixed string columns,
            // an optional 发放次数 column when CompanyAccount.isPayCounts is set, 工资月份, one Decimal
            // column per salary item row, then 发放形式, 发放标志 and 备注.
            DataTable dtUser = new DataTable();
            dtUser.Columns.Add(new DataColumn("工号", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("姓名", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("身份证号", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("银行类别", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("银行卡号", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("部门", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("岗位", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("职位", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("用工类型", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("职员类型", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("入职日期", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("发放月份", Type.GetType("System.String")));
            if (CompanyAccount.isPayCounts)
                dtUser.Columns.Add(new DataColumn("发放次数", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("工资月份", Type.GetType("System.String")));
            for (int i = 0; i < salaryItems.Rows.Count; i++)
            {
                DataRow dr = salaryItems.Rows[i];
                // Each item contributes a column named by its SalaryName; a SalaryName repeated in
                // salaryItems, or equal to one of the fixed names, makes Columns.Add throw
                // DuplicateNameException.
                dtUser.Columns.Add(new DataColumn(dr["SalaryName"].ToString(), Type.GetType("System.Decimal")));
            }

            dtUser.Columns.Add(new DataColumn("发放形式", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("发放标志", Type.GetType("System.String")));
            dtUser.Columns.Add(new DataColumn("备注", Type.GetType("System.String")));

            // QueryUserSalary fills this grid row by row, addressing each cell by these same
            // column names.
            return dtUser;
        }

        /// <summary>
        /// 计算合计金额
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private decimal SumSalary(DataRow[] dr)
        {
            // Adds PersonMoney from each row through CNullToDec; an empty array gives 0. No
            // rounding happens here; callers round the sum to two places.
            decimal money = 0;
            for (int i = 0, j = dr.Length; i < j; i++)
            {
                money += PublicFuction.CNullToDec(dr[i]["PersonMoney"]);
            }
            return money;
        }

        /// <summary>
        /// 查询用户工资
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryUserSalary(Hashtable ht, DataTable salaryItems)
        {
            // Code-to-label maps for PayType and IsPay; a code not listed yields null from the
            // Hashtable indexer.
            Hashtable payTypehtable = new Hashtable();
            payTypehtable.Add("1", "按银行卡发");
            payTypehtable.Add("2", "按现金发");

            Hashtable ispayhtable = new Hashtable();
            ispayhtable.Add("1", "正常");
            ispayhtable.Add("2", "缓发");
            ispayhtable.Add("3", "不发");
            ispayhtable.Add("4", "已发");

            DataSet dsQuery = new DataSet();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            // @ShowDate is set to 1 here, and the code below reads two result sets, detail rows
            // from Tables[0] and one row per pay record from Tables[1]; if fewer come back, the
            // Tables[1] access throws.
            pl.addParameter("@ShowDate", SqlDbType.Int, 0, 1);
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID);
            DataSource.RunProc("HR_Salary_QuerySalaryUser", pl, dsQuery);
            pl.clareParameters();
            DataTable dtSalary = dsQuery.Tables[0];
            DataTable user = dsQuery.Tables[1];

            DataTable Grid = CreateTempTable(salaryItems);

            for (int i = 0; i < user.Rows.Count; i++)
            {
                DataRow drInsert = Grid.NewRow();
                drInsert["工号"] = user.Rows[i]["UserCode"];
                drInsert["姓名"] = user.Rows[i]["UserName"];
                // The bank label falls back from a BankTypeName column to a BankName column and
                // then to an empty string, depending on which columns the procedure returned.
                drInsert["银行类别"] = user.Columns.Contains("BankTypeName") ? user.Rows[i]["BankTypeName"].ToString() :
                    user.Columns.Contains("BankName") ? user.Rows[i]["BankName"].ToString() : string.Empty;
                drInsert["银行卡号"] = user.Rows[i]["BankCode"].ToString();
                drInsert["部门"] = user.Rows[i]["AncestorName"];
                drInsert["岗位"] = user.Rows[i]["PostName"];
                drInsert["职位"] = user.Rows[i]["BusinessName"];
                // The 身份证号 column is filled from the PostTitle field of the pay row.
                drInsert["身份证号"] = user.Rows[i]["PostTitle"].ToString();
                drInsert["用工类型"] = user.Rows[i]["WorkTypeName"];
                drInsert["职员类型"] = user.Rows[i]["UserTypeName"];
                // WorkDate is formatted through CNullToDate with the pattern yyyy年MM月dd日.
                drInsert["入职日期"] = PublicFuction.CNullToDate(user.Rows[i]["WorkDate"],"yyyy年MM月dd日");
                drInsert["发放月份"] = user.Rows[i]["Syear"] + "年" + user.Rows[i]["Smonth"] + "月";
                if (CompanyAccount.isPayCounts)
                    drInsert["发放次数"] = user.Rows[i]["PayCounts"];
                // PayMonth must be at least six characters, four for the year and two for the
                // month; a shorter value makes Substring throw ArgumentOutOfRangeException and
                // aborts the whole export.
                drInsert["工资月份"] = user.Rows[i]["PayMonth"].ToString().Substring(0, 4) + "年" + user.Rows[i]["PayMonth"].ToString().Substring(4, 2) + "月";

                for (int z = 0, j = salaryItems.Rows.Count; z < j; z++)
                {
                    DataRow drSalarySet = salaryItems.Rows[z];

                    // Detail rows are matched to the pay row by PayID equal to the pay row's ID,
                    // placed unquoted so it must be numeric text, and by the trimmed SalaryID
                    // inside quotes.
                    DataRow[] drInsert1 = dtSalary.Select("PayID=" + user.Rows[i]["ID"].ToString() + " And SalaryID='" + drSalarySet["SalaryID"].ToString().Trim() + "'");

                    if (drInsert1 != null && drInsert1.Length > 0)
                        drInsert[drSalarySet["SalaryName"].ToString()] = Math.Round(SumSalary(drInsert1), 2);
                }
                string paytype = user.Rows[i]["PayType"].ToString();
                string ispay = user.Rows[i]["IsPay"].ToString();
                // Codes outside the two maps produce a null lookup result for these cells.
                drInsert["发放形式"] = payTypehtable[paytype];
                drInsert["发放标志"] = ispayhtable[ispay];
                drInsert["备注"] = user.Rows[i]["Remark"].ToString();

                Grid.Rows.Add(drInsert);
            }

            return Grid;
        }

        /// <summary>
        /// 根据接口方法生成数据格式
        /// </summary>
        /// <param name="SalaryItems"></param>
        /// <param name="CAID"></param>
        /// <returns></returns>
        public DataTable CreateExcelTable(DataTable SalaryItems, int CAID)
        {
            // The column layout is read from parameter list 10402016 with "1", in the order those
            // rows come back; each row's ParamValueName becomes a string column.
            DataTable dtParam = new SystemParamValue().queryParam(10402016, "1");
            DataTable dt = new DataTable();

            for (int i = 0, j = dtParam.Rows.Count; i < j; i++)
            {
                DataRow dr = dtParam.Rows[i];

                // The department-level switch is read from parameter 1040051520 on every pass of
                // the loop; only a value of "1" enables it.
                bool department = PublicFuction.CNullToStr(new SystemParamValue().getParamValue("1040051520", "1")).Equals("1");
                // When enabled, a layout row named 部门全称 is replaced by twelve level columns 一级部门
                // through 十二级部门, which GetColumnData fills from the department layer table;
                // otherwise the layout name itself becomes the column.
                if (dr["ParamValueName"].ToString().Equals("部门全称") && department)
                {
                    dt.Columns.Add(new DataColumn("一级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("二级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("三级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("四级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("五级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("六级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("七级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("八级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("九级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("十级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("十一级部门", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("十二级部门", Type.GetType("System.String")));
                }
                else
                {
                    dt.Columns.Add(new DataColumn(dr["ParamValueName"].ToString(), Type.GetType("System.String")));
                }
            }
            for (int i = 0, j = SalaryItems.Rows.Count; i < j; i++)
            {
                // Salary item columns follow the layout columns and are typed Decimal so the
                // rounded amounts stay numeric.
                dt.Columns.Add(new DataColumn(SalaryItems.Rows[i]["SalaryName"].ToString(), Type.GetType("System.Decimal")));
                // An extra '<SalaryName>备注' string column follows an item only when its IsRemark
                // is "1" and CAID is non-zero; with CAID 0 no remark columns appear. Because the
                // name contains 备注, GetColumnData copies its value straight from the user row
                // column of the same name.
                if (PublicFuction.CNullToStr(SalaryItems.Rows[i]["IsRemark"]).Equals("1") && CAID != 0)
                {
                    dt.Columns.Add(new DataColumn(SalaryItems.Rows[i]["SalaryName"].ToString()+"备注", Type.GetType("System.String")));
                }
            }

            // The three trailing columns are added unconditionally, so a layout row or salary item
            // already named 发放形式, 发放标志 or 备注 makes Add throw DuplicateNameException.
            dt.Columns.Add(new DataColumn("发放形式", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("发放标志", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("备注", Type.GetType("System.String")));

            return dt;
        }

        /// <summary>
        /// Maps "1" and "2" to their labels; any other value, including an empty string, is
        /// returned unchanged, so "3" stays "3".
        /// </summary>
        public string GetPayType(string PayType)
        {
            if (PayType == "1")
                return "按银行卡发";
            else if (PayType == "2")
                return "按现金发";
            else
                return PayType;
        }

        /// <summary>
        /// Maps the codes "1" to "4" to their labels; any other value passes through unchanged.
        /// </summary>
        public string GetIsPay(string IsPay)
        {
            if (IsPay == "1")
                return "正常";
            else if (IsPay == "2")
                return "缓发";
            else if (IsPay == "3")
                return "不发";
            else if (IsPay == "4")
                return "已发";
            else
                return IsPay;
        }

        /// <summary>
        /// Fills one salary item cell for one user by summing detail rows. The item is looked up by
        /// SalaryName in dtSalarySet and its first SalaryID is used; Data rows must match the
        /// user's UserID, DepartmentID and that SalaryID, all compared as quoted strings. If the
        /// name is not a salary item, or no detail rows match, dr comes back with the cell
        /// untouched.
        /// </summary>
        public DataRow GetSalary(DataRow dr,string ColumnName,DataRow User,DataTable Grid, DataTable dtSalarySet, DataTable Data)
        {
            DataRow[] SalarySet = dtSalarySet.Select("SalaryName='" + ColumnName + "'");
            if (SalarySet.Length > 0)
            {
                string SalaryID = SalarySet[0]["SalaryID"].ToString();
                // Matching on DepartmentID as well keeps amounts apart when the same user appears
                // under two departments.
                DataRow[] drInsert1 = Data.Select("UserID='" + User["UserID"].ToString() + "' And DepartmentID='" + User["DepartmentID"].ToString() + "' And SalaryID='" + SalaryID + "'");
                if (drInsert1.Length > 0)
                    dr[ColumnName] = Math.Round(SumSalary(drInsert1), 2);
            }
            return dr;
        }

        /// <summary>
        /// Resolves one export cell on the detail-table path. A mapping row in Grid whose ColumnCN
        /// equals the column name takes priority and pulls the value through Excel.GetDataRow by
        /// its ColumnEN; only names without a mapping reach the switch, which handles derived
        /// labels, department levels, remark columns and, by default, salary items.
        /// </summary>
        public DataRow GetColumnData(DataRow dr, string ColumnName, DataRow User, DataTable Grid, DataTable dtSalarySet, DataTable Data, DataTable departmentTb)
        {
            DataRow[] keys = Grid.Select("ColumnCN='" + ColumnName + "'");
            if (keys.Length > 0)
            {
                dr[ColumnName] = new Excel().GetDataRow(User, keys[0]["ColumnEN"].ToString()).ToString();
            }
            else
            {
                switch (ColumnName)
                {
                    case "发放月份":
                    case "发放年月":
                        // 发放月份 is built from the Syear and Smonth fields as they stand, so an
                        // Smonth of 3 gives 3月 without zero padding.
                        dr[ColumnName] = User["Syear"] + "年" + User["Smonth"] + "月";
                        break;
                    case "工资月份":
                    case "工资年月":
                        // PayMonth wins when non-empty: a value longer than six characters is
                        // parsed as a date, a six-character yyyyMM is split by position. Only when
                        // PayMonth is empty and SalaryMonth is not does the code parse SalaryMonth
                        // and step back one month, so a SalaryMonth in month 1 shows month 12 of
                        // the previous year. When both are empty the first branch runs and
                        // Substring throws on the empty PayMonth.
                        if (!string.IsNullOrEmpty(User["PayMonth"].ToString()) || string.IsNullOrEmpty(User["SalaryMonth"].ToString()))
                        {
                            if (User["PayMonth"].ToString().Length>6)
                            {
                                dr[ColumnName] = PublicFuction.CStrToDate(User["PayMonth"].ToString()).ToString("yyyy年MM月");
                            }
                            else
                            {
                                dr[ColumnName] = User["PayMonth"].ToString().Substring(0, 4) + "年" + User["PayMonth"].ToString().Substring(4, 2) + "月";
                            }
                        }
                        else
                        {
                            dr[ColumnName] = 
                                PublicFuction.CStrToDate(User["SalaryMonth"].ToString()).AddMonths(-1).ToString("yyyy年MM月");
                        }
                        break;
                    case "发放次数":
                        // These cases read named fields of the user row directly, so the row must
                        // carry each of them; a missing column makes the DataRow indexer throw
                        // ArgumentException.
                        dr[ColumnName] = User["PayCounts"].ToString();
                        break;
                    case "发放形式":
                        // Pay type and pay flag codes go through the label helpers, so unknown
                        // codes are shown as stored.
                        dr[ColumnName] = GetPayType(User["PayType"].ToString());
                        break;
                    case "发放标志":
                        dr[ColumnName] = GetIsPay(User["isPay"].ToString());
                        break;
                    case "是否年终奖":
                        dr[ColumnName] = GetIsPay(User["IsAnnualBonusName"].ToString());
                        break;
                    case "员工状态":
                        dr[ColumnName] = User["UserStatusName"].ToString();
                        break;
                    case "银行开户行":
                        dr[ColumnName] = User["BankDeposit"].ToString();
                        break;
                    case "银行类别":
                        dr[ColumnName] = User["BankTypeName"].ToString();
                        break;
                    case "工资类型":
                        dr[ColumnName] = User["SalaryTypeName"].ToString();
                        break;
                    case "参保地":
                        dr[ColumnName] = User["AreaTypeName"].ToString();
                        break;
                    case "工资账套":
                        dr[ColumnName] = User["salaryAccountSetName"].ToString();
                        break;
                    // Level columns read DepartemntNameL1 to DepartemntNameL12 from row 0 of
                    // departmentTb, so the layer table must hold at least one row.
                    case "一级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL1"];
                        break;
                    case "二级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL2"];
                        break;
                    case "三级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL3"];
                        break;
                    case "四级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL4"];
                        break;
                    case "五级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL5"];
                        break;
                    case "六级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL6"];
                        break;
                    case "七级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL7"];
                        break;
                    case "八级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL8"];
                        break;
                    case "九级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL9"];
                        break;
                    case "十级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL10"];
                        break;
                    case "十一级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL11"];
                        break;
                    case "十二级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL12"];
                        break;
                    default:
                        // Any other name containing 备注 is copied as text from the user row column
                        // of the same name, which must exist; everything else is treated as a
                        // salary item and summed from Data by GetSalary.
                        if (ColumnName.IndexOf("备注") > -1)
                        {
                            dr[ColumnName] = PublicFuction.CNullToStr(User[ColumnName]);
                        }
                        else
                        {
                            dr = GetSalary(dr, ColumnName, User, Grid, dtSalarySet, Data);
                        }
                        break;
                }
            }
            return dr;
        }

        /// <summary>
        /// Twin of the single-column GetColumnData for the one-table path, where the user row
        /// already carries one field per salary item. The Grid lookup and every switch case behave
        /// the same; only the default branch differs, reading the amount directly from
        /// User[ColumnName] instead of summing detail rows.
        /// </summary>
        public DataRow GetColumnData1(DataRow dr, string ColumnName, DataRow User, DataTable Grid, DataTable dtSalarySet, DataTable departmentTb)
        {
            DataRow[] keys = Grid.Select("ColumnCN='" + ColumnName + "'");
            if (keys.Length > 0)
            {
                dr[ColumnName] = new Excel().GetDataRow(User, keys[0]["ColumnEN"].ToString()).ToString();
            }
            else
            {
                switch (ColumnName)
                {
                    case "发放月份":
                    case "发放年月":
                        dr[ColumnName] = User["Syear"] + "年" + User["Smonth"] + "月";
                        break;
                    case "工资月份":
                    case "工资年月":
                        if (!string.IsNullOrEmpty(User["PayMonth"].ToString()) || string.IsNullOrEmpty(User["SalaryMonth"].ToString()))
                        {
                            if (User["PayMonth"].ToString().Length>6)
                            {
                                dr[ColumnName] = PublicFuction.CStrToDate(User["PayMonth"].ToString()).ToString("yyyy年MM月");
                            }
                            else
                            {
                                dr[ColumnName] = User["PayMonth"].ToString().Substring(0, 4) + "年" + User["PayMonth"].ToString().Substring(4, 2) + "月";
                            }
                        }
                        else
                        {
                            dr[ColumnName] = 
                                PublicFuction.CStrToDate(User["SalaryMonth"].ToString()).AddMonths(-1).ToString("yyyy年MM月");
                        }
                        break;
                    case "发放次数":
                        dr[ColumnName] = User["PayCounts"].ToString();
                        break;
                    case "发放形式":
                        dr[ColumnName] = GetPayType(User["PayType"].ToString());
                        break;
                    case "发放标志":
                        dr[ColumnName] = GetIsPay(User["isPay"].ToString());
                        break;
                    case "是否年终奖":
                        dr[ColumnName] = GetIsPay(User["IsAnnualBonusName"].ToString());
                        break;
                    case "员工状态":
                        dr[ColumnName] = User["UserStatusName"].ToString();
                        break;
                    case "银行开户行":
                        dr[ColumnName] = User["BankDeposit"].ToString();
                        break;
                    case "银行类别":
                        dr[ColumnName] = User["BankTypeName"].ToString();
                        break;
                    case "工资类型":
                        dr[ColumnName] = User["SalaryTypeName"].ToString();
                        break;
                    case "参保地":
                        dr[ColumnName] = User["AreaTypeName"].ToString();
                        break;
                    case "工资账套":
                        dr[ColumnName] = User["salaryAccountSetName"].ToString();
                        break;
                    case "一级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL1"];
                        break;
                    case "二级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL2"];
                        break;
                    case "三级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL3"];
                        break;
                    case "四级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL4"];
                        break;
                    case "五级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL5"];
                        break;
                    case "六级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL6"];
                        break;
                    case "七级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL7"];
                        break;
                    case "八级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL8"];
                        break;
                    case "九级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL9"];
                        break;
                    case "十级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL10"];
                        break;
                    case "十一级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL11"];
                        break;
                    case "十二级部门": dr[ColumnName] = departmentTb.Rows[0]["DepartemntNameL12"];
                        break;
                    default:
                        if (ColumnName.IndexOf("备注") > -1)
                        {
                            dr[ColumnName] = PublicFuction.CNullToStr(User[ColumnName]);
                        }
                        else
                        {
                            DataRow[] drSalarySetCell = dtSalarySet.Select("SalaryName='" + ColumnName + "'");
                            if (drSalarySetCell.Length > 0)
                            {
                                // Only names found in dtSalarySet are filled; the amount goes
                                // through CNullToDec and is rounded to two places, so a stored
                                // 12.345 becomes 12.34 under to-even rounding. Columns matching
                                // nothing stay DBNull.
                                dr[ColumnName] = Math.Round(PublicFuction.CNullToDec(User[ColumnName]), 2);
                            }
                        }
                        break;
                }
            }
            return dr;
        }

        /// <summary>
        /// 设置列的无工资数据值
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="User"></param>
        /// <param name="Grid"></param>
        /// <param name="dtSalarySet"></param>
        /// <param name="departmentTb"></param>
        /// <returns></returns>
        public DataRow GetColumnData(DataRow dr, DataRow User, DataTable Grid, DataTable dtSalarySet, DataTable departmentTb)
        {
            // Walks every column of the target row in table order and lets GetColumnData1 fill it
            // from the wide user row; the same DataRow is threaded through each call and returned.
            for (int i = 0, j = dr.Table.Columns.Count; i < j; i++)
            {
                string ColumnName = dr.Table.Columns[i].ColumnName;
                dr = GetColumnData1(dr, ColumnName, User, Grid, dtSalarySet, departmentTb);
            }
            return dr;
        }


        /// <summary>
        /// 设置栏的值
        /// </summary>
        /// <returns></returns>
        public DataRow GetColumnData(DataRow dr, DataRow User, DataTable Grid, DataTable dtSalarySet, DataTable Data, DataTable departmentTb)
        {
            // Same walk for the detail-table path: each column of dr's table goes through the
            // single-column GetColumnData with Data available for summing.
            for (int i = 0, j = dr.Table.Columns.Count; i < j; i++)
            {
                string ColumnName = dr.Table.Columns[i].ColumnName;
                dr = GetColumnData(dr, ColumnName, User, Grid, dtSalarySet, Data, departmentTb);
            }
            return dr;
        }

        /// <summary>
        /// Builds the totals row: for each salary item, every Data row with that SalaryID is
        /// summed, across all users and departments in Data, and rounded to two places; items with
        /// no rows stay DBNull. Rows of 100 and 200.255 give 300.255, which rounds to 300.26 under
        /// to-even rounding. Non-item columns, remark columns included, stay empty.
        /// </summary>
        public DataRow GetColumnTotal(DataRow dr, DataTable dtSalarySet, DataTable Data)
        {
            for (int i = 0, j = dtSalarySet.Rows.Count; i < j; i++)
            {
                string SalaryID = dtSalarySet.Rows[i]["SalaryID"].ToString();
                string SalaryName = dtSalarySet.Rows[i]["SalaryName"].ToString();
                DataRow[] drAll = Data.Select("SalaryID='" + SalaryID + "'");
                if (drAll.Length > 0)
                {
                    dr[SalaryName] = Math.Round(SumSalary(drAll), 2);
                }
            }
            return dr;
        }


        /// <summary>
        /// 转换成格式化的数据
        /// </summary>
        /// <param name="dtUser"></param>
        /// <param name="Data"></param>
        /// <returns></returns>
        public DataTable Salary2FMT(DataTable dtUser, DataTable Data, DataTable SalaryItems, int CAID)
        {
            // The layout comes from CreateExcelTable, so layout, item and remark columns carry the
            // names GetColumnData switches on.
            DataTable dt = CreateExcelTable(SalaryItems, CAID);

            DataTable departmentTb;

            // Grid 104020 supplies the ColumnCN to ColumnEN mapping used for direct field copies;
            // it is read once per call and shared by all rows.
            DataTable grid = new Grid().Query(104020, string.Empty);
            // Stores in the instance field whether the user table carries a PayID column.
            IsPayID = dtUser.Columns.Contains("PayID");
            DateTime dt1 = DateTime.Now;
            for (int i = 0; i < dtUser.Rows.Count; i++)
            {
                DataRow drUserInsert = dt.NewRow();

                DataRow drUser = dtUser.Rows[i];

                string DepartmentID = PublicFuction.CNullToStr(drUser["departmentid"]);
                // The department layer table is fetched once for each user row, by that row's
                // departmentid, and level columns are read from its first row.
                departmentTb = new SystemDepartment().GetDepartmentShowLayerByID(DepartmentID);

                // Every column of the new row is filled from drUser, the Grid mapping, the item
                // list and the detail rows.
                drUserInsert = GetColumnData(drUserInsert, drUser, grid, SalaryItems, Data, departmentTb);

                dt.Rows.Add(drUserInsert);
            }

            // After all user rows, one totals row is appended.
            DataRow drTotal = dt.NewRow();
            drTotal = GetColumnTotal(drTotal, SalaryItems, Data);
            // The 合计 label goes into 姓名 only when the layout includes that column; otherwise the
            // totals row carries no label.
            if (dt.Columns.Contains("姓名"))
            {
                drTotal["姓名"] = "合计";
            }
            dt.Rows.Add(drTotal);
            return dt;
        }

        /// <summary>
        /// One-table variant: user rows already hold per-item amounts, so cells come from
        /// GetColumnData1 and no totals row is added. IsPayID is not touched here.
        /// </summary>
        public DataTable Salary2FMT(DataTable User, DataTable SalaryItems, int CAID)
        {
            DataTable dt = CreateExcelTable(SalaryItems, CAID);

            DataTable departmentTb;

            DataTable grid = new Grid().Query(104020, string.Empty);
            DateTime dt1 = DateTime.Now;
            for (int i = 0; i < User.Rows.Count; i++)
            {
                DataRow drUserInsert = dt.NewRow();

                DataRow drUser = User.Rows[i];

                string DepartmentID = PublicFuction.CNullToStr(drUser["departmentid"]);
                departmentTb = new SystemDepartment().GetDepartmentShowLayerByID(DepartmentID);

                drUserInsert = GetColumnData(drUserInsert, drUser, grid, SalaryItems, departmentTb);

                dt.Rows.Add(drUserInsert);
            }
            return dt;
        }

        /// <summary>
        /// 查询员工工资（Excel格式化）
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable UserSalaryFmt(DataSet ds, Hashtable ht)
        {
            // Missing keys fall back to 0 for AccountID, CAID and CalculateSetID.
            int AccountID = ht["@AccountID"] != null ? PublicFuction.CNullToInt(ht["@AccountID"]) : 0;
            int CAID = ht["@CAID"] != null ? PublicFuction.CNullToInt(ht["@CAID"]) : 0;
            int CalculateSetID = ht["@CalculateSetID"] != null ? PublicFuction.CNullToInt(ht["@CalculateSetID"]) : 0;

            // Salary items come from the account set first; a positive CalculateSetID replaces
            // them with the calculate set's items, discarding the account set list.
            DataTable SalaryItems = new SalaryAccountSet().GetSalaryItemsTable(AccountID);

            if (CalculateSetID > 0)
                SalaryItems = new SalaryCalculateSet().GetSalaryItemsTable(CalculateSetID);

            // With two or more tables, Tables[1] holds the user rows and Tables[0] the detail
            // rows, and a totals row is added. With one table, it is taken as wide user rows and
            // no totals row follows. An empty DataSet makes Tables[0] throw.
            if (ds.Tables.Count > 1)
            {
                DataTable user = ds.Tables[1];
                DataTable Data = ds.Tables[0];
                return Salary2FMT(user, Data, SalaryItems, CAID);
            }
            else
            {
                DataTable user = ds.Tables[0];
                return Salary2FMT(user, SalaryItems, CAID);
            }
        }

        /// <summary>
        /// 查询员工工资（Excel格式化）
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public DataTable QueryPayUserFmt(DataSet ds)
        {
            // Copies the first table's schema and changes PayID to string before any rows exist,
            // since a column's DataType cannot change once the table holds data; the source must
            // have a PayID column, otherwise Columns["PayID"] is null and this throws.
            DataTable dtDS = ds.Tables[0].Clone();
            dtDS.Columns["PayID"].DataType = Type.GetType("System.String");
            foreach (DataRow drSrc in ds.Tables[0].Rows)
                dtDS.ImportRow(drSrc);
            DataTable tempPay = ds.Tables[1];
            
            for (int i = 0, j = dtDS.Rows.Count; i < j; i++)
            {
                DataRow dr = dtDS.Rows[i];
                // Each PayID is overwritten with the comma list built from the second table; a row
                // with no match gets an empty string.
                dtDS.Rows[i]["PayID"] = GetPayID(dr, tempPay);
            }
            return dtDS;
        }

        /// <summary>
        /// 获取PayID
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="Pay"></param>
        /// <returns></returns>
        private string GetPayID(DataRow dr, DataTable Pay)
        {
            // UserID and DepartmentID are placed unquoted in the filter, so they must be numeric;
            // IsAnnualBonus and SalaryTypeID are compared as quoted strings.
            DataRow[] drPay = Pay.Select("UserID=" + dr["UserID"] + " And DepartmentID=" + dr["DepartmentID"]
                + " AND IsAnnualBonus='" + dr["IsAnnualBonus"] 
                + "' AND SalaryTypeID='" + dr["SalaryTypeID"]+"'");
            StringBuilder sb = new StringBuilder();
            for (int i = 0, j = drPay.Length; i < j; i++)
                sb.Append((i == 0 ? string.Empty : ",") + drPay[i]["PayID"].ToString());
            return sb.ToString();
        }

        /// <summary>
        /// 查询工资汇总
        /// </summary>
        public DataTable QuerySalaryTotal(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                // Session user id as in DeleteSalary; any exception, including a missing session,
                // yields the empty or partial table.
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
                DataSource.RunProc("HR_Salary_QuerySalary_Total", pl, dt);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 查询工资汇总--异动
        /// </summary>
        public DataTable QuerySalaryTotalUnusual(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2Pl(ht);
                // Same shape as QuerySalaryTotal, running the unusual-total procedure instead.
                pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
                DataSource.RunProc("HR_Salary_QuerySalary_TotalUnusual", pl, dt);
                pl.clareParameters();
                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// Returns HR_SalaryTotalTemp rows created by the current user. The user id is formatted
        /// straight into the text, and Condition, when not empty, is appended verbatim and must
        /// start with a connector such as ' And '.
        /// </summary>
        public DataTable QuerySalaryTotalTemp(string Condition)
        {
            DataTable dt = new DataTable();
            try
            {
                string strSql = string.Format(@"Select A.* From HR_SalaryTotalTemp A WITH(NOLOCK) Where A.CreateUserID={0} ",SystemUsers.UserID);
                if (!string.IsNullOrEmpty(Condition))
                {
                    strSql += Condition;
                }
                DataSource.Query(strSql, null, dt);
                return dt;
            }
            catch
            {
                // Any query error returns the empty table instead of propagating.
                return dt;
            }
        }

        /// <summary>
        /// 岗位工资发放名单
        /// </summary>
        public DataTable getSalaryPers(string LiquidateYear,string LiquidateMonth)
        {
            // A one-character month is left-padded, so "3" becomes "03" and the date string reads
            // year-03-01.
            LiquidateMonth = LiquidateMonth.Length == 1 ? "0" + LiquidateMonth : LiquidateMonth;
            string DateFrom = LiquidateYear + "-" + LiquidateMonth + "-01";
            DateTime BcMonth = PublicFuction.CStrToDate(DateFrom);
            // DateFrom steps back to the first day of the previous month, then DateTo steps
            // forward one month from there, landing on the first day of the requested month: year
            // Y and month "3" give DateFrom Y-02-01 and DateTo Y-03-01; month "1" gives DateFrom
            // on the first of month 12 of Y-1 and DateTo Y-01-01.
            BcMonth = BcMonth.AddMonths(-1);
            DateFrom = BcMonth.ToString("yyyy-MM-dd");

            //获取该月最大天数
            BcMonth = PublicFuction.CStrToDate(DateFrom);
            BcMonth = BcMonth.AddMonths(1);
            string DateTo = BcMonth.ToString("yyyy-MM-dd");

            //查询
            DataTable dt = new DataTable();

            //选人
            string strSql = " create table #temp (UserId varchar(10), DepartmentId varchar(10)) \r\n" +
            "--选人\r\n" +
            "insert into #temp select a.UserId, a.DepartmentId\r\n" +
            "from System_Users a\r\n" +
            "Where (a.IsDifficulty in (1,2) and a.WorkDate < '" + DateTo + "' ) or (a.IsDifficulty=3 and Datepart(d,a.Children)>=1  and datediff(month,a.Children,'" + DateFrom + "')<=0 )\r\n" +
            "--工资月份以后有调动的，取其部门为老部门 \n" +
            "update #temp set DepartmentId = b.NowDep  \n" +
            "from #temp a, HR_ChangeDetail b , \n" +
            "(select min(id) id,UserID  from HR_ChangeDetail b where DateDiff(m,b.ForceDate,'" + DateFrom + "')<0 and b.typeid = 3 group by UserID \n" +
            ") c  \n" +
            "where a.UserID = b.UserID and b.id = c.id \n" +
            "	IF Exists(Select * From System_Paramvalue Where ParamTypeID=10402001 And ParamValueID=1 And ParamValue='1')  \n" +
            "  Begin \n" +
            "--如果有调动更新工资部门\n" +
            "	--调动在15号后的为老部门，15号前新部门\n" +
            "	 update #temp set DepartmentId = case when day(b.ForceDate) >= 15 then b.NowDep  \n" +
            "         else b.NewDep end   \n" +
            "     from #temp a, HR_ChangeDetail b \n" +
            "         where a.UserID = b.UserID and b.TypeId = 3 \n" +
            "			and DateDiff(m,b.ForceDate ,'" + DateFrom + "')=0 \n" +
            "			And b.NowDep Is Not Null And  b.NewDep Is Not Null\n" +
            "	--调动在15号后的且入部也为当前15号后的为新部门	\n" +
            "	update #temp set DepartmentId = case when day(b.ForceDate) >= 15 And day(c.ForceDate)>=15 then b.NewDep  \n" +
            "          else a.DepartmentId end   \n" +
            "     from #temp a \n" +
            "		Left Join HR_ChangeDetail b \n" +
            "			ON a.UserID = b.UserID And B.TypeID=3 and DateDiff(m,b.ForceDate ,'" + DateFrom + "')=0 \n" +
            "		Left Join HR_ChangeDetail c \n" +
            "			ON a.UserID = c.UserID And c.TypeID=1 and DateDiff(m,c.ForceDate ,'" + DateFrom + "')=0 \n" +
            "         where b.NowDep Is Not Null And  b.NewDep Is Not Null \n" +
            "End \n" +
            "select a.UserID, a.DepartmentID, b.UserName, b.Post, b.UserStatus, b.SalaryLevel, b.WorkType, b.IsDifficulty,\r\n" +
            "datediff(month,(case when Datepart(d,b.WorkDate) > 15 then DateAdd(mm,DateDiff(mm,0,(DateAdd(month,1,b.WorkDate))),0) else DateAdd(mm,DateDiff(mm,0,(DateAdd(month,0,b.WorkDate))),0) end),'" + DateTo + "') as TotalMon,\r\n" +
            "datepart(yy,b.WorkDate) as WorkYear, datepart(mm,B.WorkDate) as WorkDay, c.DepartmentName\r\n" +
            "from #temp a\r\n" +
            "left join System_Users b on a.UserId = b.UserId\r\n" +
            "left join System_Department c on a.DepartmentId = c.DepartmentId\r\n" +
            " Left Join System_ParamValue g on b.post = g.paramValue and g.paramTypeId=30 \n" +
            " left join system_paramvalue h on b.Business = h.paramvalue and h.paramtypeid = '10400501' \n" +
            " left join system_paramvalue i on b.SalaryLevel = i.paramvalue and i.paramtypeid = '27' \n" +
            "order by  c.OrderStr,g.orderId,h.OrderID,i.OrderID,b.OrderID,b.workDate \r\n" +
            "drop table #temp";
            // The batch fills #temp with users whose IsDifficulty is 1 or 2 and WorkDate is before
            // DateTo, plus IsDifficulty 3 users whose Children date falls in DateFrom's month or
            // later. A user with a type-3 change after DateFrom's month gets the NowDep of the
            // earliest such change, picked by MIN(id). When parameter 10402001 value 1 is '1',
            // type-3 changes inside DateFrom's month then choose NowDep or NewDep by day 15. Dates
            // are embedded as literals; no parameters are passed.
            DataSource.Query(strSql, null, dt);

            // TotalMon counts months from WorkDate's start month to DateTo, where a WorkDate after
            // day 15 starts at the following month: against a DateTo in month M+3, day 20 of month
            // M gives 2 and day 10 of month M gives 3.
            return dt;
        }

        /// <summary>
        /// 岗位工资发放名单
        /// </summary>
        public DataTable getSalaryPers(DateTime SalaryDate, string Condition)
        {
            // DateFrom is the first of the month before SalaryDate and DateTo the first of
            // SalaryDate's own month, the same window getSalaryPers(year, month) computes from
            // strings.
            string DateFrom = SalaryDate.AddMonths(-1).ToString("yyyy-MM-01");
            string DateTo = SalaryDate.ToString("yyyy-MM-01");

            //查询
            DataTable dt = new DataTable();

            //选人
            string strSql = " create table #temp (UserId varchar(10), DepartmentId varchar(10)) \r\n" +
            "--选人\r\n" +
            "insert into #temp select a.UserId, a.DepartmentId\r\n" +
            "from System_Users a\r\n" +
            "Where (a.IsDifficulty in (1,2) and a.WorkDate < '" + DateTo + "' ) or (a.IsDifficulty=3 and Datepart(d,a.Children)>=1  and datediff(month,a.Children,'" + DateFrom + "')<=0 )\r\n" +
            "--工资月份以后有调动的，取其部门为老部门 \n" +
            "update #temp set DepartmentId = b.NowDep  \n" +
            "from #temp a, HR_ChangeDetail b , \n" +
            "(select min(id) id,UserID  from HR_ChangeDetail b where DateDiff(m,b.ForceDate,'" + DateFrom + "')<0 and b.typeid = 3 group by UserID \n" +
            ") c  \n" +
            "where a.UserID = b.UserID and b.id = c.id \n" +
            "	IF Exists(Select * From System_Paramvalue Where ParamTypeID=10402001 And ParamValueID=1 And ParamValue='1')  \n" +
            "  Begin \n" +
            "--如果有调动更新工资部门\n" +
            "	--调动在15号后的为老部门，15号前新部门\n" +
            "	 update #temp set DepartmentId = case when day(b.ForceDate) >= 15 then b.NowDep  \n" +
            "         else b.NewDep end   \n" +
            "     from #temp a, HR_ChangeDetail b \n" +
            "         where a.UserID = b.UserID and b.TypeId = 3 \n" +
            "			and DateDiff(m,b.ForceDate ,'" + DateFrom + "')=0 \n" +
            "			And b.NowDep Is Not Null And  b.NewDep Is Not Null\n" +
            "	--调动在15号后的且入部也为当前15号后的为新部门	\n" +
            "	update #temp set DepartmentId = case when day(b.ForceDate) >= 15 And day(c.ForceDate)>=15 then b.NewDep  \n" +
            "          else a.DepartmentId end   \n" +
            "     from #temp a \n" +
            "		Left Join HR_ChangeDetail b \n" +
            "			ON a.UserID = b.UserID And B.TypeID=3 and DateDiff(m,b.ForceDate ,'" + DateFrom + "')=0 \n" +
            "		Left Join HR_ChangeDetail c \n" +
            "			ON a.UserID = c.UserID And c.TypeID=1 and DateDiff(m,c.ForceDate ,'" + DateFrom + "')=0 \n" +
            "         where b.NowDep Is Not Null And  b.NewDep Is Not Null \n" +
            "End \n" +
            "select a.UserID, a.DepartmentID, b.UserName, b.Post, b.UserStatus, b.SalaryLevel, b.WorkType, b.IsDifficulty,\r\n" +
            "datediff(month,(case when Datepart(d,b.WorkDate) > 15 then DateAdd(mm,DateDiff(mm,0,(DateAdd(month,1,b.WorkDate))),0) else DateAdd(mm,DateDiff(mm,0,(DateAdd(month,0,b.WorkDate))),0) end),'" + DateTo + "') as TotalMon,\r\n" +
            "datepart(yy,b.WorkDate) as WorkYear, datepart(mm,B.WorkDate) as WorkDay, c.DepartmentName\r\n" +
            "from #temp a\r\n" +
            "left join System_Users b on a.UserId = b.UserId\r\n" +
            "left join System_Department c on a.DepartmentId = c.DepartmentId\r\n" +
            " Left Join System_ParamValue g on b.post = g.paramValue and g.paramTypeId=30 \n" +
            " left join system_paramvalue h on b.Business = h.paramvalue and h.paramtypeid = '10400501' \n" +
            " left join system_paramvalue i on b.SalaryLevel = i.paramvalue and i.paramtypeid = '27' \n" +
            " Where 1=1 \n";
            // Condition is appended after 'Where 1=1' of the final select and before ORDER BY, so
            // it must begin with a connector and can use the aliases a, b, c, g, h and i of that
            // select; null skips it.
            if (Condition != null)
            {
                strSql += Condition;
            }
            strSql += " Order by  c.OrderStr,g.orderId,h.OrderID,i.OrderID,b.OrderID,b.workDate \r\n" +
            "drop table #temp";
            // Selection and department rules match getSalaryPers(year, month); only the extra
            // Condition differs.
            DataSource.Query(strSql, null, dt);

            return dt;
        }

        /// <summary>
        /// 岗位工资发放名单
        /// </summary>
        public DataTable getSalaryPersByCondition(string departmentId, string userId,string isDifficulty, string payType,string isPay,
            string workType, string year, string month,string condition)
        {
            
            //查询
            DataTable dt = new DataTable();
            // Filter values are passed as parameters where the code below adds them; the month
            // bound is embedded as text.
            ParameterList pl = new ParameterList();
            string enDate;

            //切换到下个月
            DateTime BcNextMonth = PublicFuction.CStrToDate(year + "-" + month + "-1");
            // enYear and enDate name the month after year/month; enDate is the month number
            // without padding, so month "12" of year Y becomes year Y+1 and month 1, embedded as
            // the first day of that month.
            BcNextMonth = BcNextMonth.AddMonths(1);
            enDate = BcNextMonth.Month.ToString();
            string enYear = BcNextMonth.Year.ToString();

            //选人
            string strSql = " select * into #temp from ( \n" +
            " select userid,ForceDate as dealdate,2 as type,2 as status from hr_changedetail where typeid=2 and ForceDate<'" + enYear + "-" + enDate + "-1' union \n" +
            " select userid,SalaryEndDate as dealdate,4 as type,3 as status from hr_changedetail where typeid=4 and SalaryEndDate<'" + enYear + "-" + enDate + "-1' union \n" +
            " select userid,ForceDate as dealdate,5 as type,userstatus as status from hr_changedetail where typeid=5 and ForceDate<'" + enYear + "-" + enDate + "-1' ) z \n" +
            " select a.*,datediff(month,(case when Datepart(d,A.workdate)>15 then DateAdd(mm,DateDiff(mm,0,(DateAdd(month,1,A.workdate))),0) \n" +
            " else DateAdd(mm,DateDiff(mm,0,(DateAdd(month,0,A.workdate))),0) end),'" + enYear + "-" + enDate + "-1') as totalMon,datepart(yy,A.workdate) as workyear,datepart(mm,A.workdate) as workday, \n" +
            " D.ParamValueName AS PostName,D.OrderId,b.DepartmentName \n" +
            " from system_users a  \n" +
            " left join system_department b on a.departmentId = b.departmentId \n" +
            " Left Join System_ParamValue D on a.post = D.paramValue and D.paramTypeId=30 \n" +
            " where a.userid in ( \n" +
            " select distinct q.userid from hr_salary q \n" +
            " left join HR_SalarySet e on q.salaryid=e.salaryid \n" +
            " left join HR_SalaryPayRelation f on q.syear=f.syear and q.smonth = f.smonth and q.userid=f.userid \n" +
            " left join ( \n" +
            "  select q.userid,isnull(w.isdifficulty,1) as isdifficulty  from system_users q left join ( \n" +
            "  select k.userid,u.status as isdifficulty from (select j.userid,max(j.dealdate) as dealdate from (select h.* from #temp h) j group by j.userid) k \n" +
            "  left join (select l.* from #temp l  ) u on k.userid=u.userid and k.dealdate =u.dealdate \n" +
            "  union select userid,isdifficulty from system_users where isdifficulty=0 ) w on q.userid=w.userid \n" +
            " ) g on q.userid=g.userid \n" +
            " Left Join System_ParamValue gg on a.post = gg.paramValue and gg.paramTypeId=30 \n" +
            " left join system_paramvalue h on a.Business = h.paramvalue and h.paramtypeid = '10400501' \n" +
            " left join system_paramvalue i on a.SalaryLevel = i.paramvalue and i.paramtypeid = '27' \n" +
            " where 1=1 and a.isdifficulty in (1,2,3) \n";
            // #temp gathers change events of types 2, 4 and 5 dated before that bound, each with a
            // status of 2, 3 or the row's userstatus; each user's latest event supplies
            // isdifficulty, defaulting to 1 without events, while users with IsDifficulty 0 keep
            // 0. The filters below extend the HR_Salary subquery; a null year or month drops that
            // filter.
            if (year != null)
            {
                strSql = strSql + " AND q.Syear = @FindYear\n";
                pl.addParameter("@FindYear", SqlDbType.VarChar, 50, year);
            }
            if (month != null)
            {
                strSql = strSql + " AND q.Smonth = @FindMonth\n";
                pl.addParameter("@FindMonth", SqlDbType.VarChar, 50, month);
            }
            // payType "0" or "" skips the pay type filter, and a missing HR_SalaryPayRelation row
            // counts as pay type 1 via isNull. payType must not be null, since Equals is called on
            // it.
            if (!payType.Equals("0") && !payType.Equals(""))
            {
                strSql = strSql + " AND isNull(f.payType,1) = @FindPayType\n";
                pl.addParameter("@FindPayType", SqlDbType.VarChar, 50, payType);

            }
            // isPay and isDifficulty are comma lists split by dbo.f_splitstr; an empty string
            // skips the filter and a null string throws on Equals.
            if (!isPay.Equals(""))
            {
                strSql = strSql + " AND isNull(f.isPay,1) in ( SELECT F1 FROM dbo.f_splitstr(@FindIsPay,',') )\n";
                pl.addParameter("@FindIsPay", SqlDbType.VarChar, 2000, isPay);

            }
            if (!isDifficulty.Equals(""))
            {
                strSql = strSql + " AND g.isDifficulty in ( SELECT F1 FROM dbo.f_splitstr(@FindIsDifficulty,',') )\n";
                pl.addParameter("@FindIsDifficulty", SqlDbType.VarChar, 2000, isDifficulty);
            }
            // condition is appended inside the IN subquery, before it is closed, so it filters
            // which salary users qualify.
            if (condition != null)
            {
                strSql = strSql + condition + "\n";
            }
            // Closes the subquery; the filters after this apply to the outer users table a.
            strSql = strSql + " ) \n";
            if (!departmentId.Equals("0") && !departmentId.Equals(""))
            {
                // The department match keeps any department whose AncestorID followed by its own
                // DepartmentID and '|' contains '|id|', which covers the department itself and
                // departments whose ancestor path lists it.
                strSql = strSql + " And a.DepartmentID IN( Select DepartmentID From System_Department Where AncestorID +DepartmentID+'|' like '%|'+@FindDepartmentID+'|%' ) \n";
                pl.addParameter("@FindDepartmentID", SqlDbType.VarChar, 50, departmentId);

            }
            // userId and workType "0" mean no filter; both must be non-null because Equals is
            // called on them.
            if (!userId.Equals("0"))
            {
                strSql = strSql + " AND A.userId = @FindUserID\n";
                pl.addParameter("@FindUserID", SqlDbType.VarChar, 50, userId);
            }

            if (!workType.Equals("0"))
            {
                strSql = strSql + " And a.workType = @FindWorkType \n";
                pl.addParameter("@FindWorkType", SqlDbType.VarChar, 50, workType);
            }
            strSql = strSql + " order by  b.OrderStr,gg.orderId,h.OrderID,i.OrderID,a.OrderID,a.workDate \n" +
            " drop table #temp \n";

            DataTable dtItem = new DataTable();
            // The final select's rows go into dtItem, which is returned; #temp is dropped at the
            // end of the same batch.
            DataSource.Query(strSql, pl, dtItem);
            return dtItem;
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <returns></returns>
        public DataTable find(string departmentId, string userId, string userName, string isDifficulty, string payType, string isPay, string workType,
            string salaryYear, string salaryMonth, string payYear, string payMonth,string condition, string limitDepIds)
        {
            // Forwards with an empty PayCounts, which makes the fuller overload join pay relations
            // with PayCounts = 1, and QueryFlag "0", which leaves out the account set join.
            return find(departmentId, userId, userName, isDifficulty, payType, isPay, workType, salaryYear, salaryMonth
                , string.Empty, payYear, payMonth, condition, limitDepIds, "0");
        }

        /// <summary>
        /// 查询条件
        /// </summary>
        /// <returns></returns>
        public DataTable find(string departmentId, string userId, string userName, string isDifficulty, string payType, string isPay, string workType,
            string salaryYear, string salaryMonth,string PayCounts, string payYear, string payMonth, string condition, string limitDepIds,string QueryFlag)
        {
            //获取当前月的日期
            string cDate = salaryMonth.Length == 1 ? "0" + salaryMonth : salaryMonth;//当前月份，格式为2012-01-01
            // salaryMonth's Length is read before any null test, so salaryMonth must not be null;
            // a one-digit month is padded.
            string DateFrom = salaryYear + "-" + cDate + "-01";

            //选人
            DateTime BcMonth = PublicFuction.CStrToDate(DateFrom);
            // Same window as the other lists: DateFrom is the first of the previous month, and
            // DateTo, computed below, the first of the salary month.
            BcMonth = BcMonth.AddMonths(-1);

            DateFrom = BcMonth.ToString("yyyy-MM-dd");

            //获取该月最大天数
            BcMonth = PublicFuction.CStrToDate(DateFrom);
            BcMonth = BcMonth.AddMonths(1);
            string DateTo = BcMonth.ToString("yyyy-MM-dd");

            // Both dates default to today and are replaced only when year and month are given;
            // payMonth "0" keeps the default, and in that case no pay month filter is added later.
            DateTime salaryDate = DateTime.Today;
            DateTime payDate = DateTime.Today;
          
            if (salaryYear != null && salaryMonth != null)
            {
                salaryDate = new DateTime(PublicFuction.CNullToInt(salaryYear),
                                                 PublicFuction.CNullToInt(salaryMonth), 1);
            }
          
            if (payYear != null && payMonth != null && !payMonth.Equals("0"))
            {
                payDate = new DateTime(PublicFuction.CNullToInt(payYear),
                                                 PublicFuction.CNullToInt(payMonth), 1);
            }

            //创建Table表
            DataTable dt = new DataTable();
            // The batch stores in @salaryaccountset the id of an HR_SalaryAccountSet row with
            // accountflag 1, or 0 if none. #temp gets the same selection and department
            // reassignment as getSalaryPers, with condition appended to the selection WHERE on
            // users alias a. #temp1 then defaults pay type and IsPay to 1, and falls back to the
            // flagged account set only when the user's value is exactly 0; a NULL becomes 0.
            ParameterList pl = new ParameterList();

            //查询
            string strSql = " declare @salaryaccountset bigint\r\n set @salaryaccountset = 0 \r\n select @salaryaccountset = id from HR_SalaryAccountSet where accountflag = 1 \r\n";
            strSql += " create table #temp (UserId varchar(10), DepartmentId varchar(10)) \r\n" +
            "--选人\r\n" +
            "insert into #temp select a.UserId, a.DepartmentId\r\n" +
            "from System_Users a\r\n" +
            "Where ((a.IsDifficulty in (1,2) and a.WorkDate < '" + DateTo + "' ) or (a.IsDifficulty=3 and Datepart(d,a.Children)>=1  and datediff(month,a.Children,'" + DateFrom + "')<=0 ))\r\n" +
             (condition == null ? "" : condition + "\r\n") +
             "--工资月份以后有调动的，取其部门为老部门 \n" +
            "update #temp set DepartmentId = b.NowDep  \n" +
            "from #temp a, HR_ChangeDetail b , \n" +
            "(select min(id) id,UserID  from HR_ChangeDetail b where DateDiff(m,b.ForceDate,'" + DateFrom + "')<0 and b.typeid = 3 group by UserID \n" +
            ") c  \n" +
            "where a.UserID = b.UserID and b.id = c.id \n" +
            "	IF Exists(Select * From System_Paramvalue Where ParamTypeID=10402001 And ParamValueID=1 And ParamValue='1')  \n" +
            "  Begin \n" +
            "--如果有调动更新工资部门\n" +
            "	--调动在15号后的为老部门，15号前新部门\n" +
            "	 update #temp set DepartmentId = case when day(b.ForceDate) >= 15 then b.NowDep  \n" +
            "         else b.NewDep end   \n" +
            "     from #temp a, HR_ChangeDetail b \n" +
            "         where a.UserID = b.UserID and b.TypeId = 3 \n" +
            "			and DateDiff(m,b.ForceDate ,'" + DateFrom + "')=0 \n" +
            "			And b.NowDep Is Not Null And  b.NewDep Is Not Null\n" +
            "	--调动在15号后的且入部也为当前15号后的为新部门	\n" +
            "	update #temp set DepartmentId = case when day(b.ForceDate) >= 15 And day(c.ForceDate)>=15 then b.NewDep  \n" +
            "          else a.DepartmentId end   \n" +
            "     from #temp a \n" +
            "		Left Join HR_ChangeDetail b \n" +
            "			ON a.UserID = b.UserID And B.TypeID=3 and DateDiff(m,b.ForceDate ,'" + DateFrom + "')=0 \n" +
            "		Left Join HR_ChangeDetail c \n" +
            "			ON a.UserID = c.UserID And c.TypeID=1 and DateDiff(m,c.ForceDate ,'" + DateFrom + "')=0 \n" +
            "         where b.NowDep Is Not Null And  b.NewDep Is Not Null \n" +
            "End \n" +
            "select a.UserID, a.DepartmentID, b.UserName, b.Post,b.bankcode, b.UserStatus, b.SalaryLevel, b.WorkType, b.IsDifficulty,\r\n" +
            "datediff(month,(case when Datepart(d,b.WorkDate) > 15 then DateAdd(mm,DateDiff(mm,0,(DateAdd(month,1,b.WorkDate))),0) else DateAdd(mm,DateDiff(mm,0,(DateAdd(month,0,b.WorkDate))),0) end),'" + DateTo + "') as TotalMon,\r\n" +
            "datepart(yy,b.WorkDate) as WorkYear, datepart(mm,B.WorkDate) as WorkDay, c.DepartmentName,\r\n" +
			"isNull(d.paytype,1) as paytype,isNull(d.IsPay,1) as isPay, case when b.salaryAccountSet = 0 then @salaryAccountSet else ISNULL(b.salaryAccountSet,0) end as salaryAccountSet ,\r\n" +
            "posttab.paramValueName as PostName ,d.Remark \r\n" +
            "into #temp1 from #temp a\r\n" +
            "left join System_Users b on a.UserId = b.UserId\r\n" +
            "left join System_Department c on a.DepartmentId = c.DepartmentId\r\n"+
            "Left Join System_ParamValue posttab on b.post = posttab.paramValue and posttab.paramTypeId=30\r\n"+
            "left join HR_SalaryPayRelation d on d.SYear = @FindSalaryYear and d.SMonth = @FindSalaryMonth  ";
            // Salary year and month bind the HR_SalaryPayRelation join as parameters.
            pl.addParameter("@FindSalaryYear", SqlDbType.VarChar, 50, salaryYear);
            pl.addParameter("@FindSalaryMonth", SqlDbType.VarChar, 50, salaryMonth);
            // An explicit PayCounts limits the relation join to that value; otherwise only
            // relation rows with PayCounts 1 join.
            if (PayCounts != null && !PayCounts.Equals(""))
            {
                strSql += " And d.PayCounts = @FindPayCounts ";
                pl.addParameter("@FindPayCounts", SqlDbType.VarChar, 2000, PayCounts);
            }
            else
            {
                strSql += " And d.PayCounts = 1 ";
            }
            strSql += " and a.UserId = d.UserId\r\n"+
            "where 1 = 1 \r\n";
            // The following filters apply to the #temp1 insert; null, "0" or empty values skip
            // them as each test shows.
            if (departmentId != null && !departmentId.Equals("0") && !departmentId.Equals(""))
            {
                strSql = strSql + " And a.DepartmentID IN( Select DepartmentID From System_Department Where AncestorID +DepartmentID+'|' like '%|'+@FindDepartmentID+'|%' ) \n";
                pl.addParameter("@FindDepartmentID", SqlDbType.VarChar, 50, departmentId);
                
            }
           
            if (userId != null && !userId.Equals("0"))
            {
                strSql = strSql + " AND b.userId = @FindUserID\n";
                pl.addParameter("@FindUserID", SqlDbType.VarChar, 50, userId);
            }

            if (userName != null && !userName.Equals(""))
            {
                strSql = strSql + " AND b.userName like '%'+@FindUserName+'%'\n";
                pl.addParameter("@FindUserName", SqlDbType.NVarChar, 100, userName);
            }


            if (workType != null && !workType.Equals("0"))
            {
                strSql = strSql + "and b.WorkType = @FindWorkType\r\n";
                pl.addParameter("@FindWorkType", SqlDbType.VarChar, 50, workType);
            }

            if (isDifficulty != null && isDifficulty.Length > 0)
            {
                strSql = strSql + "and b.IsDifficulty in (SELECT F1 FROM dbo.f_splitstr(@FindIsDifficulty,','))\r\n";
                pl.addParameter("@FindIsDifficulty", SqlDbType.VarChar, 2000, isDifficulty);
            }

            if (payType != null && !payType.Equals("0"))
            {
                pl.addParameter("@FindPayType", SqlDbType.VarChar, 50, payType);
                // payType "1" keeps users of pay type 1 who have a bank code; any other non-zero
                // type keeps users of that type plus users without a bank code, so an employee
                // with no bank code appears under every type other than 1.
                if (payType.Equals("1"))
                {
                    strSql = strSql + "and (isnull(d.PayType,1) = @FindPayType and isnull(b.bankcode,'')<>'')\r\n";
                }
                else
                {
                    strSql = strSql + "and (isnull(d.PayType,1) = @FindPayType or isnull(b.bankcode,'')='' )\r\n";
                }
            }
            if (isPay != null && isPay.Length > 0)
            {
                strSql = strSql + "and isnull(d.IsPay,1) in (SELECT F1 FROM dbo.f_splitstr(@FindIsPay,','))\r\n";
                pl.addParameter("@FindIsPay", SqlDbType.VarChar, 2000, isPay);
            }
            if (limitDepIds != null && !limitDepIds.Equals(""))
            {
                strSql = strSql + "and a.departmentId in (SELECT F1 FROM dbo.f_splitstr(@FindLimitDepIds,','))\r\n";
                pl.addParameter("@FindLimitDepIds", SqlDbType.VarChar, 8000, limitDepIds);
            }
            strSql = strSql+"order by c.OrderStr\r\n";


            // strYear collects filters for the final select over HR_Salary: salary month as yyyyMM
            // text, the PayCounts list split by dbo.f_splitstr, and pay month when payMonth is not
            // "0".
            string strYear = string.Empty;
            if (salaryYear != null && salaryMonth != null)
            {
                strYear = strYear + " AND A.salaryMonth = '" + salaryDate.ToString("yyyyMM") + "'\n";
            }
            if (PayCounts != null && !PayCounts.Equals(""))
            {
                strYear = strYear + " And A.PayCounts IN( SELECT F1 FROM dbo.f_splitstr(@FindPayCounts,',') ) \n ";
            }
            if (payYear != null && payMonth != null && !payMonth.Equals("0"))
            {
                strYear = strYear + " AND A.payMonth = '" + payDate.ToString("yyyyMM") + "'\n";
            }

            // The final select is the batch's only row-returning statement: HR_Salary rows
            // inner-joined to #temp1 on both user and department, so salary rows filed under a
            // department other than the one #temp1 assigned drop out. QueryFlag "1" adds a join to
            // HR_SalaryAccountSet through the user's account set.
            strSql += "select A.*,B.*,c.orderid ,c.SalaryName from HR_Salary a \r\n" +
                " inner join #temp1 b on a.userid=b.userid and a.departmentid=b.departmentid\r\n" +
				" left join HR_SalarySet c on a.salaryid=c.salaryid\r\n" +
                " Left Join System_Users U On A.UserID=U.UserID \n" +
                " Left Join System_Department D On D.DepartmentID=U.DepartmentID \n" +
                " Left Join System_ParamValue g on u.post = g.paramValue and g.paramTypeId=30 \n" +
                " left join system_paramvalue h on u.Business = h.paramvalue and h.paramtypeid = '10400501' \n" +
                " left join system_paramvalue i on u.SalaryLevel = i.paramvalue and i.paramtypeid = '27' \n";
            if (QueryFlag == "1")
            {
                strSql += " left join HR_SalaryAccountSet d on b.salaryaccountset =d.id \r\n";
            }
            strSql += " where 1=1 \r\n";
            strSql += strYear;
            // Rows come out grouped by department order, post, business, level and user, then by
            // salary item order within each user.
            strSql += " ORDER BY  D.OrderStr,g.orderId,h.OrderID,i.OrderID,u.OrderID,u.workDate ,b.salaryaccountset,a.userid,c.orderId \n";
            // Both temp tables are dropped inside the same batch.
            strSql += "drop table #temp \r\ndrop table #temp1";
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        public DataTable querySalary(string condition)
        {
            // Lower-case alias of QuerySalary(condition), with the same ordering taken from
            // FindUsers.OrderByType.
            return QuerySalary(condition, FindUsers.OrderByType);
        }

        /// <summary>
        /// 查询关联工资、发放名单的数据
        /// </summary>
        /// <returns></returns>
        public DataTable QuerySalary(string condition)
        {
            // Order comes from the shared FindUsers.OrderByType setting.
            return QuerySalary(condition, FindUsers.OrderByType);
        }

        /// <summary>
        /// 查询关联工资、发放名单的数据
        /// </summary>
        /// <returns></returns>
        public DataTable QuerySalary(string condition,int OrderBy)
        {
            // @AccountID holds the id of an account set with AccountFlag 1 for relation rows
            // without a positive AccountID. Rows start from HR_SalaryPayRelation and are
            // restricted by the inner join on System_UserDepartmentRight to departments the
            // current user has a right on. C1DepartmentID, C1DepartmentName and C1AncestorName
            // walk up to two parent levels for a department whose TypeID is 1 or 2, falling back
            // to the row's own department.
            String strSql = @" Declare @AccountID Bigint 
 Select @AccountID=ID From HR_SalaryAccountSet Where AccountFlag=1 
 Select D.Remark,A.*,B.SalaryName,U.UserName,U.WorkDate,
U.BeginWorkDate,U.Children,
G.ParamValueName As PostName,h.ParamValueName BusinessName, 
 IsNull(P1.ParamValueName,'') UserTypeName,
	IsNull(P2.ParamValueName,'') WorkTypeName,
	IsNull(P3.ParamValueName,'') PostTypeName,
 C.DepartmentName ,C.AncestorName,
 Case When C.TypeID IN(1,2) Then C.DepartmentID When C1.TypeID IN(1,2) Then C1.DepartmentID When C2.TypeID IN(1,2) Then C2.DepartmentID Else C.DepartmentID End As C1DepartmentID,
Case When C.TypeID IN(1,2) Then C.DepartmentName When C1.TypeID IN(1,2) Then C1.DepartmentName When C2.TypeID IN(1,2) Then C2.DepartmentName Else C.DepartmentName End As C1DepartmentName,
Case When C.TypeID IN(1,2) Then C.AncestorName When C1.TypeID IN(1,2) Then C1.AncestorName When C2.TypeID IN(1,2) Then C2.AncestorName Else C.AncestorName End As C1AncestorName, 
 U.BankCode,U.PostTitle,U.CertificateName UserCode, 
 IsNull(D.PayType,1) As PayType ,isNull(d.IsPay,1) As IsPay, 
 S.ID salaryAccountSet,S.AccountName 
 From HR_SalaryPayRelation D WITH(NOLOCK)  
 Left join HR_Salary A WITH(NOLOCK) on D.ID=A.PayID 
 Left join HR_SalarySet B WITH(NOLOCK) on A.SalaryID=B.SalaryID  
 Inner Join System_Users U WITH(NOLOCK) On D.UserID=U.UserID 
 Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=" + SystemUsers.UserID + @" And DR.DepartmentID=D.DepartmentID 
";
            // When parameter 10402004 value 1 is "1", rows also need a System_UserBusinessRight
            // entry linking the current user to the row's BusinessID.
            if (new SystemParamValue().getParamValue("10402004", "1").Equals("1"))
            {
                strSql += @" And Exists( 
				Select 1 From System_UserBusinessRight UB WITH(NOLOCK) Where UB.UserID=" + SystemUsers.UserID + @" And UB.BusinessID=D.BusinessID   
		) 
";
            }
            // The PersonMoney test in WHERE removes relation rows with no salary row as well as
            // zero amounts, so the left join on HR_Salary behaves as an inner join.
            strSql += @" left join HR_SalaryAccountSet s WITH(NOLOCK) on Case When IsNull(D.AccountID,0)<=0 Then @AccountID Else D.AccountID End =s.id 
 Left join System_Department C WITH(NOLOCK) on D.DepartmentID=C.DepartmentID 
 Left join System_Department CT WITH(NOLOCK) on U.DepartmentID=CT.DepartmentID 
 Left join System_Department C1 WITH(NOLOCK) on C.FatherDepartmentID=C1.DepartmentID 
 Left join System_Department C2 WITH(NOLOCK) on C1.FatherDepartmentID=C2.DepartmentID 
 Left Join System_ParamValue g WITH(NOLOCK) on D.PostID = g.paramValue and g.paramTypeId=30  
 left join system_paramvalue h WITH(NOLOCK) on D.BusinessID = h.paramvalue and h.paramtypeid = '10400501'  
 left join system_paramvalue i WITH(NOLOCK) on D.SalaryLevelID = i.paramvalue and i.paramtypeid = '27'  
 Left join system_paramvalue P1 WITH(NOLOCK) on D.UserType = P1.paramvalue and P1.paramtypeid = '10405009'
	Left join system_paramvalue P2 WITH(NOLOCK) on D.WorkType = P2.paramvalue and P2.paramtypeid = '28'  
	Left join system_paramvalue P3 WITH(NOLOCK) on D.PostType = P3.paramvalue and P3.paramtypeid = '10400532'  
 where 1=1 And A.PersonMoney!=0  
";
            // condition is appended after that WHERE and before ORDER BY, so it must start with a
            // connector and can use the aliases D, A, B, U, DR, s, C, CT, C1, C2, g, h, i, P1, P2
            // and P3.
            if (condition != null)
            {
                strSql += condition;
            }

            // OrderBy 1 sorts by user OrderID first, 2 by user name, 3 by WorkClassID with missing
            // classes as 99999 so they come last, and any other value by department order; every
            // variant ends with UserID and salary item order so a user's items stay together.
            switch (OrderBy)
            {
                case 1: strSql += " ORDER BY U.OrderID,C.OrderStr,CT.OrderStr, Case When IsNull(D.AccountID,0)<=0 Then @AccountID Else D.AccountID End,g.orderId,h.OrderID,i.OrderID,u.workDate,U.UserID,B.OrderID  \n";
                    break;
                case 2: strSql += " ORDER BY U.UserName,U.UserID,B.OrderID \n";
                    break;
                case 3: strSql += " ORDER BY IsNull(U.WorkClassID,99999),C.OrderStr,CT.OrderStr, Case When IsNull(D.AccountID,0)<=0 Then @AccountID Else D.AccountID End,g.orderId,h.OrderID,i.OrderID,u.OrderID,u.workDate,U.UserID,B.OrderID  \n";
                    break;
                default: strSql += " ORDER BY C.OrderStr,CT.OrderStr, Case When IsNull(D.AccountID,0)<=0 Then @AccountID Else D.AccountID End,g.orderId,h.OrderID,i.OrderID,u.OrderID,u.workDate,U.UserID,B.OrderID  \n";
                    break;
            }

            DataTable dtResult = new DataTable();
            DataSource.Query(strSql, null, dtResult);
            return dtResult;
        }

        /// <summary>
        /// 查询职员工资汇总
        /// </summary>
        /// <returns></returns>
        public DataTable SalaryMonthTotal(Hashtable ht)
        {
            
            // Parameters come from Hashtable2PlNoTrans, as in the report methods further down, and
            // the current user is bound as BigInt.
            ParameterList pl = PublicFunction.Hashtable2PlNoTrans(ht);

            pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
            DataTable dt = new DataTable();
            DataSource.RunProc("HR_Salary_Report_MonthTotal", pl, dt);
            return dt;
        }

        /// <summary>
        /// 查询工资汇总
        /// </summary>
        /// <returns></returns>
        public DataTable FindSalaryTotalDetail(string Condition)
        {
            string strCondition = Condition;
            // Condition is pasted into two places: the detail query with aliases a, b, c, d, e and
            // f, and the distinct user list behind RowNum, which has no c. It must therefore carry
            // its own WHERE and use only aliases present in both. RowNum numbers users by
            // department order, post, business, level, user order and work date.
            string sql = @" declare @salaryaccountset bigint
 set @salaryaccountset = 0 
 select @salaryaccountset = id from HR_SalaryAccountSet where accountflag = 1 
 select OD.RowNum,a.UserID,a.UserName,a.PostTitle,a.DepartmentID,a.DepartmentName,a.SalaryMonth,a.PayMonth,Convert(varchar(20),A.PayCounts) As PayCounts,
 a.PayType,OD.PostName,a.SalaryID,a.SalaryName,
 a.SalaryAccountSet,a.PersonMoney,a.Remark 
 , dense_rank() OVER(ORDER BY  OD.RowNum,a.PayMonth ) AS 'RowNumByMonth'  from 
 ( 
 	select a.UserID,b.UserName,b.PostTitle,C.DepartmentID,C.DepartmentName,a.SalaryMonth,A.PayCounts,a.PayMonth,
 	a.SalaryID,d.PayType,E.SalaryName, a.PersonMoney,b.SalaryAccountSet,d.Remark,E.OrderID 
     from HR_Salary a WITH(NOLOCK) 
 	 left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
 	 left join System_Department c WITH(NOLOCK) on B.DepartmentID=C.DepartmentID 
      left join HR_SalaryPayRelation d WITH(NOLOCK) on a.UserId = d.UserId And A.SYear=D.SYear And A.SMonth=D.SMonth And A.PayCounts=D.PayCounts 
 	 left join HR_SalarySet e WITH(NOLOCK) on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f WITH(NOLOCK) on IsNull(b.salaryaccountset,@salaryaccountset) =f.id 
" + strCondition +
 @"      
 --and e.IsPrint = '1' 
 ) a 
 Left Join ( 
 Select A.UserID,ROW_NUMBER() OVER(ORDER BY  C.OrderStr,g.orderId,h.OrderID,i.OrderID,B.OrderID,b.workDate ) AS 'RowNum' ,g.paramValueName PostName From (
  	select distinct a.UserID  from HR_Salary a WITH(NOLOCK) 
 	 left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
      left join HR_SalaryPayRelation d WITH(NOLOCK) on a.UserId = d.UserId And A.SYear=D.SYear And A.SMonth=D.SMonth And A.PayCounts=D.PayCounts 
 	 left join HR_SalarySet e WITH(NOLOCK) on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f WITH(NOLOCK) on IsNull(b.salaryaccountset,@salaryaccountset) =f.id 
" + strCondition +
@"     
 --and e.IsPrint = '1' 
) A  left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
 left join System_Department c WITH(NOLOCK) on b.DepartmentID=C.DepartmentID 
  Left Join System_ParamValue g on b.post = g.paramValue and g.paramTypeId=30 
 left join system_paramvalue h on b.Business = h.paramvalue and h.paramtypeid = '10400501' 
 left join system_paramvalue i on b.SalaryLevel = i.paramvalue and i.paramtypeid = '27' 
) OD ON A.UserID=OD.UserID 
 ORDER BY  OD.RowNum,RowNumByMonth,A.OrderID 
";
            // RowNumByMonth is a dense rank over RowNum and PayMonth: a first user paid in two
            // months gets 1 and 2, and the next user's first month gets 3, so each user-month
            // block has its own number. Rows are then sorted by user, that block and the salary
            // item's OrderID.
            DataTable dt = new DataTable();

            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 复制数据
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode CopyTo(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = new ParameterList();
                // Every entry becomes a VarChar(6000) parameter from Value.ToString(); a null
                // value throws there and is caught below.
                foreach (System.Collections.DictionaryEntry de in ht)
                {
                    pl.addParameter(de.Key.ToString(), SqlDbType.VarChar
                        , 6000, de.Value.ToString());
                }
                // The session UserID string is bound as BigInt.
                pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());

                // The procedure name is bracketed as an identifier; Data2Code then combines the
                // returned table with rc.
                ReturnCode rc = DataSource.RunProc("[Salary_CopyTo]", pl, dt);
                PublicFunction.Data2Code(dt, ref rc);
                pl.clareParameters();

                return rc;
            }
            catch
            {
                // Any failure returns a fresh ReturnCode rather than the procedure's result.
                return new ReturnCode();
            }
        }

        /// <summary>
        /// 查询工资详细
        /// </summary>
        /// <returns></returns>
        public DataTable FindSalaryDetail(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                // Parameters come from Hashtable2PlNoTrans with the session user added; errors are
                // swallowed and the table returned.
                ParameterList pl =  PublicFunction.Hashtable2PlNoTrans(ht);

                pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
                DataSource.RunProc("[Salary_SalaryDetail]", pl, dt);
                pl.clareParameters();

                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 查询工资详细
        /// </summary>
        /// <returns></returns>
        public DataTable FindSalaryDetailReport(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = PublicFunction.Hashtable2PlNoTrans(ht);

                // Uses SystemUsers rather than the session for the current user; errors are
                // swallowed as in FindSalaryDetail(ht).
                pl.addParameter("@UserID", SqlDbType.BigInt, 0, SystemUsers.UserID);
                DataSource.RunProc("[HR_Salary_SalaryReportDetail]", pl, dt);
                pl.clareParameters();

                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 查询工资详细
        /// </summary>
        /// <returns></returns>
        public DataTable SalaryDetail(Hashtable ht)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList pl = new ParameterList();

                // Builds VarChar(6000) parameters the same way as CopyTo, so a null value throws
                // and the catch returns the empty table.
                foreach (System.Collections.DictionaryEntry de in ht)
                {
                    pl.addParameter(de.Key.ToString(), SqlDbType.VarChar
                        , 6000, de.Value.ToString());
                }

                pl.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());
                DataSource.RunProc("HR_Salary_SalaryDetail", pl, dt);
                pl.clareParameters();

                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 查询工资详细
        /// </summary>
        /// <returns></returns>
        public DataTable FindSalaryDetail(string Condition)
        {
            
            DataTable dtResult = new DataTable();
            string strCondition = Condition;
            // Condition is pasted four times, each followed by " and e.IsPrint = '1'", so it must
            // contain a WHERE clause an AND can extend, using aliases a, b, c, d, e and f. Each
            // pair unions the printable items with one placeholder row per user, department,
            // salary month, pay month and pay count, whose SalaryID is 'zzzz' and PersonMoney 0;
            // the IsPrint test means only users with at least one printable item get a
            // placeholder.
            string sql = @" declare @salaryaccountset bigint
 set @salaryaccountset = 0 
 select @salaryaccountset = id from HR_SalaryAccountSet where accountflag = 1 
 select OD.RowNum,a.UserID,b.UserName,b.PostTitle,a.DepartmentID,c.DepartmentName,a.SalaryMonth,a.PayMonth,Convert(varchar(20),A.PayCounts) As PayCounts,
 d.PayType,g.paramValueName PostName,a.SalaryID,isnull(e.SalaryName,'备注') SalaryName,
 b.SalaryAccountSet,a.PersonMoney,d.Remark
 from 
 ( 
 	select a.UserID,a.DepartmentID,a.SalaryMonth,A.PayCounts,a.PayMonth,
 	a.SalaryID,a.PersonMoney from HR_Salary a WITH(NOLOCK) 
 	 left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
   left join System_Department c WITH(NOLOCK) on a.DepartmentID=c.DepartmentID 
   left join HR_SalaryPayRelation d WITH(NOLOCK) on a.UserId = d.UserId And A.SYear=D.SYear And A.SMonth=D.SMonth And A.PayCounts=D.PayCounts 
 	 left join HR_SalarySet e on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f on b.salaryaccountset =f.id 
" + strCondition + @" and e.IsPrint = '1' 
 union  
 	select distinct a.UserID,a.DepartmentID,a.SalaryMonth,A.PayCounts,a.PayMonth, 
 	'zzzz' SalaryID,0 PersonMoney 
 	from HR_Salary a WITH(NOLOCK) 
 	 left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
   left join System_Department c WITH(NOLOCK) on a.DepartmentID=c.DepartmentID 
   left join HR_SalaryPayRelation d on a.UserId = d.UserId And A.SYear=D.SYear And A.SMonth=D.SMonth And A.PayCounts=D.PayCounts 
 	 left join HR_SalarySet e on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f on b.salaryaccountset =f.id 
" + strCondition + @" and e.IsPrint = '1' 
 ) a 
 left join System_Users b on a.UserID=b.UserID 
  left join System_Department c on a.DepartmentID=c.DepartmentID 
  left join HR_SalaryPayRelation d on   a.UserId = d.UserId and Year(Convert(DateTime,A.SalaryMonth+'01'))=d.SYear And Month(Convert(DateTime,A.SalaryMonth+'01'))=d.SMonth And A.PayCounts=D.PayCounts 
  left join HR_SalarySet e on a.salaryid=e.salaryid 
  left join HR_SalaryAccountSet f on isnull(b.salaryaccountset,@salaryaccountset) =f.id  
  Left Join System_ParamValue g on b.post = g.paramValue and g.paramTypeId=30 
 left join system_paramvalue h on b.Business = h.paramvalue and h.paramtypeid = '10400501' 
 left join system_paramvalue i on b.SalaryLevel = i.paramvalue and i.paramtypeid = '27' 
Left Join ( Select A.UserID,ROW_NUMBER() OVER(ORDER BY  a.OrderStr,A.SalaryMonth,A.PayMonth,g.orderId,h.OrderID,i.OrderID,B.OrderID,b.workDate ) AS 'RowNum' From (
 Select distinct  a.UserID,a.OrderStr,A.SalaryMonth,A.PayMonth  From( 
 	select a.UserID,c.OrderStr,a.SalaryMonth,A.PayCounts,a.PayMonth,
 	a.SalaryID,a.PersonMoney from HR_Salary a WITH(NOLOCK) 
 	 left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
   left join System_Department c WITH(NOLOCK) on a.DepartmentID=c.DepartmentID 
   left join HR_SalaryPayRelation d WITH(NOLOCK) on a.UserId = d.UserId And A.SYear=D.SYear And A.SMonth=D.SMonth And A.PayCounts=D.PayCounts 
 	 left join HR_SalarySet e on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f on b.salaryaccountset =f.id 
" + strCondition + @" and e.IsPrint = '1' 
 union  
 	select distinct a.UserID,c.OrderStr,a.SalaryMonth,A.PayCounts,a.PayMonth, 
 	'zzzz' SalaryID,0 PersonMoney 
 	from HR_Salary a WITH(NOLOCK)  
 	 left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
   left join System_Department c WITH(NOLOCK) on a.DepartmentID=c.DepartmentID 
   left join HR_SalaryPayRelation d WITH(NOLOCK) on a.UserId = d.UserId And A.SYear=D.SYear And A.SMonth=D.SMonth And A.PayCounts=D.PayCounts 
 	 left join HR_SalarySet e WITH(NOLOCK) on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f WITH(NOLOCK) on b.salaryaccountset =f.id 
" + strCondition + @" and e.IsPrint = '1' 
) A  )
 A  left join System_Users b WITH(NOLOCK) on a.UserID=b.UserID 
  Left Join System_ParamValue g WITH(NOLOCK) on b.post = g.paramValue and g.paramTypeId=30 
 left join system_paramvalue h WITH(NOLOCK) on b.Business = h.paramvalue and h.paramtypeid = '10400501' 
 left join system_paramvalue i on b.SalaryLevel = i.paramvalue and i.paramtypeid = '27' 
) OD ON A.UserID=OD.UserID 
 ORDER BY  OD.RowNum,Isnull(e.OrderID,99999) 
";
            // The placeholder finds no HR_SalarySet row, so SalaryName falls back to 备注 and its
            // sort key 99999 puts it after the real items in each user's block, carrying the pay
            // relation's Remark. RowNum orders users by department order string, salary month, pay
            // month and the post, business, level and user orders.
            DataSource.Query(sql, null, dtResult);
            return dtResult;
        }

        /// <summary>
        /// Builds a WHERE clause from the filters first, then embeds it twice into a fixed detail
        /// query that replaces strSql. salaryMonth must be non-null because its Length is read
        /// first.
        /// </summary>
        public DataTable FindSalaryDetail(string departmentId, string userId, string userName, string isDifficulty, string payType, string isPay, string workType,
            string salaryYear, string salaryMonth, string payYear, string payMonth, string condition, string limitDepIds, string QueryFlag)
        {
            //获取当前月的日期
            string cDate = salaryMonth.Length == 1 ? "0" + salaryMonth : salaryMonth;//当前月份，格式为2012-01-01
            string DateFrom = salaryYear + "-" + cDate + "-01";

            //获取该月最大天数
            DateTime BcMonth = PublicFuction.CStrToDate(DateFrom);
            BcMonth = BcMonth.AddMonths(1);
            string DateTo = BcMonth.ToString("yyyy-MM-dd");

            DateTime salaryDate = DateTime.Today;
            DateTime payDate = DateTime.Today;

            if (salaryYear != null && salaryMonth != null)
            {
                salaryDate = new DateTime(PublicFuction.CNullToInt(salaryYear),
                                                 PublicFuction.CNullToInt(salaryMonth), 1);
            }

            if (payYear != null && payMonth != null && !payMonth.Equals("0"))
            {
                payDate = new DateTime(PublicFuction.CNullToInt(payYear),
                                                 PublicFuction.CNullToInt(payMonth), 1);
            }

            //创建Table表
            DataTable dtResult = new DataTable();
            ParameterList pl = new ParameterList();

            //查询
            string strSql = " where 1=1 ";

            // condition follows 'where 1=1' and must start with a connector; it can use the
            // aliases a, b, c, d, e and f of the inner queries.
            strSql += condition == null ? "" : condition + "\r\n";

            // Filter values other than the months are bound as parameters; the clause appears in
            // both union branches, so each parameter is bound once and used twice.
            if (departmentId != null && !departmentId.Equals("0") && !departmentId.Equals(""))
            {
                strSql = strSql + " And a.DepartmentID IN( Select DepartmentID From System_Department WITH(NOLOCK) Where AncestorID +DepartmentID+'|' like '%|'+@FindDepartmentID+'|%' ) \n";
                pl.addParameter("@FindDepartmentID", SqlDbType.VarChar, 50, departmentId);

            }

            if (userId != null && !userId.Equals("0"))
            {
                strSql = strSql + " AND b.userId = @FindUserID\n";
                pl.addParameter("@FindUserID", SqlDbType.VarChar, 50, userId);
            }

            if (userName != null && !userName.Equals(""))
            {
                strSql = strSql + " AND b.userName like '%'+@FindUserName+'%'\n";
                pl.addParameter("@FindUserName", SqlDbType.NVarChar, 100, userName);
            }


            if (workType != null && !workType.Equals("0"))
            {
                strSql = strSql + "and b.WorkType = @FindWorkType\r\n";
                pl.addParameter("@FindWorkType", SqlDbType.VarChar, 50, workType);
            }

            if (isDifficulty != null && isDifficulty.Length > 0)
            {
                strSql = strSql + "and b.IsDifficulty in (SELECT F1 FROM dbo.f_splitstr(@FindIsDifficulty,','))\r\n";
                pl.addParameter("@FindIsDifficulty", SqlDbType.VarChar, 2000, isDifficulty);
            }

            // Same pay type rule as in find: "1" needs a bank code, other non-zero types also
            // admit users without one.
            if (payType != null && !payType.Equals("0"))
            {
                pl.addParameter("@FindPayType", SqlDbType.VarChar, 50, payType);
                if (payType.Equals("1"))
                {
                    strSql = strSql + "and (isnull(d.PayType,1) = @FindPayType and isnull(b.bankcode,'')<>'')\r\n";
                }
                else
                {
                    strSql = strSql + "and (isnull(d.PayType,1) = @FindPayType or isnull(b.bankcode,'')='' )\r\n";
                }
            }
            if (isPay != null && isPay.Length > 0)
            {
                strSql = strSql + "and isnull(d.IsPay,1) in (SELECT F1 FROM dbo.f_splitstr(@FindIsPay,','))\r\n";
                pl.addParameter("@FindIsPay", SqlDbType.VarChar, 2000, isPay);
            }
            if (limitDepIds != null && !limitDepIds.Equals(""))
            {
                strSql = strSql + "and a.departmentId in (SELECT F1 FROM dbo.f_splitstr(@FindLimitDepIds,','))\r\n";
                pl.addParameter("@FindLimitDepIds", SqlDbType.VarChar, 8000, limitDepIds);
            }

            // Salary and pay months are embedded as yyyyMM text built from the parsed dates.
            if (salaryYear != null && salaryMonth != null)
            {
                strSql = strSql + " AND A.salaryMonth = '" + salaryDate.ToString("yyyyMM") + "'\n";
            }

            if (payYear != null && payMonth != null && !payMonth.Equals("0"))
            {
                strSql = strSql + " AND A.payMonth = '" + payDate.ToString("yyyyMM") + "'\n";
            }


            // The inner branches join HR_SalaryPayRelation on UserId alone, so a user with several
            // relation rows repeats per row until UNION removes exact duplicates; the outer join
            // picks the relation row of the salary year and month, embedded as numbers. Each user
            // also gets a 'zzzz' placeholder labelled 备注 that sorts last through isnull(e.orderId,
            // 99999999).
            strSql = @" declare @salaryaccountset bigint
 set @salaryaccountset = 0 
 select @salaryaccountset = id from HR_SalaryAccountSet where accountflag = 1 
 select a.UserID,b.UserName,a.DepartmentID,c.DepartmentName,a.SalaryMonth,a.PayMonth,
 d.PayType,g.paramValueName PostName,a.SalaryID,isnull(e.SalaryName,'备注') SalaryName,
 b.SalaryAccountSet,a.PersonMoney,d.Remark
 from 
 ( 
 	select a.UserID,a.DepartmentID,a.SalaryMonth,a.PayMonth,
 	a.SalaryID,a.PersonMoney from HR_Salary a 
 	 left join System_Users b on a.UserID=b.UserID 
   left join System_Department c on b.DepartmentID=c.DepartmentID 
   left join HR_SalaryPayRelation d on a.UserId = d.UserId 
 	 left join HR_SalarySet e on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f on b.salaryaccountset =f.id 
" + strSql + @" and e.IsPrint = '1' 
 union  
 	select distinct a.UserID,a.DepartmentID,a.SalaryMonth,a.PayMonth, 
 	'zzzz' SalaryID,0 PersonMoney 
 	from HR_Salary a  
 	 left join System_Users b on a.UserID=b.UserID 
   left join System_Department c on b.DepartmentID=c.DepartmentID 
   left join HR_SalaryPayRelation d on a.UserId = d.UserId 
 	 left join HR_SalarySet e on a.salaryid=e.salaryid 
 	 left join HR_SalaryAccountSet f on b.salaryaccountset =f.id 
" + strSql + @" and e.IsPrint = '1' 
 ) a 
 left join System_Users b on a.UserID=b.UserID 
  left join System_Department c on a.DepartmentID=c.DepartmentID 
  left join HR_SalaryPayRelation d on d.SYear = " + salaryDate.ToString("yyyy") + @" and d.SMonth = " + salaryDate.ToString("MM") + @" and a.UserId = d.UserId 
  left join HR_SalarySet e on a.salaryid=e.salaryid 
  left join HR_SalaryAccountSet f on isnull(b.salaryaccountset,@salaryaccountset) =f.id  
  Left Join System_ParamValue g on b.post = g.paramValue and g.paramTypeId=30 
 left join system_paramvalue h on b.Business = h.paramvalue and h.paramtypeid = '10400501' 
 left join system_paramvalue i on b.SalaryLevel = i.paramvalue and i.paramtypeid = '27' 
 ORDER BY  c.OrderStr,g.orderId,h.OrderID,i.OrderID,B.OrderID,b.workDate ,b.salaryaccountset,a.userid,isnull(e.orderId ,99999999)
";
            DataSource.Query(strSql, pl, dtResult);
            return dtResult;
        }

        /// <summary>
        /// 查询工资登记发放信息
        /// </summary>
        /// <param name="dtSalary"></param>
        /// <returns></returns>
        public DataTable GetUser(DataTable dtSalary,out long CAID)
        {
            // CAID starts at 0 and ends as the largest CAID seen in any row, so an empty table or
            // rows without a positive CAID return 0.
            CAID = 0;
            DataTable dt = new DataTable();
            // Every output column is a string, dates and ids included.
            dt.Columns.Add(new DataColumn("PayID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("UserCode", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("UserID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("UserName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("BeginWorkDate", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("WorkDate", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("Children", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("PostTitle", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("DepartmentID", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("DepartmentName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("AncestorName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("Post", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("PostName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("BusinessName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("SYear", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("SMonth", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("SalaryMonth", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("PayType", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("IsPay", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("BankCode", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("SalaryAccountSet", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("PayCounts", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("PayMonth", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("Remark", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("UserTypeName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("WorkTypeName", Type.GetType("System.String")));
            dt.Columns.Add(new DataColumn("PostTypeName", Type.GetType("System.String")));

            // Collapses consecutive rows with the same UserID and DepartmentID into one output
            // row, taking all fields from the first row of each run. Input should be sorted so a
            // user's rows for one department sit together: rows (5,10),(5,10),(5,12),(7,10) give
            // three rows, and a pair that reappears later gets a second row. A first row with
            // UserID 0 and DepartmentID 0 equals the starting key and is skipped.
            long userid = 0, departmentid = 0;
            for (int i = 0; i < dtSalary.Rows.Count; i++)
            {
                if (PublicFuction.CNullToInt64(dtSalary.Rows[i]["CAID"]) > CAID)
                    CAID = PublicFuction.CNullToInt64(dtSalary.Rows[i]["CAID"]);
                if (!PublicFuction.CNullToInt64(dtSalary.Rows[i]["UserID"]).Equals(userid)
                    || !PublicFuction.CNullToInt64(dtSalary.Rows[i]["DepartmentID"]).Equals(departmentid))
                {
                    DataRow dr = dt.NewRow();

                    // These two assignments just take the current row's UserID and DepartmentID as
                    // the new run key.
                    userid = PublicFuction.CNullToInt64(dtSalary.Rows[i]["UserID"]) != userid ? PublicFuction.CNullToInt64(dtSalary.Rows[i]["UserID"]) : userid;
                    departmentid = departmentid != PublicFuction.CNullToInt64(dtSalary.Rows[i]["DepartmentID"]) ? PublicFuction.CNullToInt64(dtSalary.Rows[i]["DepartmentID"]) : departmentid;

                    dr["PayID"] = dtSalary.Rows[i]["PayID"].ToString();
                    dr["UserCode"] = dtSalary.Rows[i]["UserCode"].ToString();
                    dr["UserID"] = dtSalary.Rows[i]["UserID"].ToString();
                    dr["UserName"] = dtSalary.Rows[i]["UserName"].ToString();
                    // Date fields pass through CNullToDate with the pattern yyyy-MM-dd.
                    dr["WorkDate"] = PublicFuction.CNullToDate(dtSalary.Rows[i]["WorkDate"],"yyyy-MM-dd");
                    dr["BeginWorkDate"] = PublicFuction.CNullToDate(dtSalary.Rows[i]["BeginWorkDate"], "yyyy-MM-dd");
                    dr["Children"] = PublicFuction.CNullToDate(dtSalary.Rows[i]["Children"], "yyyy-MM-dd");
                    dr["PostTitle"] = dtSalary.Rows[i]["PostTitle"].ToString();
                    dr["DepartmentID"] = dtSalary.Rows[i]["DepartmentID"].ToString();
                    dr["DepartmentName"] = dtSalary.Rows[i]["DepartmentName"].ToString();
                    dr["AncestorName"] = dtSalary.Rows[i]["AncestorName"].ToString();
                    dr["PostName"] = dtSalary.Rows[i]["PostName"].ToString();
                    dr["BusinessName"] = dtSalary.Rows[i]["BusinessName"].ToString();
                    dr["UserTypeName"] = dtSalary.Rows[i]["UserTypeName"].ToString();
                    dr["WorkTypeName"] = dtSalary.Rows[i]["WorkTypeName"].ToString();
                    dr["PostTypeName"] = dtSalary.Rows[i]["PostTypeName"].ToString();
                    dr["SYear"] = dtSalary.Rows[i]["SYear"].ToString();
                    dr["SMonth"] = dtSalary.Rows[i]["SMonth"].ToString();
                    dr["SalaryMonth"] = dtSalary.Rows[i]["SalaryMonth"].ToString();
                    dr["PayType"] = dtSalary.Rows[i]["PayType"].ToString();
                    dr["IsPay"] = dtSalary.Rows[i]["IsPay"].ToString();
                    dr["BankCode"] = dtSalary.Rows[i]["BankCode"].ToString();
                    dr["SalaryAccountSet"] = dtSalary.Rows[i]["SalaryAccountSet"].ToString();
                    dr["PayCounts"] = dtSalary.Rows[i]["PayCounts"].ToString();
                    dr["PayMonth"] = dtSalary.Rows[i]["PayMonth"].ToString();
                    dr["Remark"] = dtSalary.Rows[i]["Remark"].ToString();
                    dt.Rows.Add(dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// 岗位工资发放名单
        /// </summary>
        public DataTable getSalaryPersForSy(Hashtable ht)
        {
            DataTable dt = new DataTable();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, HttpContext.Current.Session["UserID"].ToString());
            // Same contract as getSalaryPers(ht) for the ForSY export procedure: a negative code
            // throws with Summary.
            ReturnCode rc = DataSource.RunProc("HR_Salary_ExpSalaryForSY", pl, dt);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            pl.clareParameters();
            return dt;
        }

        /// <summary>
        /// Points one imported row of HR_SalaryTotalTempForSY, chosen by its ID, at the given
        /// UserID; both strings are bound as BigInt, and the ReturnCode's Code is returned as is.
        /// </summary>
        public int UpdateRepeatUser(string UserID, string ID)
        {
            string strSql = @"Update HR_SalaryTotalTempForSY Set UserID=@UserID
                WHERE ID=@ID";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            ReturnCode rc = DataSource.Execute(strSql, pl);
            return rc.Code;
        }

        /// <summary>
        /// Runs Wygl_System_TransDataForWyglSalarySY, throws on a negative code, and on a positive
        /// code starts the same unawaited HR_Salary_ReportDetailUpdate task as Save. Unlike Save
        /// there is no catch, so exceptions reach the caller.
        /// </summary>
        public ReturnCode SaveSalarySY(Hashtable ht)
        {
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
            ReturnCode rc = DataSource.RunProc("Wygl_System_TransDataForWyglSalarySY", pl);
            if (rc.Code < 0)
                throw new Exception(rc.Summary);
            if (rc.Code > 0)
            {//保存成功
                ParameterList pl1 = new ParameterList();
                pl1.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
                var task = Task<ReturnCode>.Factory.StartNew(() =>
                {
                    Database dbTask = new Database();
                    return dbTask.RunProc("HR_Salary_ReportDetailUpdate", pl1);
                });

            }
            pl.clareParameters();
            return rc;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public DataTable QuerySalarySY(string UserState)
        {
            // Lists the current user's imported rows with post and business names and a
            // UserStateName label for states 1 to 4; other states get NULL. PostTitleName prefers
            // the imported PostTitle and falls back to the user's own.
            string strSql = @"SELECT A.*,CONVERT(VARCHAR(20),B.Workdate,23) AS Workdate,B.Post,B.Business,
                            P1.ParamValueName AS PostName,P2.ParamValueName AS Businessname,
                            CASE WHEN ISNULL(A.PostTitle,'')='' THEN ISNULL(B.PostTitle,'') ELSE ISNULL(A.PostTitle,'') END PostTitleName,
                            CASE WHEN A.UserState=1 THEN '不存在' WHEN A.UserState=2 THEN '正常' WHEN  A.UserState=3 THEN '重名'
                                WHEN  A.UserState=4 THEN '导入数据重复' END AS UserStateName
                            FROM HR_SalaryTotalTempForSY A WITH(NOLOCK)
                            LEFT JOIN dbo.System_Users B WITH(NOLOCK) ON A.UserID=B.UserID
                            LEFT JOIN dbo.System_ParamValue P1 WITH(NOLOCK) ON B.Post = P1.ParamValue AND P1.ParamTypeID='30'
                            LEFT JOIN dbo.System_ParamValue P2 WITH(NOLOCK) ON B.Business = P2.ParamValue AND P2.ParamTypeID='10400501'
                            WHERE A.CreateUserID=@UserID ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString()); 
            // UserState is a comma list split by dbo.f_splitstr; an empty string lists every
            // state, and null throws on Length.
            if (UserState.Length > 0)
            {
                strSql += " And A.UserState in (SELECT F1 FROM dbo.f_splitstr(@UserState,','))";
                pl.addParameter("@UserState", SqlDbType.VarChar, 20, UserState);
            }
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        /// <summary>
        /// Returns five counts joined by &amp; with a trailing &amp;, in the order Repeat, Nomal,
        /// NotExists, ExcelRepeat, NotSend, which differs from the column order of the first query:
        /// counts 2, 40, 3, 1 and 5 give "2&amp;40&amp;3&amp;1&amp;5&amp;".
        /// </summary>
        public String QuerySalarySY(string PayMonth, string DepartmentID)
        {
            string str = "";
            string strSql = @"SELECT SUM(CASE WHEN A.UserState=1 THEN 1 ELSE 0 END) AS NotExists,SUM(CASE WHEN A.UserState=2 THEN 1 ELSE 0 END) AS Nomal,
                            SUM(CASE WHEN A.UserState=3 THEN 1 ELSE 0 END) AS Repeat,SUM(CASE WHEN  A.UserState=4 THEN 1 ELSE 0 END) AS ExcelRepeat
                            FROM HR_SalaryTotalTempForSY A WITH(NOLOCK)
                            WHERE A.CreateUserID=@UserID ";
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString()); 
            DataSource.Query(strSql, pl, dt);
            // An aggregate without GROUP BY returns one row even when the user has no imported
            // rows; the sums are then NULL and render as empty text, giving "&&&&" at this point
            // rather than the zeros of the else branch.
            if (dt.Rows.Count > 0)
            {
                str = str + dt.Rows[0]["Repeat"].ToString() + "&";
                str = str + dt.Rows[0]["Nomal"].ToString() + "&";
                str = str + dt.Rows[0]["NotExists"].ToString() + "&";
                str = str + dt.Rows[0]["ExcelRepeat"].ToString() + "&";
            }
            else
            {
                str = "0&0&0&0&";
            }
            // @PayMonth must be yyyyMM so that appending '01' converts to a date; @CloseMonth is
            // year*100+month for HR_MonthClosing_GetDate, which outputs the period's begin and end
            // dates. NotSend counts the department's IsSalary 1 users who started by the end date,
            // with IsDifficulty 1 or 2, or 3 with Children on or after the begin date, and who
            // have no import row. The Is Not Null test matters because NOT IN against a list
            // containing NULL matches nothing.
            string strSql1 = @"DECLARE @BeginDate varchar(20),
		                    @EndDate	varchar(20),
		                    @PayDate DateTime,
		                    @CloseMonth	INT
                    Select @PayDate=Convert(DateTime,@PayMonth+'01')
                    Select @CloseMonth=Year(@PayDate)*100+Month(@PayDate)
                    --获取账期
                    exec HR_MonthClosing_GetDate @Month=@CloseMonth,@BeginDate=@BeginDate output,@EndDate=@EndDate OUTPUT

                    SELECT COUNT(*) NotSend
	                    FROM(
	                    Select Distinct A.UserID,A.DepartmentID From (
					                    Select U.UserID,U.DepartmentID
						                    From System_Users U
							                    Where U.IsDifficulty IN(1,2) 
							                    And U.IsSalary=1
							                    And U.WorkDate<=@EndDate
							                    AND U.DepartmentID=@DepartmentID
					                    Union
					                    Select U.UserID,U.DepartmentID
						                    From System_Users U
							                    Where U.IsDifficulty =3 
							                    And U.IsSalary=1
							                    And U.WorkDate<=@EndDate
							                    And U.Children>=@BeginDate		
							                    AND U.DepartmentID=@DepartmentID			
				                    ) A ) B 
                    WHERE B.UserID NOT IN(
		                    SELECT A.UserID FROM HR_SalaryTotalTempForSY A
		                    WHERE CreateUserID=@UserID AND A.UserID Is Not Null)";
            ParameterList pl1 = new ParameterList();
            pl1.addParameter("@PayMonth", SqlDbType.VarChar, 20, PayMonth);
            pl1.addParameter("@DepartmentID", SqlDbType.VarChar, 50, DepartmentID);
            pl1.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
            DataTable dt1 = new DataTable();
            DataSource.Query(strSql1, pl1, dt1);
            if (dt1.Rows.Count > 0)
            {
                str = str + dt1.Rows[0]["NotSend"].ToString() + "&";
            }
            else
            {
                // With no row, NotSend is written as 0.
                str += "0&";
            }
            return str;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public DataTable QuerySalaryUsersStatistics(string CAID)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            // Both the current user and CAID are bound as VarChar(2000).
            pl.addParameter("@UserID", SqlDbType.VarChar, 2000, SystemUsers.UserID);
            pl.addParameter("@CAID", SqlDbType.VarChar, 2000, CAID);
            DataSource.RunProc("HR_Salary_SalaryUserStatistics", pl, dt);
            return dt;
        }

        /// <summary>
        /// 岗位工资发放名单
        /// </summary>
        public ReturnCode ExpSalaryUser(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID);
            // The procedure's ReturnCode is returned without a sign check, unlike the export
            // methods that throw.
            rc = DataSource.RunProc("HR_Salary_SalaryUserAgainExp", pl);
            return rc;
        }

        /// <summary>
        /// 查询工资个调密码
        /// </summary>
        /// <returns></returns>
        public DataTable QueryPersonPass()
        {
            // Reads the current user's SalaryPersonPass entry from System_UserSetting; an empty
            // table means the user has no such entry.
            string strSql = @"SELECT * FROM dbo.System_UserSetting Where UserID=@UserID AND SettingName='SalaryPersonPass'";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
            DataTable dt = new DataTable();
            DataSource.Query(strSql, pl, dt);
            return dt;
        }

        public ReturnCode SavePass(string NewPass)
        {
            // Upsert keyed on user and setting name: an existing SalaryPersonPass row gets the new
            // value and LastDate, otherwise one row is inserted with CreateDate and LastDate set
            // to the server time. NewPass is stored as passed in.
            string strSql = @"IF EXISTS(SELECT 1 FROM dbo.System_UserSetting WITH(NOLOCK) WHERE UserID=@UserID AND SettingName='SalaryPersonPass')
                            BEGIN
	                            UPDATE System_UserSetting SET SettingValue=@NewPass,LastDate=GETDATE()
	                            WHERE UserID=@UserID AND SettingName='SalaryPersonPass'
                            END
                            ELSE
                            BEGIN
	                            INSERT INTO System_UserSetting(UserID,SettingName,SettingValue,CreateDate,LastDate)
	                            SELECT @UserID,'SalaryPersonPass',@NewPass,GETDATE(),GETDATE()
                            END";
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", SqlDbType.VarChar, 20, SystemUsers.UserID.ToString());
            pl.addParameter("@NewPass", SqlDbType.VarChar, 200, NewPass);
            ReturnCode rc = new ReturnCode();
            rc = DataSource.Execute(strSql, pl);
            return rc;
        }

        /// <summary>
        /// Condition is appended after WHERE 1=1 when not empty and must start with a connector;
        /// results are ordered by CAID and then ID.
        /// </summary>
        public DataTable QueryUserSalaryAccount(string Condition)
        {
            string strSql = @"SELECT A.*,B.UserName 
FROM dbo.HR_SalaryPayRelation A WITH(NOLOCK) 
LEFT JOIN dbo.System_Users B WITH(NOLOCK) ON A.UserId=B.UserID 
WHERE 1=1 
";
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql += Condition;
            }

            strSql += " ORDER BY A.CAID,A.ID ";

            DataTable dt = new DataTable();
            DataSource.Query(strSql, null, dt);
            return dt;
        }
    }
}
