/*
 * Reads and writes master–apprentice pairings in HR_UserMater and keeps a separate log of them in
 * HR_UserMater_log. Add stores each pairing as two mirrored rows in one SQL batch, one row seen
 * from each person, and returns the ID of the caller's row. Delete finds that mirrored partner
 * through the given row's user pair and removes both rows together. Update changes only the single
 * row it is given. Every write stamps the current SystemUsers.UserID and local time into the
 * caller's Hashtable before the SQL is built.
 */
using System;
using System.Data;
using COSystemLib;
using System.Web;
using System.Collections;
using COSystemLib.Base;
using COSystemLib.Ado;
using System.Text;
using Newtonsoft.Json;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 师徒关系
    /// </summary>
    public class UserMasterApprentice : BusinessBase
    {
        public UserMasterApprentice()
            : base("HR_UserMater")
        {
        }
        /// <summary>
        /// 查询师徒关系
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // Relation 1 is shown as 徒弟 and 2 as 师父, and any other value gets an empty name; the
            // master's business name is looked up in System_ParamValue within one fixed
            // ParamTypeID.
            string sql = @" SELECT A.*,B.UserName,C.UserName AS MasterUserName,C.CertificateName AS MasterCertificateName, 
 D.UserName AS UpdateUserName,E.ParamValueName AS MasterBusinessName, 
 CASE WHEN A.Relation=1 THEN '徒弟' WHEN A.Relation=2 THEN '师父' ELSE '' END AS RelationName 
 FROM HR_UserMater A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.MasterUserID=C.UserID 
 LEFT JOIN System_Users D WITH(NOLOCK) ON A.UpdateUserID=D.UserID 
 LEFT JOIN System_ParamValue E WITH(NOLOCK) ON C.Business=E.ParamValue AND E.ParamTypeID='10400501' 
 WHERE 1=1 
";
            // Condition is appended verbatim after "WHERE 1=1", so it must begin with a connector
            // such as " AND ..."; null or empty returns every row.
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + Condition;//条件
            }
            sql = sql + @" Order By A.ID ";//排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;

        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Update(Hashtable ht, long ID)
        {
            if (ht != null && ht.Count < 0)
            {
                return new ReturnCode();
            }
            // Hashtable.Add throws ArgumentException if the caller already put UpdateUserID or
            // UpdateTime in ht, so callers must leave these keys out.
            ht.Add("UpdateUserID", SystemUsers.UserID);
            ht.Add("UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            StringBuilder sql = new StringBuilder();
            // Only the row with this ID is updated; its mirrored partner row keeps its old values.
            sql.Append(PublicFunction.GetUpdateSql(ht, "HR_UserMater", ID));
            return DataSource.Execute(sql.ToString(), null);
        }
        /// <summary>
        /// 添加师徒关系
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Add(Hashtable ht, out Int64 ID)
        {
            // As in Update, the audit keys must not already be in ht, or Add throws.
            ht.Add("CreateUserID", SystemUsers.UserID);//创建人
            ht.Add("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//创建时间
            ht.Add("UpdateUserID", SystemUsers.UserID);
            ht.Add("UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            StringBuilder sql = new StringBuilder();
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_UserMater"));
            // The batch selects @ID right after the caller's insert, so the first cell of the
            // result is the new ID of that row, not of the mirrored row added below.
            sql.Append("Select @ID \n");
            Hashtable ht1 = new Hashtable();
            // The mirror swaps the two users and flips Relation, e.g. UserID=5, MasterUserID=9,
            // Relation=1 becomes UserID=9, MasterUserID=5, Relation=2; ht must hold UserID,
            // MasterUserID and Relation or ToString throws.
            ht1.Add("UserID", ht["MasterUserID"].ToString());
            ht1.Add("MasterUserID", ht["UserID"].ToString());
            // Only "1" maps to "2"; every other value, including "2", empty or "0", maps to "1".
            string Relation = ht["Relation"].ToString() == "1" ? "2" : "1";
            ht1.Add("Relation", Relation);
            ht1.Add("CreateUserID", SystemUsers.UserID);//创建人
            ht1.Add("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//创建时间
            ht1.Add("UpdateUserID", SystemUsers.UserID);
            ht1.Add("UpdateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // The second insert joins the same batch, so both rows are sent in a single call.
            sql.Append(PublicFunction.GetInsertSql1(ht1, "HR_UserMater"));
            DataTable dt = new DataTable();
            ReturnCode rc = DataSource.Query(sql.ToString(), null, dt);
            if (dt.Rows.Count > 0)
            {
                // A batch that returns no rows leaves ID at 0.
                ID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
            }
            else
            {
                ID = 0;
            }
            return rc;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Delete(long ID)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(" DECLARE @UserID\tBIGINT  DECLARE @MasterUserID BIGINT ");
            // The pair is read into variables before anything is deleted; for an unknown ID both
            // stay NULL, so the mirror delete matches nothing.
            sql.Append(@" SELECT @UserID=UserID,@MasterUserID=MasterUserID FROM HR_UserMater WITH(NOLOCK) WHERE ID=" + ID);
            // The partner row is the one with UserID and MasterUserID swapped.
            sql.Append(" DELETE FROM HR_UserMater WHERE UserID=@MasterUserID AND MasterUserID=@UserID");
            sql.Append(" DELETE FROM HR_UserMater WHERE ID=" + ID);
            return DataSource.Execute(sql.ToString(), null);

        }
        /// <summary>
        /// 添加师徒关系日志
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode AddLog(Hashtable ht)
        {
            // Log rows carry only creator fields, and ht must not already contain these keys.
            ht.Add("CreateUserID", SystemUsers.UserID);//创建人
            ht.Add("CreateTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));//创建时间
            StringBuilder sql = new StringBuilder();
            sql.Append(PublicFunction.GetInsertSql(ht, "HR_UserMater_log"));
            ReturnCode rtc = DataSource.Execute(sql.ToString(), null);
            return rtc;
        }
        /// <summary>
        /// 查询师徒关系日志
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable QueryLog(string Condition)
        {
            string sql = @" SELECT A.*,B.UserName,C.UserName AS CreateUserName 
 FROM HR_UserMater_log A WITH(NOLOCK) 
 LEFT JOIN System_Users B WITH(NOLOCK) ON A.UserID=B.UserID 
 LEFT JOIN System_Users C WITH(NOLOCK) ON A.CreateUserID=C.UserID 
 WHERE 1=1 
";
            if (Condition != null && !Condition.Equals(""))
            {
                sql = sql + Condition;//条件
            }
            // Log entries come newest first, unlike Query, which sorts by ascending ID.
            sql = sql + @" Order By A.ID DESC";//排序
            DataTable dt = new DataTable();
            DataSource.Query(sql, null, dt);

            return dt;

        }


    }

}
