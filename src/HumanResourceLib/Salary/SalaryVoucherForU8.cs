/*
 * Handles salary vouchers for U8 in BCRM_Salary_Voucher_U8, keyed by company-account ID (CAID).
 * Creating and deleting vouchers each write a row to Sales_Charge_VoucherForU8History, with flag 1
 * for an add and 0 for a delete, along with the result code and summary. Deleting by CAID clears
 * the JD voucher details, the JD vouchers and the U8 vouchers together. Before that delete, an
 * operation-log entry is written for each U8 row found. UpdateStatus sets the Status value that
 * QueryForU8 reports as sent or not sent. The detail view comes from a stored procedure as a
 * DataSet.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// U8工资凭证表
    /// </summary>
    public class SalaryVoucherForU8 : COSystemLib.BusinessBase
    {
        public SalaryVoucherForU8()
            : base("BCRM_Salary_Voucher_U8")
        { }

        /// <summary>
        /// 查询工资统计
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable SalaryQueryForU8(System.Collections.Hashtable ht)
        {
            ParameterList para = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_SalaryVoucherForU8_SalaryQuery", para, dt);
            return dt;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable QueryForU8(System.Collections.Hashtable ht)
        {
            ParameterList para = COSystemLib.Base.PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.DataSource.RunProc("HR_SalaryVoucherForU8_Query", para, dt);
            return dt;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryForU8(string Condition)
        {
            // StatusName shows '未发送' (not sent) when Status is 0 or null, and '已发送' (sent)
            // otherwise. The query joins the company account for month and pay count and
            // System_Users for the creator's name.
            string sql = @"SELECT A.*,CASE WHEN ISNULL(A.[Status],0)=0 THEN '未发送' ELSE '已发送' END AS StatusName,
	                        B.SalaryMonth,B.PayCounts,
	                        D.UserName AS CreateUserName
                        FROM BCRM_Salary_Voucher_U8 A WITH(NOLOCK)
                        LEFT JOIN dbo.HR_CompanyAccount B WITH(NOLOCK) ON A.CAID=B.ID
                        LEFT JOIN dbo.System_Users D WITH(NOLOCK) ON A.CreateUserID=D.UserID
                        WHERE 1=1 ";
            // As in the JD voucher query, Condition is appended after WHERE 1=1 and must begin
            // with AND. An empty string returns every row.
            if (Condition != "")
            {
                sql = sql + Condition;
            }
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// 增加
        /// </summary>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode AddForU8(string CAIDS)
        {
            ParameterList para = new ParameterList();
            para.addParameter("@CAIDS", SqlDbType.VarChar, 0, CAIDS);
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            COSystemLib.Base.ReturnCode returnCode = new ReturnCode();
            returnCode = COSystemLib.DataSource.RunProc("HR_SalaryVoucherForU8_Add", para);
            // History is recorded after the procedure runs, whatever its result. Flag 1 marks an
            // add, and the returned code and summary are stored.
            AddVoucherHistory(CAIDS, 1, returnCode.Code.ToString(), returnCode.Summary);
            return returnCode;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="CAID"></param>
        /// <returns></returns>
        public COSystemLib.Base.ReturnCode DeteleForU8(string CAID)
        {
            COSystemLib.Base.ReturnCode returncode = new ReturnCode();
            CAID = PublicFuction.FormatIN(CAID);
            // The U8 rows are read by CAID before the delete, so that each one can be logged with
            // its ID and CAID.
            DataTable dt = QueryForU8(" AND A.CAID IN(" + CAID + ")");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string logStr = "";
                    logStr = "删除工资凭证,ID:" + dt.Rows[i]["ID"].ToString() + ",CAID:" + dt.Rows[i]["CAID"].ToString();
                    COSystemLib.Ado.SystemOperationLog system = new COSystemLib.Ado.SystemOperationLog();
                    system.add(logStr);
                }
            }
            // Three deletes run in one batch. The JD detail rows are removed through their JD
            // vouchers for these CAIDs, then the JD vouchers, then the U8 vouchers.
            string sql = @" Delete FROM BCRM_Salary_VoucherDetail_JD WHERE SalaryVoucherID IN(Select ID From BCRM_Salary_Voucher_JD Where CAID IN (" + CAID + ")); Delete FROM BCRM_Salary_Voucher_JD WHERE CAID IN(" + CAID + "); Delete FROM BCRM_Salary_Voucher_U8 WHERE CAID IN(" + CAID + ")";
            returncode = COSystemLib.DataSource.Execute(sql, null);
            // Flag 0 marks a delete. The formatted CAID list is what is stored as VoucherID.
            AddVoucherHistory(CAID, 0, returncode.Code.ToString(), returncode.Summary);
            return returncode;
        }

        /// <summary>
        /// 查询明细
        /// </summary>
        /// <param name="CAID"></param>
        /// <returns></returns>
        public DataSet QueryDetailForU8(string CAID)
        {
            ParameterList para = new ParameterList();
            DataSet ds = new DataSet();
            para.addParameter("@CAID", SqlDbType.NVarChar, 0, CAID);
            para.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
            // The stored procedure fills a DataSet, so any result sets it returns come back
            // together.
            COSystemLib.DataSource.RunProc("HR_SalaryVoucherForU8_Detail", para, ds);
            return ds;
        }

        /// <summary>
        /// 操作记录日志
        /// </summary>
        /// <param name="CAID"></param>
        public void AddVoucherHistory(string CAID, int flag, string ResultCode, string ResultSum)
        {
            DataTable dt = new DataTable();
            // The flag and the current user ID are written into the SQL text directly. The CAID
            // and the result text go in as parameters.
            string sql = @"insert into Sales_Charge_VoucherForU8History (VoucherID,Flag,ResultCode,ResultSum,OpUserID) 
values(@VoucherID," + flag + ",@ResultCode,@ResultSum," + COSystemLib.Ado.SystemUsers.UserID + @") 
";
            ParameterList para = new ParameterList();
            // Null arguments are stored as empty strings.
            para.addParameter("@VoucherID", SqlDbType.VarChar, 0, CAID ?? "");
            para.addParameter("@ResultCode", SqlDbType.VarChar, 0, ResultCode ?? "");
            para.addParameter("@ResultSum", SqlDbType.NVarChar, 0, ResultSum ?? "");
            // Errors while writing history are swallowed, so a history failure never changes the
            // return code that AddForU8 or DeteleForU8 hands back.
            try
            {
                COSystemLib.DataSource.Execute(sql, para);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Writes flag into Status for every U8 voucher with this CAID. A null CAID is sent as an
        /// empty string.
        /// </summary>
        public void UpdateStatus(string CAID, int flag)
        {
            string sql = @"update BCRM_Salary_Voucher_U8 set Status = '" + flag + "' where CAID = @CAID";
            ParameterList para = new ParameterList();
            para.addParameter("@CAID", SqlDbType.VarChar, 0, CAID ?? "");
            COSystemLib.DataSource.Execute(sql, para);
        }
    }
}
