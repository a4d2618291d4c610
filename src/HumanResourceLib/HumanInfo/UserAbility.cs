/*
 * Reads and writes ability scorecard rows in HR_UserAbility by sending SQL text to DataSource;
 * PublicFunction turns Hashtables into INSERT and UPDATE statements. Query flags the latest row
 * per user and ability type as IsEnd and attaches user, updater and ability-type names.
 * LastAbilityUsers returns each user's highest-ID matching row, and CheckSave returns the single
 * highest-ID matching row. Add and Update stamp the current SystemUsers.UserID and time into the
 * caller's Hashtable, while AddMore inserts it as given.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.HumanInfo
{
    /// <summary>
    /// 员工的能力记分卡 对应 数据表 HR_UserAbility
    /// </summary>
    public class UserAbility : BusinessBase
    {
        /// <summary>
        /// new
        /// </summary>
        public UserAbility()
            : base("HR_UserAbility")
        {
        }

        public DataTable Query(string Condition)
        { 
            // IsEnd is 1 when z holds the row's ID. z keeps a row when no other row of the same
            // user and type has an equal or later UpdateDate and a larger ID. Example: for IDs 5
            // and 9, if 9's date is equal or later, only 9 gets IsEnd=1; if 9's date is earlier,
            // both get 1.
            string strSQL = " SELECT A.*,Case When z.ID Is Not Null Then 1 Else 0 End As IsEnd,\n"
                          + "B.UserName AS UserName,D.UserName AS UpdateUserName, \n"
                          + " C.paramValueName as AbilityTypeName \n "
                          + " FROM HR_UserAbility A WITH(NOLOCK) \n"
                          + " Left Join ( \n"
                          + " select A.ID from HR_UserAbility A Left Join \n"
                          + "      HR_UserAbility B On A.UserID=B.UserID And A.AbilityType=B.AbilityType and A.UpdateDate<=B.UpdateDate and A.ID<B.ID   \n"
                          + "      Where B.ID Is Null ) z On A.ID=z.ID \n"
                          + " LEFT JOIN System_Users B WITH(NOLOCK) on A.UserID = B.UserID \n"
                          + " left join system_ParamValue C WITH(NOLOCK) on a.AbilityType = C.paramValue and C.paramTypeId=1040051266 \n"
                          + " LEFT JOIN System_users D WITH(NOLOCK) on A.UpdateUserID = D.UserID \n"
                          + " Where 1=1 \n";

            // A null or empty Condition appends nothing, so every row is returned; otherwise it
            // follows "Where 1=1" and needs a leading connector.
            if (Condition != null && !Condition.Equals(""))
            {                
                strSQL += Condition;
            }
            strSQL += " Order By A.ID ";
            DataTable dt=new DataTable();
            DataSource.Query(strSQL, null, dt);

            return dt;
        }

        public DataTable LastAbilityUsers(string Condition, string Condition1)
        {
            // Condition goes inside the subquery, so each user's MAX(id) is taken among the
            // matching rows only. Condition1 is appended right after the join's ON clause and
            // further limits the joined rows.
            string strSQL = @" select a.* from HR_UserAbility a WITH (NOLOCK) 
  inner join (select MAX(id) id,UserId from HR_UserAbility where 1=1 " + Condition + @" group by userid) b on b.id=a.ID  
 ";
            if (Condition1 != null && !Condition1.Equals(""))
            {
                strSQL += Condition1;
            }
            strSQL += " Order By a.UserId ";
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);

            return dt;
        }

        /// <summary>
        /// The four audit keys are added to the caller's Hashtable, which is changed as a result.
        /// Hashtable.Add throws if a key is already present, and nothing here catches it.
        /// </summary>
        public ReturnCode Add(Hashtable ht)
        {
            ReturnCode rvalue = new ReturnCode();
            ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("CreateDate", (DateTime.Now).ToString());
            ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("UpdateDate", (DateTime.Now).ToString());
            StringBuilder strSql = new StringBuilder();
            strSql.Append(PublicFunction.GetInsertSql(ht, "HR_UserAbility"));

            rvalue = DataSource.Execute(strSql.ToString(), null);
            return rvalue;
        }

        /// <summary>
        /// Inserts ht unchanged, so any audit columns must already be in it.
        /// </summary>
        public ReturnCode AddMore(Hashtable ht)
        {
            ReturnCode rvalue = new ReturnCode();            
            StringBuilder strSql = new StringBuilder();
            strSql.Append(PublicFunction.GetInsertSql(ht, "HR_UserAbility"));

            rvalue = DataSource.Execute(strSql.ToString(), null);
            return rvalue;
        }

        /// <summary>
        /// Stamps the updater and update time into ht, then builds an UPDATE for the row with the
        /// given ID.
        /// </summary>
        public ReturnCode Update(Hashtable ht, Int64 ID)
        {
            ReturnCode rvalue = new ReturnCode();
            ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("UpdateDate", (DateTime.Now).ToString());
            StringBuilder strSql = new StringBuilder();
            strSql.Append(PublicFunction.GetUpdateSql(ht, "HR_UserAbility", ID));

            rvalue = DataSource.Execute(strSql.ToString(), null);
            return rvalue;
        }

        public ReturnCode Delete(string ID)
        {
            ReturnCode rvalue = new ReturnCode();
            string strSql = "Delete from HR_UserAbility Where ID in (@ID)";
            ParameterList P = new ParameterList();
            // The ID text is bound as one NVarChar(50) parameter.
            P.addParameter("@ID", System.Data.SqlDbType.NVarChar, 50, ID);
            rvalue = DataSource.Execute(strSql, P);
            return rvalue;
        }

        public DataTable CheckSave(string Condition)
        {
            // TOP 1 with ORDER BY ID DESC returns the newest matching row, or an empty table when
            // nothing matches.
            string strSQL = " select top 1 * from HR_UserAbility where 1=1 \n";
            
            if (Condition != null && !Condition.Equals(""))
            {
                strSQL += Condition;
            }
            strSQL += " Order By ID Desc";
            DataTable dt = new DataTable();
            DataSource.Query(strSQL, null, dt);

            return dt;
        }        
    }
}
