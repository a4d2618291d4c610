/*
 * Keeps each employee's current finance-division company and its date in System_Users, and records
 * every change as a row in HR_FinanceCompanyChangeDetail. Add first calls IsLastTime, which turns
 * down a change dated earlier than any change already recorded. It then copies the user's current
 * pair into a new history row as the old values and overwrites the user with the new pair. Back
 * undoes only the user's newest history row: it restores the old pair, deletes the row and writes
 * an operation log. Report and Query read the history joined to user names, and Save edits a
 * history row without touching System_Users.
 */
using System;
using System.Data;
using System.Collections;
using COSystemLib.Base;

namespace HumanResourceLib.HumanInfo
{
	/// <summary>
	/// 财务划分公司变动
	/// </summary>
	public class FinanceCompanyChange : COSystemLib.BusinessBase
	{
		/// <summary>
		/// 对象构造函数
		/// </summary>
		public FinanceCompanyChange() : base("HR_FinanceCompanyChangeDetail")
		{
		}

        /// <summary>
        /// 财务划分公司统计报表
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public DataTable Report(Hashtable ht)
        {
            // The inner join to System_UserDepartmentRight keeps only employees whose department
            // has a right row for @UserID, which comes from ht like every other parameter. Where
            // 1=1 lets each optional filter below begin with And.
            string sql = "Select A.*,Convert(varchar(10),A.FinanceCompanyDate,121) ChangeD,\n" +
"U.UserName ,U1.UserName ActionUserName ,UD.DepartmentName,UD.AncestorName,Convert(varchar(10),U.WorkDate,121) WorkDate\n" +
"From HR_FinanceCompanyChangeDetail A WITH(NOLOCK) \n" +
"Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID \n" +
"Left Join System_Department UD WITH(NOLOCK) On UD.DepartmentID=U.DepartmentID \n" +
"Left Join System_Users U1 WITH(NOLOCK) On A.ActionUserID=U1.UserID \n" +
" Inner Join System_UserDepartmentRight DR WITH(NOLOCK) ON DR.UserID=@UserID And DR.DepartmentID=U.DepartmentID   Where 1=1 ";

            // A filter is appended only when its key is present and non-empty. The values are
            // never put into the text; Hashtable2Pl turns the same ht keys into the parameters.
            if (ht["@BeginDate"] != null && !string.IsNullOrEmpty(ht["@BeginDate"].ToString()))
            {
                sql += " And A.FinanceCompanyDate>=@BeginDate \n";
            }
            if (ht["@EndDate"] != null && !string.IsNullOrEmpty(ht["@EndDate"].ToString()))
            {
                sql += " And A.FinanceCompanyDate<=@EndDate \n";
            }
            if (ht["@DepartmentID"] != null && !string.IsNullOrEmpty(ht["@DepartmentID"].ToString()))
            {
                // A comma after the first character means a list of department IDs matched
                // exactly, so "12,15" takes the first branch. A single ID such as "12" takes the
                // second branch, which matches that department and every department below it.
                if (ht["@DepartmentID"].ToString().IndexOf(",") > 0)
                {
                    sql += " And Exists(Select 1 From f_splitstr(@DepartmentID,',') F Where F.F1=U.DepartmentID) \n";
                }
                else
                {
                    // A department's path is AncestorID followed by its own ID and '|'. D1 counts
                    // when its path starts with D's path, so D itself and all its descendants
                    // match.
                    sql += " And Exists(\n" +
"Select 1 From System_Department D WITH(NOLOCK)  \n" +
"Left Join System_Department D1 WITH(NOLOCK) ON  D1.AncestorID+Convert(varchar(20),D1.DepartmentID)+'|' Like D.AncestorID +Convert(varchar(20),D.DepartmentID)+'|%' \n" +
"Where D.DepartmentID=@DepartmentID And D1.DepartmentID=U.DepartmentID )\n";
                }
            }
            if (ht["@Users"] != null && !string.IsNullOrEmpty(ht["@Users"].ToString()))
            {
                sql += " And Exists(Select 1 From f_splitstr(@Users,',') F Where F.F1= A.UserID )  \n";
            }
            if (ht["@UserName"] != null && !string.IsNullOrEmpty(ht["@UserName"].ToString()))
            {
                // Wildcards are joined around the parameter in SQL, so any user name containing
                // the text matches.
                sql += " And U.UserName Like '%'+@UserName+'%'  \n";
            }
            // Sorts changes by date, and rows with the same date by ID.
            sql += " Order By A.FinanceCompanyDate,A.ID ";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, pl, dt);
            return dt;
        }
        /// <summary>
        /// 财务划分公司变动记录查询
        /// </summary>
        /// <param name="Condition"></param>
        /// <returns></returns>
        public DataTable Query(string Condition)
        {
            // Condition is appended as given after Where 1=1, so it must begin with And and may
            // use the aliases A, U and U1. Rows come out newest ID first.
            string sql = "Select A.*, U.UserName ,U1.UserName ActionUserName \n" +
"From HR_FinanceCompanyChangeDetail A WITH(NOLOCK)\n" +
"Left Join System_Users U WITH(NOLOCK) On A.UserID=U.UserID \n" +
"Left Join System_Users U1 WITH(NOLOCK) On A.ActionUserID=U1.UserID \n" +
" Where 1=1 ";
            if (!string.IsNullOrEmpty(Condition))
            {
                sql += Condition;
            }
            sql += " Order By A.ID Desc";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(sql, null, dt);
            return dt;
        }
        /// <summary>
        /// 撤销变动记录
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Back(long ID)
        {
            // The row is read before the reversal batch runs, because a successful undo deletes it
            // and the log text below needs its values.
            string s = " select a.*,d.userName as UserName,e.username as ActionUserName from HR_FinanceCompanyChangeDetail a WITH(NOLOCK)  left join System_Users d WITH(NOLOCK) on a.UserID = d.UserID left join System_Users e WITH(NOLOCK) on a.ActionUserID = e.UserID where a.ID=@ID ";
            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            ReturnCode RC = COSystemLib.DataSource.Query(s, pl, dt);

            // @MaxID is the user's newest history ID. Only when it equals @ID are the old pair
            // restored and the row deleted. Otherwise, including when @ID does not exist (null
            // becomes 0), the batch returns one row with Code -1 and a message.
            string sql = "Declare @MaxID bigint \n" +
"Select  @MaxID=Max(ID) From HR_FinanceCompanyChangeDetail WITH(NOLOCK) Where UserID IN( Select UserID From HR_FinanceCompanyChangeDetail WITH(NOLOCK) Where ID=@ID) \n" +
"IF(IsNull(@MaxID,0)!=@ID)\n" +
"Begin \n" +
"Select -1 Code,'您要撤消的变动记录不是最新的变动记录！' Summary \n" +
"End \n" +
"Else \n" +
"Begin \n" +
" Update System_Users Set FinanceCompany=B.OldFinanceCompany,FinanceCompanyDate=B.OldFinanceCompanyDate \n" +
" From System_Users A \n" +
" Left Join HR_FinanceCompanyChangeDetail B On A.UserID=B.UserID  \n" +
" Where B.ID=@MaxID \n" +
"Delete HR_FinanceCompanyChangeDetail Where ID=@MaxID \n" +
"End \n";
            ParameterList pl1 = new ParameterList();
            pl1.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable dt1 = new DataTable();
            ReturnCode RC1 = COSystemLib.DataSource.Query(sql, pl1, dt1);
            // Only the rejection branch returns a result set, so any row here means nothing
            // changed, and its Summary becomes the returned message.
            if (dt1.Rows.Count > 0)
            {
                RC1.Code = -1;
                RC1.Summary = dt1.Rows[0]["Summary"].ToString();
                return RC1;
            }
            else
            {
                //写操作日志
                string strDoings = "";
                // If the pre-read found no row, the logged text stays empty.
                if (dt.Rows.Count > 0)
                {
                    strDoings = "撤消员工【" + dt.Rows[0]["UserName"] + "】,UserID：" + dt.Rows[0]["UserID"] +
                           "  的财务划分公司变动记录：原财务划分公司："+dt.Rows[0]["OldFinanceCompany"]+",财务划分公司变动时间： " + dt.Rows[0]["OldFinanceCompanyDate"].ToString() + 
                           ";新财务划分公司：" + dt.Rows[0]["FinanceCompany"] + ",新财务划分公司变动时间： " + dt.Rows[0]["FinanceCompanyDate"].ToString()+
                           ";操作时间：" + COSystemLib.Base.PublicFuction.CNullToDate(dt.Rows[0]["ActionTime"].ToString(),"yyyy-MM-dd HH:mm:ss") 
                           + ",操作员：" + dt.Rows[0]["ActionUserName"].ToString() + ";";
                }
               new  COSystemLib.Ado.SystemOperationLog().add(strDoings);
                return RC1;
            }
        }
        /// <summary>
        /// 财务划分公司变动
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public ReturnCode Add(Hashtable ht)
        {
            ReturnCode RC = new ReturnCode();
            // The check uses a strict greater-than, so a new change on the same date as the latest
            // recorded one is allowed.
            if (!IsLastTime(ht))
            {
                RC.Code = -100;
                RC.Summary = "已经存在大于当前变动日期的财务划分公司变动记录！";
                return RC;
            }
            // ht is changed in place, so passing the same hashtable to Add a second time throws,
            // because Hashtable.Add rejects the existing key.
            ht.Add("@ActionUserID", COSystemLib.Ado.SystemUsers.UserID);

            // The insert must run before the update, because it reads the user's current values as
            // the old pair. If no user matches @UserID, neither statement affects a row.
            string sql = "Begin Transaction \n" +
"Insert Into HR_FinanceCompanyChangeDetail\n" +
"(OldFinanceCompany,OldFinanceCompanyDate,FinanceCompany,FinanceCompanyDate,UserID,ActionUserID)\n" +
"Select FinanceCompany,FinanceCompanyDate,@NewFinanceCompany,@NewFinanceCompanyDate,UserID,@ActionUserID From System_Users Where UserID=@UserID \n" +
"Update System_Users Set FinanceCompany=@NewFinanceCompany,FinanceCompanyDate=@NewFinanceCompanyDate Where UserID=@UserID \n" +
"Commit Transaction";

            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();

            return COSystemLib.DataSource.Query(sql, pl, dt);
        }
        /// <summary>
        /// 是否最后变动时间
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        public bool IsLastTime(Hashtable ht)
        {
            // Any one history row for the user dated after the proposed date is enough to block
            // the change.
            string Sql = "Select top 1 1 From HR_FinanceCompanyChangeDetail Where UserID=@UserID And FinanceCompanyDate>@NewFinanceCompanyDate \n";
            ParameterList pl = PublicFunction.Hashtable2Pl(ht);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(Sql, pl, dt);
            if(dt.Rows.Count>0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        
        /// <summary>
        /// 编辑公司变动
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ReturnCode Save(Hashtable ht,string ID)
        {
            // The column assignments come from HashTable2UpdateSql(ht), and only @ID is bound
            // here. The string ID goes into a BigInt parameter. The history row changes, but the
            // user's current values in System_Users do not.
            string sql = "Begin Transaction \n" +
                "Update HR_FinanceCompanyChangeDetail Set ";
                     sql += COSystemLib.Base.PublicFunction.HashTable2UpdateSql(ht);
                     sql += " Where ID=@ID \n";
                     sql+="Commit Transaction";

            ParameterList pl = new ParameterList();
            pl.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            ReturnCode RC = COSystemLib.DataSource.Execute(sql, pl);
            pl.clareParameters();
            return RC;
        }

	}
}
