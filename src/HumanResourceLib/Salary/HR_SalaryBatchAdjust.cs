/*
 * Reads, saves and deletes rows of BPM_薪酬批量调整_明细表, a detail table in another database whose name
 * is looked up in System_ParamValue at run time. Query and Delete build the statement as a string
 * inside T-SQL and run it with exec, which is why their filter values need two levels of quote
 * escaping. Set instead passes every hashtable entry, plus the session's user ID, to the stored
 * procedure HR_SalaryBatchAdjust_Set.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    public class SalaryBatchAdjust : COSystemLib.BusinessBase
    {
        public SalaryBatchAdjust()
            : base("BPM_薪酬批量调整_明细表")
        {

        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="TaskID"></param>
        /// <param name="GUID"></param>
        /// <returns></returns>
        public System.Data.DataTable Query(string TaskID, string GUID)
        {
            System.Data.DataTable DT = new System.Data.DataTable();
            // The outer SQL reads the database name and then builds the real SELECT in @Sql.
            // Everything appended below stays inside that string literal until the closing quote
            // and exec(@Sql) are added.
            string Sql = @"Declare @BPMDB	varchar(200) Declare @Sql	varchar(max) Select @BPMDB=ParamValue From System_ParamValue WITH(NOLOCK) where ParamTypeID='100801' and ParamValueID=2 " +
            " SELECT @Sql='SELECT A.* FROM '+@BPMDB+'..BPM_薪酬批量调整_明细表 A WHERE 1=1 ";

            if (TaskID != "")
            {
                // Each quote becomes four because the value sits in a literal inside a literal.
                // For example, a'b becomes a''''b in C#, a''b in @Sql, and a'b when exec runs. A
                // null TaskID passes the != "" test and filters on an empty TaskID.
                Sql += " AND TaskID=''" + (TaskID ?? string.Empty).Replace("'", "''''") + "'' ";
            }
            if (GUID != "")
            {
                Sql += " AND GUID=''" + (GUID ?? string.Empty).Replace("'", "''''") + "'' ";
            }
            Sql += "' exec(@Sql)";
            COSystemLib.DataSource.Query(Sql, null, DT);
            return DT;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="ht"></param>
        public COSystemLib.Base.ReturnCode Set(System.Collections.Hashtable ht)
        {
            ParameterList p1 = new ParameterList();
            IDictionaryEnumerator ide1 = ht.GetEnumerator();
            while (ide1.MoveNext())
            {
                // Each hashtable key becomes the parameter name, and each value is sent as
                // VarChar(99000) text; a null value would throw on ToString.
                p1.addParameter(ide1.Key.ToString(), System.Data.SqlDbType.VarChar, 99000, ide1.Value.ToString());
            }
            // Requires Session["UserID"] to be set; otherwise ToString throws.
            p1.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, System.Web.HttpContext.Current.Session["UserID"].ToString());

            DataTable Dt = new DataTable();
            COSystemLib.Base.ReturnCode RC = COSystemLib.DataSource.RunProc("HR_SalaryBatchAdjust_Set", p1, Dt);

            // When the procedure returns a row, its Code and Summary replace those from RunProc.
            if (Dt.Rows.Count > 0)
            {
                RC.Code = PublicFuction.CNullToInt(Dt.Rows[0]["Code"]);
                RC.Summary = Dt.Rows[0]["Summary"].ToString();
            }
            return RC;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="TaskID"></param>
        /// <param name="GUID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Delete(string TaskID, string GUID)
        {
            string Sql = @"Declare @BPMDB	varchar(200)  Declare @sql	varchar(max)  Select @BPMDB=ParamValue From System_ParamValue WITH(NOLOCK) where ParamTypeID='100801' and ParamValueID=2  SELECT @sql = 'DELETE FROM '+@BPMDB+'..BPM_薪酬批量调整_明细表 Where 1=1 ";
            // TaskID takes priority: GUID is used as the filter only when TaskID is empty.
            if (TaskID != "")
            {
                Sql += " AND TaskID=''" + (TaskID ?? string.Empty).Replace("'", "''''") + "''' ";

            }
            else if (GUID != "")
            {
                Sql += " AND GUID=''" + (GUID ?? string.Empty).Replace("'", "''''") + "''' ";
            }
            Sql += "exec(@sql)";

            COSystemLib.Base.ReturnCode RC = COSystemLib.DataSource.Execute(Sql, null);
            return RC;
        }
    }
}
