/*
 * Maintains attendance types in HR_WorkCheckType and keeps the salary setup in step with them.
 * Most changes are followed by a run of the HR_Salary_CreateSalaryTemp procedure. The
 * hashtable-based Add also adds a Money column named after the type to two salary total tables.
 * Two write paths exist side by side: add, update and delete fill the inherited Parameters
 * collection and call submit, while Add, Edit and Del build their own SQL. The remaining methods
 * look up types or check names, marks and ID lists.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Collections;

namespace HumanResourceLib.Assess.WorkCheck
{
    /// <summary>
    /// 考勤种类
    /// </summary>
    public class WorkCheckType : BusinessBase
    {
        /// <summary>
        /// 自定义构造函数
        /// </summary>
        public WorkCheckType()
            : base("HR_WorkCheckType")
        {
        }

        /// <summary>
        /// Passes the IDs and the session's UserID to HR_Salary_CheckDel and returns whatever table
        /// it fills. Any exception, including a missing session or UserID, is swallowed, and the
        /// table comes back as filled so far.
        /// </summary>
        public DataTable CheckDel(string ID)
        {
            DataTable dt = new DataTable();
            try
            {
                ParameterList ParamList = new ParameterList();
                ParamList.addParameter("@WorkCheckID", System.Data.SqlDbType.VarChar, 2000, ID);
                ParamList.addParameter("@UserID", System.Data.SqlDbType.VarChar, 2000, System.Web.HttpContext.Current.Session["UserID"].ToString());
                DataSource.RunProc("HR_Salary_CheckDel", ParamList, dt);
                ParamList.clareParameters();
                return dt;
            }
            catch
            {
                return dt;
            }
        }

        /// <summary>
        /// 获取考勤种类
        /// </summary>
        /// <param name="Condition">条件</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string sql = " Select A.* From HR_WorkCheckType A Where 1=1  \n";

            // Condition is appended as raw SQL after Where 1=1 and should start with AND; null
            // adds nothing.
            sql += Condition;
            sql += " Order By A.OrderID ,A.ID";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 读取全部考勤种类
        /// </summary>
        /// <returns></returns>
        public DataTable findAll()
        {
            // unitsname labels units 0 as counts, 1 as workdays and 2 as work hours; any other
            // value yields NULL.
            string sql =
                " SELECT *,case when units=0 then '次数' when units=1 then '工作日' when units=2 then '工时' end as unitsname from HR_WorkCheckType Where 1=1 \n";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 读取最大工号
        /// </summary>
        /// <returns></returns>
        public long getMaxBusinessId()
        {
            // ISNULL makes an empty table return 0, so a row comes back whenever the query
            // succeeds; the base fallback runs only when no rows are returned.
            string sql = " SELECT ISNULL(MAX(WorkCheckID),0) AS MaxID FROM " + TableName;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt64(dt.Rows[0].ItemArray[0]);
            }
            else
                return base.getMaxBusinessId();
        }

        /// <summary>
        /// 删除考勤种类
        /// </summary>
        /// <param name="ID">ID</param>
        /// <returns></returns>
        public ReturnCode Del(string ID)
        {
            // The IDs arrive as one comma-separated parameter that dbo.f_splitstrl splits, and the
            // delete and the procedure run in one batch.
            string sql = " Delete HR_WorkCheckType Where ID IN(SELECT F1 FROM dbo.f_splitstrl(@IDList,',')) \n";
            sql += "exec HR_Salary_CreateSalaryTemp \n";
            ParameterList PL = new ParameterList();
            PL.addParameter("@IDList", SqlDbType.VarChar, 8000, ID);
            return DataSource.Execute(sql, PL);
        }
        #region 修改备份
        /// <summary>
        /// 新增考勤种类
        /// </summary>
        /// <param name="workCheckName">种类名称</param>
        /// <param name="color">颜色</param>
        /// <param name="summary">备注</param>
        /// <returns></returns>
        public int add(string workCheckName, string color, string summary, string typeID, string Mark, string units)
        {
            // The new WorkCheckID is the current maximum plus one, read here and inserted by a
            // later call; with no rows the first ID is 1.
            long iID = this.getMaxBusinessId() + 1;
            Parameters.addParameter("@workCheckId", Convert.ToString(iID));
            Parameters.addParameter("@workCheckName", workCheckName);

            // Type 2 stores Mark and no color. Anything else, null included, is stored as type 1
            // with a color and no Mark.
            if (typeID != null && typeID.Equals("2"))
            {
                Parameters.addParameter("@TypeID", "2");
                Parameters.addParameter("@Mark", Mark);
            }
            else
            {
                Parameters.addParameter("@TypeID", "1");
                Parameters.addParameter("@color", color);
            }

            // Units is added only when non-empty and summary only when non-null; otherwise the
            // parameter is not sent at all.
            if (units != null && !units.Equals(""))
                Parameters.addParameter("@Units", units);
            if (summary != null)
                Parameters.addParameter("@summary", summary);

            int iaff = submit(BusinessBase.OperatorType.Insert);
            // The procedure runs as a separate call after the insert, and its outcome is not
            // returned; only submit's affected row count is.
            DataSource.Execute("exec HR_Salary_CreateSalaryTemp", null);


            return iaff;

        }

        /// <summary>
        /// 更新考勤
        /// </summary>
        /// <param name="workCheckName">名称</param>
        /// <param name="color">颜色</param>
        /// <param name="summary">备注</param>
        /// <param name="id">ID</param>
        /// <returns></returns>
        public int update(string workCheckName, string color, string summary, string TypeID, string Mark, string units, string id)
        {
            Parameters.addParameter("@workCheckName", workCheckName);
            // Unlike add, the update always sends both Mark and color, so either field is
            // overwritten with whatever the caller passed.
            Parameters.addParameter("@TypeID", (TypeID != null && TypeID.Equals("2")) ? "2" : "1");
            Parameters.addParameter("@Mark", Mark);
            Parameters.addParameter("@color", color);
            if (units != null && !units.Equals(""))
                Parameters.addParameter("@Units", units);
            if (summary != null)
                Parameters.addParameter("@summary", summary);
            Parameters.addConditions("AND", "ID=" + id);
            int aff = submit(BusinessBase.OperatorType.Update);
            DataSource.Execute("exec HR_Salary_CreateSalaryTemp", null);

            return aff;
        }
        #endregion
        /// <summary>
        /// 删除考勤种类
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns></returns>
        public int delete(string Id)
        {
            // Unlike Del, this path deletes one ID through submit and does not run
            // HR_Salary_CreateSalaryTemp afterwards.
            Parameters.addConditions("AND", "ID=" + Id);
            return submit(BusinessBase.OperatorType.Delete);
        }


        #region 修改
        /// <summary>
        /// 新增考勤种类
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Add(Hashtable ht)
        {
            string sql = String.Empty;

            // The next WorkCheckID is computed inside the batch as the current maximum plus one,
            // which is 1 for an empty table.
            sql += @"Declare @WorkCheckID bigint 
Select @WorkCheckID=Max(WorkCheckID) From HR_WorkCheckType 
Select @WorkCheckID=IsNull(@WorkCheckID,0)+1 
";
            // Adds to the caller's hashtable, so a table that already has a WorkCheckID key throws
            // here. The value is the batch variable's name, not a number.
            ht.Add("WorkCheckID", "@WorkCheckID");
            sql += PublicFunction.GetInsertSql1(ht, "HR_WorkCheckType");

            string WorkCheckName = ht["WorkCheckName"] != null ? ht["WorkCheckName"].ToString() : "";
            if (WorkCheckName != "")
            {
                // The name is escaped two ways: quotes are doubled for the sysColumns literal, and
                // ] is doubled for the bracketed column name. Example: A]B' gives A]B'' for the
                // check and [A]]B'] for ALTER TABLE.
                string NameText = WorkCheckName.Replace("'", "''");
                string ColumnName = "[" + WorkCheckName.Replace("]", "]]") + "]";
                // Each total table gets a Money column named after the type, default 0, only when
                // no column of that name exists yet. These checks keep an existing column name
                // from making the ALTER fail.
                sql += @"
 if not exists(select 1 from sysobjects a left join sysColumns b on a.id=b.id WHERE a.name='HR_SalaryTotalTemp' and b.name='" + NameText + @"') 
";
                sql += @"Begin alter table HR_SalaryTotalTemp add " + ColumnName + @" Money default(0) END 
";
                sql += @"if not exists(select 1 from sysobjects a left join sysColumns b on a.id=b.id WHERE a.name='HR_SalaryTotalTempForSY' and b.name='" + NameText + @"') 
";
                sql += @"Begin alter table HR_SalaryTotalTempForSY add " + ColumnName + @" Money default(0) END 
";
            }
            sql += @" 
 exec HR_Salary_CreateSalaryTemp 
";
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Execute(sql.ToString(), null);
            return rc;

        }

        /// <summary>
        /// 更新考勤
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Edit(Hashtable ht, long ID)
        {
            ReturnCode rc = new ReturnCode();
            // Unlike Add, no salary total table columns are added here when the name changes.
            string sql = PublicFunction.GetUpdateSql(ht, "HR_WorkCheckType", ID);
            sql += @" 
 exec HR_Salary_CreateSalaryTemp 
";
            DataTable dt = new DataTable();
            // Runs through Query rather than Execute; the ReturnCode from Query is returned and
            // the table is discarded.
            rc = DataSource.Query(sql.ToString(), null, dt);
            return rc;
        }

        /// <summary>
        /// 验证考勤名称
        /// </summary>
        /// <param name="id"></param>
        /// <param name="workCheckName"></param>
        /// <returns></returns>
        public ReturnCode VaildCheckSetName(long id, string workCheckName, string mark)
        {
            // Code stays 100 unless the batch returns a non-empty message. A name counts as taken
            // when another type (ID differs from id) has it, or when a salary item in HR_SalarySet
            // has that name. In that case Code becomes -1 and Summary carries the message.
            ReturnCode rc = new ReturnCode() { Code = 100 };
            string sql =
                @"DECLARE @error VARCHAR(100)=''
                IF EXISTS (SELECT 1 FROM HR_WorkCheckType WHERE WorkCheckName=@WorkCheckName AND ID<>@ID)
	                SET @error='考勤种类名称【'+@WorkCheckName+'】已经存在！'
                ELSE IF	EXISTS (SELECT 1 FROM HR_SalarySet WHERE SalaryName=@WorkCheckName)
	                SET @error='考勤种类名称【'+@WorkCheckName+'】同名工资项已经存在！'
                SELECT @error ";

            ParameterList PL = new ParameterList();
            PL.addParameter("@WorkCheckName", SqlDbType.VarChar, 100, workCheckName);
            PL.addParameter("@Mark", SqlDbType.VarChar, 10, mark);
            PL.addParameter("@ID", SqlDbType.BigInt, 8, id);

            DataTable dt = new DataTable();
            DataSource.Query(sql, PL, dt);
            if (dt.Rows.Count == 1)
            {
                string error = dt.Rows[0][0].ToString();
                if (error.Length > 0)
                {
                    rc.Code = -1;
                    rc.Summary = error;
                }
            }
            return rc;
        }

        /// <summary>
        /// 验证出勤标记
        /// </summary>
        /// <param name="id"></param>
        /// <param name="mark"></param>
        /// <returns></returns>
        public bool CheckMark(long id, string mark)
        {
            // True when another type already uses the mark; the @Mark <> '' term means an empty
            // mark never counts as a clash.
            string sql = @" SELECT 1 FROM HR_WorkCheckType WHERE Mark=@Mark AND ID<>@ID AND @Mark <> '' ";
            ParameterList PL = new ParameterList();
            PL.addParameter("@Mark", SqlDbType.VarChar, 10, mark);
            PL.addParameter("@ID", SqlDbType.BigInt, 8, id);
            DataTable dt = new DataTable();
            DataSource.Query(sql, PL, dt);
            if (dt.Rows.Count > 0) //若出勤标记中存在则返回true
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 验证考勤种类ID是否全部存在
        /// </summary>
        /// <param name="LeaveTypeIDList">被验证的ID列表,逗号分隔</param>
        /// <returns>不存在的ID串</returns>
        public string CheckLeaveTypeIDList(string LeaveTypeIDList)
        {
            // The right join keeps every split ID, and the where clause keeps only those with no
            // matching type. Example: 1,2,9 with only 1 and 2 stored returns 9; when all exist the
            // result is an empty string.
            string ssql = @"SELECT FF.F1 FROM (SELECT ID FROM HR_WorkCheckType(nolock) WHERE id IN (SELECT F1 FROM [dbo].[f_splitstrl](@IDList,','))) AS DD
Right JOIN [dbo].[f_splitstrl](@IDList,',') FF ON DD.id = FF.F1
WHERE DD.id IS NULL";
            ParameterList PL = new ParameterList();
            PL.addParameter("@IDList", SqlDbType.VarChar, 8000, LeaveTypeIDList);
            DataTable getDT = new DataTable();
            DataSource.Query(ssql, PL, getDT);
            string nosucc = string.Empty;
            foreach (DataRow dr in getDT.Rows)
            {
                nosucc = nosucc + dr[0].ToString() + ",";
            }
            // Trims the trailing comma.
            nosucc = nosucc.Length > 0 ? nosucc.Substring(0, nosucc.Length - 1) : string.Empty;
            return nosucc;
        }
        #endregion
    }
}
