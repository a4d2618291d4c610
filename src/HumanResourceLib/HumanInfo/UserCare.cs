/*
 * Manages reminder settings in System_RemindSet and per-user reminder rows in
 * System_RemindUser_Number. Lists come from the stored procedures HR_UserCareRemind_Query and
 * HR_UserRemind_Query or from plain SQL. Inserts and updates are built from Hashtables by
 * PublicFunction, with the current SystemUsers.UserID and the time stamped in. SetNoRemind flags a
 * single System_RemindUser_Number row.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 人员关怀(用户提醒预警设置) 对应 数据表 System_RemindSet
    /// </summary>
    public class UserCare : BusinessBase
    {
        /// <summary>
        /// new
        /// </summary>
        public UserCare()
            : base("System_RemindSet")
        {
        }

        /// <summary>
        /// 获取人员关怀(用户提醒预警设置)
        /// </summary>
        /// <param name="ht">传入Hashtable参数</param>
        /// <returns></returns>
        public DataTable Query(Hashtable ht)
        {
            ParameterList P=new ParameterList();
            // The new list is replaced by the one converted from ht, and @UserID is then taken
            // from the session as a BigInt, not from the caller.
            P = PublicFunction.Hashtable2Pl(ht);
            P.addParameter("@UserID", System.Data.SqlDbType.BigInt, 0,COSystemLib.Ado.SystemUsers.UserID);

            DataTable dt = new DataTable();            
            DataSource.RunProc("HR_UserCareRemind_Query", P, dt);

            return dt;
        }

        /// <summary>
        /// 根据查询条件获取人员关怀(用户提醒预警设置)
        /// </summary>
        /// <param name="Condition">查询条件</param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            string strSQL = "SELECT A.* FROM System_RemindSet A WITH(NOLOCK) WHERE 1=1";

            if (Condition != "")
            {
                strSQL += Condition;
            }

            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);

            return dt;
        }

        /// <summary>
        /// 新增新的用户提醒
        /// </summary>
        /// <param name="ht">需要新增的用户提醒HashTable</param>
        /// <returns></returns>
        public ReturnCode Add(Hashtable ht)
        {
            ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
            // Times are added here as DateTime values, not as strings, and GetInsertSql1 builds
            // the statement.
            ht.Add("CreateTime", System.DateTime.Now);
            ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("UpdateTime", System.DateTime.Now);
            string strSql = PublicFunction.GetInsertSql1(ht, "System_RemindSet");
            ReturnCode rvalue = DataSource.Execute(strSql.ToString(), null);
            return rvalue;
        }

        /// <summary>
        /// 编辑用户提醒
        /// </summary>
        /// <param name="ht">需要编辑的HashTable</param>
        /// <param name="ID">指定的用户提醒ID</param>
        /// <returns></returns>
        public ReturnCode Edit(Hashtable ht, Int64 ID)
        {
            ReturnCode rvalue = new ReturnCode();
            ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("UpdateTime", System.DateTime.Now);
            string strSql = PublicFunction.GetUpdateSql(ht, "System_RemindSet", ID);
            DataTable dt = new DataTable();

            // The UPDATE text runs through DataSource.Query with a scratch table, and its
            // ReturnCode is returned.
            rvalue = DataSource.Query(strSql.ToString(), null, dt);
            return rvalue;
        }

        /// <summary>
        /// 删除指定的用户提醒
        /// </summary>
        /// <param name="IDS">用户提醒ID</param>
        /// <returns></returns>
        public ReturnCode Delete(string IDS)
        {
            // Matches the IDs in a comma list. Spaces are stripped and the list is wrapped in
            // commas, then each ID is tested as ",ID,". For example "3, 12" becomes ",3,12,",
            // which matches ID 12 but not ID 1.
            string strSQL = "Delete FROM System_RemindSet WHERE ','+REPLACE(@IDS,' ','')+',' LIKE '%,'+CAST(ID AS VARCHAR(20))+',%'";

            ParameterList pl = new ParameterList();
            pl.addParameter("@IDS", System.Data.SqlDbType.VarChar, 0, IDS);

            ReturnCode rvalue = new ReturnCode();
            rvalue = DataSource.Execute(strSQL, pl);
            return rvalue;
        }

        /// <summary>
        /// 获取用户的所有提醒
        /// </summary>
        /// <param name="UserID">用户ID</param>
        /// <returns></returns>
        public DataTable UserRemindQuery(string UserID)
        {
            ParameterList P = new ParameterList();
            // UserID is passed as VarChar here, unlike the BigInt used in Query(Hashtable).
            P.addParameter("@UserID", System.Data.SqlDbType.VarChar, 0, UserID);

            DataTable dt = new DataTable();
            DataSource.RunProc("HR_UserRemind_Query", P, dt);

            return dt;
        }

        /// <summary>
        /// 关闭当条提醒
        /// </summary>
        /// <param name="ID">System_RemindUser_Number.ID</param>
        /// <returns></returns>
        public ReturnCode SetNoRemind(string ID)
        {
            // Sets IsRemind to 1 on the row with this ID; an ID that matches no row changes
            // nothing.
            string strSQL = "Update System_RemindUser_Number Set IsRemind=1 WHERE ID=@ID";

            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", System.Data.SqlDbType.VarChar, 0, ID);

            ReturnCode rvalue = new ReturnCode();
            rvalue = DataSource.Execute(strSQL, pl);
            return rvalue;
        }
    }
}
