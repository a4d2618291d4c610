/*
 * Reads and writes salary operation log rows in HR_SalaryOperateLog for the current system user.
 * Query helpers check for open records by user or by GUID, and SetLastOperateLog closes the user's
 * open records. The two Save overloads turn a field map into an update by ID or an insert.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Salary
{
    /// <summary>
    /// 工资操作记录
    /// </summary>
    public class OperateLog : BusinessBase
    {
        public OperateLog() : base("HR_SalaryOperateLog")
        {
        }

        /// <summary>
        /// Condition is appended as raw SQL after "Where 1=1", so it must start with " And". Rows
        /// come newest first by ID.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string sql = "Select A.* From HR_SalaryOperateLog A WITH(NOLOCK) Where 1=1 ";
            sql += Condition;
            sql += " Order By ID Desc ";
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt;
        }

        /// <summary>
        /// Desc:是否为修改临时工资数据
        /// </summary>
        public bool IsEditTempData()
        {
            // True when the current user has created at least one row in HR_SalaryTotalTemp.
            string sql = "Select Top 1 1 From HR_SalaryTotalTemp WITH(NOLOCK) Where CreateUserID=" + SystemUsers.UserID;
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);
            return dt.Rows.Count > 0;
        }
        /// <summary>
        /// Desc:取消编辑状态
        /// </summary>
        public ReturnCode SetLastOperateLog()
        {
            ParameterList pList = new ParameterList();
            pList.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0, SystemUsers.UserID);
            // Closes the current user's Status 1 rows by setting Status 0 and stamping SaveTime
            // with the server time.
            string sql = "Update HR_SalaryOperateLog Set [Status]=0,SaveTime=GETDATE() Where [Status]=1 And UserID=@UserID \n";

            ReturnCode Rtn = DataSource.Execute(sql, pList);

            pList.clareParameters();
            return Rtn;
        }

        /// <summary>
        /// Desc:是否有新增记录
        /// </summary>
        public bool IsAddExists()
        {
            // True when the current user has any Status 1 record.
            string Condition = " And A.Status=1 And A.UserID=" + SystemUsers.UserID;
            return Query(Condition).Rows.Count > 0;
        }

        /// <summary>
        /// Desc:是否存在编辑记录
        /// </summary>
        public bool IsEditExists(string GUID)
        {
            // Counts Status 1 or 2. Single quotes are doubled so the GUID stays one SQL string
            // literal, and a null GUID becomes an empty string.
            string Condition = " And A.Status IN(1,2) And A.GUID='" + (GUID ?? "").Replace("'", "''") + "'";
            return Query(Condition).Rows.Count > 0;
        }

        public bool IsExists(string GUID)
        {
            // Like IsEditExists, but only Status 1 counts.
            string Condition = " And A.Status=1 And A.GUID='" + (GUID ?? "").Replace("'", "''") + "' ";
            return Query(Condition).Rows.Count > 0;
        }

        /// <summary>
        /// Desc:存储操作记录
        /// </summary>
        /// <param name="SaveString">table:字段名称:字段内容]table:字段名称:字段内容</param>
        public ReturnCode Save(string SaveString)
        {
            ReturnCode Rtn = new ReturnCode();
            StringBuilder sBuilder = new StringBuilder();

            try
            {
                Hashtable htBody = PublicFunction.Str2HashTable(SaveString);

                // An ID key selects an update of that row; ID is removed first so it is not
                // written as a column.
                if (htBody["ID"] != null)
                {
                    long mID = PublicFuction.CNullToInt64(htBody["ID"]);
                    htBody.Remove("ID");
                    sBuilder.Append("Declare @ID bigint \nSelect @ID=" + mID + " \n");

                    sBuilder.Append(PublicFunction.GetUpdateSql(htBody, base.TableName, mID));
                }
                else
                {
                    sBuilder.Append(PublicFunction.GetInsertSql(htBody, base.TableName));
                }

                if (sBuilder.Length > 0) Rtn = DataSource.Execute(sBuilder.ToString(), null);
            }
            catch (Exception err)
            {
                // Failures are returned as code -100 with the exception message instead of being
                // thrown.
                Rtn.Code = -100;
                Rtn.Summary = err.Message;
            }
            return Rtn;
        }

        public ReturnCode Save(Hashtable ht)
        {
            ReturnCode Rtn = new ReturnCode();
            StringBuilder sBuilder = new StringBuilder();

            // Default UserID and Status 1 are added to the caller's hashtable itself, before the
            // try block.
            if (ht["UserID"] == null) ht.Add("UserID", SystemUsers.UserID);
            if (ht["Status"] == null) ht.Add("Status", 1);

            try
            {
                if (ht["ID"] != null)
                {
                    long mID = PublicFuction.CNullToInt64(ht["ID"]);
                    ht.Remove("ID");
                    sBuilder.Append("Declare @ID bigint \nSelect @ID=" + mID + " \n");

                    sBuilder.Append(PublicFunction.GetUpdateSql(ht, base.TableName, mID));
                }
                else
                {
                    // The insert is wrapped in IF NOT EXISTS on GUID, so a second save with the
                    // same GUID inserts nothing; a null GUID is compared as an empty string.
                    sBuilder.Append("\nIF Not Exists(Select 1 From HR_SalaryOperateLog Where GUID='" + Convert.ToString(ht["GUID"]).Replace("'", "''") + "')\nBegin \n");
                    sBuilder.Append(PublicFunction.GetInsertSql(ht, base.TableName));
                    sBuilder.Append("\nEnd\n");
                }

                if (sBuilder.Length > 0) Rtn = DataSource.Execute(sBuilder.ToString(), null);
            }
            catch (Exception err)
            {
                Rtn.Code = -100;
                Rtn.Summary = err.Message;
            }
            return Rtn;
        }
    }
}
