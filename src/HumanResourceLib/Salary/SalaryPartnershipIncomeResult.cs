/*
 * Reads, validates, writes and deletes partnership income rows in HR_SalaryPartnershipIncome, each
 * tied to an income set in HR_SalaryPartnershipIncomeSet and grouped by TaskID and GUID. The
 * queries come in plain and paged pairs: the plain ones pass TaskID and GUID as SQL parameters,
 * while the paged ones inline them through SqlText into the text filter that Query_Page takes.
 * Save checks one row against System_Users and the income sets, swaps the set name for its ID and
 * inserts the row. SaveTemp inserts into the temp table with no checks, and SaveAll hands TaskID
 * and GUID, together with the current user, to a stored procedure.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using COSystemLib;
using COSystemLib.Base;


namespace HumanResourceLib.Salary
{
    /// <summary>
    /// SalaryPartnershipIncomeResult 的摘要说明
    /// </summary>
    public class SalaryPartnershipIncomeResult : BusinessBase
    {
        public SalaryPartnershipIncomeResult()
            : base("HR_SalaryPartnershipIncome")
        {
        }

        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal, e.g. a'b
            // becomes a''b; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        public DataTable Query(string TaskID, string GUID)
        { 
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            string sql = @"select A.*,B.IncomeSetName from HR_SalaryPartnershipIncome A WITH(NOLOCK) 
 Left join HR_SalaryPartnershipIncomeSet B WITH(NOLOCK) ON A.IncomeSetID=B.ID 
 Where 1=1 
";

            // An empty string skips the filter, so "" for both returns every row; null is not
            // equal to "", so it adds the filter with an empty value.
            if (TaskID != "")
            {
                sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", System.Data.SqlDbType.VarChar, 0, TaskID ?? "");
            }

            if (GUID != "")
            {
                sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", System.Data.SqlDbType.VarChar, 0, GUID ?? "");
            }

            sql += " Order by A.ID,B.OrderID ";

            DataSource.Query(sql, pl, dt);
            return dt;
        }

        /// <summary>
        /// PageSize and PageIndex go straight to Query_Page; the record count is passed in as 0,
        /// and as a plain int argument its value is not read back here.
        /// </summary>
        public DataTable Query(string TaskID, string GUID, int PageSize, int PageIndex)
        {
            string FldName = " A.*,B.IncomeSetName ";
            string TableName = @" HR_SalaryPartnershipIncome A WITH(NOLOCK) 
 Left join HR_SalaryPartnershipIncomeSet B WITH(NOLOCK) ON A.IncomeSetID=B.ID ";
            string Fldsort = " A.ID,B.OrderID ";
            string strWhere = "";

            if (TaskID != "")
            {
                // The value is inlined as a quoted literal, so it goes through SqlText first.
                strWhere += " AND A.TaskID='" + SqlText(TaskID) + "' ";
            }

            if (GUID != "")
            {
                strWhere += " AND A.GUID='" + SqlText(GUID) + "' ";
            }

            int recordCount = 0;
            DataTable dt = new DataTable();

            DataSource.Query_Page(TableName, FldName, Fldsort, strWhere, PageSize, PageIndex, recordCount, out dt);
            return dt;
        }

        public DataTable QueryIncome(string Condition)
        {
            DataTable dt = new DataTable();

            // The inner joins keep only income rows whose TaskID has a BPM_SalaryPartnershipIncome
            // row and a BPMInstTasks task in Running or Approved state, read from the database
            // named by BPMDBSetting.DBName; D.CreateAt adds that task's creation time.
            string strSql = @"select A.*,B.IncomeSetName,D.CreateAt 
 from HR_SalaryPartnershipIncome A WITH(NOLOCK) 
 Left join HR_SalaryPartnershipIncomeSet B WITH(NOLOCK) ON A.IncomeSetID=B.ID 
 Inner join BPM_SalaryPartnershipIncome C WITH(NOLOCK) ON A.TaskID = C.TaskID 
 Inner join " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + @"..BPMInstTasks D WITH(NOLOCK) ON C.TaskID = D.TaskID AND D.State in('Running','Approved') 
 Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID 
 Where 1=1  
";
            // Condition is appended raw after "Where 1=1", so it must start with AND and may use
            // aliases A, B, C, D and U; a null Condition also adds nothing, since concatenating
            // null appends nothing.
            if (Condition != "")
            {
                strSql += Condition;
            }

            strSql += @" Order by A.ID  
";
            DataSource.Query(strSql, null, dt);

            return dt;
        }

        public DataTable QueryIncome(string Condition, int PageSize, int PageIndex)
        {
            string FieldNames = " A.*,B.IncomeSetName,D.CreateAt ";
            string TableName = @" HR_SalaryPartnershipIncome A WITH(NOLOCK) 
 Left join HR_SalaryPartnershipIncomeSet B WITH(NOLOCK) ON A.IncomeSetID=B.ID 
 Inner join BPM_SalaryPartnershipIncome C WITH(NOLOCK) ON A.TaskID = C.TaskID 
 Inner join " + COSystemLib.BPMWorkFlow.BPMDBSetting.DBName + @"..BPMInstTasks D WITH(NOLOCK) ON C.TaskID = D.TaskID AND D.State in('Running','Approved') 
 Left join System_Users U WITH(NOLOCK) ON A.UserID=U.UserID ";

            string strOrderBy = @" A.ID ";
            int RecordCount = 0;

            DataTable dt = new DataTable();

            // Condition serves as the whole filter text, in the same AND-prefixed form that the
            // paged Query builds.
            DataSource.Query_Page(TableName, FieldNames, strOrderBy, Condition, PageSize, PageIndex, RecordCount, out dt);

            return dt;
        }

        /// <summary>
        /// Expects ht to hold UserName, PostTitle and IncomeSetName; a missing key makes ToString
        /// throw on null. Each failed check returns Code -100 with a summary before anything is
        /// written.
        /// </summary>
        public ReturnCode Save(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            if (ht["UserName"].ToString() == "")
            {
                rc.Code = -100;
                rc.Summary = "未填写姓名";
                return rc;
            }

            if (ht["PostTitle"].ToString() == "")
            {
                rc.Code = -100;
                rc.Summary = "未填写证件号码";
                return rc;
            }

            if (ht["IncomeSetName"].ToString() == "")
            {
                rc.Code = -100;
                rc.Summary = "未填写收益项目";
                return rc;
            }

            //查找人员是否存在
            DataTable dt1 = new DataTable();
            // PostTitle is looked up alone first, then together with UserName, so the summary can
            // tell an unknown number apart from a name that does not match it.
            string strWhere1 = " AND A.PostTitle= '" + SqlText(ht["PostTitle"].ToString()) + "'";
            dt1 = new COSystemLib.Ado.SystemUsers().Query(strWhere1);
            if (dt1.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "证件号码不存在";
                return rc;
            }

            DataTable dt2 = new DataTable();
            strWhere1 = " AND A.PostTitle='" + SqlText(ht["PostTitle"].ToString()) + "' AND A.UserName='" + SqlText(ht["UserName"].ToString()) + "'";
            dt2 = new COSystemLib.Ado.SystemUsers().Query(strWhere1);
            if (dt2.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "证件号码和姓名不匹配";
                return rc;
            }

            DataTable dt3 = new DataTable();
            strWhere1 = " AND A.IncomeSetName='" + SqlText(ht["IncomeSetName"].ToString()) + "'";
            dt3 = new SalaryPartnershipIncomeSet().Query(strWhere1);
            if (dt3.Rows.Count == 0)
            {
                rc.Code = -100;
                rc.Summary = "收益项目不存在";
                return rc;
            }
            else
            {
                // Only the first matching set is checked; an IsDel of 1 is the stopped state that
                // SalaryPartnershipIncomeSet.Stop writes.
                if (dt3.Rows[0]["IsDel"].ToString() == "1")
                {
                    rc.Code = -100;
                    rc.Summary = "收益项目已停用";
                    return rc;
                }
            }

            string IdentityCode = dt3.Rows[0]["ID"].ToString();

            // Hashtable.Add throws if the key is already present, so ht must not arrive with
            // IncomeSetID, UserID, CreateUserID or CreateDate; IncomeSetName is removed so that
            // only the ID reaches the insert built from ht.
            ht.Add("IncomeSetID", IdentityCode);
            ht.Remove("IncomeSetName");

            // UserID comes from the row matched on both PostTitle and UserName.
            string UserID = dt2.Rows[0]["UserID"].ToString();

            ht.Add("UserID", UserID);

            ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("CreateDate", DateTime.Now.ToString());

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryPartnershipIncome"));
            rc = DataSource.Execute(sb.ToString(), null);

            // Only a Code of 100 gets the success summary; any other result from Execute is
            // returned as it came.
            if (rc.Code == 100) rc.Summary = "保存成功！";

            return rc;
        }

        public DataTable SaveAll(string TaskID, string GUID)
        {
            ParameterList pl = new ParameterList();
            pl.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            pl.addParameter("@TaskID", System.Data.SqlDbType.VarChar, 0, TaskID);
            pl.addParameter("@GUID", System.Data.SqlDbType.VarChar, 0, GUID);

            DataTable dt = new DataTable();
            // The procedure receives the current user's ID along with TaskID and GUID, and
            // whatever it selects is returned as the table.
            DataSource.RunProc("HR_SalaryPartnershipIncomeResult_Save", pl, dt);

            return dt;
        }

        public ReturnCode SaveTemp(Hashtable ht)
        {
            ReturnCode rc = new ReturnCode();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // No validation here: ht goes to GetInsertSql for the temp table exactly as the caller
            // built it.
            sb.Append(PublicFunction.GetInsertSql(ht, "HR_SalaryPartnershipIncomeTemp"));
            rc = DataSource.Execute(sb.ToString(), null);

            if (rc.Code == 100) rc.Summary = "保存成功！";

            return rc;
        }

        public ReturnCode Delete(string TaskID, string GUID)
        {
            string strSql = @"Delete from HR_SalaryPartnershipIncome Where 1=1";
            ParameterList pl = new ParameterList();

            // TaskID takes precedence: when it is non-empty, GUID is ignored; when both are empty,
            // "AND 1=0" makes the delete match no rows instead of emptying the table.
            if (TaskID != "")
            {
                strSql += " AND TaskID=@TaskID ";
                pl.addParameter("@TaskID", System.Data.SqlDbType.VarChar, 0, TaskID ?? "");
            }
            else if (GUID != "")
            {
                strSql += " AND GUID=@GUID ";
                pl.addParameter("@GUID", System.Data.SqlDbType.VarChar, 0, GUID ?? "");
            }
            else
            {
                strSql += " AND 1=0 ";
            }

            ReturnCode rc = DataSource.Execute(strSql, pl);
            return rc;
        }

        public DataTable QueryTotal(string TaskID, string GUID)
        {
            DataTable dt = new DataTable();
            ParameterList pl = new ParameterList();
            // Sums Money per TaskID and GUID pair, e.g. three rows of 100, 200 and 50 under one
            // pair give one row with Money 350.
            string sql = @"select A.TaskID,A.GUID,SUM(A.Money) Money from HR_SalaryPartnershipIncome A WITH(NOLOCK) 
 Where 1=1 
";

            if (TaskID != "")
            {
                sql += " AND A.TaskID=@TaskID ";
                pl.addParameter("@TaskID", System.Data.SqlDbType.VarChar, 0, TaskID ?? "");
            }

            if (GUID != "" )
            {
                sql += " AND A.GUID=@GUID ";
                pl.addParameter("@GUID", System.Data.SqlDbType.VarChar, 0, GUID ?? "");
            }

            sql += " Group by A.GUID,A.TaskID ";

            DataSource.Query(sql, pl, dt);
            return dt;
        }
    }
}
