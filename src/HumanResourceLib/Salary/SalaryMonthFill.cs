/*
 * Reads monthly salary fill-in records from BPM_薪酬月度填报表, joined to their workflow task, submitter
 * and department, either all at once or one page at a time. Both reads take the workflow database
 * name from BPMDBSetting.DBName and concatenate it into ordinary SQL, so no quote doubling is
 * involved.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;
using COSystemLib.BPMWorkFlow;

namespace HumanResourceLib.Salary
{
    public class SalaryMonthFill : BusinessBase
    {
        public SalaryMonthFill() : base("BPM_薪酬月度填报表")
        {
        }
         //查询一个数据表
        public DataTable Query(string Condition)
        {
            DataTable dt = new DataTable();


            // The inner join drops tasks that are neither Running nor Approved. Running shows as
            // 审批中 and the remaining Approved tasks as 已完成. Condition is appended after WHERE 1=1,
            // so it should begin with AND.
            string Sql = " SELECT A.*,C.UserName,D.DepartmentName,D.AncestorName,B.Description,B.CreateAt,B.FinishAt, "
                        + " CASE WHEN B.State ='Running' THEN '审批中' ELSE '已完成' END StateName "
                        + " FROM BPM_薪酬月度填报表 A WITH(NOLOCK) "
                        + " INNER JOIN "+BPMDBSetting.DBName+"..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN('Running','Approved') "
                        + " LEFT JOIN System_Users C WITH(NOLOCK) ON A.报审人Account=C.Account "
                        + " LEFT JOIN System_Department D WITH(NOLOCK) ON A.报审部门ID=D.DepartmentID "
                        + " WHERE 1=1 ";
            if (Condition != "")
            {
                Sql = Sql + Condition;
            }
            // Newest pay month first, then newest task within a month.
            Sql += " Order By A.发放年月 desc,B.CreateAt desc ";
            DataSource.Query(Sql, null, dt);

            return dt;

        }
         //分页查询
        public DataTable Query(string Condition, Int32 PageSize, Int32 PageIndex)
        {
            // Same columns and joins as Query(Condition), split into the field, from and order
            // pieces that Query_Page takes. Condition is passed to Query_Page as the filter.
            string strField = " A.*,C.UserName,D.DepartmentName,D.AncestorName,B.Description,B.CreateAt,B.FinishAt, "
                   + " CASE WHEN B.State ='Running' THEN '审批中' ELSE '已完成' END StateName " ;
            string strFrom = " BPM_薪酬月度填报表 A WITH(NOLOCK) "
                   + " INNER JOIN " + BPMDBSetting.DBName + "..BPMInstTasks B WITH(NOLOCK) ON A.TaskID=B.TaskID AND B.State IN('Running','Approved') "
                   + " LEFT JOIN System_Users C WITH(NOLOCK) ON A.报审人Account=C.Account "
                   + " LEFT JOIN System_Department D WITH(NOLOCK) ON A.报审部门ID=D.DepartmentID " ;
            string strOrder = " A.发放年月 desc,B.CreateAt ";
            Int32 orderType = 1;
            DataTable dt = new DataTable();
            DataSource.Query_Page(strFrom, strField, strOrder, Condition, PageSize, PageIndex, orderType, out dt);
            return dt;
        }

    }
}
