/*
 * Writes and reads operation-log rows in a table whose name comes from the constructor or from
 * TableName and is pasted into every statement. The Hashtable overload of AddLog pulls five known
 * keys and passes them to the string overload. That overload binds them as parameters together
 * with the current SystemUsers.UserID. SearchLog returns the newest entries that match an optional
 * condition.
 */
using System.Data;
using System.Data.SqlClient;
using COSystemLib.Ado;
using COSystemLib.Base;
using COSystemLib;
using System.Collections;

namespace HumanResourceLib.Config
{
    public class OperationLog
    {
        #region 通用属性

        //表名
        private string _tname;
        public string TableName
        {
            get { return this._tname; }
            set { this._tname = value; }
        }

        #endregion

        #region 构造函数

        public OperationLog(string TableName)
        {
            this.TableName = TableName;
        }
        #endregion

        #region 增加一个操作记录 public void AddLog(Hashtable ht)
        /// <summary>
        /// 增加一个操作记录
        /// </summary>
        /// <param name="ht"></param>
        public void AddLog(Hashtable ht)
        {
            // A missing or null key becomes an empty string, so the string overload never receives
            // null values from this path.
            string TypeID = ht["TypeID"] != null ? ht["TypeID"].ToString() : "";
            string TypeIDName = ht["TypeIDName"] != null ? ht["TypeIDName"].ToString() : "";
            string BusinessID = ht["BusinessID"] != null ? ht["BusinessID"].ToString() : "";
            string Summary = ht["Summary"] != null ? ht["Summary"].ToString() : "";
            string IP = ht["IP"] != null ? ht["IP"].ToString() : "";

            AddLog(TypeID, TypeIDName, BusinessID, Summary, IP);
        }
        /// <summary>
        /// 增加一个操作记录
        /// </summary>
        /// <param name="TypeID"></param>
        /// <param name="TypeIDName"></param>
        /// <param name="BusinessID"></param>
        /// <param name="Summary"></param>
        /// <param name="IP"></param>
        public void AddLog(string TypeID, string TypeIDName, string BusinessID, string Summary, string IP)
        {
            // Only the table name is joined into the SQL text. The values are bound as parameters.
            string strSql = "Insert Into " + TableName + "(TypeID,TypeIDName,UserID,Summary,BusinessID,IP) Values(@TypeID,@TypeIDName,@UserID,@Summary,@BusinessID,@IP)";

            ParameterList Param = new ParameterList();
            Param.addParameter("@TypeID", SqlDbType.VarChar, 50, TypeID);
            Param.addParameter("@TypeIDName", SqlDbType.VarChar, 50, TypeIDName);
            // The user ID is read from the static SystemUsers.UserID, not taken from the caller,
            // so the entry records whatever that property holds at the moment of the call.
            Param.addParameter("@UserID", SqlDbType.BigInt, 12, SystemUsers.UserID);
            Param.addParameter("@BusinessID", SqlDbType.VarChar, 50, BusinessID);
            // Summary is bound as VarChar(2000). The other text fields are bound as VarChar(50).
            Param.addParameter("@Summary", SqlDbType.VarChar, 2000, Summary);
            Param.addParameter("@IP", SqlDbType.VarChar, 50, IP);

            DataSource.Execute(strSql, Param);
        } 
        #endregion

        #region 查询日志记录 public DataTable SearchLog(string con)
        /// <summary>
        /// 查询日志记录
        /// </summary>
        /// <param name="con"></param>
        /// <returns></returns>
        public DataTable SearchLog(string con)
        {

            // TOP 100 together with ORDER BY ID DESC returns at most the hundred rows with the
            // highest IDs. The (nolock) hint follows the table name directly.
            string strSql = "Select top 100 * From " + TableName + "(nolock)";

            // con is appended after " Where " only when it is not empty, so it must be a bare
            // predicate with no Where of its own.
            if (!string.IsNullOrEmpty(con))
            {
                strSql += " Where " + con;
            }
            strSql += " Order By ID Desc";

            DataTable dt = new DataTable();

            DataSource.Query(strSql, null, dt);

            return dt;
        }
        #endregion
    }
}
