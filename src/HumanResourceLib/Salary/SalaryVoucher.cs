/*
 * Reads and maintains the vouchers in BCRM_Salary_Voucher_JD and their detail rows in
 * BCRM_Salary_VoucherDetail_JD. Vouchers are generated from company-account IDs by a stored
 * procedure. Lists and the statistics view also come from stored procedures, which receive the
 * current user. The string-based Query and QueryDetail append a caller-supplied SQL fragment after
 * "WHERE 1=1", so the fragment must start with AND. Detele calls Query to fetch the vouchers it is
 * about to remove, writes one operation-log entry for each, and only then deletes the details and
 * the headers.
 */
using System.Data;
using System.Collections;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 金蝶工资凭证表
    /// </summary>
    public class SalaryVoucher : COSystemLib.BusinessBase
    {
        public SalaryVoucher()
            : base("BCRM_Salary_Voucher_JD")
        { }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Query(System.Collections.Hashtable ht)
        {
            ParameterList para = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_SalaryVoucher_Query", para, dt);
            return dt;
        }

        /// <summary>
        /// 查询工资统计
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable SalaryQuery(System.Collections.Hashtable ht)
        {
            ParameterList para = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_SalaryVoucher_SalaryQuery", para, dt);
            return dt;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // StatusName shows '未读取' (not read) when Status is 0 or null, and '已读取' (read)
            // otherwise. Month and pay count come from the linked company account, the department
            // name from System_Department, and the creator's name from System_Users.
            string sql = @"SELECT A.*,CASE WHEN ISNULL(A.[Status],0)=0 THEN '未读取' ELSE '已读取' END AS StatusName,
	                        B.SalaryMonth,B.PayCounts,C.DepartmentName,C.AncestorName,
	                        D.UserName AS CreateUserName
                        FROM BCRM_Salary_Voucher_JD A WITH(NOLOCK)
                        LEFT JOIN dbo.HR_CompanyAccount B WITH(NOLOCK) ON A.CAID=B.ID
                        LEFT JOIN dbo.System_Department C WITH(NOLOCK) ON A.DepartmentID=C.DepartmentID
                        LEFT JOIN dbo.System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID
                        WHERE 1=1 ";
            // An empty Condition returns every voucher. A non-empty one such as " AND A.CAID=5" is
            // appended as it stands.
            if (Condition != "")
            {
                sql = sql + Condition;
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Detele(string ID)
        {
            COSystemLib.Base.ReturnCode returnCode = new ReturnCode();
            // The formatted ID list is reused both in the lookup and in the two DELETE statements,
            // so all three operate on the same set of IDs.
            ID = PublicFuction.FormatIN(ID);
            // The rows are read before deleting because the log text needs their CAID, department
            // ID and department name, which are gone after the delete.
            DataTable dt = Query(" AND A.ID IN(" + ID + ")");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string logStr = "";
                    // One log line is written per voucher row found. IDs with no matching row
                    // produce no log entry but still appear in the delete.
                    logStr = "删除金蝶工资凭证,ID:" + dt.Rows[i]["ID"].ToString() + ",CAID:" + dt.Rows[i]["CAID"].ToString() + ",部门ID:" + dt.Rows[i]["DepartmentID"].ToString() + ",部门名称:" + dt.Rows[i]["DepartmentName"].ToString();
                    COSystemLib.Ado.SystemOperationLog system = new COSystemLib.Ado.SystemOperationLog();
                    system.add(logStr);
                }
            }
            // Detail rows are removed before their vouchers, in a single batch.
            string sql = @" Delete FROM BCRM_Salary_VoucherDetail_JD WHERE SalaryVoucherID IN(" + ID + ") Delete FROM BCRM_Salary_Voucher_JD WHERE ID IN(" + ID + ")";
            returnCode = COSystemLib.DataSource.Execute(sql, null);
            return returnCode;
        }

        /// <summary>
        /// 增加
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode Add(string CAIDS)
        {
            ParameterList para = new ParameterList();
            // CAIDS is passed to HR_SalaryVoucher_Add as it stands, together with the current
            // user, and the procedure's return code is returned unchanged.
            para.addParameter("@CAIDS", SqlDbType.VarChar, 0, CAIDS);
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ReturnCode returnCode = new ReturnCode();
            returnCode = COSystemLib.DataSource.RunProc("HR_SalaryVoucher_Add", para);
            return returnCode;
        }

        /// <summary>
        /// 查询明细
        /// </summary>
        /// <returns></returns>
        public DataTable QueryDetail(string Condition)
        {
            string sql = @"SELECT A.*,B.PayMonth,C.AccountName
                        FROM BCRM_Salary_VoucherDetail_JD A WITH(NOLOCK)
                        LEFT JOIN dbo.BCRM_Salary_Voucher_JD B WITH(NOLOCK) ON A.SalaryVoucherID=B.ID
                        LEFT JOIN dbo.HR_SalaryAccountSet C WITH(NOLOCK) ON A.AccountID=C.ID
                        WHERE 1=1 ";
            if (Condition != "")
            {
                sql += Condition;
            }
            // Detail rows come back in ascending A.ID order, after any appended Condition.
            sql += " ORDER BY A.ID";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 查询明细
        /// </summary>
        /// <returns></returns>
        public DataTable QueryDetail(string Condition, int PageSize, int PageIndex)
        {
            string COLUMS = @" A.*,B.PayMonth,C.AccountName ";
            string TABLE = @"  BCRM_Salary_VoucherDetail_JD A WITH(NOLOCK) 
 LEFT JOIN dbo.BCRM_Salary_Voucher_JD B WITH(NOLOCK) ON A.SalaryVoucherID=B.ID 
 LEFT JOIN dbo.HR_SalaryAccountSet C WITH(NOLOCK) ON A.AccountID=C.ID 
";
            string Order = " A.ID ";
            int RecordCount = 0;
            DataTable Details = new DataTable();
            // This is the paged form of QueryDetail above. It uses the same joins and the same
            // A.ID ordering, but splits the table, column list, order and condition into separate
            // pieces for Query_Page.
            COSystemLib.DataSource.Query_Page(TABLE, COLUMS, Order, Condition, PageSize, PageIndex, RecordCount, out Details);
            return Details;
        }

    }
}
