/*
 * Reads and updates work-class audit records: the audit headers in hr_WorkClassAudit, their
 * department rows in HR_WorkClassAuditList, the audit users, and the check departments in
 * HR_WorkCheckDepartment. Most query methods build SQL text, append the caller's Condition after
 * "where 1=1" (so it is expected to start with "And"), limit rows through the current user's
 * department rights and fill a new DataTable with DataSource.Query. The paged overloads hand the
 * same select list and joins to DataSource.Query_Page instead. Audit and query(Hashtable) pass
 * caller key/value pairs straight to stored procedures. The class keeps no state, so each call
 * stands alone.
 */
using System;
using System.Data;
using System.Data.SqlClient;//用于sql server，操作ole db数据库时，加载System.Data.OleDb
using System.Web;
using System.Collections;
using COSystemLib;
using Ado = COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.WorkClass
{
    public class WorkClassAudit : BusinessBase
    {
        public WorkClassAudit()
            : base("WorkClassAudit")
        { }

        /// <summary>
        /// Every Hashtable entry becomes a VarChar parameter of size 99000 named by its key, so the
        /// keys must be the procedure's parameter names. Values must be non-null, because ToString
        /// on a null value throws. The acting user is read from the HTTP session here rather than
        /// from Ado.SystemUsers, so this method needs a live request whose session holds UserID.
        /// </summary>
        public ReturnCode Audit(Hashtable ht)
        {
            ParameterList plist = new ParameterList();
            System.Collections.IDictionaryEnumerator en = ht.GetEnumerator();
            while (en.MoveNext())
            {
                plist.addParameter(en.Key.ToString(), SqlDbType.VarChar, 99000, en.Value.ToString());
            }
            plist.addParameter("@UserID", SqlDbType.BigInt, 0, HttpContext.Current.Session["UserID"].ToString());

            return DataSource.RunProc("HR_WorkClass_Audit", plist);
        }

        /// <summary>
        /// Rows are returned only for audits whose AuditDepartmentID appears among the current
        /// user's System_UserDepartmentRight rows. The creator and auditor names fall back to an
        /// empty string when the user row is missing. A null Condition adds no filter. Results come
        /// newest AuditMonth first, then highest id.
        /// </summary>
        public DataTable query(string Condition)
        {
            // AuditStatus is read with null as 0. The values 0, 1, 5 and 6 map to not submitted,
            // rejected, pending review and approved, and any other value gives a NULL
            // AuditStatusName.
            string sqlstr = String.Format(@" select wca.*,
                CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
                when ISNULL(wca.AuditStatus,0)=1 then '未通过'
                when ISNULL(wca.AuditStatus,0)=5 then '待审核'
                when ISNULL(wca.AuditStatus,0)=6 then '已通过'
                END as AuditStatusName,
                ISNULL(c.userName,'') as CreateUserName,              
                ISNULL(u.userName,'') as AuditUserName
                From hr_WorkClassAudit wca WITH(NOLOCK)
                left join system_users C  WITH(NOLOCK) on wca.CreateUserID=C.userid 
                Inner Join System_UserDepartmentRight DR  WITH(NOLOCK) ON DR.UserID={0} And DR.DepartmentID=wca.AuditDepartmentID
                left join system_users u WITH(NOLOCK) on wca.auditUserID=u.userid 
              where 1=1 ", Ado.SystemUsers.UserID);
            if (Condition != null)
                sqlstr += Condition;
            sqlstr += @" order by wca.AuditMonth desc,wca.id desc ";

            DataTable dtbl = new DataTable();

            DataSource.Query(sqlstr, null, dtbl);

            return dtbl;
        }

        /// <summary>
        /// 审批情况
        /// </summary>
        /// <param name="Condition"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <returns></returns>
        public DataTable query(string Condition, int PageSize, int PageIndex)
        {
            string FiledsName = @"wca.*,
                CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
                when ISNULL(wca.AuditStatus,0)=1 then '未通过'
                when ISNULL(wca.AuditStatus,0)=5 then '待审核'
                when ISNULL(wca.AuditStatus,0)=6 then '已通过'
                END as AuditStatusName,
                ISNULL(c.userName,'') as CreateUserName,              
                ISNULL(u.userName,'') as AuditUserName";
            // Uses the same joins and status names as query(string), split into a table
            // expression, a field list and an order for Query_Page. Here the id tie-break has no
            // desc, so ids sort ascending within a month. Condition is passed to Query_Page as it
            // is.
            string strTableName = String.Format(@" hr_WorkClassAudit wca WITH(NOLOCK)
                left join system_users C  WITH(NOLOCK) on wca.CreateUserID=C.userid 
                Inner Join System_UserDepartmentRight DR  WITH(NOLOCK) ON DR.UserID={0} And DR.DepartmentID=wca.AuditDepartmentID
                left join system_users u WITH(NOLOCK) on wca.auditUserID=u.userid ", Ado.SystemUsers.UserID);
            string Order = " wca.AuditMonth desc,wca.id ";
            int isQryAll = 1;

            DataTable dtbl = new DataTable();
            DataSource.Query_Page(strTableName, FiledsName, Order, Condition, PageSize, PageIndex, isQryAll, out dtbl);
            return dtbl;

        }

        public DataTable QueryList(string Condition)
        {
            // Lists the department rows of audits with their department names, ordered by
            // System_Department.OrderStr. Condition is added unchecked and directly before "Order
            // By", which has no leading space. A non-empty Condition must therefore start with
            // "And" and end with whitespace, while null adds nothing. No department-right filter
            // is applied.
            string sqlStr = " select A.*,D.DepartmentName ,D.AncestorName From HR_WorkClassAuditList A WITH(NOLOCK) " +
            " \nLeft Join System_Department D WITH(NOLOCK)  ON A.DepartmentID=D.DepartmentID \n Where 1=1 \n";

            sqlStr += Condition;
            sqlStr += "Order By D.OrderStr ";
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlStr, null, dtbl);
            return dtbl;
        }

        public DataTable QueryDepartmentAudit(string Condition)
        {
            // Gives each distinct combination of department, audit status and audit month from the
            // audit lists. Because hr_WorkClassAudit is left-joined, a list row with no matching
            // header yields a null status and month. No ordering is applied.
            string sqlStr = " select Distinct A.DepartmentID,B.AuditStatus,B.AuditMonth From HR_WorkClassAuditList A WITH(NOLOCK) " +
                " \nLeft Join HR_WorkClassAudit B WITH(NOLOCK)  ON A.AuditID=B.ID \n Where 1=1 \n";

            sqlStr += Condition;
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlStr, null, dtbl);
            return dtbl;
        }



        public DataTable QueryAuditUserList(string Condition)
        {
            // Returns distinct department, user and audit rows from HR_WorkClass_AuditUser,
            // together with the audit's status and month. The join to HR_WorkClassAuditList adds
            // no columns but can repeat rows, and Distinct folds those repeats together.
            string sqlStr = " select Distinct A.DepartmentID,A.UserID,A.AuditID,C.AuditStatus,C.AuditMonth From HR_WorkClass_AuditUser A WITH(NOLOCK) Left Join HR_WorkClassAuditList B WITH(NOLOCK)  ON A.AuditID=B.AuditID and A.DepartmentID=B.DepartmentID " +
                                    "\nLeft Join HR_WorkClassAudit C WITH(NOLOCK)  ON A.AuditID=C.ID \n Where 1=1 \n";

            sqlStr += Condition;
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlStr, null, dtbl);
            return dtbl;
        }


        /// <summary>
        /// 获取使用过标准班次
        /// </summary>
        /// <param name="AuditID"></param>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <returns></returns>
        public DataTable QueryTotalClassName(Int64 AuditID, string BeginDate, string EndDate)
        {
            // Finds every class ID worked between BeginDate and EndDate, both inclusive, by users
            // whose department is listed under the given audit. It then returns the full
            // hr_workClass row for each distinct ID, and the inner join drops IDs that have no
            // class row. The dates are bound as VarChar and compared with Workdate through SQL
            // Server conversion. Unlike the other queries, every input here is a parameter.
            string strSql = @"
select A.* From (
select Distinct A1.ClassID
From HR_WorkClassAuditList T WITH(NOLOCK) 
Left Join System_Users U WITH(NOLOCK)  On T.DepartmentID=U.DepartmentID
Left join HR_UserWorkClass A1 WITH(NOLOCK)  On U.UserID=A1.UserID
where 
T.AuditID=@AuditID
And A1.Workdate>=@BeginDate
and A1.Workdate<=@EndDate
) T
Inner Join hr_workClass A WITH(NOLOCK)  On T.ClassID=A.ID";
            ParameterList plist = new ParameterList();
            plist.addParameter("@AuditID", SqlDbType.BigInt, 0, AuditID);
            plist.addParameter("@BeginDate", SqlDbType.VarChar, 0, BeginDate);
            plist.addParameter("@EndDate", SqlDbType.VarChar, 0, EndDate);

            DataTable dtbl = new DataTable();
            DataSource.Query(strSql, plist, dtbl);
            return dtbl;
        }

        public DataTable QueryDepartment(string Condition)
        {
            // Lists the check departments that the current user holds in
            // System_UserDepartmentRight, with department name, ancestry and layer, plus the name
            // of the row's UserID when one exists. Only departments with Status 1 are kept, sorted
            // by OrderStr. Condition follows "where D.Status=1", so it is expected to start with
            // "And".
            string sqlStr = " Select A.*,U.UserName," +
                "\n D.DepartmentName,D.AncestorName,D.Layer,D.AncestorID \n" +
                " From HR_WorkCheckDepartment A WITH(NOLOCK) \n" +
                " Inner Join System_Department D WITH(NOLOCK)  ON A.DepartmentID=D.DepartmentID \n" +
                " Inner Join System_UserDepartmentRight DR WITH(NOLOCK)  ON DR.UserID=" + Ado.SystemUsers.UserID + " And A.DepartmentID=DR.DepartmentID \n" +
                " Left Join System_Users U WITH(NOLOCK)  ON A.UserID=U.UserID \n" +
                " where D.Status=1 \n";
            if (Condition != null)
                sqlStr += Condition;
            sqlStr += " Order By D.OrderStr ";
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlStr, null, dtbl);
            return dtbl;
        }

        /// <summary>
        /// 查询部门（按数据管理部门）
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryDepartmentByRight(string Condition)
        {
            // Gives the same result as QueryDepartment, but the allowed departments come from
            // F_GetUserDeparetmentRight instead of System_UserDepartmentRight. That function is
            // called with a fixed code and the current user ID.
            string sqlStr = " Select A.*,U.UserName," +
                "\n D.DepartmentName,D.AncestorName,D.Layer,D.AncestorID \n" +
                " From HR_WorkCheckDepartment A WITH(NOLOCK) \n" +
                " Inner Join System_Department D WITH(NOLOCK)  ON A.DepartmentID=D.DepartmentID \n" +
                " Inner Join F_GetUserDeparetmentRight('10401215'," + Ado.SystemUsers.UserID + ") DR " +
                "ON A.DepartmentID=DR.DepartmentID \n" +
                " Left Join System_Users U WITH(NOLOCK)  ON A.UserID=U.UserID \n" +
                " where D.Status=1 \n";
            if (Condition != null)
                sqlStr += Condition;
            sqlStr += " Order By D.OrderStr ";
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlStr, null, dtbl);
            return dtbl;
        }


        public DataTable queryAprovalDepartment(string Condition)
        {
            // Returns one row per audit department row, joined to its audit header, with
            // department names and the status mapping of query(string). Rights are checked on the
            // header's AuditDepartmentID, so the inner join drops a list row whose header is
            // missing even though the header join is a left join. Results come newest AuditMonth
            // first, then highest id.
            string sqlstr = String.Format(@" select wca.ID,wca.AuditMonth,wca.AuditUserID,wca.AuditStatus,
                wca.AuditTime,wca.CreateUserID,wca.CreateTime,D.DepartmentID,wca.TaskID,
                D.DepartmentName,D.AncestorName,
                CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
                when ISNULL(wca.AuditStatus,0)=1 then '未通过'
                when ISNULL(wca.AuditStatus,0)=5 then '待审核'
                when ISNULL(wca.AuditStatus,0)=6 then '已通过'
                END as AuditStatusName,
                ISNULL(c.userName,'') as CreateUserName,              
                ISNULL(u.userName,'') as AuditUserName
                FROM hr_WorkClassAuditlist A WITH(NOLOCK) 
                LEFT JOIN hr_WorkClassAudit wca WITH(NOLOCK) ON A.AuditID = wca.ID
                left join system_users C  WITH(NOLOCK) on wca.CreateUserID=C.userid 
                Inner Join System_UserDepartmentRight DR  WITH(NOLOCK) ON DR.UserID={0} And DR.DepartmentID=wca.AuditDepartmentID
                left join system_users u WITH(NOLOCK)  on wca.auditUserID=u.userid 
                left join System_Department D WITH(NOLOCK)  on A.DepartmentID=D.DepartmentID 
              where 1=1 ", Ado.SystemUsers.UserID);
            if (Condition != null)
                sqlstr += Condition;
            sqlstr += @" order by wca.AuditMonth desc,wca.id desc ";

            DataTable dtbl = new DataTable();

            DataSource.Query(sqlstr, null, dtbl);

            return dtbl;
        }

        public DataTable queryAprovalDepartment(string Condition, int PageSize, int PageIndex)
        {
            string FiledsName = @"wca.ID,wca.AuditMonth,wca.AuditUserID,wca.AuditStatus,
                wca.AuditTime,wca.CreateUserID,wca.CreateTime,D.DepartmentID,wca.TaskID,
                D.DepartmentName,D.AncestorName,
                CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
                when ISNULL(wca.AuditStatus,0)=1 then '未通过'
                when ISNULL(wca.AuditStatus,0)=5 then '待审核'
                when ISNULL(wca.AuditStatus,0)=6 then '已通过'
                END as AuditStatusName,
                ISNULL(c.userName,'') as CreateUserName,              
                ISNULL(u.userName,'') as AuditUserName";
            // Paged form of queryAprovalDepartment for Query_Page. Here ids sort ascending within
            // a month rather than descending.
            string strTableName = String.Format(@" hr_WorkClassAuditlist A WITH(NOLOCK) 
                LEFT JOIN hr_WorkClassAudit wca WITH(NOLOCK) ON A.AuditID = wca.ID
                left join system_users C  WITH(NOLOCK) on wca.CreateUserID=C.userid 
                Inner Join System_UserDepartmentRight DR  WITH(NOLOCK) ON DR.UserID={0} And DR.DepartmentID=wca.AuditDepartmentID
                left join system_users u WITH(NOLOCK)  on wca.auditUserID=u.userid 
                left join System_Department D WITH(NOLOCK)  on A.DepartmentID=D.DepartmentID ", Ado.SystemUsers.UserID);
            string Order = " wca.AuditMonth desc,wca.id ";
            int isQryAll = 1;

            DataTable dtbl = new DataTable();
            DataSource.Query_Page(strTableName, FiledsName, Order, Condition, PageSize, PageIndex, isQryAll, out dtbl);
            return dtbl;
        }

        /// <summary>
        /// 查询部门（按数据管理部门）
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable queryAprovalDepartmentByRight(string Condition)
        {
            // Works like queryAprovalDepartment, except that the allowed audit departments come
            // from F_GetUserDeparetmentRight, called with a fixed code and the current user ID.
            string sqlstr = String.Format(@" select wca.ID,wca.AuditMonth,wca.AuditUserID,wca.AuditStatus,
                wca.AuditTime,wca.CreateUserID,wca.CreateTime,D.DepartmentID,wca.TaskID,
                D.DepartmentName,D.AncestorName,
                CASE when ISNULL(wca.AuditStatus,0)=0 then '未报审'
                when ISNULL(wca.AuditStatus,0)=1 then '未通过'
                when ISNULL(wca.AuditStatus,0)=5 then '待审核'
                when ISNULL(wca.AuditStatus,0)=6 then '已通过'
                END as AuditStatusName,
                ISNULL(c.userName,'') as CreateUserName,              
                ISNULL(u.userName,'') as AuditUserName
                FROM hr_WorkClassAuditlist A WITH(NOLOCK) 
                LEFT JOIN hr_WorkClassAudit wca WITH(NOLOCK) ON A.AuditID = wca.ID
                left join system_users C  WITH(NOLOCK) on wca.CreateUserID=C.userid 
                Inner Join F_GetUserDeparetmentRight('10401215',{0}) DR ON DR.DepartmentID=wca.AuditDepartmentID
                left join system_users u WITH(NOLOCK)  on wca.auditUserID=u.userid 
                left join System_Department D WITH(NOLOCK)  on A.DepartmentID=D.DepartmentID 
              where 1=1 ", Ado.SystemUsers.UserID);
            if (Condition != null)
                sqlstr += Condition;
            sqlstr += @" order by wca.AuditMonth desc,wca.id desc ";
            DataTable dtbl = new DataTable();
            DataSource.Query(sqlstr, null, dtbl);
            return dtbl;
        }
        public DataTable query(Hashtable ht)
        {
            // PublicFunction.Hashtable2Pl turns each Hashtable entry into a parameter, and
            // @opUserID adds the current user. The rows from the procedure HR_WorkClassAudit_Query
            // fill the returned table.
            ParameterList plist = PublicFunction.Hashtable2Pl(ht);
            plist.addParameter("@opUserID", SqlDbType.BigInt, 0, Ado.SystemUsers.UserID);

            DataTable dtbl = new DataTable();
            DataSource.RunProc("HR_WorkClassAudit_Query", plist, dtbl);

            return dtbl;
        }
    }
}
