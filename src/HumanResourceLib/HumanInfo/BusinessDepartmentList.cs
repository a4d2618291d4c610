/*
 * Maintains per-department, per-business values in HR_BusinessDepartmentList and reads back their
 * change log. The three save methods share one shape. Each splits the input on 'ζ' into rows and
 * parses each row into a Hashtable with PublicFunction.Str2HashTable. It reads DepartmentID,
 * BusinessID and Money, and for each row where both IDs are positive it appends an IF EXISTS
 * update-else-insert block; all blocks go to the database in a single Execute call. UserSave
 * writes Amount and logs old and new values to HR_BusinessDepartmentLog, which QueryUserWellLog
 * reads. UserSave1 writes Rated and UserSave2 writes Salary, stamping the current system user.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Web;
using COSystemLib.Base;
using Newtonsoft.Json;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 名  称：人事数据－业绩工资对应表　
    /// 描  述：定制对系统基础部门表的操作方法，如增加、修改等
    /// </summary>
    public class BusinessDepartmentList : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Passes the table name HR_BusinessDepartmentList to the BusinessBase constructor.
        /// </summary>
        public BusinessDepartmentList()
            : base("HR_BusinessDepartmentList")
        {
        }
        /// <summary>
        /// 查询业绩奖金修改日志
        /// </summary>
        /// <param name="Condition">查询指令如: and and UserWellLog.name='"+txtName.Text+"' for update;</param>
        /// <returns></returns>
        public DataTable QueryUserWellLog(string Condition)
        {
            StringBuilder Sql = new StringBuilder();
            // The business name comes from System_ParamValue rows with ParamTypeID '10400501'
            // whose ParamValue equals A.BusinessID. A log row with no such match gets a null
            // BusinessName.
            Sql.Append("Select A.*,\nC.UserName CreateUserName,D.DepartmentName,D.AncestorName,D.DepartmentID,W.ParamValueName BusinessName \n"
                + "  From HR_BusinessDepartmentLog A WITH(NOLOCK) \n" +
                "Left Join System_Department D WITH(NOLOCK) ON A.DepartmentID=D.DepartmentID \n" +
                "Left Join System_ParamValue W ON W.ParamTypeID='10400501' And A.BusinessID=W.ParamValue \n"+
                "Left Join System_Users C WITH(NOLOCK) ON A.CreateUserID=C.UserID \n Where 1=1 \n");
            // Both null and empty Condition skip the filter, whereas the BusinessDepartment
            // queries test only for null.
            if (!string.IsNullOrEmpty(Condition))
                Sql.Append(Condition);

            // Sorting by ID descending puts the newest log entries first.
            Sql.Append(" Order By A.ID Desc \n");

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }
        /// <summary>
        /// 查询业绩奖金参数
        /// </summary>
        /// <param name="Condition">查询指令如: and and UserWellLog.name='"+txtName.Text+"' for update;</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            StringBuilder Sql = new StringBuilder();
            // There is no ORDER BY, so row order is whatever the database returns.
            Sql.Append("Select A.* From HR_BusinessDepartmentList A WITH(NOLOCK) \n"+
                " Where 1=1 \n");

            if (!string.IsNullOrEmpty(Condition))
                Sql.Append(Condition);

            DataTable dtRet = new DataTable();
            COSystemLib.DataSource.Query(Sql.ToString(), null, dtRet);
            return dtRet;
        }

        /// <summary>
        /// Upserts Amount for each valid row and writes a log row before every change. It returns
        /// the Execute result, or Code -100 with the exception message.
        /// </summary>
        public ReturnCode UserSave(string SaveString)
        {
            ReturnCode result = new ReturnCode();
            StringBuilder Sql = new StringBuilder();
            // This read happens before the try, so a missing session value or HttpContext throws
            // straight to the caller instead of becoming Code -100.
            string UserID = HttpContext.Current.Session["UserID"].ToString();
            try
            {
                // A null SaveString throws inside the try and is returned as Code -100. Rows that
                // are blank after trimming are skipped.
                string[] ArrStr = SaveString.Split('ζ');
                for (int i = 0; i < ArrStr.Length; i++)
                {
                    string StrRow = ArrStr[i];
                    if (StrRow.Trim().Length > 0)
                    {
                        Hashtable ht = PublicFunction.Str2HashTable(StrRow);
                        long DepartmentID = ht["DepartmentID"] != null ? PublicFuction.CNullToInt64((ht["DepartmentID"])) : 0;
                        long BusinessID = ht["BusinessID"] != null ? PublicFuction.CNullToInt64((ht["BusinessID"])) : 0;
                        // Money is "兼" → -1, missing → 0, otherwise the CNullToInt value. For
                        // example, DepartmentID=12, BusinessID=3, Money=兼 sets Amount to -1 for
                        // the pair (12,3).
                        int Money = ht["Money"] != null ? (ht["Money"].ToString().Equals("兼") ? -1 : PublicFuction.CNullToInt(ht["Money"])) : 0;
                        
                        // Rows without two positive IDs are dropped silently and do not change the
                        // result.
                        if (BusinessID > 0 && DepartmentID > 0)
                        {
                            // In the update branch, the log insert must run before the Update: it
                            // copies the current Amount into OldMoney, and after the Update that
                            // old value would be gone. A new pair logs only NewMoney. The session
                            // UserID is used here as CreateUserID.
                            Sql.Append("IF Exists(Select 1 From HR_BusinessDepartmentList WITH(NOLOCK) Where DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + ") \n"
                            + "Begin \n"
                            + "     Insert Into HR_BusinessDepartmentLog(DepartmentID,BusinessID,OldMoney,NewMoney,CreateUserID)\n"
                            + "         Select DepartmentID,BusinessID,Amount," + Money.ToString() + "," + UserID + " From HR_BusinessDepartmentList Where "
                            + " DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + "\n"
                            + "     Update HR_BusinessDepartmentList Set [Amount]=" + Money.ToString() + " "
                            + " Where DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + " \n"
                            + "End \n"
                            + "Else \n"
                            + "Begin \n"
                            + "    Insert Into HR_BusinessDepartmentLog(DepartmentID,BusinessID,NewMoney,CreateUserID)\n"
                            + "        Select " + DepartmentID.ToString() + "," + BusinessID.ToString() + "," + Money.ToString() + "," + UserID.ToString() +"\n"
                            + "    Insert Into HR_BusinessDepartmentList(DepartmentID,BusinessID,[Amount]) \n"
                            + "         Select " + DepartmentID.ToString() + "," + BusinessID.ToString() + "," + Money.ToString() + " \n"
                            + "End \n");
                        }
                    }
                }
                if (Sql.Length > 0)
                    result = COSystemLib.DataSource.Execute(Sql.ToString(), null);
            }
            catch (Exception EE)
            {
                // Failures from parsing or from Execute end up here as Code -100 carrying the
                // exception message.
                result.Code = -100;
                result.Summary = EE.Message;
            } return result;
        }

        /// <summary>
        /// Same row handling as UserSave, but it sets Rated together with UserID from
        /// COSystemLib.Ado.SystemUsers and writes no log row.
        /// </summary>
        public ReturnCode UserSave1(string SaveString)
        {
            ReturnCode result = new ReturnCode();
            StringBuilder Sql = new StringBuilder();
            // As in UserSave, a missing session value throws here, outside the try.
            string UserID = HttpContext.Current.Session["UserID"].ToString();
            try
            {
                string[] ArrStr = SaveString.Split('ζ');
                for (int i = 0; i < ArrStr.Length; i++)
                {
                    string StrRow = ArrStr[i];
                    if (StrRow.Trim().Length > 0)
                    {
                        Hashtable ht = PublicFunction.Str2HashTable(StrRow);
                        long DepartmentID = ht["DepartmentID"] != null ? PublicFuction.CNullToInt64((ht["DepartmentID"])) : 0;
                        long BusinessID = ht["BusinessID"] != null ? PublicFuction.CNullToInt64((ht["BusinessID"])) : 0;

                        if (BusinessID > 0 && DepartmentID > 0)
                        {
                            // Money is parsed only for rows that passed the ID check. "兼" still
                            // maps to -1 and a missing value maps to 0.
                            int Money = ht["Money"] != null ? (ht["Money"].ToString().Equals("兼") ? -1 : PublicFuction.CNullToInt(ht["Money"])) : 0;

                            // One block per pair: update Rated and UserID if the pair exists,
                            // otherwise insert a new row.
                            Sql.Append("IF Exists(Select 1 From HR_BusinessDepartmentList WITH(NOLOCK) Where DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + ") \n"
                            + "Begin \n"
                            + "     Update HR_BusinessDepartmentList Set [Rated]=" + Money.ToString() + ",UserID=" + COSystemLib.Ado.SystemUsers.UserID + "  "
                            + "Where DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + " \n"
                            + "End \n"
                            + "Else \n"
                            + "Begin \n"
                            + "    Insert Into HR_BusinessDepartmentList(DepartmentID,BusinessID,[Rated],UserID) \n"
                            + "         Select " + DepartmentID.ToString() + "," + BusinessID.ToString() + "," + Money.ToString() + "," + COSystemLib.Ado.SystemUsers.UserID + " \n"
                            + "End \n");
                        }
                    }
                }
                // An input with no valid rows returns the default ReturnCode without calling the
                // database.
                if (Sql.Length > 0)
                    result = COSystemLib.DataSource.Execute(Sql.ToString(), null);
            }
            catch (Exception EE)
            {
                // Any exception becomes Code -100 with its message.
                result.Code = -100;
                result.Summary = EE.Message;
            }
            return result;
        }
        /// <summary>
        /// 保存工资
        /// </summary>
        /// <param name="SaveString"></param>
        /// <returns></returns>
        public ReturnCode UserSave2(string SaveString)
        {
            // Same flow as UserSave1, writing the Salary column instead of Rated.
            ReturnCode result = new ReturnCode();
            StringBuilder Sql = new StringBuilder();
            string UserID = HttpContext.Current.Session["UserID"].ToString();
            try
            {
                string[] ArrStr = SaveString.Split('ζ');
                for (int i = 0; i < ArrStr.Length; i++)
                {
                    string StrRow = ArrStr[i];
                    if (StrRow.Trim().Length > 0)
                    {
                        Hashtable ht = PublicFunction.Str2HashTable(StrRow);
                        long DepartmentID = ht["DepartmentID"] != null ? PublicFuction.CNullToInt64((ht["DepartmentID"])) : 0;
                        long BusinessID = ht["BusinessID"] != null ? PublicFuction.CNullToInt64((ht["BusinessID"])) : 0;

                        if (BusinessID > 0 && DepartmentID > 0)
                        {
                            // Money is a decimal here, parsed by CNullToDec. "兼" still gives -1
                            // and a missing value gives 0, and the decimal's text is placed
                            // straight into the SQL.
                            decimal Money = ht["Money"] != null ? (ht["Money"].ToString().Equals("兼") ? -1 : PublicFuction.CNullToDec(ht["Money"])) : 0;

                            // Updates Salary and UserID when the pair exists, otherwise inserts
                            // the pair with Salary.
                            Sql.Append("IF Exists(Select 1 From HR_BusinessDepartmentList WITH(NOLOCK) Where DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + ") \n"
                            + "Begin \n"
                            + "     Update HR_BusinessDepartmentList Set [Salary]=" + Money.ToString() + ",UserID=" + COSystemLib.Ado.SystemUsers.UserID + "  "
                            + "Where DepartmentID=" + DepartmentID.ToString() + " And BusinessID=" + BusinessID.ToString() + " \n"
                            + "End \n"
                            + "Else \n"
                            + "Begin \n"
                            + "    Insert Into HR_BusinessDepartmentList(DepartmentID,BusinessID,[Salary],UserID) \n"
                            + "         Select " + DepartmentID.ToString() + "," + BusinessID.ToString() + "," + Money.ToString() + "," + COSystemLib.Ado.SystemUsers.UserID + " \n"
                            + "End \n");
                        }
                    }
                }
                // Nothing is sent to the database when no row qualified.
                if (Sql.Length > 0)
                    result = COSystemLib.DataSource.Execute(Sql.ToString(), null);
            }
            catch (Exception EE)
            {
                // Exceptions from parsing or Execute become Code -100 with the message.
                result.Code = -100;
                result.Summary = EE.Message;
            }
            return result;
        }
    }
}
