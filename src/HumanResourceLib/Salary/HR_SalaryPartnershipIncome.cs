/*
 * Reads partnership bonus detail rows joined to their workflow task in the database named by
 * BPMDBSetting.DBName. Only tasks in Running or Approved state are kept, and submitter and
 * department names come from A.报审人Account and A.报审部门ID. One overload returns all matches sorted by
 * 发放年月 and TaskID, both descending. The other pages through Query_Page.
 */
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using COSystemLib.BPMWorkFlow;
using COSystemLib.Log;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 合伙人奖金明细
    /// </summary>
    public class SalaryPartnershipIncome : BusinessBase
    {
        public SalaryPartnershipIncome() : base("BPM_SalaryPartnershipIncome") { }

        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();
            // StateName shows the in-approval label for Running and the completed label otherwise.
            // Because of the join filter, "otherwise" can only mean Approved.
            string sql = @" SELECT A.*,C.UserName,D.DepartmentName,D.AncestorName,B.Description,B.CreateAt,B.FinishAt,
	CASE WHEN B.State ='Running' THEN '审批中' ELSE '已完成' END StateName
 FROM BPM_SalaryPartnershipIncome A WITH(NOLOCK) 
 INNER JOIN " + BPMDBSetting.DBName + @"..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN('Running','Approved') 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.报审人Account=C.Account 
 LEFT JOIN System_Department D WITH(NOLOCK) ON A.报审部门ID=D.DepartmentID 
 WHERE 1=1 ";
            // Condition is raw SQL appended after "WHERE 1=1" and must begin with a connective; a
            // null Condition appends nothing.
            if (Condition != "")
            {
                sql += Condition;
            }
            sql += " Order By A.发放年月 Desc,A.TaskID Desc";
            DataSource.Query(sql, null, dt);
            return dt;
        }


        /// <summary>
        /// PageSize, PageIndex and the ordering on 发放年月 and TaskID are handed to Query_Page, which
        /// also applies Condition.
        /// </summary>
        public DataTable Query(string Condition, int PageSize, int PageIndex)
        {

            string ColumnsString = @" A.*,C.UserName,D.DepartmentName,D.AncestorName,B.Description,B.CreateAt,B.FinishAt,
	CASE WHEN B.State ='Running' THEN '审批中' ELSE '已完成' END StateName
";
            string TableName = @" BPM_SalaryPartnershipIncome A WITH(NOLOCK) 
 INNER JOIN " + BPMDBSetting.DBName + @"..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN('Running','Approved') 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.报审人Account=C.Account 
 LEFT JOIN System_Department D WITH(NOLOCK) ON A.报审部门ID=D.DepartmentID 
";
            string OrderString = @" A.发放年月 Desc,A.TaskID";
            int Direction = 0;
            DataTable dt = new DataTable();
            DataSource.Query_Page(TableName, ColumnsString, OrderString, Condition, PageSize, PageIndex, Direction, out dt);
            return dt;
        }

    }
}
